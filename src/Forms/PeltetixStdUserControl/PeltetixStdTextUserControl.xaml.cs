/*
 * Code-behind for a WPF panel that adds a standard text style to the active AutoCAD drawing and
 * applies it to existing text. Three check boxes choose the discipline. ChangeText_Click creates
 * the text style for that discipline and commits it. It then calls ChangeTextStyle and
 * ChangeTextHeight in that order, each in its own transaction. Both walk model space through
 * BlockComFun.BlockRecursion with a TextComFun delegate. The selected check box is read again
 * inside each helper, so it must not change between the calls.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Windows;
using System.Windows.Controls;
using ObraRix.CommonFunction;

namespace ObraRix.Forms.PeltetixStdUserControl
{
    /// <summary>
    /// PeltetixStdTextUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class PeltetixStdTextUserControl : UserControl
    {
        /// <summary>
        /// These fields are set once, when the control is built, from the document that is active
        /// at that moment. Later clicks act on that document even if the user switches drawings.
        /// </summary>
        DocumentCollection docCol = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager;
        Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
        Autodesk.AutoCAD.DatabaseServices.Database acDb = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
        Autodesk.AutoCAD.EditorInput.Editor acEditor = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
        /// <summary>
        /// The window created here is replaced by the constructor's Window.GetWindow result.
        /// </summary>
        Window window = new Window();
        public PeltetixStdTextUserControl()
        {
            InitializeComponent();
            // Arch starts selected, so a new panel always has a discipline chosen. Setting it also
            // runs ArchText_Checked, which clears the other two.
            ArchText.IsChecked = true;
            window = Window.GetWindow(this);
        }

        /// <summary>
        /// The three Checked handlers make the boxes act as one group: checking one clears the
        /// other two. Unchecking a box checks nothing, so all three can end up clear. In that case
        /// ChangeText_Click does nothing.
        /// </summary>
        private void ArchText_Checked(object sender, RoutedEventArgs e)
        {
            if (ArchText.IsChecked == true)
            {
                StructText.IsChecked = false;
                MepText.IsChecked = false;
            }
        }

        private void StructText_Checked(object sender, RoutedEventArgs e)
        {
            if (StructText.IsChecked == true)
            {
                ArchText.IsChecked = false;
                MepText.IsChecked = false;
            }
        }

        private void MepText_Checked(object sender, RoutedEventArgs e)
        {
            if (MepText.IsChecked == true)
            {
                ArchText.IsChecked = false;
                StructText.IsChecked = false;
            }
        }

        /// <summary>
        /// Arch and MEP share one style name and font pair; Structure has its own. If the style
        /// name already exists, the handler only shows an alert and changes no text.
        /// </summary>
        private void ChangeText_Click(object sender, RoutedEventArgs e)
        {
            using (acDoc.LockDocument())
            {
                using (Transaction transaction = acDoc.Database.TransactionManager.StartTransaction())
                {
                    // The table is opened for read. UpgradeOpen is needed before Add can write the
                    // new record.
                    TextStyleTable textStyle = transaction.GetObject(acDoc.Database.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;

                    if ((ArchText.IsChecked == true) || (MepText.IsChecked == true))
                    {
                        if (!textStyle.Has("PeltetixArch&MEP"))
                        {
                            textStyle.UpgradeOpen();
                            TextStyleTableRecord textStyleTableRecord = new TextStyleTableRecord();

                            // Any exception in this block shows the same font-file alert. That
                            // includes exceptions from setting the font files, Add, Commit, and
                            // the two follow-up calls.
                            try
                            {
                                textStyleTableRecord.FileName = "simplex.shx";
                                textStyleTableRecord.BigFontFileName = "gbcbig.shx";
                                textStyleTableRecord.Name = "PeltetixArch&MEP";

                                textStyle.Add(textStyleTableRecord);
                                // The record must be registered with the transaction after Add.
                                // Otherwise it is not managed by the transaction or written by
                                // Commit.
                                transaction.AddNewlyCreatedDBObject(textStyleTableRecord, true);
                                // The commit comes before the follow-up calls. The new style then
                                // exists in the database when they open their own transactions and
                                // use its ObjectId.
                                transaction.Commit();


                                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("生成恒远标准字体样式完成！");
                                // Style replacement runs before the height pass. Both use the same
                                // check-box state to choose their branch.
                                ChangeTextStyle(textStyleTableRecord.ObjectId);
                                ChangeTextHeight();
                            }
                            catch
                            {
                                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("CAD字体文件夹中不包含simplex.shx和gbcbig.shx，请将以上两种字体复制到CAD安装目录下Fonts文件夹再重试！");
                            }
                        }
                        else
                        {
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("已有同名字体样式，请将[PeltetixArch&MEP]字体样式删除再试！");
                        }
                    }
                    else if (StructText.IsChecked == true)
                    {
                        // The Structure branch mirrors the Arch/MEP branch, with a different style
                        // name and primary font file.
                        if (!textStyle.Has("PeltetixStructure"))
                        {
                            textStyle.UpgradeOpen();
                            TextStyleTableRecord textStyleTableRecord = new TextStyleTableRecord();

                            try
                            {
                                textStyleTableRecord.FileName = "TssdEng.shx";
                                textStyleTableRecord.BigFontFileName = "gbcbig.shx";
                                textStyleTableRecord.Name = "PeltetixStructure";

                                textStyle.Add(textStyleTableRecord);
                                transaction.AddNewlyCreatedDBObject(textStyleTableRecord, true);
                                transaction.Commit();


                                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("生成恒远结构标准字体样式完成！");
                                ChangeTextStyle(textStyleTableRecord.ObjectId);
                                ChangeTextHeight();
                            }
                            catch
                            {
                                Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("CAD字体文件夹中不包含TssdEng.shx和gbcbig.shx，请将以上两种字体复制到CAD安装目录下Fonts文件夹再重试！");
                            }
                        }
                        else
                        {
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("已有同名字体样式，请将[PeltetixStructure]字体样式删除再试！");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks model space with TextComFun.UpdateTextHeight and passes the same value twice: 1.18
        /// for Structure, 1 for Arch or MEP. It runs inside its own document lock and transaction,
        /// separate from the one that created the style.
        /// </summary>
        void ChangeTextHeight()
        {
            using (acDoc.LockDocument())
            {
                using (Transaction transaction = acDoc.Database.TransactionManager.StartTransaction())
                {
                    BlockComFun.recursionEntityHeight recursionDelegate = TextComFun.UpdateTextHeight;
                    BlockTable acBlkTbl = transaction.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // The recursion starts from the model-space record, opened for read.
                    BlockTableRecord acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    // An empty list is handed to BlockRecursion on each call, so nothing carries
                    // over between runs.
                    System.Collections.Generic.List<string> blockNameInCurrLayoutRef = new System.Collections.Generic.List<string>();

                    try
                    {
                        if (StructText.IsChecked == true)
                        {
                            BlockComFun.BlockRecursion(acDb, transaction, acBlkTblRec, recursionDelegate, 1.18, 1.18, blockNameInCurrLayoutRef);
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("文字高度宽度和原文字统一成功！");
                        }
                        else if ((ArchText.IsChecked == true) || (MepText.IsChecked == true))
                        {
                            BlockComFun.BlockRecursion(acDb, transaction, acBlkTblRec, recursionDelegate, 1d, 1d, blockNameInCurrLayoutRef);
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("文字高度宽度和原文字统一成功！");
                        }

                    }
                    catch (Exception ex)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("命令错误，发现问题：" + ex.Message.ToString() + "请先使用PU清理图纸或联系开发人员！");
                    }
                    // Regen redraws the drawing. Commit follows, so the height changes are saved
                    // whether or not an error was reported.
                    acEditor.Regen();
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Uses TextComFun.UpdateTextStyle to point text found from model space at the given style
        /// id. The id comes from the record ChangeText_Click has just committed.
        /// </summary>
        void ChangeTextStyle(ObjectId textStyleId)
        {
            using (acDoc.LockDocument())
            {
                using (Transaction transaction= acDoc.Database.TransactionManager.StartTransaction())
                {
                    BlockComFun.recursionEntityStyle recursionDelegate = TextComFun.UpdateTextStyle;
                    BlockTable acBlkTbl = transaction.GetObject(acDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord acBlkTblRec = transaction.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                    System.Collections.Generic.List<string> blockNameInCurrLayoutRef = new System.Collections.Generic.List<string>();

                    try
                    {
                        // Both branches make the same call. The check boxes only decide whether
                        // the walk runs at all: with none selected, it is skipped, but Regen and
                        // Commit still run.
                        if (StructText.IsChecked == true)
                        {
                            BlockComFun.BlockRecursion(acDb, transaction, acBlkTblRec, recursionDelegate, textStyleId, blockNameInCurrLayoutRef);
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("标准字体替换成功！");
                        }
                        else if ((ArchText.IsChecked == true) || (MepText.IsChecked == true))
                        {
                            BlockComFun.BlockRecursion(acDb, transaction, acBlkTblRec, recursionDelegate, textStyleId, blockNameInCurrLayoutRef);
                            Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("标准字体替换成功！");
                        }

                    }
                    catch (Exception ex)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("命令错误，发现问题：" + ex.Message.ToString() + "请先使用PU清理图纸或联系开发人员！");
                    }
                    // As in ChangeTextHeight, Regen and Commit run even after a caught error,
                    // keeping any partial style changes.
                    acEditor.Regen();
                    transaction.Commit();
                }
            }
        }
    }
}
