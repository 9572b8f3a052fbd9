/*
 * Brings drawing files into the active AutoCAD drawing and builds block thumbnails. InsertBlk
 * reads a DWG into a side database, turns it into a block definition in the active drawing, and
 * then shows a small scale panel. It repeats a drag jig so the user can place that block as many
 * times as wanted. The two AddPreview overloads return a WPF thumbnail: one for a whole DWG file
 * wrapped as a block in a scratch database, the other for the definition behind an existing block
 * reference. InsertBlk and the file-based AddPreview hold the active document's lock while they
 * touch databases.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Windows.Data;
using ObraRix.Forms.UserControls;
using DrawingColor = System.Drawing.Color;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Image = System.Drawing.Image;
using Window = System.Windows.Window;
using WindowsPoint = System.Windows.Point;
using ImageSource = System.Windows.Media.ImageSource;
using IOPath = System.IO.Path;
using System.Media;
using Color = Autodesk.AutoCAD.Colors.Color;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows;
using System.Linq;
using System.Windows.Forms;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using System.Windows.Media;

#endregion

namespace ObraRix.CommonFunction {
    public class PeltetixStdComFun {
        /// <summary>
        /// Native Win32 call used to move keyboard focus back to the drawing window after the
        /// modeless scale panel opens.
        /// </summary>
        [DllImport("user32.dll")]

        public static extern int SetFocus(IntPtr hWnd);


        /// <summary>
        /// 插入块
        /// </summary>
        /// <param name="fullPath"></param>
        public void InsertBlk(string fullPath) {
            // A null or empty path does nothing at all: no block is made and no panel is shown.
            if (!string.IsNullOrEmpty(fullPath)) {
                string fileDwg = fullPath;//文件路径全称

                // Set by one of the two branches below to the block definition the jig loop
                // places; every other way out returns before the loop.
                ObjectId btrId = new ObjectId();
                Document acDoc = Application.DocumentManager.MdiActiveDocument;
                Database destDb = acDoc.Database;

                // Side database with no default objects, filled from the file. It is disposed at
                // the end of this block.
                using (Database sourceDb = new Database(false, true)) {
                    {
                        //使用对象列表
                        ObjectIdCollection sourceIds = new ObjectIdCollection();
                        string blockName = string.Empty;
                        try {
                            //读取文件到Database
                            sourceDb.ReadDwgFile(fileDwg, FileShare.Read, true, "");
                            // Changing the active drawing's database from this code path needs the
                            // document lock.
                            using (acDoc.LockDocument()) {

                                using (Transaction transaction = sourceDb.TransactionManager.StartTransaction()) {
                                    List<string> nameList = new List<string>();

                                    BlockTable blockTable = transaction.GetObject(sourceDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                                    BlockTableRecord model = transaction.GetObject(sourceDb.CurrentSpaceId, OpenMode.ForRead) as BlockTableRecord;
                                    int otherCount = 0, blockCount = 0;
                                    string refBlockName = "";
                                    ObjectIdCollection ids = new ObjectIdCollection();
                                    // Sorts the source's current space: each block reference adds
                                    // its definition id to ids and records its name, and every
                                    // other entity only increases otherCount.
                                    foreach (ObjectId id in model) {
                                        Entity entity = transaction.GetObject(id, OpenMode.ForRead) as Entity;
                                        if (entity is BlockReference) {
                                            BlockReference bref = entity as BlockReference;
                                            blockCount++;
                                            ids.Add(bref.BlockTableRecord);
                                            refBlockName = bref.Name;
                                        }
                                        else {
                                            otherCount++;
                                        }
                                    }
                                    // A file holding exactly one block reference and nothing else
                                    // is treated as that block, and its definition is copied under
                                    // its own name. For example, a file whose space holds only one
                                    // reference to DOOR-A gives a block DOOR-A in the active
                                    // drawing.
                                    if (blockCount == 1 && otherCount == 0) {

                                        using (Transaction destTransaction = destDb.TransactionManager.StartTransaction()) {
                                            BlockTable destBlockTable = destTransaction.GetObject(destDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                                            // An existing definition with the same name is never
                                            // replaced. The user is alerted and the method returns
                                            // before any panel or jig appears.
                                            if (!destBlockTable.Has(refBlockName)) {
                                                // Deep-clones the referenced definition, with what
                                                // it depends on, into the active drawing's block
                                                // table.
                                                sourceDb.WblockCloneObjects(ids, destDb.BlockTableId, new IdMapping(),
                                                 DuplicateRecordCloning.Replace, false);
                                                // Looks the new definition up by name, while the
                                                // transaction is still open, to get the id the jig
                                                // places.
                                                btrId = destBlockTable[refBlockName];
                                                destTransaction.Commit();
                                            }
                                            else {
                                                Application.ShowAlertDialog("已存在同名块：" + refBlockName + "!");
                                                return;
                                            }
                                        }
                                    }
                                    else {
                                        // Any other content, such as several blocks or loose
                                        // geometry, becomes one new block named after the file.
                                        foreach (ObjectId id in blockTable) {
                                            BlockTableRecord btr = transaction.GetObject(id, OpenMode.ForRead) as BlockTableRecord;
                                            nameList.Add(btr.Name);
                                        }

                                        blockName = IOPath.GetFileNameWithoutExtension(fileDwg);
                                        // The name is checked against the source file's own block
                                        // table and the active drawing's, and a clash adds the
                                        // suffix once. For example, Stair.dwg that already
                                        // contains a Stair block, or a drawing that already has
                                        // one, gives Stair(复制).
                                        using (Transaction destTransaction = destDb.TransactionManager.StartTransaction()) {
                                            if (nameList.Contains(blockName) || ((BlockTable)destTransaction.GetObject(destDb.BlockTableId, OpenMode.ForRead)).Has(blockName)) {
                                                blockName += "(复制)";
                                            }
                                        }
                                        // With preserveSourceDatabase true, the whole source
                                        // drawing is copied into a new block definition in the
                                        // active drawing and its id is returned.
                                        btrId = destDb.Insert(blockName, sourceDb, true);
                                    }
                                }
                            }
                        }
                        catch (Exception e) {
                            // Read and copy failures are written to the command line and end the
                            // insert before any panel or jig appears.
                            Application.DocumentManager.MdiActiveDocument.Editor.WriteMessage("\n" + e.Message);
                            return;
                        }
                    }
                }

                // The scale panel is a small fixed-size modeless WPF window, so the drawing stays
                // usable while it is open. The same control instance is handed to every jig below.
                var insertScaleControl = new InsertScaleControl();
                var wd = new System.Windows.Window();
                wd.ResizeMode = System.Windows.ResizeMode.NoResize;
                wd.Height = 120;
                wd.Width = 200;
                wd.Content = insertScaleControl;

                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(wd);


                SetFocus(acDoc.Window.Handle);
                // Placement loop: each pass builds a fresh reference at the origin and lets the
                // user drag it. An OK result adds it to the drawing and starts another pass;
                // cancel or any other result ends the loop.
                while (true) {
                    BlockReference br = new BlockReference(Point3d.Origin, btrId);
                    SampleJigEnts myJig = new SampleJigEnts(insertScaleControl);
                    myJig.EntList.Add(br);
                    PromptResult pr1 = Application.DocumentManager.MdiActiveDocument.Editor.Drag(myJig);
                    if (pr1.Status == PromptStatus.OK) {
                        myJig.AddToDb();
                    }
                    else {
                        break;
                    }
                }

                // The panel closes only once the loop has ended.
                wd.Close();
            }
        }

        /// <summary>
        /// Reads the file into a scratch database, copies it as a block into a second database, and
        /// takes the thumbnail of that definition. Naming follows InsertBlk: the file name, with
        /// the suffix when the file already holds a block of that name. Any exception leaves the
        /// result null.
        /// </summary>
        public ImageSource AddPreview(string dwgPath) {
            ImageSource res = null;
            try {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                using (Database fileDb = new Database()) {
                    fileDb.ReadDwgFile(dwgPath, FileShare.ReadWrite, true, null);
                    // Built with default tables, so Insert has a block table to add the new
                    // definition to; nothing here touches the active drawing's database.
                    using (Database blockDb = new Database(true, false)) {
                        using (doc.LockDocument()) {
                            List<string> nameList = new List<string>();
                            using (Transaction transaction = fileDb.TransactionManager.StartTransaction()) {
                                BlockTable blockTable = transaction.GetObject(fileDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                                foreach (ObjectId id in blockTable) {
                                    BlockTableRecord btr = transaction.GetObject(id, OpenMode.ForRead) as BlockTableRecord;

                                    nameList.Add(btr.Name);
                                }
                            }

                            string blockName = IOPath.GetFileNameWithoutExtension(dwgPath);
                            if (nameList.Contains(blockName)) {
                                {
                                    blockName += "(复制)";
                                }
                            }

                            var btrId = blockDb.Insert(blockName, fileDb, true);

                            using (Transaction transaction = blockDb.TransactionManager.StartTransaction()) {
                                var br = transaction.GetObject(btrId, OpenMode.ForRead) as BlockTableRecord;
                                // The thumbnail is produced from the definition while its
                                // transaction is still open.
                                res = CMLContentSearchPreviews.GetBlockTRThumbnail(br);
                            }
                        }
                    }
                }
            }
            catch (Exception) {
            }

            return res;
        }


        /// <summary>
        /// Converts a WPF bitmap to a GDI+ Image by encoding it as BMP into memory and reading it
        /// back. The stream is left open because GDI+ reads from it for the life of the image.
        /// </summary>
        private System.Drawing.Image ImageSourceToGDI(System.Windows.Media.Imaging.BitmapSource src) {
            var ms = new MemoryStream();
            var encoder = new System.Windows.Media.Imaging.BmpBitmapEncoder();
            encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(src));
            encoder.Save(ms);
            ms.Flush();
            return System.Drawing.Image.FromStream(ms);
        }

        /// <summary>
        ///     大图预览对比
        /// </summary>
        /// <param name="acTrans"></param>
        /// <param name="br"></param>
        /// <returns></returns>
        public ImageSource AddPreview(Transaction acTrans, BlockReference br) {
            ImageSource res = null;

            // The using disposes the caller's transaction when this method returns, so the caller
            // cannot use it afterwards.
            using (acTrans) {
                var btr = acTrans.GetObject(br.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                // Anonymous and layout definitions give null instead of a thumbnail.
                if (!btr.IsAnonymous && !btr.IsLayout) {
                    res = CMLContentSearchPreviews.GetBlockTRThumbnail(btr);
                }
            }

            return res;
        }
    }
}
