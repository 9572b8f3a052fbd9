/*
 * Numbers parking-space blocks in the active drawing from a WPF panel. The user first fixes which
 * block type counts as a space: a block picked in the drawing, a named standard block found in
 * model space, or any block at all. The user then collects candidate spaces by area selection and
 * can draw or pick a path polyline. Area selection filters candidates by that type, drops
 * overlapping copies and keeps the rest in a list that persists between clicks. The generate
 * button orders that list, either by reversing collection order or by where each block crosses the
 * path, and writes one numbered text per block on a fixed layer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using ObraRix.CommonFunction;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace ObraRix.Forms
{
    /// <summary>
    /// NumberParkingSpace.xaml 的交互逻辑
    /// </summary>
    public partial class NumberParkingSpace : System.Windows.Controls.UserControl
    {
        public NumberParkingSpace()
        {
            // Setting IsChecked after InitializeComponent raises CustomParkingBlock_Checked, so
            // the panel opens with the block-pick button shown and the standard-block list hidden.
            InitializeComponent();
            this.CustomParkingBlock.IsChecked = true;
        }
        DocumentCollection docCol = Application.DocumentManager;
        /// <summary>
        /// These are captured once when the control is built, so every later prompt and transaction
        /// targets the document that was active at that moment, even if the user switches drawings.
        /// </summary>
        Document acDoc = Application.DocumentManager.MdiActiveDocument;
        Database acDb = Application.DocumentManager.MdiActiveDocument.Database;
        Editor acEditor = Application.DocumentManager.MdiActiveDocument.Editor;
        PeltetixStdComFun fun = new PeltetixStdComFun();
        /// <summary>
        /// Holds the template block references that define which block name counts as a parking
        /// space. When it is empty, area selection accepts every block reference.
        /// </summary>
        List<BlockReference> parkingBlock = new List<BlockReference>();
        /// <summary>
        /// Candidate spaces gathered by SelectArea_Click. It is never cleared here, so repeated
        /// area selections add to the same list.
        /// </summary>
        List<BlockReference> parkingBlocks = new List<BlockReference>();
        /// <summary>
        /// Stays true until a path is drawn or picked. It decides whether NumberSpaceMain numbers
        /// in reversed collection order or along the path.
        /// </summary>
        bool isAuto = true;
        Polyline route = null;
        /// <summary>
        /// Set only when an existing polyline is picked, so that CloseWindow keeps it rather than
        /// erasing it as a temporary drawn path.
        /// </summary>
        bool selectPolyline = false;
        /// <summary>
        /// Distance in drawing units under which two references with equal rotation are treated as
        /// overlapping copies.
        /// </summary>
        double overlapTolerance = 20; // 忽略微小的位置差异
        int num = 0;
        public void limitnumber(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any run of non-digit characters, and marking the event handled
            // cancels that input, so typed text in the start-number box is limited to digits.
            Regex re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The direct cast requires this control to be the Window's own Content; any other
            // parent makes the cast throw.
            Window parentWindow = (Window)this.Parent;
            parentWindow.ResizeMode = ResizeMode.NoResize;
        }

        private void CreateNumber_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            // The window closes before numbering starts, but the control instance and its
            // collected lists stay alive, so NumberSpaceMain still runs with the state gathered
            // earlier.
            parentWindow.Close();
            NumberSpaceMain();
        }

        private void CustomParkingBlock_Checked(object sender, RoutedEventArgs e)
        {
            // At most one of the other two options can be checked, so clearing whichever one is
            // found is enough to leave only this option selected.
            if(this.PeltetixParkingBlock.IsChecked == true)
            {
                this.PeltetixParkingBlock.IsChecked = false;
            }
            else
            {
                if (this.MultipleParkingBlock.IsChecked == true)
                {
                    this.MultipleParkingBlock.IsChecked = false;
                }
            }

            if(SelectCustomParkingBlock.Visibility == Visibility.Hidden)
            {
                SelectCustomParkingBlock.Visibility = Visibility.Visible;
            }
            if(PeltetixParkingCollection.Visibility == Visibility.Visible)
            {
                PeltetixParkingCollection.Visibility = Visibility.Hidden;
            }
        }

        private void PeltetixParkingBlock_Checked(object sender, RoutedEventArgs e)
        {
            if (this.CustomParkingBlock.IsChecked == true)
            {
                this.CustomParkingBlock.IsChecked = false;
            }
            else
            {
                if (this.MultipleParkingBlock.IsChecked == true)
                {
                    this.MultipleParkingBlock.IsChecked = false;
                }
            }

            if (SelectCustomParkingBlock.Visibility == Visibility.Visible)
            {
                SelectCustomParkingBlock.Visibility = Visibility.Hidden;
            }
            if (PeltetixParkingCollection.Visibility == Visibility.Hidden)
            {
                PeltetixParkingCollection.Visibility = Visibility.Visible;
                // Resetting to -1 forces a fresh choice. If this fires SelectionChanged, index -1
                // matches none of its branches, so no lookup or alert happens.
                PeltetixParkingCollection.SelectedIndex = -1;
            }
        }

        private void MultipleParkingBlock_Checked(object sender, RoutedEventArgs e)
        {
            if (this.PeltetixParkingBlock.IsChecked == true)
            {
                this.PeltetixParkingBlock.IsChecked = false;
            }
            else
            {
                if (this.CustomParkingBlock.IsChecked == true)
                {
                    this.CustomParkingBlock.IsChecked = false;
                }
            }

            if (SelectCustomParkingBlock.Visibility == Visibility.Visible)
            {
                SelectCustomParkingBlock.Visibility = Visibility.Hidden;
            }
            if (PeltetixParkingCollection.Visibility == Visibility.Visible)
            {
                PeltetixParkingCollection.Visibility = Visibility.Hidden;
            }

            // Clearing the preview and the template list makes SelectArea_Click take the branch
            // that accepts every block reference.
            BlockImage.Source = null;
            parkingBlock.Clear();
        }


        private void SelectCustomParkingBlock_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            // The panel is minimized so the user can select in the drawing window, and it is
            // restored after a successful pick.
            parentWindow.WindowState = WindowState.Minimized;

            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    PromptSelectionOptions pso = new PromptSelectionOptions();
                    pso.AllowSubSelections = true;
                    pso.SelectEverythingInAperture = true;
                    PromptSelectionResult PSResult = acEditor.GetSelection(pso);
                    if (PSResult.Status != PromptStatus.OK)
                        return;
                    parkingBlock = parkingBlock.Select(b => acTrans.GetObject(b.ObjectId, OpenMode.ForRead, true) as BlockReference).ToList();
                    SelectionSet SS = PSResult.Value;
                    for (int i = 0; i < SS.Count; i++)
                    {
                        Entity ent = acTrans.GetObject(SS[i].ObjectId, OpenMode.ForWrite) as Entity;
                        if (ent is BlockReference)
                        {
                            BlockReference Bref = ent as BlockReference;
                            // References are appended to whatever is already in the list, so
                            // picking again adds to the earlier template choice.
                            parkingBlock.Add(Bref);
                        }
                    }

                    // Reduces the list to one entry per block name. For the names A, B, A, the
                    // first A matches the later A and is removed, which leaves B then A.
                    RemoveDuplicateBlocks(parkingBlock);

                    parentWindow.WindowState = WindowState.Normal;
                    // A single type gets a preview image, while several types only get a count.
                    // The transaction is never committed, so nothing opened for write is changed
                    // in the drawing.
                    if (parkingBlock.Count == 1)
                    {
                        BlockImage.Source = fun.AddPreview(acTrans, parkingBlock[0]);
                    }
                    else if (parkingBlock.Count > 1)
                    {
                        Application.ShowAlertDialog("已选择" + parkingBlock.Count.ToString() + "种车位");
                    }
                }
            }
        }

        private void PeltetixParkingCollection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
                    string blockName = "";
                    // Each index maps to the block name shown by the matching combo item, and each
                    // branch searches model space for a reference with that name.
                    if(PeltetixParkingCollection.SelectedIndex == 0)
                    {
                        blockName = "普通车位";
                        FindBlockReferenceByName(acTrans, acBlkTblRec, blockName);
                    }
                    else if(PeltetixParkingCollection.SelectedIndex == 1)
                    {
                        blockName = "子母车位";
                        FindBlockReferenceByName(acTrans, acBlkTblRec, blockName);
                    }
                    else if (PeltetixParkingCollection.SelectedIndex == 2)
                    {
                        blockName = "微型车位";
                        FindBlockReferenceByName(acTrans, acBlkTblRec, blockName);
                    }
                    else if (PeltetixParkingCollection.SelectedIndex == 3)
                    {
                        blockName = "充电车位";
                        FindBlockReferenceByName(acTrans, acBlkTblRec, blockName);
                    }
                }
            }
        }

        /// <summary>
        /// Scans model space for the first reference whose block name equals blockName. On a match,
        /// that reference becomes the only template and its preview is shown. The local counter
        /// only records whether a match was found (0 or 1) so that the not-found alert can be
        /// raised.
        /// </summary>
        private void FindBlockReferenceByName(Transaction acTrans, BlockTableRecord btr, string blockName)
        {
            int matchCount = 0;
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    // The final argument opens erased objects as well, so an erased reference with
                    // the right name can also be chosen as the template.
                    Entity ent = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (ent is BlockReference)
                    {
                        BlockReference blockRef = ent as BlockReference;
                        if (blockRef.Name == blockName)
                        {
                            parkingBlock.Clear();
                            parkingBlock.Add(blockRef);
                            BlockImage.Source = fun.AddPreview(acTrans, parkingBlock[0]);
                            matchCount += 1;
                            break;
                        }
                    }
                }

                if (matchCount <= 0)
                {
                    Application.ShowAlertDialog("图中并不包含名为" + blockName + "的图块，请重新选择！");
                }
            }
        }

        private void SelectArea_Click(object sender, RoutedEventArgs e)
        {
            Window parentWindow = Window.GetWindow(this);
            parentWindow.WindowState = WindowState.Minimized;

            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
                {
                    SelectionSet ss = PromptComFun.GetSelectionSet(acDoc.Editor, SelTypeEnum.GetSelection, null, null);
                    if (ss == null)
                        return;
                    // Only the ObjectIds of the references kept from earlier transactions are used:
                    // they are opened again here.
                    parkingBlock = parkingBlock.Select(b => acTrans.GetObject(b.ObjectId, OpenMode.ForRead, true) as BlockReference).ToList();
                    parkingBlocks = parkingBlocks.Select(b => acTrans.GetObject(b.ObjectId, OpenMode.ForWrite, false, true) as BlockReference).ToList();

                    // When templates exist, a selected reference is kept only if its name equals
                    // some template's name. Template names are already unique, so each reference
                    // is added at most once per pass.
                    if(parkingBlock.Count>0)
                    {
                        foreach (SelectedObject sel in ss)
                        {
                            Entity ent = acTrans.GetObject(sel.ObjectId, OpenMode.ForWrite, false, true) as Entity;
                            if (ent is BlockReference)
                            {
                                BlockReference Bref = ent as BlockReference;
                                BlockTableRecord AcBlkTblRec = acTrans.GetObject(Bref.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;

                                for (int i = 0; i < parkingBlock.Count; i++)
                                {
                                    if (Bref.Name == parkingBlock[i].Name && !parkingBlocks.Any(b => b.ObjectId == Bref.ObjectId))
                                    {
                                        parkingBlocks.Add(Bref);
                                    }
                                }
                            }

                        }
                        // The oversize filter only drops entries from the list. The overlap pass
                        // erases duplicate references, and the commit after it makes those
                        // erasures permanent.
                        RemoveOversizeBlocks(parkingBlocks);
                        RemoveDuplicateBlocks(parkingBlocks, num);
                        acTrans.Commit();
                    }
                    else
                    {
                        foreach (SelectedObject sel in ss)
                        {
                            Entity ent = acTrans.GetObject(sel.ObjectId, OpenMode.ForWrite, false, true) as Entity;
                            if (ent is BlockReference)
                            {
                                BlockReference Bref = ent as BlockReference;
                               
                                if (!parkingBlocks.Any(b => b.ObjectId == Bref.ObjectId))
                                    parkingBlocks.Add(Bref);
                            }
                        }
                        RemoveOversizeBlocks(parkingBlocks);
                        RemoveDuplicateBlocks(parkingBlocks, num);
                        acTrans.Commit();
                    }

                    // The count is taken from the whole accumulated list, so it includes spaces
                    // gathered by earlier area selections.
                    selectText.Content = "共选择" + (parkingBlocks.Count - num).ToString() + "个此类停车位";
                    parentWindow.WindowState = WindowState.Normal;
                }
            }
        }


        private void DrawPolyline_Click(object sender, RoutedEventArgs e)
        {
            // Cleared first, so NumberSpaceMain uses path mode after this button even if drawing
            // is cancelled.
            isAuto = false;

            Window parentWindow = Window.GetWindow(this);
            parentWindow.WindowState = WindowState.Minimized;
            
            using (acDoc.LockDocument())
            {
                // The jig is driven by repeated Drag calls. Each accepted point adds a dummy
                // vertex that follows the cursor, the undo keyword removes the last vertex, and an
                // empty response ends the polyline.
                BulgePolyJig jig = new BulgePolyJig(acEditor.CurrentUserCoordinateSystem, "0");
                while (true)
                {
                    PromptResult res = acEditor.Drag(jig);
                    switch (res.Status)
                    {
                        case PromptStatus.OK: // get input point
                            {
                                jig.AddDummyVertex();
                                continue; // continue jig process
                            }
                        case PromptStatus.Keyword:
                            {
                                if (jig.IsUndoing)
                                    jig.RemoveLastVertex();
                                continue; // continue jig process
                            }
                        case PromptStatus.None: // finish regular
                            {
                                // The trailing vertex is the cursor-following dummy, so it is
                                // removed before the polyline is kept as the path.
                                jig.RemoveLastVertex(); // remove dummy vertex
                                // selectPolyline stays false on this route, so CloseWindow erases
                                // this drawn path once numbering finishes.
                                route = jig.Append() as Polyline;
                                route.Highlight();
                                jig.EraseCircle();

                                parentWindow.WindowState = WindowState.Normal;
                                return;
                            }
                        default: // cancel or error
                            {
                                jig.EraseCircle();

                                parentWindow.WindowState = WindowState.Normal;
                                return;
                            }
                    }

                }
                
            }
        }

        private void SelectPolyline_Click(object sender, RoutedEventArgs e)
        {
            isAuto = false;

            Window parentWindow = Window.GetWindow(this);
            parentWindow.WindowState = WindowState.Minimized;

            // 选择路径
            using (acDoc.LockDocument())
            {
                using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
                {
                    PromptEntityOptions acPolyLineOpts = new PromptEntityOptions("请选择多义线编号路径");
                    acPolyLineOpts.SetRejectMessage("选择多义线");
                    // The true argument limits picks to exactly Polyline, not to derived classes.
                    acPolyLineOpts.AddAllowedClass(typeof(Polyline), true);
                    PromptEntityResult acPESRes = acEditor.GetEntity(acPolyLineOpts);
                    if (acPESRes.Status == PromptStatus.Cancel)
                    {
                        return;
                    }
                    if (acPESRes.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    // Only the polyline's ObjectId is used beyond this uncommitted read transaction:
                    // NumberSpaceMain opens it again for intersection and parameter queries.
                    route = acTrans.GetObject(acPESRes.ObjectId, OpenMode.ForRead) as Polyline;
                    route.Highlight();

                    // Marks the path as belonging to the drawing, so CloseWindow leaves it in
                    // place after numbering.
                    selectPolyline = true;
                    parentWindow.WindowState = WindowState.Normal;
                }
            }
        }

        private void NumberSpaceMain()
        { 
            using (acDoc.LockDocument())
            {
                //计算路径与泊位的交点数
                using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
                {
                    BlockTable acBlkTbl = acTrans.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;

                    List<double> routeParams = new List<double>();

                    if (parkingBlocks != null)
                    {
                        parkingBlocks = parkingBlocks.Select(b => acTrans.GetObject(b.ObjectId, OpenMode.ForRead) as BlockReference).ToList();
                        if(isAuto == true)
                        {
                            // This only warns; execution continues, and with an empty list
                            // DrawText adds no text.
                            if (parkingBlocks.Count == 0)
                            {
                                Application.ShowAlertDialog("请框选要智能编号的停车区域，以减少全图检索的运算时间");
                            }
                            if (MultipleParkingBlock.IsChecked == true)
                            {
                                // A mixed-type list may contain unrelated blocks, so this mode
                                // stops here without adding text.
                                Application.ShowAlertDialog("在多种车位条件下，请勿使用智能编号，易统计不相关的图块造成误差");
                                return;
                            }

                            // Reversing means the last collected block receives the start number.
                            parkingBlocks.Reverse();

                            DrawText(acTrans, acBlkTblRec, parkingBlocks);
                            acTrans.Commit();
                        }
                        else
                        {
                            if (route != null)
                            {
                                route = acTrans.GetObject(route.ObjectId, OpenMode.ForRead) as Polyline;
                                if (parkingBlocks.Count == 0)
                                {
                                    Application.ShowAlertDialog("请框选要依据路径编号的停车区域，以减少全图检索的运算时间");
                                }

                                for (int i = 0; i < parkingBlocks.Count; i++)
                                {
                                    Point3dCollection ipts = new Point3dCollection();
                                    // ExtendArgument lets the block outline, but not the path, be
                                    // extended when intersections are computed, so every point
                                    // found lies on the path itself.
                                    route.IntersectWith(parkingBlocks[i], Intersect.ExtendArgument, ipts, IntPtr.Zero, IntPtr.Zero);
                                    if (ipts.Count >= 2)
                                    {
                                        try
                                        {
                                            // The first intersection point is turned into a curve
                                            // parameter, which grows along the path from its
                                            // start. The call throws when the point is not on the
                                            // actual polyline, and that case raises an alert and
                                            // adds 0.0, so the block is left unnumbered.
                                            routeParams.Add(route.GetParameterAtPoint(ipts[0]));
                                        }
                                        catch
                                        {
                                            Application.ShowAlertDialog("请确认绘制的路径跟每个图块都有且只有两个交点");
                                            routeParams.Add(0.0);
                                        }
                                    }
                                    else
                                    {
                                        if(ipts.Count == 1)
                                        {
                                            routeParams.Add(route.GetParameterAtPoint(ipts[0]));
                                        }
                                        else
                                        {
                                            // Blocks with no intersection get 0.0, which the sort
                                            // loop below treats as not on the path and leaves
                                            // unnumbered.
                                            routeParams.Add(0.0);
                                        }
                                    }
                                }
                                List<double> sortedRouteParams = routeParams.OrderBy(t => t).ToList();
                                List<BlockReference>  sortedParkingBlocks = new List<BlockReference>();
                                foreach(double d in sortedRouteParams)
                                { 
                                    if(d != 0.0)
                                    {
                                        // IndexOf returns the first position still holding this
                                        // parameter, and that position is used as the block index,
                                        // then spent, so an equal parameter finds the next block.
                                        // For parameters [2.5, 0.0, 1.2], the sorted order 0.0,
                                        // 1.2, 2.5 skips 0.0 and yields block 2 then block 0.
                                        int k = routeParams.IndexOf(d);
                                        routeParams[k] = double.NaN;
                                        sortedParkingBlocks.Add(parkingBlocks[k]);
                                    }
                                }
                                // Index 1 is the second order option, which reverses the path
                                // order so numbering runs from the path's end.
                                if(ascendingOrder.SelectedIndex == 1)
                                {
                                    sortedParkingBlocks.Reverse();
                                }
                                DrawText(acTrans, acBlkTblRec, sortedParkingBlocks);
                                acTrans.Commit();
                                // Only path mode ends by closing the window and removing a drawn
                                // path, because only this branch is guaranteed a non-null route.
                                CloseWindow();
                            }
                        }
                    }
                    else
                    {
                        Application.ShowAlertDialog("请先选择停车位图块");
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// Requires route to be set. A drawn path is erased and a picked path is kept, and the
        /// change is committed before the window closes.
        /// </summary>
        private void CloseWindow()
        {
            Window parentWindow = Window.GetWindow(this);
            using (Transaction acTrans = acDoc.Database.TransactionManager.StartTransaction())
            {
                // Opening with openErased true lets the path be opened even if it was already
                // erased.
                Entity ent = acTrans.GetObject(route.Id, OpenMode.ForWrite, false, true) as Entity;
                if (selectPolyline == false)
                {
                    ent.Erase(true);
                }
                acTrans.Commit();
                parentWindow.Close();
            }
        }

        private void DrawText(Transaction acTrans, BlockTableRecord acBlkTblRec, List<BlockReference> parkingBlocks)
        {
            TextStyleTable acTextStyleTable = (TextStyleTable)acTrans.GetObject(acDb.TextStyleTableId, OpenMode.ForWrite, false, true);
            int suffix = 0;
            try
            {
                // Any parse failure, such as an empty box or a number too large for int, falls
                // back to a start number of 1.
                suffix = int.Parse(numberSuffix.Text);
            }
            catch
            {
                suffix = 1;
            }

            for (int i = 0; i < parkingBlocks.Count; i++)
            {
                Extents3d ext = parkingBlocks[i].GeometryExtentsBestFit();
                DBText acText = new DBText();
                if (!string.IsNullOrEmpty(numberPre.Text))
                {
                    // The "000" format pads to at least three digits. With prefix B, start 7 and i
                    // = 2, the text is B-009; a value of 1234 stays 1234.
                    acText.TextString = numberPre.Text + "-" + (suffix + i).ToString("000");

                }
                else
                {
                    acText.TextString = (suffix + i).ToString("000");
                }
                // A box taller than wide is treated as a vertical space, and the offset then moves
                // the label along Y by 2000. Otherwise it moves along X by 1000.
                if (ext.MaxPoint.Y - ext.MinPoint.Y > ext.MaxPoint.X - ext.MinPoint.X)
                {
                    // The offset direction depends on where the insertion point lies relative to
                    // the top or right edge of the extents: up or right when the insertion point
                    // is below or left of it, down or left otherwise.
                    if (parkingBlocks[i].Position.Y<ext.MaxPoint.Y)
                    {
                        // With a non-left justification such as MiddleCenter, the text is placed
                        // by AlignmentPoint, which is why only AlignmentPoint is set in every
                        // branch.
                        acText.Justify = AttachmentPoint.MiddleCenter;
                        if(this.textPosition.SelectedIndex == 0)
                        {
                            // Index 0 is the centred option and places the label at the centre of
                            // the block's extents.
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, 0);
                        }
                        else
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2+2000, 0);
                        }
                        
                    }
                    else
                    {
                        acText.Justify = AttachmentPoint.MiddleCenter;
                        if (this.textPosition.SelectedIndex == 0)
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, 0);
                        }
                        else
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2 - 2000, 0);
                        }
                    }

                }
                else
                {
                    if (parkingBlocks[i].Position.X < ext.MaxPoint.X)
                    {
                        acText.Justify = AttachmentPoint.MiddleCenter;
                        if (this.textPosition.SelectedIndex == 0)
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, 0);
                        }
                        else
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2+1000, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, 0);
                        }
                        
                    }
                    else
                    {
                        acText.Justify = AttachmentPoint.MiddleCenter;
                        if (this.textPosition.SelectedIndex == 0)
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, 0);
                        }
                        else
                        {
                            acText.AlignmentPoint = new Point3d((ext.MinPoint.X + ext.MaxPoint.X) / 2 - 1000, (ext.MinPoint.Y + ext.MaxPoint.Y) / 2, 0);
                        }
                    }
                }

                // Called for each label, so the layer exists before the first text is assigned to
                // it.
                LyrComFun.CreateNewLayerIfNotExist(acDb, acTrans, "A-车位编号");
                acText.Layer = "A-车位编号";
                acText.Height = 500;
                acText.WidthFactor = 0.8;
                try
                {
                // The indexer throws when no style of this name exists. The exception is
                // swallowed, so the text keeps the drawing's current default style.
                acText.TextStyleId = acTextStyleTable["黑体"];
                }
                catch
                {

                }
                // The caller's transaction owns the new text, and it is saved only when the caller
                // commits.
                acBlkTblRec.AppendEntity(acText);
                acTrans.AddNewlyCreatedDBObject(acText, true);
            }
        }

        /// <summary>
        /// Compares each reference with the later ones. At the first later one that lies within
        /// overlapTolerance and has exactly equal rotation, the earlier one is marked and erased in
        /// the database, and the later one is kept. For example, references at (0,0) and (10,5) are
        /// about 11.2 apart, so the first is erased.
        /// </summary>
        public void RemoveDuplicateBlocks(List<BlockReference> parkingBlocks, int num)
        {
            // 创建一个用于存储要移除对象的列表
            List<BlockReference> duplicatesToRemove = new List<BlockReference>();

            for (int i = 0; i < parkingBlocks.Count; i++)
            {
                for (int j = i + 1; j < parkingBlocks.Count; j++)
                {
                    if (parkingBlocks[i].Position.DistanceTo(parkingBlocks[j].Position) < overlapTolerance && parkingBlocks[i].Rotation == parkingBlocks[j].Rotation)
                    {
                        BlockReference duplicateBlock = parkingBlocks[i];

                        duplicatesToRemove.Add(duplicateBlock);
                        duplicateBlock.Erase(true);
                        // num is a by-value parameter, so the count shown is the starting value
                        // passed in plus the references erased in this call.
                        num = num + 1;
                        break;
                    }
                }
            }
            // 从原始列表中移除所有标记的对象
            foreach (BlockReference duplicate in duplicatesToRemove)
            {
                // Remove takes out the first list entry equal to each marked reference, so the
                // list reflects the erasures.
                parkingBlocks.Remove(duplicate);
            }
            if (num > 0)
            {
                Application.ShowAlertDialog("发现" + num.ToString() + "个重叠停车位，已删除");
            }

        }

        /// <summary>
        /// Keeps one entry per block name, the last occurrence of each. Nothing is erased from the
        /// drawing, only from the list.
        /// </summary>
        public void RemoveDuplicateBlocks(List<BlockReference> parkingBlocks)
        {
            // 创建一个用于存储要移除对象的列表
            List<BlockReference> duplicatesToRemove = new List<BlockReference>();

            for (int i = 0; i < parkingBlocks.Count; i++)
            {
                for (int j = i + 1; j < parkingBlocks.Count; j++)
                {
                    if (parkingBlocks[i].Name == parkingBlocks[j].Name)
                    {
                        BlockReference duplicateBlock = parkingBlocks[i];

                        duplicatesToRemove.Add(duplicateBlock);
                    }
                }
            }
            // 从原始列表中移除所有标记的对象
            foreach (BlockReference duplicate in duplicatesToRemove)
            {
                parkingBlocks.Remove(duplicate);
            }
            // This reads the field num rather than a count made in this method.
            if (num > 0)
            {
                Application.ShowAlertDialog("发现" + num.ToString() + "个重叠停车位，已删除");
            }

        }

        /// <summary>
        /// Computes each reference's extents area, width times height, and marks the ones that meet
        /// the range test for removal from the list only. A reference whose extents cannot be
        /// computed throws and is skipped, so it stays in the list.
        /// </summary>
        public void RemoveOversizeBlocks(List<BlockReference> parkingBlocks)
        {
            List<BlockReference> oversizeToRemove = new List<BlockReference>();
            for (int i = 0; i < parkingBlocks.Count; i++)
            {
                try
                {
                    Extents3d extents = parkingBlocks[i].GeometricExtents;
                    double area = (extents.MaxPoint.X - extents.MinPoint.X) * (extents.MaxPoint.Y - extents.MinPoint.Y);
                    if (area > 100000000 && area < 20000000)
                    {
                        BlockReference oversizeBlock = parkingBlocks[i];

                        oversizeToRemove.Add(oversizeBlock);
                    }
                }
                catch
                {

                }
            }
            // 从原始列表中移除所有标记的对象
            foreach (BlockReference oversize in oversizeToRemove)
            {
                parkingBlocks.Remove(oversize);
            }
        }
    }
}
