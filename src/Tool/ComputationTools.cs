/*
 * Defines AutoCAD commands that pick out or count drawing content and write the counts into a new
 * table. RangeSel reads a minimum and a maximum, then selects texts, multiline texts and
 * dimensions whose numeric value lies in that range; it selects a whole block reference when
 * something inside its definition matches. StrctBlkSum gathers layer or block names from a
 * selection and lets the user choose among them in a dialog or by box selection. It then counts
 * distinct circles per layer and diameter through SumCircleCnt and places a table at a picked
 * point. EleBlkSum reads device attribute values from a legend drawing, counts matching block
 * references in the selection and also tabulates them. The private helpers are handed to
 * BlockComFun.BlockRecursion as callbacks, and the active drawing is read and changed inside a
 * transaction that is committed only at the end of a command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Geometry;
using ObraRix.CommonFunction;
using System.Text.RegularExpressions;
using ObraRix.Forms;

namespace ObraRix.Tool
{
    /// <summary>
    /// Groups the commands; the CommandMethod attributes register each public method under the
    /// quoted command name, and the helpers are instance methods so they can be passed as
    /// callbacks.
    /// </summary>
    class ComputationTools
    {
        #region 范围选择
        /// <summary>
        /// Selects entities whose number lies between two typed values; the result is shown as the
        /// current selection rather than returned.
        /// </summary>
        [CommandMethod("RangeSel")]
        public void RangeSelection()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            //获取数值，通过字符串获取避免出现输入非数字字符
            string str = PromptComFun.GetPromptString(doc.Editor, "请输入最小值");
            // A null string ends the command before anything is selected.
            if (str == null)
            {
                return;
            }
            // Accepts an optional leading minus, digits and an optional fraction, anchored at both
            // ends: "-12.5" and "300" pass, while ".5", "+3", "1e3" and "12 m" fail. The same
            // pattern is later used to decide which drawing texts count as numbers.
            string reString = @"^-?[0-9]+(\.[0-9]+)?$";
            if (!Regex.IsMatch(str, reString))
            {
                Application.ShowAlertDialog("请输入数字！");
                return;
            }
            // The regex check above guarantees this conversion sees only digit strings, so it does
            // not throw on letters.
            double min = Convert.ToDouble(str);

            // Passing an empty id array clears the implied (pickfirst) selection between the two
            // prompts.
            ObjectId[] nullObjIds = new ObjectId[0];
            doc.Editor.SetImpliedSelection(nullObjIds);
            str = PromptComFun.GetPromptString(doc.Editor, "请输入最大值");
            if (str == null)
            {
                return;
            }
            if (!Regex.IsMatch(str, reString))
            {
                Application.ShowAlertDialog("请输入数字！");
                return;
            }
            // No check is made that max is at least min; if min is larger, the inclusive test in
            // RangeSelFunc can never pass, and the selection ends up empty.
            double max = Convert.ToDouble(str);

            // Handed through to RangeSelFunc and BlockRecursion unchanged.
            bool isNestedInBlk = true;
            //选择
            SelectionSet ss = PromptComFun.GetSelectionSet(doc.Editor, SelTypeEnum.GetSelection, null, null);
            if (ss != null)
            {
                List<ObjectId> idList = new List<ObjectId>();
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    foreach (SelectedObject so in ss)
                    {
                        // The last argument forces entities on locked layers to open, so locked
                        // content is still tested.
                        Entity sEntity = trans.GetObject(so.ObjectId, OpenMode.ForRead, false, true) as Entity;
                        if (sEntity is BlockReference)
                        {
                            BlockReference br = sEntity as BlockReference;
                            BlockTableRecord btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead, false, true) as BlockTableRecord;
                            List<ObjectId> blkIdList = new List<ObjectId>();
                            // Walks the block definition with RangeSelFunc as the test, using the
                            // same pattern and range. Only whether blkIdList ends up non-empty
                            // matters here: any match inside the definition selects the top-level
                            // reference itself.
                            BlockComFun.BlockRecursion(trans, btr, isNestedInBlk, RangeSelFunc, reString, max, min, db.CurrentSpaceId, ref blkIdList);
                            if (blkIdList.Count > 0)
                            {
                                // The selected reference id is added, not the ids found inside its
                                // definition, so a block with several matching texts is still
                                // listed once.
                                idList.Add(so.ObjectId);
                            }
                        }
                        else
                        {
                            // Top-level texts and dimensions are tested directly and add their own
                            // id when they match.
                            RangeSelFunc(sEntity, reString, max, min, isNestedInBlk, db.CurrentSpaceId, ref idList);
                        }
                    }
                    // Selection happens inside the transaction, after every selected object has
                    // been tested.
                    Utils.SelectObjects(idList.ToArray());
                    trans.Commit();
                }
            }
        }
        #endregion

        #region 结构块统计
        /// <summary>
        /// Counts circles (piles) by layer and diameter, either over chosen layers or inside chosen
        /// block references, and writes the counts into a table at a picked point.
        /// </summary>
        [CommandMethod("StrctBlkSum")]
        public void StrctBlkSum()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The selection is taken first; every later pass walks this same set again.
                SelectionSet ss = PromptComFun.GetSelectionSet(doc.Editor, SelTypeEnum.GetSelection, null, null);
                if (ss == null)
                {
                    return;
                }
                // The keyword prompt picks the grouping: by layer (1) or by block (2).
                PromptKeywordOptions pop = new PromptKeywordOptions("\n统计图层桩数[按图层(1)/按图块(2)]<1>");
                pop.Keywords.Add("按图层", "1按图层");
                pop.Keywords.Add("按图块", "2按图块");
                // With a default and AllowNone, pressing Enter is meant to give the layer
                // grouping; any status other than OK ends the command without a table.
                pop.Keywords.Default = "按图层";
                pop.AllowNone = true;
                PromptResult pr = doc.Editor.GetKeywords(pop);
                if (pr.Status != PromptStatus.OK)
                {
                    return;
                }

                //选择完图层
                bool isLyr = false;
                List<LayerModel> layerNames = new List<LayerModel>();
                // Layer mode collects the layers of the top-level entities and, through
                // SelectLayerNames as a callback, the layers of the content inside block
                // definitions.
                if (pr.StringResult == "按图层")
                {
                    foreach (SelectedObject so in ss)
                    {
                        Entity entity = trans.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                        #region 选择图层名
                        SelectLayerNames(entity, ref layerNames);

                        if (entity is BlockReference)
                        {
                            BlockReference br = entity as BlockReference;
                            BlockTableRecord btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            BlockComFun.BlockRecursion(trans, btr, SelectLayerNames, ref layerNames);
                        }
                        #endregion
                    }
                    isLyr = true;
                }
                else
                {
                    #region 图块
                    // Block mode lists only the names of top-level block references; other entity
                    // types and nested blocks add no entries.
                    foreach (SelectedObject so in ss)
                    {
                        Entity entity = trans.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                        if (entity is BlockReference)
                        {
                            BlockReference br = entity as BlockReference;
                            BlockTableRecord btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            // A name already in the list is skipped, so each block name appears
                            // once.
                            if (layerNames.Where(t => t.Name.Equals(br.Name)).FirstOrDefault() == null)
                            {
                                layerNames.Add(new LayerModel() { Name = br.Name });
                            }
                        }
                    }
                    #endregion
                }
                //弹出一个选择窗口
                LayerOpControl window = new LayerOpControl();
                // The dialog shows the collected names; originalSource points at the same
                // collection.
                window.listModel.LayerList = new System.Collections.ObjectModel.ObservableCollection<LayerModel>(layerNames);
                window.BtnApplication.Visibility = System.Windows.Visibility.Hidden;
                window.originalSource = window.listModel.LayerList;
                if (isLyr)
                {
                    window.OpName.Text = "图层列表";
                }
                else
                {
                    window.OpName.Text = "图块列表";
                }
                
                // The dialog is modal, so boxSelected, btnClicked and the list's selection are
                // read only after it closes.
                Application.ShowModalWindow(window.window);

                //得到结果
                //save lyrDetails数据 获取的详细信息
                Dictionary<string, Dictionary<double, int>> lyrDetails = new Dictionary<string, Dictionary<double, int>>();
                BlockTableRecord curSpace = trans.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                // Box mode: the user boxes entities, and every boxed entity whose layer (layer
                // mode) or block name (block mode) is in the list starts a pass over the original
                // selection.
                if (window.boxSelected)//框选
                {
                    ObjectIdCollection oIds;
                    if (isLyr)
                    {
                        oIds = PromptComFun.BoxSelectNested(doc.Editor);
                    }
                    else
                    {
                        oIds = PromptComFun.BoxSelect(doc.Editor, typeof(BlockReference), "请选择块");
                    }

                    // Shared by every pass below so SumCircleCnt can drop a circle it has already
                    // counted. Two boxed entities on layer A each trigger a full walk for A, and
                    // without this list every circle on A would be counted twice.
                    List<Circle> circles = new List<Circle>();

                    foreach (ObjectId id in oIds)
                    {
                        Entity entity = (Entity)trans.GetObject(id, OpenMode.ForRead);
                        // Stays empty for entities that are not block references, so in block mode
                        // those never match a listed name.
                        string btrName = "";
                        if (entity is BlockReference)
                        {
                            BlockReference br = entity as BlockReference;
                            string brName = br.BlockName;
                            btrName = br.Name;
                        }

                        if ((isLyr && layerNames.Where(t => t.Name.Equals(entity.Layer)).FirstOrDefault() != null) || ((!isLyr && layerNames.Where(t => t.Name.Equals(btrName)).FirstOrDefault() != null)))//在图层在列表中
                        {
                            foreach (SelectedObject so in ss)
                            {
                                Entity sEntity = trans.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                                if (sEntity is BlockReference)
                                {
                                    BlockReference br = sEntity as BlockReference;
                                    BlockTableRecord btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                    //如果是图层
                                    if (isLyr)
                                    {
                                        // In layer mode the nested walk counts only circles on the
                                        // boxed entity's layer, offset by the reference's
                                        // insertion point.
                                        BlockComFun.BlockRecursion(trans, btr, SumCircleCnt, ref lyrDetails, circles, br.Position, entity.Layer);
                                    }//如果是图块
                                    else if (br.Name == btrName)
                                    {
                                        // In block mode only references with the boxed block's
                                        // name are walked, and a null layer name makes
                                        // SumCircleCnt accept circles on any layer.
                                        BlockComFun.BlockRecursion(trans, btr, SumCircleCnt, ref lyrDetails, circles, br.Position, null);
                                    }
                                }
                                else if (isLyr)
                                {
                                    // A loose circle in the selection is counted only in layer
                                    // mode; the current space's origin serves as its offset.
                                    SumCircleCnt(sEntity, ref lyrDetails, circles, curSpace.Origin, entity.Layer);
                                }
                            }
                        }
                    }
                }
                else//选择
                {
                    // Without a box selection and without btnClicked set, the command ends and no
                    // table is made.
                    if (window.btnClicked == false)
                    {
                        return;
                    }
                    // Shared across all chosen names, so a circle reached again at the same place,
                    // diameter and layer is counted once.
                    List<Circle> circles = new List<Circle>();//统计指定范围内的所有图层中的所有图元，有重复的
                    // Each chosen name triggers a full pass over the original selection, filtered
                    // by that name.
                    foreach (LayerModel model in window.LayerListView.SelectedItems)
                    {
                        foreach (SelectedObject so in ss)
                        {
                            Entity sEntity = trans.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                            if (sEntity is BlockReference)
                            {
                                BlockReference br = sEntity as BlockReference;
                                BlockTableRecord btr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                if (isLyr)
                                {
                                    BlockComFun.BlockRecursion(trans, btr, SumCircleCnt, ref lyrDetails, circles, br.Position, model.Name.ToString());
                                }
                                else if (br.Name == model.Name.ToString())
                                {
                                    BlockComFun.BlockRecursion(trans, btr, SumCircleCnt, ref lyrDetails, circles, br.Position, null);
                                }
                            }
                            else if (isLyr && sEntity.Layer == model.Name.ToString())
                            {
                                // Top-level entities count only in layer mode and only when their
                                // own layer is the chosen one.
                                SumCircleCnt(sEntity, ref lyrDetails, circles, curSpace.Origin, model.Name.ToString());
                            }
                        }
                    }
                }

                //选择表格插入位置
                PromptPointResult prRes = doc.Editor.GetPoint("请选择表格插入点");
                // Cancelling the point leaves the transaction uncommitted, so no table is added.
                if (prRes.Status != PromptStatus.OK)
                {
                    return;
                }
                Table tData = new Table();
                tData.Position = prRes.Value;

                //表格
                int totalRows = 0; //保存总行数
                // One table row per distinct diameter per layer: layer A with diameters 800 and
                // 1000 plus layer B with 600 gives 3 rows.
                foreach (Dictionary<double, int> item in lyrDetails.Values)
                {
                    totalRows = totalRows + item.Keys.Count;
                }
                // Two extra rows hold the title (row 0) and the column headers (row 1), and four
                // columns hold group, name, diameter and count. In the example above the table has
                // 5 rows; with no circles counted it keeps only the title and header rows.
                tData.SetSize(totalRows + 2, 4);
                tData.SetRowHeight(3500);
                tData.SetColumnWidth(25000);

                tData.Cells[0, 0].TextString = "桩数统计表";
                tData.Cells[0, 0].TextHeight = 2000;
                tData.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;

                tData.Cells[1, 0].TextString = isLyr ? "图层" : "图块";
                tData.Cells[1, 0].TextHeight = 2000;
                tData.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;

                tData.Cells[1, 1].TextString = "名称";
                tData.Cells[1, 1].TextHeight = 2000;
                tData.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;

                tData.Cells[1, 2].TextString = "直径(mm)";
                tData.Cells[1, 2].TextHeight = 2000;
                tData.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;

                tData.Cells[1, 3].TextString = "数量(个)";
                tData.Cells[1, 3].TextHeight = 2000;
                tData.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;

                // Data rows start under the header, and serialNum keeps counting across groups, so
                // names run 桩1, 桩2, … through the whole table.
                int initRowIndex = 2;
                int serialNum = 0;//序号
                foreach (Dictionary<double, int> item in lyrDetails.Values)
                {
                    // The first column is merged over all rows of this group; for layer A with two
                    // diameters starting at row 2 this merges rows 2 to 3.
                    CellRange region = CellRange.Create(tData, initRowIndex, 0, initRowIndex + item.Keys.Count - 1, 0);
                    tData.MergeCells(region);
                    // Finds the key by comparing the inner dictionary by reference; each layer has
                    // its own dictionary instance, so this returns the layer the rows belong to.
                    // Counts are keyed by circle layer even in block mode.
                    tData.Cells[initRowIndex, 0].TextString = lyrDetails.Where(v => v.Value == item).FirstOrDefault().Key.ToString();
                    tData.Cells[initRowIndex, 0].TextHeight = 2000;
                    tData.Cells[initRowIndex, 0].Alignment = CellAlignment.MiddleCenter;

                    List<double> diameterList = new List<double>(item.Keys);

                    // Loop index i is the table row; i - initRowIndex is the position in this
                    // group's diameter list.
                    for (int i = initRowIndex; i < diameterList.Count + initRowIndex; i++)
                    {
                        serialNum++;
                        tData.Cells[i, 1].TextString = string.Format("桩{0}", serialNum);
                        tData.Cells[i, 1].TextHeight = 2000;
                        tData.Cells[i, 1].Alignment = CellAlignment.MiddleCenter;
                        // N2 gives two decimals with the culture's digit grouping, e.g. 1000 shows
                        // as "1,000.00" under an English culture.
                        tData.Cells[i, 2].TextString = diameterList[i - initRowIndex].ToString("N2");
                        tData.Cells[i, 2].TextHeight = 2000;
                        tData.Cells[i, 2].Alignment = CellAlignment.MiddleCenter;
                        tData.Cells[i, 3].TextString = item[diameterList[i - initRowIndex]].ToString();
                        tData.Cells[i, 3].TextHeight = 2000;
                        tData.Cells[i, 3].Alignment = CellAlignment.MiddleCenter;
                    }

                    // The next group starts right after this one's rows.
                    initRowIndex = initRowIndex + item.Keys.Count;
                }

                tData.GenerateLayout();
                // The current space was opened for read earlier and must be upgraded to write
                // before the table can be appended.
                curSpace.UpgradeOpen();
                curSpace.AppendEntity(tData);
                // The new table is registered with the transaction, so it is saved by the Commit
                // below and dropped if that never runs.
                trans.AddNewlyCreatedDBObject(tData, true);
                doc.Editor.Regen();
                trans.Commit();
            }
        }

        /// <summary>
        /// 判断圆 图层的 圆的中心 圆的大小是否相同，确定是否为同一点
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="lyrDetails"></param>
        /// <param name="circles"></param>
        /// <param name="blkOrigin">如果是桩块，需要加上其位置，因为有可能是同一个图块放在不同的位置</param>
        private void SumCircleCnt(Entity entity, ref Dictionary<string, Dictionary<double, int>> lyrDetails, List<Circle> circles, Point3d blkOrigin, string lyrName)
        {
            // Only circles are counted; a circle must be on lyrName unless lyrName is null or
            // empty, which is how block mode accepts every layer.
            if (entity is Circle && (entity.Layer.Equals(lyrName) || String.IsNullOrEmpty(lyrName)))//第二种，传入的图层名为空
            {
                Circle circle = entity as Circle;
                // Holds the circle's position in the outer frame; it is never added to the
                // database and serves only in the duplicate check and the circles list.
                Circle realCircle = new Circle();
                // Only the X and Y of blkOrigin are added and Z is set to 0. A circle at (5,5)
                // inside a block inserted at (100,0) is recorded at (105,5), so the same
                // definition inserted at two places yields two circles.
                realCircle.Center = new Point3d(circle.Center.X + blkOrigin.X, circle.Center.Y + blkOrigin.Y, 0);
                realCircle.Diameter = circle.Diameter;
                realCircle.Layer = circle.Layer;
                // A circle is a duplicate only when center, diameter and layer all match an
                // earlier one, with diameter compared exactly.
                Circle result= circles.Where(c => c.Center == realCircle.Center && c.Diameter == realCircle.Diameter && c.Layer == realCircle.Layer).FirstOrDefault();
                // Duplicates are dropped entirely, so repeated passes over the same selection do
                // not raise counts.
                if (result == null)
                {
                    circles.Add(realCircle);
                    // The first circle on a layer creates its diameter map with a count of 1;
                    // later circles either add a new diameter or raise that diameter's count, e.g.
                    // three 800 circles on one layer give {800: 3}.
                    if (!lyrDetails.ContainsKey(circle.Layer))
                    {
                        Dictionary<double, int> diameterDiction = new Dictionary<double, int>();
                        diameterDiction.Add(realCircle.Diameter, 1);

                        lyrDetails.Add(circle.Layer, diameterDiction);

                    }
                    else
                    {
                        Dictionary<double, int> diameterDiction = lyrDetails[circle.Layer];
                        if (!diameterDiction.ContainsKey(realCircle.Diameter))
                        {
                            diameterDiction.Add(realCircle.Diameter, 1);
                        }
                        else
                        {
                            diameterDiction[realCircle.Diameter]++;
                        }
                        lyrDetails[circle.Layer] = diameterDiction;
                    }
                }
            }
        }
        #endregion

        #region 设备统计
        /// <summary>
        /// Counts device blocks in the selection by the A or S attribute values listed in a legend
        /// drawing, then writes a name and count table at a picked point.
        /// </summary>
        [CommandMethod("EleBlkSum")]
        public void EleBlkSum()
        {
            //read block db
            Database blkDb = new Database();
            // The legend path is built from the configured solution path, so that path must end
            // with a separator for the concatenation to form a valid file name.
            PeltetixConfig peltetixConfig = XMLFileComFun.LoadXML(true);
            String slnPath = peltetixConfig.Path;
            string blkPath = slnPath + "标准图例\\图例、文字符号通用图.dwg";
            // A missing legend file ends the command with an alert before anything is selected.
            if (!System.IO.File.Exists(blkPath))
            {
                Application.ShowAlertDialog(blkPath + "路径不存在，请使用vpn连接筑博内网！");
                return;
            }
            // The legend drawing is read into a side database with shared read access; it is never
            // shown in the editor.
            blkDb.ReadDwgFile(blkPath, FileOpenMode.OpenForReadAndAllShare, true, null);

            // Holds each distinct A or S attribute value seen on the legend's block references;
            // these are the only values later counted as devices.
            List<string> attVal = new List<string>();//所有设备的属性标签值
            using (Transaction transBlk = blkDb.TransactionManager.StartTransaction())
            {
                // Only block references directly in the legend's current space are scanned, not
                // blocks nested inside them.
                BlockTableRecord btrBlk = transBlk.GetObject(blkDb.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId blkId in btrBlk)
                {
                    Entity entityBlk = blkId.GetObject(OpenMode.ForRead) as Entity;
                    if (entityBlk is BlockReference)
                    {
                        BlockReference br = entityBlk as BlockReference;
                        AttributeCollection ac = br.AttributeCollection;
                        foreach (ObjectId id in ac)
                        {
                            DBObject obj = transBlk.GetObject(id, OpenMode.ForRead);
                            if (obj is AttributeReference)
                            {
                                AttributeReference ar = obj as AttributeReference;

                                // Tags are compared case-sensitively to "A" and "S"; the Contains
                                // check keeps each value once.
                                if ((ar.Tag == "A" || ar.Tag == "S") && (!attVal.Contains(ar.TextString)))
                                {
                                    attVal.Add(ar.TextString);
                                }
                            }
                        }
                    }
                }
            }

            // Maps each device attribute value to the number of times it is found in the
            // selection.
            Dictionary<string, int> blkDic = new Dictionary<string, int>();
            //选择数据，遍历属性值，看是否在已知设备的属性表中，如果在则统计，如果不在继续遍历里面的设备
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;

                SelectionSet ss = PromptComFun.GetSelectionSet(doc.Editor, SelTypeEnum.GetSelection, null, null);
                if (ss == null)
                {
                    return;
                }
                // Only top-level block references are examined; other selected entities add
                // nothing.
                foreach (SelectedObject so in ss)
                {
                    Entity entity = trans.GetObject(so.ObjectId, OpenMode.ForRead) as Entity;
                    if (entity is BlockReference)
                    {
                        BlockReference br = entity as BlockReference;
                        AttributeCollection ac = br.AttributeCollection;
                        bool isDevice = false;
                        foreach (ObjectId id in ac)
                        {
                            DBObject obj = trans.GetObject(id, OpenMode.ForRead);
                            if (obj is AttributeReference)
                            {
                                AttributeReference ar = obj as AttributeReference;

                                // Each matching attribute adds one, so a reference whose A and S
                                // values are both listed is counted under both.
                                if ((ar.Tag == "A" || ar.Tag == "S") && attVal.Contains(ar.TextString))
                                {
                                    isDevice = true;
                                    if (!blkDic.ContainsKey(ar.TextString))
                                    {
                                        blkDic.Add(ar.TextString, 1);
                                    }
                                    else
                                    {
                                        blkDic[ar.TextString]++;
                                    }
                                }
                            }
                        }
                        // A reference with no listed attribute value is treated as a container,
                        // and its definition is handed to BlockComFun.BlockRecursion with the same
                        // value list and dictionary.
                        if (!isDevice)
                        {
                            //如果指定块块中的块
                            BlockTableRecord blkBtr = trans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            BlockComFun.BlockRecursion(trans, blkBtr, attVal, ref blkDic);
                        }
                    }
                }
            //选择表格插入位置
                PromptPointResult prRes = doc.Editor.GetPoint("请选择表格插入点");
                // Cancelling the point leaves the transaction uncommitted, so no table is added.
                if (prRes.Status != PromptStatus.OK)
                {
                    return;
                }
                Table tData = new Table();
                tData.Position = prRes.Value;

                //表格
                tData.SetSize(blkDic.Count + 2, 2);
                tData.SetRowHeight(3500);
                tData.SetColumnWidth(25000);

                tData.Cells[0, 0].TextString = "设备统计表";
                tData.Cells[0, 0].TextHeight = 2000;
                tData.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;

                tData.Cells[1, 0].TextString = "名称";
                tData.Cells[1, 0].TextHeight = 2000;
                tData.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;

                tData.Cells[1, 1].TextString = "数量(个)";
                tData.Cells[1, 1].TextHeight = 2000;
                tData.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;

                int initRowIndex = 2;
                // Rows follow the dictionary's enumeration order, not a sorted order.
                List<string> keys = new List<string>(blkDic.Keys);
                for (int i = initRowIndex; i < keys.Count + initRowIndex; i++)
                {
                    tData.Cells[i, 0].TextString = keys[i - initRowIndex];
                    tData.Cells[i, 0].TextHeight = 2000;
                    tData.Cells[i, 0].Alignment = CellAlignment.MiddleCenter;
                    tData.Cells[i, 1].TextString = blkDic[keys[i-initRowIndex]].ToString();
                    tData.Cells[i, 1].TextHeight = 2000;
                    tData.Cells[i, 1].Alignment = CellAlignment.MiddleCenter;
                }

                tData.GenerateLayout();
                // The current space was opened for read and must be upgraded before appending.
                btr.UpgradeOpen();
                btr.AppendEntity(tData);
                trans.AddNewlyCreatedDBObject(tData, true);
                doc.Editor.Regen();
                trans.Commit();
            }
        }
        #endregion

        #region 建筑统计
        [CommandMethod("ArchBlkSum")]
        public void ArchBlkSum()
        {
        }
#endregion

        #region 自定图元统计
        [CommandMethod("CustomBlkSum")]
        public void CustomBlkSum()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            PromptEntityOptions pop = new PromptEntityOptions("请选择要统计的块或图元");
            PromptEntityResult per = doc.Editor.GetEntity(pop);
            if (per.Status != PromptStatus.OK)
            {
                return;
            }
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                Entity entity = trans.GetObject(per.ObjectId, OpenMode.ForRead) as Entity;
                BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId id in btr)
                {
                    Entity sEntity = id.GetObject(OpenMode.ForRead) as Entity;
                    Dictionary<string, string> matches = new Dictionary<string, string>();
                    matches.Add("Name", "");
                    if (sEntity is BlockReference)
                    {
                        BlockReference br = sEntity as BlockReference;
                        BlockTableRecord bBtr = trans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;
                    }
                }
            }
        }
        #endregion
        #region 私有函数区

        //范围选择方法，符合匹配规则的无论在何处选择可以得到其所属块的id，否则只选择自己
        private void RangeSelFunc(Entity entity, string matchPattern, double max, double min, bool isNestedInBlk, ObjectId curSpaceId, ref List<ObjectId> idList)
        {
            // Only single-line text, multiline text and dimensions can match; any other entity
            // leaves idList unchanged.
            if (entity is DBText || entity is MText || (entity is Dimension))
            {
                string text = "";
                if (entity is DBText)
                {
                    DBText rText = entity as DBText;
                    text = rText.TextString;
                }
                else if (entity is MText)
                {
                    MText rText = entity as MText;
                    // MText.Text gives the contents without formatting codes, so a formatted
                    // number can still match the anchored pattern.
                    text = rText.Text;
                }
                else
                {
                    Dimension rText = entity as Dimension;
                    // For a dimension the measured value is tested, not any override text shown on
                    // screen.
                    text = rText.Measurement.ToString();
                }

                //如果匹配规则
                if (Regex.IsMatch(text, matchPattern))
                {
                    //计算比较数值大小
                    double tValue = Convert.ToDouble(text);
                    // Both bounds are inclusive: with min 100 and max 300, the values 100 and 300
                    // match, while 300.5 does not.
                    if (tValue <= max && tValue >= min)
                    {
                        ObjectId ownerId = entity.OwnerId;
                        // An entity not owned by the current space lies inside some other
                        // container, so its owner's id is recorded; a top-level entity records its
                        // own id.
                        if (entity.OwnerId != curSpaceId)
                        {
                            idList.Add(entity.OwnerId);
                        }
                        else
                        {
                            idList.Add(entity.ObjectId);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used as a callback during block walks: adds the entity's layer name once, compared
        /// case-sensitively, so the list holds each layer name only once.
        /// </summary>
        private void SelectLayerNames(Entity e, ref List<LayerModel> lyrNames)
        {
            if (lyrNames.Where(l => l.Name.Equals(e.Layer)).FirstOrDefault() == null)
            {
                lyrNames.Add(new LayerModel() {Name = e.Layer });
            }
        }
        #endregion
    }
}
