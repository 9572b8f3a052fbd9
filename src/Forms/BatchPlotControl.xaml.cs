/*
 * Lets the user find drawing frames in model space and plot each one to a file through the AutoCAD
 * plot engine. Frames are block references whose extents match a standard paper aspect ratio at an
 * allowed enlargement factor. The constructor captures the current layout and builds the shared
 * plot settings `ps`. `selectModel` fills `viewPaperInfomations`, which is also the list view's
 * item source. The print handler reads that list, so a selection or recognition pass must run
 * before printing. Printing makes either one file per frame or one multi-page file holding every
 * frame.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Runtime;
using DotNetARX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObraRix.CommonFunction;
using ObraRix.DWG;
using Autodesk.AutoCAD.Colors;

namespace ObraRix.Forms
{
    /// <summary>
    /// BatchPlotControl.xaml 的交互逻辑
    /// </summary>
    public partial class BatchPlotControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Built once from the layout that is current at construction. The print handler overwrites
        /// its window, plot type, device and style for every page, so each page's values stay in
        /// place until the next page sets them.
        /// </summary>
        private PlotSettingsEx ps = null;
        private Autodesk.AutoCAD.DatabaseServices.Layout layout = null;
        /// <summary>
        /// Kept so the print handler can reopen the layout in its own transaction; the Layout
        /// opened in the constructor belongs to a transaction that has already ended.
        /// </summary>
        private ObjectId layoutID = ObjectId.Null;
        /// <summary>
        /// Rebuilt by selectModel and bound as the list view's ItemsSource, so index i here and
        /// list item i in the print handler refer to the same frame.
        /// </summary>
        private List<ViewPaperInfomation> viewPaperInfomations = new List<ViewPaperInfomation>();
        /// <summary>
        /// Replaced with the block references accepted by the last recognition pass that completed
        /// without error.
        /// </summary>
        private EntityList globalEntities = new EntityList(new Entity[0]);

        public BatchPlotControl()
        {
            InitializeComponent();
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                LayoutManager lm = LayoutManager.Current;
                // Resolves the current layout's name to its id, so the layout can be reopened
                // later without keeping the opened object.
                layoutID = lm.GetLayoutId(lm.CurrentLayout);
                // GetObject opens through the transaction started above, which is the top
                // transaction at this point.
                layout = layoutID.GetObject(OpenMode.ForRead) as Layout;
                String layoutName = layout.ModelType ? "模型" : layout.LayoutName;
                // Supplies the device and colour-dependent style lists that InitializeBindingData
                // binds to the combo boxes.
                ps = new PlotSettingsEx(layout);
                tr.Commit();
            }
            // Must run after ps is assigned, because every binding reads its lists.
            InitializeBindingData();
        }

        private void InitializeBindingData()
        {
            ComboBox_PrintDevice.ItemsSource = ps.DeviceList; //设备列表绑定
            // If the device list has no entry with this exact name, nothing is selected and the
            // combo box Text stays empty; the print handler later copies that Text into the plot
            // configuration.
            ComboBox_PrintDevice.SelectedItem = "DWG To PDF.pc3";
            ComboBox_Style.ItemsSource = ps.ColorDependentPlotStyles; //打印样式
            ComboBox_Style.SelectedItem = "acad.ctb";
            // The desktop is the only preset entry; the folder button adds more.
            ComboBox_OutputPath.Items.Add(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
            ComboBox_OutputPath.SelectedItem = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); //默认输出文件夹是桌面
        }

        #region 按钮事件
        /// <summary>
        /// 单击框选按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_SelectPrintArea(object sender, RoutedEventArgs e)
        {
            // This string must equal the one compared in selectModel. Any other value skips both
            // branches and leaves the id list empty.
            selectModel("框选范围");
        }
        /// <summary>
        /// 单击检测模型空间按钮(以框为识别区域)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_RecognizePictures_Click(object sender, RoutedEventArgs e)
        {
            // Uses the same exact-match rule as the box-select string; this mode scans every
            // entity in model space.
            selectModel("识图");
        }

        /// <summary>
        /// 选择输出文件夹
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_SelectOutputPath(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // On cancel the current output folder stays selected.
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            // Existing entries are copied to strings so the chosen path can be compared as text. A
            // path that is already present returns early and is not reselected. For example,
            // picking the desktop while another folder is selected keeps that other folder.
            string dirPath = dialog.SelectedPath.Trim();
            string[] items = new string[this.ComboBox_OutputPath.Items.Count];
            for (int i = 0; i < this.ComboBox_OutputPath.Items.Count; i++)
            {
                items[i] = this.ComboBox_OutputPath.Items[i].ToString();
            }
            if (items.Contains(dirPath))
            {
                return;
            }
            this.ComboBox_OutputPath.Items.Add(dirPath);
            this.ComboBox_OutputPath.SelectedItem = dirPath;
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_PrintPaper(object sender, RoutedEventArgs e)
        {
            // The window is hidden while plotting. Every early return shows it again, and the
            // success path closes it at the end.
            Window printWindow = Window.GetWindow(this);
            printWindow.Hide();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            // The combo box Text is the folder part of every output path; file names are joined to
            // it with a backslash.
            string PrintFilePath = ComboBox_OutputPath.Text;
            if(viewPaperInfomations.Count==0)
            {
                MessageBox.Show("请先设置需要打印的内容");
                printWindow.Show();
                return;
            }

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                // Reopens the layout in this transaction, so layout.ObjectId and LayoutName are
                // read from a live object.
                layout = tr.GetObject(layoutID, OpenMode.ForRead) as Layout;
                //是否整出整图
                if (CheckBox_PrintTogether.IsChecked == true)
                {
                    // The combined mode puts every frame on its own page of one document. The file
                    // name comes from the text box, and one publish engine and one progress dialog
                    // serve all pages.
                    ListView_PaperInfo.IsEnabled = false;
                    string userDefinedFileName = this.txtUserDefinePaperName.Text;
                    if(string.IsNullOrEmpty(userDefinedFileName))
                    {
                        MessageBox.Show("请输入文件名");
                        printWindow.Show();
                        return;
                    }
                    try
                    {
                        using (var plotEngine = PlotFactory.CreatePublishEngine())
                        {
                            using (PlotProgressDialog ppd = new PlotProgressDialog(false, 1, true))
                            {
                                // nCnt is a 1-based page counter kept next to the 0-based i. It
                                // makes BeginPlot and BeginDocument run only before page 1, and it
                                // sets BeginPage's last-page flag. With 3 frames the pages are 1,
                                // 2 and 3, and only page 3 passes true.
                                int nCnt = 1;
                                for (int i = 0; i < viewPaperInfomations.Count; i++)
                                {
                                    // The window comes from the frame extents that selectModel
                                    // converted to display coordinates, not from the world
                                    // coordinates of the block.
                                    ps.PlotWindowArea = viewPaperInfomations[i].Extents2D;
                                    ps.PlotType = PlotType.Window;
                                    //选择打印机
                                    ps.PlotConfigurationName = ComboBox_PrintDevice.Text;
                                    //选择打印样式  
                                    ps.CurrentStyleSheet = ComboBox_Style.Text;

                                    //这里打印图纸名称的设置规律(用户自定义名称+序号)
                                    string paperName = txtUserDefinePaperName.Text + i.ToString();
                                    // paperName is the text box value plus the 0-based index, such
                                    // as "Plan" giving "Plan0", "Plan1" and so on. Here it only
                                    // feeds the progress dialog title.
                                    string symbolName = SymbolUtilityServices.GetSymbolNameFromPathName(paperName, "dwg");
                                    ppd.set_PlotMsgString(PlotMessageIndex.DialogTitle, "正在处理图纸：" + layout.LayoutName + "(" + symbolName + ".dwg)");

                                    PreviewEndPlotStatus status = PreviewEndPlotStatus.Cancel;
                                    PlotInfo plotInfo = new PlotInfo();
                                    plotInfo.Layout = layout.ObjectId;
                                    // The per-page settings go in as overrides, so the layout's
                                    // own stored settings are not what is plotted.
                                    plotInfo.OverrideSettings = ps;

                                    PlotInfoValidator piv = new PlotInfoValidator();
                                    // MatchEnabled allows the validator to pick a media size from
                                    // the device that matches the requested one, instead of
                                    // failing on an exact-name mismatch.
                                    piv.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
                                    piv.Validate(plotInfo);
                                    if (nCnt == 1)
                                    {
                                        PlotTools.StartPlotProgress(ppd, true);
                                        plotEngine.BeginPlot(ppd, null);

                                        #region 设置PDF文件保存地址
                                        //设置PDF文件保存路径
                                        plotEngine.BeginDocument(plotInfo, (Tools.GetDocument(layout.Database).Name), null, 1, true, PrintFilePath + "\\" + userDefinedFileName);
                                        #endregion
                                    }

                                    if (ppd != null)
                                       PlotTools.StartSheetProgress(ppd);
                                    PlotPageInfo ppi = new PlotPageInfo();
                                    // The third argument tells the engine whether this is the
                                    // final page of the document.
                                    plotEngine.BeginPage(ppi, plotInfo, nCnt == viewPaperInfomations.Count, null);
                                    plotEngine.BeginGenerateGraphics(null);
                                    if (ppd != null)
                                        ppd.SheetProgressPos = 50;
                                    plotEngine.EndGenerateGraphics(null);

                                    PreviewEndPlotInfo peInfo = new PreviewEndPlotInfo();
                                    plotEngine.EndPage(peInfo);
                                    status = peInfo.Status;

                                    if (ppd != null)
                                    {
                                        PlotTools.EndSheetProgress(ppd);
                                    }
                                    nCnt++;
                                }
                                // The engine has to be closed in this order after the last page:
                                // end document, finish progress, end plot, then destroy.
                                plotEngine.EndDocument(null);
                                if (ppd != null)
                                {
                                    ppd.PlotProgressPos = 100;
                                    ppd.OnEndPlot();
                                }
                                plotEngine.EndPlot(null);

                                plotEngine.Destroy();
                            }
                        }
                    }
                    catch(System.Exception ex)
                    {
                        throw;
                    }

                }
                else
                {
                    // Separate mode gives each frame its own file and its own publish engine
                    // through Plot.
                    for (int i = 0; i < viewPaperInfomations.Count; i++)
                    {
                        ps.PlotWindowArea = viewPaperInfomations[i].Extents2D;
                        ps.PlotType = PlotType.Window;
                        //选择打印机
                        ps.PlotConfigurationName = ComboBox_PrintDevice.Text;
                        //选择打印样式  
                        ps.CurrentStyleSheet = ComboBox_Style.Text;
                        // The paper name comes from the bound list item at the same index, for
                        // example "3_" for the third frame from the top.
                        ViewPaperInfomation viewPaperInfomation = ListView_PaperInfo.Items[i] as ViewPaperInfomation;
                        string paperName = viewPaperInfomation.PaperName;
                        short bgPlot = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("BACKGROUNDPLOT");
                        // A value of 0 makes plotting run in the foreground, so each Plot call
                        // finishes before the next engine is created.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("BACKGROUNDPLOT", 0);//单独打印才需要关闭后台打印

                        PlotEngine pe = PlotFactory.CreatePublishEngine();
                        // One copy, no preview, with a progress dialog. The file goes to the
                        // output folder joined with the paper name, and writing to a file depends
                        // on ps.IsPlotToFile.
                        this.Plot(pe, layout, ps, PrintFilePath + "\\" + paperName, 1, false, true, ps.IsPlotToFile);
                        pe.Destroy();
                    }
                }
                // Committing is harmless here: the layout was only read, and the plot output does
                // not depend on the transaction.
                tr.Commit();
            }
            printWindow.Close();
        }

        /// <summary>
        /// Sets the progress to 100, ends it and disposes the dialog, so the caller must not use
        /// the dialog afterwards.
        /// </summary>
        public static void EndPlotProgress(PlotProgressDialog plotDlg) { 
            plotDlg.PlotProgressPos = 100; 
            plotDlg.OnEndPlot();
            plotDlg.Dispose();
        }

        /// <summary>
        /// Plots one page of the layout with ps as the override settings and returns the status
        /// that EndPage reports. It follows the same begin and end order as the combined mode, but
        /// always with a single page, so the last-page flag is true.
        /// </summary>
        public PreviewEndPlotStatus Plot(PlotEngine engine, Layout layout, PlotSettings ps, String fileName, Int32 copies, Boolean isPreview, Boolean showProgressDialog,Boolean plotToFile)
        {
            PlotProgressDialog pdlg = null;
            // With no progress dialog, pdlg stays null and is passed as null to BeginPlot. Each
            // dialog step below is guarded by a null check.
            if (showProgressDialog)
            {
                pdlg = new PlotProgressDialog(isPreview, 1, true);
                // Only the file name part of the path is shown in the dialog title.
                string symbolName = SymbolUtilityServices.GetSymbolNameFromPathName(fileName, "dwg");
                pdlg.set_PlotMsgString(PlotMessageIndex.DialogTitle, "正在处理图纸：" + layout.LayoutName + "(" + symbolName + ".dwg)");
            }

            PreviewEndPlotStatus status = PreviewEndPlotStatus.Cancel;
            PlotInfo pi = new PlotInfo();
            pi.Layout = layout.ObjectId;
            pi.OverrideSettings = ps;

            PlotInfoValidator piv = new PlotInfoValidator();
            piv.MediaMatchingPolicy = MatchingPolicy.MatchEnabled;
            // Validation fills the plot info's validated settings, which BeginDocument and
            // BeginPage then use.
            piv.Validate(pi);

            if (showProgressDialog) PlotTools.StartPlotProgress(pdlg, isPreview);
            engine.BeginPlot(pdlg, null);
            // fileName is the full output path. Whether a file is written depends on plotToFile.
            engine.BeginDocument(pi, Tools.GetDocument(layout.Database).Name, null, copies, plotToFile, fileName);
            if (pdlg != null) PlotTools.StartSheetProgress(pdlg);

            PlotPageInfo ppi = new PlotPageInfo();
            engine.BeginPage(ppi, pi, true, null);
            engine.BeginGenerateGraphics(null);
            if (pdlg != null) pdlg.SheetProgressPos = 50;
            engine.EndGenerateGraphics(null);

            PreviewEndPlotInfo peInfo = new PreviewEndPlotInfo();
            engine.EndPage(peInfo);
            status = peInfo.Status;

            if (pdlg != null) PlotTools.EndSheetProgress(pdlg);

            engine.EndDocument(null);
            if (pdlg != null) PlotTools.EndPlotProgress(pdlg);
            engine.EndPlot(null);
            // The status reflects the end of the page only. A cancelled page reports its own
            // value, and Cancel is only the initial default.
            return status;
        }


        #endregion

        /// <summary>
        /// 识别模型,将结果显示在当前界面上
        /// </summary>
        /// <param name="str">这个可以通过框选(识图)</param>
        private void selectModel(string str)
        {
            // Builds the frame list in two passes. The first keeps block references whose
            // transformed definition extents match a standard paper shape and scale. The second
            // recomputes each kept frame and stores its extents in display coordinates for
            // plotting. Every early return leaves the transaction uncommitted.
            Window printWindow = Window.GetWindow(this);
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                List<ObjectId> id_list = new List<ObjectId>();
                if(str== "框选范围")
                {
                    // The window is hidden so the user can pick objects in the drawing.
                    printWindow.Hide();

                    SelectionSet ss = PromptComFun.GetSelectionSet(ed, SelTypeEnum.GetSelection, null, null);
                    // A null result means the selection was cancelled or came back empty, so the
                    // window comes back and nothing changes.
                    if (ss == null)
                    {
                        printWindow.Show();
                        return;
                    }
                    ObjectId[] objsIds = ss.GetObjectIds();
                    id_list = new List<ObjectId>(objsIds);
                }
                else if(str== "识图")
                {
                    try
                    {
                        using (doc.LockDocument())
                        {
                            BlockTable bt = tr.GetObject(HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead) as BlockTable;
                            // The final argument opens model space even when the objects involved
                            // sit on locked layers.
                            BlockTableRecord ms_modelspace = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                            foreach (ObjectId objId in ms_modelspace)
                            {
                                id_list.Add(objId);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        MessageBox.Show("error:" + ex.Message.ToString());
                        return;
                    }
                }

                // Tracks accepted frames, both to stop one block being added twice and to supply
                // the running count.
                EntityList plotEntities = new EntityList(new Entity[0]);
                // Cleared before the rebuild. The list view is bound to this same list, so stale
                // rows go away once it is refreshed below.
                viewPaperInfomations.Clear();
                //标准图框信息
                List<StandardPaperInfomation> standardPaperInfomations = StandardPaperInfomations.standardPaperInfomations;
                //图框放大比例
                double[] enlargeProportion= { 1, 2, 3, 4, 5, 6,10, 15, 20, 25, 30, 40, 50, 60, 80, 100, 150, 200, 250, 300, 400, 500, 600, 1000, 2000 };

                // Holds the last block reference examined, so its name can be shown if recognition
                // throws.
                BlockReference debugger = null;
                try
                {
                    using (doc.LockDocument())
                    {
                        //图纸名称
                        List<string> paperNames = new List<string>();
                        // Every recognized frame gets this same list as its paper-size choices.
                        paperNames.Add("A0");
                        paperNames.Add("A0+1/4");
                        paperNames.Add("A0+1/2");
                        paperNames.Add("A0+3/4");
                        paperNames.Add("A0+1");
                        paperNames.Add("A1");
                        paperNames.Add("A1+1/4");
                        paperNames.Add("A1+1/2");
                        paperNames.Add("A1+3/4");
                        paperNames.Add("A1+1");
                        paperNames.Add("A1+5/4");
                        paperNames.Add("A1+3/2");
                        foreach (ObjectId objId in id_list)
                        {
                            ViewPaperInfomation viewPaperInfomation = new ViewPaperInfomation();
                            Entity _entity = objId.GetObject(OpenMode.ForWrite, false, true) as Entity;
                            //是否选对图块,是否是字的同样方法判断图块
                            if (_entity is BlockReference)
                            {
                                BlockReference block = _entity as BlockReference;
                                debugger = block;
                                // The block definition is opened to look at the geometry that
                                // makes up the frame.
                                BlockTableRecord btr = tr.GetObject(block.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;
                                //判断有没有效果图元
                                bool IfHavingEffectivePrimitive = false;
                                foreach (ObjectId id in btr)
                                {
                                    Entity entity = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                                    if (entity != null)
                                    {
                                        IfHavingEffectivePrimitive = true;
                                        break;
                                    }
                                }
                                // A definition holding no entity cannot give a frame size, so the
                                // reference is skipped.
                                if (IfHavingEffectivePrimitive==false)
                                {
                                    continue;
                                }
                                //获取图框大小
                                List<Extents3d> extents3ds = new List<Extents3d>();
                                foreach (ObjectId id in btr)
                                {
                                    Entity entity = tr.GetObject(id, OpenMode.ForWrite,false,true) as Entity;
                                    // Entities with no bounds, such as some empty or unbounded
                                    // objects, are left out of the frame size.
                                    if (entity.Bounds.HasValue)
                                    {
                                        Extents3d exten = entity.GeometricExtents;
                                        extents3ds.Add(exten);
                                    }
                                }

                                // If no entity in the definition has bounds, the Max and Min calls
                                // below would throw on an empty list, so the reference is skipped.
                                if(extents3ds.Count==0)
                                {
                                    continue;
                                }

                                var maxX = extents3ds.Max(t => t.MaxPoint.X);
                                var maxY = extents3ds.Max(t => t.MaxPoint.Y);
                                var minX = extents3ds.Min(t => t.MinPoint.X);
                                var minY = extents3ds.Min(t => t.MinPoint.Y);
                                // The union box is in the block's own coordinates. Transforming it
                                // by the insertion matrix puts it in world coordinates, so
                                // insertion scale changes the measured size.
                                Extents3d extent = new Extents3d(new Point3d(minX, minY, 0), new Point3d(maxX, maxY, 0));
                                var matrix = block.BlockTransform;
                                extent.TransformBy(matrix);
                               
                                double length = extent.MaxPoint.X - extent.MinPoint.X;
                                double width = extent.MaxPoint.Y - extent.MinPoint.Y;
                                // The ratio uses the unrounded length. For an 84100 by 59400 frame
                                // the ratio is about 1.4158, which matches a standard entry of 841
                                // by 594 within the 0.001 tolerance.
                                double pictureScale = length / width;
                               
                                foreach (StandardPaperInfomation item in standardPaperInfomations)
                                {
                                    length = Math.Round(length, 0);
                                    int scale = ((int)length) / item.PaperLength;
                                    double paperLWScale = ((double)item.PaperLength) / item.PaperWidth;
                                    // Both tests must pass: the integer enlargement must be in the
                                    // table, and the aspect ratios must agree within 0.001. Only
                                    // the horizontal length sets the scale, so a frame rotated 90
                                    // degrees gives a ratio below 1 and matches no landscape
                                    // entry.
                                    if (enlargeProportion.Contains(scale) && Math.Abs(pictureScale - paperLWScale) < 0.001)
                                    {
                                        // When several standard entries match, only the first in
                                        // table order is kept, and it sets SelectedPaperSize.
                                        if(plotEntities.Contains(_entity)==false)
                                        {
                                            plotEntities.Add(_entity);
                                            Extents3d _Extents3d = _entity.GeometricExtents;
                                            // These world-coordinate extents are used only to
                                            // sort. The second pass replaces them with display
                                            // coordinates.
                                            viewPaperInfomation.Extents2D = new Extents2d(_Extents3d.MinPoint.X, _Extents3d.MinPoint.Y, _Extents3d.MaxPoint.X, _Extents3d.MaxPoint.Y);
                                            // The serial number and name are provisional; they are
                                            // reassigned after sorting.
                                            viewPaperInfomation.SerialNumber = plotEntities.Count;
                                            viewPaperInfomation.PaperName = plotEntities.Count.ToString() + "_";
                                            viewPaperInfomation.SelectedPaperSize = item.PaperActualSize;
                                            viewPaperInfomation.PaperSize = paperNames;
                                            viewPaperInfomation.ObjectId = objId;
                                            viewPaperInfomations.Add(viewPaperInfomation);
                                        }
                                    }
                                }
                            }
                        }
                        //根据图框位置从上到下排序
                        viewPaperInfomations.Sort((v1, v2) => v1.Extents2D.MinPoint.Y.CompareTo(v2.Extents2D.MinPoint.Y));
                        // The sort is ascending by the bottom edge and is then reversed, so the
                        // highest frame comes first. Frames with equal bottom edges have no
                        // guaranteed order between them.
                        viewPaperInfomations.Reverse();
                        for (int i = 0; i < viewPaperInfomations.Count; i++)
                        {
                            viewPaperInfomations[i].SerialNumber = i+1;
                            // The names become "1_", "2_" and so on from top to bottom, and
                            // separate mode uses them as output file names.
                            viewPaperInfomations[i].PaperName = (i+1).ToString() + "_";
                        }
                        ListView_PaperInfo.ItemsSource = viewPaperInfomations;
                        ListView_PaperInfo.Items.Refresh();
                        // No match leaves the list empty. Returning here skips the commit, so the
                        // transaction is rolled back.
                        if(plotEntities.Count==0)
                        {
                            MessageBox.Show("没有找到可打印的图形");
                            printWindow.Show();
                            return;
                        }
                        // The second pass repeats the box union for each kept frame. Every kept
                        // frame already had at least one bounded entity, so Max and Min get a
                        // non-empty list.
                        for(int i=0;i<viewPaperInfomations.Count;i++)
                        {
                            Entity entity = (Entity)tr.GetObject(viewPaperInfomations[i].ObjectId, OpenMode.ForWrite, false, true);
                            //是否选对图块,是否是字的同样方法判断图块
                            BlockReference block = (entity as BlockReference);
                            BlockTableRecord btr = (BlockTableRecord)tr.GetObject(block.BlockTableRecord, OpenMode.ForWrite, false, true);
                            //获取图框大小
                            List<Extents3d> extents3ds = new List<Extents3d>();
                            foreach (ObjectId id in btr)
                            {
                                Entity entity1 = tr.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                                if (entity1.Bounds.HasValue)
                                {
                                    Extents3d exten = entity1.GeometricExtents;
                                    extents3ds.Add(exten);
                                }
                            }

                            var maxX = extents3ds.Max(t => t.MaxPoint.X);
                            var maxY = extents3ds.Max(t => t.MaxPoint.Y);
                            var minX = extents3ds.Min(t => t.MinPoint.X);
                            var minY = extents3ds.Min(t => t.MinPoint.Y);
                            Extents3d extent = new Extents3d(new Point3d(minX, minY, 0), new Point3d(maxX, maxY, 0));
                            var matrix = block.BlockTransform;
                            extent.TransformBy(matrix);
                            // Converts the corners to the display coordinates of the current view,
                            // which is what the plot window in the print handler expects.
                            Extents2d _Extents2d = Wcs2Dcs(extent.MinPoint, extent.MaxPoint);
                                       
                            viewPaperInfomations[i].Extents2D = _Extents2d;
                        }
                        // Replaced only after both passes finish, so a failed pass leaves the
                        // previous value in place.
                        globalEntities = plotEntities;
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("error:" + ex.Message.ToString()+"请截图联系开发人员");
                    // Shows the name of the block that was being examined when the error happened,
                    // if any.
                    if (debugger != null) MessageBox.Show(debugger.Name);
                    printWindow.Show();
                    return;
                }
                tr.Commit();
            }
            printWindow.Show();
        }

        /// <summary>
        /// WCS坐标转DCS坐标
        /// </summary>
        /// <param name="objStart">WCS起点</param>
        /// <param name="objEnd">WCS终点</param>
        /// <returns>DCS范围</returns>
        private Extents2d Wcs2Dcs(Point3d objStart,Point3d objEnd)
        {
            // Code 0 stands for the world coordinate system and code 2 for the display coordinate
            // system of the current viewport.
            ResultBuffer rbFrom = new ResultBuffer(new TypedValue((int)LispDataType.Int16, 0));
            ResultBuffer rbTo = new ResultBuffer(new TypedValue((int)LispDataType.Int16, 2));
            double[] retStart = new double[] { 0, 0, 0 };
            double[] retEnd = new double[] { 0, 0, 0 };

            // A displacement of 0 converts the values as points rather than vectors. Only X and Y
            // are kept in the result.
            acedTrans(objStart.ToArray(), rbFrom.UnmanagedObject, rbTo.UnmanagedObject, 0, retStart);
            acedTrans(objEnd.ToArray(), rbFrom.UnmanagedObject, rbTo.UnmanagedObject, 0, retEnd);
            return new Extents2d(retStart[0], retStart[1],retEnd[0],retEnd[1]);
        }

        /// <summary>
        /// Native coordinate conversion exported from accore.dll, called with the C calling
        /// convention. The result array must hold three doubles.
        /// </summary>
        [DllImport("accore.dll", CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedTrans(
            double[] point,
            IntPtr fromResbuf,
            IntPtr toResbuf,
            int displacement,
            [Out]
    double[] result);

        /// <summary>
        /// 双击跳转到图元上
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                try
                {
                    using (doc.LockDocument())
                    {
                        // If nothing is selected, the cast gives null and the exception that
                        // follows is shown by the catch below.
                        ViewPaperInfomation viewPaperInfomation = ListView_PaperInfo.SelectedItem as ViewPaperInfomation;
                        Entity _entity = (Entity)tr.GetObject(viewPaperInfomation.ObjectId, OpenMode.ForWrite, false, true);
                        Extents3d _Extents3d = _entity.GeometricExtents;
                        // Zooms to the frame block's world extents.
                        ZoomWin(ed, _Extents3d.MinPoint, _Extents3d.MaxPoint);
                    }
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("error:" + ex.Message.ToString());
                    return;
                }
                tr.Commit();
            }
        }
        private static void ZoomWin(Editor ed,Point3d min,Point3d max)
        {
            // Only X and Y are used. The view is centred on the box and sized to it, so min (0,0)
            // and max (840,594) give centre (420,297), width 840 and height 594.
            Point2d _min = new Point2d(min.X, min.Y);
            Point2d _max = new Point2d(max.X, max.Y);
            ViewTableRecord view = new ViewTableRecord();
            view.CenterPoint = _min + (_max - _min) / 2.0;
            view.Height = _max.Y - _min.Y;
            view.Width = _max.X - _min.X;
            ed.SetCurrentView(view);
        }
        private void Button_Click_SetPaperName(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("设置图名功能未开放");
        }

        /// <summary>
        /// 获取外范围
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_Extents(object sender, RoutedEventArgs e)
        {
            Window printWindow = Window.GetWindow(this);
            printWindow.Hide();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            Database db = doc.Database;
            Transaction tr= db.TransactionManager.StartTransaction();
            using(tr)
            {
                using (doc.LockDocument())
                {
                    // A nested pick can reach an entity inside a block reference, such as a title
                    // text within a frame.
                    PromptNestedEntityOptions peo = new PromptNestedEntityOptions("请选择图名");
                    //嵌套选择事件
                    PromptNestedEntityResult per = ed.GetNestedEntity(peo);
                    // A cancelled or failed pick shows the window again and returns without a
                    // commit.
                    if (per.Status != PromptStatus.OK)
                    {
                        printWindow.Show();
                        return;
                    }
                    Entity _entity = (Entity)tr.GetObject(per.ObjectId, OpenMode.ForWrite, false, true);
                    // Shows the picked entity's extents as text. Nothing is changed, so letting
                    // the transaction end without a commit loses nothing.
                    MessageBox.Show(_entity.GeometricExtents.ToString());
                }
            }
            printWindow.Show();
        }
        public bool DetermineExtents3D(Extents3d littleExtents3D, Extents3d biggerExtents3D)
        {
            double littleMinX = littleExtents3D.MinPoint.X;
            double littleMinY = littleExtents3D.MinPoint.Y;
            double littleMaxX = littleExtents3D.MaxPoint.X;
            double littleMaxY = littleExtents3D.MaxPoint.Y;
            double biggerMinX = biggerExtents3D.MinPoint.X;
            double biggerMinY = biggerExtents3D.MinPoint.Y;
            double biggerMaxX = biggerExtents3D.MaxPoint.X;
            double biggerMaxY = biggerExtents3D.MaxPoint.Y;
            // Containment is strict on X and Y only; a shared edge returns false. For example,
            // (1,1)-(9,9) inside (0,0)-(10,10) returns true, but (0,1)-(9,9) returns false.
            if(littleMinX>biggerMinX&&littleMinY>biggerMinY&&littleMaxX<biggerMaxX&&littleMaxY<biggerMaxY)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private void CheckBox_PrintTogether_IsEnabledChanged(object sender, RoutedEventArgs e)
        {
            // The list view and the name text box swap visibility, so only the controls for the
            // current mode are shown.
            if (CheckBox_PrintTogether.IsChecked == true)
            {
                ListView_PaperInfo.Visibility = Visibility.Hidden;
                txtUserDefinePaperName.Visibility = Visibility.Visible;
            }
            else
            {
                ListView_PaperInfo.Visibility = Visibility.Visible;
                txtUserDefinePaperName.Visibility = Visibility.Hidden;
            }
        }
    }
}
