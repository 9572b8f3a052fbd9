/*
 * Static helpers that read, rewrite, restyle and rescale the text of drawing entities. They cover
 * single-line text, multiline text and entities whose DXF class name is TCH_TEXT or TCH_MTEXT, and
 * the Plus variants also cover dimensions. Each method dispatches the same way: DBText and MText
 * are tested by type first, then the two TCH classes by DXF class name, and anything else falls to
 * a final branch. Built-in entities are changed through their managed properties. TCH entities are
 * read by exploding them or from a property dictionary, and written through their COM object,
 * reached dynamically after being reopened for write in the caller's transaction. No method
 * commits; the caller owns the transaction.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.ApplicationServices;

namespace ObraRix.CommonFunction
{
    /// <summary>
    /// Holds no state: every member is static and acts only on the entity passed in.
    /// </summary>
    public class TextComFun
    {
        /// <summary>
        /// 得到单行文字的中心点
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static Point3d GetTxtCenter(DBText text)
        {
            if (text != null && text.Bounds.HasValue) ;
            // The center comes from the text's geometric extents, not from its position or
            // alignment point.
            var extents = text.GeometricExtents;
            // Midpoint of the extents box with Z forced to 0; for example min (0,0) and max (20,4)
            // give (10,2,0).
            return new Point3d((extents.MaxPoint.X + extents.MinPoint.X) / 2, (extents.MaxPoint.Y + extents.MinPoint.Y) / 2, 0);
        }

        /// <summary>
        /// 单行文字定位中心点函数
        /// </summary>
        /// <param name="text"></param>
        public static void TextPositionAsCenter(DBText text)
        {
            // The position is reflected through the extents center: new = 2·position − center.
            // Example: position (10,5) and center (14,7) give (6,3). The text moves by (−4,−2), so
            // its center lands on the old position (10,5).
            Point3d txtPt = text.Position;
            Point3d txtCenter = GetTxtCenter(text);
            // GetTxtCenter returns Z = 0, so the new Z is twice the old Z; text lying at Z = 0
            // stays at 0.
            text.Position = new Point3d(txtPt.X * 2 - txtCenter.X, txtPt.Y * 2 - txtCenter.Y, txtPt.Z * 2 - txtCenter.Z);

        }


        /// <summary>
        /// 读取单行或多行文字函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string ReadText(Entity e)
        {
            // Stays null for unsupported entity types and for TCH_MTEXT that explodes into no
            // single-line text.
            string entText = null;
            if (e is DBText)
            {
                DBText text = e as DBText;
                entText = text.TextString;
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                // Contents returns the raw string, including any inline formatting codes, not the
                // plain displayed text.
                entText = mtext.Contents;
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // Reads the entity's property dictionary and keeps the value whose key is "文字内容".
                // If several entries matched, the last one would win.
                IDictionary<string, Object> txtInfo = BlockComFun.GetOPMProperties(e.ObjectId);
                foreach (KeyValuePair<string, Object> item in txtInfo)
                {
                    try
                    {
                        // The try wraps each entry separately, so one failing entry shows an alert
                        // and the loop goes on to the next.
                        if (item.Key.ToString() == "文字内容")
                        {
                            entText = item.Value.ToString();
                        }                        
                    }
                    catch
                    {
                        // A failure here, for example a null Value throwing on ToString, does not
                        // stop the read; entText keeps any earlier value.
                        Application.ShowAlertDialog("读取文字属性时错误");
                    }
                }  
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                DBObjectCollection dbObjs = new DBObjectCollection();
                // Explode only fills dbObjs with new objects and leaves the TCH entity itself
                // unchanged.
                e.Explode(dbObjs);
                foreach (DBObject item in dbObjs)
                {
                    // The direct cast throws if any exploded piece is not an Entity.
                    Entity ent = (Entity)item;                    
                    StringBuilder sb = new StringBuilder();
                    if (ent is DBText)
                    {
                        DBText text = ent as DBText;
                        // Pieces are joined in the order Explode returns them, with no separator.
                        // Concatenating onto a null entText yields just the piece, so "A" then "B"
                        // gives "AB".
                        entText += text.TextString;
                    }
                }
            }
            else
            {
                //不支持的类型暂不处理
            }
            // Returns null for any entity that matched no branch.
            return entText;
        }

        /// <summary>
        /// 读取单行或多行文字函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static Tuple<string, double> ReadTextWithStyle(Entity e)
        {
            // Reads text the same way as ReadText, and returns it as the first item of the tuple.
            string entText = null;
            double height = 0;
            if (e is DBText)
            {
                DBText text = e as DBText;
                entText = text.TextString;
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                entText = mtext.Contents;
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                IDictionary<string, Object> txtInfo = BlockComFun.GetOPMProperties(e.ObjectId);
                foreach (KeyValuePair<string, Object> item in txtInfo)
                {
                    try
                    {
                        if (item.Key.ToString() == "文字内容")
                        {
                            entText = item.Value.ToString();
                        }
                    }
                    catch
                    {
                        Application.ShowAlertDialog("读取文字属性时错误");
                    }
                }
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                DBObjectCollection dbObjs = new DBObjectCollection();
                e.Explode(dbObjs);
                foreach (DBObject item in dbObjs)
                {
                    Entity ent = (Entity)item;
                    StringBuilder sb = new StringBuilder();
                    if (ent is DBText)
                    {
                        DBText text = ent as DBText;
                        entText += text.TextString;
                    }
                }
            }
            else
            {
                // Unlike ReadText, an unsupported entity also raises an alert before null text is
                // returned.
                Application.ShowAlertDialog("请选择文字！");
                //不支持的类型暂不处理
            }
            return new Tuple<string, double>(entText, height);
        }


        /// <summary>
        /// 修改单行或多行文字函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        ///<param name="textString"></param>
        public static void UpdateText(Transaction acTrans, Database acDb, Entity e, string textString)
        {
            // The DBText and MText branches set properties directly, so the caller must already
            // have e open for write.
            if (e is DBText)
            {
                DBText text = e as DBText;
                text.TextString = textString;
                // Queues a redraw so the edited text shows before the transaction ends.
                acDb.TransactionManager.QueueForGraphicsFlush();
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                mtext.Contents = textString;
                acDb.TransactionManager.QueueForGraphicsFlush();
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // TCH text has no managed text property here, so it is reopened for write through
                // the caller's transaction. Its COM object is then used; with dynamic, the Text
                // member is resolved only at run time.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {
                    // A missing member or a COM failure lands in the catch, which alerts and
                    // leaves the text unchanged.
                    obj.Text = textString;
                    acDb.TransactionManager.QueueForGraphicsFlush();
                }
                catch
                {
                    Application.ShowAlertDialog("修改天正文字错误！");
                }
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                // TCH multiline text can be read by exploding it but is never written; the user
                // only gets an alert.
                Application.ShowAlertDialog("本功能不支持天正多行文字写入！");
            }
            else
            {
                // Any other entity type is left untouched apart from the alert.
                Application.ShowAlertDialog("修改文字错误！");
                //不支持的类型暂不处理
            }
        }

        /// <summary>
        /// 修改单行或多行文字函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        ///<param name="textString"></param>
        public static void UpdateTextWithStyle(Transaction acTrans, Database acDb, Entity e, 
            string textString)
        {
            // Same branches, effects and alerts as UpdateText.
            if (e is DBText)
            {
                DBText text = e as DBText;
                text.TextString = textString;
                acDb.TransactionManager.QueueForGraphicsFlush();
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                mtext.Contents = textString;
                acDb.TransactionManager.QueueForGraphicsFlush();
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // Reopens through the transaction and writes through the COM object, as UpdateText
                // does.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {
                    obj.Text = textString; 
                    acDb.TransactionManager.QueueForGraphicsFlush();
                }
                catch
                {
                    Application.ShowAlertDialog("修改天正文字错误！");
                }                
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                Application.ShowAlertDialog("本功能不支持天正多行文字写入！");
            }
            else
            {
                Application.ShowAlertDialog("修改文字错误！");
                //不支持的类型暂不处理
            }
        }

        /// <summary>
        /// 修改单行或多行文字样式函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        ///<param name="textStyleId"></param>
        public static void UpdateTextStyle(Database acDb, Transaction acTrans, Entity e, ObjectId textStyleId)
        {
            // Entities whose current style name is 宋体 are skipped in every branch, so calling this
            // more than once does not restyle them.
            if (e is DBText)
            {
                DBText text = e as DBText;
                if (text.TextStyleName != "宋体")
                {
                    // Only single-line text gets the fixed 0.75 width factor, and it is set before
                    // the new style is applied.
                    text.WidthFactor = 0.75;
                    text.TextStyleId = textStyleId;
                }
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                if (mtext.TextStyleName != "宋体")
                {
                    mtext.TextStyleId = textStyleId;
                }
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // For both TCH classes, every failure, including a missing TextStyleName or
                // TextStyleId member, is swallowed without any message.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {                    
                    if (obj.TextStyleName != "宋体")
                    {
                        obj.TextStyleId = textStyleId;
                    }
                        
                }
                catch
                {
                }
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                // Same as the TCH_TEXT branch, through the COM object reached dynamically.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {
                    if (obj.TextStyleName != "宋体")
                    {
                        obj.TextStyleId = textStyleId;
                    }                        
                }
                catch
                {
                }
            }
            else
            {
                //不支持的类型暂不处理
            }
        }

        /// <summary>
        /// 修改单行或多行文字高度函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        ///<param name="scale"></param>
        public static void UpdateTextHeight(Database acDb, Transaction acTrans, Entity e,
            double scale, double widthFactor)
        {
            // Scaling multiplies the stored values, so repeated calls compound. A height of 3.5
            // with scale 2 becomes 7, then 14 on a second call.
            if (e is DBText)
            {
                DBText text = e as DBText;
                if (text.TextStyleName != "宋体")
                {
                    //特殊符号替换：替换tt68时误吧首字符的结尾;联络线编号(防止tt43误替换)
                    Dictionary<string, string> specStrReprDic = new Dictionary<string, string>();
                    // Each "%%nnn" code on the left is replaced by the one on the right. None of
                    // the right-hand codes is also a key, so the order of replacement does not
                    // matter and a second call changes nothing more.
                    specStrReprDic.Add("%%157", "%%140"); //"正线编号"
                    specStrReprDic.Add("%%158", "%%141"); //"站场角标"
                    specStrReprDic.Add("%%159", "%%142"); //"联络线编号"
                    specStrReprDic.Add("%%160", "%%143"); //"试验线编号"
                    foreach (KeyValuePair<string, string> specStr in specStrReprDic)
                    {
                        // Each Replace writes TextString back, so the text is rewritten up to four
                        // times even when nothing matches.
                        text.TextString = text.TextString.Replace(specStr.Key, specStr.Value);
                    }
                    // Height and width change only after the code replacement, and only for text
                    // whose style is not 宋体.
                    text.Height = text.Height * scale;
                    // Width factor also compounds: 0.75 multiplied by a widthFactor of 0.8 gives
                    // 0.6. Only the single-line branch applies widthFactor.
                    text.WidthFactor = text.WidthFactor * widthFactor;
                }
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                if (mtext.TextStyleName != "宋体")
                {
                    // Multiline text gets only the height scale; its width is not touched.
                    mtext.Height = mtext.Height * scale;
                }
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // Height is read and written through the COM object; any failure is swallowed
                // silently.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {
                    if (obj.TextStyleName != "宋体")
                    {
                        obj.Height = obj.Height * scale;
                    }

                }
                catch
                {
                }
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                // Same scaling as TCH_TEXT, applied to TCH multiline text.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {
                    if (obj.TextStyleName != "宋体")
                    {
                        obj.Height = obj.Height * scale;
                    }
                }
                catch
                {
                }
            }
            else
            {
                //不支持的类型暂不处理
            }
        }


        /// <summary>
        /// 读取单行、多行文字或标注函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string ReadTextPlus(Transaction acTrans, Entity e)
        {
            // Extends ReadText with dimensions and reads TCH_TEXT through its COM object instead
            // of the property dictionary.
            string entText = null;
            if (e is DBText)
            {
                DBText text = e as DBText;
                entText = text.TextString;
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                entText = mtext.Contents;
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                // There is no try here, so a failing COM read propagates to the caller.
                entText = obj.Text;
                
            }
            else if(e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                // TCH multiline text is read by joining the exploded single-line pieces, as in
                // ReadText.
                DBObjectCollection dbObjs = new DBObjectCollection();
                e.Explode(dbObjs);
                foreach (DBObject item in dbObjs)
                {
                    Entity ent = (Entity)item;
                    if (ent is DBText)
                    {
                        DBText text = ent as DBText;
                        entText += text.TextString;
                    }
                }                
            }
            else if (e is Dimension)
            {
                Dimension dim = e as Dimension;
                // Returns the dimension's text property rather than its measured value;
                // ReadTextPlusMeasurement returns the measurement instead.
                entText = dim.DimensionText;                
            }
            else
            {
                //不支持的类型暂不处理
            }
            return entText;
        }

        /// <summary>
        /// 修改单行、多行文字或标注函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        ///<param name="textString"></param>
        public static void UpdateTextPlus(Database acDb, Transaction acTrans, Entity e, string textString)
        {
            // Writes the same way as UpdateText and adds dimensions. TCH_MTEXT and other types
            // match no branch and are ignored without an alert.
            if (e is DBText)
            {
                DBText text = e as DBText;
                text.TextString = textString;
                acDb.TransactionManager.QueueForGraphicsFlush();
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                mtext.Contents = textString;
                acDb.TransactionManager.QueueForGraphicsFlush();
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // A COM failure alerts with a single-line-specific message and leaves the text
                // unchanged.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                try
                {
                    obj.Text = textString;
                    acDb.TransactionManager.QueueForGraphicsFlush();
                }
                catch
                {
                    Application.ShowAlertDialog("修改天正单行文字错误！");
                }
                
            }
            else if (e is Dimension)
            {
                Dimension dim = e as Dimension;
                // Sets the dimension's text property; unlike the other branches, no graphics flush
                // is queued here.
                dim.DimensionText = textString;
            }
        }
        /// <summary>
        /// 读取文字函数(兼容天正)
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        public static string ReadTextPlusMeasurement(Transaction acTrans, Entity e)
        {
            // Same dispatch as ReadTextPlus, except that dimensions yield their measured value.
            string entText = null;
            if (e is DBText)
            {
                DBText text = e as DBText;
                entText = text.TextString;
            }
            else if (e is MText)
            {
                MText mtext = e as MText;
                entText = mtext.Contents;
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_TEXT")
            {
                // No try wraps this read, so COM errors reach the caller.
                dynamic obj = acTrans.GetObject(e.ObjectId, OpenMode.ForWrite).AcadObject;
                entText = obj.Text;
            }
            else if (e.ObjectId.ObjectClass.DxfName == "TCH_MTEXT")
            {
                DBObjectCollection dbObjs = new DBObjectCollection();
                e.Explode(dbObjs);
                foreach (DBObject item in dbObjs)
                {
                    Entity ent = (Entity)item;
                    if (ent is DBText)
                    {
                        DBText text = ent as DBText;
                        entText += text.TextString;
                    }
                }
            }
            else if (e is Dimension)
            {
                Dimension dim = e as Dimension;
                // Measurement is a double, so ToString uses the current culture and full
                // precision: 12.5 gives "12.5", or "12,5" under a comma-decimal culture.
                entText = dim.Measurement.ToString();
            }
            else
            {
                // Makes the null result for unsupported types explicit.
                entText = null;
            }
            return entText;
        }
    }
}
