using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;

namespace ObraRix.CommonFunction
{
    //逐点绘制带凸度的多段线：每个输入点后加一个跟随光标的虚拟顶点，圆弧段与前一段相切
    public class BulgePolyJig : EntityJig
    {
        private Point3d tempPoint;
        private Plane plane;
        private Matrix3d ucs;
        private bool isArcSeg = false;
        private bool isUndoing = false;
        //起点标记圆
        private Circle startCircle;

        public BulgePolyJig(Matrix3d ucs, string layer) : base(new Polyline())
        {
            this.ucs = ucs;
            Vector3d normal = Vector3d.ZAxis.TransformBy(ucs);
            plane = new Plane(Point3d.Origin, normal);
            Polyline pline = Entity as Polyline;
            pline.SetDatabaseDefaults();
            pline.Normal = normal;
            pline.Layer = layer;
            AddDummyVertex();
        }

        public bool IsUndoing => isUndoing;

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            Polyline pline = Entity as Polyline;
            JigPromptPointOptions opts = new JigPromptPointOptions();
            opts.UserInputControls = UserInputControls.Accept3dCoordinates | UserInputControls.NullResponseAccepted | UserInputControls.NoNegativeResponseAccepted;
            isUndoing = false;
            if (pline.NumberOfVertices == 1)
            {
                opts.Message = "\n指定起点: ";
            }
            else if (isArcSeg)
            {
                opts.SetMessageAndKeywords("\n指定圆弧端点或[直线(L)/放弃(U)]: ", "Line Undo");
            }
            else
            {
                opts.SetMessageAndKeywords("\n指定下一点或[圆弧(A)/放弃(U)]: ", "Arc Undo");
            }

            PromptPointResult res = prompts.AcquirePoint(opts);
            if (res.Status == PromptStatus.Keyword)
            {
                if (res.StringResult == "Arc") isArcSeg = true;
                else if (res.StringResult == "Line") isArcSeg = false;
                else if (res.StringResult == "Undo") isUndoing = true;
                return SamplerStatus.OK;
            }
            if (res.Status != PromptStatus.OK) return SamplerStatus.Cancel;
            if (res.Value == tempPoint) return SamplerStatus.NoChange;
            tempPoint = res.Value;
            return SamplerStatus.OK;
        }

        protected override bool Update()
        {
            Polyline pline = Entity as Polyline;
            int n = pline.NumberOfVertices;
            pline.SetPointAt(n - 1, tempPoint.Convert2d(plane));
            if (n < 2) return true;
            double bulge = 0;
            if (isArcSeg)
            {
                //圆弧段与前一段相切，首段以UCS的X轴为切向
                Point3d lastVertex = pline.GetPoint3dAt(n - 2);
                Vector3d refDir = Vector3d.XAxis.TransformBy(ucs);
                if (n > 2)
                {
                    if (pline.GetBulgeAt(n - 3) != 0)
                    {
                        CircularArc3d arc = pline.GetArcSegmentAt(n - 3);
                        Vector3d radius = arc.Center.GetVectorTo(lastVertex);
                        refDir = arc.Normal.CrossProduct(radius);
                    }
                    else
                    {
                        refDir = pline.GetPoint3dAt(n - 3).GetVectorTo(lastVertex);
                    }
                }
                bulge = Math.Tan(PolylineJig.ComputeAngle(lastVertex, tempPoint, refDir.GetNormal(), ucs) / 2);
            }
            pline.SetBulgeAt(n - 2, bulge);
            return true;
        }

        //加入跟随光标的虚拟顶点，第一点确定后在起点画标记圆
        public void AddDummyVertex()
        {
            Polyline pline = Entity as Polyline;
            pline.AddVertexAt(pline.NumberOfVertices, new Point2d(0, 0), 0, 0, 0);
            if (pline.NumberOfVertices == 2 && startCircle == null)
            {
                startCircle = new Circle(pline.GetPoint3dAt(0), plane.Normal, 100);
                Append(startCircle);
            }
        }

        public void RemoveLastVertex()
        {
            Polyline pline = Entity as Polyline;
            if (pline.NumberOfVertices > 1)
            {
                pline.RemoveVertexAt(pline.NumberOfVertices - 1);
                pline.SetBulgeAt(pline.NumberOfVertices - 1, 0);
            }
        }

        //多段线加入当前空间
        public Entity Append()
        {
            return Append(Entity);
        }

        public void EraseCircle()
        {
            if (startCircle == null) return;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                tr.GetObject(startCircle.ObjectId, OpenMode.ForWrite).Erase();
                tr.Commit();
            }
            startCircle = null;
        }

        private static Entity Append(Entity ent)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                btr.AppendEntity(ent);
                tr.AddNewlyCreatedDBObject(ent, true);
                tr.Commit();
            }
            return ent;
        }
    }
}
