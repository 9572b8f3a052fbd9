/*
 * Drags a set of entities with the cursor and then adds them to model space. Sampler reads a
 * point, and when it differs from the last one, setting DragPt calls Update. Update shifts every
 * entity by the difference and gives block references the scale and rotation typed into the
 * control, unless quit is set. WorldDraw redraws the list while dragging. AddToDb appends the
 * entities in one transaction, so fill EntList first, placed relative to the origin.
 */
using System;
using System.Collections.Generic;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Runtime.InteropServices;
using ObraRix.Forms.UserControls;

namespace ObraRix.CommonFunction
{
    public class SampleJigEnts : DrawJig
    {
        public InsertScaleControl control;

        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        public static extern int SetFocus(IntPtr hWnd);

        /// <summary>
        /// Last position applied to the entities; moves are computed against it, so each sample
        /// shifts them only by the change.
        /// </summary>
        private Point3d mPtDrag = new Point3d();
        public List<Entity> EntList { get; }
        public Point3d DragPt
        {
            get => mPtDrag;
            set => Update(value);
        }

        public SampleJigEnts(InsertScaleControl uc)
        {
            EntList = new List<Entity>();
            mPtDrag = Point3d.Origin;
            control = uc;
        }

        private void Update(Point3d ptNew)
        {
            // From (0,0,0) to (5,2,0) the shift is (5,2,0); a following sample at (6,2,0) shifts
            // by (1,0,0).
            Vector3d vecShift = ptNew - mPtDrag;
            Matrix3d matTrans = Matrix3d.Displacement(vecShift);

            foreach (var entity in EntList)
            {
                entity.TransformBy(matTrans);
                if (entity is BlockReference)
                {
                    // Scale is set, not multiplied, so repeated samples don't compound; text that
                    // isn't a number makes double.Parse throw.
                    if (control.xValue.Text != "" && control.yValue.Text != "" && control.zValue.Text != "" && control.quit == false)
                    {
                        (entity as BlockReference).ScaleFactors = new Scale3d(double.Parse(control.xValue.Text), double.Parse(control.yValue.Text), double.Parse(control.zValue.Text));
                    }
                    if (control.rotate.Text != "" && control.quit == false)
                    {
                        (entity as BlockReference).Rotation = double.Parse(control.rotate.Text);
                    }

                }
            }

            // Must follow the transforms so the next shift is measured from this point.
            mPtDrag = ptNew;
        }

        public void AddToDb()
        {
            using (AcadApp.DocumentManager.MdiActiveDocument.LockDocument())
            {
                using (Transaction ts = AcadApp.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    foreach (var entity in EntList)
                    {
                        AppendEntity(ts, entity);
                    }
                    ts.Commit();
                }
            }
        }

        public static bool AppendEntity(Transaction ts, Entity ent, BlockTableRecord blkRecord = null)
        {
            // Null transaction or entity returns false and appends nothing.
            if (null == ts || null == ent) return false;
            if (null == blkRecord)
            {
                var tbl = (BlockTable)ts.GetObject(AcadApp.DocumentManager.MdiActiveDocument.Database.BlockTableId, OpenMode.ForRead);
                // The last argument opens model space even if its layer is locked.
                blkRecord = (BlockTableRecord)ts.GetObject(tbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true);
            }
            blkRecord.AppendEntity(ent);
            ts.AddNewlyCreatedDBObject(ent, true);
            return true;
        }

        protected override SamplerStatus Sampler(JigPrompts prompts)
        {
            JigPromptPointOptions jigOpts = new JigPromptPointOptions("\n指定插入点");
            jigOpts.UserInputControls = UserInputControls.GovernedByUCSDetect | UserInputControls.GovernedByOrthoMode | UserInputControls.NullResponseAccepted;

            PromptPointResult res = prompts.AcquirePoint(jigOpts);

            // Cancel, null response or any other non-OK status leaves the entities unmoved.
            if (res.Status != PromptStatus.OK)
                return SamplerStatus.NoChange;
            if (DragPt.IsEqualTo(res.Value))
                return SamplerStatus.NoChange;

            DragPt = res.Value;
            return SamplerStatus.OK;
        }

        protected override bool WorldDraw(Autodesk.AutoCAD.GraphicsInterface.WorldDraw draw)
        {
            foreach (var entity in EntList)
            {
                entity.WorldDraw(draw);
            }
            return true;
        }
    }
}
