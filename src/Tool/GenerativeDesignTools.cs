/*
 * Registers AutoCAD commands that draw handrails along picked lines, build an elevator section
 * from dynamic blocks, and write a door/window schedule table from text on chosen layers. Other
 * commands host WPF controls in windows. Handrails flow CreateHandrail →
 * LineOrPolylineDrawHandrail → LineToHandrail → CreateHatch inside one transaction opened by the
 * command, with the glass hatch scale kept in a static field between calls. The schedule collects
 * text through BlockComFun.BlockRecursion with GetTextStr, parses each code against category
 * dictionaries from an XML file, groups results with AddWindowTableDic and then appends a Table
 * entity. Handrail and elevator geometry is read from DWG files under the configured path and
 * inserted as block definitions before references to them are created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Runtime;
using ObraRix.CommonFunction;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using DbTable = Autodesk.AutoCAD.DatabaseServices.Table;
using ObraRix.Forms.GenerativeDesignUserControl;
using ObraRix.Forms;
using System.Windows;
using ObraRix.ZBEntity;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Color = Autodesk.AutoCAD.Colors.Color;
using Line = Autodesk.AutoCAD.DatabaseServices.Line;

namespace ObraRix.Tool
{
    /// <summary>
    /// Commands are instance methods marked with CommandMethod, so AutoCAD calls them on an
    /// instance it creates, while patternFillFactor is static and therefore shared by every
    /// instance and every call.
    /// </summary>
    class GenerativeDesignTools
    {
        /// <summary>
        /// Pattern scale for glass handrail hatches. It starts at 50 and is overwritten only when
        /// the user picks the glass option and enters a value. That value then stays in effect for
        /// later CreateHatch calls, including those made through UpdateHatch, until it is changed
        /// again.
        /// </summary>
        private static double patternFillFactor = 50d;

        //创建栏杆
        [CommandMethod("CreateHandrail")]
        public void CreateHandrail()
        {
            // Callback handed to BlockComFun.BlockRecursion in the layer mode; SelectLineInLayer
            // adds each visited entity whose layer equals the handrail layer name to the list it
            // is given.
            BlockComFun.SelectLineInLayer handler = SelectLineInLayer;

            // Database and editor both belong to the active drawing, and every reference and hatch
            // created below goes into that drawing's model space.
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            //图层“A-立面阳台栏杆”中单线集合
            List<Entity> lines = new List<Entity>();
            Line line = null;
            Polyline pl = null;

            // One transaction covers every handrail produced in this run, so all references and
            // hatches are saved together by the final Commit; any early return disposes the
            // transaction without committing, which discards everything made so far.
            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                // Model space is opened for write, even on a locked layer, because LineToHandrail
                // appends block references to this record.
                BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;

                //获取栏杆类型-铁艺或玻璃
                PromptKeywordOptions pko = new PromptKeywordOptions("\n请选择栏杆类型[铁艺栏杆(1)/玻璃栏杆(2)]<1>");

                // Keywords.Add takes the global name first and the local name second; StringResult
                // returns the global name. These global names are compared verbatim here and in
                // LineToHandrail, so the strings must stay identical in every place they appear.
                pko.Keywords.Add("铁艺栏杆", "1铁艺栏杆");
                pko.Keywords.Add("玻璃栏杆", "2玻璃栏杆");
                pko.Keywords.Default = "铁艺栏杆";
                pko.AllowNone = true;
                PromptResult pr = ed.GetKeywords(pko);
                // Any status other than OK ends the command before anything is drawn; the
                // transaction is then discarded unchanged.
                if (pr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    return;
                }
                // Either the iron or the glass global keyword; it is passed unchanged down to
                // LineToHandrail, which branches on it for the length rule, the block file, the
                // dynamic properties and hatching.
                string handrailOption = pr.StringResult;

                //输入栏杆高度
                string pString = PromptComFun.GetPromptString(ed, "\n请输入栏杆高度", "1100", false);
                // Null, empty or single-space input falls back to the default height of 1100.
                if (pString == null || pString == " " || pString == "")
                {
                    pString = "1100";
                }
                // The pattern accepts an optional leading minus, a run of digits, and an optional
                // group of one character followed by more digits. Text that fails it stops the
                // command with an alert before anything is drawn.
                var pattern = "^-?[0-9]+(.[0-9]+)?$";
                var isMatch = Regex.IsMatch(pString, pattern);
                if (!isMatch)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("请输入数字！");
                    return;
                }
                // The parsed height is written unchanged to each block's Height dynamic property
                // in LineToHandrail.
                double handrailheight = double.Parse(pString);

                //获取玻璃栏杆填充比例
                ed.SetImpliedSelection(new ObjectId[0]);
                // The fill scale prompt appears only for the glass option, so choosing iron leaves
                // patternFillFactor at whatever value an earlier run set.
                if (handrailOption=="玻璃栏杆")
                {
                    string fillrail = PromptComFun.GetPromptString(ed, "\n请输入玻璃栏杆填充比例", "50", false);
                    if (fillrail == null || fillrail == " " || fillrail == "")
                    {
                        fillrail = "50";
                    }
                    var pattern1 = "^-?[0-9]+(.[0-9]+)?$";
                    var isMatch1 = Regex.IsMatch(fillrail, pattern1);
                    if (!isMatch1)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("请输入数字！");
                        return;
                    }
                    // Stored in the static field rather than passed along, because the static
                    // CreateHatch reads the scale from there.
                    patternFillFactor = double.Parse(fillrail);
                }
                
                //获取生成选择项：单块/块/图层
                pko = new PromptKeywordOptions("\n选择要生成栏杆的直线或多义线[单线或多义线(1)/块中单线或多义线(2)/图层“A-立面阳台栏杆”中所有单线或多义线(3)]<1>");

                // The three global names below are compared after the prompt to choose how lines
                // are picked; pressing through with the default gives single-entity picking.
                pko.Keywords.Add("单线或多义线", "1单线或多义线");
                pko.Keywords.Add("块中单线或多义线", "2块中单线或多义线");
                pko.Keywords.Add("图层“A-立面阳台栏杆”中所有单线或多义线", "3图层“A-立面阳台栏杆”中所有单线或多义线");
                pko.Keywords.Default = "单线或多义线";
                pko.AllowNone = true;
                pr = ed.GetKeywords(pko);
                if (pr.Status != Autodesk.AutoCAD.EditorInput.PromptStatus.OK)
                {
                    return;
                }

                // Nested picking reaches a line or lightweight polyline inside a block reference.
                // The loop repeats until the user cancels, another non-OK status comes back, or an
                // entity of another type is picked.
                if (pr.StringResult == "块中单线或多义线")
                {
                    //获取块中directLine；
                    PromptNestedEntityOptions pneo = new PromptNestedEntityOptions("请选择块中块单线或多义线");

                    while (true)
                    {
                        // Each pick returns the innermost entity id plus the transform and
                        // container chain of the block references it sits in.
                        PromptNestedEntityResult pneRes = ed.GetNestedEntity(pneo);
                        if (pneRes.Status != PromptStatus.OK)
                            break;

                        // DXF class names are compared, so only LINE and LWPOLYLINE objects
                        // continue; any other pick ends the loop silently.
                        if (pneRes.ObjectId.ObjectClass.DxfName == "LINE" || pneRes.ObjectId.ObjectClass.DxfName == "LWPOLYLINE")
                        {
                            // An empty container list means the entity lies directly in a space
                            // rather than inside a block, so an alert is shown and the loop asks
                            // again.
                            if (pneRes.GetContainers().Length == 0)
                            {
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("选择的单线或多义线不在块中！");
                            }
                            else
                            {
                                // GetTransformedCopy applies the nesting transform, so the copy's
                                // geometry is in world coordinates. The copy is never added to the
                                // database; LineToHandrail only reads its angle, length and end
                                // points.
                                Entity ent = (transaction.GetObject(pneRes.ObjectId, OpenMode.ForRead) as Entity).GetTransformedCopy(pneRes.Transform);
                                // Each valid pick is drawn immediately, so handrails accumulate in
                                // the open transaction while the user keeps picking.
                                LineOrPolylineDrawHandrail(transaction, db, blockTableRecord, handrailOption, handrailheight, ent);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else if (pr.StringResult == "单线或多义线")
                {
                    // Empties the implied selection set again before the single-pick loop begins.
                    ed.SetImpliedSelection(new ObjectId[0]);
                    PromptEntityOptions peo = new PromptEntityOptions("请选择单线或多义线");
                    peo.SetRejectMessage("选择单线或多义线");
                    // exactMatch true limits picks to exactly Line and lightweight Polyline; other
                    // types get the reject message and GetEntity asks again without returning.
                    peo.AddAllowedClass(typeof(Line), true);
                    peo.AddAllowedClass(typeof(Polyline), true);

                    while (true)
                    {
                        // Each successful pick draws a handrail at once; Escape or any other
                        // non-OK status leaves the loop, after which the work done so far is
                        // committed.
                        PromptEntityResult pneRes = ed.GetEntity(peo);

                        if (pneRes.Status == PromptStatus.Cancel)
                        {
                            break;
                        }
                        else
                        {
                            if (pneRes.Status != PromptStatus.OK)
                                break;

                            // Opened for read only, since only the geometry is read and the
                            // handrail is a separate new block reference.
                            Entity ent = transaction.GetObject(pneRes.ObjectId, OpenMode.ForRead) as Entity;
                            LineOrPolylineDrawHandrail(transaction, db, blockTableRecord, handrailOption, handrailheight, ent);
                        }
                    }
                }
                else if (pr.StringResult == "图层“A-立面阳台栏杆”中所有单线或多义线")
                {
                    //获取图中所有的“A-立面阳台栏杆”图层中的单线
                    try
                    {
                        lines.Clear();
                        // BlockRecursion receives model space, the list and the SelectLineInLayer
                        // callback; every collected entity is then drawn in turn.
                        BlockComFun.BlockRecursion(transaction, blockTableRecord, lines, handler);                   

                        // Collected entities that are neither Line nor Polyline are skipped inside
                        // LineOrPolylineDrawHandrail without a message.
                        foreach (Entity ent in lines)
                        {
                            LineOrPolylineDrawHandrail(transaction, db, blockTableRecord, handrailOption, handrailheight, ent);
                        }
                    }
                    catch
                    {
                        // Any exception from collecting or from drawing any entity lands here.
                        // Execution then continues to Commit, so handrails created before the
                        // failure are still saved.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("读取图层“A-立面阳台栏杆”中单线或多义线失败！");
                    }
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("请选择需要生成栏杆的线或多义线！");
                }

                ed.Regen();
                // Commit writes every block reference, property change and hatch made during this
                // run; nothing is saved before this point.
                transaction.Commit();
            }
        }

        //直线或多义线生成栏杆
        public void LineOrPolylineDrawHandrail(Transaction acTrans, Database acDb, BlockTableRecord acBlkTblRec, string handrailOption, double handrailheight, Entity ent)
        {
            // Holds straight segments built from a polyline so each can be handed to
            // LineToHandrail like a plain line.
            List<Line> DrawingLine = new List<Line>();
            // A Line becomes one handrail and an open Polyline one handrail per segment; any other
            // entity type produces nothing.
            if (ent is Line)
            {
                Line l = ent as Line;

                LineToHandrail(acTrans, acDb, acBlkTblRec, l, handrailOption, handrailheight);
            }
            else if (ent is Polyline)
            {
                Polyline pl = ent as Polyline;
                // Closed polylines are refused with an alert, and no handrail is drawn for any of
                // their segments.
                if (pl.Closed)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("本功能不支持闭合多义线！");
                }
                else
                {
                    // A polyline with N vertices yields N−1 segments; for example, 4 vertices give
                    // 3 handrails. Each segment is a straight Line between consecutive vertex
                    // points, so any bulge on a segment is not used.
                    for (int i = 0; i < pl.NumberOfVertices - 1; i++)
                    {
                        //获取栏杆的长度
                        Line l = new Line(pl.GetPoint3dAt(i), pl.GetPoint3dAt(i + 1));
                        DrawingLine.Add(l);
                    }
                    // These temporary Line objects are never added to the database; LineToHandrail
                    // reads only their geometry.
                    foreach (Line l in DrawingLine)
                    {
                        LineToHandrail(acTrans, acDb, acBlkTblRec, l, handrailOption, handrailheight);
                    }
                }
            }
        }

        //更新填充
        public void UpdateHatch()
        {
            // Runs CreateHatch again for each block reference on the handrail layer in model
            // space, using the current patternFillFactor. It carries no CommandMethod attribute of
            // its own.
            Database db = HostApplicationServices.WorkingDatabase;
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            using (Transaction transaction = db.TransactionManager.StartTransaction())
            {
                BlockTable blockTable = transaction.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;

                // Enumerates object ids of model space directly; every entity is opened for write,
                // including those on locked layers, before the type and layer test.
                foreach (ObjectId result in blockTableRecord)
                {
                    Entity entity = (Entity)transaction.GetObject(result, OpenMode.ForWrite, false, true);
                    // Any block reference on the handrail layer qualifies, iron ones included;
                    // CreateHatch then hatches whatever colour-8 polylines their block definitions
                    // contain.
                    if (entity is BlockReference && entity.Layer == "A-立面阳台栏杆")
                    {
                        BlockReference br = entity as BlockReference;
                        CreateHatch(transaction, br);
                    }
                }
                // Commit saves the new hatches; Regen runs afterwards, outside the transaction, to
                // redraw the display.
                transaction.Commit();
            }
            ed.Regen();
        }

        //直线生成栏杆
        public void LineToHandrail(Transaction acTrans, Database acDb, BlockTableRecord acBlkTblRec, Line line, string handrailOption, double handrailheight)
        {
            //插入block
            Point3d hanglineEndpoint = new Point3d();
            // hanglineEndpoint becomes the insertion point and handrailangle the rotation. Both
            // are chosen so the block starts at the left end of the line, or the lower end for a
            // vertical line, and turns by an angle equivalent to between −90° and +90°.
            double handrailangle=0;
            //判断直线角度是否为弧度西或北;
            if ((line.Angle >= 0 & line.Angle <= Math.PI / 2) || (line.Angle > 4.71238898038469 && line.Angle < 2 * Math.PI))
            {
                hanglineEndpoint = line.StartPoint;
                handrailangle = line.Angle;
            }
            else if ((line.Angle >= Math.PI && line.Angle <= 4.71238898038469) || (line.Angle > Math.PI / 2 && line.Angle < Math.PI))
            {
                hanglineEndpoint = line.EndPoint;
                handrailangle = line.Angle - Math.PI;
            }

            //判断是否是玻璃栏杆，玻璃栏杆直线长度不用扣60，铁艺栏杆直线长度需要扣60；
            double handrailwidth=0;
            // Glass handrails use the full line length, while iron handrails use the length minus
            // 60. A glass line shorter than 1340 is rejected with an alert, and no block is
            // inserted for that line or segment.
            if (handrailOption == "玻璃栏杆")
            {              
                handrailwidth= line.Length;
                if(handrailwidth < 1340)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("线长度需大于1200mm");
                    return;
                }
            }
            else
            {
                // For example, an iron handrail on a 2560 line gets a width of 2500.
                handrailwidth = line.Length - 60;
            }
            
            //加载配置文件
            PeltetixConfig xcfg = XMLFileComFun.LoadXML(true);
            // The configured base path is concatenated directly with the relative file names, so
            // it has to end with a path separator for the block files to be found.
            string Filepath = xcfg.Path;
            String iron_railings = Filepath + "插件使用\\立面栏杆\\恒远栏杆_铁艺.dwg";      //铁艺栏杆路径
            String glass_railings = Filepath + "插件使用\\立面栏杆\\恒远栏杆_玻璃.dwg";     //玻璃栏杆路径

            ObjectId btrId;     //块ID
            // Name the source drawing is inserted under as a block definition in the target
            // drawing; the two handrail kinds use different names and so get separate definitions.
            String btrName = handrailOption == "玻璃栏杆" ? "筑博栏杆_玻璃" : "筑博栏杆_铁艺";          //二维块名
            // Side database created without a default drawing and without a document, then filled
            // by ReadDwgFile with the whole source drawing.
            Database SourceBlockDb = new Database(false, true);

            //判断选项，插入铁艺栏杆或玻璃栏杆
            if (handrailOption == "玻璃栏杆")
            {
                // If the file is missing, only an alert naming the path is shown; execution
                // continues with the side database as created.
                if (System.IO.File.Exists(glass_railings))
                {
                    SourceBlockDb.ReadDwgFile(glass_railings, System.IO.FileShare.Read, true, null);
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("路径" + glass_railings + "不存在，请使用vpn连接恒远内网！");
                }
            }
            else
            {

                if (System.IO.File.Exists(iron_railings))
                {
                    SourceBlockDb.ReadDwgFile(iron_railings, System.IO.FileShare.Read, true, null);
                }
                else
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("路径" + iron_railings + "不存在，请使用vpn连接恒远内网！");
                }
            }

            // Database.Insert copies the side database's model space into acDb as a block
            // definition named btrName and returns its id. This runs once for every line or
            // segment drawn.
            btrId = acDb.Insert(btrName, SourceBlockDb, false);
            // Create a new block reference
            BlockReference br = new BlockReference(hanglineEndpoint, btrId);

            // Add the new object to the block table record and the transaction
            acBlkTblRec.AppendEntity(br);
            // The reference is made database-resident and registered with the caller's transaction
            // before its dynamic properties are changed below.
            acTrans.AddNewlyCreatedDBObject(br, true);

            //实现动态块属性值修改,修改栏杆高度和长度
            DynamicBlockReferencePropertyCollection pc = br.DynamicBlockReferencePropertyCollection;
            // Only writable properties are changed; any property name not listed below keeps the
            // block's own value.
            foreach (DynamicBlockReferenceProperty prop in pc)
            {                      
                if (!prop.ReadOnly)
                {
                    if (handrailOption == "玻璃栏杆")
                    {
                        // The glass run reserves 140, then splits into whole 1200 units plus two
                        // equal end pieces. For a length of 3000, ArrayLength is
                        // floor(2860/1200)·1200 = 2400 and StartLength = EndLength = (3000 − 2400
                        // − 140)/2 = 230. The shortest accepted length, 1340, gives 1200 and 0.
                        double length1200 = Math.Floor((handrailwidth - 140) / 1200) * 1200;
                        double lengthmedian = (handrailwidth - length1200 - 140) * 0.5;
                        if (prop.PropertyName == "Height")
                        {
                            prop.Value = handrailheight;
                        }
                        if (prop.PropertyName == "Length")
                        {
                            prop.Value = handrailwidth;
                        }
                        if (prop.PropertyName == "StartLength")
                        {
                            prop.Value = lengthmedian;
                        }
                        if (prop.PropertyName == "ArrayLength")
                        {
                            prop.Value = length1200;
                        }
                        if (prop.PropertyName == "EndLength")
                        {
                            prop.Value = lengthmedian;
                        }
                    }
                    else
                    {
                        // The iron block gets only Height and ArrayLength, the latter being the
                        // line length minus 60 computed above.
                        if (prop.PropertyName == "Height")
                        {                           
                            prop.Value = handrailheight;
                        }
                        if (prop.PropertyName == "ArrayLength")
                        {
                            prop.Value = handrailwidth;
                        }
                    }
                } 
            }

            // The layer has to exist in the drawing already. It is also the layer that the
            // layer-based selection mode and UpdateHatch look for.
            br.Layer = "A-立面阳台栏杆";

            //块旋转到与线方向
            Matrix3d mat;
            // The rotation pivots about the insertion point, so the block swings around the chosen
            // line end onto the line's direction.
            mat = Matrix3d.Rotation(
              handrailangle,
              Vector3d.ZAxis,
              hanglineEndpoint
            );

            // Rotation is applied after the length and height properties are set, so the block is
            // first stretched along its own X axis and then turned.
            br.TransformBy(mat);
            //当栏杆选项是玻璃栏杆时，对其进行填充
            if (handrailOption == "玻璃栏杆")
            {
                // Glass handrails are hatched only after their properties and rotation are final;
                // iron handrails are never hatched here.
                CreateHatch(acTrans, br);
            }
            // Queues a display update for objects changed in the open transaction; the caller's
            // Commit is what saves them.
            acDb.TransactionManager.QueueForGraphicsFlush();
        }

        #region 生成栏杆选择方式

        //从图层筛选出需要生成栏杆的线或多义线
        public void SelectLineInLayer(List<Entity> lines, Entity e)
        {
            // Layer names are compared exactly, case included. Matching entities of any type are
            // added, and LineOrPolylineDrawHandrail later ignores those that are not lines or
            // polylines.
            if (e.Layer == "A-立面阳台栏杆")
            {
                lines.Add(e);
            }
        }
        #endregion

        #region  栏杆填充

        //创建填充
        private static void CreateHatch(Transaction acTrans, BlockReference br)
        {
            // Opens the block definition the reference points to, not the reference itself.
            // Hatches added here therefore become part of that definition and appear in every
            // reference that uses it, and each call appends new hatches.
            BlockTableRecord acBlkTbl = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
            BlockTableRecord msTblRec = (BlockTableRecord)acTrans.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(HostApplicationServices.WorkingDatabase), OpenMode.ForWrite, false, true);
            // Each entity of the definition is opened for write, because matching polylines are
            // closed in place and hatches are appended to the same record.
            foreach (ObjectId acObjId in acBlkTbl)
            {
                Entity entity = (Entity)acTrans.GetObject(acObjId, OpenMode.ForWrite, false, true);

                // Only polylines with colour index 8 serve as glass boundaries; each one is set
                // closed so it can form a hatch loop.
                if (entity is Polyline && entity.ColorIndex == 8)
                {
                    Polyline pl = entity as Polyline;
                    pl.Closed = true;
                    //Polyline转ObjectIdCollection
                    ObjectIdCollection ids = new ObjectIdCollection();
                    ids.Add(entity.Id);
                    // The hatch goes on the handrail layer with colour 8 and the current
                    // patternFillFactor as scale. It is appended to the same block definition as
                    // its boundary polyline.
                    Hatch hatch=new Hatch(){Layer = "A-立面阳台栏杆", PatternScale=patternFillFactor,ColorIndex=8};//横向栏杆填充
                    acBlkTbl.AppendEntity(hatch);
                    acTrans.AddNewlyCreatedDBObject(hatch, true);
                    // Associativity is turned on after the hatch is database-resident and before
                    // the loop is appended, which links the hatch to its boundary polyline.
                    hatch.Associative = true;
                    try
                    {
                        // The custom pattern is looked up by name in the pattern files AutoCAD can
                        // find. If it is missing, an alert is shown and the method returns, so
                        // later colour-8 polylines in this definition stay unhatched.
                        hatch.SetHatchPattern(HatchPatternType.CustomDefined, "栏杆_玻璃");
                    }
                    catch (System.Exception)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("未找到栏杆_玻璃.pat，请查看“我的文档\\PeltetixCADPreferences\\pattern”中是否有该文件！");
                        return;
                    }

                    hatch.Normal = Vector3d.ZAxis;
                    // The closed polyline's id becomes the outer loop; EvaluateHatch(true) then
                    // computes the fill geometry from the pattern and scale.
                    hatch.AppendLoop(HatchLoopTypes.Default, ids);
                    hatch.EvaluateHatch(true);
                }

            }

        }
        #endregion

        //车位编号
        [CommandMethod("NumberParkingSpace")]
        public void NumberParkingSpace()
        {
            // Hosts the parking-number control in a new WPF window shown with Show, so the command
            // returns at once while the fixed-size 650 by 500 window stays open.
            ObraRix.Forms.NumberParkingSpace numberParkingSpace = new ObraRix.Forms.NumberParkingSpace();
            System.Windows.Window window = new System.Windows.Window();
            window.Content = numberParkingSpace;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Height = 500d;
            window.Width = 650d;
            window.ResizeMode = ResizeMode.NoResize;
            window.Show();
        }

        //门窗表
        [CommandMethod("WindowTable")]
        public void WindowTable()
        {
            // The numbering standard XML must exist at the path held by the application; otherwise
            // an alert is shown and nothing else runs.
            if (!System.IO.File.Exists(ObraRix.App.dwNumberXmlPath))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("本地不存在门窗编号标准文件，请使用vpn连接恒远内网!");
                return;
            }
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = doc.Database;

            // The transaction stays open across the layer dialog, box selection, schedule dialog
            // and point prompt, and is committed only after the table is added. Every return
            // before that point discards it, although nothing is written until then.
            using (Transaction acTrans = acCurDb.TransactionManager.StartTransaction())
            {
                // Current space may be model or paper space. It is opened for read here and
                // upgraded to write only just before the table is appended.
                BlockTableRecord modelSpace =
                 acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;

                // 获取层表
                LayerTable layerTable = acTrans.GetObject(acCurDb.LayerTableId, OpenMode.ForRead) as LayerTable;

                //数据映射
                List<LayerModel> layers = new List<LayerModel>();

                // Every layer name in the drawing is copied into a LayerModel list that backs the
                // dialog's list view.
                foreach (ObjectId layerObj in layerTable)
                {
                    LayerTableRecord layer = acTrans.GetObject(layerObj, OpenMode.ForRead) as LayerTableRecord;
                    layers.Add(new LayerModel()
                    {
                        Name = layer.Name
                    });
                }
                // The dialog is configured for single selection with its apply button hidden, and
                // its title text asks for the numbering layer.
                LayerOpControl layerOp = new LayerOpControl();
                layerOp.listModel.LayerList = new ObservableCollection<LayerModel>(layers);
                layerOp.LayerListView.SelectionMode = System.Windows.Controls.SelectionMode.Single;
                layerOp.BtnApplication.Visibility = System.Windows.Visibility.Hidden;
                layerOp.originalSource = layerOp.listModel.LayerList;
                layerOp.OpName.Text = "选择门窗编号图层";
                // The dialog is shown modally, so boxSelected, btnClicked and the selected items
                // read below already reflect how it was closed.
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(layerOp.window);
                List<string> layernames = new List<string>();
                // When the user chose on-screen selection, the layer of every boxed entity is
                // collected. Repeats are possible, which does no harm because GetTextStr only
                // tests membership.
                if (layerOp.boxSelected)
                {
                    ObjectIdCollection ids = PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId id in ids)
                    {
                        Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);

                        // 获得图层
                        LayerTableRecord entLyr = acTrans.GetObject(ent.LayerId, OpenMode.ForWrite, false, true) as LayerTableRecord;
                        layernames.Add(entLyr.Name);
                    }
                }
                else
                {
                    // Without box selection, the dialog must have been confirmed with its button;
                    // otherwise the command ends with nothing drawn.
                    if (!layerOp.btnClicked)
                    {
                        return;
                    }
                    // Each selected row's name is resolved through the layer table, and the
                    // record's name is added to the list.
                    foreach (LayerModel layerItem in layerOp.LayerListView.SelectedItems)
                    {
                        LayerTableRecord layerRcd = acTrans.GetObject(layerTable[layerItem.Name.ToString()], OpenMode.ForWrite, false, true) as LayerTableRecord;
                        layernames.Add(layerRcd.Name);
                    }
                }
                BlockTableRecord selRcd = acTrans.GetObject(acCurDb.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                List<string> DwTxts = new List<string>();
                // No layer chosen, for example after an empty box selection, ends the command
                // before any text is read.
                if (layernames.Count == 0) return;
                // Walks the current space with GetTextStr as the callback, collecting the
                // non-empty text of entities on the chosen layers into DwTxts in visiting order.
                BlockComFun.BlockRecursion(acTrans, selRcd, layernames, GetTextStr, DwTxts);

                //门窗编号配置文件
                var dwXml = DwXmlConfig.ReadWindowNumberXml(ObraRix.App.dwNumberXmlPath);
                // DwAttrs maps a category name to a name→code dictionary. The type category is
                // required: its values are the type codes searched for in each text, and its keys
                // are the type names used as table groups.
                if (!dwXml.DwAttrs.ContainsKey("门窗类型"))return;
                Dictionary<string, string> dwTypes = dwXml.DwAttrs["门窗类型"];
                if (dwTypes == null) return;
                string windType;
                // strList holds every type code; the matching type name is recovered later by
                // looking up a key through its value.
                List<string> strList = new List<string>(dwTypes.Values);
                // Result grouped by type name; each list holds distinct numbers with their
                // occurrence counts, filled only through AddWindowTableDic.
                Dictionary<string, List<WindowTableCell>> dwTableDic = new Dictionary<string, List<WindowTableCell>>();
                // 循环读取门窗编号文字
                foreach (string txt in DwTxts)
                {
                    //读取门窗编号

                    // 使用正则表达式匹配数字开头的内容
                    if (Regex.IsMatch(txt, @"^[0-9]"))
                    {
                        //甲级防火门单独处理
                        if (txt.Equals("18FJ"))
                        {
                            // A text starting with a digit is accepted only if it equals one of
                            // two fixed numbers. Its type is the key whose code equals that
                            // number, and no size is recorded for it.
                            string windowType = dwTypes.FirstOrDefault(t => t.Value.Equals("18FJ")).Key;
                            AddWindowTableDic(windowType, new WindowTableCell() { WindowNumber = "18FJ", Size = null, Count = 1, Remark = "" }, ref dwTableDic);
                        }
                        else if (txt.Equals("1HC"))
                        {
                            string windowType = dwTypes.FirstOrDefault(t => t.Value.Equals("1HC")).Key;
                            AddWindowTableDic(windowType, new WindowTableCell() { WindowNumber = "1HC", Size = null, Count = 1, Remark = "" }, ref dwTableDic);
                        }
                        else
                        {
                            // Any other text starting with a digit goes into the unrecognized
                            // group with a remark and no size.
                            AddWindowTableDic("无法识别", new WindowTableCell() { WindowNumber = txt, Size = null, Count = 1, Remark = "门窗编号无法识别" }, ref dwTableDic);
                        }
                    }
                    else if (txt.Equals("FJS"))
                    {
                        // FJS, like the two fixed numbers, is recorded without a size under the
                        // type whose code equals it.
                        string windowType = dwTypes.FirstOrDefault(t => t.Value.Equals("FJS")).Key;
                        AddWindowTableDic(windowType, new WindowTableCell() { WindowNumber = "FJS", Size = null, Count = 1, Remark = "" }, ref dwTableDic);
                    }
                    else
                    {
                        // For all other texts, parsing splits the text around a size block. start
                        // is the prefix, which must be fully consumed by type, fire-rating and
                        // opening codes. end is the suffix, which may hold a size-suffix or window
                        // code.
                        string start, end, windowTypeNum;
                        DWSize DwSize = new DWSize();
                        //判断是否匹配3367，4355，3555
                        Match match1 = Regex.Match(txt, "[0-9]{3}('|a)?[0-9]{3}");
                        Match match2 = Regex.Match(txt, "[0-9]{3}('|a)?[0-9]{2}");
                        Match match3 = Regex.Match(txt, "[0-9]{2}('|a)?[0-9]{2}");
                        bool isErr = false;
                        // The three patterns are tried in order: three plus three digits, then
                        // three plus two, then two plus two, each with an optional apostrophe or
                        // "a" between the parts. Regex.Match returns the leftmost match, so C1521
                        // fails the first two patterns and matches 1521 with the third.
                        if (match1.Success)
                        {
                            string numItem = match1.Value;
                            // suffix is the character right after the first three digits; a digit
                            // there means the matched text has no separator.
                            string suffix = numItem.Substring(3, 1);
                            //门编号
                            if (suffix == "'")
                            {
                                // With an apostrophe, width is the three digits followed by 50,
                                // and height is the last part followed by 00, since the match
                                // always ends in a digit. For example, 121'210 gives 12150 by
                                // 21000.
                                string flag = numItem.EndsWith("'") ? "50" : "00";
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 3) + "50"), Height = Convert.ToInt32(numItem.Substring(4, 3) + flag) };
                            }
                            else if (suffix == "a")
                            {
                                // The "a" separator produces the same width and height as the
                                // apostrophe in this branch.
                                string flag = numItem.EndsWith("b") ? "50" : "00";
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 3) + "50"), Height = Convert.ToInt32(numItem.Substring(4, 3) + flag) };
                            }
                            else
                            {
                                // Without a separator, both parts get 00 appended and isErr is
                                // set, which later sends end through the size-suffix table. For
                                // example, 121210 gives 12100 by 21000.
                                isErr = true;
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 3) + "00"), Height = Convert.ToInt32(numItem.Substring(3) + "00") };
                            }
                            // Ordinal IndexOf finds the first occurrence of the matched text,
                            // which is where Regex.Match found it. start and end are therefore
                            // exactly the text before and after the size block.
                            int index = txt.IndexOf(numItem, StringComparison.Ordinal);
                            start = txt.Substring(0, index);
                            end = txt.Substring(index + numItem.Length);
                        }
                        else if (match2.Success)
                        {
                            // Same rules with a two-digit second part: 152'21 gives 15250 by 2100.
                            string numItem = match2.Value;
                            string suffix = numItem.Substring(3, 1);
                            if (suffix == "'")
                            {
                                string flag = numItem.EndsWith("'") ? "50" : "00";
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 3) + "50"), Height = Convert.ToInt32(numItem.Substring(4, 2) + flag) };
                            }
                            else if (suffix == "a")
                            {
                                string flag = numItem.EndsWith("b") ? "50" : "00";
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 3) + "50"), Height = Convert.ToInt32(numItem.Substring(4, 2) + flag) };
                            }
                            else
                            {
                                // Without a separator, the height takes every character after the
                                // first three; for example, 15221 gives 15200 by 2100.
                                isErr = true;
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 3) + "00"), Height = Convert.ToInt32(numItem.Substring(3) + "00") };
                            }
                            int index = txt.IndexOf(numItem, StringComparison.Ordinal);
                            start = txt.Substring(0, index);
                            end = txt.Substring(index + numItem.Length);
                        }
                        else if (match3.Success)
                        {
                            // Two-digit form with the separator at index 2: 15'21 gives 1550 by
                            // 2100, and 1521 gives 1500 by 2100 with isErr set.
                            string numItem = match3.Value;
                            string suffix = numItem.Substring(2, 1);
                            if (suffix == "'")
                            {
                                string flag = numItem.EndsWith("'") ? "50" : "00";
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 2) + "50"), Height = Convert.ToInt32(numItem.Substring(3, 2) + flag) };
                            }
                            else if (suffix == "a")
                            {
                                string flag = numItem.EndsWith("b") ? "50" : "00";
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 2) + "50"), Height = Convert.ToInt32(numItem.Substring(3, 2) + flag) };
                            }
                            else
                            {
                                isErr = true;
                                DwSize = new DWSize() { Width = Convert.ToInt32(numItem.Substring(0, 2) + "00"), Height = Convert.ToInt32(numItem.Substring(2) + "00") };
                            }
                            int index = txt.IndexOf(numItem, StringComparison.Ordinal);
                            start = txt.Substring(0, index);
                            end = txt.Substring(index + numItem.Length);
                        }
                        else
                        {
                            // Text with no size block at all is listed as unrecognized, and the
                            // loop moves to the next text.
                            AddWindowTableDic("无法识别", new WindowTableCell() { WindowNumber = txt, Size = null, Count = 1, Remark = "门窗编号无法识别" }, ref dwTableDic);
                            continue;
                        }
                        //获取start中匹配到的门窗类型编号
                        List<string> strty = new List<string>();
                        // Every type code contained anywhere in start is a candidate, and
                        // FindLongestStr keeps the longest one. So if both M and FM were codes, a
                        // prefix FM would resolve to FM.
                        foreach (string typeNumItem in strList.Where(start.Contains))
                        {
                            strty.Add(typeNumItem);
                        }
                        windowTypeNum = FindLongestStr(strty);
                        // No type code in start means the text cannot be classified at all.
                        if (windowTypeNum == null)
                        {
                            AddWindowTableDic("无法识别", new WindowTableCell() { WindowNumber = txt, Size = null, Count = 1, Remark = "门窗编号无法识别" }, ref dwTableDic);
                            continue;
                        }

                        // Reverse lookup from code to type name; if two names shared a code, the
                        // first in enumeration order wins.
                        windType = dwTypes.FirstOrDefault(t => t.Value.Equals(windowTypeNum)).Key;
                        // Every occurrence of the type code is removed. Whatever remains must be
                        // consumed by the fire-rating and opening steps for the number to count as
                        // recognized.
                        start = start.Replace(windowTypeNum, "");
                        string isfirePro = "";
                        //判断防火等级
                        if (windType.Contains("防火"))
                        {
                            // Types whose name contains the fire-rated word need a fire-rating
                            // code at the very end of start. A missing category in the XML returns
                            // from the whole command and drops everything parsed so far.
                            if (!dwXml.DwAttrs.ContainsKey("防火等级"))return;
                            Dictionary<string, string> fire = dwXml.DwAttrs["防火等级"];
                            if (fire != null)
                            {
                                List<string> strry = new List<string>(fire.Values);
                                // Only the first code, in enumeration order, that start ends with
                                // is taken; every occurrence of it is then removed from start.
                                foreach (string fireProofNumItem in strry.Where(start.EndsWith))
                                {
                                    isfirePro = fireProofNumItem;
                                    break;
                                }
                                if (isfirePro == "")
                                {
                                    AddWindowTableDic("无法识别", new WindowTableCell() { WindowNumber = txt, Size = null, Count = 1, Remark = "门窗编号无法识别" }, ref dwTableDic);
                                    continue;
                                }
                                start = start.Replace(isfirePro, "");
                            }

                        }
                        // Opening-way and opening-state codes are optional. For each category, the
                        // first code found anywhere in start is removed: first the way, then the
                        // state, the latter only if something is still left.
                        if (start != "")
                        {
                            // As with the fire rating, a missing category here returns from the
                            // whole command rather than skipping this text.
                            if (!dwXml.DwAttrs.ContainsKey("开启方式"))return;
                            Dictionary<string, string> way = dwXml.DwAttrs["开启方式"];
                            //判断开启方式
                            if (way != null)
                            {
                                List<string> strry = new List<string>(way.Values);
                                foreach (string openWayNumItem in strry.Where(start.Contains))
                                {
                                    start = start.Replace(openWayNumItem, "");
                                    break;
                                }
                            }
                            //判断开启状态
                            if (start != "")
                            {
                                // Same rule for opening state; a missing category again ends the
                                // command.
                                if (!dwXml.DwAttrs.ContainsKey("开启状态"))return;
                                Dictionary<string, string> sta = dwXml.DwAttrs["开启状态"];
                                if (sta != null)
                                {
                                    List<string> strry = new List<string>(sta.Values);
                                    foreach (string staItem in strry)
                                    {
                                        if (start.Contains(staItem))
                                        {
                                            start = start.Replace(staItem, "");
                                            break;
                                        }
                                    }
                                }
                            }

                        }

                        //判断尺寸尾编号
                        if (isErr)
                        {
                            // Only texts parsed without a separator reach this step. The first
                            // listed suffix found in end is removed, and its stored width and
                            // height are added to the size.
                            if (!dwXml.Sizemantissaes.ContainsKey("尺寸尾数"))return;
                            Dictionary<DWSize, string> siz = dwXml.Sizemantissaes["尺寸尾数"];
                            if (siz != null)
                            {
                                bool flag = false;
                                List<string> strry = new List<string>(siz.Values);
                                // siz maps a size increment to its code, so the increment is found
                                // by reverse lookup of the code. For example, a code worth 0 by 50
                                // would turn 1500 by 2100 into 1500 by 2150.
                                foreach (string sizeNumItem in strry.Where(end.Contains))
                                {
                                    end = end.Replace(sizeNumItem, "");
                                    DWSize dWSize = siz.FirstOrDefault(s => s.Value.Equals(sizeNumItem)).Key;
                                    DwSize.Width += dWSize.Width;
                                    DwSize.Height += dWSize.Height;
                                    flag = true;
                                    break;
                                }
                                if (!flag)
                                {
                                    // When no listed suffix matches but end begins with an
                                    // apostrophe, every apostrophe in end is removed and 50 is
                                    // added to the height, turning 1500 by 2100 into 1500 by 2150.
                                    if (end.StartsWith("'"))
                                    {
                                        end = end.Replace("'", "");
                                        DWSize dWSize = new DWSize() { Width = 0, Height = 50 };
                                        DwSize.Width += dWSize.Width;
                                        DwSize.Height += dWSize.Height;
                                    }
                                }
                            }
                        }

                        // Window types, except the door-with-window type, need any one character
                        // followed by two digits somewhere in end. The first such run is removed;
                        // without one, the number is unrecognized. Other types leave end
                        // unchecked.
                        if (windType.Contains("窗") && windType != "门连窗")
                        {
                            Match match = Regex.Match(end, ".[0-9]{2}");
                            if (!match.Success)
                            {
                                AddWindowTableDic("无法识别", new WindowTableCell() { WindowNumber = txt, Size = null, Count = 1, Remark = "门窗编号无法识别" }, ref dwTableDic);
                                continue;
                            }
                            end = end.Replace(match.Value, "");
                        }

                        // Anything left in start means part of the prefix matched no known code,
                        // so the number is unrecognized. Otherwise it is recorded under its type
                        // name with the parsed size.
                        if (start != "")
                        {
                            AddWindowTableDic("无法识别", new WindowTableCell() { WindowNumber = txt, Size = null, Count = 1, Remark = "门窗编号无法识别" }, ref dwTableDic);
                            continue;
                        }
                        else
                            AddWindowTableDic(windType, new WindowTableCell() { WindowNumber = txt, Size = DwSize, Count = 1, Remark = "" }, ref dwTableDic);
                    }
                }
                // Stops when nothing was collected, so neither the dialog nor the table appears.
                if (dwTableDic?.Count == 0) return;

                // The grouped result is shown in a modal dialog, and the table below is built from
                // dwTableDic once that dialog closes.
                WindowTableControl windowTableControl = new WindowTableControl(dwTableDic);
                System.Windows.Window window = new System.Windows.Window();
                window.Content = windowTableControl;
                window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                window.ShowDialog();

                // Cancelling the insertion point ends the command without adding a table.
                PromptPointResult prpo = doc.Editor.GetPoint("请选择表格插入点");
                if (prpo.Status != PromptStatus.OK)
                {
                    return;
                }
                //生成表格——标题,设置字体、对齐方式
                DbTable table = new DbTable();
                table.Position = prpo.Value;
                // Sums the list sizes, that is, the number of distinct numbers over all groups,
                // which is the count of data rows. Two more rows hold the title and the column
                // headers, so groups of 2 and 1 numbers give a 5-row by 5-column table.
                int count = dwTableDic.Values.Sum(item => item.Count);
                table.SetSize(count + 2, 5);
                // Row height 3500, column width 25000 and, below, text height 2000 apply uniformly
                // to every row, column and filled cell.
                table.SetRowHeight(3500);
                table.SetColumnWidth(25000);
                // Row 0 carries the title in its first cell, and row 1 holds the five column
                // headers: type, design number, opening size in mm, quantity and remark.
                table.Cells[0, 0].TextString = "门窗表";
                table.Cells[0, 0].TextHeight = 2000;
                table.Cells[0, 0].Alignment = CellAlignment.MiddleCenter;
                table.Cells[1, 0].TextString = "类型";
                table.Cells[1, 0].TextHeight = 2000;
                table.Cells[1, 0].Alignment = CellAlignment.MiddleCenter;
                table.Cells[1, 1].TextString = "设计编号";
                table.Cells[1, 1].TextHeight = 2000;
                table.Cells[1, 1].Alignment = CellAlignment.MiddleCenter;
                table.Cells[1, 2].TextString = "洞口尺寸(mm)";
                table.Cells[1, 2].TextHeight = 2000;
                table.Cells[1, 2].Alignment = CellAlignment.MiddleCenter;
                table.Cells[1, 3].TextString = "数量(个)";
                table.Cells[1, 3].TextHeight = 2000;
                table.Cells[1, 3].Alignment = CellAlignment.MiddleCenter;
                table.Cells[1, 4].TextString = "备注";
                table.Cells[1, 4].TextHeight = 2000;
                table.Cells[1, 4].Alignment = CellAlignment.MiddleCenter;
                //填充内容
                var row = 2;
                // Groups are written in dictionary enumeration order, starting at row 2. Each
                // group's type cell is merged down column 0 over as many rows as it has numbers,
                // so a 2-number group at row 2 spans rows 2–3 and the next group starts at row 4.
                foreach (List<WindowTableCell> item in dwTableDic.Values)
                {
                    CellRange cellRange = CellRange.Create(table, row, 0, row + item.Count - 1, 0);
                    table.MergeCells(cellRange);
                    // 设置内容
                    table.Cells[row, 0].TextString = dwTableDic.FirstOrDefault(v => v.Value == item).Key;
                    table.Cells[row, 0].TextHeight = 2000;
                    table.Cells[row, 0].Alignment = CellAlignment.MiddleCenter;
                    for (int i = row; i < item.Count + row; i++)
                    {
                        int j = i - row;
                        table.Cells[i, 1].TextString = item[j].WindowNumber;
                        table.Cells[i, 1].TextHeight = 2000;
                        table.Cells[i, 1].Alignment = CellAlignment.MiddleCenter;
                        var size = item[j].Size;
                        // Sizes print as width X height, for example 1500X2100. Rows without a
                        // size, such as the fixed numbers and unrecognized texts, leave this cell
                        // empty.
                        table.Cells[i, 2].TextString = size == null ? "" : $"{size.Width}X{size.Height}";
                        table.Cells[i, 2].TextHeight = 2000;
                        table.Cells[i, 2].Alignment = CellAlignment.MiddleCenter;
                        // Count is how many times this exact number occurred among the collected
                        // texts.
                        table.Cells[i, 3].TextString = item[j].Count.ToString();
                        table.Cells[i, 3].TextHeight = 2000;
                        table.Cells[i, 3].Alignment = CellAlignment.MiddleCenter;
                        table.Cells[i, 4].TextString = item[j].Remark;
                        table.Cells[i, 4].TextHeight = 2000;
                        table.Cells[i, 4].Alignment = CellAlignment.MiddleCenter;
                    }
                    row += item.Count;
                }
                // The layout is computed before the table is appended. The current space is
                // upgraded from read to write only here, after every prompt has finished.
                table.GenerateLayout();
                // Appending, registering with the transaction and committing make the table part
                // of the drawing; Regen runs before the commit.
                modelSpace.UpgradeOpen();
                modelSpace.AppendEntity(table);
                acTrans.AddNewlyCreatedDBObject(table, true);
                doc.Editor.Regen();
                acTrans.Commit();
            }
        }

        //创建楼梯剖面
        [CommandMethod("CreateStairSection")]
        public void CreateStairSection()
        {
            // Same modeless hosting as the parking command, here for the stair control in a fixed
            // 1000 by 500 window.
            StairSection stairSection = new StairSection();
            System.Windows.Window window = new System.Windows.Window();
            window.Content = stairSection;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Height = 500d;
            window.Width = 1000d;
            window.ResizeMode = ResizeMode.NoResize;
            window.Show();
        }

        //创建电梯剖面
        [CommandMethod("CreateElevatorSection")]
        public void CreateElevatorSection()
        {
            // Unlike the other launchers, this window is modal, so elePrfEnt is read only after
            // the user closes it; it supplies every dimension used below.
            EleProfileLayer eleProfileLayer = new EleProfileLayer();
            System.Windows.Window window = new System.Windows.Window();
            window.Content = eleProfileLayer;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Height = 600d;
            window.Width = 800d;
            window.ResizeMode = ResizeMode.NoResize;
            window.ShowDialog();
            ElePrfEntity elePrfEntity = eleProfileLayer.elePrfEnt;
            Hcadlib hcad = new Hcadlib();
            // The picked point becomes the base of the whole section; every position below is an
            // X/Y offset from it with Z set to 0.
            Point3d point3d = hcad.Getmypoint("\n请选择放置点");
            elePrfEntity.InsPoint = point3d;
            // Any exception from here on, whether from a file, a block insert or a property value,
            // is shown with its message and stack trace. A transaction left uncommitted by the
            // exception is discarded when it is disposed.
            try
            {
                Point3d doorBasePoint = new Point3d();
                //负一层坑道门基座点
                Point3d UpdoorBasePoint = new Point3d();
                //横向墙体底部
                Point3d HorWallBasePoint = new Point3d();
                // First-floor door direction picks the sides. With insertion (0,0), DoorLen 2100,
                // FirFloWid 200 and VerWallsDis 2000, DoorDir 1 gives wall (0,2300), door (0,200)
                // and horizontal base (2000,0); any other value gives (0,0), (2000,200) and
                // (2000,2300).
                if (elePrfEntity.FirFloEntity.DoorDir == 1)
                {
                    doorBasePoint = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.DoorLen + elePrfEntity.FirFloWid, 0);
                    UpdoorBasePoint = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloWid, 0);
                    HorWallBasePoint = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y, 0);

                }
                else
                {
                    doorBasePoint = elePrfEntity.InsPoint;
                    UpdoorBasePoint = new Point3d(doorBasePoint.X + elePrfEntity.VerWallsDis, doorBasePoint.Y + elePrfEntity.FirFloWid, 0);
                    HorWallBasePoint = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.DoorLen + elePrfEntity.FirFloWid, 0);
                }

                //加载配置文件
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

                // As for handrails, the configured base path is concatenated directly with the
                // relative file names below.
                PeltetixConfig xcfg = XMLFileComFun.LoadXML(true);
                string Filepath = xcfg.Path;

                // Each part of the section comes from its own drawing file and is inserted by
                // GetBlockReference as a named block definition.
                string wall = Filepath + "插件使用\\电梯剖面\\恒远电梯剖面墙动态块.dwg";
                string door = Filepath + "插件使用\\电梯剖面\\恒远电梯门动态块.dwg";
                string sump = Filepath + "插件使用\\电梯剖面\\恒远电梯剖面基坑动态块.dwg";
                string topWall = Filepath + "插件使用\\电梯剖面\\恒远电梯剖面顶层墙动态块.dwg";
                string topDoor = Filepath + "插件使用\\电梯剖面\\恒远电梯剖面顶层门动态块.dwg";
                string topFloor = Filepath + "插件使用\\电梯剖面\\恒远电梯剖面顶层楼板动态块.dwg";
                string topHorWall = Filepath + "插件使用\\电梯剖面\\恒远电梯剖面顶层竖向墙动态块.dwg";

                // The document stays locked for as long as the transaction writes to its database;
                // Regen runs after the lock is released.
                using (DocumentLock docloc = doc.LockDocument())
                {
                    //开启事务处理
                    using (Transaction acTrans = db.TransactionManager.StartTransaction())
                    {
                        BlockTable blockTable = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                        BlockTableRecord blockTableRecord = acTrans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite, false, true) as BlockTableRecord;


                        //底层基坑插入
                        BlockReference sumpBR = GetBlockReference(db, "基坑动态块", elePrfEntity.InsPoint, sump);
                        // GetBlockReference returns a reference outside any database; appending it
                        // and registering it with the transaction makes it part of the drawing.
                        // The pit block sits at the insertion point.
                        blockTableRecord.AppendEntity(sumpBR);
                        acTrans.AddNewlyCreatedDBObject(sumpBR, true);

                        //底层墙体插入
                        BlockReference FlrWallBR = GetBlockReference(db, "标准墙动态块", doorBasePoint, wall);
                        blockTableRecord.AppendEntity(FlrWallBR);
                        acTrans.AddNewlyCreatedDBObject(FlrWallBR, true);

                        //底层门插入
                        BlockReference FlrDoorBR = GetBlockReference(db, "电梯门动态块", UpdoorBasePoint, door);
                        blockTableRecord.AppendEntity(FlrDoorBR);
                        acTrans.AddNewlyCreatedDBObject(FlrDoorBR, true);

                        //横向墙体底部插入
                        BlockReference HorWallBR = FlrWallBR.Clone() as BlockReference;
                        // Clone copies an existing reference together with its block definition
                        // id, and the copy is then moved. HorWallBR stays at the horizontal wall
                        // base, while TopHorWallBR, HorDoorBR and TopHorWall1DynaBlockRef start
                        // there and are moved after the property loop.
                        HorWallBR.Position = HorWallBasePoint;
                        blockTableRecord.AppendEntity(HorWallBR);
                        acTrans.AddNewlyCreatedDBObject(HorWallBR, true);

                        //横向顶层墙体底部插入
                        BlockReference TopHorWallBR = FlrWallBR.Clone() as BlockReference;
                        TopHorWallBR.Position = HorWallBasePoint;
                        blockTableRecord.AppendEntity(TopHorWallBR);
                        acTrans.AddNewlyCreatedDBObject(TopHorWallBR, true);

                        //横向门底部插入
                        BlockReference HorDoorBR = FlrDoorBR.Clone() as BlockReference;
                        HorDoorBR.Position = HorWallBasePoint;
                        blockTableRecord.AppendEntity(HorDoorBR);
                        acTrans.AddNewlyCreatedDBObject(HorDoorBR, true);

                        //顶层墙体插入
                        BlockReference TopHorWall1DynaBlockRef = FlrWallBR.Clone() as BlockReference;
                        TopHorWall1DynaBlockRef.Position = HorWallBasePoint;
                        blockTableRecord.AppendEntity(TopHorWall1DynaBlockRef);
                        acTrans.AddNewlyCreatedDBObject(TopHorWall1DynaBlockRef, true);

                        //坐标获取
                        Point3d TopWallInsPot = new Point3d();
                        Point3d TopDoorInsPot = new Point3d();
                        Point3d TopHorWallBasePot = new Point3d();
                        Point3d TopHorFloorBasePot = new Point3d();
                        // Y of the top slab is first-floor height plus StdFloNum standard floors
                        // plus top-floor height minus top slab thickness. For example, 3000 +
                        // 5×2900 + 4500 − 200 = 21800 above the insertion point.
                        Point3d TopHorWall2BasePot = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev + elePrfEntity.TopFloEntity.FloLev - elePrfEntity.TopFloWid, 0);
                        // Top-floor door direction 0 puts the top wall and door together at the
                        // top slab level on the left side. Any other value moves the door and
                        // horizontal wall to the right side and drops the top wall to the top
                        // floor's base level (17500 in the example above).
                        if (elePrfEntity.TopFloEntity.DoorDir == 0)
                        {
                            TopWallInsPot = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev + elePrfEntity.TopFloEntity.FloLev - elePrfEntity.TopFloWid, 0);
                            TopDoorInsPot = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev + elePrfEntity.TopFloEntity.FloLev - elePrfEntity.TopFloWid, 0);
                            TopHorWallBasePot = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev, 0);
                            TopHorFloorBasePot = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev, 0);
                        }
                        else
                        {
                            TopWallInsPot = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev, 0);
                            TopDoorInsPot = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev + elePrfEntity.TopFloEntity.FloLev - elePrfEntity.TopFloWid, 0);

                            TopHorWallBasePot = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev + elePrfEntity.TopFloEntity.FloLev - elePrfEntity.TopFloWid, 0);
                            TopHorFloorBasePot = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.StdFloNum * elePrfEntity.StdFloEntity.FloLev, 0);
                        }

                        //顶层墙体插入
                        BlockReference TopWallBR = GetBlockReference(db, "顶层墙动态块", TopWallInsPot, topWall);
                        blockTableRecord.AppendEntity(TopWallBR);
                        acTrans.AddNewlyCreatedDBObject(TopWallBR, true);

                        //顶层门插入
                        BlockReference TopDoorBR = GetBlockReference(db, "顶层门动态块", TopDoorInsPot, topDoor);
                        blockTableRecord.AppendEntity(TopDoorBR);
                        acTrans.AddNewlyCreatedDBObject(TopDoorBR, true);

                        //顶层竖向墙插入
                        BlockReference TopVerWallBR = GetBlockReference(db, "顶层竖向墙动态块", TopHorFloorBasePot, topHorWall);
                        blockTableRecord.AppendEntity(TopVerWallBR);
                        acTrans.AddNewlyCreatedDBObject(TopVerWallBR, true);

                        //横向顶层楼板插入
                        BlockReference TopHorFloorBR = GetBlockReference(db, "顶层楼板动态块", TopHorWall2BasePot, topFloor);
                        blockTableRecord.AppendEntity(TopHorFloorBR);
                        acTrans.AddNewlyCreatedDBObject(TopHorFloorBR, true);
                        // Copies reuse existing references at other positions. TopFloorBR1 goes to
                        // TopHorWallBasePot and TopFloorBR2 to ResultPoint1, while two floor
                        // copies sit one vertical-wall width outside each side at the insertion
                        // level.
                        BlockReference TopFloorBR1 = TopWallBR.Clone() as BlockReference;
                        TopFloorBR1.Position = TopHorWallBasePot;
                        blockTableRecord.AppendEntity(TopFloorBR1);
                        acTrans.AddNewlyCreatedDBObject(TopFloorBR1, true);
                        // ResultPoint1 lies on the right wall when the first-floor door direction
                        // is 0, and at the insertion point otherwise.
                        Point3d ResultPoint1 = elePrfEntity.FirFloEntity.DoorDir == 0 ? new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y, 0) : elePrfEntity.InsPoint;
                        Point3d ResultPoint2 = new Point3d(elePrfEntity.InsPoint.X - elePrfEntity.VerWallWid, elePrfEntity.InsPoint.Y, 0);
                        Point3d ResultPoint3 = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis + elePrfEntity.VerWallWid, elePrfEntity.InsPoint.Y, 0);
                        BlockReference TopFloorBR2 = TopVerWallBR.Clone() as BlockReference;
                        TopFloorBR2.Position = ResultPoint1;
                        blockTableRecord.AppendEntity(TopFloorBR2);
                        acTrans.AddNewlyCreatedDBObject(TopFloorBR2, true);
                        BlockReference FlrSlabBR2 = TopHorFloorBR.Clone() as BlockReference;
                        FlrSlabBR2.Position = ResultPoint2;
                        blockTableRecord.AppendEntity(FlrSlabBR2);
                        acTrans.AddNewlyCreatedDBObject(FlrSlabBR2, true);
                        BlockReference FlrSlabBR3 = TopHorFloorBR.Clone() as BlockReference;
                        FlrSlabBR3.Position = ResultPoint3;
                        blockTableRecord.AppendEntity(FlrSlabBR3);
                        acTrans.AddNewlyCreatedDBObject(FlrSlabBR3, true);

                        //插入的块数组
                        List<BlockReference> arr = new List<BlockReference>();
                        // Each reference's position in arr becomes the index i that the property
                        // cases key on: 0 FlrWallBR, 1 HorWallBR, 2 FlrDoorBR, 3 sumpBR, 4
                        // TopHorWallBR, 5 TopHorWall1DynaBlockRef, 6 HorDoorBR, 7 TopWallBR, 8
                        // TopFloorBR1, 9 TopDoorBR, 10 TopVerWallBR, 11 TopHorFloorBR, 12
                        // TopFloorBR2, 13 FlrSlabBR2, 14 FlrSlabBR3. Reordering these changes
                        // which block receives which value.
                        arr.Add(FlrWallBR); arr.Add(HorWallBR); arr.Add(FlrDoorBR); arr.Add(sumpBR);
                        arr.Add(TopHorWallBR); arr.Add(TopHorWall1DynaBlockRef); arr.Add(HorDoorBR);
                        arr.Add(TopWallBR); arr.Add(TopFloorBR1); arr.Add(TopDoorBR); arr.Add(TopVerWallBR);
                        arr.Add(TopHorFloorBR); arr.Add(TopFloorBR2); arr.Add(FlrSlabBR2);
                        arr.Add(FlrSlabBR3);
                        for (int i = 0; i < arr.Count; i++)
                        {
                            //实现动态块属性值修改
                            DynamicBlockReferencePropertyCollection pc = arr[i].DynamicBlockReferencePropertyCollection;
                            foreach (DynamicBlockReferenceProperty item in pc)
                            {
                                // Only writable properties are set. A name a block does not expose
                                // is simply never seen, so this one switch serves every block
                                // type.
                                if (!item.ReadOnly)
                                {
                                    switch (item.PropertyName)
                                    {
                                        // Shared wall dimensions go to every block exposing these
                                        // names, whatever its index.
                                        case "HorWallWid":
                                            item.Value = elePrfEntity.HorWallWid;
                                            break;
                                        case "HorWallLen":
                                            item.Value = elePrfEntity.HorWallLen;
                                            break;
                                        case "VerWallWid":
                                            item.Value = elePrfEntity.VerWallWid;
                                            break;
                                        case "VerWallLen":
                                            // Indices 0 and 1 are first-floor walls: one spans the
                                            // floor height, the other the height minus door length
                                            // and slab. With FloLev 3000, DoorLen 2100, FirFloWid
                                            // 200 and DoorDir 0, index 0 gets 3000 and index 1
                                            // gets 700. Other indices use the standard floor,
                                            // where index 4 takes the side opposite to the rest.
                                            if (i < 2)
                                            {
                                                if (i == 0)
                                                {
                                                    item.Value = elePrfEntity.FirFloEntity.DoorDir == 0 ? elePrfEntity.FirFloEntity.FloLev : (elePrfEntity.FirFloEntity.FloLev - elePrfEntity.FirFloEntity.DoorLen - elePrfEntity.FirFloWid);
                                                }
                                                else
                                                {
                                                    item.Value = elePrfEntity.FirFloEntity.DoorDir == 0 ? (elePrfEntity.FirFloEntity.FloLev - elePrfEntity.FirFloEntity.DoorLen - elePrfEntity.FirFloWid) : elePrfEntity.FirFloEntity.FloLev;
                                                }
                                            }
                                            else
                                            {
                                                if (i == 4)
                                                {
                                                    item.Value = elePrfEntity.StdFloEntity.DoorDir == 0 ? elePrfEntity.StdFloEntity.FloLev : (elePrfEntity.StdFloEntity.FloLev - elePrfEntity.StdFloEntity.DoorLen);
                                                }
                                                else
                                                {
                                                    item.Value = elePrfEntity.StdFloEntity.DoorDir == 0 ? (elePrfEntity.StdFloEntity.FloLev - elePrfEntity.StdFloEntity.DoorLen) : elePrfEntity.StdFloEntity.FloLev;
                                                }
                                            }
                                            break;
                                        case "WallFlip":
                                            // Only indices 1 and 5 are mirrored by writing a short
                                            // 1; all other blocks keep their default flip state.
                                            if (i == 1 || i == 5)
                                            {
                                                item.Value = short.Parse("1");
                                            }
                                            break;
                                        // Door size always comes from the first-floor entity,
                                        // including for the copies later placed on standard
                                        // floors.
                                        case "DoorLen":
                                            item.Value = elePrfEntity.FirFloEntity.DoorLen;
                                            break;
                                        case "DoorWid":
                                            item.Value = elePrfEntity.FirFloEntity.DoorWid;
                                            break;
                                        case "DoorFlip":
                                            // Indices 0–2 are first-floor parts and follow its
                                            // door direction; every later index follows the
                                            // standard floor's direction.
                                            if (i < 3)
                                            {
                                                item.Value = elePrfEntity.FirFloEntity.DoorDir;
                                            }
                                            else
                                            {
                                                item.Value = elePrfEntity.StdFloEntity.DoorDir;
                                            }
                                            break;
                                        case "FunPitDis":
                                            item.Value = elePrfEntity.FunPitEntity.FunPitMidDis;
                                            break;
                                        case "FunPitDep":
                                            item.Value = elePrfEntity.FunPitEntity.FunPitDep;
                                            break;
                                        // Top-floor wall sizes reuse the same general wall length
                                        // and width as the lower floors.
                                        case "TopHorWallLen":
                                            item.Value = elePrfEntity.HorWallLen;
                                            break;
                                        case "TopHorWallWid":
                                            item.Value = elePrfEntity.HorWallWid;
                                            break;
                                        case "TopVerWallWid":
                                            item.Value = elePrfEntity.VerWallWid;
                                            break;
                                        // Only index 8, the copy of the top wall moved to
                                        // TopHorWallBasePot, is flipped.
                                        case "TopWallFlip":
                                            if (i == 8)
                                            {
                                                item.Value = short.Parse("1");
                                            }
                                            break;
                                        // Index 7 and the other blocks receive the top slab
                                        // thickness and the top-floor height in opposite order,
                                        // depending on the top-floor door direction.
                                        case "TopVerWallLen":
                                            if (i == 7)
                                            {
                                                item.Value = (elePrfEntity.TopFloEntity.DoorDir == 0 ? elePrfEntity.TopFloWid : elePrfEntity.TopFloEntity.FloLev);
                                            }
                                            else
                                            {
                                                item.Value = (elePrfEntity.TopFloEntity.DoorDir == 0 ? elePrfEntity.TopFloEntity.FloLev : elePrfEntity.TopFloWid);
                                            }
                                            break;
                                        case "TopDoorLen":
                                            item.Value = elePrfEntity.TopFloEntity.DoorLen;
                                            break;
                                        case "TopDoorWid":
                                            item.Value = elePrfEntity.TopFloEntity.DoorWid;
                                            break;
                                        case "TopDoorFlip":
                                            item.Value = elePrfEntity.TopFloEntity.DoorDir;
                                            break;
                                        // Index 11 flips with the top-floor door direction, while
                                        // index 12 gets 1 when the first-floor direction is 0 and
                                        // 0 otherwise.
                                        case "TopVerWallFlip":
                                            if (i == 11)
                                            {
                                                item.Value = elePrfEntity.TopFloEntity.DoorDir;
                                            }
                                            else if (i == 12)
                                            {
                                                item.Value = elePrfEntity.FirFloEntity.DoorDir == 0 ? short.Parse("1") : short.Parse("0");
                                            }
                                            break;
                                        // With a top FloLev of 4500, TopFloWid 200 and DoorLen
                                        // 2100, index 10 gets 2200; index 12 gets the first-floor
                                        // slab thickness.
                                        case "TopSigVerWallLen":
                                            if (i == 10)
                                            {
                                                item.Value = elePrfEntity.TopFloEntity.FloLev - elePrfEntity.TopFloWid - elePrfEntity.TopFloEntity.DoorLen;
                                            }
                                            else if (i == 12)
                                            {
                                                item.Value = elePrfEntity.FirFloWid;
                                            }
                                            break;
                                        // Index 11 uses the top slab thickness, while indices 13
                                        // and 14, the two side copies, use the first-floor slab
                                        // thickness.
                                        case "TopFloWid":
                                            if (i == 11)
                                            {
                                                item.Value = elePrfEntity.TopFloWid;
                                            }
                                            else if (i == 13 || i == 14)
                                            {
                                                item.Value = elePrfEntity.FirFloWid;
                                            }
                                            break;
                                        // Index 11 spans the wall distance VerWallsDis; the two
                                        // side copies span the general wall length.
                                        case "TopFloLen":
                                            if (i == 11)
                                            {
                                                item.Value = elePrfEntity.VerWallsDis;
                                            }
                                            else if (i == 13 || i == 14)
                                            {
                                                item.Value = elePrfEntity.HorWallLen;
                                            }
                                            break;
                                        // Only index 13, the copy placed on the left side at
                                        // ResultPoint2, is flipped.
                                        case "TopFloFlip":
                                            if (i == 13)
                                            {
                                                item.Value = short.Parse("1");
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }

                        Point3d MinhorDoorBasePoint, horWallClone, horWallClone1;
                        // With all properties set, the three references parked at the horizontal
                        // wall base are moved to the first standard floor, whose bottom is
                        // FirFloEntity.FloLev above the insertion point. The standard door
                        // direction decides their sides and whether the door length is added to Y.
                        if (elePrfEntity.StdFloEntity.DoorDir == 1)
                        {
                            MinhorDoorBasePoint = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.StdFloEntity.DoorLen + elePrfEntity.FirFloEntity.FloLev, 0);
                            horWallClone = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev, 0);
                            horWallClone1 = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev, 0);
                        }
                        else
                        {
                            MinhorDoorBasePoint = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev, 0);
                            horWallClone = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev, 0);
                            horWallClone1 = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.StdFloEntity.DoorLen + elePrfEntity.FirFloEntity.FloLev, 0);
                        }
                        // Moving these three references now means the copies made in the loop
                        // below start from their final first-standard-floor state.
                        TopHorWallBR.Position = MinhorDoorBasePoint;
                        HorDoorBR.Position = horWallClone;
                        TopHorWall1DynaBlockRef.Position = horWallClone1;
                        // Adds copies for standard floors 2 to StdFloNum, each StdFlo.FloLev × i
                        // higher. With StdFloNum 5, i runs from 1 to 4, giving five levels
                        // counting the originals; with 1 or less, nothing is added.
                        for (int i = 1; i < elePrfEntity.StdFloEntity.StdFloNum; i++)
                        {
                            Point3d MinhorDoorBasePoint1, horWallClone2, horWallClone3;
                            if (elePrfEntity.StdFloEntity.DoorDir == 1)
                            {
                                MinhorDoorBasePoint1 = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.StdFloEntity.DoorLen + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.FloLev * i, 0);
                                horWallClone2 = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.FloLev * i, 0);
                                horWallClone3 = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.FloLev * i, 0);
                            }
                            else
                            {
                                MinhorDoorBasePoint1 = new Point3d(elePrfEntity.InsPoint.X, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.FloLev * i, 0);
                                horWallClone2 = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.FloLev * i, 0);
                                horWallClone3 = new Point3d(elePrfEntity.InsPoint.X + elePrfEntity.VerWallsDis, elePrfEntity.InsPoint.Y + elePrfEntity.StdFloEntity.DoorLen + elePrfEntity.FirFloEntity.FloLev + elePrfEntity.StdFloEntity.FloLev * i, 0);
                            }
                            // Each floor gets one copy of each of the three references, appended
                            // and registered like the originals.
                            BlockReference MinhorDoorBR = TopHorWallBR.Clone() as BlockReference;
                            MinhorDoorBR.Position = MinhorDoorBasePoint1;
                            blockTableRecord.AppendEntity(MinhorDoorBR);
                            acTrans.AddNewlyCreatedDBObject(MinhorDoorBR, true);
                            BlockReference horWallBR = HorDoorBR.Clone() as BlockReference;
                            horWallBR.Position = horWallClone2;
                            blockTableRecord.AppendEntity(horWallBR);
                            acTrans.AddNewlyCreatedDBObject(horWallBR, true);
                            BlockReference horTopWallBR = TopHorWall1DynaBlockRef.Clone() as BlockReference;
                            horTopWallBR.Position = horWallClone3;
                            blockTableRecord.AppendEntity(horTopWallBR);
                            acTrans.AddNewlyCreatedDBObject(horTopWallBR, true);
                        }

                        // Queues the display update, then commits every reference created above in
                        // one step.
                        db.TransactionManager.QueueForGraphicsFlush();
                        acTrans.Commit();
                    }
                }
                ed.Regen();
            }
            catch (System.Exception ex)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("错误信息：" + ex.Message + ",详细信息：" + ex.StackTrace);
            }
        }


        /// <summary>
        /// Reads a drawing file into a side database, inserts it into acDb as a block definition
        /// named bloName, and returns a new reference at insPoint. The returned reference is not in
        /// any database, so the caller must append it and register it with its transaction. A
        /// missing file only raises an alert before the insert.
        /// </summary>
        public BlockReference GetBlockReference(Database acDb, string bloName, Point3d insPoint, string filePath)
        {
            Database SourceBlockDb = new Database(false, true);
            if (System.IO.File.Exists(filePath))
            {
                SourceBlockDb.ReadDwgFile(filePath, System.IO.FileShare.Read, true, null);
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("路径" + filePath + "不存在！");
            }
            // Each call reads its file and inserts it again, so the elevator command performs one
            // file read per distinct part it creates.
            ObjectId btrId = acDb.Insert(bloName, SourceBlockDb, false);

            return new BlockReference(insPoint, btrId);
        }
        /// <summary>
        /// Registers the car ramp command, which opens the ramp control in a modeless, fixed-size
        /// 600 by 500 window and returns at once.
        /// </summary>
        [CommandMethod("CreateCarRamp")]
        public void CreateCarRamp()
        {
            CarRamp carRamp = new CarRamp();
            System.Windows.Window window = new System.Windows.Window();
            window.Content = carRamp;
            window.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            window.Height = 500d;
            window.Width = 600d;
            window.ResizeMode = ResizeMode.NoResize;
            window.Show();
        }

        #region 住宅生成式设计


        //住宅生成式设计
        [CommandMethod("CreateResidentalGenerativeDesign")]
        public void CreateResidentalGenerativeDesign()
        {

        }

        //住宅详细设计
        public void ResidentalDetailDesign()
        {

        }
        #endregion

        #region 门窗表Fun

        /// <summary>
        /// Callback used with BlockRecursion in WindowTable. For an entity whose layer exactly
        /// matches one of the chosen names, it adds the text returned by TextComFun.ReadText,
        /// skipping null or empty results.
        /// </summary>
        private void GetTextStr(List<string> txts, Entity entity, List<string> lyrNames)
        {
            if (lyrNames.Contains(entity.Layer))
            {
                string txt = TextComFun.ReadText(entity);
                if (!string.IsNullOrEmpty(txt))
                {
                    txts.Add(txt);
                }
            }
        }

        /// <summary>
        /// Groups cells by type name and merges repeats. The first cell of a type starts that
        /// type's list; a later cell with the same WindowNumber adds one to the existing Count and
        /// is otherwise discarded, so three texts C1521 under one type end as one row with Count 3,
        /// keeping the first cell's size and remark.
        /// </summary>
        private void AddWindowTableDic(string type, WindowTableCell cell, ref Dictionary<string, List<WindowTableCell>> dic)
        {
            if (!dic.ContainsKey(type))
            {
                List<WindowTableCell> WindowTableCells = new List<WindowTableCell>() { cell };
                dic.Add(type, WindowTableCells);
            }
            else
            {
                List<WindowTableCell> WindowTableCells = dic[type];
                // WindowNumber comparison uses string Equals, so it is ordinal and case-sensitive;
                // C1521 and c1521 stay separate rows.
                WindowTableCell winCell = WindowTableCells.FirstOrDefault(c => c.WindowNumber.Equals(cell.WindowNumber));
                if (winCell != null)
                {
                    winCell.Count++;
                }
                else
                {
                    WindowTableCells.Add(cell);
                }
                dic[type] = WindowTableCells;
            }
        }

        // 输入一组字符串，返回其中最长的字符串
        private string FindLongestStr(List<string> strs)
        {
            // An empty list returns null, which WindowTable treats as no type code found.
            if (strs?.Count == 0)
            {
                return null;
            }
            string longestStr = strs[0];
            foreach (string str in strs)
            {
                // The strict comparison keeps the earliest of equally long strings; for example,
                // M, FM and LM give FM.
                if (str.Length > longestStr.Length)
                {
                    longestStr = str;
                }
            }
            return longestStr;
        }
        #endregion
    }
}
