/*
 * Runs the plug-in's block commands end to end and checks their results as text. Each test opens
 * an XML drawing through Cad.Open and types command answers through Cad.Run. It then compares the
 * host's LIST of model space, with the first word of each line dropped, or a block definition's
 * entities given as type@point. RunWithDialogs answers message boxes and the open-file dialog
 * while a command runs. DrawingFile writes drawings for RplBlk to import.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using WinApp = System.Windows.Forms.Application;

namespace ObraRix.Tests
{
    public class BlockTests
    {
        // A DOOR reference (handle 21) with its attribute, and a text (handle 23).
        private const string Door = @"<Drawing>
  <LayerTableRecord Name='A-DOOR' />
  <BlockTableRecord Name='DOOR'>
    <Line Start='0,0,0' End='900,0,0' />
    <DBText TextString='M' Position='100,200,0' Height='100' />
    <AttributeDefinition Tag='NO' TextString='M1' Position='0,100,0' />
  </BlockTableRecord>
  <BlockReference Layer='A-DOOR' Block='DOOR' Position='2000,0,0'><Attribute Tag='NO' TextString='M2' /></BlockReference>
  <DBText TextString='3.000' Position='0,500,0' Height='250' />
</Drawing>";

        /// <summary>
        /// Expected LIST of the Door drawing when a command changes nothing: the DOOR reference
        /// with its attribute value, then the free text.
        /// </summary>
        private const string Unchanged = "BlockReference layer=A-DOOR block=DOOR at=(2000,0,0) rotation=0 scale=(1,1,1) NO=\"M2\"|DBText layer=0 at=(0,500,0) height=250 rotation=0 text=\"3.000\"";

        /// <summary>The host's LIST of model space, one entity a line, without handles.</summary>
        private static string List() =>
            string.Join("|", Cad.Run("LIST").Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("Command:") && !l.StartsWith("Layer "))
                .Select(l => l.Substring(l.IndexOf(' ') + 1)));

        /// <summary>The entities of the named block, as type@point.</summary>
        private static string Block(string name)
        {
            var db = AcApp.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var btr = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[name], OpenMode.ForRead);
                // Each entity shows as its type and one point with spaces removed. A Line uses its
                // start, a Circle its centre, and anything else its Position, read dynamically, so
                // a type with no Position throws. Texts mirrored in X get a " mirrored" suffix.
                return string.Join("|", btr.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).Select(o =>
                    o.GetType().Name + "@" + (o is Line l ? l.StartPoint : o is Circle c ? c.Center : ((dynamic)o).Position).ToString().Replace(" ", "")
                    + (o is TextBase m && m.IsMirroredInX ? " mirrored" : "")));
            }
        }

        /// <summary>Runs the lines while answering each message box and file dialog as a user would: OK, or the file to open.</summary>
        private static string RunWithDialogs(string file, params string[] lines)
        {
            using (var timer = new Timer { Interval = 100 })
            {
                // A Windows Forms timer ticks on the UI thread, so these answers only come while a
                // message loop pumps, such as the one a modal dialog opened by the command runs.
                timer.Tick += (s, e) =>
                {
                    foreach (var f in WinApp.OpenForms.Cast<Form>().ToList())
                    {
                        // Message boxes are recognised by the name of their form type rather than
                        // by their caption.
                        if (f.GetType().Name == "MessageBoxForm") f.Close();
                        else if (f.Text == "打开DWG文件")
                        {
                            // The path box is the first control of exactly ComboBox type whose
                            // text is still empty, so derived combo-box types are skipped.
                            f.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.Text == "").Text = file;
                            f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
                        }
                    }
                };
                timer.Start();
                // The timer is disposed once Run returns, so later commands in the same test get
                // no automatic answers.
                return Cad.Run(lines);
            }
        }

        [Fact]
        public void AlterRenameBlockDefaultNameCountsUpFromTheHighestSuffix()
        {
            Cad.Open(Door);
            // Answer D takes the default name, one past the highest numeric suffix; DOOR has no
            // suffix, so the default is DOOR_1.
            Assert.Contains("已成功命名新块DOOR_1", Cad.Run("AlterRenameBlock", "21", "D"));
            // The renamed reference comes second in LIST, after the text, and sits on layer 0
            // instead of A-DOOR.
            Assert.Equal("BlockReference layer=0 block=DOOR_1 at=(2000,0,0) rotation=0 scale=(1,1,1) NO=\"M2\"", List().Split('|')[1]);
            // The new definition holds the entities at their drawing positions: the text at
            // 100,200, inside a reference at 2000,0, becomes 2100,200.
            Assert.Equal("Line@(2000,0,0)|DBText@(2100,200,0)|AttributeDefinition@(2000,100,0)", Block("DOOR_1"));

            // The renamed reference is no longer handle 21, so its handle is read back from the
            // drawing.
            var copy = Cad.Entities().OfType<BlockReference>().Single().Handle.ToString();
            // Lowercase d is accepted too, and the default name counts on past DOOR_1 to DOOR_2.
            Assert.Contains("已成功命名新块DOOR_2", Cad.Run("AlterRenameBlock", copy, "d"));

            // 块名中间有下划线
            Cad.Open(Door.Replace("</Drawing>", "<BlockTableRecord Name='A_B' /><BlockReference Block='A_B' /></Drawing>"));
            // An underscore inside the name is not a numeric suffix, so the count starts at A_B_1.
            Assert.Contains("已成功命名新块A_B_1", Cad.Run("AlterRenameBlock", Cad.Entities().Last().Handle.ToString(), "D"));
        }

        [Fact]
        public void AlterRenameBlockTakesTheTypedNameByDefault()
        {
            Cad.Open(Door);
            // An empty answer at the option prompt chooses the typed-name option, which then reads
            // NEWDOOR.
            Cad.Run("AlterRenameBlock", "21", "", "NEWDOOR");
            Assert.Equal("NEWDOOR", Cad.Entities().OfType<BlockReference>().Single().Name);
        }

        /// <summary>
        /// Each row ends either by typing the existing name DOOR or by cancelling at a different
        /// prompt of the three commands, so every early exit is covered.
        /// </summary>
        [Theory]
        [InlineData("AlterRenameBlock", "21", "I", "DOOR")]
        [InlineData("AlterRenameBlock", "*Cancel*")]
        [InlineData("AlterRenameBlock", "21", "*Cancel*")]
        [InlineData("AlterRenameBlock", "21", "I", "*Cancel*")]
        [InlineData("MirrorExcludeText2", "21", "0,1000", "100,1000", "*Cancel*")]
        [InlineData("MirrorExcludeText", "21", "*Cancel*")]
        [InlineData("MirrorExcludeText", "21", "0,1000", "*Cancel*")]
        [InlineData("MirrorExcludeText", "21", "0,1000", "100,1000", "*Cancel*")]
        [InlineData("MyWBlock", "21", "*Cancel*")]
        public void ATakenNameOrACancelledPromptLeavesTheDrawingAsItWas(params string[] lines)
        {
            Cad.Open(Door);
            RunWithDialogs(null, lines);
            Assert.Equal(Unchanged, List());
            // On every such exit the selected reference must also lose its highlight.
            Assert.False(Cad.Entities()[0].IsHighlighted);
        }

        [Fact]
        public void MirrorExcludeText2KeepsTheMirroredBlockAsANewBlock()
        {
            Cad.Open(Door);
            // Mirroring about the horizontal line y=1000 sends the reference at 2000,0 to
            // 2000,2000, and the new block is kept.
            Cad.Run("MirrorExcludeText2", "21", "0,1000", "100,1000", "是");
            // The source stays, and the mirrored reference of DOOR1 is added last, on layer 0.
            Assert.Equal(Unchanged + "|BlockReference layer=0 block=DOOR1 at=(2000,2000,0) rotation=0 scale=(1,1,1)", List());
            // Inside DOOR1 the texts keep their mirrored flag; the text at 2100,200 maps to
            // 2100,1800, because y becomes 2000 - 200.
            Assert.Equal("Line@(2000,2000,0)|DBText@(2100,1800,0) mirrored|AttributeDefinition@(2000,1900,0) mirrored", Block("DOOR1"));

            // 只选文字：文字照常镜像
            Cad.Run("MirrorExcludeText2", "23", "0,1000", "100,1000", "是");
            // A text selected on its own is copied as plain mirrored text at 0,1500, not wrapped
            // in a block.
            Assert.EndsWith("block=DOOR1 at=(2000,2000,0) rotation=0 scale=(1,1,1)|DBText layer=0 at=(0,1500,0) height=250 rotation=0 text=\"3.000\"", List());

            // 两个块一同镜像到一个新块，块名跳过已有的DOOR1
            Cad.Run("MirrorExcludeText2", "21 " + Cad.Entities().OfType<BlockReference>().Last().Handle, "0,1000", "100,1000", "是");
            Assert.EndsWith("|BlockReference layer=0 block=DOOR2 at=(2000,0,0) rotation=0 scale=(1,1,1)", List());
            // Both references go into the one block DOOR2, which holds the three entities of each.
            Assert.Equal(6, Block("DOOR2").Split('|').Length);
        }

        [Fact]
        public void MirrorExcludeText2WithoutANewBlockAddsMirroredCopies()
        {
            Cad.Open(Door);
            Cad.Run("MirrorExcludeText2", "ALL", "0,1000", "100,1000", "否");
            // The copy keeps its block and layer, and the mirror shows as X scale -1 with a
            // rotation of 3.1416. Flipping X and then turning by π maps (x,y) to (x,-y), which is
            // the reflection about the horizontal line.
            Assert.EndsWith("|BlockReference layer=A-DOOR block=DOOR at=(2000,2000,0) rotation=3.1416 scale=(-1,1,1)|DBText layer=0 at=(0,1500,0) height=250 rotation=0 text=\"3.000\"", List());
        }

        [Fact]
        public void MirrorExcludeTextMirrorsIntoANewBlockWithReadableTexts()
        {
            Cad.Open(Door);
            // N keeps the source. The new reference sits at 0,0 because its block holds the
            // mirrored entities at their drawing positions.
            Cad.Run("MirrorExcludeText", "21 23", "0,1000", "100,1000", "N");//文字不在选择之列
            Assert.Equal(Unchanged + "|BlockReference layer=0 block=DOOR_1 at=(0,0,0) rotation=0 scale=(1,1,1)", List());
            // The DBText is not flagged mirrored and sits at 2180,1800 rather than the plain
            // mirror point 2100,1800, while the attribute definition stays mirrored.
            Assert.Equal("Line@(2000,2000,0)|DBText@(2180,1800,0)|AttributeDefinition@(2000,1900,0) mirrored", Block("DOOR_1"));
            Assert.False(Cad.Entities()[0].IsHighlighted);

            Cad.Run("MirrorExcludeText", "21", "0,1000", "100,1000", "Y");
            // Y removes the source, so no reference of block DOOR is left.
            Assert.DoesNotContain("block=DOOR at", List());

            // 不同块的两个参照：各自生成新块
            Cad.Open(Door.Replace("</Drawing>", "<BlockTableRecord Name='WIN2'><DBText TextString='C' Position='200,200,0' Height='100' /></BlockTableRecord>"
                + "<BlockReference Block='WIN2' Position='5000,0,0' /></Drawing>"));
            // Handles are typed in hexadecimal.
            Cad.Run("MirrorExcludeText", string.Join(" ", Cad.Entities().OfType<BlockReference>().Select(b => b.Handle.Value.ToString("X"))), "0,1000", "100,1000", "N");
            Assert.EndsWith("|BlockReference layer=0 block=DOOR_1 at=(0,0,0) rotation=0 scale=(1,1,1)|BlockReference layer=0 block=WIN2_1 at=(0,0,0) rotation=0 scale=(1,1,1)", List());
            // WIN2's text at 5200,200 ends at 5280,1800, shifted the same 80 in X as the DOOR
            // text.
            Assert.Equal("DBText@(5280,1800,0)", Block("WIN2_1"));

            // 块内及嵌套块内的天正文字同样保持可读
            Cad.Open(@"<Drawing><BlockTableRecord Name='TAG'><TchText TextString='N' Position='0,0,0' Height='100' /></BlockTableRecord>
  <BlockTableRecord Name='DOOR'><TchText TextString='T' Position='300,200,0' Height='100' /><BlockReference Block='TAG' Position='500,0,0' /></BlockTableRecord>
  <BlockReference Block='DOOR' Position='2000,0,0' /></Drawing>");
            Cad.Run("MirrorExcludeText", "ALL", "0,1000", "100,1000", "N");
            // The TchText of the nested TAG block, at 2500,0 in the drawing, lands at 2500,2000
            // directly in DOOR_1, which holds no TAG reference. These points are the exact mirror
            // points, unlike the DBText above.
            Assert.Equal("TchText@(2300,1800,0)|TchText@(2500,2000,0)", Block("DOOR_1"));
        }

        [Fact]
        public void FloorHeightTableStepsTheElevationsUpFromTheLowest()
        {
            Cad.Open(@"<Drawing><DBText TextString='0.000' Position='0,0,0' /><DBText TextString='3.000' Position='0,3000,0' />
  <DBText TextString='6.000' Position='0,6000,0' /><DBText TextString='屋面' Position='0,9000,0' /><Line Start='0,0,0' End='1000,0,0' /></Drawing>");
            // With a step of 3.6, the numeric texts ordered by Y become 0.000 (kept), 3.6 and 7.2;
            // the non-numeric text and the line only raise alerts.
            var output = Cad.Run("FloorHeightTable", "ALL", "3.6");
            Assert.Contains("[Alert] 选择内容中含有非纯数字：屋面", output);
            Assert.Contains("[Alert] 您选择的实体中含有非文本数据", output);
            Assert.Equal(new[] { "0.000", "3.6", "7.2", "屋面" }, Cad.Entities().OfType<DBText>().Select(t => t.TextString));

            Assert.Contains("[Alert] 必须输入纯数字", Cad.Run("FloorHeightTable", "ALL", "3米"));
            // A non-numeric step only raises the alert and leaves the earlier result 3.6 in place.
            Assert.Equal("3.6", Cad.Entities().OfType<DBText>().ElementAt(1).TextString);
            Assert.Contains("[Alert] 必须输入纯数字", Cad.Run("FloorHeightTable", "ALL", ""));
            // A selection with no text at all must end without any exception.
            Assert.DoesNotContain("Exception", Cad.Run("FloorHeightTable", Cad.Entities().OfType<Line>().Single().Handle.ToString(), "3.6"));

            // 两列标高，同一行Y相同，选择顺序不是自下而上
            Cad.Open(@"<Drawing><DBText TextString='6.000' Position='0,6000,0' /><DBText TextString='0.000' Position='0,0,0' /><DBText TextString='3.000' Position='0,3000,0' />
  <DBText TextString='3.000' Position='9000,3000,0' /><DBText TextString='0.000' Position='9000,0,0' /></Drawing>");
            Cad.Run("FloorHeightTable", "ALL", "3.6");
            // Texts at one Y get the same value whatever the selection order. Here the lowest text
            // at x=0 is rewritten as 0, while the lowest text at x=9000 keeps 0.000.
            Assert.Equal(new[] { "7.2", "0", "3.6", "3.6", "0.000" }, Cad.Entities().OfType<DBText>().Select(t => t.TextString));
        }

        // Two DOOR references (21, 22) and a WIN reference (23).
        private const string Doors = @"<Drawing>
  <LayerTableRecord Name='A-DOOR' />
  <BlockTableRecord Name='DOOR'><Line Start='0,0,0' End='900,0,0' /></BlockTableRecord>
  <BlockTableRecord Name='WIN'><Line Start='0,0,0' End='1500,0,0' /></BlockTableRecord>
  <BlockReference Layer='A-DOOR' Block='DOOR' Position='0,0,0' />
  <BlockReference Block='DOOR' Position='5000,0,0' />
  <BlockReference Block='WIN' Position='0,3000,0' />
</Drawing>";

        /// <summary>
        /// Gives every block reference after the first as name@layer. After a replacement the two
        /// DOOR references come after WIN on their old layers; an untouched drawing gives DOOR@0
        /// WIN@0.
        /// </summary>
        private static string Replaced() => string.Join(" ", Cad.Entities().Cast<BlockReference>().Skip(1).Select(b => b.Name + "@" + b.Layer));

        private static string DrawingFile(string xml)
        {
            // A unique temporary .dwg path holding the XML; the file is not deleted afterwards.
            var path = Path.Combine(Path.GetTempPath(), "obrarix-" + Guid.NewGuid().ToString("N") + ".dwg");
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void RplBlkReplacesEveryReferenceOfTheBlockByThePickedOne()
        {
            Cad.Open(Doors);
            // Option 1 takes the block of the picked reference 23, WIN, for every DOOR reference,
            // and each reference keeps its layer.
            Cad.Run("RplBlk", "21", "1", "23");
            Assert.Equal("WIN@A-DOOR WIN@0", Replaced());
        }

        [Fact]
        public void RplBlkImportsTheSingleBlockOfADrawingFile()
        {
            Cad.Open(Doors);
            // The answer 2导入 counts as option 2; the dialog is given the generated file, and its
            // only block, DOOR2, is imported.
            RunWithDialogs(DrawingFile("<Drawing><BlockTableRecord Name='DOOR2'><Circle Radius='450' /></BlockTableRecord><BlockReference Block='DOOR2' /></Drawing>"), "RplBlk", "21", "2导入");
            Assert.Equal("DOOR2@A-DOOR DOOR2@0", Replaced());
            Assert.Equal("Circle@(0,0,0)", Block("DOOR2"));
        }

        [Fact]
        public void RplBlkRefusesAnImportedBlockWhoseNameIsTaken()
        {
            Cad.Open(Doors);
            var output = RunWithDialogs(DrawingFile("<Drawing><BlockTableRecord Name='WIN' /><BlockReference Block='WIN' /></Drawing>"), "RplBlk", "21", "2");
            Assert.Contains("[Alert] 已存在同名块【WIN】，请修改插入的块名！", output);
            // After the refusal the drawing is unchanged.
            Assert.Equal("DOOR@0 WIN@0", Replaced());
        }

        [Fact]
        public void RplBlkInsertsAWholeDrawingFileUnderATypedFreeName()
        {
            Cad.Open(Doors);
            // The typed names are refused in turn: WIN exists in the drawing and MARK exists in
            // the file. DOOR3 is free, and the file's model space becomes DOOR3's content.
            var output = RunWithDialogs(DrawingFile("<Drawing><BlockTableRecord Name='MARK' /><Line Start='0,0,0' End='10,0,0' /><Circle Radius='5' /></Drawing>"),
                "RplBlk", "21", "2", "WIN", "MARK", "DOOR3");
            Assert.Contains("[Alert] 块名WIN已存在！", output);
            Assert.Contains("[Alert] 导入的DWG文件中已存在此块名MARK！", output);
            Assert.Equal("DOOR3@A-DOOR DOOR3@0", Replaced());
            Assert.Equal("Line@(0,0,0)|Circle@(0,0,0)", Block("DOOR3"));
        }

        [Fact]
        public void MyWBlockWritesTheSelectionAroundTheBasePointToItsFixedFile()
        {
            // E:\Temp\MyTestBlock.dwg is, under Mono, E:/Temp/MyTestBlock.dwg in the working folder; as on Windows, the folder must exist.
            Directory.CreateDirectory("E:/Temp");
            // Deleting first keeps a file from an earlier run from satisfying the test.
            File.Delete("E:/Temp/MyTestBlock.dwg");
            Cad.Open(Door);
            Cad.Run("MyWBlock", "21 23", "1000,0");
            AcApp.DocumentManager.Open("E:/Temp/MyTestBlock.dwg");
            // With base point 1000,0 the written entities shift 1000 in X: the reference moves
            // from 2000 to 1000 and the text from 0 to -1000.
            Assert.Equal("BlockReference layer=A-DOOR block=DOOR at=(1000,0,0) rotation=0 scale=(1,1,1) NO=\"M2\"|DBText layer=0 at=(-1000,500,0) height=250 rotation=0 text=\"3.000\"", List());
        }

        [Fact]
        public void MirrorExcludeTextCountsOnlyATrailingSuffixOfABlockNameWithDigits()
        {
            Cad.Open(Door.Replace("'DOOR'", "'M_0921'"));
            Cad.Run("MirrorExcludeText", "21", "0,1000", "100,1000", "N");
            Cad.Run("MirrorExcludeText", "21", "0,1000", "100,1000", "N");
            // The digits 0921 are part of the name, not a count, so two runs give M_0921_1 and
            // then M_0921_2.
            Assert.Equal(new[] { "M_0921", "M_0921_1", "M_0921_2" }, Cad.Entities().OfType<BlockReference>().Select(b => b.Name));
        }
    }
}
