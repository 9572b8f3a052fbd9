/*
 * Provides AutoCAD commands that change the layers of the active drawing: freezing, thawing,
 * turning layers off or on, locking, unlocking, isolating, moving entities to another layer, and
 * moving block contents to layer 0 or to the block's layer. It also provides a command that
 * filters entities by layer and then highlights them or exports them to a new DWG. Most list-based
 * commands work the same way. Inside one transaction they read the layer table and collect the
 * names of layers the command can change, or show an alert and stop if there are none. They then
 * fill a LayerOpControl list, show its window modally, and afterwards apply the change either to
 * the layers of box-selected entities (when boxSelected is set) or to the selected list items
 * (when btnClicked is set), before committing. The four LayerTo… helpers are passed as delegates
 * to BlockComFun.BlockRecursion from LyrToZero. SelectLayer is the per-entity filter that RplLyr
 * and SelLyrUI hand to the same routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using DotNetARX;
using Autodesk.AutoCAD.Internal;

using System.Windows.Forms;

using ObraRix.Forms;
using System.Windows.Controls;
using System.Windows;
using ObraRix.CommonFunction;
using System.Collections.ObjectModel;
using SelectionMode = System.Windows.Controls.SelectionMode;
using Form = System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Resources;
using System.Drawing;

namespace ObraRix.Tool
{
    /// <summary>
    /// Holds no fields. Each command reads the active document when it is invoked and keeps nothing
    /// between calls, so commands do not depend on one another's order.
    /// </summary>
    public class LayerTools
    {
        /// <summary>
        /// 冻结非打印非当前图层
        /// 20210310：
        /// 1.新界面
        ///   1.1图层列表界面
        ///   1.2搜索
        ///   1.3复选
        ///   1.4框选
        ///   1.5列表前的序号从1开始
        ///   1.6判断当前图层是否有在列表中，有的话变红
        /// 20210319:
        ///   1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("FrozenNonPrinterLayer")]
        public void FrozenNonPrinterLayer()
        {
            // The command works on whichever drawing is active when it is typed. Every read and
            // write below goes through the single transaction opened next.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // An early return inside this using block disposes the transaction without committing
            // it, so any layer already opened for write is left unchanged.
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                // The table is only read here. Each record is opened on its own in the loop, and
                // only the records chosen later are reopened for write.
                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var frozenNonPrinterLyrs = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // A layer is offered only if it does not plot, is not the current layer and is
                    // not already frozen. AutoCAD does not allow freezing the current layer.
                    // Example: with 0 current, Defpoints unplotted and thawed, and Notes unplotted
                    // and frozen, only Defpoints is listed.
                    if (!layer.IsPlottable && layer.ObjectId != db.Clayer && !layer.IsFrozen)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        frozenNonPrinterLyrs.Add(layerModel);
                    }
                }

                // Nothing qualifies, so the command shows an alert and returns before the dialog
                // is built; no layer has been opened for write yet.
                if (frozenNonPrinterLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可冻结非打印非当前图层！");
                    return;
                }
                
                // Builds the list dialog. Its fields are set before the window is shown, and its
                // result flags are read only after the window closes.
                var frozenNonPrinterLyrControl = new LayerOpControl();

                // The list keeps the order in which the layer table enumerates its records, so the
                // dialog shows layers in table order rather than sorted by name.
                frozenNonPrinterLyrControl.listModel.LayerList =
                    new ObservableCollection<LayerModel>(frozenNonPrinterLyrs);
                // The pick-from-drawing button is hidden, so this command never checks boxSelected
                // and only the list path can change anything.
                frozenNonPrinterLyrControl.BtnSelFrmDwg.Visibility = System.Windows.Visibility.Hidden;
                frozenNonPrinterLyrControl.layerOpEnum = LayerOpEnum.Freeze;
                // originalSource points at the collection just assigned to LayerList, so both
                // refer to the same list of candidates.
                frozenNonPrinterLyrControl.originalSource =
                        frozenNonPrinterLyrControl.listModel.LayerList;
                frozenNonPrinterLyrControl.OpName.Text = "非打印图层";
                // ShowModalWindow blocks until the dialog closes. The flags and selection read
                // below reflect the user's final choice.
                Application.ShowModalWindow(frozenNonPrinterLyrControl.window);
                // When btnClicked is not set, the dialog was closed without confirming, and the
                // command returns without committing.
                if (!frozenNonPrinterLyrControl.btnClicked)
                {
                    return;
                }
                // Each selected item is turned back into a record by looking up its name in the
                // layer table. The trailing true in GetObject forces the open even when the object
                // lies on a locked layer.
                foreach (var item in frozenNonPrinterLyrControl.LayerListView.SelectedItems)
                {
                    var itemLayer = item as LayerModel;
                    var lyrRcd =
                       ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                       LayerTableRecord;
                    lyrRcd.IsFrozen = true;
                }

                #endregion
                // The commit comes before Regen so that the regeneration already sees the frozen
                // flags and hides those layers' entities.
                ts.Commit();
                doc.Editor.Regen();
            }
            
        }

        /// <summary>
        /// 打开图层
        /// 20210310：
        /// 1.新界面
        ///   1.1图层列表界面
        ///   1.2搜索
        ///   1.3复选
        ///   1.4框选
        ///   1.5列表前的序号从1开始
        ///   1.6判断当前图层是否有在列表中，有的话变红
        /// 20210319:
        /// 1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("OpenLyr")]
        public void OpenLyr()
        {
            // Uses the same list-dialog flow as the non-plotting freeze command, but collects
            // layers that are switched off.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var openedLyrs = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // Only layers with IsOff set are listed. A layer that is on but frozen does
                    // not appear here, so this command cannot thaw it.
                    if (layer.IsOff)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        openedLyrs.Add(layerModel);
                    }
                }

                // When no layer is off, the command shows an alert and stops without opening the
                // dialog.
                if (openedLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可打开图层！");
                    return;
                }
                var openedLyrControl = new LayerOpControl();

                openedLyrControl.listModel.LayerList =
                    new ObservableCollection<LayerModel>(openedLyrs);
                // With the drawing-pick button hidden, the command only reads the list selection,
                // so boxSelected is never consulted here.
                openedLyrControl.BtnSelFrmDwg.Visibility = System.Windows.Visibility.Hidden;
                openedLyrControl.layerOpEnum = LayerOpEnum.Open;
                openedLyrControl.originalSource =
                        openedLyrControl.listModel.LayerList;
                openedLyrControl.OpName.Text = "可打开图层";
                Application.ShowModalWindow(openedLyrControl.window);
                // Cancelling the dialog returns without committing the transaction.
                if (!openedLyrControl.btnClicked)
                {
                    return;
                }
                foreach (var item in openedLyrControl.LayerListView.SelectedItems)
                {
                    var itemLayer = item as LayerModel;
                    var lyrRcd =
                       ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                       LayerTableRecord;
                    // A listed layer may also be frozen. The command clears both flags, because
                    // clearing only IsOff would leave a frozen layer invisible.
                    if (lyrRcd.IsFrozen)
                    {
                        lyrRcd.IsFrozen = false;
                    }
                    lyrRcd.IsOff = false;
                }

                #endregion
                // The commit happens inside the using block. Regen runs after the transaction is
                // disposed, which is enough since the changes are already committed.
                ts.Commit();
            }
            doc.Editor.Regen();
        }

        /// <summary>
        /// 点选单图层
        /// 20210310：
        /// 无修改
        /// 20210319:
        /// 无修改
        /// </summary>
        [CommandMethod("DipSglLyr")]
        public void DipSglLyr()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // GetPromptEntity prompts for one entity within this transaction. The null check
                // treats a null result as a cancelled or failed pick.
                var entLyr =
                    CommonFunction.PromptComFun.GetPromptEntity(doc.Editor, "请选择要显示的图层上的实体", true,
                        "", null, ts);
                if (entLyr == null)
                {
                    return;
                }

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                // Only the ObjectId of the picked entity's layer is used below, to tell that layer
                // apart from the others in the loop.
                var curLayerRcd =
                    ts.GetObject(entLyr.LayerId, OpenMode.ForWrite, false, true) as
                        LayerTableRecord;
                // Every layer except the picked entity's layer is switched off, including the
                // current layer if it is a different one. The picked layer's own on/off state is
                // left as it is.
                foreach (var item in layerTable)
                {
                    if (item != curLayerRcd.ObjectId)
                    {
                        var layer =
                            ts.GetObject(item, OpenMode.ForWrite, false, true) as
                                LayerTableRecord;
                        layer.IsOff = true;
                    }
                }

                // The commit comes before Regen so the display drops the entities on the layers
                // just switched off.
                ts.Commit();
            }

            doc.Editor.Regen();
        }

        /// <summary>
        /// 替换图层针对选中的或框选的图层/图元进行处理
        /// 20210310：
        /// 新界面：
        ///   1.图层列表界面
        ///   2.搜索
        ///   3.复选
        ///   4.框选
        ///   5.列表前的序号从1开始
        /// 20210319:
        /// 无修改
        /// </summary>
        [CommandMethod("RplLyr")]
        public void ReplaceLayer()
        {
            // The command works in two dialog rounds: the first picks the source layers whose
            // entities move, the second picks the one target layer, and then the move itself
            // follows.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 获取目标界面

                // Every layer is listed with no state filter, because any layer can be a source or
                // a target.
                var tmptLyrs = new List<LayerModel>();
                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                foreach (var item in layerTable)
                {
                    var lyr = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    tmptLyrs.Add(new LayerModel { Name = lyr.Name });
                }

                // A count of 1 means the drawing has only a single layer, so there is nowhere to
                // move entities to, and the command stops.
                if (tmptLyrs.Count == 1)
                {
                    Application.ShowAlertDialog("无可替换图层！");
                    return;
                }

                // The first dialog collects the source layers. Its apply button is hidden, so the
                // user chooses between the confirm button and picking from the drawing.
                var tmptLyrControl = new LayerOpControl();
                tmptLyrControl.listModel.LayerList =
                   new ObservableCollection<LayerModel>(tmptLyrs);

                tmptLyrControl.BtnApplication.Visibility = System.Windows.Visibility.Hidden;
                tmptLyrControl.originalSource =
                        tmptLyrControl.listModel.LayerList;
                tmptLyrControl.OpName.Text = "可替换图层";
                // The dialog blocks until closed. Its boxSelected and btnClicked flags decide
                // which of the two branches below fills actLyrs.
                Application.ShowModalWindow(tmptLyrControl.window);
                
                #endregion

                #region 选中的或框选的图层或实体

                // actLyrs holds layer names, not ids. It can hold the same name several times when
                // several box-selected entities share a layer, which does not change the later
                // Contains test.
                List<string> actLyrs = new List<string>();
                // The box path takes priority over the list: when set, the names come from the
                // layers of the entities inside the box and the list selection is ignored.
                if (tmptLyrControl.boxSelected)
                {
                    var boxEnts =
                        CommonFunction.PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId entId in boxEnts)
                    {
                        var ent = (Entity)ts.GetObject(entId, OpenMode.ForRead);
                        actLyrs.Add(ent.Layer);
                    }
                }
                else
                {
                    // The list path needs a confirmed dialog; otherwise the command returns before
                    // the second dialog opens.
                    if (!tmptLyrControl.btnClicked)
                    {
                        return;
                    }
                    foreach (var item in tmptLyrControl.LayerListView.SelectedItems)
                    {
                        var RplLyr = item as LayerModel;
                        actLyrs.Add(RplLyr.Name);
                    }
                }

                #endregion

                #region 更新目标图层

                // A fresh control is built for the target layer from the same tmptLyrs list,
                // because the first dialog's window has already been used and closed.
                tmptLyrControl = new LayerOpControl();
                tmptLyrControl.listModel.LayerList =
                   new ObservableCollection<LayerModel>(tmptLyrs);

                // Single selection makes SelectedItem the one target layer read below.
                tmptLyrControl.LayerListView.SelectionMode = SelectionMode.Single;
                tmptLyrControl.BtnApplication.Visibility = System.Windows.Visibility.Hidden;
                tmptLyrControl.originalSource =
                        tmptLyrControl.listModel.LayerList;
                tmptLyrControl.OpName.Text = "源图层";
                Application.ShowModalWindow(tmptLyrControl.window);

                LayerTableRecord layerRcd = null;
                // On the box path the target is the layer of one picked entity, not a box
                // selection, so exactly one layer comes back.
                if (tmptLyrControl.boxSelected)
                {
                    var ent=CommonFunction.PromptComFun.GetPromptEntity(doc.Editor, "请选择实体", true,
                        "", null, ts);
                    if (ent == null)
                    {
                        return;
                    }
                    layerRcd =
                      ts.GetObject(ent.LayerId, OpenMode.ForWrite, false, true) as LayerTableRecord;
                }
                else
                {
                    if (!tmptLyrControl.btnClicked)
                    {
                        return;
                    }
                    // A confirmed dialog with no row chosen leaves SelectedItem null, and the
                    // command stops instead of failing on the cast below.
                    if (tmptLyrControl.LayerListView.SelectedItem == null)
                    {
                        return;
                    }
                    var itemLayer = (LayerModel)tmptLyrControl.LayerListView.SelectedItem;
                    layerRcd =
                       ts.GetObject(layerTable[itemLayer.Name], OpenMode.ForWrite, false, true) as
                       LayerTableRecord;
                }

                #endregion

                #region 更换图层
                // CurrentSpaceId is the block record of the space being edited (model space or the
                // active layout), so only entities in that space are searched.
                var blockTable = ts.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                List<ObjectId> objectIds = new List<ObjectId>();
                // BlockRecursion receives SelectLayer as its per-entity test along with actLyrs.
                // It fills objectIds by ref with the ids of entities whose layer name is in
                // actLyrs.
                BlockComFun.BlockRecursion(ts, blockTable, SelectLayer, actLyrs, ref objectIds);
                // When no entity matches, nothing is created and the commit below writes no
                // change.
                if (objectIds.Count > 0)
                {
                    // The matched ids are wrapped in a temporary Group so that one SetLayer call
                    // moves every member entity to the target layer.
                    ObjectIdCollection ids = new ObjectIdCollection(objectIds.ToArray());
                    Group grp = new Group();
                    (ts.GetObject(db.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary).SetAt("*", grp);
                    ts.AddNewlyCreatedDBObject(grp, true);
                    grp.Append(ids);
                    // SetLayer assigns the target layer to every entity in the group. If the
                    // target is also one of the source layers, entities already on it simply keep
                    // it.
                    grp.SetLayer(layerRcd.ObjectId);
                    // Erasing the group removes only the group object; its member entities stay in
                    // the drawing on their new layer.
                    grp.Erase();
                    doc.Editor.WriteMessage("图层替换到目标图层" + layerRcd.Name + "成功！");
                }
                // Commit makes the layer changes and the group's erasure permanent together; Regen
                // then redraws the entities with their new layer's properties.
                ts.Commit();
                doc.Editor.Regen();
                #endregion

            }
        }

        /// <summary>
        /// 冻结图层
        /// 20210310：
        /// 1.新界面
        ///   1.1图层列表界面
        ///   1.2搜索
        ///   1.3复选
        ///   1.4框选
        ///   1.5列表前的序号从1开始
        ///   1.6判断当前图层是否有在列表中，有的话变红
        /// 20210319:
        ///   1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("FrzLyr")]
        public void FrzLyr()
        {
            // This is the freeze command that accepts both a list selection and a pick from the
            // drawing, unlike the non-plotting variant above.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var frzLyrs = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // Frozen layers and the current layer are left out; the current layer cannot
                    // be frozen. Plot state does not matter here.
                    if (!layer.IsFrozen && layer.ObjectId != db.Clayer)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        frzLyrs.Add(layerModel);
                    }
                }

                // When every layer is either frozen or current, the command shows an alert and
                // ends without a dialog.
                if (frzLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可冻结图层！");
                    return;
                }
                
                var frzLyrControl = new LayerOpControl();

                frzLyrControl.listModel.LayerList =
                    new ObservableCollection<LayerModel>(frzLyrs);

                // The control is told this is a freeze operation. The drawing-pick button stays
                // visible, so both branches below are reachable.
                frzLyrControl.layerOpEnum = LayerOpEnum.Freeze;
                frzLyrControl.originalSource =
                        frzLyrControl.listModel.LayerList;
                frzLyrControl.OpName.Text = "可冻结图层";
                Application.ShowModalWindow(frzLyrControl.window);
                // On the box path the frozen layers are the layers of the box-selected entities,
                // whether or not they were in the list.
                if (frzLyrControl.boxSelected)
                {
                    var boxEnts =
                        CommonFunction.PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId entId in boxEnts)
                    {
                        var obj = (Entity)ts.GetObject(entId, OpenMode.ForRead);
                        // An entity on the current layer is skipped, because freezing the current
                        // layer is not allowed. Entities on other layers still get theirs frozen.
                        if (obj.LayerId == db.Clayer)
                        {
                            continue;
                        }
                        var layerRcd =
                          ts.GetObject(obj.LayerId, OpenMode.ForWrite, false, true) as LayerTableRecord;
                      
                        // Several entities on the same layer set the same flag again, which has no
                        // further effect.
                        layerRcd.IsFrozen = true;
                    }
                }
                else
                {
                    // On the list path an unconfirmed dialog ends the command without saving.
                    if (!frzLyrControl.btnClicked)
                    {
                        return;
                    }

                    foreach (var item in frzLyrControl.LayerListView.SelectedItems)
                    {
                        var itemLayer = item as LayerModel;
                        var lyrRcd =
                           ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                           LayerTableRecord;
                        lyrRcd.IsFrozen = true;
                    }
                }
                #endregion
                // The command commits without asking for a Regen.
                ts.Commit();
            }

        }

        #region 删除外部图层
        /// <summary>
        /// 块参照更换图层至父层
        /// </summary>
        /// <param name="acTrans">事务处理</param>
        /// <param name="parentLayerName">父层名称</param>
        /// <param name="colorName">颜色模式名</param>
        /// <param name="bref">块参照</param>
        public void BlockLayerToParentLayer(Transaction acTrans, string parentLayerName, string colorName, BlockReference bref)
        {
            // 判断图层是否冻结
            LayerTableRecord acLyrTblRec = (LayerTableRecord)acTrans.GetObject(bref.LayerId, OpenMode.ForRead);
            // The block reference's own layer record is read first. A reference on a frozen layer
            // is left untouched, both its layer and its colour.
            if (acLyrTblRec.IsFrozen == false)
            {
                // A null parent layer name means there is no target, and the reference is not
                // changed.
                if (parentLayerName!=null)
                {
                    // The layer and colour change only when the reference is not already on the
                    // parent layer, so a reference that already matches keeps its colour too.
                    if (bref.Layer != parentLayerName)
                    {
                        // Assigning Layer needs bref open for write, so callers must pass it that
                        // way. Layer is set by name, and that layer must exist in the drawing.
                        bref.Layer = parentLayerName;
                        // The colour mode strings match the keywords offered by LyrToZero. "1.随层"
                        // sets ColorIndex 256 (ByLayer), "2.图元变成灰色" sets index 8, and any other
                        // value, such as "3.原图元颜色", keeps the current colour.
                        if (colorName == "1.随层")
                        {
                            // 颜色随层
                            bref.ColorIndex = 256;
                        }
                        else if (colorName == "2.图元变成灰色")
                        {
                            // 颜色改为灰色
                            bref.ColorIndex = 8;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 块参照更换图层至“0”层
        /// </summary>
        /// <param name="acTrans">事务处理</param>
        /// <param name="parentLayerName">父层名称</param>
        /// <param name="colorName">颜色模式名</param>
        /// <param name="bref">块参照</param>
        public void BlockLayerToZeroLayer(Transaction acTrans, string parentLayerName, string colorName, BlockReference bref)
        {
            // 判断图层是否冻结
            LayerTableRecord acLyrTblRec = (LayerTableRecord)acTrans.GetObject(bref.LayerId, OpenMode.ForRead);
            // As with the parent-layer variant, a reference on a frozen layer is skipped entirely.
            if (acLyrTblRec.IsFrozen == false)
            {
                // A reference already on layer 0 is not touched, so its colour stays as it is.
                if (bref.Layer != "0")
                {
                    // Any exception from the layer or colour assignment is caught and ignored, so
                    // one object that cannot change does not stop the command.
                    try
                    {
                        bref.Layer = "0";
                        // The same two colour keywords apply: 256 for ByLayer and 8 for grey. Any
                        // other string leaves the colour unchanged.
                        if (colorName == "1.随层")
                        {
                            // 颜色随层
                            bref.ColorIndex = 256;
                        }
                        else if (colorName == "2.图元变成灰色")
                        {
                            // 颜色改为灰色
                            bref.ColorIndex = 8;
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
        /// <summary>
        /// 实体更换图层至父层
        /// </summary>
        /// <param name="acTrans">事务处理</param>
        /// <param name="parentLayerName">父层名称</param>
        /// <param name="colorName">颜色模式名</param>
        /// <param name="e">实体</param>
        public void EntityLayerToParentLayer(Transaction acTrans, string parentLayerName, string colorName, Entity e)
        {
            // 判断图层是否冻结
            LayerTableRecord acLyrTblRec = (LayerTableRecord)acTrans.GetObject(e.LayerId, OpenMode.ForRead);
            // The entity's current layer is checked first; an entity on a frozen layer keeps both
            // its layer and its colour.
            if (acLyrTblRec.IsFrozen == false)
            {
                // The parent layer name comes from the selected block reference in LyrToZero. A
                // null name leaves the entity alone.
                if (parentLayerName != null)
                {
                    // Entities already on the parent layer are skipped, so their colour is not
                    // reset either.
                    if (e.Layer != parentLayerName)
                    {
                        // Assigning Layer needs the entity open for write. The colour is updated
                        // right after, in the same way as for block references.
                        e.Layer = parentLayerName;
                        // Example: an entity on layer Walls inside a block inserted on layer
                        // Doors, with mode "2.图元变成灰色", ends up on Doors with ColorIndex 8.
                        if (colorName == "1.随层")
                        {
                            // 颜色随层
                            e.ColorIndex = 256;
                        }
                        else if (colorName == "2.图元变成灰色")
                        {
                            // 颜色改为灰色
                            e.ColorIndex = 8;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 实体更换图层至零层
        /// </summary>
        /// <param name="acTrans">事务处理</param>
        /// <param name="parentLayerName">父层名称</param>
        /// <param name="colorName">颜色模式名</param>
        /// <param name="e">实体</param>
        public void EntityLayerToZeroLayer(Transaction acTrans, string parentLayerName, string colorName, Entity e)
        {
            // 判断图层是否冻结
            LayerTableRecord acLyrTblRec = (LayerTableRecord)acTrans.GetObject(e.LayerId, OpenMode.ForRead);
            // The frozen-layer test comes before anything else, matching the other three helpers.
            if (acLyrTblRec.IsFrozen == false)
            {
                // Entities already on layer 0 are left alone, including their colour.
                if (e.Layer != "0")
                {
                    // As in the block reference variant, failures while reassigning are swallowed
                    // so the traversal can continue with the next entity.
                    try
                    {
                        e.Layer = "0";
                        // "1.随层" makes the entity take its colour from layer 0 (index 256).
                        // "2.图元变成灰色" sets index 8. Other modes keep the original colour.
                        if (colorName == "1.随层")
                        {
                            // 颜色随层
                            e.ColorIndex = 256;
                        }
                        else if (colorName == "2.图元变成灰色")
                        {
                            // 颜色改为灰色
                            e.ColorIndex = 8;
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
        /// <summary>
        /// 块（参照）内图元移动到0层或块（参照）所在图层
        /// 20210319:
        /// 1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("LyrToZero")]
        public void LyrToZero()
        {
            // Two delegate pairs are built: one pair moves contents to the block reference's
            // layer, the other to layer 0. Within each pair, the recursionTrueWithTrans delegate
            // handles nested block references and the recursionFalseWithTrans delegate handles
            // plain entities.
            BlockComFun.recursionTrueWithTrans BlockReferenceTraverse = new BlockComFun.recursionTrueWithTrans(BlockLayerToParentLayer);
            BlockComFun.recursionTrueWithTrans BlockReferenceTraverseToZeroLayer = new BlockComFun.recursionTrueWithTrans(BlockLayerToZeroLayer);
            BlockComFun.recursionFalseWithTrans EntityTraverse = new BlockComFun.recursionFalseWithTrans(EntityLayerToParentLayer);
            BlockComFun.recursionFalseWithTrans EntityTraverseToZeroLayer = new BlockComFun.recursionFalseWithTrans(EntityLayerToZeroLayer);

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor acDedit = Application.DocumentManager.MdiActiveDocument.Editor;
            // The transaction is created outside a using statement and disposed in the finally
            // block, so early returns and exceptions discard every change not yet committed.
            var acT = acCurDb.TransactionManager.StartTransaction();
            try
            {
                var blkTbl = acT.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                var acBlkTblRec = acT.GetObject(blkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                // GetSelection has no filter, so any entities can be picked. A cancelled or failed
                // selection ends the command before any keyword prompt appears.
                var selObj = acDoc.Editor.GetSelection();
                if (selObj.Status != PromptStatus.OK)
                {
                    return;
                }
                var selSet = selObj.Value;                  // 得到选择集

                // 父图层选择
                PromptKeywordOptions bkk = new PromptKeywordOptions("块（参照）内全部图元移动到以下图层： ");
                // The two target options are separate keywords. The code below compares
                // StringResult against these exact strings.
                bkk.Keywords.Add("1.移动到0层");
                bkk.Keywords.Add("2.与块（参照）图层一致");
                // The default and AllowNone are set so the user can accept the offered choice
                // without typing one.
                bkk.Keywords.Default = "1.移动到0层";
                bkk.AllowNone = true;
                // The status of this prompt is not checked. If StringResult matches neither target
                // keyword, neither branch runs and no block is changed.
                var bpo = acDedit.GetKeywords(bkk);

                // 颜色选择
                PromptKeywordOptions bkkc = new PromptKeywordOptions("块（参照）内图元颜色为： ");
                // The three colour keywords are passed straight through as colorName to the helper
                // delegates, which recognise the first two.
                bkkc.Keywords.Add("1.随层");
                bkkc.Keywords.Add("2.图元变成灰色");
                bkkc.Keywords.Add("3.原图元颜色");
                bkkc.Keywords.Default = "1.随层";
                bkkc.AllowNone = true;
                var bpoc = acDedit.GetKeywords(bkkc);

                // Counts the selected objects that are not block references, so the command can
                // tell when the selection held no block at all.
                var nonBlkCount = 0;
                foreach (SelectedObject selObject in selSet)
                {
                    // Each selected entity is opened for write, with the trailing true forcing the
                    // open on locked layers.
                    var ent = acT.GetObject(selObject.ObjectId, OpenMode.ForWrite, false, true) as Entity;
                    if (ent is BlockReference)
                    {
                        var acInsert = ent as BlockReference;
                        // The reference's own layer name becomes parentLayerName for the
                        // parent-layer helpers. The zero-layer helpers receive it but compare only
                        // against "0".
                        string objLyr = acInsert.Layer;
                        if (bpo.StringResult == "2.与块（参照）图层一致")
                        {
                            // The traversal runs over the block definition that the reference
                            // points to, not over the reference itself. Every other insert of the
                            // same block therefore shows the changed contents too.
                            BlockComFun.BlockRecursion(acT, acT.GetObject(acInsert.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord, BlockReferenceTraverse, EntityTraverse, objLyr, bpoc.StringResult);
                        }
                        else if (bpo.StringResult == "1.移动到0层")
                        {
                            // Same traversal with the layer-0 helpers. Selecting two inserts of
                            // one block walks that shared definition twice, and the second pass
                            // finds most entities already on 0.
                            BlockComFun.BlockRecursion(acT, acT.GetObject(acInsert.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord, BlockReferenceTraverseToZeroLayer, EntityTraverseToZeroLayer, objLyr, bpoc.StringResult);
                        }
                    }
                    else
                    {
                        nonBlkCount++;
                    }
                }
                // Example: three lines selected gives a count of 3, equal to the selection size,
                // so the alert appears. Two lines and one block give 2 of 3, and no alert appears.
                if (nonBlkCount == selSet.Count)
                {
                    Application.ShowAlertDialog("所选对象中没有块");
                }

                // 提交事务处理
                acT.Commit();
                // The commit runs whether or not any block was found, followed by a Regen so the
                // changed block contents are redrawn.
                acDoc.Editor.Regen();
            }
            finally
            {
                // Dispose after Commit only releases the transaction. On the early-return path it
                // also discards the uncommitted changes.
                acT?.Dispose();
            }
        }
        #endregion

        #region 图层列表
        /// <summary>
        ///  展开CAD对话框获取图层列表
        ///  可选择多图框下图层
        ///
        /// </summary>
        [CommandMethod("SelLyrUI")]
        public void SelectLyrUI()
        {
            // Works like the first half of RplLyr: one dialog picks layers, then the entities on
            // those layers are either highlighted or written to a new DWG file.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 获取图层

                // Every layer in the table is offered, in table order, regardless of its frozen,
                // off or locked state.
                var tmptLyrs = new List<LayerModel>();
                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                foreach (var item in layerTable)
                {
                    var lyr = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    tmptLyrs.Add(new LayerModel { Name = lyr.Name });
                }

                #endregion

                #region 图层列表界面

                var tmptLyrControl = new LayerOpControl();
                tmptLyrControl.listModel.LayerList =
                   new ObservableCollection<LayerModel>(tmptLyrs);

                // Only the confirm button and the pick-from-drawing option remain available; the
                // apply button is hidden.
                tmptLyrControl.BtnApplication.Visibility = System.Windows.Visibility.Hidden;
                tmptLyrControl.originalSource =
                        tmptLyrControl.listModel.LayerList;
                tmptLyrControl.OpName.Text = "图层列表";
                Application.ShowModalWindow(tmptLyrControl.window);

                #endregion

                #region 获取选择过滤的图层

                List<string> actLyrs = new List<string>();
                // When the user picked from the drawing, the filter names are the layers of the
                // box-selected entities instead of the list rows.
                if (tmptLyrControl.boxSelected)
                {
                    var boxEnts =
                        CommonFunction.PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId entId in boxEnts)
                    {
                        var ent = (Entity)ts.GetObject(entId, OpenMode.ForRead);
                        actLyrs.Add(ent.Layer);
                    }
                }
                else
                {
                    // On the list path an unconfirmed dialog ends the command before any entity is
                    // searched.
                    if (!tmptLyrControl.btnClicked)
                    {
                        return;
                    }
                    foreach (var item in tmptLyrControl.LayerListView.SelectedItems)
                    {
                        var RplLyr = item as LayerModel;
                        actLyrs.Add(RplLyr.Name);
                    }
                }

                #endregion

                #region 按图层过滤绘图控制面板

                // Only the current space is searched, so entities in other layouts are not
                // collected.
                var blockTable = ts.GetObject(db.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                List<ObjectId> objectIds = new List<ObjectId>();
                // SelectLayer is handed to BlockRecursion as the test, and it adds ids whose
                // entity layer appears in actLyrs.
                BlockComFun.BlockRecursion(ts, blockTable, SelectLayer, actLyrs, ref objectIds);
                // With no matching entity the command ends silently. Nothing was opened for write,
                // so the uncommitted transaction loses nothing.
                if (objectIds.Count > 0)
                {
                    // Each keyword has a local name and a global name. The global name of the
                    // first keyword, "高亮", is the default, and the comparison below uses it.
                    PromptKeywordOptions pko = new PromptKeywordOptions("\n操作[高亮(1)/导出DWG文件(2)]<1>");
                    pko.Keywords.Add("高亮", "1高亮");
                    pko.Keywords.Add("导出DWG文件", "2导出DWG文件");

                    pko.Keywords.Default = pko.Keywords[0].GlobalName;
                    pko.AllowNone = true;
                    PromptResult pkr2 = doc.Editor.GetKeywords(pko);
                    // A cancelled keyword prompt ends the command before any highlighting or
                    // export.
                    if (pkr2.Status != PromptStatus.OK)
                    {
                        return;
                    }
                    // Any result other than the highlight keyword falls through to the export
                    // branch.
                    if (pkr2.StringResult == "高亮")
                    {
                        // Passes the collected ids to the editor's object selection, so the
                        // matching entities show up as selected in the current space.
                        Autodesk.AutoCAD.Internal.Utils.SelectObjects(objectIds.ToArray());
                    }
                    else
                    {
                        ObjectIdCollection ids = new ObjectIdCollection(objectIds.ToArray());
                        // A WinForms save dialog chooses the destination; .dwg is the default
                        // extension, and the filter also allows all files.
                        SaveFileDialog ofd = new SaveFileDialog();

                        //设置文件类型 
                        ofd.Filter = "CAD文件(*.dwg)|*.dwg|所有文件(*.*)|*.*";
                        //保存文件路径
                        ofd.DefaultExt = ".dwg";
                        //设置对话框标题
                        ofd.Title = "保存DWG文件";
                        //按下确定选择的按钮
                        if (ofd.ShowDialog() == DialogResult.OK)
                        {
                            // path stays empty until SaveAs has run, so the File.Exists check
                            // below opens nothing unless a file was actually written.
                            string path = "";
                            // The new Database is built with default drawing content and is not
                            // tied to an open document. It is disposed when this block ends, after
                            // it has been saved.
                            using (var db2 = new Database(true, false))
                            {
                                using (var ts2 = db2.TransactionManager.StartTransaction())
                                {
                                    var idMap = new IdMapping();
                                    // WblockCloneObjects copies the collected entities into the
                                    // new database's current space. DuplicateRecordCloning.Replace
                                    // lets the incoming copies of referenced records, such as
                                    // layers, replace same-named ones in the new drawing.
                                    doc.Database.WblockCloneObjects(ids, db2.CurrentSpaceId,
                                          idMap,
                                        DuplicateRecordCloning.Replace, false);

                                    // The new drawing's current text style is opened for write so
                                    // its font can be replaced.
                                    TextStyleTableRecord acTextSt =
                                          ts2.GetObject(db2.Textstyle, OpenMode.ForWrite, false, true) as
                                              TextStyleTableRecord;

                                    FontDescriptor oldFont = acTextSt.Font;
                                    // Only the typeface name changes to Arial. Bold, italic,
                                    // character set and pitch-and-family are carried over from the
                                    // old font descriptor.
                                    FontDescriptor newFont =
                                          new FontDescriptor("Arial",
                                              oldFont.Bold, oldFont.Italic,
                                              oldFont.CharacterSet,
                                              oldFont.PitchAndFamily);
                                    acTextSt.Font = newFont;
                                    //****下述代码禁止布局自动创建视窗
                                    DotNetARX.Preferences.Display.LayoutCreateViewport =
                                           false;
                                  
                                    // Commit comes before SaveAs so the cloned entities and the
                                    // font change are part of the file written.
                                    ts2.Commit();
                                    // The file is written in the current DWG format to the path
                                    // chosen in the dialog.
                                    db2.SaveAs(ofd.FileName, DwgVersion.Current);
                                    path = ofd.FileName;
                                }
                            }
                            // The new document is opened only after db2 has been disposed, so the
                            // file is no longer held by that database.
                            var dm = Application.DocumentManager;
                            if (System.IO.File.Exists(path))
                            {
                                // The false argument opens the saved drawing for editing rather
                                // than read-only, and the next line makes it the active document.
                                Document newDoc = dm.Open(path, false);
                                dm.MdiActiveDocument = newDoc;
                            }
                        }
                    }
                   
                }

                #endregion
            }
        }
        #endregion

        #region 解锁图层
        /// <summary>
        /// 解锁图层
        /// 20210310：
        /// 1.新界面
        ///   1.1图层列表界面
        ///   1.2搜索
        ///   1.3复选
        ///   1.4框选
        ///   1.5列表前的序号从1开始
        ///   1.6判断当前图层是否有在列表中，有的话变红
        /// 20210319:
        /// 1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("UnLockLyr")]
        public void UnLockLyr()
        {
            // Follows the shared list-dialog flow with the drawing-pick option enabled, and
            // reports how many unlock operations ran.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var lockedLyrs = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // Only locked layers are candidates in the list.
                    if (layer.IsLocked)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        lockedLyrs.Add(layerModel);
                    }
                }

                // When nothing is locked the command shows an alert and stops.
                if (lockedLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可解锁图层！");
                    return;
                }
                var validLyrControl = new LayerOpControl();

                validLyrControl.listModel.LayerList =
                    new ObservableCollection<LayerModel>(lockedLyrs);
                validLyrControl.layerOpEnum = LayerOpEnum.UnLocked;
                validLyrControl.originalSource =
                        validLyrControl.listModel.LayerList;
                validLyrControl.OpName.Text = "可解锁图层";
                Application.ShowModalWindow(validLyrControl.window);

                // Counts each unlock assignment rather than distinct layers. Three box-selected
                // entities on one layer add 3, and an entity on an unlocked layer adds 1 as well.
                int unLockedLyrs = 0;
                // The box path unlocks the layer of every selected entity, whether or not that
                // layer was in the list.
                if (validLyrControl.boxSelected)
                {
                    var boxEnts =
                        CommonFunction.PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId entId in boxEnts)
                    {
                        var obj = (Entity)ts.GetObject(entId, OpenMode.ForRead);
                        var layerRcd =
                          ts.GetObject(obj.LayerId, OpenMode.ForWrite, false, true) as LayerTableRecord;

                        layerRcd.IsLocked = false;
                        unLockedLyrs++;
                    }
                }
                else
                {
                    // The list path needs a confirmed dialog; otherwise the command returns
                    // without committing.
                    if (!validLyrControl.btnClicked)
                    {
                        return;
                    }
                    foreach (var item in validLyrControl.LayerListView.SelectedItems)
                    {
                        var itemLayer = item as LayerModel;
                        var lyrRcd =
                           ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                           LayerTableRecord;
                        lyrRcd.IsLocked = false;
                        unLockedLyrs++;
                    }
                }

                #endregion

                // The commit precedes the message, and no message appears when nothing was
                // unlocked. No Regen is requested.
                ts.Commit();
                if (unLockedLyrs > 0)
                {
                    doc.Editor.WriteMessage(string.Format("成功解锁{0}个图层！", unLockedLyrs));
                }
            }

        }

        /// <summary>
        /// 解冻图层（20210310新界面）
        /// 20210319：
        /// 1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("UnFreezeLyr")]
        public void UnFreezeLyr()
        {
            // Same flow as the other list commands, limited to the list path because the
            // drawing-pick button is hidden.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var unFrzLayers = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // Only frozen layers are listed. The current layer cannot be frozen, so it
                    // never appears here.
                    if (layer.IsFrozen)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        unFrzLayers.Add(layerModel);
                    }
                }
                // When no layer is frozen, the command shows an alert and opens no dialog.
                if (unFrzLayers.Count == 0)
                {
                    Application.ShowAlertDialog("无可解冻图层！");
                    return;
                }

                var validLyrControl = new LayerOpControl();

                validLyrControl.listModel.LayerList =
                    new ObservableCollection<LayerModel>(unFrzLayers);

                // With the pick button hidden, entities on frozen layers cannot be chosen from the
                // drawing, and only the list selection is used.
                validLyrControl.BtnSelFrmDwg.Visibility = System.Windows.Visibility.Hidden;
                validLyrControl.layerOpEnum = LayerOpEnum.UnFreeze;
                validLyrControl.originalSource =
                        validLyrControl.listModel.LayerList;
                validLyrControl.OpName.Text = "可解冻图层";
                Application.ShowModalWindow(validLyrControl.window);
                
                // An unconfirmed dialog ends the command and discards nothing, since no layer has
                // been opened for write yet.
                if (!validLyrControl.btnClicked)
                {
                    return;
                }
                foreach (var item in validLyrControl.LayerListView.SelectedItems)
                {
                    var itemLayer = item as LayerModel;
                    var lyrRcd =
                       ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                       LayerTableRecord;
                    // Each selected layer is thawed. Its on/off and lock state are left as they
                    // were.
                    lyrRcd.IsFrozen = false;
                }

                #endregion
                ts.Commit();
            }
            // Regen runs after the transaction is disposed so the thawed layers' entities are
            // regenerated and drawn.
            doc.Editor.Regen();
        }

        /// <summary>
        /// 图层关闭20210310新界面
        /// 20210319：
        /// 1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("CloseLyr")]
        public void CloseLyr()
        {
            // Switches layers off through the list dialog or through the layers of box-selected
            // entities.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var closeLyrs = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // Every layer that is on is listed, including the current layer; unlike
                    // freezing, this command does not exclude it.
                    if (!layer.IsOff)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        closeLyrs.Add(layerModel);
                    }
                }

                // When every layer is already off, the command shows an alert and stops.
                if (closeLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可关闭图层！");
                    return;
                }

                var closeLyrControl = new LayerOpControl();

                closeLyrControl.listModel.LayerList =
                    new ObservableCollection<LayerModel>(closeLyrs);
                closeLyrControl.layerOpEnum = LayerOpEnum.Close;
                closeLyrControl.originalSource =
                        closeLyrControl.listModel.LayerList;
                closeLyrControl.OpName.Text = "可关闭图层";
                Application.ShowModalWindow(closeLyrControl.window);
                // The box path turns off the layer of each selected entity, even one that was not
                // in the list.
                if (closeLyrControl.boxSelected)
                {
                    var boxEnts =
                        CommonFunction.PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId entId in boxEnts)
                    {
                        var obj = (Entity)ts.GetObject(entId, OpenMode.ForRead);
                        var layerRcd =
                          ts.GetObject(obj.LayerId, OpenMode.ForWrite, false, true) as LayerTableRecord;
                       
                        layerRcd.IsOff = true;
                    }
                }
                else
                {
                    // On the list path an unconfirmed dialog ends the command without changes.
                    if (!closeLyrControl.btnClicked)
                    {
                        return;
                    }

                    foreach (var item in closeLyrControl.LayerListView.SelectedItems)
                    {
                        var itemLayer = item as LayerModel;
                        var lyrRcd =
                           ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                           LayerTableRecord;
                        lyrRcd.IsOff = true;
                    }
                }

                #endregion
                // Commits without asking for a Regen.
                ts.Commit();
            }
            
        }

        /// <summary>
        /// 图层隔离（20210310新界面）
        /// </summary>
        [CommandMethod("IsolateLyr")]
        public void IsolateLyr()
        {
            // Despite the name, this isolation keeps every layer visible and instead locks every
            // layer except the one picked.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // One entity is picked; its layer is the one kept unlocked.
                var entLyr =
                    CommonFunction.PromptComFun.GetPromptEntity(doc.Editor, "请选择要隔离的图层上的实体", true,
                        "", null, ts);
                if (entLyr == null)
                {
                    return;
                }

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                var curLayerRcd =
                    ts.GetObject(entLyr.LayerId, OpenMode.ForWrite, false, true) as
                        LayerTableRecord;
                // Every other layer is opened for write and locked, including the current layer if
                // it differs. The picked layer's own lock state is not changed.
                foreach (var item in layerTable)
                {
                    if (item != curLayerRcd.ObjectId)
                    {
                        var layer =
                            ts.GetObject(item, OpenMode.ForWrite, false, true) as
                                LayerTableRecord;
                        layer.IsLocked = true;
                    }
                }

                // The message is written before the commit, but both happen in the same command,
                // so the user sees them together.
                doc.Editor.WriteMessage("图层【" + entLyr.Layer + "】隔离成功！");
                ts.Commit();
            }
        }

        /// <summary>
        /// 打开所有图层（20210310新界面*不需要）
        /// </summary>
        [CommandMethod("OpenAllLyr")]
        public void OpenAllLyr()
        {
            // Unlike OpenLyr, this command shows no dialog and applies to every layer at once.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                // The names are collected only to decide whether to proceed. If no layer is off,
                // the command stops even when some layers are frozen.
                var offLyrs = new List<string>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    if (layer.IsOff)
                    {
                        offLyrs.Add(layer.Name);
                    }
                }

                // Example: layers on but frozen and none off gives an empty list, so the alert
                // appears and nothing is thawed.
                if (offLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可打开图层！");
                    return;
                }

                // The second pass opens every layer for write, thaws it if frozen and turns it on,
                // so all layers end up visible.
                foreach (var item in layerTable)
                {
                    var lyrRcd =
                         ts.GetObject(item, OpenMode.ForWrite, false, true) as LayerTableRecord;
                    if (lyrRcd.IsFrozen)
                    {
                        lyrRcd.IsFrozen = false;
                    }
                    lyrRcd.IsOff = false;
                }
                ts.Commit();
            }
            // Regen after the transaction is disposed shows the entities of all reopened layers.
            doc.Editor.Regen();
        }

        /// <summary>
        /// 解锁所有图层（20210310新界面*不需要）
        /// </summary>
        [CommandMethod("UnLockAllLyr")]
        public void UnLockAllLyr()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                // As with the off check above, the list only decides whether any layer is locked.
                var lockedLyrs = new List<string>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    if (layer.IsLocked)
                    {
                        lockedLyrs.Add(layer.Name);
                    }
                }

                // With no locked layer, the command shows an alert and returns.
                if (lockedLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可解锁图层！");
                    return;
                }

                // Every layer is opened for write and unlocked, including ones that were already
                // unlocked.
                foreach (var item in layerTable)
                {
                    var lyrRcd =
                         ts.GetObject(item, OpenMode.ForWrite, false, true) as LayerTableRecord;

                    lyrRcd.IsLocked = false;
                }
                // The message is written before Commit, within the same transaction block.
                doc.Editor.WriteMessage("已解锁所有图层！\n");
                ts.Commit();
            }
            
        }

        /// <summary>
        /// 解冻所有图层（20210310新界面*不需要）
        /// </summary>
        [CommandMethod("UnFreezeAllLyr")]
        public void UnFreezeAllLyr()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                // Collects frozen layer names only to decide whether there is anything to thaw.
                var frzLyrs = new List<string>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    if (layer.IsFrozen)
                    {
                        frzLyrs.Add(layer.Name);
                    }
                }

                // With no frozen layer the command stops after an alert.
                if (frzLyrs.Count == 0)
                {
                    Application.ShowAlertDialog("无可解冻图层！");
                    return;
                }


                foreach (var item in layerTable)
                {
                    var lyrRcd =
                         ts.GetObject(item, OpenMode.ForWrite, false, true) as LayerTableRecord;
                    // The current layer is skipped. It cannot be frozen, so skipping it leaves
                    // nothing frozen behind.
                    if (lyrRcd.ObjectId != db.Clayer)
                    {
                        lyrRcd.IsFrozen = false;
                    }
                }
                ts.Commit();
            }
            // Regen after the commit makes the thawed layers' entities reappear.
            doc.Editor.Regen();
        }

        /// <summary>
        /// 冻结其他图层（20210310新界面*不需要）
        /// </summary>
        [CommandMethod("FreezeOtherLyr")]
        public void FreezeOtherLyr()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                // The picked entity's layer is the one layer kept unfrozen, along with the current
                // layer.
                var entLyr =
                    CommonFunction.PromptComFun.GetPromptEntity(doc.Editor, "请选择不冻结的图层上的实体", true,
                        "", null, ts);
                if (entLyr == null)
                {
                    return;
                }

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
                var curLayerRcd =
                    ts.GetObject(entLyr.LayerId, OpenMode.ForWrite, false, true) as
                        LayerTableRecord;
                // Each layer is opened for write before the test, so even layers that stay
                // unchanged are opened for write.
                foreach (var item in layerTable)
                {
                    var layer =
                        ts.GetObject(item, OpenMode.ForWrite, false, true) as
                            LayerTableRecord;
                    // A layer is frozen only if it is not the picked layer, not the current layer
                    // and not already frozen. Example: with 0 current, A picked, B thawed and C
                    // frozen, only B is frozen.
                    if (item != curLayerRcd.ObjectId &&
                        layer.ObjectId != db.Clayer && !layer.IsFrozen)
                    {
                        layer.IsFrozen = true;
                    }
                }

                // The message names the layer kept visible. It is written before the commit of the
                // same transaction.
                doc.Editor.WriteMessage("已冻结除【" + entLyr.Layer + "】之外的图层！");
                ts.Commit();
            }
        }

        /// <summary>
        /// 锁定图层（20210310新界面）
        /// 20210319：
        /// 1.列表展示的顺序按照图层序生成顺序而非拼音字母
        /// </summary>
        [CommandMethod("LockLyr")]
        public void LockLyr()
        {
            // Locks layers through the list dialog or through the layers of box-selected entities.
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            using (Transaction ts = db.TransactionManager.StartTransaction())
            {
                #region 图层列表有关操作

                var layerTable = ts.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;

                var lockLayers = new List<LayerModel>();
                foreach (var item in layerTable)
                {
                    var layer = ts.GetObject(item, OpenMode.ForRead) as LayerTableRecord;
                    // Only unlocked layers are offered, including the current layer.
                    if (!layer.IsLocked)
                    {
                        var layerModel = new LayerModel
                        {
                            Name = layer.Name,
                        };

                        lockLayers.Add(layerModel);
                    }
                }
                // When every layer is already locked, the command shows an alert and stops.
                if (lockLayers.Count == 0)
                {
                    Application.ShowAlertDialog("无可锁定图层！");
                    return;
                }

                var validLyrControl = new LayerOpControl();

                validLyrControl.listModel.LayerList =
                   new ObservableCollection<LayerModel>(lockLayers);

                // The control is given the lock operation; the drawing-pick option remains
                // available.
                validLyrControl.layerOpEnum = LayerOpEnum.Locked;
                validLyrControl.originalSource =
                        validLyrControl.listModel.LayerList;
                validLyrControl.OpName.Text = "可锁定图层";
                Application.ShowModalWindow(validLyrControl.window);
                
                // The box path locks the layer of every selected entity. An entity on an already
                // locked layer just sets the flag again.
                if (validLyrControl.boxSelected)
                {
                    var boxEnts =
                        CommonFunction.PromptComFun.BoxSelect(doc.Editor);
                    foreach (ObjectId entId in boxEnts)
                    {
                        var obj = (Entity)ts.GetObject(entId, OpenMode.ForRead);
                        var layerRcd =
                          ts.GetObject(obj.LayerId, OpenMode.ForWrite, false, true) as LayerTableRecord;
                      
                        layerRcd.IsLocked = true;
                    }
                }
                else
                {
                    // On the list path an unconfirmed dialog ends the command without saving.
                    if (!validLyrControl.btnClicked)
                    {
                        return;
                    }
                    foreach (var item in validLyrControl.LayerListView.SelectedItems)
                    {
                        var itemLayer = item as LayerModel;
                        var lyrRcd =
                           ts.GetObject(layerTable[itemLayer.Name.ToString()], OpenMode.ForWrite, false, true) as
                           LayerTableRecord;

                        // Each selected row's layer is locked by looking up its name in the layer
                        // table.
                        lyrRcd.IsLocked = true;
                    }
                }

                #endregion
                // Commits the lock flags; no Regen is requested.
                ts.Commit();
            }
        }
        #endregion
        /// <summary>
        /// 条件选择图层
        /// </summary>
        /// <param name="e"></param>
        /// <param name="lyrs"></param>
        /// <param name="col"></param>
        public void SelectLayer(Entity e, List<string> lyrs, ref List<ObjectId> col)
        {
            // The test compares whole layer names with the list's default string equality, which
            // is exact and case-sensitive. Example: with lyrs ["A","B"], an entity on A is added
            // and one on C is not. Duplicate names in lyrs add nothing extra, and col is only
            // appended to, so ids from earlier calls are kept.
            if (lyrs.Contains(e.Layer))
            {
                col.Add(e.ObjectId);
            }
        }
    }
}
