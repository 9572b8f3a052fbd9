/*
 * Collects stair parameters inside AutoCAD, keeps one FloorInformation row per floor in
 * floorInformation (shown in the floorList grid), and draws a stair section into model space. The
 * TextChanged handlers check numeric input with regexes and rebuild the per-floor rows, and
 * AutoStairNum splits each floor's step count between a front and a back flight. CreateStair_Click
 * requires every floor height to be an exact multiple of the step height. It then asks for a base
 * point, stacks one start point per floor by cumulative height, and calls DrawStairMain for each
 * floor. DrawStairMain passes the end point of DrawStairFront to DrawStairBack. DrawStairFront
 * joins its slab outlines into one closed polyline, which CreateHatch fills.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Text.RegularExpressions;
using ObraRix.ParametricComponents;
using ObraRix.CommonFunction;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.Windows;
using System.Collections.ObjectModel;
using System.Linq;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ObraRix.Forms.GenerativeDesignUserControl
{
    /// <summary>
    /// StairSection.xaml 的交互逻辑
    /// </summary>
    public partial class StairSection : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Tag passed to DrawStairMain for each floor: index 0 gets First, the last index gets
        /// Last, and every floor in between gets Standard.
        /// </summary>
        public enum FloorType
        {
            First,
            Standard,
            Last
        }


        /// <summary>
        /// One base point per floor, with index i matching FloorList[i]; CreateStair_Click appends
        /// to it and then draws from it by index.
        /// </summary>
        public List<Point3d> stairStartPoints = new List<Point3d>();

        /// <summary>
        /// Used as the PatternScale of every hatch made by CreateHatch.
        /// </summary>
        static double patternFillFactor = 10;
        /// <summary>
        /// Point picked in the drawing by CreateStair_Click; it becomes the base of the lowest
        /// floor.
        /// </summary>
        Autodesk.AutoCAD.Geometry.Point3d insertPoint;

        /// <summary>
        /// Steps per floor; it is static, so all instances share it. The step-height and
        /// floor-height handlers recompute it as floorHeight / stepHeight rounded by
        /// Convert.ToInt32, e.g. 3000 / 150 = 20. CreateListView then splits it with AutoStairNum.
        /// </summary>
        static int stairTotalNum = 16;

        /// <summary>
        /// Helper that creates the polylines and elevation labels; CreatePolyline returns the
        /// ObjectId of what it adds.
        /// </summary>
        Hcadlib stair = new Hcadlib();

        /// <summary>
        /// Every polyline, elevation label, joined outline and hatch is put on this layer.
        /// </summary>
        string layerName = "0";
        /// <summary>
        /// Datum for the elevation labels: each label shows ele plus the label's Y minus this
        /// point's Y. It is static and overwritten by each CreateStair_Click.
        /// </summary>
        static Point3d stairStartPoint = new Point3d();

        /// <summary>
        /// Per-floor rows; the constructor sets it as the DataContext of floorList, and the
        /// handlers rebuild its FloorList.
        /// </summary>
        public FloorInformationList floorInformation;


        /// <summary>
        /// Document and database of the drawing that is active when the control is built; every
        /// later transaction and lock uses these two.
        /// </summary>
        Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        Database acDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        /// <summary>
        /// InitializeComponent must run first because CreateListView reads floorNumValue,
        /// floorHeight and the platform text boxes. The list object must exist before
        /// CreateListView fills it and before it is bound to the grid.
        /// </summary>
        public StairSection()
        {
            InitializeComponent();
            floorInformation = new FloorInformationList();
            CreateListView(Convert.ToInt32(floorNumValue.Text));
            floorList.DataContext = floorInformation;
        }

        //楼梯种类变化
        private void stairCollection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds n rows from the current text boxes. Every row except the last splits
        /// stairTotalNum with AutoStairNum, and the last row gets a fixed 8 and 8. Example: n = 3
        /// with stairTotalNum 20 gives rows 10/10, 10/10 and 8/8. If n is 0, the list is left
        /// empty.
        /// </summary>
        public void CreateListView(int n)
        {
            // The current collection is cleared in place, so new rows go into the same collection
            // object that FloorList holds right now.
            if (floorInformation.FloorList != null)
            {
                floorInformation.FloorList.Clear();
            }
            for (int i = 0; i < n; i++)
            {
                FloorInformation ff = new FloorInformation();
                ff.floorNum = i + 1;
                // Every row takes the single floorHeight box value, so any per-row height set
                // through floorHeightCell_TextChanged is replaced on rebuild.
                ff.floorHeight = Convert.ToDouble(floorHeight.Text);
                if (i != n - 1)
                {
                    AutoStairNum(ff, stairTotalNum);
                }
                else
                {
                    ff.frontStairNum = 8;
                    ff.backStairNum = 8;
                }
                ff.leftPlatformLength = Convert.ToDouble(leftPlatformLength.Text);
                ff.rightPlatformLength = Convert.ToDouble(rightPlatformLength.Text);
                floorInformation.FloorList.Add(ff);
            }
        }

        //生成楼梯按钮
        private void CreateStair_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            //判断踏步高度与层高之间的关系
            Window window = Window.GetWindow(this);
            // The remainder on doubles must be exactly 0. For example, 3000 % 150 = 0 passes,
            // while 3000 % 175 = 25 stops the whole command and names the floor by its 1-based
            // index.
            for (int i = 0; i < floorInformation.FloorList.Count; i++)
            {
                if (floorInformation.FloorList[i].floorHeight % Convert.ToDouble(stepHeight.Text) != 0)
                {
                    Application.ShowAlertDialog("第" + (i + 1).ToString() + "层层高需要是踏步高度的整数倍，请重试！");
                    return;
                }
            }
            // Drawing goes ahead only when the first entry is selected in both the building-type
            // and stair-type combos.
            if (buildingTypeCollection.SelectedIndex != 0 || stairTypeCollection.SelectedIndex != 0)
            {
                Application.ShowAlertDialog("暂不支持此种楼梯类型，会后续加入更多功能！");
                return;
            }
            else
            {
                double height = 0;
                // The host window is minimized so the user can pick a point in the drawing behind
                // it.
                window.WindowState = WindowState.Minimized;
                //先选择一个起始点
                insertPoint = stair.Getmypoint("\n请选择放置楼梯点");
                stairStartPoint = insertPoint;

                // Start points go up by the cumulative floor height, and Z is forced to 0.
                // Example: a base at (0,0) with three 3000-high floors gives (0,0), (0,3000) and
                // (0,6000).
                for (int i = 0; i < floorInformation.FloorList.Count; i++)
                {
                    Point3d a = new Point3d(stairStartPoint.X, stairStartPoint.Y + height, 0);
                    stairStartPoints.Add(a);
                    height = height + floorInformation.FloorList[i].floorHeight;
                }
                //先调用前段的代码，这里要多次调用
                try
                {
                    // The FloorType is picked by index. With a single floor, i == 0 is tested
                    // first, so that floor is First and not Last.
                    for (int i = 0; i < floorInformation.FloorList.Count; i++)
                    {
                        if (i == 0)
                        {
                            DrawStairMain(stairStartPoints[i], floorInformation.FloorList[i].frontStairNum, floorInformation.FloorList[i].backStairNum, floorInformation.FloorList[i].floorHeight, floorInformation.FloorList[i].leftPlatformLength, floorInformation.FloorList[i].rightPlatformLength, FloorType.First);
                        }
                        else if (i == stairStartPoints.Count - 1)
                        {
                            DrawStairMain(stairStartPoints[i], floorInformation.FloorList[i].frontStairNum, floorInformation.FloorList[i].backStairNum, floorInformation.FloorList[i].floorHeight, floorInformation.FloorList[i].leftPlatformLength, floorInformation.FloorList[i].rightPlatformLength, FloorType.Last);
                        }
                        else
                        {
                            DrawStairMain(stairStartPoints[i], floorInformation.FloorList[i].frontStairNum, floorInformation.FloorList[i].backStairNum, floorInformation.FloorList[i].floorHeight, floorInformation.FloorList[i].leftPlatformLength, floorInformation.FloorList[i].rightPlatformLength, FloorType.Standard);
                        }
                    }
                    // The success alert is shown only if every floor is drawn without throwing.
                    Application.ShowAlertDialog("生成楼梯剖面成功！");
                }
                catch
                {
                    // Any exception from parsing or drawing ends up here. Entities already
                    // committed by earlier floors stay in the drawing.
                    Application.ShowAlertDialog("生成楼梯剖面失败，请重试！");
                }
                // The window is closed after both success and failure.
                window.Close();
            }
        }

        //建筑类型修改
        private void ArchitectureCollection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// For runDirection index 0, the front flight is drawn from pt, and its returned top point
        /// is where the back flight starts. Index 1 only shows an alert, and any other index draws
        /// nothing.
        /// </summary>
        private void DrawStairMain(Point3d pt, int frontNum, int backNum, double height, double leftPlatformLength, double rightPlatformLength, FloorType floorType)
        {
            if (runDirection.SelectedIndex == 0)
            {
                // Step sizes are parsed again from the text boxes on every call; a FormatException
                // reaches the catch in CreateStair_Click.
                Point3d ptCenter = DrawStairFront(true, pt, Convert.ToDouble(stepHeight.Text),
                    Convert.ToDouble(stepWidth.Text), Convert.ToDouble(stepSurfaceThickness.Text),
                    frontNum, height, leftPlatformLength, rightPlatformLength, floorType);
                // ptCenter here is the top point returned by DrawStairFront, which is where the
                // back flight starts.
                Point3d ptCenter2 = DrawStairBack(true, ptCenter, Convert.ToDouble(stepHeight.Text),
                    Convert.ToDouble(stepWidth.Text), backNum, floorType, pt, height, leftPlatformLength, rightPlatformLength);

            }
            else if (runDirection.SelectedIndex == 1)
            {
                Application.ShowAlertDialog("此功能正在制作中，将于下周进行更新！");
            }
        }

        /// <summary>
        /// In the left-run branch this draws the lower landing, the rising flight, the handrail,
        /// the upper landing, two elevation labels and the hatched slab. Steps rise toward +X from
        /// ptCenter. Each i adds a riser foot (i*w, i*h) and riser top (i*w, (i+1)*h), and the next
        /// foot makes the tread. Example: ptCenter (1200,0) with 10 steps of w = 260 and h = 150
        /// ends at ptEnd (3540,1500). The method returns ptEnd.
        /// </summary>
        public Point3d DrawStairFront(bool leftRun, Point3d ptStart, double stepHeight, double stepWidth, double surfaceWidth, int stepNum, double height, double leftPlatformLength, double rightPlatformLength, FloorType floorType)
        {
            Point3d ptEnd = new Point3d();
            Point3d ptCenter = new Point3d();
            Point3dCollection pc = new Point3dCollection();
            Point3dCollection pc3 = new Point3dCollection();
            Point3dCollection pc4 = new Point3dCollection();
            Point3dCollection pcSurface = new Point3dCollection();
            Point3dCollection pcSurface2 = new Point3dCollection();
            Point3dCollection pcPlatform = new Point3dCollection();
            Point3dCollection pcPlatformSurface = new Point3dCollection();
            Point3dCollection pointFloor = new Point3dCollection();
            Point3dCollection pave = new Point3dCollection();
            Polyline polyFloor = new Polyline();
            List<ObjectId> listPblackHatch = new List<ObjectId>();
            // ptCenter is the end of the lower landing, leftPlatformLength to the right of ptStart
            // at the same height.
            if (leftRun)
            {
                pc4.Add(ptStart);
                ptCenter = new Point3d(ptStart.X + leftPlatformLength, ptStart.Y, 0);
                pc4.Add(ptCenter);
                stair.CreatePolyline(pc4, layerName, 2, 0, false);
                // The label sits 350 left of the landing midpoint. Its value is ele + (midpoint Y
                // - stairStartPoint.Y); for example, ele 0 and a landing 3000 above the datum show
                // 3000.
                stair.CreateElevation(new Point3d((ptStart.X + ptCenter.X) / 2 - 350, (ptStart.Y + ptCenter.Y) / 2, 0), layerName, layerName, Convert.ToDouble(ele.Text) + (ptStart.Y + ptCenter.Y) / 2 - stairStartPoint.Y, false);

                // Lower edge of the landing finish, dropped by surfaceWidth and extended
                // surfaceWidth past ptCenter. It is created but not drawn.
                pcPlatformSurface.Add(new Point3d(ptStart.X, ptStart.Y - surfaceWidth, 0));
                pcPlatformSurface.Add(new Point3d(ptCenter.X + surfaceWidth, ptCenter.Y - surfaceWidth, 0));

                for (int i = 0; i < stepNum; i++)
                {
                    // Running example: i = 0 gives foot (1200,0) and top (1200,150); i = 9 gives
                    // foot (3540,1350) and top (3540,1500).
                    Point3d a = new Point3d(ptCenter.X + i * stepWidth, ptCenter.Y + i * stepHeight, 0);
                    pc.Add(a);
                    if (i == 0)
                    {
                        pc3.Add(a);
                        // The handrail starts handrailHeight above the first riser foot and, after
                        // the loop, runs to the same height above ptEnd, then down to ptEnd.
                        pc3.Add(new Point3d(a.X, a.Y + Convert.ToDouble(handrailHeight.Text), 0));
                    }
                    Point3d b = new Point3d(ptCenter.X + i * stepWidth, ptCenter.Y + (i + 1) * stepHeight, 0);
                    pc.Add(b);
                    if (i == stepNum - 1)
                    {
                        // ptEnd is the top of the last riser, and it is added a second time to pc.
                        ptEnd = new Point3d(b.X, b.Y, 0);
                        pc.Add(ptEnd);
                        pc3.Add(new Point3d(ptEnd.X, ptEnd.Y + Convert.ToDouble(handrailHeight.Text), 0));
                        pc3.Add(ptEnd);
                    }
                }
                stair.CreatePolyline(pc, layerName, 2, 0, false);
                stair.CreatePolyline(pc3, layerName, 2, 0, false);
                // Same profile shifted right and down by surfaceWidth, giving the underside of the
                // finish layer. Its ObjectId is kept for the join below.
                for (int i = 0; i < stepNum; i++)
                {
                    Point3d a = new Point3d(ptCenter.X + i * stepWidth + surfaceWidth, ptCenter.Y + i * stepHeight - surfaceWidth, 0);
                    pcSurface.Add(a);
                    Point3d c = new Point3d(ptCenter.X + i * stepWidth + surfaceWidth, ptCenter.Y + (i + 1) * stepHeight - surfaceWidth, 0);
                    pcSurface.Add(c);
                }
                listPblackHatch.Add(stair.CreatePolyline(pcSurface, layerName, 255, 0, false));

                // Upper landing: rightPlatformLength to the right of ptEnd. Its label uses
                // ptEnd.Y, since the averaged Y equals it.
                pcSurface2.Add(ptEnd);
                pcSurface2.Add(new Point3d(ptEnd.X + rightPlatformLength, ptEnd.Y, 0));
                stair.CreatePolyline(pcSurface2, layerName, 2, 0, false);
                stair.CreateElevation(new Point3d((ptEnd.X + (ptEnd.X + rightPlatformLength)) / 2 - 350, (ptEnd.Y + ptEnd.Y) / 2, 0), layerName, layerName, Convert.ToDouble(ele.Text) + (ptEnd.Y + ptEnd.Y) / 2 - stairStartPoint.Y, false);
                // Underside of the upper landing finish; it is kept for the join.
                pcPlatform.Add(new Point3d(ptEnd.X + surfaceWidth, ptEnd.Y - surfaceWidth, 0));
                pcPlatform.Add(new Point3d((ptEnd.X + rightPlatformLength), (ptEnd.Y - surfaceWidth), 0));
                listPblackHatch.Add(stair.CreatePolyline(pcPlatform, layerName, 255, 0, false));

                //画填充
                Line line1 = new Line(new Point3d(ptCenter.X + surfaceWidth, ptCenter.Y - surfaceWidth, 0), new Point3d(ptEnd.X + surfaceWidth, ptEnd.Y - surfaceWidth - stepHeight, 0));
                DBObjectCollection dBObjectCollection = line1.GetOffsetCurves(Convert.ToDouble(stairThickness.Text) * -1);
                Line line2 = (Line)dBObjectCollection[0];
                // ptFloor and ptCenter share the same X, so the second pair of points passed to
                // GetIntersection lies on the vertical line through the beam face at the foot of
                // the flight.
                Point3d ptFloor = new Point3d(ptStart.X + leftPlatformLength, ptStart.Y - surfaceWidth - Convert.ToDouble(beamHeight.Text), 0);
                Point3d ptIntersection = CarRamp.GetIntersection(line2.StartPoint, line2.EndPoint, ptFloor, ptCenter);
                // The slab outline is traced in this order: down the lower landing edge by
                // floorThickness, across to the beam, down to beamHeight, across to the beam face,
                // and up to the soffit. It then runs along the soffit to the upper beam, across
                // beamWidth, up to floorThickness, out to the upper landing end, and up to its
                // top.
                pointFloor.Add(new Point3d(ptStart.X, ptStart.Y - surfaceWidth, 0));
                pointFloor.Add(new Point3d(ptStart.X, ptStart.Y - surfaceWidth - Convert.ToDouble(floorThickness.Text), 0));
                pointFloor.Add(new Point3d(ptStart.X + leftPlatformLength - Convert.ToDouble(beamWidth.Text), ptStart.Y - surfaceWidth - Convert.ToDouble(floorThickness.Text), 0));
                pointFloor.Add(new Point3d(ptStart.X + leftPlatformLength - Convert.ToDouble(beamWidth.Text), ptStart.Y - surfaceWidth - Convert.ToDouble(beamHeight.Text), 0));
                pointFloor.Add(ptFloor);
                pointFloor.Add(ptIntersection);

                // ptFloorEnd and ptEndIncline also share X = ptEnd.X + surfaceWidth, a vertical
                // line that gives the upper end of the soffit.
                Point3d ptFloorEnd = new Point3d(ptEnd.X + surfaceWidth, ptEnd.Y - surfaceWidth - Convert.ToDouble(beamHeight.Text), 0);
                Point3d ptEndIncline = new Point3d(ptEnd.X + surfaceWidth, ptEnd.Y, 0);
                Point3d ptIntersectionEnd = CarRamp.GetIntersection(line2.StartPoint, line2.EndPoint, ptFloorEnd, ptEndIncline);
                pointFloor.Add(ptIntersectionEnd);
                pointFloor.Add(ptFloorEnd);
                pointFloor.Add(new Point3d(ptEnd.X + surfaceWidth + Convert.ToDouble(beamWidth.Text), ptEnd.Y - surfaceWidth - Convert.ToDouble(beamHeight.Text), 0));
                pointFloor.Add(new Point3d(ptEnd.X + surfaceWidth + Convert.ToDouble(beamWidth.Text), ptEnd.Y - surfaceWidth - Convert.ToDouble(floorThickness.Text), 0));
                pointFloor.Add(new Point3d((ptEnd.X + rightPlatformLength), ptEnd.Y - surfaceWidth - Convert.ToDouble(floorThickness.Text), 0));
                pointFloor.Add(new Point3d((ptEnd.X + rightPlatformLength), ptEnd.Y - surfaceWidth, 0));
                listPblackHatch.Add(stair.CreatePolyline(pointFloor, layerName, 255, 0, false));
                // The three kept outlines are the step underside, the upper landing underside and
                // the slab outline. They are erased and replaced by one closed polyline in a
                // single committed transaction.
                using (acDoc.LockDocument())
                {
                    using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
                    {
                        //通过打开图块表开始，然后打开模型图纸。
                        BlockTable acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                        // aryEnts keeps the order of listPblackHatch, so aryEnts[0] is the step
                        // underside outline.
                        Entity[] aryEnts = new Entity[listPblackHatch.Count];//新建实体数组
                        //遍历实体
                        for (int i = 0; i < listPblackHatch.Count; i++)
                        {
                            Entity ent = acTrans.GetObject(listPblackHatch[i], OpenMode.ForWrite, false, true) as Entity;
                            aryEnts[i] = ent;
                            ent.Erase();
                        }
                        // The empty polyFloor takes the ECS of the step outline. The step
                        // outline's start point, converted into polyFloor's coordinates, becomes
                        // its first vertex before the pieces are joined onto it.
                        polyFloor.TransformBy(aryEnts[0].Ecs);
                        Point3d start = ((Curve)aryEnts[0]).StartPoint;
                        Point3d ptPoint = start.TransformBy(polyFloor.Ecs.Inverse());
                        //加到pline前面
                        polyFloor.AddVertexAt(0, new Point2d(ptPoint.X, ptPoint.Y), 0, 0, 0);
                        //合并成一个pl
                        polyFloor.JoinEntities(aryEnts);
                        //加到块中
                        polyFloor.Layer = layerName;
                        polyFloor.ConstantWidth = 0;
                        polyFloor.ColorIndex = 255;
                        //将当前多段线闭合
                        polyFloor.Closed = true;
                        acBlkTblRec.AppendEntity(polyFloor);
                        acTrans.AddNewlyCreatedDBObject(polyFloor, true);
                        //建立图案填充
                        var fl = (Polyline)acTrans.GetObject(polyFloor.ObjectId, OpenMode.ForWrite, false, true);
                        CreateHatch(fl);
                        //梯梁在上层显示
                        DrawOrderTable acDrOrdTbl = acTrans.GetObject(acBlkTblRec.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                        ObjectIdCollection ObjIdCol = new ObjectIdCollection();
                        ObjIdCol.Add(polyFloor.ObjectId);
                        acDrOrdTbl.MoveToTop(ObjIdCol);
                        //保存改变
                        acTrans.Commit();
                    }
                }
            }
            else
            {
                // Right-run branch: steps rise toward -X from ptCenter. Only the step profile, the
                // handrail and the finish underside are drawn here, with no landings, labels or
                // slab.
                for (int i = 0; i < stepNum; i++)
                {
                    Point3d a = new Point3d(ptCenter.X - i * stepWidth, ptCenter.Y + i * stepHeight, 0);
                    pc.Add(a);
                    if (i == 0)
                    {
                        pc3.Add(a);
                        pc3.Add(new Point3d(a.X, a.Y + Convert.ToDouble(handrailHeight.Text), 0));
                    }
                    Point3d b = new Point3d(ptCenter.X - i * stepWidth, ptCenter.Y + (i + 1) * stepHeight, 0);
                    pc.Add(b);
                    if (i == stepNum - 1)
                    {
                        // Here ptEnd lies one tread beyond the last riser top, at the same height.
                        ptEnd = new Point3d(b.X - stepWidth, b.Y, 0);
                        pc.Add(ptEnd);
                        pc3.Add(new Point3d(ptEnd.X, ptEnd.Y + Convert.ToDouble(handrailHeight.Text), 0));
                        pc3.Add(ptEnd);
                    }
                }
                stair.CreatePolyline(pc, layerName, 2, 0, false);
                stair.CreatePolyline(pc3, layerName, 2, 0, false);
                for (int i = 0; i < stepNum; i++)
                {
                    Point3d a = new Point3d(ptCenter.X - i * stepWidth - surfaceWidth, ptCenter.Y + i * stepHeight - surfaceWidth, 0);
                    pcSurface.Add(a);
                    Point3d b = new Point3d(ptCenter.X - i * stepWidth - surfaceWidth, ptCenter.Y + (i + 1) * stepHeight - surfaceWidth, 0);
                    pcSurface.Add(b);
                    if (i == stepNum - 1)
                    {
                        // The finish outline ends one tread and one surfaceWidth further left, and
                        // one surfaceWidth lower, than the last offset riser top.
                        Point3d c = new Point3d(b.X - surfaceWidth - stepWidth, b.Y - surfaceWidth, 0);
                        pcSurface.Add(c);
                    }
                }
                stair.CreatePolyline(pcSurface, layerName, 255, 0, false);
            }
            // The returned value is the top point of the flight; DrawStairMain uses it as the
            // start of the back flight.
            return ptEnd;
        }

        /// <summary>
        /// In the left-run branch, steps fall back toward -X while still rising, from pt up to the
        /// next floor. ptCenter = (startPt.X + leftPlatformLength, startPt.Y + height) is returned.
        /// Example: pt (3540,1500), 10 steps of 260 × 150, startPt (0,0), leftPlatformLength 1200
        /// and height 3000 give a last top ptP1 of (1200,3000), which equals ptCenter.
        /// </summary>
        public Point3d DrawStairBack(bool leftRun, Point3d pt, double stepHeight, double stepWidth, int stepNum, FloorType floorType, Point3d startPt, double height, double leftPlatformLength, double rightPlatformLength)
        {
            Point3d ptEnd = new Point3d();
            Point3dCollection pc1 = new Point3dCollection();
            Point3dCollection pc2 = new Point3dCollection();
            Point3dCollection pcLine = new Point3dCollection();
            Point3dCollection pcLine2 = new Point3dCollection();
            Point3dCollection pave = new Point3dCollection();
            Point3d ptCenter = new Point3d();
            Point3d ptP1 = new Point3d();
            Point3d ptP3 = new Point3d();
            Point3d ptP4 = new Point3d();
            // The !leftRun branch draws only the step profile and the handrail, rising toward +X.
            if (!leftRun)
            {
                ptCenter = new Point3d(startPt.X + rightPlatformLength, startPt.Y + height, 0);
                for (int i = 0; i < stepNum; i++)
                {
                    Point3d a = new Point3d(pt.X + i * stepWidth, pt.Y + i * stepHeight, 0);
                    pc1.Add(a);
                    if (i == 0)
                    {
                        pc2.Add(a);
                        pc2.Add(new Point3d(a.X, a.Y + Convert.ToDouble(handrailHeight.Text), 0));
                        pcLine.Add(new Point3d(pt.X, pt.Y - Convert.ToDouble(floorThickness.Text), 0));
                    }
                    Point3d b = new Point3d(pt.X + i * stepWidth, pt.Y + (i + 1) * stepHeight, 0);
                    pc1.Add(b);
                    if (i == stepNum - 1)
                    {
                        pc2.Add(new Point3d(b.X, b.Y + Convert.ToDouble(handrailHeight.Text), 0));
                        pc2.Add(b);
                        pcLine.Add(new Point3d(b.X, b.Y - Convert.ToDouble(floorThickness.Text) - stepHeight, 0));
                    }
                }
                stair.CreatePolyline(pc1, layerName, 2, 0, false);
                stair.CreatePolyline(pc2, layerName, 2, 0, false);
            }
            else
            {
                // ptCenter is the end of the next floor's lower landing, which lies directly above
                // this floor's.
                ptCenter = new Point3d(startPt.X + leftPlatformLength, startPt.Y + height, 0);
                for (int i = 0; i < stepNum; i++)
                {
                    Point3d a = new Point3d(pt.X - i * stepWidth, pt.Y + i * stepHeight, 0);
                    pc1.Add(a);
                    if (i == 0)
                    {
                        pc2.Add(a);
                        pc2.Add(new Point3d(a.X, a.Y + Convert.ToDouble(handrailHeight.Text), 0));
                        // ptP4 is the foot of the flight; ptP3, set on the last pass, is one
                        // stepHeight below the final riser top, so ptP4 to ptP3 follows the slope.
                        ptP4 = new Point3d(pt.X, pt.Y, 0);
                    }
                    ptP1 = new Point3d(pt.X - i * stepWidth, pt.Y + (i + 1) * stepHeight, 0);
                    pc1.Add(ptP1);
                    if (i == stepNum - 1)
                    {
                        pc2.Add(new Point3d(ptP1.X, ptP1.Y + Convert.ToDouble(handrailHeight.Text), 0));
                        pc2.Add(ptP1);
                        ptP3 = new Point3d(ptP1.X, ptP1.Y - stepHeight, 0);
                    }
                    // The soffit is rebuilt on every pass, but pcLine is cleared each time. Only
                    // the last pass, after ptP3 is set, leaves its two points to be drawn.
                    Line line1 = new Line(ptP4, ptP3);
                    DBObjectCollection dBObjectCollection = line1.GetOffsetCurves(Convert.ToDouble(stairThickness.Text));
                    Line line2 = (Line)dBObjectCollection[0];
                    // ptP6 and ptP7 lie straight below pt and ptP1. This makes each intersection
                    // the point where the offset slope line crosses the vertical through one end
                    // of the flight.
                    Point3d ptP6 = new Point3d(pt.X, pt.Y - 1000, 0);
                    Point3d ptP7 = new Point3d(ptP1.X, ptP1.Y - 1000 - stepHeight, 0);
                    Point3d ptP8 = CarRamp.GetIntersection(line2.StartPoint, line2.EndPoint, ptP6, pt);
                    Point3d ptP9 = CarRamp.GetIntersection(line2.StartPoint, line2.EndPoint, ptP7, ptP1);
                    pcLine.Clear();
                    pcLine.Add(ptP8);
                    pcLine.Add(ptP9);
                }
                stair.CreatePolyline(pc1, layerName, 2, 0, false);
                stair.CreatePolyline(pc2, layerName, 2, 0, false);
                stair.CreatePolyline(pcLine, layerName, 2, 0, false);
                // pcLine2 connects the flight top to ptCenter, and the handrail continues at
                // handrailHeight between the same two points.
                pcLine2.Add(ptCenter);
                pcLine2.Add(ptP1);
                stair.CreatePolyline(pcLine2, layerName, 2, 0, false);
                Point3d ptP10 = new Point3d(ptCenter.X, ptCenter.Y + Convert.ToDouble(handrailHeight.Text), 0);
                Point3d ptP11 = new Point3d(ptP1.X, ptP1.Y + Convert.ToDouble(handrailHeight.Text), 0);
                pave.Add(ptP10);
                pave.Add(ptP11);
                stair.CreatePolyline(pave, layerName, 2, 0, false);
            }
            // ptCenter is returned, the point above the lower landing at the next floor level.
            return ptCenter;
        }

        /// <summary>
        /// Hatches a closed polyline that is already in the database, using ANSI31 at scale
        /// patternFillFactor, colour 8, on layerName. It uses its own document lock and transaction
        /// and regenerates the editor after committing.
        /// </summary>
        public void CreateHatch(Polyline pl)
        {
            Database acDb = acDoc.Database;
            //使用锁定文档,开启事务
            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
                {
                    //操作使用数据库，实体实例化
                    Autodesk.AutoCAD.EditorInput.Editor acEd = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                    //图块
                    BlockTable acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                    //创建闭合多段线边界
                    pl.Closed = true;
                    //创建填充边界       
                    ObjectIdCollection ObjIdCol = new ObjectIdCollection();
                    // pl.Id is valid only because the caller has already appended the polyline to
                    // model space.
                    ObjIdCol.Add(pl.Id);
                    //创建填充实例化 ，填充
                    Hatch acHatch = new Hatch { Layer = layerName, PatternScale = patternFillFactor, ColorIndex = 8 };
                    acBlkTblRec.AppendEntity(acHatch);
                    acTrans.AddNewlyCreatedDBObject(acHatch, true);
                    //关联边界都保持为true,实体赋值
                    acHatch.Associative = true;
                    //填充样式
                    try
                    {
                        // If the pattern cannot be set, the method returns without Commit.
                        // Disposing the transaction then aborts it, and the appended hatch is
                        // dropped.
                        acHatch.SetHatchPattern(HatchPatternType.CustomDefined, "ANSI31");
                    }
                    catch (Exception)
                    {
                        Application.ShowAlertDialog("未找到改填充，请查看“我的文档\\PeltetixCADPreferences\\pattern”中是否有该文件！");
                        return;
                    }

                    acHatch.Normal = Vector3d.ZAxis;
                    //必须按照这方式添加边界，具体效果还不知道
                    acHatch.AppendLoop(HatchLoopTypes.Default, ObjIdCol);
                    acHatch.EvaluateHatch(true);
                    acTrans.Commit();
                    acEd.Regen();
                }
            }
        }

        //层数改变则dataGrid需要重绘
        private void floorNumValue_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // IsLoaded keeps these handlers from running while InitializeComponent sets the
            // initial text, when the other boxes and floorInformation may not exist yet.
            if (!IsLoaded) return;
            var txtStr = floorNumValue.Text.Trim();
            if (txtStr != "")
            {
                // The pattern accepts only positive integers with no leading zero and an optional
                // "+", such as "3" or "+12", but not "0" or "05". Rejected text is cleared, which
                // fires this handler again with an empty string that is ignored.
                if (!Regex.IsMatch(txtStr, @"^\+?[1-9][0-9]*$") && txtStr != "")
                {
                    floorNumValue.Text = "";
                }
                else
                {
                    CreateListView(Convert.ToInt32(floorNumValue.Text));
                }
            }
        }

        /// <summary>
        /// A new floor height changes every row: stairTotalNum is recomputed and every row, the
        /// last one included, gets the same height and the same front/back split. For example, 3000
        /// / 150 = 20 gives 10/10.
        /// </summary>
        private void floorHeight_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            var txtStr = floorHeight.Text.Trim();
            if (txtStr != "")
            {
                // Same positive-integer pattern as the floor count, so decimal floor heights are
                // cleared.
                if (!Regex.IsMatch(txtStr, @"^\+?[1-9][0-9]*$") && txtStr != "")
                {
                    floorHeight.Text = "";
                }
                else
                {
                    // Convert.ToInt32 rounds to the nearest integer. A step height of 0 makes the
                    // quotient infinite, and Convert.ToInt32 then throws OverflowException.
                    stairTotalNum = Convert.ToInt32(Convert.ToDouble(floorHeight.Text) / Convert.ToDouble(stepHeight.Text));
                    List<FloorInformation> floorInformationList = floorInformation.FloorList.ToList();
                    foreach (FloorInformation ff in floorInformationList)
                    {
                        ff.floorHeight = Convert.ToDouble(floorHeight.Text);
                        AutoStairNum(ff, stairTotalNum);
                    }
                    // FloorList is given a new collection built from the same row objects.
                    floorInformation.FloorList = new ObservableCollection<FloorInformation>(floorInformationList);
                }
            }
        }

        /// <summary>
        /// A new right platform length is copied into every row and the collection is reassigned.
        /// </summary>
        private void rightPlatformLength_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            var txtStr = rightPlatformLength.Text.Trim();
            if (txtStr != "")
            {
                // This pattern accepts text that starts with a minus sign or ends in a number such
                // as 12, 12. or 12.5; any other text is cleared.
                if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
                {
                    rightPlatformLength.Text = "";
                }
                else
                {
                    List<FloorInformation> floorInformationList = floorInformation.FloorList.ToList();
                    foreach (FloorInformation ff in floorInformationList)
                    {
                        ff.rightPlatformLength = Convert.ToDouble(rightPlatformLength.Text);
                    }
                    floorInformation.FloorList = new ObservableCollection<FloorInformation>(floorInformationList);
                }
            }
        }

        /// <summary>
        /// A new left platform length is copied into every row, the same way as the right length.
        /// </summary>
        private void leftPlatformLength_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            var txtStr = leftPlatformLength.Text.Trim();
            if (txtStr != "")
            {
                if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
                {
                    leftPlatformLength.Text = "";
                }
                else
                {
                    List<FloorInformation> floorInformationList = floorInformation.FloorList.ToList();
                    foreach (FloorInformation ff in floorInformationList)
                    {
                        ff.leftPlatformLength = Convert.ToDouble(leftPlatformLength.Text);
                    }
                    floorInformation.FloorList = new ObservableCollection<FloorInformation>(floorInformationList);
                }
            }
        }

        /// <summary>
        /// Splits n steps between the two flights, giving the front flight the extra step when n is
        /// odd. For example, 20 gives 10/10, 17 gives 9/8, and 0 gives 0/0.
        /// </summary>
        public void AutoStairNum(FloorInformation singleFloor, int n)
        {
            if (n % 2 == 0)
            {
                singleFloor.frontStairNum = n / 2;
                singleFloor.backStairNum = n - singleFloor.frontStairNum;
            }
            else
            {
                singleFloor.frontStairNum = n / 2 + 1;
                singleFloor.backStairNum = n - singleFloor.frontStairNum;
            }
        }

        /// <summary>
        /// A new step height recomputes stairTotalNum from the floorHeight box and resets every
        /// row's height and split, the same way as a floor-height change.
        /// </summary>
        private void stepHeight_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            var txtStr = stepHeight.Text.Trim();
            if (txtStr != "")
            {
                if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
                {
                    stepHeight.Text = "";
                }
                else
                {
                    stairTotalNum = Convert.ToInt32(Convert.ToDouble(floorHeight.Text) / Convert.ToDouble(stepHeight.Text));
                    List<FloorInformation> floorInformationList = floorInformation.FloorList.ToList();
                    foreach (FloorInformation ff in floorInformationList)
                    {
                        ff.floorHeight = Convert.ToDouble(floorHeight.Text);
                        AutoStairNum(ff, stairTotalNum);
                    }
                    floorInformation.FloorList = new ObservableCollection<FloorInformation>(floorInformationList);
                }
            }
        }

        /// <summary>
        /// An edit in a row's height cell selects that row through the TextBox's DataContext. When
        /// the value is over 1000, only that row's height and split are recomputed, e.g. 3300 / 150
        /// = 22 gives 11/11, and the row is written back at SelectedIndex.
        /// </summary>
        private void floorHeightCell_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!IsLoaded) return;
            var txtStr = ((System.Windows.Controls.TextBox)sender).Text.Trim();
            if (txtStr != "")
            {
                if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
                {
                    ((System.Windows.Controls.TextBox)sender).Text = "";
                }
                else
                {
                    floorList.SelectedItem = ((System.Windows.Controls.TextBox)sender).DataContext;
                    // Values of 1000 or less are left in the cell without updating the row.
                    if (Convert.ToDouble(((System.Windows.Controls.TextBox)sender).Text) > 1000)
                    {
                        int n = Convert.ToInt32(Convert.ToDouble(((System.Windows.Controls.TextBox)sender).Text) / Convert.ToDouble(stepHeight.Text));
                        FloorInformation p = floorList.SelectedItem as FloorInformation;
                        p.floorHeight = Convert.ToDouble(((System.Windows.Controls.TextBox)sender).Text);
                        AutoStairNum(p, n);
                        List<FloorInformation> floorInformationList = floorInformation.FloorList.ToList();
                        floorInformationList[floorList.SelectedIndex] = p;
                        floorInformation.FloorList = new ObservableCollection<FloorInformation>(floorInformationList);
                    }

                }
            }
        }

        /// <summary>
        /// This and the handlers below only clear text that fails the decimal pattern. They have no
        /// IsLoaded check, and their values are read only when the stair is drawn.
        /// </summary>
        private void beamHeight_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = beamHeight.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                beamHeight.Text = "";
            }
        }
        private void beamWidth_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = beamWidth.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                beamWidth.Text = "";
            }
        }

        /// <summary>
        /// Floor thickness sets how far the landing slab outline drops below each landing finish.
        /// </summary>
        private void floorThickness_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = floorThickness.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                floorThickness.Text = "";
            }
        }

        /// <summary>
        /// Stair thickness is the offset distance used for the soffit line in both flights.
        /// </summary>
        private void stairThickness_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = stairThickness.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                stairThickness.Text = "";
            }
        }

        /// <summary>
        /// Handrail height is the vertical rise of each handrail above the step profile.
        /// </summary>
        private void handrailHeight_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = handrailHeight.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                handrailHeight.Text = "";
            }
        }

        /// <summary>
        /// Step surface thickness is passed to DrawStairFront as surfaceWidth, the shift of the
        /// finish underside.
        /// </summary>
        private void stepSurfaceThickness_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = stepSurfaceThickness.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                stepSurfaceThickness.Text = "";
            }
        }

        //踏步宽度出现变化
        private void stepWidth_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Step width is the horizontal tread length used for every step in both flights.
            var txtStr = stepWidth.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                stepWidth.Text = "";
            }
        }

        /// <summary>
        /// ele is the base elevation added to every elevation label's height above stairStartPoint.
        /// </summary>
        private void ele_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            var txtStr = ele.Text.Trim();
            if (!Regex.IsMatch(txtStr, @"^(\-)\d?|([0-9]+[.]?[0-9]*)$") && txtStr != "")
            {
                ele.Text = "";
            }
        }
    }
}
