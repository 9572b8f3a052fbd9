/*
 * Holds plain values with no behaviour. ElePrfEntity groups one pit entity and three floor
 * entities with widths, wall sizes and an insertion point. ElePrfFloEntity and ElePrfFunPitEntity
 * only store numbers.
 */
using Autodesk.AutoCAD.Geometry;

namespace ObraRix.ZBEntity
{
    class ElePrfEntity
    {
        public ElePrfFunPitEntity FunPitEntity { get; set; }

        public ElePrfFloEntity FirFloEntity { get; set; }

        public ElePrfFloEntity StdFloEntity { get; set; }

        public ElePrfFloEntity TopFloEntity { get; set; }

        public double FirFloWid { get; set; }

        public double TopFloWid { get; set; }
        
        /// <summary>
        /// Point3d is a value type, so when it is not set it is the origin (0,0,0).
        /// </summary>
        public Point3d InsPoint { get; set; }

        public double HorWallWid { get; set; }

        public double HorWallLen { get; set; }

        public double VerWallWid { get; set; }

        public double VerWallsDis { get; set; }

        /// <summary>
        /// The nested entities are created here, so they are never null right after construction,
        /// but their numeric fields start at zero.
        /// </summary>
        public ElePrfEntity()
        {
            this.FunPitEntity = new ElePrfFunPitEntity();
            this.FirFloEntity = new ElePrfFloEntity();
            this.StdFloEntity = new ElePrfFloEntity();
            this.TopFloEntity = new ElePrfFloEntity(); 
        }
    }

    class ElePrfFloEntity
    {
        public double FloLev { get; set; }

        public double DoorLen { get; set; }

        public double DoorWid { get; set; }

        public short DoorDir { get; set; }

        public int StdFloNum { get; set; }
    }

    class ElePrfFunPitEntity
    {
        public double FunPitDep { get; set; }

        public double FunPitMidDis { get; set; }
    }
}
