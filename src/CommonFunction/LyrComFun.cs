/*
 * Provides layer helpers that work inside a transaction the caller has open. LyrFilter builds an
 * OR selection filter over the named layers, optionally unlocking each locked one along the way,
 * and selects all matching entities into the ref selection set through
 * PromptComFun.GetSelectionSet. CreateNewLayerIfNotExist adds a layer record only when no layer of
 * that name exists. Changes from either method take effect only when the caller commits the
 * transaction.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

using DbText = Autodesk.AutoCAD.DatabaseServices.DBText;
using System.Collections.Generic;


namespace ObraRix.CommonFunction
{
    /// <summary>
    /// 图层相关操作
    /// </summary>
    public class LyrComFun
    {
        /// <summary>
        /// 过滤图层
        /// </summary>
        /// <param name="lyrs">指定过滤的图层名字</param>
        /// <param name="unLock">是否解锁</param>
        public static void LyrFilter(Document acDoc, Transaction acTrans, List<string> lyrs,bool unLock, ref SelectionSet selSet)
        {
            // 创建过滤器
            TypedValue[] acTypValAry = new TypedValue[lyrs.Count + 2];
            // The filter needs the -4 "<or" opener, one layer-name entry per layer and the "or>"
            // closer, hence Count+2 slots; an empty list gives an OR group with nothing inside.
            acTypValAry.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Operator, "<or"), 0);
            LayerTable layerTable = acTrans.GetObject(acDoc.Database.LayerTableId, OpenMode.ForRead) as LayerTable;

            for (int i = 0; i < lyrs.Count; i++)
            {
                // The layer table indexer throws for a name not in the drawing, so every entry in
                // lyrs must already exist.
                LayerTableRecord layerTableRecord = layerTable[lyrs[i]].GetObject(OpenMode.ForRead) as LayerTableRecord;
                if (unLock)
                {
                    if (layerTableRecord.IsLocked)
                    {
                        // UpgradeOpen switches the record from read to write before IsLocked is
                        // changed; unlocking allows entities on that layer to be modified.
                        layerTableRecord.UpgradeOpen();
                        layerTableRecord.IsLocked = false;
                    }
                }

                // The filter uses the record's stored name rather than the list text, so it
                // carries the layer's own spelling.
                acTypValAry.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.LayerName, layerTableRecord.Name), i + 1);
            }

            acTypValAry.SetValue(new Autodesk.AutoCAD.DatabaseServices.TypedValue((int)DxfCode.Operator, "or>"), lyrs.Count + 1);

            // 生成选择集
            selSet = PromptComFun.GetSelectionSet(acDoc.Editor, SelTypeEnum.SelectAll, null, acTypValAry);
        }


        /// <summary>
        /// 当图层不存在时创建新的图层
        /// </summary>
        /// <param name="acDb">当前CAD数据库</param>
        /// <param name="acTrans">事务</param>
        /// <param name="layerName">图层名称</param>
        public static void CreateNewLayerIfNotExist(Database acDb, Transaction acTrans, string layerName)
        {
            //打开图层面板
            LayerTable lyt = acTrans.GetObject(acDb.LayerTableId, OpenMode.ForWrite, false, true) as LayerTable;
            //新建图层
            LayerTableRecord ltr = new LayerTableRecord();
            if (!(lyt.Has(layerName)))
            {
                //为新建的图层命名
                ltr.Name = layerName;
                //添加新图层到图层表
                lyt.Add(ltr);
                // AddNewlyCreatedDBObject registers the new record with the transaction, so it is
                // committed or rolled back along with it.
                acTrans.AddNewlyCreatedDBObject(ltr, true);
            }
        }
    }
}
