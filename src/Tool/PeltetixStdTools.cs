/*
 * Provides three AutoCAD commands that each read the active document when invoked and share no
 * state. GenStdLyr loads a base folder from the XML configuration and opens the layer template
 * workbook under it. It asks the user to pick one sheet, then creates or updates one layer per row
 * inside a single transaction. ExtractDwgs walks the current space and wblock-clones each
 * attributed block reference with a not-yet-seen name into its own DWG file, filed by layer.
 * PeltetixStdTextStyle only opens a window that hosts a user control.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using ObraRix.CommonFunction;
using ObraRix.Forms.PeltetixStdUserControl;
using Exception = System.Exception;

namespace ObraRix.Tool
{
    class PeltetixStdTools
    {
        /// <summary>
        /// 从excel中读取标准图层属性
        /// </summary>
        [CommandMethod("GenStdLyr")]
        public void GenStdLyr()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            List<string> sheetNames = new List<string>();
            PeltetixConfig zbConfig = XMLFileComFun.LoadXML(true);
            string zbCompanyPath = zbConfig.Path;
            // The path is built by plain concatenation, so the configured Path must already end
            // with a directory separator.
            string excelPath = zbCompanyPath + "标准图层\\筑博标准化图层模板.xlsx";
            if (!File.Exists(excelPath))
            {
                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(excelPath + "路径不存在，请使用vpn连接筑博内网！");
                return;
            }
            // If the sheet list comes back null, the command ends without any message.
            sheetNames = ExcelHelper.GetSheetsName(excelPath);
            if (sheetNames != null)
            {
                List<string> SheetsNames = new List<string>();
                for (var i = 0; i < sheetNames.Count; i++)
                {
                    // Null sheet names become empty strings so the prompt text and keywords below
                    // can be built from them.
                    SheetsNames.Add(sheetNames[i] ?? "");
                }
                // For sheets "A" and "B" the prompt becomes "…[A(1)/B(2)]<1>", with the trailing
                // slash trimmed before "]<1>" is appended.
                string str = "选择图层标准类型:[";
                for (int i = 0; i < SheetsNames.Count; i++)
                {
                    str = str + SheetsNames[i] + string.Format("({0})/", i + 1);
                }
                str = str.TrimEnd('/');
                str += "]<1>";
                PromptKeywordOptions pko = new PromptKeywordOptions(str);

                for (int i = 0; i < SheetsNames.Count; i++)
                {
                    // The global name is the sheet name and the local name is the 1-based index
                    // plus the sheet name, for example "1A". The user can type either, and
                    // StringResult always returns the global name.
                    pko.Keywords.Add(SheetsNames[i], (i + 1).ToString() + SheetsNames[i]);
                }
                // With the first sheet as default and AllowNone set, pressing Enter selects the
                // first sheet.
                pko.Keywords.Default = pko.Keywords[0].GlobalName;
                pko.AllowNone = true;
                PromptResult pr = doc.Editor.GetKeywords(pko);
                if (pr.Status != PromptStatus.OK)
                    return;
                // The key is the global keyword name, which is the sheet name, so it can be passed
                // straight to the Excel reader as the sheet to load.
                string key = pr.StringResult;

                List<LyrObj> lyrObjList = ExcelHelper.GetListFromExcel(excelPath, key);
                if (lyrObjList != null)
                {
                    using (Transaction trans = db.TransactionManager.StartTransaction())
                    {
                        // The layer table is opened for write, with forceOpenOnLockedLayer set, so
                        // new records can be added.
                        LayerTable lt = trans.GetObject(db.LayerTableId, OpenMode.ForWrite, false, true) as LayerTable;
                        LinetypeTable lyrType = trans.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
                        foreach (LyrObj lyrObj in lyrObjList)
                        {
                            LayerTableRecord lyr;
                            // Missing layers are created with every property from the row.
                            // Existing layers are updated in place, so their ObjectIds and the
                            // entities on them are kept.
                            if (!lt.Has(lyrObj.Name))
                            {
                                lyr = new LayerTableRecord();
                                lyr.Name = lyrObj.Name;
                                lyr.IsOff = lyrObj.IsOff;
                                lyr.IsFrozen = lyrObj.IsFrozen;
                                lyr.IsLocked = lyrObj.IsLocked;
                                lyr.Color = lyrObj.ColorType;
                                lyr.LineWeight = lyrObj.LyrLineWeight;
                                lyr.IsPlottable = lyrObj.IsPlottable;
                                lyr.ViewportVisibilityDefault = lyrObj.VptVisibile;
                                lyr.Description = lyrObj.Illustration;
                                lt.Add(lyr);
                                trans.AddNewlyCreatedDBObject(lyr, true);
                            }
                            else
                            {
                                lyr = trans.GetObject(lt[lyrObj.Name], OpenMode.ForWrite, false, true) as LayerTableRecord;
                                lyr.IsOff = lyrObj.IsOff;
                                // AutoCAD does not allow the current layer to be frozen, so that
                                // layer's frozen state is left as it is.
                                if (db.Clayer != lyr.ObjectId)
                                {
                                    lyr.IsFrozen = lyrObj.IsFrozen;
                                }
                                lyr.IsLocked = lyrObj.IsLocked;
                                lyr.Color = lyrObj.ColorType;
                                lyr.LineWeight = lyrObj.LyrLineWeight;
                                lyr.IsPlottable = lyrObj.IsPlottable;
                                lyr.ViewportVisibilityDefault = lyrObj.VptVisibile;
                                lyr.Description = lyrObj.Illustration;
                            }
                            // Transparency and linetype are set after the branch, so they apply to
                            // both new and existing layers.
                            lyr.Transparency = lyrObj.Transparency;

                            // A linetype name that is not loaded in the drawing falls back to
                            // Continuous, which is present in every drawing.
                            if (!lyrType.Has(lyrObj.LyrLineType))
                            {
                                lyr.LinetypeObjectId = lyrType["Continuous"];
                            }
                            else
                                lyr.LinetypeObjectId = lyrType[lyrObj.LyrLineType];
                        }
                        // All layer changes are committed together, so an exception on any row
                        // leaves the layer table unchanged.
                        trans.Commit();
                    }
                }
                else
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(key + "表中无图层数据！");

            }
        }


        [CommandMethod("ExtractDwgs")]
        public void ExtractMultiDwg() //多设备主控图dwg按位号提取独立dwg
        {
            DocumentCollection dm = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            Document doc = dm.MdiActiveDocument;
            Database cdb = doc.Database;
            List<string> blkNames = new List<string>();
            // Output goes to a folder in My Documents named after the drawing file without its
            // extension, for example Documents\Plan for Plan.dwg.
            string cdbPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "\\" + Path.GetFileNameWithoutExtension(doc.Name);
            if (!Directory.Exists(cdbPath))
                Directory.CreateDirectory(cdbPath);
            using (Transaction trans = cdb.TransactionManager.StartTransaction())
            {

                // Only the current space is scanned, so block references in other layouts are
                // ignored.
                BlockTableRecord btr = trans.GetObject(cdb.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                foreach (ObjectId objId in btr)
                {
                    Entity ent = objId.GetObject(OpenMode.ForWrite, false, true) as Entity;
                    if (ent is BlockReference)
                    {
                        BlockReference blk=ent as BlockReference;
                        BlockTableRecord blkDef = trans.GetObject(blk.BlockTableRecord, OpenMode.ForWrite, false, true) as BlockTableRecord;
                        // Only block references with attributes are exported, and the text of the
                        // first attribute becomes the output file name.
                        if (blk.AttributeCollection.Count > 0)
                        {
                            DBObject dbObject = trans.GetObject(blk.AttributeCollection[0], OpenMode.ForRead);
                            if (dbObject is AttributeReference)
                            {
                                AttributeReference att = dbObject as AttributeReference;
                                string name = FileComFun.FileNameValid(att.TextString);
                                // A cleaned name starting with that character gets the prefix "A".
                                if (name.StartsWith("无"))
                                {
                                    name = "A" + name;
                                }
                                // Names are de-duplicated across the whole run. Only the first
                                // block reference with a given name is exported, even if later
                                // ones sit on other layers.
                                if (!blkNames.Contains(name))
                                {
                                    System.Threading.Thread.Sleep(1000);
                                    blkNames.Add(name);
                                    ObjectIdCollection blkIds = new ObjectIdCollection();
                                    blkIds.Add(blk.ObjectId);
                                    // Each block reference's layer name becomes a subfolder, so
                                    // the file path is Documents\<drawing>\<layer>\<name>.dwg.
                                    string cdbLayerDir = cdbPath + "\\" + blk.Layer; //dwg按图层分类
                                    if (!Directory.Exists(cdbLayerDir))
                                        Directory.CreateDirectory(cdbLayerDir);
                                    string blkPath = cdbLayerDir + "\\" + name + ".dwg";
                                    // A fresh database with default contents is created for each
                                    // exported block.
                                    using (Database bdb = new Database(true, true))
                                    {
                                        using (Transaction transx = bdb.TransactionManager.StartTransaction())
                                        {
                                            try
                                            {
                                                BlockTable block = transx.GetObject(bdb.BlockTableId, OpenMode.ForWrite, false, true) as BlockTable;
                                                BlockTableRecord model = transx.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(bdb), OpenMode.ForWrite, false, true) as BlockTableRecord;
                                                // Only the one block reference is cloned, together
                                                // with whatever it depends on, into the new
                                                // database's current space. Replace overwrites
                                                // same-named records already in the target.
                                                cdb.WblockCloneObjects(blkIds, bdb.CurrentSpaceId, new IdMapping(), DuplicateRecordCloning.Replace, false);
                                                // The transaction is committed before SaveAs so the
                                                // cloned objects are written to the file.
                                                transx.Commit();
                                                bdb.SaveAs(blkPath, DwgVersion.AC1027);
                                            }
                                            catch (System.Exception ex)
                                            {
                                                // A failure is reported for that block only, and the
                                                // loop carries on with the next reference.
                                                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog(ex.Message);
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        [CommandMethod("PeltetixStdTextStyle")]
        public void PeltetixStdTextStyle()
        {
            PeltetixStdTextUserControl zbStdTextUc = new PeltetixStdTextUserControl();
            // Show opens the window modelessly, so the command returns while the window stays open
            // at a fixed 400 by 300 size.
            System.Windows.Window window = new Window { Content = zbStdTextUc, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            window.Height = 300;
            window.Width = 400;
            window.ResizeMode = ResizeMode.NoResize;
            window.Show();
        }
    }
}
