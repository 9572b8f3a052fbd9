// Stand-in of the AutoCAD .NET API (Autodesk.AutoCAD.DatabaseServices, EditorInput): draw order
// tables, best-fit extents and selection options that the generative
// design windows call. AutoCAD itself is not rebuilt.
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class BlockReference
    {
        public Extents3d GeometryExtentsBestFit() => GeometricExtents;
    }

    /// <summary>The draw order of a block's entities: the order of its entity list.</summary>
    public partial class DrawOrderTable : DBObject
    {
        public void MoveToTop(ObjectIdCollection ids)
        {
            var btr = (BlockTableRecord)OwnerId.Object;
            db.TransactionManager.TopTransaction?.Snapshot(btr);
            var moved = ids.Cast<ObjectId>().Select(i => i.handle).ToList();
            btr.entities.RemoveAll(moved.Contains);
            btr.entities.AddRange(moved);
        }
    }

    public partial class BlockTableRecord
    {
        [HandleRef] internal long drawOrderTable;
        public ObjectId DrawOrderTableId
        {
            get
            {
                if (drawOrderTable == 0) { db.TransactionManager.TopTransaction?.Snapshot(this); drawOrderTable = db.AddObject(new DrawOrderTable(), handle); }
                return new ObjectId(db, drawOrderTable);
            }
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptSelectionOptions
    {
        public bool SelectEverythingInAperture { get; set; }
    }
}
