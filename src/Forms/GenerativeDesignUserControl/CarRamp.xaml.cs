/*
 * Draws a car ramp section into the active AutoCAD drawing from values typed into this WPF panel.
 * The button handler closes the host window and runs CarRampMain. CarRampMain reads the text
 * boxes, asks for a start point, builds the ramp profile points and offsets them to get the slab
 * and beam outline. It then draws the profile, outline and annotations, and passes the outline
 * pieces to Mergepolylines. Mergepolylines erases those pieces, joins them into one polyline on
 * layer A-墙体, fills it through CreateHatch and moves it above the fill. The TextChanged handlers
 * clear any box whose edited text fails its pattern, so edited text is either empty or matching.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Text.RegularExpressions;
namespace ObraRix.Forms.GenerativeDesignUserControl
{
    /// <summary>
    /// CarRamp.xaml 的交互逻辑
    /// </summary>
    public partial class CarRamp : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Field initializers run once, when the control is constructed, so this holds the document
        /// that was active at that moment even if another drawing becomes active later.
        /// </summary>
        private Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        /// <summary>
        /// Taken from the same active document as acDoc. Mergepolylines and CreateHatch open the
        /// block table and model space through it.
        /// </summary>
        private Autodesk.AutoCAD.DatabaseServices.Database acDb = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;

        public CarRamp()
        {
            InitializeComponent();
            // Preselects the first direction entry, so slopeDirection.Text holds a value when
            // CarRampMain compares it.
            slopeDirection.SelectedIndex = 0;
        }

        #region 汽车坡道绘制

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The host window is closed before any drawing starts, so it is no longer open when
            // the start-point prompt runs in the editor.
            Window win = Window.GetWindow(this);
            win.Close();
            CarRampMain();
        }

        /// <summary>
        /// 该函数为汽车坡道绘图执行函数
        /// </summary>
        private void CarRampMain()
        {

            // All twelve boxes must hold text. Only startElevation can contain a lone "-", because
            // its pattern lets the number part be empty. On failure the message is shown and
            // nothing is drawn.
            if (slopeText.Text == "" || lowLength.Text == "" || upLength.Text == "" || rampHeight.Text == "" || startElevation.Text == "" || startElevation.Text.Trim() == "-"
                || LPlatformTxt.Text == "" || RPlatformTxt.Text == "" || surfaceTxt.Text == "" || rampslabTxt.Text == ""
                || beamwidthTxt.Text == "" || beamheightTxt.Text == "")
            {
                System.Windows.MessageBox.Show("内容不能为空，程序退出！");
            }
            else
            {

                CommonFunction.Hcadlib bs = new CommonFunction.Hcadlib();
                //获取用户输入绘图参数
                double slope = Convert.ToDouble(slopeText.Text);//获取用户输入的汽车坡道坡比
                // Read as whole numbers and widened to double, so later expressions such as hei /
                // slope * 100 and llength * slope / 200 are computed in floating point.
                double llength = Convert.ToInt32(lowLength.Text);//获取用户输入的汽车坡道起坡处平台长度
                double ulength = Convert.ToInt32(upLength.Text);//获取用户输入的汽车坡道变坡处平台长度
                double hei = Convert.ToInt32(rampHeight.Text);//获取用户输入的汽车坡道高度
                // The start elevation can be negative or decimal. Later levels add rises divided
                // by 1000 to it, so a rise of 3000 drawing units adds 3.
                double ele = Convert.ToDouble(startElevation.Text);//获取用户输入的汽车坡道起坡点标高
                // plL is always the level platform at the left (lower X) end of the profile and
                // plR the one at the right end, whichever way the ramp climbs.
                int plL = Convert.ToInt32(LPlatformTxt.Text);//获取用户输入的汽车坡道左侧平台长度
                int plR = Convert.ToInt32(RPlatformTxt.Text);//获取用户输入的汽车坡道右侧平台长度
                // surface and surface + rampslab are used as offset distances; bw and bh size the
                // edge beams drawn under each slope break.
                int surface = Convert.ToInt32(surfaceTxt.Text);//获取用户输入的坡道构件表层厚度
                int rampslab = Convert.ToInt32(rampslabTxt.Text);//获取用户输入的坡道构件坡道板厚度
                int bw = Convert.ToInt32(beamwidthTxt.Text);//获取用户输入的坡道构件边梁宽度
                int bh = Convert.ToInt32(beamheightTxt.Text);//获取用户输入的坡道构件边梁高度

                //定义全局变量，包含绘图所需内容
                bool flag = true;//方向标志
                // Empty polyline that Mergepolylines turns into the joined outline and adds to
                // model space.
                Polyline pl = new Polyline();//轮廓粗实线
                // Collects the ids of the outline pieces that Mergepolylines erases and joins.
                List<ObjectId> objIds = new List<ObjectId>();//轮廓粗实线1num
                // pts_ld1 is the profile. pts_ld2 and pts_ld3 are its offsets, and the code
                // indexes them by the same positions as pts_ld1: four points for a single slope
                // and six for a variable slope.
                Point3dCollection pts_ld1 = new Point3dCollection();//起点段轮廓点集
                Point3dCollection pts_ld2 = new Point3dCollection();//坡度1段轮廓点集
                Point3dCollection pts_ld3 = new Point3dCollection();//坡度2段轮廓点集
                Point3dCollection pts_ld4 = new Point3dCollection();//坡道构件点集
                //确定坡道方向
                if (slopeDirection.Text == "左低右高")
                {
                    // true: the picked start point is the low left end and the ramp climbs toward
                    // larger X.
                    flag = true;
                }
                else if (slopeDirection.Text == "左高右低")
                {
                    // false: the start point is the low right end and the ramp climbs toward
                    // smaller X.
                    flag = false;
                }
                else
                {
                    // For any other text only a message is shown; flag keeps its initial true, so
                    // drawing continues in the left-low direction.
                    bs.caddisplay("\n坡道方向不符合规范要求！");
                }
                //绘制汽车坡道
                Point3d startPoint = bs.Getmypoint("\n请选择坡道起点\n");
                //更改角度绘制方向
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("ANGDIR", 0);
                //单坡
                Point3d pt2 ;
                // pt3 and pt4 are only assigned and used in the variable-slope branch.
                Point3d pt3;
                Point3d pt4;
                // Slopes up to 10 (percent, since the run is hei / slope * 100) give one straight
                // slope. The slope box only accepts 1 to 15, so the two branches cover every
                // accepted value. Example: hei 3000 at slope 10 gives a run of 3000 / 10 * 100 =
                // 30000.
                if (slope <= 10)
                {
                    if (flag)
                    {
                        //计算坡道底标高点
                        pt2 = new Point3d(startPoint.X + hei / slope * 100, startPoint.Y + hei, 0);
                        //添加轮廓点集
                        pts_ld1.Add(new Point3d(startPoint.X - plL, startPoint.Y, 0));
                        // Points go in left to right: left platform end, low end, high end, right
                        // platform end.
                        pts_ld1.Add(startPoint);
                        pts_ld1.Add(pt2);
                        pts_ld1.Add(new Point3d(pt2.X + plR, pt2.Y, 0));
                    }
                    else
                    {
                        //计算坡道底标高点
                        pt2 = new Point3d(startPoint.X - hei / slope * 100, startPoint.Y + hei, 0);
                        //添加轮廓点集
                        pts_ld1.Add(new Point3d(pt2.X - plL, pt2.Y, 0));
                        // In this direction the list starts at the high left end, so it still runs
                        // left to right. Indices 1 and 2 are always the left and right ends of the
                        // sloped segment.
                        pts_ld1.Add(pt2);
                        pts_ld1.Add(startPoint);
                        pts_ld1.Add(new Point3d(startPoint.X + plR, startPoint.Y, 0));
                    }
                    //绘制多段线，根据1段点集
                    Polyline nullPl = new Polyline();
                    // Vertices get zero bulge and width, so every segment is straight. This
                    // polyline is never added to the database; it only feeds OffsetPtCOL.
                    for (int i = 0; i < pts_ld1.Count; i++)
                    {
                        //添加顶点，如果有宽度，四个地方都多处了一个值，需删除
                        nullPl.AddVertexAt(i, new Point2d(pts_ld1[i].X, pts_ld1[i].Y), 0, 0, 0);
                    }
                    //向外偏移
                    if (flag)
                    {
                        // pts_ld2 is the profile offset by the surface layer, and pts_ld3 lies a
                        // further rampslab beyond it. Segment 1–2 of pts_ld3 is the inner slab
                        // face that the beam faces meet.
                        pts_ld2 = OffsetPtCOL(nullPl, surface);
                        pts_ld3 = OffsetPtCOL(nullPl, surface + rampslab);
                    }
                    else
                    {
                        pts_ld2 = OffsetPtCOL(nullPl, surface);//构件外轮廓
                        pts_ld3 = OffsetPtCOL(nullPl, surface + rampslab);//构件内轮廓
                    }
                    //求坡道梁线和表层线交点
                    Point3d pt2dTopLeft_top = GetIntersection(new Point3d(pts_ld2[1].X + bw, pts_ld2[1].Y - surface - bh,0), new Point3d(pts_ld2[1].X + bw, pts_ld2[1].Y - bh,0), pts_ld3[1], pts_ld3[2]);
                    // Same construction at the high break. The vertical line at pts_ld2[2].X - bw
                    // meets pts_ld3's sloped segment, so this beam sits on the inner side of that
                    // break.
                    Point3d pt2dTopRight_top = GetIntersection(new Point3d(pts_ld2[2].X - bw, pts_ld2[2].Y- surface - bh,0), new Point3d(pts_ld2[2].X - bw, pts_ld2[2].Y - bh, 0), pts_ld3[1], pts_ld3[2]);
                    //添加构件线，左侧呢内构件线
                    pts_ld4.Add(pts_ld2[0]);
                    // pts_ld4 starts at pts_ld2[0] and later ends at pts_ld2[3], the two ends of
                    // the pts_ld2 polyline. The two polylines therefore meet at both ends and can
                    // be joined into one closed loop.
                    pts_ld4.Add(pts_ld3[0]);
                    //添加构件线，左侧下构件线
                    pts_ld4.Add(new Point3d(pts_ld2[1].X, pts_ld2[1].Y - rampslab, 0));
                    // Lower beam: the outline drops to bh below pts_ld2[1], runs bw toward the
                    // ramp, then climbs to the intersection point on the inner slab face.
                    pts_ld4.Add(new Point3d(pts_ld2[1].X, pts_ld2[1].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[1].X + bw, pts_ld2[1].Y - bh, 0));
                    pts_ld4.Add(pt2dTopLeft_top);
                    //添加构件线，右侧下构件线
                    pts_ld4.Add(pt2dTopRight_top);
                    // Mirror of the lower beam: from the inner face, down to the beam bottom, then
                    // across bw back to the vertical through pts_ld2[2].
                    pts_ld4.Add(new Point3d(pts_ld2[2].X - bw, pts_ld2[2].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[2].X, pts_ld2[2].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[2].X, pts_ld2[2].Y - rampslab, 0));
                    //添加构件线，右侧外构件线
                    pts_ld4.Add(pts_ld3[3]);
                    // Returns across the slab thickness at the right end and closes on pts_ld2's
                    // last vertex.
                    pts_ld4.Add(pts_ld2[3]);
                    //创建多段线
                    bs.CreatePolyline(pts_ld1, "A-其他", 6, 0, false);
                    // Only the outline pieces go into objIds. The pts_ld1 profile stays a separate
                    // polyline on layer A-其他.
                    objIds.Add(bs.CreatePolyline(pts_ld2, "0", 256, 0, false));//内轮廓
                    objIds.Add(bs.CreatePolyline(pts_ld4, "0", 256, 0, false));//构件线
                    //绘制坡道标注
                    Point3d TextMiddlePoint = new Point3d((startPoint.X + pt2.X) / 2, (startPoint.Y + pt2.Y) / 2, 0);
                    // Arrow and text sit 150 and 203 units above the midpoint of the sloped
                    // segment. slope / 100 passes the gradient as a fraction, for example 10
                    // becomes 0.1.
                    bs.CreateArrow(new Point3d(TextMiddlePoint.X, TextMiddlePoint.Y + 150, 0), "A-符号标注", 3, false, slope / 100, flag);
                    bs.CreateBCText("i=" + Convert.ToString(slope) + "%", new Point3d(TextMiddlePoint.X, TextMiddlePoint.Y + 203, 0), 180, slope / 100, "PUB_TEXT", 7, flag);
                    //坡度引出线
                    bs.CreateDimension(startPoint, "PUB_TEXT", "A-引出标注", 3, "起坡线", flag);
                    // With a single slope both ends of the sloped segment are marked with the same
                    // leader text.
                    bs.CreateDimension(pt2, "PUB_TEXT", "A-引出标注", 3, "起坡线", flag);
                    ////坡度线标高
                    bs.CreateElevation(startPoint, "PUB_TEXT", "A-标高标注", ele, flag);
                    // The high end is labelled ele plus hei / 1000, so a start of -3.6 with hei
                    // 3000 reads -0.6.
                    bs.CreateElevation(pt2, "PUB_TEXT", "A-标高标注", ele + hei / 1000, flag);
                    ////合并所有线段
                    Mergepolylines(pl, objIds);
                }

                //变坡
                else if (slope > 10 & slope <= 15)
                {
                    //计算坡道点坐标
                    if (flag)
                    {
                        // Example with slope 12, llength 3600, ulength 3600 and hei 4000: the low
                        // transition runs 3600 at half slope and rises 3600 * 12 / 200 = 216.
                        pt2 = new Point3d(startPoint.X + llength, startPoint.Y + llength * slope / 200, 0);
                        // The main segment takes the rise left after both transitions: 4000 - 7200
                        // * 12 / 200 = 3568. Its run is 3568 / 12 * 100 ≈ 29733.
                        pt3 = new Point3d(pt2.X + (hei - (ulength + llength) * slope / 200) / slope * 100, pt2.Y + hei - (ulength + llength) * slope / 200, 0);
                        // The upper transition adds another 216, so pt4 ends exactly hei above the
                        // start: 216 + 3568 + 216 = 4000.
                        pt4 = new Point3d(pt3.X + ulength, pt3.Y + ulength * slope / 200, 0);
                        //添加轮廓点集
                        pts_ld1.Add(new Point3d(startPoint.X - plL, startPoint.Y, 0));
                        pts_ld1.Add(startPoint);
                        pts_ld1.Add(pt2);
                        pts_ld1.Add(pt3);
                        pts_ld1.Add(pt4);
                        pts_ld1.Add(new Point3d(pt4.X + plR, pt4.Y, 0));
                    }
                    else
                    {
                        // Same three segments measured toward smaller X, so pt4 is the high left
                        // end.
                        pt2 = new Point3d(startPoint.X - llength, startPoint.Y + llength * slope / 200, 0);
                        pt3 = new Point3d(pt2.X - (hei - (ulength + llength) * slope / 200) / slope * 100, pt2.Y + hei - (ulength + llength) * slope / 200, 0);
                        pt4 = new Point3d(pt3.X - ulength, pt3.Y + ulength * slope / 200, 0);
                        //添加轮廓点集
                        pts_ld1.Add(new Point3d(pt4.X - plL, pt4.Y, 0));
                        // Added from the high left end so the list still runs left to right.
                        // Vertex 0 is the left platform end and vertex 5 the right one.
                        pts_ld1.Add(pt4);
                        pts_ld1.Add(pt3);
                        pts_ld1.Add(pt2);
                        pts_ld1.Add(startPoint);
                        pts_ld1.Add(new Point3d(startPoint.X + plR, startPoint.Y, 0));
                    }
                    //绘制多段线，根据点集
                    Polyline nullPl = new Polyline();
                    // Six-vertex helper polyline, used only as the offset source.
                    for (int i = 0; i < pts_ld1.Count; i++)
                    {
                        nullPl.AddVertexAt(i, new Point2d(pts_ld1[i].X, pts_ld1[i].Y), 0, 0, 0);
                    }
                    //向外偏移
                    if (flag)
                    {
                        pts_ld2 = OffsetPtCOL(nullPl, surface);
                        pts_ld3 = OffsetPtCOL(nullPl, surface + rampslab);
                    }
                    else
                    {
                        pts_ld2 = OffsetPtCOL(nullPl, surface);//构件外轮廓
                        pts_ld3 = OffsetPtCOL(nullPl, surface + rampslab);//构件内轮廓
                    }
                    //求坡道梁线和表层线交点
                    Point3d pt2dTopLeft_LTop = GetIntersection(new Point3d(pts_ld2[1].X + bw, pts_ld2[1].Y - surface - bh, 0), new Point3d(pts_ld2[1].X + bw, pts_ld2[1].Y - bh, 0), pts_ld3[1], pts_ld3[2]);
                    // Beams at the two inner breaks straddle the vertex by bw / 2 on each side,
                    // and each half meets the slab face of its own segment. bw / 2 is integer
                    // division, so a width of 301 gives 150 on each side.
                    Point3d pt2dTopLeft_MidLeft = GetIntersection(new Point3d(pts_ld2[2].X - bw / 2, pts_ld2[2].Y - surface - bh, 0), new Point3d(pts_ld2[2].X - bw / 2, pts_ld2[2].Y - bh, 0), pts_ld3[1], pts_ld3[2]);
                    Point3d pt2dTopRight_MidLeft = GetIntersection(new Point3d(pts_ld2[2].X + bw / 2, pts_ld2[2].Y - surface - bh, 0), new Point3d(pts_ld2[2].X + bw / 2, pts_ld2[2].Y - bh, 0), pts_ld3[2], pts_ld3[3]);
                    Point3d pt2dTopLeft_MidRight = GetIntersection(new Point3d(pts_ld2[3].X - bw / 2, pts_ld2[3].Y - surface - bh, 0), new Point3d(pts_ld2[3].X - bw / 2, pts_ld2[3].Y - bh, 0), pts_ld3[2], pts_ld3[3]);
                    Point3d pt2dTopRight_MidRight = GetIntersection(new Point3d(pts_ld2[3].X + bw / 2, pts_ld2[3].Y - surface - bh, 0), new Point3d(pts_ld2[3].X + bw / 2, pts_ld2[3].Y - bh, 0), pts_ld3[3], pts_ld3[4]);
                    // The end beams at vertices 1 and 4 keep the full width bw, placed on the ramp
                    // side as in the single-slope case.
                    Point3d pt2dTopLeft_RTop = GetIntersection(new Point3d(pts_ld2[4].X - bw, pts_ld2[4].Y - surface - bh, 0), new Point3d(pts_ld2[4].X - bw, pts_ld2[4].Y - bh, 0), pts_ld3[3], pts_ld3[4]);
                    //添加构件线，左侧呢内构件线
                    pts_ld4.Add(pts_ld2[0]);
                    pts_ld4.Add(pts_ld3[0]);
                    //添加构件线，左侧下构件线
                    pts_ld4.Add(new Point3d(pts_ld2[1].X, pts_ld2[1].Y - rampslab, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[1].X, pts_ld2[1].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[1].X + bw, pts_ld2[1].Y - bh, 0));
                    pts_ld4.Add(pt2dTopLeft_LTop);
                    pts_ld4.Add(pt2dTopLeft_MidLeft);
                    //添加构件线，右侧下构件线
                    pts_ld4.Add(new Point3d(pts_ld2[2].X - bw / 2, pts_ld2[2].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[2].X + bw / 2, pts_ld2[2].Y - bh, 0));
                    pts_ld4.Add(pt2dTopRight_MidLeft);
                    pts_ld4.Add(pt2dTopLeft_MidRight);
                    // Beam under vertex 3, built the same way between the two intersection points
                    // on segments 2–3 and 3–4.
                    pts_ld4.Add(new Point3d(pts_ld2[3].X - bw / 2, pts_ld2[3].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[3].X + bw / 2, pts_ld2[3].Y - bh, 0));
                    pts_ld4.Add(pt2dTopRight_MidRight);
                    pts_ld4.Add(pt2dTopLeft_RTop);
                    pts_ld4.Add(new Point3d(pts_ld2[4].X - bw, pts_ld2[4].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[4].X, pts_ld2[4].Y - bh, 0));
                    pts_ld4.Add(new Point3d(pts_ld2[4].X, pts_ld2[4].Y - rampslab, 0));
                    //添加构件线，右侧外构件线
                    pts_ld4.Add(pts_ld3[5]);
                    pts_ld4.Add(pts_ld2[5]);
                    //创建多段线
                    bs.CreatePolyline(pts_ld1, "A-其他", 6, 0, false);
                    objIds.Add(bs.CreatePolyline(pts_ld2, "0", 2, 0, false));
                    objIds.Add(bs.CreatePolyline(pts_ld4, "0", 2, 0, false));

                    // Midpoints of the main segment and of the two transitions. Each gets its own
                    // arrow and slope text.
                    Point3d TextMiddlePoint = new Point3d((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2, 0);
                    Point3d TextMiddlePoint1 = new Point3d((startPoint.X + pt2.X) / 2, (startPoint.Y + pt2.Y) / 2, 0);
                    Point3d TextMiddlePoint2 = new Point3d((pt3.X + pt4.X) / 2, (pt3.Y + pt4.Y) / 2, 0);
                    bs.CreateArrow(new Point3d(TextMiddlePoint.X, TextMiddlePoint.Y + 150, 0), "A-符号标注", 3, false, slope / 100, flag);
                    // Transitions are labelled with half the slope. slope / 200 is the fraction,
                    // and the text uses slope / 2, so 12 reads "i=6%".
                    bs.CreateArrow(new Point3d(TextMiddlePoint1.X, TextMiddlePoint1.Y + 150, 0), "A-符号标注", 3, false, slope / 200, flag);
                    bs.CreateArrow(new Point3d(TextMiddlePoint2.X, TextMiddlePoint2.Y + 150, 0), "A-符号标注", 3, false, slope / 200, flag);
                    bs.CreateBCText("i=" + Convert.ToString(slope) + "%", new Point3d(TextMiddlePoint.X, TextMiddlePoint.Y + 203, 0), 180, slope / 100, "0", 7, flag);
                    bs.CreateBCText("i=" + Convert.ToString(slope / 2) + "%", new Point3d(TextMiddlePoint1.X, TextMiddlePoint1.Y + 203, 0), 180, slope / 200, "0", 7, flag);
                    bs.CreateBCText("i=" + Convert.ToString(slope / 2) + "%", new Point3d(TextMiddlePoint2.X, TextMiddlePoint2.Y + 203, 0), 180, slope / 200, "0", 7, flag);
                    //坡度引出线
                    bs.CreateDimension(startPoint, "PUB_TEXT", "A-引出标注", 3, "起坡线", flag);
                    // Outer ends are marked as start-of-slope lines and the two inner breaks as
                    // change-of-slope lines.
                    bs.CreateDimension(pt4, "PUB_TEXT", "A-引出标注", 3, "起坡线", flag);
                    bs.CreateDimension(pt2, "PUB_TEXT", "A-引出标注", 3, "变坡线", flag);
                    bs.CreateDimension(pt3, "PUB_TEXT", "A-引出标注", 3, "变坡线", flag);
                    ////坡度线标高
                    bs.CreateElevation(startPoint, "PUB_TEXT", "A-标高标注", ele, flag);
                    // With the example above: pt2 reads ele + 0.216, pt3 reads ele + 4 - 0.216 =
                    // ele + 3.784, and pt4 reads ele + 4.
                    bs.CreateElevation(pt2, "PUB_TEXT", "A-标高标注", ele + llength * slope / (200 * 1000), flag);
                    bs.CreateElevation(pt3, "PUB_TEXT", "A-标高标注", ele + (hei / 1000 - ulength * slope / (200 * 1000)), flag);
                    bs.CreateElevation(pt4, "PUB_TEXT", "A-标高标注", ele + hei / 1000, flag);
                    ////合并所有线段
                    Mergepolylines(pl, objIds);
                }

            }
        }
        #endregion

        #region 求坡道梁线和表层线交点
        /// <summary>
        /// Treats both inputs as infinite lines through two points each. For a vertical line the
        /// slope is not computed and the intersection uses that line's X. Parallel or coincident
        /// lines return the origin, the same value the default case gives.
        /// </summary>
        public static Point3d GetIntersection(Point3d lineFirstStar, Point3d lineFirstEnd, Point3d lineSecondStar, Point3d lineSecondEnd)
        {
            Point3d pot = new Point3d(0, 0, 0);
            // Each slope holds a value only when its bit is set in flag below; otherwise it stays
            // 0 and is not read.
            double KLine1 = 0, KLine2 = 0;
            // 0为 两条线斜率都不存在 1为 仅第一条线斜率存在 2为 仅第二条线斜率存在 3为 斜率都存在
            int flag = 0;
            if (lineFirstStar.X != lineFirstEnd.X)//如果不平行于Y轴
            {
                KLine1 = (lineFirstEnd.Y - lineFirstStar.Y) / (lineFirstEnd.X - lineFirstStar.X);//计算第一条直线的斜率
                // Bit 1 marks that the first line has a slope and bit 2 the second, so flag ends
                // as 0, 1, 2 or 3.
                flag |= 0x01;
            }
            if (lineSecondStar.X != lineSecondEnd.X)//如果不平行于Y轴
            {
                KLine2 = (lineSecondEnd.Y - lineSecondStar.Y) / (lineSecondEnd.X - lineSecondStar.X);//计算第二条直线的斜率
                flag |= 0x02;
            }
            switch (flag)
            {
                // Both lines are vertical. The origin is returned whether their X values match or
                // not.
                case 0://如果通过计算坡度两条直线斜率都平行于Y轴
                    if (lineFirstStar.X == lineSecondStar.X)//两条线重合则驻留一个点
                    {
                        return new Point3d(0, 0, 0);
                    }
                    else//则无交点
                        return
                        new Point3d(0, 0, 0);
                // Evaluates the first line at the second line's X. Example: first line through
                // (0,0) and (2000,100) with slope 0.05, second line vertical at X 1000: y = (0 -
                // 1000) * (-0.05) + 0 = 50, giving (1000, 50).
                case 1://第一条线不平行于Y轴，第二条线平行于Y轴
                    double x1 = lineSecondStar.X;
                    double y1 = (lineFirstStar.X - x1) * (-KLine1) + lineFirstStar.Y;
                    return new Point3d(x1, y1, 0);
                // The case used by every beam construction: the vertical beam-face line is first
                // and the sloped slab face second, so the result lies on the slab face at the
                // beam's X.
                case 2:////第一条线平行于Y轴，第二条线不平行于Y轴
                    double x2 = lineFirstStar.X;
                    double y2 = (lineSecondStar.X - x2) * (-KLine2) + lineSecondStar.Y;
                    return new Point3d(x2, y2, 0);
                // Equal slopes return the origin. Example otherwise: slope 1 through (0,0) and
                // slope -1 through (0,2) give mX = (0 - 0 - 0 + 2) / 2 = 1 and my = 1, so the
                // result is (1, 1).
                case 3:
                    //两条线都不平行于Y轴
                    if (KLine1 == KLine2)//斜率相同，则平行
                        //驻留一个交点
                        return new Point3d(0, 0, 0);
                    //套用求交点公式
                    double mX = (KLine1 * lineFirstStar.X - KLine2 * lineSecondStar.X - lineFirstStar.Y + lineSecondStar.Y) / (KLine1 - KLine2);
                    double my = KLine1 * mX - KLine1 * lineFirstStar.X + lineFirstStar.Y;
                    return new Point3d(mX, my, 0);
                default:
                    return new Point3d(0, 0, 0);
            }
        }

        #endregion

        #region 坡道向外偏移
        /// <summary>
        /// 坡道形成的多段线向外偏移
        /// </summary>
        /// <param name="acPoly">起始多多段线</param>
        /// <param name="distance">偏移距离</param>
        /// <returns>偏移后的轮廓点集</returns>
        public static Point3dCollection OffsetPtCOL(Polyline acPoly, int distance)
        {
            // GetOffsetCurves returns new curves that are not in the database, and only the first
            // one is used. The sign of distance selects the side. The callers pass only positive
            // values.
            DBObjectCollection acDBObjColl = acPoly.GetOffsetCurves(distance);
            Polyline acPoly1 = (Polyline)acDBObjColl[0];
            Point3dCollection pts = new Point3dCollection();
            Point3d pt;
            // Copies the offset polyline's vertices in order. Callers then address them by the
            // same indices as the source profile.
            for (int i = 0; i < acPoly1.NumberOfVertices; i++)
            {
                pt = acPoly1.GetPoint3dAt(i);
                pts.Add(pt);
            }
            return pts;
        }
        #endregion

        #region 为传入的多段线创建素填实心背景色
        /// <summary>
        /// 为传入的多段线创建素填实心背景
        /// </summary>
        /// <param name="pLine">传入的闭合多段线</param>
        public void CreateHatch(Polyline pLine)
        {
            //启动事务
            Autodesk.AutoCAD.DatabaseServices.Database currentDataBase = acDoc.Database;
            // The document is locked while the hatch is written. When called from Mergepolylines
            // this lock and transaction nest inside the caller's.
            using (acDoc.LockDocument())
            {
                using (Autodesk.AutoCAD.DatabaseServices.Transaction trans = currentDataBase.TransactionManager.StartTransaction())
                {
                    Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
                    Autodesk.AutoCAD.DatabaseServices.BlockTable tcblocktable = trans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as Autodesk.AutoCAD.DatabaseServices.BlockTable;
                    // The trailing false, true arguments skip erased objects and allow opening
                    // model space even if it is on a locked layer.
                    Autodesk.AutoCAD.DatabaseServices.BlockTableRecord tcblockTableRecord = trans.GetObject(tcblocktable[Autodesk.AutoCAD.DatabaseServices.BlockTableRecord.ModelSpace], Autodesk.AutoCAD.DatabaseServices.OpenMode.ForWrite, false, true) as Autodesk.AutoCAD.DatabaseServices.BlockTableRecord;
                    //要选择的闭合多段线作为边界
                    pLine.Closed = true;
                    // 创建一个 ObjectId 子集
                    ObjectIdCollection ObjIdCol = new ObjectIdCollection();
                    // The boundary is given by id, so pLine must already be in the database.
                    // Mergepolylines appends it before calling.
                    ObjIdCol.Add(pLine.Id);
                    //创建 Hatch
                    Autodesk.AutoCAD.DatabaseServices.Hatch hatch = new Autodesk.AutoCAD.DatabaseServices.Hatch()
                    {
                        Layer = "0",
                        PatternScale = 1,
                        ColorIndex = 252
                    };
                    // The hatch is appended and registered before its pattern and loop are set.
                    tcblockTableRecord.AppendEntity(hatch);
                    trans.AddNewlyCreatedDBObject(hatch, true);
                    // Set the associativity *after* the object has been appended
                    // to the database
                    hatch.Associative = true;
                    try
                    {
                        // SOLID gives a uniform fill in colour 252. If setting it throws, an alert
                        // is shown and the method returns without committing, so the hatch is not
                        // kept.
                        hatch.SetHatchPattern(Autodesk.AutoCAD.DatabaseServices.HatchPatternType.PreDefined, "SOLID");
                    }
                    catch (System.Exception)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("未找到栏杆_玻璃.pat，请查看“我的文档\\PeltetixCADPreferences\\pattern”中是否有该文件！");
                        return;
                    }
                    // The normal is the Z axis, so the fill lies in the XY plane where the ramp is
                    // drawn.
                    hatch.Normal = Vector3d.ZAxis;
                    //添加哪种边界类型，这里api多个重载API，我选择第二个指定实体边界方法
                    hatch.AppendLoop(Autodesk.AutoCAD.DatabaseServices.HatchLoopTypes.Default, ObjIdCol);
                    // Computes the fill geometry from the loop just appended.
                    hatch.EvaluateHatch(true);
                    //提交事务
                    trans.Commit();
                    // Redraws the editor view after commit so the new fill shows.
                    ed.Regen();
                }
            }
        }
        #endregion

        #region 合并选中线段
        /// <summary>
        /// 合并选中线段
        /// </summary>
        /// <param name="mergePolyline">相关多段线类</param>
        /// <param name="objIds">需要合并的Id</param>
        public void Mergepolylines(Polyline mergePolyline, List<ObjectId> objIds)
        {
            // Used here only to make sure the target layer exists before it is assigned.
            CommonFunction.Hcadlib bs = new CommonFunction.Hcadlib();
            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDb.TransactionManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable acBlkTbl;
                    acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // Open the Block table record Model space for write
                    BlockTableRecord acBlkTblRec;
                    acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                    // Keeps the opened entities after they are erased, because their geometry is
                    // still needed for the join.
                    Entity[] Ent = new Entity[objIds.Count];
                    for (int i = 0; i < objIds.Count; i++)
                    {
                        Entity ent = acTrans.GetObject(objIds[i], OpenMode.ForWrite, false, true) as Entity;
                        Ent[i] = ent;
                        // Erasing inside the transaction leaves the objects readable now and
                        // removes them from the drawing when the transaction commits.
                        ent.Erase(true);
                    }
                    // Gives the new polyline the same coordinate system as the first piece, so the
                    // pieces can be joined in one plane.
                    mergePolyline.TransformBy(Ent[0].Ecs);
                    Point3d sp0_ocs = ((Curve)Ent[0]).StartPoint;
                    // AddVertexAt takes 2D points in the polyline's own coordinate system, so the
                    // start point is mapped through the inverse of its Ecs.
                    Point3d sp0_wcs = sp0_ocs.TransformBy(mergePolyline.Ecs.Inverse());
                    // Seeds the empty polyline with the first piece's start point, which is
                    // pts_ld2[0]. JoinEntities then extends from this vertex.
                    mergePolyline.AddVertexAt(0, new Point2d(sp0_wcs.X, sp0_wcs.Y), 0, 0, 0);
                    // The pieces share their end points (pts_ld2's first and last vertices), so
                    // joining them yields one outline around slab and beams.
                    mergePolyline.JoinEntities(Ent);
                    mergePolyline.ColorIndex = 2;
                    //合并后的多段线加载图层，并查看图层是否存在，不存在则创建
                    bs.Createlayer("A-墙体", 2);
                    // Createlayer is called just above, so this layer exists by the time it is
                    // assigned.
                    mergePolyline.Layer = "A-墙体";
                    // Append the new object to the block table record and the
                    // transaction
                    acBlkTblRec.AppendEntity(mergePolyline);
                    // After this call mergePolyline has an ObjectId, which both the hatch boundary
                    // and the draw-order change need.
                    acTrans.AddNewlyCreatedDBObject(mergePolyline, true);
                    // fill the outline and bring it to the top above the hatch
                    Polyline plin = acTrans.GetObject(mergePolyline.ObjectId, OpenMode.ForWrite, false, true) as Polyline;
                    // CreateHatch marks the outline closed and fills it, using its own nested lock
                    // and transaction.
                    CreateHatch(plin);
                    // Draw order is stored per block table record, so model space's table is
                    // opened for write. MoveToTop lifts the outline above the solid fill.
                    DrawOrderTable dot = acTrans.GetObject(acBlkTblRec.DrawOrderTableId, OpenMode.ForWrite) as DrawOrderTable;
                    ObjectIdCollection orderIDs = new ObjectIdCollection();
                    orderIDs.Add(mergePolyline.ObjectId);
                    dot.MoveToTop(orderIDs);
                    // Commits the erasures, the merged polyline and the draw order together. If
                    // anything above throws, none of it is kept.
                    acTrans.Commit();
                }
            }
        }
        #endregion

        #region 检测窗口中的数据是否合法
        /// <summary>
        /// 检查第一个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startElevation_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = startElevation.Text.Trim();
            // Accepts an optional minus, then digits with an optional point and more digits.
            // "-3.5" and "12." stay, while "3a" clears the whole box. Because the number part is
            // optional, "-" alone passes here, and CarRampMain rejects it.
            if (!Regex.IsMatch(strContent, @"^(\-)?([0-9]+[.]?[0-9]*)?$") && strContent != "")
            {
                // Setting Text raises TextChanged again. The empty string then passes the check,
                // so this does not loop.
                startElevation.Text = "";
            }
        }

        /// <summary>
        /// 检查第二个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void slopeText_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = slopeText.Text.Trim();
            // Only whole numbers 1 to 15 pass. "0", "16" and "7.5" clear the box, which keeps
            // every accepted slope inside CarRampMain's two branches.
            if (!Regex.IsMatch(strContent, @"^([1-9]|1[0-5])$") && strContent != "")
            {
                slopeText.Text = "";
            }
        }

        /// <summary>
        /// 检查第三个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void upLength_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = upLength.Text.Trim();
            // Positive integer with an optional leading plus and no leading zero. "+250" stays and
            // Convert.ToInt32 reads it as 250, while "0250" or "2.5" clears the box.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                upLength.Text = "";
            }
        }

        /// <summary>
        /// 检查第四个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lowLength_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = lowLength.Text.Trim();
            // Same positive-integer rule for the lower transition length, which is used only when
            // the slope is above 10.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                lowLength.Text = "";
            }
        }

        /// <summary>
        /// 检查第五个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rampHeight_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = rampHeight.Text.Trim();
            // Same positive-integer rule. The rise must be at least 1, so no sloped segment gets
            // zero length.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                rampHeight.Text = "";
            }
        }

        /// <summary>
        /// 检查第六个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void surfaceTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = surfaceTxt.Text.Trim();
            // Same rule for the surface thickness, which becomes the first offset distance.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                surfaceTxt.Text = "";
            }
        }

        /// <summary>
        /// 检查第七个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rampslabTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = rampslabTxt.Text.Trim();
            // Same rule for the slab thickness, added to the surface thickness for the second
            // offset.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                rampslabTxt.Text = "";
            }
        }

        /// <summary>
        /// 检查第八个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void beamwidthTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = beamwidthTxt.Text.Trim();
            // Same rule for the beam width. An odd value is halved by integer division at the
            // inner breaks.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                beamwidthTxt.Text = "";
            }
        }

        /// <summary>
        /// 检查第九个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void beamheightTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = beamheightTxt.Text.Trim();
            // Same rule for the beam depth, measured down from pts_ld2's vertices.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                beamheightTxt.Text = "";
            }
        }

        /// <summary>
        /// 检查第十个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LPlatformTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = LPlatformTxt.Text.Trim();
            // Same rule for the left platform length.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                LPlatformTxt.Text = "";
            }
        }

        /// <summary>
        /// 检查第十一个文本框中输入的内容
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RPlatformTxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            string strContent = RPlatformTxt.Text.Trim();
            // Same rule for the right platform length.
            if (!Regex.IsMatch(strContent, @"^\+?[1-9][0-9]*$") && strContent != "")
            {
                RPlatformTxt.Text = "";
            }
        }
        #endregion
    }

}
