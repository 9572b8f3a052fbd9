/*
 * Wraps the AutoCAD editor's interactive prompts so callers get plain results: a selection set, a
 * point, a string, one entity, or a collection of picked ids. Every method takes the caller's
 * Editor, and the entity-opening variants also take an already started Transaction, which the
 * returned or opened objects depend on. Cancelling or failing a prompt mostly becomes a null
 * return. The multi-pick methods run a loop that ends only when a prompt returns a non-OK status,
 * such as Esc or Enter with nothing picked. Some of them clear the implied selection after each
 * pick and skip duplicate ids.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ObraRix.CommonFunction
{
    public class PromptComFun
    {
        /// <summary>
        /// 通选集实体
        /// </summary>
        public static SelectionSet GetSelectionSet(Editor ed, SelTypeEnum selType, Point3dCollection point3dCollection, TypedValue[] typedValues = null)
        {
            // A null filter becomes an empty TypedValue array, which gives a SelectionFilter with
            // no conditions, so every entity can be selected.
            if (typedValues == null)
            {
                typedValues = new TypedValue[] { };
            }
            SelectionFilter selectionFilter = new SelectionFilter(typedValues);
            PromptSelectionResult result = null;
            // The polygon and fence modes need a non-null point collection, and the crossing
            // window needs exactly two corners. With three points and SelectCrossingWindow, for
            // example, no selection call runs, result stays null and the method returns null.
            switch (selType)
            {
                case SelTypeEnum.GetSelection:
                    result = ed.GetSelection(selectionFilter);
                    break;
                case SelTypeEnum.SelectAll:
                    result = ed.SelectAll(selectionFilter);
                    break;
                case SelTypeEnum.SelectCrossingPolygon:
                    if (point3dCollection != null)
                    {
                        // 多边形交叉选择实体
                        result = ed.SelectCrossingPolygon(point3dCollection, selectionFilter);
                    }
                    break;
                case SelTypeEnum.SelectFence:
                    if (point3dCollection != null)
                    {
                        // 选择栅栏以内实体 
                        result = ed.SelectFence(point3dCollection, selectionFilter);
                    }
                    break;
                case SelTypeEnum.SelectWindowPolygon:
                    if (point3dCollection != null)
                    {
                        // 窗口多边形以内实体
                        result = ed.SelectWindowPolygon(point3dCollection, selectionFilter);
                    }
                    break;
                case SelTypeEnum.SelectCrossingWindow:
                    if (point3dCollection?.Count == 2)
                    {
                        // 交叉矩形框以内实体
                        result = ed.SelectCrossingWindow(point3dCollection[0], point3dCollection[1], selectionFilter);
                    }
                    break;
                // Any other enum value, such as GetPoint or GetCorner, returns null without
                // prompting.
                default:
                    return null;
            }

            // Cancel, an empty selection and any other non-OK status all become null, so callers
            // test for null instead of reading the prompt status.
            if (result == null || result.Status != PromptStatus.OK)
            {
                return null;
            }
            return result.Value;
        }

        /// <summary>
        /// 选择点坐标
        /// </summary>
        public static Point3d? GetSelectPoint(Editor ed, SelTypeEnum selType, string message, Point3d basePoint = default(Point3d))
        {
            PromptPointOptions selectPointOptions = new PromptPointOptions(message);
            PromptPointResult result = null;
            // Only the GetCorner and GetPoint values issue a prompt here, and both use the same
            // message; GetCorner draws its rectangle from basePoint.
            switch (selType)
            {
                case SelTypeEnum.GetCorner:
                    result = ed.GetCorner(new PromptCornerOptions(message, basePoint));
                    break;
                case SelTypeEnum.GetPoint:
                    result = ed.GetPoint(selectPointOptions);
                    break;
            }
            // Other selection types, Esc and any other non-OK status give null, like GetSelectionSet.
            if (result == null || result.Status != PromptStatus.OK)
            {
                return null;
            }
            return result.Value;
        }

        /// <summary>
        /// 提示输入字符串
        /// </summary>
        public static string GetPromptString(Editor ed, string message, bool allowSpaces = false)
        {
            // With AllowSpaces false, pressing the space bar ends input the way Enter does. Pass
            // true when the answer may contain spaces.
            PromptStringOptions selectStringOptions = new PromptStringOptions(message)
            {
                AllowSpaces = allowSpaces,
            };
            PromptResult result = ed.GetString(selectStringOptions);
            // Null means the prompt did not finish with OK, for example after Esc. It is separate
            // from any text the user actually typed.
            if (result.Status != PromptStatus.OK)
            {
                return null;
            }

            return result.StringResult;
        }

        /// <summary>
        /// 提示输入字符串
        /// </summary>
        public static string GetPromptString(Editor ed, string message, string defaultString, bool allowSpaces = false)
        {
            // UseDefaultValue with DefaultValue lets the user press Enter on an empty entry and
            // get defaultString back.
            PromptStringOptions selectStringOptions = new PromptStringOptions(message)
            {
                AllowSpaces = allowSpaces,
                UseDefaultValue = true,
                DefaultValue = defaultString
            };
            PromptResult result = ed.GetString(selectStringOptions);
            if (result.Status != PromptStatus.OK)
            {
                return null;
            }

            return result.StringResult;
        }

        /// <summary>
        /// 选择单个实体
        /// </summary>
        public static Entity GetPromptEntity(Editor ed, string message, bool allowLockedLayer, string rejectMsg, Type type, Transaction acTrans)
        {
            PromptEntityOptions ent_opt = new PromptEntityOptions(message);
            ent_opt.AllowObjectOnLockedLayer = allowLockedLayer;
            // The reject message is shown when a picked object's class is not allowed. The AutoCAD
            // API requires it to be set before AddAllowedClass is called.
            ent_opt.SetRejectMessage(rejectMsg);
            if (type != null)
            {
                ent_opt.AddAllowedClass(type, true);  // 第二个参数为 true 则继承，false 则精确匹配类
            }

            PromptEntityResult ent_res = ed.GetEntity(ent_opt);

            // Esc or Enter with nothing picked returns null, and nothing is opened.
            if (ent_res.Status != PromptStatus.OK)
            {
                return null;
            }
            else
            {
                ed.WriteMessage("已选中\n");
                // The entity is opened ForRead through the caller's transaction, so it must not be
                // used after that transaction ends. The as cast yields null if the id is not an
                // Entity.
                return acTrans.GetObject(ent_res.ObjectId, OpenMode.ForRead) as Entity;
            }
        }



        /// <summary>
        /// 框选多个实体
        /// </summary>
        public static ObjectIdCollection BoxSelect(Editor ed)
        {
            // Builds the result from repeated single picks of any entity type, including entities
            // on locked layers. No Contains check is made, unlike the typed overload.
            ObjectIdCollection eObjectIds = new ObjectIdCollection();
            PromptEntityOptions ent_opt = new PromptEntityOptions("请选择实体");
            ent_opt.AllowObjectOnLockedLayer = true;
            ent_opt.SetRejectMessage("");

            // Runs until GetEntity returns a non-OK status. Every OK pick before that is kept.
            while (true)
            {
                PromptEntityResult ent_res = ed.GetEntity(ent_opt);
                if (ent_res.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("已选中\n");
                    eObjectIds.Add(ent_res.ObjectId);
                    ed.SetImpliedSelection(new ObjectId[0]); //清空上次的选中，避免影响下次选择
                }
                else
                {
                    break;
                }
            }
            return eObjectIds;
        }

        /// <summary>
        /// Same pick loop as BoxSelect, but each picked entity is opened for write in the caller's
        /// transaction and highlighted, so the picks stay visible while the loop runs. This method
        /// never unhighlights them.
        /// </summary>
        public static ObjectIdCollection BoxSelectHighlight(Transaction acTrans, Editor ed)
        {
            ObjectIdCollection eObjectIds = new ObjectIdCollection();
            PromptEntityOptions ent_opt = new PromptEntityOptions("请选择实体");
            ent_opt.AllowObjectOnLockedLayer = true;
            ent_opt.SetRejectMessage("");

            while (true)
            {
                PromptEntityResult ent_res = ed.GetEntity(ent_opt);
                if (ent_res.Status == PromptStatus.OK)
                {
                    ed.WriteMessage("已选中\n");
                    eObjectIds.Add(ent_res.ObjectId);
                    // The arguments openErased false and forceOpenOnLockedLayer true match
                    // AllowObjectOnLockedLayer, so a pick on a locked layer can still be opened
                    // for write.
                    Entity entity = (Entity)acTrans.GetObject(ent_res.ObjectId, OpenMode.ForWrite, false, true);
                    entity.Highlight();
                }
                else
                {
                    break;
                }
            }
            return eObjectIds;
        }

        /// <summary>
        /// 框选多个指定类型的实体
        /// </summary>
        public static ObjectIdCollection BoxSelect(Editor ed, Type type, string rejectMsg)
        {
            ObjectIdCollection eObjectIds = new ObjectIdCollection();
            PromptEntityOptions ent_opt = new PromptEntityOptions("请选择实体");
            ent_opt.AllowObjectOnLockedLayer = true;
            ent_opt.SetRejectMessage(rejectMsg);
            // Here type goes straight to AddAllowedClass without the null check that
            // GetPromptEntity makes.
            ent_opt.AddAllowedClass(type, true); // 第二个参数为 true 则继承，false 则精确匹配类
            while (true)
            {
                PromptEntityResult ent_res = ed.GetEntity(ent_opt);
                if (ent_res.Status == PromptStatus.OK)
                {
                    // Each ObjectId is stored once. Picking the same object three times still
                    // leaves a single entry.
                    if (!eObjectIds.Contains(ent_res.ObjectId))
                    {
                        eObjectIds.Add(ent_res.ObjectId);
                    }

                    ed.WriteMessage("已选中\n");
                    ed.SetImpliedSelection(new ObjectId[0]); //清空上次的选中，避免影响下次选择
                }
                else
                {
                    break;
                }
            }
            return eObjectIds;
        }

        /// <summary>
        /// 框选多个实体
        /// </summary>
        public static List<SelectedObject> BoxSelect(Editor ed, TypedValue[] typedValues = null)
        {
            // Each loop pass runs a full GetSelection prompt, and the items of each finished set
            // are appended to one list. The loop stops on the first non-OK status, so a selection
            // the user cancels adds nothing.
            List<SelectedObject> selectedObjects = new List<SelectedObject>();
            if (typedValues == null)
            {
                typedValues = new TypedValue[] { };
            }
            // For example, a filter of TypedValue((int)DxfCode.Start, "LINE") would limit every
            // pass to lines.
            SelectionFilter selectionFilter = new SelectionFilter(typedValues);  // 相当于 dxf 过滤器
            PromptSelectionResult result = null;
            while (true)
            {
                result = ed.GetSelection(selectionFilter);
                if (result.Status == PromptStatus.OK)
                {
                    SelectionSet selectionSet = result.Value;
                    foreach (SelectedObject item in selectionSet)
                    {
                        if (!selectedObjects.Contains(item))
                        {
                            selectedObjects.Add(item);
                        }
                    }
                }
                else
                {
                    break;
                }
            }
            return selectedObjects;
        }

        /// <summary>
        /// 框选多个实体（嵌套实体）
        /// </summary>
        public static ObjectIdCollection BoxSelectNested(Editor ed)
        {
            ObjectIdCollection eObjectIds = new ObjectIdCollection();
            // GetNestedEntity returns the innermost entity under the pick box, even inside block
            // references. The stored ids can therefore belong to block definitions rather than to
            // the space the user is viewing.
            PromptNestedEntityOptions ent_opt = new PromptNestedEntityOptions("请选择实体");
            while (true)
            {
                PromptNestedEntityResult ent_res = ed.GetNestedEntity(ent_opt);
                if (ent_res.Status == PromptStatus.OK)
                {
                    // Each nested id is kept once, even when the same object is picked again.
                    if (!eObjectIds.Contains(ent_res.ObjectId))
                    {
                        eObjectIds.Add(ent_res.ObjectId);
                    }
                    ed.WriteMessage("已选中\n");
                    ed.SetImpliedSelection(new ObjectId[0]); //清空上次的选中，避免影响下次选择
                }
                else
                {
                    break;
                }
            }
            return eObjectIds;
        }

        /// <summary>
        /// 框选多个（嵌套实体只选最外层块）
        /// </summary>
        public static ObjectIdCollection BoxSelectRoot(Transaction acTrans, Editor ed)
        {
            ObjectIdCollection eObjectIds = new ObjectIdCollection();
            PromptNestedEntityOptions ent_opt = new PromptNestedEntityOptions("请选择实体");
            while (true)
            {
                PromptNestedEntityResult ent_res = ed.GetNestedEntity(ent_opt);
                if (ent_res.Status == PromptStatus.OK)
                {
                    // GetContainers lists the block references that hold the picked entity, from
                    // innermost to outermost. For a line in block B inserted inside block A, it
                    // gives [B reference, A reference], and the last element is what gets stored.
                    ObjectId[] containerIds = ent_res.GetContainers();
                    // An empty array means the pick was a top-level entity, so its own id is
                    // stored.
                    if (containerIds.Length == 0)
                    {
                        if (!eObjectIds.Contains(ent_res.ObjectId))
                        {
                            eObjectIds.Add(ent_res.ObjectId);
                        }
                    }
                    else
                    {
                        if (!eObjectIds.Contains(containerIds[containerIds.Length - 1]))
                        {
                            Entity entity = (Entity)acTrans.GetObject(containerIds[containerIds.Length - 1], OpenMode.ForRead);
                            if (entity is BlockReference)
                            {
                                BlockReference blockReference = entity as BlockReference;
                                string blockName = blockReference.Name;
                            }
                            // Only the outermost container id is stored. Picking two different
                            // lines in the same insert therefore yields one id.
                            eObjectIds.Add(containerIds[containerIds.Length - 1]);
                        }
                    }
                    ed.WriteMessage("已选中\n");
                    ed.SetImpliedSelection(new ObjectId[0]); //清空上次的选中，避免影响下次选择
                }
                else
                {
                    break;
                }
            }
            return eObjectIds;
        }
    }
}
