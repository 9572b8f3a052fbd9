/*
 * Walks AutoCAD block definitions depth-first and hands their entities to caller-supplied
 * delegates. It also offers helpers that filter entities by DXF class name or by property values
 * read through reflection, read Properties-palette values, fully explode nested references, add
 * definitions or model-space entities, and build renamed copies of definitions that hold text.
 * Each BlockRecursion overload iterates a BlockTableRecord and, on meeting a BlockReference, opens
 * that reference's definition and calls itself, so the delegates see entities at every nesting
 * depth; some overloads also hand each reference to a callback before descending. Lists,
 * dictionaries and sums are passed in, often by ref, and the whole recursion fills the caller's
 * own instance. The walkers run inside a transaction the caller has already started and never
 * commit it, while the instance fields used by BlockTotallyExplode keep their contents between
 * calls on the same object.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcGe = Autodesk.AutoCAD.Geometry;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using System.Reflection;
using System.Linq;
using System;
using System.Runtime.InteropServices;
using ObraRix.Forms;
using System.Management.Instrumentation;
using System.Text.RegularExpressions;

namespace ObraRix.CommonFunction
{
    /// <summary>
    /// Mixes static walkers with a few instance members; only BlockTotallyExplode reads or writes
    /// the instance fields, and the other instance methods use this only to recurse or to add a
    /// block table record.
    /// </summary>
    public class BlockComFun
    {
        /// <summary>
        /// Holds the pieces of every reference exploded by BlockTotallyExplode, keyed by visit
        /// order; it is never cleared, so repeated calls on one instance keep adding to it and each
        /// call returns the whole dictionary.
        /// </summary>
        private Dictionary<int, DBObjectCollection> dicExplodeBlocks = new Dictionary<int, DBObjectCollection>();
        /// <summary>
        /// Next key for dicExplodeBlocks; it is post-incremented for each exploded reference, so
        /// keys run 0, 1, 2 and so on across all calls on this instance.
        /// </summary>
        private int indexBlockRef = 0;

        /// <summary>
        /// Callback signatures for the generic walkers: the recursionTrue kinds receive each block
        /// reference before its definition is entered, and the recursionFalse kinds receive each
        /// entity that is not a reference.
        /// </summary>
        public delegate void recursionTrue(Transaction acTrans, BlockReference e);
        public delegate void recursionTrueWithTrans(Transaction acTrans, string parentLayerName, string colorName, BlockReference e);
        public delegate void recursionFalse(AcDb.Entity e);
        public delegate void recursionFalseWithTrans(Transaction acTrans, string parentLayerName, string colorName, AcDb.Entity e);
        /// <summary>
        /// Receives the caller's result list, one non-reference entity and the filter string; the
        /// callback decides whether to add the entity.
        /// </summary>
        public delegate void recursionFilterText(List<AcDb.Entity> entities, AcDb.Entity e, string filterText);
        /// <summary>
        /// For each entity in btr, a block reference goes first to funcA and then its definition is
        /// walked with the same callbacks; anything else goes to funcB. A definition referenced
        /// several times is walked once per reference, so funcB can see the same entity more than
        /// once. A null btr does nothing.
        /// </summary>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, recursionTrue funcA, recursionFalse funcB)
        {
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    // Opened for write with openErased false and forceOpenOnLockedLayer true, so
                    // the callbacks can change entities that sit on locked layers.
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            BlockReference br = ent as BlockReference;
                            // funcA runs before br.BlockTableRecord is read, so if funcA changes
                            // the reference's definition, the walk follows the new definition.
                            funcA(acTrans, br);
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acTrans, btrBlkRef, funcA, funcB);
                            }
                        }
                        else
                        {
                            funcB(ent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Circle-tally callback: it gets one entity, the per-layer dictionary of counts by
        /// diameter, the circle list, the insertion point of the enclosing reference and the layer
        /// name supplied by the caller.
        /// </summary>
        public delegate void SumCircleDel(Entity entity, ref Dictionary<string, Dictionary<double, int>> lyrDetails, List<Circle> circles, Point3d blkOrigin, string lyrName);

        /// <summary>
        /// 递归块，统计圆，传入块参照的插入点
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="func"></param>
        /// <param name="lyrDetails"></param>
        /// <param name="circles"></param>
        /// <param name="blkBasePt"></param>
        /// <param name="lyrName"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, SumCircleDel func, ref Dictionary<string, Dictionary<double, int>> lyrDetails, List<Circle> circles, Point3d blkBasePt, string lyrName)
        {
            // Read-only walk for counting circles. The tally dictionary is passed by ref through
            // every level, so all counts land in the caller's instance. Top-level entities receive
            // the blkBasePt the caller passes. Entities inside a nested definition receive the
            // Position of the reference that led into that definition, in its owner's coordinates,
            // not a point composed through all outer references.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            BlockReference br = ent as BlockReference;
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                // lyrName is passed on unchanged, so the layer of a nested
                                // reference never replaces it.
                                BlockRecursion(acTrans, btrBlkRef, func, ref lyrDetails, circles, br.Position, lyrName);
                            }
                        }
                        else
                        {
                            func(ent, ref lyrDetails, circles, blkBasePt, lyrName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 递归模块  找到想要的图块、块中的块、偏转角等
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="funcA"></param>
        /// <param name="funcB"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, recursionTrueWithTrans funcA, recursionFalseWithTrans funcB, string parentLayerName, string colorName)
        {
            // Same shape as the first walker, but parentLayerName and colorName reach both
            // callbacks unchanged at every depth; nothing here derives them from the reference
            // being entered.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            BlockReference br = ent as BlockReference;
                            funcA(acTrans, parentLayerName, colorName, br);
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acTrans, btrBlkRef, funcA, funcB, parentLayerName, colorName);
                            }
                        }
                        else
                        {
                            funcB(acTrans, parentLayerName, colorName, ent);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback that may append strings taken from an entity to txts, given the layer names the
        /// caller wants.
        /// </summary>
        public delegate void GetTxtStrDel(List<string> txts, Entity e, List<string> lyrNames);

        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, List<string> lyrNames, GetTxtStrDel func, List<string> txts)
        {
            // Gathers strings through func from every non-reference entity at any depth; block
            // references themselves are never passed to func, only entered.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            ObjectId blkRefId = ent.ObjectId;
                            BlockReference br = ent as BlockReference;
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acTrans, btrBlkRef, lyrNames, func, txts);
                            }
                        }
                        else
                        {
                            func(txts, ent, lyrNames);
                        }
                    }
                }
            }
        }

        //获取筛选后实体列表
        public static List<Entity> EntityFilter(Transaction acTrans, BlockTableRecord btr, string dxfName)
        {
            // Looks only at the direct members of btr and does not enter nested definitions. Each
            // id's DXF class name is compared exactly and case-sensitively, for example "LINE" or
            // "CIRCLE", and the matches are returned open for read in btr's order. A null btr
            // gives an empty list.
            List<Entity> ents = new List<Entity>();

            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForRead);
                    if(id.ObjectClass.DxfName==dxfName)
                    {
                        ents.Add(ent);
                    }
                }
            }
            return ents;
        }

        /// <summary>
        /// 筛选获取图元
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="dxfName"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <param name="ignoreValue">需要忽略属性值</param>
        /// <returns>返回选择集</returns>
        public static List<Entity> EntityFilter(Transaction acTrans, BlockTableRecord btr, string dxfName, string propertyName, string propertyValue, bool ignoreValue)
        {
            // Keeps entities of the given DXF class whose reflected property, turned into a string
            // with Convert.ToString, equals propertyValue exactly. For example, propertyName
            // "Layer" with "0" keeps entities on layer 0. When propertyValue is null, ignoreValue
            // true keeps every entity of the class that has the property, and false keeps none.
            List<Entity> ents = new List<Entity>();
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true); // OpenMode.ForRead 不能添加图层等
                    if (id.ObjectClass.DxfName == dxfName)
                    {
                        Type type = ent.GetType();
                        // Looked up by exact public property name on the entity's runtime type.
                        // When the property is missing, an alert is shown for that entity and the
                        // entity is skipped, so many such entities produce many alerts.
                        PropertyInfo property = type.GetProperty(propertyName);
                        if (property == null)
                        {
                            Application.ShowAlertDialog("所选图元没有你设定的属性");
                        }
                        else
                        {
                            if (propertyValue != null)
                            {
                                object value = property.GetValue(ent, null);
                                string val = Convert.ToString(value);
                                if (val == propertyValue)
                                {
                                    ents.Add(ent);
                                }
                            }
                            else if (propertyValue == null && !ignoreValue)
                            {
                                continue;
                            }
                            else if (propertyValue == null && ignoreValue)
                            {
                                ents.Add(ent);
                            }
                        }
                    }
                }
            }
            return ents;
        }
        public static List<Entity> EntityFilter(Transaction acTrans, BlockTableRecord btr, string dxfName, Dictionary<string, string> properties, bool ignoreValue)
        {
            // Keeps an entity only when the number of satisfied keys equals the number of keys. A
            // key counts when its converted value equals the expected string, or when its expected
            // value is null and ignoreValue is true. A missing property, or a null expectation
            // with ignoreValue false, leaves that key uncounted and so rejects the entity. An
            // empty dictionary gives 0 == 0 and keeps every entity of the class; a null dictionary
            // keeps them all only when ignoreValue is true.
            List<Entity> ents = new List<Entity>();
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true); // OpenMode.ForRead 不能添加图层等
                    if (id.ObjectClass.DxfName == dxfName)
                    {
                        if (properties != null)
                        {
                            Type type = ent.GetType();
                            List<string> pKeyList = new List<string>(properties.Keys);
                            int matchCnt = 0;
                            foreach (string pKey in pKeyList)
                            {
                                PropertyInfo property = type.GetProperty(pKey);
                                if (property == null)
                                {
                                    Application.ShowAlertDialog("所选图元没有你设定的属性");
                                }
                                else
                                {
                                    if (properties[pKey] != null)
                                    {
                                        object value = property.GetValue(ent, null);
                                        string val = Convert.ToString(value);
                                        if (val == properties[pKey])
                                        {
                                            matchCnt++;
                                        }
                                    }
                                    else if (properties[pKey] == null && !ignoreValue)
                                    {
                                        continue;
                                    }
                                    else if (properties[pKey] == null && ignoreValue)
                                    {
                                        matchCnt++;
                                    }
                                }
                            }
                            // Example: with {Layer: "A", ColorIndex: "1"}, an entity on layer A
                            // with colour index 3 reaches matchCnt 1, which is not 2, so it is
                            // left out.
                            if (matchCnt == pKeyList.Count)
                            {
                                ents.Add(ent);
                            }
                        }
                        else if (properties == null && ignoreValue)
                        {
                            ents.Add(ent);
                        }
                    }
                }
            }
            return ents;
        }

        /// <summary>
        /// 筛选指定属性列表（目前获取OPM图元）
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static IDictionary<string, object> GetOPMProperties(ObjectId id)
        {
            // Reads the values the Properties palette exposes for one object through AutoCAD's
            // internal PropertyInspector API. Each value is stored under the property's display
            // name, and properties whose GetValue fails or yields null are left out. When no
            // IUnknown pointer can be obtained, the result is an empty dictionary.
            Dictionary<string, object> res = new Dictionary<string, object>();

            // 连接属性管理器
            IntPtr pUnk = Autodesk.AutoCAD.Internal.PropertyInspector.ObjectPropertyManagerPropertyUtility.GetIUnknownFromObjectId(id);
            if (pUnk != IntPtr.Zero)
            {
                try
                {
                    using (Autodesk.AutoCAD.Internal.PropertyInspector.CollectionVector categories =
                        Autodesk.AutoCAD.Internal.PropertyInspector.ObjectPropertyManagerProperties.GetProperties(id, false, false))
                    {
                        int count = categories.Count();
                        if (count > 0)
                        {
                            // Only the first category returned is read; properties in any later
                            // category never reach the result.
                            using (Autodesk.AutoCAD.Internal.PropertyInspector.CategoryCollectable c = categories.Item(0)
                                as Autodesk.AutoCAD.Internal.PropertyInspector.CategoryCollectable)
                            {
                                Autodesk.AutoCAD.Internal.PropertyInspector.CollectionVector propertyList = c.Properties;

                                int propertyCount = propertyList.Count();
                                for (int i = 0; i < propertyCount; i++)
                                {
                                    using (Autodesk.AutoCAD.Internal.PropertyInspector.PropertyCollectable pc =
                                        propertyList.Item(i) as Autodesk.AutoCAD.Internal.PropertyInspector.PropertyCollectable)
                                    {
                                        if (pc == null)
                                            continue;

                                        object value = null;
                                        // 忽略坏属性
                                        try
                                        {
                                            // GetValue fills value by ref and returns whether it
                                            // succeeded; if two properties share a display name,
                                            // the first one's value is kept.
                                            if (pc.GetValue(pUnk, ref value) && value != null)
                                            {
                                                if (!res.ContainsKey(pc.Name)) res[pc.Name] = value;
                                            }
                                        }
                                        catch (AccessViolationException ex)
                                        {
                                            // 忽略属性
                                        }
                                    } // PropertyCollectable 

                                } // for (int i = 0; i < propertyCount; i++)
                            } // CategoryCollectable 

                        } // if (count > 0 )

                    } // CollectionVector

                    // Balances the reference that GetIUnknownFromObjectId handed out.
                    Marshal.Release(pUnk);

                }
                catch (AccessViolationException ex)
                {
                    // 忽略属性
                }
            }

            return res;
        }

        /// <summary>
        /// 将块表记录添加到块表中
        /// </summary>
        /// <param name="btr"></param>
        /// <param name="db"></param>
        /// <returns></returns>
        public ObjectId AddBlockTableRecord(BlockTableRecord btr, Database db)
        {
            // Adds btr to the block table in a transaction of its own, commits it and returns the
            // new record's id. The transaction is started from db's own manager, so it nests
            // inside any transaction already open there. btr must not yet belong to a database.
            ObjectId btrId = default(ObjectId);
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = trans.GetObject(db.BlockTableId, OpenMode.ForWrite, false, true) as BlockTable;
                btrId = bt.Add(btr);
                // Registers the new record with the transaction so that the commit keeps it.
                trans.AddNewlyCreatedDBObject(btr, true);
                trans.Commit();
            }
            return btrId;
        }

        /// <summary>
        /// 完全炸开块参照（包括嵌套块）
        /// </summary>
        /// <param name="ents"></param>
        /// <returns></returns>
        public Dictionary<int, DBObjectCollection> BlockTotallyExplode(Entity ents)
        {
            // Explodes a reference one level and stores the pieces under the next index. It then
            // takes each nested block reference out of that collection and explodes it in turn, so
            // every entry holds only non-reference pieces, one entry per reference at every depth.
            // Example: a reference holding a line and a nested reference with a circle gives {0:
            // [line], 1: [circle]}. Input that is not a reference adds nothing and returns the
            // current dictionary.
            if (ents is BlockReference)
            {
                DBObjectCollection dbCol = new DBObjectCollection();
                ents.Explode(dbCol);
                dicExplodeBlocks.Add(indexBlockRef++, dbCol);
                // Iterates over a snapshot list because the loop removes items from dbCol.
                foreach (DBObject obj in dbCol.Cast<DBObject>().ToList())
                {
                    if (obj is BlockReference)
                    {
                        dbCol.Remove(obj);
                        Entity nestedEnt = (Entity)obj;
                        BlockTotallyExplode(nestedEnt);
                    }
                }
            }
            return dicExplodeBlocks;
        }

        /// <summary>
        /// 遍历块参考中的块表记录
        /// 块中的单行文字镜像并旋转，多行文字旋转归零
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="br"></param>
        /// <param name="status"></param>
        /// <param name="dBTexts"></param>
        public void BlockRecursion(Transaction acTrans, BlockReference br, string status, List<DBText> dBTexts)
        {
            // Opens the reference's definition and visits its entities, entering nested references
            // depth-first. Each DBText is flagged IsMirroredInY and given a rotation of π plus the
            // rotation of the first text in dBTexts with the same TextString, or π alone when
            // there is no match or the list is empty. For example, a match with rotation 0.5 gives
            // 0.5 + π ≈ 3.6416. Each MText gets rotation 0.
            BlockTableRecord btr = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            foreach (ObjectId id in btr)
            {
                // id.GetObject opens through the database's top transaction, not through acTrans
                // directly.
                Entity ent = (Entity)id.GetObject(OpenMode.ForRead);
                if (ent != null)
                {
                    if (ent is BlockReference)//是块参照   那么再次遍历
                    {
                        BlockReference nestedBr = (BlockReference)ent;
                        this.BlockRecursion(acTrans, nestedBr,status, dBTexts);
                    }
                    else if (ent is DBText)
                    {
                        DBText dbText = (DBText)ent;
                        // The entity was opened for read, so it is upgraded before any property is
                        // set.
                        ent.UpgradeOpen();
                        dbText.IsMirroredInY = true;
                        //按文字内容查找对应文字
                        if (dBTexts.Count != 0)
                        {
                            // Matching is by exact string content; if several texts share a
                            // string, the first entry's rotation is used.
                            var mdbText = dBTexts.FirstOrDefault(a => a.TextString == dbText.TextString);
                            if (mdbText != null)
                            {
                                dbText.Rotation = mdbText.Rotation;
                                dbText.Rotation += Math.PI;
                            }
                            else
                            {
                                dbText.Rotation = 0.0;
                                dbText.Rotation += Math.PI;
                            }
                        }
                        else
                        {
                            dbText.Rotation = 0.0;
                            dbText.Rotation += Math.PI;
                        }
                    }
                    else if (ent is MText)
                    {
                        MText mText = (MText)ent;
                        ent.UpgradeOpen();
                        mText.Rotation = 0.0;
                    }
                }
            }
        }

        /// <summary>
        /// 遍历块参考中的块表记录，获取单行文字
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="br"></param>
        /// <param name="dBTexts"></param>
        public void BlockRecursion(Transaction acTrans, BlockReference br, List<DBText> dBTexts)
        {
            // Collects every DBText at any depth into dBTexts, open for read and in visiting
            // order; a definition referenced twice contributes its texts twice. MText is
            // recognised but not collected.
            BlockTableRecord btr = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            foreach (ObjectId id in btr)
            {
                Entity ent = (Entity)id.GetObject(OpenMode.ForRead);
                if (ent != null)
                {
                    if (ent is BlockReference)//是块参照   那么再次遍历
                    {
                        BlockReference nestedBr = (BlockReference)ent;
                        this.BlockRecursion(acTrans, nestedBr, dBTexts);
                    }
                    else if (ent is DBText)
                    {
                        DBText text = (DBText)ent;
                        dBTexts.Add(text);
                    }
                    else if (ent is MText)
                    {
                        MText mText = (MText)ent;
                    }
                }
            }
        }

        /// <summary>
        /// Callback that tests one object against matchStr, with or without case sensitivity, and
        /// may add its id to objectIds.
        /// </summary>
        public delegate void GetTxtDel(Entity e, bool isSensitive, string matchStr, ObjectIdCollection objectIds);

        /// <summary>
        /// 递归块，查找匹配的文字
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="func"></param>
        /// <param name="isInBlock">是否查找块中的文字</param>
        /// <param name="isSensitive"></param>
        /// <param name="matchStr"></param>
        /// <param name="objectIds"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, GetTxtDel func, bool isInBlock, bool isSensitive, string matchStr, ObjectIdCollection objectIds)
        {
            // When isInBlock is true, references are entered and their contents searched; when it
            // is false, references are handed to func like any other object. The cast uses as, so
            // a record that is not an Entity reaches func as null. Nested definitions are opened
            // for read, while the records of btr are opened for write.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (isInBlock && ent is BlockReference)
                    {
                        BlockReference br = ent as BlockReference;
                        if (!br.BlockTableRecord.IsNull)
                        {
                            BlockTableRecord btrBlkRef = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            BlockRecursion(acTrans, btrBlkRef, func, isInBlock, isSensitive, matchStr, objectIds);
                        }
                    }
                    else
                    {
                        func(ent, isSensitive, matchStr, objectIds);
                    }
                }
            }
        }


        /// <summary>
        /// 递归块
        /// 移动和旋转块参照  会改变块参照里图元的坐标信息
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="funcB"></param>
        /// <param name="entities"></param>
        /// <param name="filterText"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, recursionFilterText funcB,List<Entity> entities, string filterText)
        {
            // Every non-reference entity at every depth goes to funcB together with the shared
            // entities list, and funcB decides with filterText whether to keep it.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            ObjectId blkRefId = ent.ObjectId;

                            BlockReference br = ent as BlockReference;
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acTrans, btrBlkRef, funcB, entities, filterText);
                            }

                        }
                        else
                        {
                            funcB(entities, ent, filterText);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Callback that adds a quantity taken from one entity to the running sum.
        /// </summary>
        public delegate void SumTxtDel(Transaction acTrans, Entity e, bool isMulti, ref double sum);
        
        /// <summary>
        /// 文字块可以嵌套，递归块
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="func"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, SumTxtDel func, bool isMulti, ref double sum)
        {
            // sum is passed by ref at every level, so each recursion adds to the caller's
            // variable; isMulti is passed through unchanged. A definition referenced n times
            // contributes its entities n times.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    
                    Entity ent = acTrans.GetObject(id, OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            BlockReference br = ent as BlockReference;
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                BlockRecursion(acTrans, btrBlkRef, func, isMulti, ref sum);
                            }

                        } else
                        {
                            func(acTrans, ent, isMulti, ref sum);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 块参照嵌套   设置动态块参照属性   设置块参照属性  动态块参照允许被修改。无作用
        /// </summary>
        /// <param name="ents"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        /// <returns></returns>
        public static List<Entity> EntitySetValue(List<Entity> ents, string propertyName, object propertyValue)
        {
            // Sets one property by reflection on every entity in the list. A missing property
            // shows an alert and skips that entity. A failing SetValue, such as for a read-only
            // property or a value of the wrong type, is caught and shown as an alert. The input
            // list itself is returned.
            foreach (Entity ent in ents)
            {
                Type type = ent.GetType();
                PropertyInfo property = type.GetProperty(propertyName);
                if (property == null)
                {
                    Application.ShowAlertDialog("所选图元没有你设定的属性");
                }
                else
                {
                    try
                    {
                        property.SetValue(ent, propertyValue, null);
                    }
                    catch 
                    {
                        Application.ShowAlertDialog("该属性不可修改或与属性值类型不符");
                    }
                }
            }
            return ents;
        }

        /// <summary>
        /// 筛选统计配置表中的图元并统计数量
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="blkRefs"></param>
        /// <param name="blkCnt"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, List<string> blkRefs, ref Dictionary<string, int> blkCnt)
        {
            // A reference counts when an attribute tagged exactly "A" or "S" has a TextString
            // found in blkRefs, and each such attribute adds 1 under its text. Counted references
            // are not entered; references without such an attribute are entered so their contents
            // are searched. Non-reference entities are ignored. Example: blkRefs ["P1"] and one
            // reference with A = "P1" gives blkCnt["P1"] = 1; if it also had S = "P1", the count
            // would be 2.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    // Opened through the database's top transaction via id.GetObject, while the
                    // attributes are opened through acTrans.
                    Entity ent = id.GetObject(OpenMode.ForRead) as Entity;
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            BlockReference br = ent as BlockReference;
                            AttributeCollection attColl = br.AttributeCollection;
                            bool isDevice = false;
                            foreach (ObjectId attId in attColl)
                            {
                                DBObject attObject = acTrans.GetObject(attId, OpenMode.ForRead);
                                if (attObject is AttributeReference)
                                {
                                    AttributeReference attRef = attObject as AttributeReference;
                                    if ((attRef.Tag=="A" || attRef.Tag == "S") && blkRefs.Contains(attRef.TextString))
                                    {
                                        isDevice = true;
                                        if (!blkCnt.ContainsKey(attRef.TextString))
                                        {
                                            blkCnt.Add(attRef.TextString, 1);
                                        }
                                        else
                                        {
                                            blkCnt[attRef.TextString]++;
                                        }
                                    }
                                }
                            }
                            if (!isDevice && !br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                                BlockRecursion(acTrans, btrBlkRef, blkRefs, ref blkCnt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Callback that receives each non-reference entity, the requested layer name and the
        /// shared line list.
        /// </summary>
        public delegate void GetLinesDel(Entity entity, string lyrName, ref List<Line> lines);

        /// <summary>
        /// 根据指定的层，获取指定层的直线
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="del"></param>
        /// <param name="lyrName"></param>
        /// <param name="lines"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, GetLinesDel del, string lyrName, ref List<Line> lines)
        {
            // Every non-reference entity at every depth goes to del with the same lyrName and the
            // same list, passed by ref.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)//是块参照   那么再次遍历
                        {
                            BlockReference br = ent as BlockReference;
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acTrans, btrBlkRef, del, lyrName, ref lines);
                            }

                        }
                        else
                        {
                            del(ent, lyrName, ref lines);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Range-selection callback: it gets the entity, the pattern, the max and min bounds, the
        /// nesting flag, the current space id and the id list it may add to.
        /// </summary>
        public delegate void RangeSelDel(Entity e, string matchPattern, double max, double min, bool isInNestedBlk, ObjectId curSpaceId, ref List<ObjectId> idList);

        /// <summary>
        /// 范围选择
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="matchPattern"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <param name="isInNestedBlk"></param>
        /// <param name="curSpaceId"></param>
        /// <param name="idList"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, bool isInNestedBlk, RangeSelDel fun, string matchPattern, double max, double min, ObjectId curSpaceId, ref List<ObjectId> idList)
        {
            // btr is not checked for null here, so the caller must pass an open record. When
            // isInNestedBlk is false, references go to fun instead of being entered, and the cast
            // uses as, so objects that are not entities reach fun as null.
            foreach (ObjectId id in btr)
            {
                Entity ent = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                if (isInNestedBlk && ent is BlockReference)
                {
                    BlockReference br = ent as BlockReference;
                    if (!br.BlockTableRecord.IsNull)
                    {
                        BlockTableRecord bt = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;
                        BlockRecursion(acTrans, bt, isInNestedBlk, fun, matchPattern, max, min, curSpaceId, ref idList);
                    }
                } else
                {
                    fun(ent, matchPattern, max, min, isInNestedBlk, curSpaceId, ref idList);
                }
            }
        }

        /// <summary>
        /// Callback that receives the shared result list and one non-reference entity.
        /// </summary>
        public delegate void SelectLineInLayer(List<Entity> lines, Entity e);

        /// <summary>
        /// 递归块，获取图层中的线（跳过栏杆块）
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="lines"></param>
        /// <param name="func"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, List<Entity> lines, SelectLineInLayer func)
        {
            // Enters every reference except those whose Name equals either of two fixed block
            // names; those are neither entered nor passed to func. Every other non-reference
            // entity at any depth goes to func.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent is BlockReference)
                    {
                        BlockReference br = ent as BlockReference;
                        if (br.Name != "筑博栏杆_铁艺" && br.Name != "筑博栏杆_玻璃")
                        {
                            if (!br.BlockTableRecord.IsNull)
                            {
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acTrans, btrBlkRef, lines, func);
                            }
                        }
                    }
                    else
                    {
                        func(lines, ent);
                    }
                }
            }
        }

        /// <summary>
        /// Callback that may add an entity's id to objIds according to the given layer list.
        /// </summary>
        public delegate void SelectLayerDel(Entity e, List<string> lyrs, ref List<ObjectId> objIds);

        /// <summary>
        /// 递归块，按图层选择图元
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="func"></param>
        /// <param name="lyrs"></param>
        /// <param name="objIds"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, SelectLayerDel func, List<string> lyrs, ref List<ObjectId> objIds)
        {
            // Pre-order walk: func sees every entity, block references included, before a
            // reference's definition is entered. The same objIds list is passed by ref throughout.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    func(ent, lyrs, ref objIds);
                    if (ent is BlockReference)
                    {
                        BlockReference br = ent as BlockReference;
                        if (!br.BlockTableRecord.IsNull)
                        {
                            BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                            BlockRecursion(acTrans, btrBlkRef, func, lyrs, ref objIds);
                        }
                    }
                }
            }
        }

        public delegate void TextHandle(Entity e);

        /// <summary>
        /// 递归块，块中含单行文字时复制出新的块表记录
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="func"></param>
        public void BlockRecursion(Transaction acTrans, BlockTableRecord btr, TextHandle func)
        {
            // Walks btr, and on the first DBText found directly in it creates a copy of the whole
            // definition under a free name. isCopied limits this to one copy per call on this
            // record, though each nested definition gets its own check when it is entered. func is
            // then called on every non-reference entity, including that DBText, which is the
            // original and not the copy.
            if (btr != null)
            {
                bool isCopied = false;
                foreach (ObjectId id in btr)
                {
                    Entity ent = acTrans.GetObject(id, OpenMode.ForWrite, false, true) as Entity;
                    if (ent is BlockReference)
                    {
                        BlockReference br = ent as BlockReference;
                        if (!br.BlockTableRecord.IsNull)
                        {
                            BlockTableRecord btrBlkRef = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                            this.BlockRecursion(acTrans, btrBlkRef, func);
                        }
                    }
                    else if (ent is DBText && !isCopied)
                    {
                        isCopied = true;
                        // The copy goes into the block table of the working database, whatever
                        // database btr comes from.
                        Database db = HostApplicationServices.WorkingDatabase;
                        BlockTableRecord newBtr = new BlockTableRecord();
                        newBtr.Name = btr.Name;
                        BlockTable bt = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead, false, true) as BlockTable;
                        // When the name is taken, trailing digits and then trailing underscores
                        // are stripped to get a base. Every block name containing the base is
                        // gathered, and the largest trailing number among them plus 1 is appended
                        // after an underscore. Example: btr "Door_3" with "Door" and "Door_5"
                        // present gives base "Door", numbers 3, 0 and 5, and the name "Door_6".
                        if (bt.Has(newBtr.Name))
                        {
                            string numSuffix = Regex.Match(newBtr.Name, @"\d+$").Value;
                            string baseName = newBtr.Name.Substring(0, newBtr.Name.Length - numSuffix.Length);
                            // A name made only of digits, such as "123", would leave an empty
                            // base, so the full name is used instead.
                            if (string.IsNullOrEmpty(baseName))
                            {
                                baseName = newBtr.Name;
                            }
                            if (baseName.EndsWith("_"))
                            {
                                baseName = baseName.TrimEnd('_');
                            }
                            List<string> blkNames = new List<string>();
                            foreach (ObjectId btrId in bt)
                            {
                                DBObject obj = acTrans.GetObject(btrId, OpenMode.ForRead, false, true);
                                if (obj is BlockTableRecord)
                                {
                                    BlockTableRecord block = obj as BlockTableRecord;
                                    // Contains is a case-sensitive substring test, so a name
                                    // holding the base anywhere, such as "BackDoor_9", also feeds
                                    // the maximum and would push the result to "Door_10".
                                    if (block.Name.Contains(baseName))
                                    {
                                        blkNames.Add(block.Name);
                                    }
                                }
                            }
                            // Names without trailing digits keep 0 in their slot, so a lone "Door"
                            // leads to "Door_1".
                            int[] nums = new int[blkNames.Count];
                            for (int i = 0; i < blkNames.Count; i++)
                            {
                                string blkNum = Regex.Match(blkNames[i], @"\d+$").Value;
                                if (!string.IsNullOrEmpty(blkNum))
                                {
                                    nums[i] = Convert.ToInt32(blkNum);
                                }
                            }
                            string maxNum = (nums.Max() + 1).ToString();
                            newBtr.Name = baseName + "_" + maxNum;
                        }
                        BlockComFun blkComFun = new BlockComFun();
                        // The record is added and committed in a separate transaction from
                        // AddBlockTableRecord before any entity is appended to it.
                        blkComFun.AddBlockTableRecord(newBtr, db);
                        DBObjectCollection subEnts = new DBObjectCollection();
                        // Entities are gathered first and cloned afterwards; each clone is
                        // appended to the new record and registered with acTrans.
                        foreach (ObjectId subId in btr)
                        {
                            Entity subEnt = acTrans.GetObject(subId, OpenMode.ForWrite, false, true) as Entity;
                            subEnts.Add(subEnt);
                        }
                        foreach (DBObject obj in subEnts)
                        {
                            Entity entClone = (Entity)obj.Clone();
                            newBtr.AppendEntity(entClone);
                            acTrans.AddNewlyCreatedDBObject(entClone, true);
                        }
                        func(ent);
                    }
                    else
                    {
                        func(ent);
                    }
                }
            }
        }

        /// <summary>
        /// Callback that may add the entity's layer information to the shared list of layer models.
        /// </summary>
        public delegate void SelectLayerNamesDel(Entity e, ref List<LayerModel> lyrNames);

        /// <summary>
        /// 递归块，获取图元所在图层
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="func"></param>
        /// <param name="lyrNames"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, SelectLayerNamesDel func, ref List<LayerModel> lyrNames)
        {
            // Pre-order like the layer-selection walker: func sees each entity, references
            // included, before their definitions are entered, and the list of layer models is
            // shared by ref through every level.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    func(ent, ref lyrNames);
                    if (ent is BlockReference)
                    {
                        BlockReference br = ent as BlockReference;
                        if (!br.BlockTableRecord.IsNull)
                        {
                            BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                            BlockRecursion(acTrans, btrBlkRef, func, ref lyrNames);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将图元添加到模型空间
        /// </summary>
        /// <param name="ent"></param>
        /// <returns></returns>
        public static ObjectId AppendEntity(Entity ent)
        {
            // Appends ent to the model space of the working database in a transaction of its own,
            // calls Draw, commits, and returns the new id; ent must not yet belong to a database.
            ObjectId entId;
            Database db = HostApplicationServices.WorkingDatabase;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                BlockTable bt = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                BlockTableRecord modelSpace = (BlockTableRecord)trans.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                entId = modelSpace.AppendEntity(ent);
                trans.AddNewlyCreatedDBObject(ent, true);
                ent.Draw();
                trans.Commit();
            }
            return entId;
        }

        /// <summary>
        /// Callback that applies the affix to one entity according to the keyword result kwRes.
        /// </summary>
        public delegate void PreSuffixDel(Entity entity, string kwRes, string affix);
        /// <summary>
        /// 添加前后缀
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="blkId"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, PreSuffixDel func, string kwRes, string affix)
        {
            // btr is not checked for null. Records and nested definitions are opened with
            // GetObject on the ids, which goes through the database's top transaction; acTrans is
            // only passed along to deeper calls.
            foreach (ObjectId blkRefId in btr)
            {
                Entity ent = blkRefId.GetObject(OpenMode.ForWrite, false, true) as Entity;
                if (ent is BlockReference)
                {
                    BlockReference br = ent as BlockReference;
                    if (!br.BlockTableRecord.IsNull)
                    {
                        BlockTableRecord blkRecord = br.BlockTableRecord.GetObject(OpenMode.ForWrite, false, true) as BlockTableRecord;
                        BlockRecursion(acTrans, blkRecord, func, kwRes, affix);
                    }
                }
                else
                {
                    func(ent, kwRes, affix);
                }
            }
        }

        public delegate void MirrorHandle(Entity e);
        
        /// <summary>
        /// 镜像、及镜像文字
        /// 
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="btr"></param>
        /// <param name="fun"></param>
        /// <param name="newBtr"></param>
        public static void BlockRecursion(Transaction acTrans, BlockTableRecord btr, MirrorHandle fun, BlockTableRecord newBtr, BlockTable bt)
        {
            // Copies btr into newBtr, cloning each entity and replacing every nested definition
            // that holds text with a recursively built copy; fun is applied to each text clone.
            // This is a static walker, so the caller supplies both the empty target record and the
            // block table.
            if (bt.Has(btr.Name))
            {
                // If btr's name is in bt, the base name drops a trailing underscore followed by
                // one or two digits. Every block name containing the base is gathered, and the
                // largest such suffix plus 1 is appended. newBtr is then added to bt, which must
                // therefore be open for write. Example: "Win_12" with "Win" and "Win_3" present
                // gives "Win_13", while "Win_123" keeps its full name as the base.
                string postfix = Regex.Match(btr.Name, @"_\d{1,2}$").Value;
                string name = string.Empty;
                if (!string.IsNullOrEmpty(postfix))
                {
                    name = btr.Name.Substring(0, btr.Name.Length - postfix.Length);
                }
                else
                {
                    name = btr.Name;
                }
                List<string> blkNames = new List<string>();
                foreach (ObjectId id in bt)
                {
                    DBObject obj = acTrans.GetObject(id, OpenMode.ForRead, false, true);
                    if (obj is BlockTableRecord)
                    {
                        BlockTableRecord block = obj as BlockTableRecord;
                        if (block.Name.Contains(name))
                        {
                            blkNames.Add(block.Name);
                        }
                    }
                }
                int[] nums = new int[blkNames.Count];
                for (int i = 0; i < blkNames.Count; i++)
                {
                    if (!string.IsNullOrEmpty(Regex.Match(blkNames[i], @"_\d{1,2}$").Value))
                    {
                        string blkNum = Regex.Match(blkNames[i], @"_\d{1,2}$").Value;
                        blkNum = blkNum.Substring(1, blkNum.Length - 1);
                        nums[i] = Convert.ToInt32(blkNum);
                    }
                }
                // Names without the suffix keep 0, so a block "Win" that is alone in the table
                // leads to "Win_1".
                string maxNum = (nums.Max() + 1).ToString();
                newBtr.Name = name + "_" + maxNum;
                bt.Add(newBtr);
                acTrans.AddNewlyCreatedDBObject(newBtr, true);
            }
            // When btr's name is not in bt, newBtr is not added here and keeps whatever name and
            // owner the caller gave it; its insertion units are copied either way.
            newBtr.Units = btr.Units;
            foreach (ObjectId id in btr)
            {
                Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                Entity entClone = (Entity)ent.Clone();
                if (entClone is BlockReference)
                {
                    BlockReference br = (BlockReference)entClone;
                    BlockTableRecord btrNest = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                    // A nested definition counts as holding text if any direct member is a DBText,
                    // attribute definitions included since they derive from DBText, or has the DXF
                    // class name "TCH_TEXT".
                    bool isIncludeDBText = false;
                    foreach (ObjectId nEntId in btrNest)
                    {
                        Entity nEnt = (Entity)acTrans.GetObject(nEntId, OpenMode.ForWrite, false, true);
                        if (nEnt is DBText || nEnt.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
                        {
                            isIncludeDBText = true;
                        }
                    }
                    // Such a definition is copied recursively into a fresh record, and the clone
                    // is replaced by a new reference to that record that keeps only the original
                    // position and rotation; other settings of the original reference, such as
                    // scale, are not carried over.
                    if (isIncludeDBText)
                    {
                        BlockTableRecord newBtrRef = new BlockTableRecord();
                        BlockRecursion(acTrans, btrNest, fun, newBtrRef,bt);
                        // newBtrRef.ObjectId is only set if the recursive call added the record to
                        // bt, which happens when the nested definition's name is found in bt.
                        BlockReference brRef = new BlockReference(br.Position, newBtrRef.ObjectId);
                        brRef.Rotation = br.Rotation;
                        newBtr.AppendEntity(brRef);
                        acTrans.AddNewlyCreatedDBObject(brRef, true);
                    }
                    else
                    {
                        // A definition without text is shared: the clone still points at the
                        // original definition.
                        newBtr.AppendEntity(entClone);
                        acTrans.AddNewlyCreatedDBObject(entClone, true);
                    }
                }
                else if (entClone is DBText || ent.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
                {
                    // Text is appended and registered before fun runs, so fun works on a clone
                    // that already belongs to the database.
                    newBtr.AppendEntity(entClone);
                    acTrans.AddNewlyCreatedDBObject(entClone, true);
                    fun(entClone);
                }
                else
                {
                    newBtr.AppendEntity(entClone);
                    acTrans.AddNewlyCreatedDBObject(entClone, true);
                }
            }
        }
        /// <summary>
        /// 镜像文字单独处理
        /// </summary>
        /// <param name="entity"></param>
        public static void ElseHandle(Entity entity)
        {
            // Mirrors one DBText in place. Attribute definitions are left alone; any other DBText
            // is moved to (MaxPoint.X of its bounds, MinPoint.Y, 0) and flagged IsMirroredInX. The
            // X expression (max - min) + min reduces to max; for example, bounds from x = 10 to x
            // = 25 give 15 + 10 = 25. Z is set to 0.
            if (entity is DBText)
            {
                if (entity is AttributeDefinition)
                {

                }
                else if (entity is DBText)
                {
                    DBText text = (DBText)entity;
                    // Bounds must have a value; the extents are all read before Position changes
                    // them.
                    double minY = text.Bounds.Value.MinPoint.Y;
                    double distanceX = text.Bounds.Value.MaxPoint.X - text.Bounds.Value.MinPoint.X + text.Bounds.Value.MinPoint.X;
                    text.Position = new Point3d(distanceX, minY, 0);
                    text.IsMirroredInX = true;
                }
                else if (entity.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
                {
                    dynamic dynamicEntity = entity;
                    dynamicEntity.IsMirroredInX = true;
                }
            }
        }

        /// <summary>
        /// Callback like PreSuffixDel that also receives the database and transaction, so it can
        /// look up records such as text styles.
        /// </summary>
        public delegate void PreSuffixDelPlus(Database acDb, Transaction acTrans, Entity entity, string kwRes, string affix);
        /// <summary>
        /// 添加前后缀
        /// 筛选指定文本样式
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="blkId"></param>
        public static void BlockRecursion(Database acDb, Transaction acTrans, BlockTableRecord btr, PreSuffixDelPlus func, string kwRes, string affix)
        {
            // Same walk as the other prefix and suffix overload, with acDb passed through to func;
            // records and nested definitions are opened with GetObject on the ids, which goes
            // through the database's top transaction.
            foreach (ObjectId blkRefId in btr)
            {
                Entity ent = blkRefId.GetObject(OpenMode.ForWrite, false, true) as Entity;
                if (ent is BlockReference)
                {
                    BlockReference br = ent as BlockReference;
                    if (!br.BlockTableRecord.IsNull)
                    {
                        BlockTableRecord blkRecord = br.BlockTableRecord.GetObject(OpenMode.ForWrite, false, true) as BlockTableRecord;
                        BlockRecursion(acDb, acTrans, blkRecord, func, kwRes, affix);
                    }
                }
                else
                {
                    func(acDb, acTrans, ent, kwRes, affix);
                }
            }
        }

        /// <summary>
        /// Callbacks for the two walkers that enter each definition once: one applies a height
        /// scale and width factor, the other a text style id.
        /// </summary>
        public delegate void recursionEntityHeight(Database acDb, Transaction acTrans, Entity e, double scale, double widthFactor);
        public delegate void recursionEntityStyle(Database acDb, Transaction acTrans, Entity e, ObjectId textStyleId);

        /// <summary>
        /// 筛选高度
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="blkId"></param>
        public static void BlockRecursion(Database acDb, Transaction acTrans, BlockTableRecord btr, recursionEntityHeight func, double scale, double widthFactor, List<string> blkNames)
        {
            // Enters each block definition once per name: the name of every entered reference is
            // added to blkNames, so later references with that name are skipped, and names the
            // caller put in the list beforehand are never entered. If blkNames is null, !null ==
            // true evaluates to false, so no reference is entered and only btr's own entities
            // reach func.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)
                        {
                            BlockReference br = ent as BlockReference;
                            // Example: with blkNames empty, the first reference named "B" is
                            // entered and "B" is added; a second "B" at any depth is then skipped,
                            // so its contents are scaled once.
                            if (!br.BlockTableRecord.IsNull && !blkNames?.Contains(br.Name) == true)
                            {
                                blkNames?.Add(br.Name);
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acDb, acTrans, btrBlkRef, func, scale, widthFactor, blkNames);
                            }
                        }
                        else
                        {
                            func(acDb, acTrans, ent, scale, widthFactor);
                        }
                    }
                }
            }
        }

        public static void BlockRecursion(Database acDb, Transaction acTrans, BlockTableRecord btr, recursionEntityStyle func, ObjectId textStyleId, List<string> blkNames)
        {
            // Text-style version of the height walker, with the same once-per-name rule and the
            // same behaviour for a null list; textStyleId is passed unchanged to func for every
            // non-reference entity.
            if (btr != null)
            {
                foreach (ObjectId id in btr)
                {
                    Entity ent = (Entity)acTrans.GetObject(id, OpenMode.ForWrite, false, true);
                    if (ent != null)
                    {
                        if (ent is BlockReference)
                        {
                            BlockReference br = ent as BlockReference;
                            if (!br.BlockTableRecord.IsNull && !blkNames?.Contains(br.Name) == true)
                            {
                                blkNames?.Add(br.Name);
                                BlockTableRecord btrBlkRef = (BlockTableRecord)acTrans.GetObject(br.BlockTableRecord, OpenMode.ForWrite, false, true);
                                BlockRecursion(acDb, acTrans, btrBlkRef, func, textStyleId, blkNames);
                            }
                        }
                        else
                        {
                            func(acDb, acTrans, ent, textStyleId);
                        }
                    }
                }
            }
        }
    }
}
