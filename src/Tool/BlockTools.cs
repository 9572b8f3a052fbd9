/*
 * Interactive AutoCAD commands that rebuild a picked block under a new name, mirror selections
 * while flipping text, renumber a column of floor-height texts, swap every insert of one block for
 * another, and write a selection out as a drawing file. Each command reads the active drawing
 * through Editor prompts and changes it inside a Transaction; returning before Commit disposes the
 * transaction and rolls back every change made so far. AlterRenameBlock and MirrorExcludeText2
 * first build and commit a new block definition, then insert a reference to it in a second
 * transaction. The mirroring commands use BlockRecursion and ElseHandle to find entities whose DXF
 * class is TCH_TEXT inside nested blocks and flip them. The class keeps no fields, so nothing
 * carries over between command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;

namespace ObraRix.Tool
{
    /// <summary>
    /// Holds the command handlers plus the static helpers BlockRecursion, ElseHandle and
    /// SelectEntitiesAndBasePoint; ElseHandle is handed to
    /// CommonFunction.BlockComFun.BlockRecursion as a per-entity callback.
    /// </summary>
    public class BlockTools
    {
        /// <summary>
        /// Callback shape taking a single entity; ElseHandle has exactly this signature.
        /// </summary>
        public delegate void MirrorHandle(Entity e);

        /// <summary>
        /// 复制块并进行重命名操作
        /// </summary>
        [CommandMethod("AlterRenameBlock")]
        public void AlterRenameBlock()
        {
            // Picks one block reference and rebuilds its exploded content as a new definition,
            // named by the user (I) or by bumping a numeric suffix (D). It then erases the
            // original and inserts the new block at the same point, carrying over the old
            // attribute values by tag.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;//获取当前编辑器

            PromptEntityOptions po = new PromptEntityOptions("\n要修改的块");
            po.SetRejectMessage("only block");
            po.AddAllowedClass(typeof(BlockReference), true);
            po.AllowObjectOnLockedLayer = true;//若块在锁定图层上，有效选择
            PromptEntityResult per = ed.GetEntity(po);
            // Any status other than OK, such as Esc, ends the command before a transaction starts,
            // so nothing is touched.
            if (per.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) { return; }
            PromptKeywordOptions pko = new PromptKeywordOptions("\n命名方式[默认命名(D)/手动输入(I)]<I>");
            pko.Keywords.Add("D", "D", "D", false, true);//可以输入D、d
            pko.Keywords.Add("I", "I", "I", false, true);//可以输入I、i
            pko.Keywords.Default = "I";
            PromptResult prt = ed.GetKeywords(pko);
            if (prt.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK) { return; }
            BlockTableRecord replacebtr = new BlockTableRecord();
            // Filled from the original reference's attributes before it is erased; the second
            // transaction reads it by tag, and a repeated tag keeps the last value read.
            Dictionary<string, string> attValues = new Dictionary<string, string>();//原块的属性值
            ObjectId blockRefId;
            // The placeholder value is never used: the point is replaced by the original insertion
            // point before the second transaction reads it.
            Point3d Tangentpoint = new Point3d(1000, 1000, 0);//初始化切点

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable blt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Opened for write so it can be erased at the end; the final true forces the open
                // even on a locked layer, matching AllowObjectOnLockedLayer above.
                BlockReference br = tr.GetObject(per.ObjectId, OpenMode.ForWrite, false, true) as BlockReference;
                // The clone lives outside the database and is the one exploded, so reading its
                // geometry never alters the original before the erase.
                BlockReference brclone = br.Clone() as BlockReference;
                string brname = brclone.Name;
                foreach (ObjectId attId in br.AttributeCollection)
                {
                    AttributeReference att = tr.GetObject(attId, OpenMode.ForRead) as AttributeReference;
                    attValues[att.Tag] = att.TextString;
                }

                //判断是否为动态块
                DynamicBlockReferencePropertyCollection dbrpc = null;
                // For a dynamic block the name used for suffix numbering is taken from the dynamic
                // block definition through GetBlockName instead of the reference's Name.
                if (brclone.IsDynamicBlock)
                {
                    brname = GetBlockName(brclone);

                    dbrpc = brclone.DynamicBlockReferencePropertyCollection;
                    foreach (DynamicBlockReferenceProperty dbrp in dbrpc)
                    {
                        // Shows one message box per dynamic property name, so the command pauses
                        // for each property before continuing.
                        MessageBox.Show(dbrp.PropertyName);
                    }
                }

                // The keyword prompt accepts only D or I, so at most one of these branches runs.
                if (prt.StringResult == "I")
                {
                    string blockName = CommonFunction.PromptComFun.GetPromptString(ed, "请输入块名", false);//打印该字符串给用户，提示用户输入字符串
                    // A null result leaves the command; the transaction is disposed uncommitted,
                    // so nothing has changed.
                    if (blockName == null) { return; }

                    // An existing name stops the command with a message instead of adding a second
                    // definition with that name.
                    if (blt.Has(blockName))
                    {
                        MessageBox.Show("已有此块名");
                        return;
                    }
                    replacebtr.Name = blockName;
                }
                else if (prt.StringResult == "D")
                {
                    //默认自动命名,累加数字后缀
                    if (blt.Has(brname))
                    {
                        // Example: brname "Door_3" gives msNm "3" and stem "Door_", which is
                        // trimmed below to "Door"; a name without trailing digits gives an empty
                        // msNm, and the stem is the whole name.
                        string msNm = Regex.Match(brname, @"\d+$").Value;        //提取后缀的数字       
                        string RstBlockName = brname.Substring(0, brname.Length - msNm.Length); //去掉后缀
                        // An all-digit name such as "123" would leave an empty stem, so the full
                        // name is used as the stem instead.
                        if (string.IsNullOrEmpty(RstBlockName))
                        { RstBlockName = brname; }
                        if (RstBlockName.EndsWith("_"))
                        { RstBlockName = RstBlockName.TrimEnd('_'); }
                        ///找出所有名字包含RstBlockName的块名字
                        List<string> NameList = new List<string>();
                        // Gathers every block table record whose name contains the stem anywhere,
                        // case-sensitively; brname itself exists in this branch and contains the
                        // stem, so the list is never empty and the Max call below has at least one
                        // element.
                        foreach (ObjectId blockId in blt)
                        {
                            DBObject dbObj = tr.GetObject(blockId, OpenMode.ForRead, false, true);
                            if (dbObj is BlockTableRecord)
                            {
                                BlockTableRecord btRecord = dbObj as BlockTableRecord;
                                if (btRecord.Name.Contains(RstBlockName))
                                {
                                    NameList.Add(btRecord.Name);
                                }
                            }
                        }

                        //读取后缀数字
                        int[] NumberArray = new int[NameList.Count];
                        // Names without trailing digits keep the array's default 0. Example: names
                        // "Door_3", "Door_7" and "DoorFrame" give [3, 7, 0]; the maximum 7 plus 1
                        // yields 8, so the new name becomes "Door_8".
                        for (int i = 0; i < NameList.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(Regex.Match(NameList[i], @"\d+$").Value))//判断字符串是否为空
                            {
                                NumberArray[i] = Convert.ToInt32(Regex.Match(NameList[i], @"\d+$").Value); //除去非数字名称
                            }
                        }

                        //识别后缀最大值
                        int MaxNumber = NumberArray.Max() + 1;
                        string NewNumber = MaxNumber.ToString();

                        //累加数字后缀
                        replacebtr.Name = RstBlockName + "_" + NewNumber;
                    }
                }
                // The new definition's origin equals the original insertion point, and the
                // exploded entities are in world coordinates. The new block is inserted at that
                // same point with default scale and rotation, which gives an identity block
                // transform, so the content reappears exactly where it was.
                Tangentpoint = br.Position;
                replacebtr.Origin = Tangentpoint;

                DBObjectCollection objs = new DBObjectCollection();
                // Explode returns copies of the definition's entities transformed by the clone's
                // position, rotation and scale; they are not yet in any database.
                brclone.Explode(objs);
                foreach (Entity ent in objs)
                {
                    if (ent is Dimension)
                    {
                        Dimension dim = ent as Dimension;
                        if (dim is RotatedDimension)
                        {
                            RotatedDimension rdim = dim as RotatedDimension;
                        }
                    }
                    // Each exploded entity is appended to the new record, which is not yet
                    // database-resident; the record enters the block table through the helper
                    // below.
                    replacebtr.AppendEntity(ent);
                }



                //重命名带属性块和属性值
                CommonFunction.BlockComFun comfun = new CommonFunction.BlockComFun();
                // The id returned by the helper is used in the second transaction as the
                // definition for the new reference.
                blockRefId = comfun.AddBlockTableRecord(replacebtr, db);//将【复制块】添加到块表中


                // The original reference is erased in the same transaction that adds the new
                // definition, so both changes commit together on the next line.
                br.Erase();//删除原始选中块               
                tr.Commit();
            }
            //以复制生成的【复制块】为基准，插入【新建块】，并将复制块的内容分解到【新建块】
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                // Added to model space at the original insertion point; only the position is
                // carried over, and rotation and scale stay at their defaults.
                BlockReference br = new BlockReference(Tangentpoint, blockRefId);
                btr.AppendEntity(br);
                tr.AddNewlyCreatedDBObject(br, true);

                // Attribute references must be created explicitly, because a new BlockReference
                // does not get them from its definition automatically.
                if (replacebtr.HasAttributeDefinitions)
                {
                    foreach (ObjectId id in replacebtr)
                    {
                        DBObject ent = tr.GetObject(id, OpenMode.ForRead, false, true);
                        if (ent is AttributeDefinition)
                        {
                            AttributeDefinition ad = ent as AttributeDefinition;
                            // Constant attributes are drawn from the definition itself and get no
                            // AttributeReference.
                            if (!ad.Constant)
                            {
                                using (AttributeReference ar = new AttributeReference())
                                {
                                    // SetAttributeFromBlock copies the definition's properties
                                    // through the block transform; because that transform is
                                    // identity here, setting Position to the definition's position
                                    // afterwards yields the same point.
                                    ar.SetAttributeFromBlock(ad, br.BlockTransform);
                                    ar.Position = ad.Position;
                                    // Keeps the value the old reference showed for the same tag; a
                                    // tag the old block lacked falls back to the definition's
                                    // default text.
                                    ar.TextString = attValues.ContainsKey(ad.Tag) ? attValues[ad.Tag] : ad.TextString;
                                    br.AttributeCollection.AppendAttribute(ar);
                                    tr.AddNewlyCreatedDBObject(ar, true);
                                }
                            }
                            tr.GetObject(id, OpenMode.ForWrite, false, true);
                        }
                    }
                }

                if (replacebtr.IsDynamicBlock)
                {
                    MessageBox.Show("动态块");
                }

                // br.Name is the name given to replacebtr, either typed or suffixed.
                ed.WriteMessage("\n已成功命名新块" + br.Name);
                tr.Commit();
            }
        }

        /// <summary>
        /// 得到块参照或者匿名块的名字
        /// </summary>
        /// <param name="brRec"></param>
        /// <returns></returns>
        public string GetBlockName(BlockReference brRec)
        {
            // Returns the name of the dynamic block definition; for a reference that is not
            // dynamic, the result stays an empty string.
            string name = string.Empty;

            if (brRec.IsDynamicBlock)
            {
                // The record is opened read-only through its ObjectId and disposed after its name
                // is read.
                BlockTableRecord btRecord = brRec.DynamicBlockTableRecord.GetObject(OpenMode.ForRead) as BlockTableRecord;
                name = btRecord.Name;
                btRecord.Dispose();
            }

            return name;
        }

        /// <summary>
        /// 镜像命令,排除天正文字
        /// </summary>
        [CommandMethod("MirrorExcludeText2")]
        public void MirrorExcludeText()
        {
            // Mirrors a selection across a picked line. With "是", every selected block reference
            // is cloned, mirrored, exploded and gathered into one new block definition that is
            // inserted afterwards. Everything else, or everything when "否" is chosen, is cloned,
            // mirrored and appended to model space directly. DBText found in the selection or
            // inside blocks is collected in dBTextList for BlockComFun.BlockRecursion.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // A null id marks that the shared mirror definition has not been added yet; it is
            // added once, at the first block reference handled under "是".
            ObjectId addofBlockRefIDmir = new ObjectId();
            // Overwritten by each mirrored block's position, so the last block handled decides
            // where the combined reference is inserted.
            Point3d mirrorPosition = new Point3d(0, 0, 0);
            BlockTableRecord addbtrmir = new BlockTableRecord();
            double slope = 0;//镜像线的斜率
            // Set to "是" only when a block reference is actually mirrored into the new definition;
            // it gates the second transaction and is passed on to BlockRecursion.
            string IfkeepBlock = "";

            CommonFunction.BlockComFun bkcomfun = new CommonFunction.BlockComFun();
            List<DBText> dBTextList = new List<DBText>();//存储镜像文字的集合


            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord modelspace = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;
                PromptSelectionOptions pso = new PromptSelectionOptions();


                // The selection is taken with default options; any status but OK skips straight to
                // the commit with nothing changed.
                PromptSelectionResult psr = doc.Editor.GetSelection();
                if (psr.Status == PromptStatus.OK)
                {
                    SelectionSet objectset = psr.Value;
                    // Both points are requested before either status is checked; if either is not
                    // OK, nothing is mirrored.
                    PromptPointResult pointstart = doc.Editor.GetPoint("请选择镜像起始点");
                    PromptPointResult pointend = doc.Editor.GetPoint("请选择镜像结束点");

                    if (pointstart.Status == PromptStatus.OK && pointend.Status == PromptStatus.OK)
                    {
                        Point3d dian1 = pointstart.Value;//镜像起始点
                        Point3d dian2 = pointend.Value;//镜像结束点
                        // The line through the two picked points is the mirror axis used for every
                        // clone below.
                        Line3d axis_of_mirroring = new Line3d(dian1, dian2);//镜像线

                        if (dian2.X - dian1.X == 0)
                        {
                            slope = 2;//如果除数为0，防止程序误判是天正文字从而避免镜像文字
                        }
                        else
                        {
                            // Example: points (0,0) and (2,1) give a slope of 0.5; equal X values
                            // take the branch above, which avoids a division by zero.
                            slope = (dian2.Y - dian1.Y) / (dian2.X - dian1.X);
                        }


                        // The keywords are added by a single name, so StringResult is "是" or "否"
                        // and is compared with those literals below.
                        PromptKeywordOptions pko = new PromptKeywordOptions("镜像后的内容是否保留为新块？");
                        pko.Keywords.Add("是");
                        pko.Keywords.Add("否");
                        pko.Keywords.Default = "是";
                        PromptResult pr = doc.Editor.GetKeywords(pko);
                        // Returning here leaves the using block without Commit, so the transaction
                        // is aborted.
                        if (pr.Status != PromptStatus.OK) { return; }

                        foreach (SelectedObject o in objectset)
                        {
                            // Opened through ObjectId.GetObject, which works in the top
                            // transaction started above; the last true opens entities on locked
                            // layers as well.
                            Entity enth = o.ObjectId.GetObject(OpenMode.ForWrite, false, true) as Entity;
                            //先获取文字集合dBTextList
                            if (enth is BlockReference)
                            {
                                BlockReference brclone1 = enth as BlockReference;
                                // Text inside the block is collected through the helper before any
                                // mirroring, so the list holds the source entities.
                                bkcomfun.BlockRecursion(trans, brclone1, dBTextList);
                            }
                            else if (enth is DBText)
                            {
                                DBText tangenText = enth as DBText;
                                dBTextList.Add(tangenText);
                            }




                            //镜像是否保留
                            if (pr.StringResult == "是" && enth is BlockReference)
                            {
                                // Records that a block went into the combined definition; after
                                // the first transaction ends, this value decides whether the
                                // combined reference is inserted.
                                IfkeepBlock = pr.StringResult;

                                if (enth is BlockReference)
                                {
                                    BlockReference brclone = enth.Clone() as BlockReference;//克隆块对象

                                    // Runs only for the first block, because once the definition
                                    // has been added, addofBlockRefIDmir is no longer null and the
                                    // name stays. Example: "Wall2" gives stem "Wall" and next
                                    // number 3; if "Wall3" exists, the loop tries "Wall4", and so
                                    // on.
                                    if (addofBlockRefIDmir.IsNull && bt.Has(brclone.Name))//所选各块镜像到同一个新块
                                    {
                                        string Number = Regex.Match(brclone.Name, @"\d+$").Value;//提取后缀的数字
                                        string NewName = brclone.Name.Substring(0, brclone.Name.Length - Number.Length);//去掉后缀

                                        // A name with no trailing digits starts at "1", so "Wall"
                                        // is tried as "Wall1".
                                        if (Number == "" || Number == null) { Number = "1"; }
                                        else
                                        {
                                            int suffixNum = Convert.ToInt32(Number);
                                            suffixNum++;
                                            Number = Convert.ToString(suffixNum);
                                        }
                                        while (bt.Has(NewName + Number)) { Number = Convert.ToString(Convert.ToInt32(Number) + 1); }//跳过已有块名

                                        addbtrmir.Name = NewName + Number;//添加到新块                                          
                                    }



                                    // The definition is added while still empty; the entities of
                                    // this block and of later blocks are appended to it below.
                                    if (addofBlockRefIDmir.IsNull) { addofBlockRefIDmir = bkcomfun.AddBlockTableRecord(addbtrmir, db); }//将镜像文字块添加到块表中


                                    //镜像块对象
                                    brclone.TransformBy(Matrix3d.Mirroring(axis_of_mirroring));
                                    // The origin is updated for every block, so the committed
                                    // origin equals mirrorPosition, the point used for the later
                                    // insert; content placed in world coordinates therefore stays
                                    // where it was mirrored.
                                    mirrorPosition = brclone.Position;
                                    addbtrmir.Origin = brclone.Position;


                                    //处理【镜像后单点线性标注】和【带引出线标注】的逻辑
                                    //读取块中的实体对象
                                    //在新建块中创建实体对象以确保引出线的方向
                                    DBObjectCollection objs = new DBObjectCollection();
                                    // Exploding the mirrored clone gives world-space copies that
                                    // include the mirror transform; each copy is added to the
                                    // shared definition and registered with the transaction.
                                    brclone.Explode(objs);
                                    foreach (DBObject tangenObj in objs)
                                    {

                                        Entity tangenEnt = tangenObj as Entity;
                                        addbtrmir.AppendEntity(tangenEnt);//添加到新块
                                        trans.AddNewlyCreatedDBObject(tangenEnt, true);
                                    }
                                }
                            }
                            else
                            {

                                //镜像不保留，或非块对象直接镜像
                                Entity tangenEnt2 = enth.Clone() as Entity;
                                // Non-block entities always take this path, even under "是"; a
                                // block reference gets here only when "否" was chosen.
                                tangenEnt2.TransformBy(Matrix3d.Mirroring(axis_of_mirroring));//镜像

                                if (tangenEnt2 is BlockReference)
                                {
                                    BlockReference brclone1 = tangenEnt2 as BlockReference;
                                    // The mirrored clone is passed together with the keep flag and
                                    // the text list; this four-argument overload belongs to
                                    // BlockComFun.
                                    bkcomfun.BlockRecursion(trans, brclone1, IfkeepBlock, dBTextList);
                                }

                                // The clone is appended to model space, whichever space the source
                                // came from.
                                modelspace.AppendEntity(tangenEnt2);//添加到当前空间
                                trans.AddNewlyCreatedDBObject(tangenEnt2, true);
                            }
                        }
                    }
                }
                // Commits the new definition and any directly mirrored entities before the
                // combined reference is inserted in a separate transaction.
                trans.Commit();
            }

            //在天正全部【克隆】了文字之后，再进行统一翻转操作，保证满足天正要求的镜像方式
            if (IfkeepBlock == "是")
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord modelspace = trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;

                    // Inserted at the last block's mirrored position, which is also the definition
                    // origin, so the content appears where it was mirrored.
                    BlockReference addbtrefmir = new BlockReference(mirrorPosition, addofBlockRefIDmir);
                    // The helper runs on the new reference before it is appended to model space,
                    // using the text collected during the first pass.
                    bkcomfun.BlockRecursion(trans, addbtrefmir, IfkeepBlock, dBTextList);
                    modelspace.AppendEntity(addbtrefmir);
                    trans.AddNewlyCreatedDBObject(addbtrefmir, true);

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// 调整层高
        /// </summary>
        [CommandMethod("FloorHeightTable")]
        public void FloorHeightTable()
        {
            // Renumbers a column of numeric floor-height texts: the lowest row keeps its value,
            // and each other row gets that value plus its row index times the typed storey height.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            //使用正则表达式判断输入值是否为正确
            Regex r = new Regex(@"^(-?(?=[.]?[0-9])[0-9]*[.]?[0-9]{0,3})$");

            // The regex accepts an optional minus sign and digits with at most three decimals, and
            // needs at least one digit. "3", "-0.5", ".25" and "3.125" match; "3.1255", "3m" and
            // an empty string do not. Both the typed height and each selected text are checked
            // against it.
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                //先手动点选
                PromptSelectionOptions pso = new PromptSelectionOptions();
                // A cancelled selection returns inside the using block, so the transaction is
                // aborted with nothing changed.
                PromptSelectionResult prSlt = doc.Editor.GetSelection();
                if (prSlt.Status != PromptStatus.OK) { return; }

                //再手动输入层高
                PromptStringOptions pso2 = new PromptStringOptions("请输入层高");
                pso2.AllowSpaces = true;
                PromptResult pr = doc.Editor.GetString(pso2);
                if (pr.Status != PromptStatus.OK) { return; }
                // Invalid input stops the command with an alert before any text is touched.
                if (!r.IsMatch(pr.StringResult))
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("必须输入纯数字");
                    return;
                }

                double ChangeHeightValue = Convert.ToDouble(pr.StringResult);
                SelectionSet sltSet = prSlt.Value;




                //获取【Y绝对值最小】的数字文字的值，字典的Key是TextY坐标
                Dictionary<double, ObjectId> TextDictionary = new Dictionary<double, ObjectId>();
                // Only DBText whose content passes the regex is indexed, keyed by the exact Y of
                // its Position.
                foreach (SelectedObject SltObj in sltSet)
                {
                    Entity ent = SltObj.ObjectId.GetObject(OpenMode.ForRead) as Entity;

                    if (ent is DBText && r.IsMatch(((DBText)ent).TextString))
                    {
                        DBText dt = (DBText)ent;
                        // Texts that share one Y value overwrite each other, so each row counts
                        // once and keeps the last text's id.
                        TextDictionary[dt.Position.Y] = SltObj.ObjectId;//同一行的文字只记一次
                    }
                }
                // With no numeric text selected there is no base value, so the command ends.
                if (TextDictionary.Count == 0) { return; }

                //得到最小Y值及其ObjectID
                List<double> rowYs = TextDictionary.Keys.OrderBy(objDic => objDic).ToList();//各行Y值由低到高
                // The row list is sorted ascending, so index 0 is the lowest row and its Y is the
                // minimum key.
                double dicKeyMin = rowYs.First();//获取字典中的【Key】的最小值

                // The id stored for the lowest Y is the base text; it is left unchanged and
                // supplies the starting value.
                ObjectId ValueOfMin = TextDictionary.Where(S => S.Key == dicKeyMin).Select(S => S.Value).First();//得到【MinKey对应的Value】
                DBText minText = ValueOfMin.GetObject(OpenMode.ForWrite, false, true) as DBText;
                double Rstheight = Convert.ToDouble(minText.TextString);

                //修改选中的文字
                foreach (SelectedObject SltObj in sltSet)
                {
                    Entity ent = SltObj.ObjectId.GetObject(OpenMode.ForRead) as Entity;
                    // Skips only the base text itself; another numeric text on the lowest row gets
                    // index 0 and therefore the base value.
                    if (SltObj.ObjectId == ValueOfMin) { continue; }
                    else if (ent is DBText)
                    {
                        DBText dt = (DBText)ent;
                        // Upgraded from read to write just before it may be changed; texts that
                        // fail the regex stay unchanged, but they are still opened for write.
                        dt.UpgradeOpen();//提升文字写访问权限
                        if (r.IsMatch(dt.TextString))
                        {
                            // Example: rows at Y 0, 300 and 600, base text "0.000" at Y 0 and a
                            // typed height of 3.3; the text at Y 600 has index 2 and becomes 0 + 2
                            // × 3.3 = 6.6. Every numeric text was indexed above, so its exact Y is
                            // always found in rowYs.
                            dt.TextString = (Rstheight + rowYs.IndexOf(dt.Position.Y) * ChangeHeightValue).ToString();//按Y坐标由低到高逐层累加
                        }
                        else
                        {
                            // A non-numeric text shows an alert and is left as it is; the loop
                            // carries on with the rest.
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("选择内容中含有非纯数字：" + dt.TextString + "");
                        }
                    }
                    else
                    {
                        // Each non-text entity raises this alert once, without stopping the loop.
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("您选择的实体中含有非文本数据");
                    }
                }
                // Commits all updated texts together.
                trans.Commit();
            }
        }


        /// <summary>
        /// 替换插入块
        /// </summary>
        [CommandMethod("RplBlk")]
        public void ReplaceBlk()
        {
            // Replaces every insert of a picked block in the current space with another block,
            // taken either from a picked reference or from a DWG file, keeping each old insert's
            // position and layer.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // Any exception shows its message; the transaction is then disposed without commit, so
            // the erasures done earlier are rolled back too.
            try
            {
                using (Transaction trans = db.TransactionManager.StartTransaction())
                {
                    //选择要替换的块
                    var peo = new PromptEntityOptions("请选择要替换的块");
                    peo.SetRejectMessage("请选择块");
                    peo.AddAllowedClass(typeof(BlockReference), true);
                    var per = doc.Editor.GetEntity(peo);
                    if (per.Status != PromptStatus.OK) { return; }
                    ObjectId idBr = per.ObjectId;
                    // The current space is opened for write because matching references are erased
                    // from it and the new ones are appended to it.
                    BlockTableRecord btr = trans.GetObject(db.CurrentSpaceId, OpenMode.ForWrite, false, true) as BlockTableRecord;
                    BlockReference br1 = trans.GetObject(idBr, OpenMode.ForRead) as BlockReference;

                    //用来记录插入点位置和图层信息的集合
                    List<Point3d> listPoint = new List<Point3d>();
                    List<string> listLayer = new List<string>();

                    //遍历记录插入点的位置
                    foreach (ObjectId id in btr)
                    {
                        // References in the current space are matched by Name against the picked
                        // one, so the picked reference is matched too when it lies in this space.
                        DBObject dbObj = trans.GetObject(id, OpenMode.ForRead);
                        if (dbObj is BlockReference)
                        {
                            BlockReference br2 = dbObj as BlockReference;
                            if (br2.Name == br1.Name)
                            {
                                br2.UpgradeOpen();
                                listPoint.Add(br2.Position);
                                listLayer.Add(br2.Layer);
                                // Position and layer are stored at matching indexes in the two
                                // lists before the erase; rotation, scale and attributes are not
                                // recorded.
                                br2.Erase();
                            }
                        }
                    }

                    //选择块终点
                    var pko = new PromptKeywordOptions("\n块源[点选块(1)/导入DWG文件(2)]<1>");
                    // StringResult returns the global name given first, which the branch below
                    // compares with "点选块".
                    pko.Keywords.Add("点选块", "1点选块");
                    pko.Keywords.Add("导入DWG文件", "2导入DWG文件");
                    pko.Keywords.Default = "点选块";
                    pko.AllowNone = true;
                    PromptResult pr = doc.Editor.GetKeywords(pko);
                    if (pr.Status != PromptStatus.OK) { return; }

                    //清除之前的选择
                    var strChoice = pr.StringResult;
                    // Clears any pick-first selection left over from the earlier prompt.
                    doc.Editor.SetImpliedSelection(new ObjectId[0]);
                    ObjectId idBtrEnd = new ObjectId();//用来存储终点块的ObjectId

                    //点选终点块
                    if (strChoice == "点选块")
                    {
                        peo = new PromptEntityOptions("请选择目标块");
                        peo.SetRejectMessage("请选择块");
                        peo.AddAllowedClass(typeof(BlockReference), true);
                        per = doc.Editor.GetEntity(peo);
                        if (per.Status != PromptStatus.OK) { return; }
                        var br = trans.GetObject(per.ObjectId, OpenMode.ForRead) as BlockReference;
                        // The target is the picked reference's definition, which already exists in
                        // this drawing, so nothing needs to be copied in.
                        idBtrEnd = br.BlockTableRecord;
                    }
                    else
                    {
                        //导入块终点文件DWG文件
                        OpenFileDialog ofd = new OpenFileDialog()
                        { Filter = "CAD文件(*.dwg)|*.dwg|所有文件(*.*)|*.*", DefaultExt = ".dwg", Title = "打开DWG文件" };
                        // Cancelling the file dialog returns and rolls back the erasures.
                        if (ofd.ShowDialog() != DialogResult.OK) { return; }
                        // Opened for write because a definition from the file is cloned or
                        // inserted into this drawing.
                        BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForWrite, false, true) as BlockTable;

                        //为了避免插入文件的块名与现有块名冲突，需要先获取导入文件的块名
                        string BlockNameForInsert = "";
                        string strFilePath = ofd.FileName;//文件路径
                        Database dbForInsert = new Database();
                        // The file is read into a separate in-memory database. FileShare.ReadWrite
                        // allows opening a file that another process holds, true allows code-page
                        // conversion, and null means no password.
                        dbForInsert.ReadDwgFile(strFilePath, System.IO.FileShare.ReadWrite, true, null);

                        //将导入的块名添加到List集合
                        List<string> listBlockName = new List<string>();

                        //定义布尔类型，用来判断导入的DWG文件是否符合要求
                        bool isSingleBlock = false;
                        string NameofInsertObj = "";

                        //初始化需要复制的块
                        ObjectIdCollection BlkObjIdColle = new ObjectIdCollection();

                        //写访问
                        using (Transaction trans1 = dbForInsert.TransactionManager.StartTransaction())
                        {
                            //读入导入的DWG文件
                            BlockTableRecord btrImport = (BlockTableRecord)trans1.GetObject(dbForInsert.CurrentSpaceId, OpenMode.ForRead);

                            //定义统计整个DWG文件中的块的数量
                            int NumOfOtherObj = 0;
                            // Both counts cover only the entities of the file's current space.
                            int NumOfBlock = 0;

                            //进行DWG合法性判断：
                            //DWG文件中有且只有一个块，其他均为线块或者文字
                            foreach (ObjectId objId in btrImport)//遍历每一个实体
                            {
                                //进行图形合法性判断
                                //合法性判断逻辑是：只有图形文件中有且只有一个块，并且块名不与程序已有块名重合
                                Entity ent = (Entity)trans1.GetObject(objId, OpenMode.ForRead);

                                // Each reference adds its definition id to the clone set once and
                                // records its name; the loop stops once a second reference is
                                // seen.
                                if (ent is BlockReference)
                                {
                                    BlockReference oldBr = ent as BlockReference;

                                    //定义集合，用来存储文件中所有的块，以用于进行wblockclone操作
                                    NumOfBlock = NumOfBlock + 1;
                                    if (!BlkObjIdColle.Contains(oldBr.BlockTableRecord))
                                    {
                                        BlkObjIdColle.Add(oldBr.BlockTableRecord);
                                    }
                                    NameofInsertObj = oldBr.Name;


                                    if (NumOfBlock > 1)
                                    {
                                        break;//暂停循环
                                    }
                                }
                                else
                                {
                                    NumOfOtherObj = NumOfOtherObj + 1;
                                }
                            }

                            //满足单一块的标准
                            if ((NumOfBlock + NumOfOtherObj) == 1) { isSingleBlock = true; }

                            //写入BlockTableID
                            BlockTable bt1 = (BlockTable)trans1.GetObject(dbForInsert.BlockTableId, OpenMode.ForRead);
                            // Collects every block table record name of the file, including the
                            // spaces and nested definitions, so a typed name can be checked
                            // against them.
                            foreach (ObjectId objId in bt1)//遍历每一个实体
                            {
                                BlockTableRecord btr1 = (BlockTableRecord)trans1.GetObject(objId, OpenMode.ForRead);
                                listBlockName.Add(btr1.Name);
                            }

                            //插入块
                            //插入的块要求是单一块，且只包含一个块，否则会报错

                            //如果图形满足块的要求
                            if (isSingleBlock == true)
                            {
                                // isSingleBlock holds when the file's current space has exactly
                                // one entity in total. The reference's definition is then cloned
                                // here with WblockCloneObjects, where Replace lets same-named
                                // records overwrite this drawing's; an existing name of the block
                                // itself stops the command first, and idBtrEnd is then looked up
                                // by that name.
                                if (bt.Has(NameofInsertObj))//判断程序是否已经存在该块的名字
                                {
                                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("已存在同名块【" + NameofInsertObj + "】，请修改插入的块名！");
                                    // Returning here disposes both transactions uncommitted, so
                                    // the earlier erasures are undone.
                                    return;
                                }
                                //复制导入文件的块到当前空间中
                                dbForInsert.WblockCloneObjects(BlkObjIdColle, db.BlockTableId, new IdMapping(), DuplicateRecordCloning.Replace, false);
                                //复制后得到的块的ObjectID
                                idBtrEnd = bt[NameofInsertObj];
                            }

                            else
                            {
                                // With more than one entity in the file, the user is asked
                                // repeatedly until the name matches no block in this drawing or in
                                // the file. Database.Insert then adds the whole file drawing as a
                                // new definition under that name and returns its id.
                                while (true)//使用while循环语句，直到提交正确名字为止
                                {
                                    var pso3 = new PromptStringOptions("请输入新块名");
                                    pr = doc.Editor.GetString(pso3);
                                    if (pr.Status != PromptStatus.OK) { return; }
                                    BlockNameForInsert = pr.StringResult;

                                    if (bt.Has(BlockNameForInsert))
                                    {
                                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("块名" + BlockNameForInsert + "已存在！");
                                    }
                                    else if (listBlockName.Contains(BlockNameForInsert))
                                    {
                                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("导入的DWG文件中已存在此块名" + BlockNameForInsert + "！");
                                    }
                                    else { break; }//名字合法break出while循环

                                }

                                //插入块
                                idBtrEnd = db.Insert(BlockNameForInsert, dbForInsert, false);//得到【插入块】的ObjectID
                            }
                            trans1.Commit();
                        }
                    }


                    //用于插入块的【插入点】集合
                    for (int i = 0; i < listPoint.Count; i++)
                    {
                        // Creates one new reference per recorded point, on the layer of the erased
                        // insert; rotation and scale stay at their defaults. The using block
                        // disposes the managed wrapper after the reference has been added to the
                        // database.
                        using (BlockReference brClone = new BlockReference(listPoint[i], idBtrEnd))
                        {
                            brClone.Layer = listLayer[i];
                            btr.AppendEntity(brClone);//将复制块添加到模型空间
                            trans.AddNewlyCreatedDBObject(brClone, true);
                        }
                    }





                    // Commits the erasures and the new references as one change.
                    trans.Commit();
                }

            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(ex.Message);
            }
        }


        /// <summary>
        /// 天正标注文字镜像【泛用】
        /// </summary>
        [CommandMethod("MirrorExcludeText")]
        public void MirrorTangent()
        {
            // Mirrors the selected block references with a drag jig while flipping DBText and
            // TCH_TEXT inside them. It then rebuilds each cloned definition from exploded content
            // and can erase the sources.
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            using (Transaction trans=db.TransactionManager.StartTransaction())
            {
                PromptSelectionOptions Option = new PromptSelectionOptions();
                Option.MessageForAdding = "选择对象";//允许往选择集中添加项
                // The filter on DXF start code "INSERT" restricts the selection to block
                // references, which the casts below rely on.
                PromptSelectionResult psr=ed.GetSelection(Option, new SelectionFilter(new TypedValue[] { new TypedValue((int)DxfCode.Start, "INSERT") }));//只选块参照
                if (psr.Status!=PromptStatus.OK) { return; }
                SelectionSet set = psr.Value;
                ObjectId[]ids=set.GetObjectIds();//选中对象的ID数组

                Entity[] entities = new Entity[ids.Length];//选中对象的数组
                //打开块表
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Opened for write here and passed to BlockComFun.BlockRecursion below.
                bt.UpgradeOpen();

                BlockReference[] clone=new BlockReference[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    // Sources are opened for write so they can be highlighted now and erased later
                    // if the user answers Y.
                    entities[i] = (Entity)trans.GetObject(ids[i], OpenMode.ForWrite);//打开选中对象

                    entities[i].Highlight();//选中对象高亮显示
                    // The clones exist only in memory; each is replaced below by a new reference
                    // to the record built by the helper.
                    clone[i] = (BlockReference)entities[i].Clone();//克隆对象
                }
                BlockTableRecord btRec, btRec1;

                //如果文字存在于块中，将文字旋转翻转以匹配最终图形
                for (int i = 0; i < clone.Length; i++)
                {
                    // A fresh empty record per clone; the helper receives it together with the
                    // clone's definition and ElseHandle as the per-entity callback.
                    btRec=new BlockTableRecord();
                    DBObjectCollection DBOC = new DBObjectCollection();//创建块内实体的集合
                    clone[i].Explode(DBOC);

                    if (clone[i] != null)
                    {
                        BlockReference br = clone[i];
                        // The clone shares the source's definition, so this opens the same record
                        // the source uses, for write and even if erased.
                        btRec1 = trans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;//获取克隆对象的块表

                        CommonFunction.BlockComFun.BlockRecursion(trans, btRec1, ElseHandle, btRec, bt);//遍历块中的文字对象

                        BlockReference clonebr=entities[i] as BlockReference;
                        // The new reference sits at the source's position and uses btRec.ObjectId,
                        // which is read after the helper call.
                        clone[i] = new BlockReference(clonebr.Position, btRec.ObjectId); //将克隆好的图形添加到克隆对象的块表
                    }           
                }


                //克隆后文字块细节处理
                PromptResult pr;
                // If the prompt is cancelled, every source is unhighlighted before returning; the
                // transaction is aborted, so nothing changes.
                PromptPointResult firstPoint = ed.GetPoint("\n请指定镜像线第一点");
                if (firstPoint.Status!=PromptStatus.OK) 
                {
                    for (int i=0;i<=ids.Length-1;i++)
                    {
                        entities[i].Unhighlight();//解除高亮
                    }
                    return;
                }
                Point3d fPoint = firstPoint.Value;//镜像线第一点坐标
                //创建拖动对象
                CommonFunction.MirrorJig jig = new CommonFunction.MirrorJig(fPoint, entities, clone);
                
                // MirrorJig receives the first point, the sources and the rebuilt clones, and the
                // drag supplies the rest of the mirror input.
                pr = ed.Drag(jig);
                if (pr.Status == PromptStatus.OK)
                {
                    // Y erases the sources; N or Enter keeps them and only removes the highlight.
                    PromptKeywordOptions pko = new PromptKeywordOptions("\n是否删除源对象[是(Y)/否(N)]<N>");
                    pko.Keywords.Add("Y", "Y", "Y", false, true);
                    pko.Keywords.Add("N", "N", "N", false, true);
                    pko.Keywords.Default = "N";
                    PromptResult pr2 = ed.GetKeywords(pko);
                    if (pr2.Status == PromptStatus.OK)
                    {
                        if (pr2.StringResult=="Y")//如果删除源对象
                        {
                            //删除源图形
                            for (int j=0;j<=ids.Length-1;j++)
                            {
                                entities[j].Erase();//删除
                            }
                        }
                        else
                        {
                            //不删除源对象
                            jig.Unhighlight();//解除高亮
                        }

                        //删除原始块中的图形
                        BlockReference brr;
                        for (int j = 0; j < ids.Length; j++)
                        {
                            DBObjectCollection DBOC = new DBObjectCollection();
                            // Each clone is exploded before its definition is emptied, so the
                            // pieces keep a copy of the current content.
                            clone[j].Explode(DBOC);
                            //获取克隆对象的块表，将克隆图形加入块表中
                            btRec1 = trans.GetObject(clone[j].BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;
                            // Every entity in the clone's definition is erased; the exploded
                            // pieces are then appended back to the same record.
                            foreach (ObjectId tangentObj in btRec1)
                            {
                                Entity tangentent = (Entity)trans.GetObject(tangentObj, OpenMode.ForWrite);
                                tangentent.Erase();
                            }

                            foreach (DBObject dbobj2 in DBOC)
                            {
                                if (dbobj2 is BlockReference)
                                {
                                    //将块中的文字重新链接到新建的块中
                                    brr=(BlockReference)dbobj2;
                                    DBObjectCollection col3 = new DBObjectCollection();
                                    // For a nested reference, BlockRecursion decides whether it
                                    // holds TCH_TEXT at any depth; if so, its flattened pieces in
                                    // col3 are appended, otherwise the reference is appended
                                    // whole.
                                    bool hasTchText = BlockRecursion(trans, ref brr,col3);
                                
                                    //反向递归将天正文字放到BlockTable
                                    if (hasTchText)//如果块中包含天正文字
                                    {
                                        foreach (DBObject de in col3)
                                        {
                                            btRec1.AppendEntity((Entity)de);
                                            trans.AddNewlyCreatedDBObject((Entity)de, true);
                                        }
                                    }
                                    else//如果文字中块不包含天正文字
                                    {
                                        btRec1.AppendEntity((Entity)dbobj2);//作为块副本
                                        trans.AddNewlyCreatedDBObject((Entity)dbobj2, true);//将块的拷贝添加到克隆后的图形
                                    }

                                }
                                else
                                {
                                    btRec1.AppendEntity((Entity)dbobj2);//作为BlockReference的拷贝
                                    trans.AddNewlyCreatedDBObject((Entity)dbobj2, true);
                                }
                            }


                            //炸开后进行后续操作，某特殊天正文字（是否位于块内）镜像
                            //块参照镜像
                            BlockReference br1=new BlockReference(new Point3d(0,0,0),btRec1.ObjectId);
                            // A reference at the world origin to the refilled definition;
                            // RecordGraphicsModified flags it for redraw before it is passed to
                            // BlockComFun.AppendEntity.
                            br1.RecordGraphicsModified(true);

                            CommonFunction.BlockComFun.AppendEntity(br1);

                        }
                    }
                    else
                    {
                        jig.Unhighlight();//解除高亮
                        // Cancelling the keyword prompt returns without commit, which rolls back
                        // everything.
                        return ;
                    }
                }
                else
                {
                    jig.Unhighlight();//解除高亮
                    return; }
                // The commit is reached only when both the drag and the keyword prompt succeeded.
                trans.Commit();
                Document doc=Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                // Regenerates the drawing so that the rebuilt definitions show in every reference.
                doc.Editor.Regen();//重生成图形            
            }
        }


        
        /// <summary>
        /// 炸开之前深度探查内部天正文字
        /// </summary>
        /// <returns></returns>
        public static bool BlockRecursion(Transaction acTrans, ref BlockReference tangenTextBr,DBObjectCollection explodedObjs)//ref是传入引用
        {
            // Returns whether the reference's definition contains TCH_TEXT at any nesting depth.
            // When it does, the reference is exploded and each piece is added to explodedObjs,
            // except nested references that themselves contain TCH_TEXT, which are expanded
            // recursively. explodedObjs thus ends with plain entities plus references free of
            // TCH_TEXT. When it does not, explodedObjs is left untouched.
            BlockTableRecord tangenTextBt = (BlockTableRecord)acTrans.GetObject(tangenTextBr.BlockTableRecord, OpenMode.ForWrite,false,true);

            bool hasTchText = false;
            foreach (ObjectId id in tangenTextBt)
            {
                Entity e = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                // TCH_TEXT is recognized by the DXF name of the entity's runtime class, not by a
                // .NET type.
                if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")//判断【块对象1】管理的对象是不是天正文字
                {
                    hasTchText = true;
                }
                else if (e is BlockReference)
                {
                    BlockReference bre = (BlockReference)e;
                    DBObjectCollection dbObjCol = new DBObjectCollection();
                    // This nested call only detects; its collection is discarded, and the nested
                    // reference is exploded again in the second pass if needed.
                    if (BlockRecursion(acTrans, ref bre, dbObjCol)) { hasTchText = true; }//嵌套块中含天正文字
                }
            }
            if (hasTchText == true)
            {
                DBObjectCollection exploded = new DBObjectCollection();
                // Explode yields in-memory copies transformed by this reference; none of them is
                // added to a database here.
                tangenTextBr.Explode(exploded);
                foreach (DBObject obj in exploded)
                {
                    BlockReference nestedBr = obj as BlockReference;//嵌套块继续炸开到天正文字所在的一层
                    // Pieces that are not references, and references without TCH_TEXT, are kept as
                    // they are; a reference holding TCH_TEXT has its own pieces added by the
                    // recursive call instead.
                    if (nestedBr == null || !BlockRecursion(acTrans, ref nestedBr, explodedObjs)) { explodedObjs.Add(obj); }
                }
                return true;
            }
            else
            {
                return false;
            }

        }


        /// <summary>
        /// 广义镜像函数----plan B
        /// <param name="entity">传入需要镜像的图形</param>
        /// </summary>
        public static void ElseHandle(Entity entity)
        {
            // Flips text in place. A DBText is moved to the bottom right of its bounds and
            // mirrored in X, and a TCH_TEXT entity only gets IsMirroredInX set.
            // AttributeDefinition, which derives from DBText, is left alone.
            if (entity is DBText || entity.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                if (entity is AttributeDefinition) { }
                else if (entity is DBText)
                {
                    DBText dbText = entity as DBText;
                    double min_Y = dbText.Bounds.Value.MinPoint.Y;
                    // The expression reduces to the maximum X of the bounds: with bounds X from 10
                    // to 40, 40 − 10 + 10 = 40.
                    double length = dbText.Bounds.Value.MaxPoint.X - dbText.Bounds.Value.MinPoint.X + dbText.Bounds.Value.MinPoint.X;
                    dbText.Position = new Point3d(length, min_Y, 0);
                    dbText.IsMirroredInX = true;
                }
                else if (entity.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
                {
                    // dynamic is used because the TCH_TEXT class has no type known to this code;
                    // the property is resolved by name at runtime.
                    dynamic tangenText = entity;
                    tangenText.IsMirroredInX = true;
                }
            }
        }



        /// <summary>
        /// 将所选对象以指定基点写出为块文件
        /// </summary>
        [CommandMethod("MyWBlock")]
        public static void DoWBlock()
        {
            // Writes the selected entities to a new drawing whose origin is the picked base point,
            // then saves it to a fixed path on disk.
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            ObjectIdCollection entIds;
            Point3d basePoint;
            // Prompt user to select source for WBLOCK and 
            // prompt for base point for this source.
            SelectEntitiesAndBasePoint(ed, out entIds, out basePoint);
            // A null collection means the selection or the base point prompt was not completed, so
            // no file is written.
            if (entIds != null)
            {
                using (Database destDb = new Database(true, true))
                {
                    // Wblock copies the entities and the records they reference into destDb;
                    // DuplicateRecordCloning.Ignore keeps destDb's existing records when names
                    // clash.
                    doc.Database.Wblock(destDb, entIds, basePoint, DuplicateRecordCloning.Ignore);
                    // Saved in the DwgVersion.AC1027 format; the database is disposed when the
                    // using block ends.
                    destDb.SaveAs(@"E:\Temp\MyTestBlock.dwg", DwgVersion.AC1027);
                }
            }
        }
        private static void SelectEntitiesAndBasePoint(Editor ed, out ObjectIdCollection entIds, out Point3d basePoint)
        {
            // These defaults stand for a cancelled prompt: entIds stays null unless both the
            // selection and the base point succeed, which is what DoWBlock checks.
            entIds = null;
            basePoint = Point3d.Origin;
            // Ask the user to select entities
            PromptSelectionResult entSelectionResult = ed.GetSelection();
            if (entSelectionResult.Status == PromptStatus.OK)
            {
                // Ask the user to specify the base point for the source blocks
                PromptPointResult basePointResult = ed.GetPoint("\nSelect base point for WBLOCKing:");
                if (basePointResult.Status == PromptStatus.OK)
                {
                    // If the user specified a source selection set and source base point,
                    // convert the source selection set's SelectionSet object to a collection
                    // of entities represented by ObjectIDs.
                    entIds = new ObjectIdCollection(entSelectionResult.Value.GetObjectIds());
                    basePoint = basePointResult.Value;
                }
            }
        }

    }
}
