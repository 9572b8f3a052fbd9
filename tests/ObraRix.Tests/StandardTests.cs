/*
 * Exercises the layer-standard and spreadsheet helpers end to end through the Cad helper: a
 * drawing is opened from XML, a command runs with answers to its prompts, and the LIST output or
 * the written files are checked. The layer tests read a shared workbook whose sheets drive
 * GenStdLyr. ExcelHelper's round-trip test builds its workbooks in a fresh temp folder and deletes
 * it afterwards. ExtractDwgs writes into a folder under My Documents named after the drawing,
 * which its test removes in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using NPOI.XSSF.UserModel;
using ObraRix.CommonFunction;
using Xunit;

namespace ObraRix.Tests
{
    public class StandardTests
    {
        /// <summary>
        /// Shared workbook read by both layer tests; its rows are the source of every expected
        /// layer value below, so editing the workbook changes these expectations.
        /// </summary>
        private const string Workbook = "/10.0.3.210/ObraRix/Data/标准图层/筑博标准化图层模板.xlsx";

        [Fact]
        public void GenStdLyrCreatesAndUpdatesTheLayersOfTheChosenSheet()
        {
            // The drawing already holds A-WALL with color 3 and a loaded DASHED linetype, so one
            // run shows an existing layer being overwritten (color becomes 1) next to new layers
            // that use the loaded linetype.
            Cad.Open("<Drawing><LinetypeTableRecord Name='DASHED' /><LayerTableRecord Name='A-WALL' Color='3' /></Drawing>");
            // The first answer picks the sheet by name; LIST then prints each layer with its state
            // flags, color, linetype, lineweight, transparency alpha and description.
            var list = Cad.Run("GenStdLyr", "建筑", "LIST");
            Assert.Contains("Layer A-WALL on color=1 linetype=Continuous lineweight=LineWeight030 transparency=255 description=墙体", list);
            Assert.Contains("Layer A-DOOR on locked color=4 linetype=DASHED lineweight=LineWeight018 transparency=127 description=门窗", list);
            // The sheet gives A-AXIS the linetype CENTER, which this drawing does not contain, and
            // the listing shows Continuous; an RGB color is listed as "255,0,0" rather than an
            // index, and a non-plotting layer adds noplot.
            Assert.Contains("Layer A-AXIS off frozen color=255,0,0 linetype=Continuous lineweight=ByLineWeightDefault transparency=255 noplot description=轴网", list);

            // Answering "2" selects the second sheet by position, and running over the same
            // drawing overwrites A-WALL again with that sheet's values.
            list = Cad.Run("GenStdLyr", "2", "LIST");
            Assert.Contains("Layer A-WALL on color=8 linetype=Continuous lineweight=LineWeight025 transparency=255 description=结构墙", list);
            Assert.Contains("Layer S-BEAM on color=2 linetype=Continuous lineweight=LineWeight050 transparency=178 description=梁", list);
        }

        [Fact]
        public void ExcelHelperReadsTheSheetsCellsIntoLayerSettings()
        {
            // Sheet names come back in workbook order, the same order the numeric answer in the
            // previous test relies on.
            Assert.Equal(new[] { "建筑", "结构" }, ExcelHelper.GetSheetsName(Workbook));
            var lyrs = ExcelHelper.GetListFromExcel(Workbook, "建筑");
            // Rows become layer settings in row order, one per layer name.
            Assert.Equal(new[] { "A-WALL", "A-DOOR", "A-AXIS" }, lyrs.Select(l => l.Name));
            // "开" FALSE turns the layer off; empty line weight and transparency give the defaults
            var axis = lyrs[2];
            Assert.Equal(new object[] { true, true, false, "255,0,0", "CENTER", LineWeight.ByLineWeightDefault, (byte)255, false, "轴网" },
                new object[] { axis.IsOff, axis.IsFrozen, axis.IsLocked, axis.ColorType.ToString(), axis.LyrLineType, axis.LyrLineWeight, axis.Transparency.Alpha, axis.IsPlottable, axis.Illustration });
            // The first two rows carry explicit transparency, giving alphas 255 and 127, while the
            // axis row's empty cell also yields 255.
            Assert.Equal(new byte[] { 255, 127 }, lyrs.Take(2).Select(l => l.Transparency.Alpha));
            // A sheet name not in the workbook yields null rather than an empty list.
            Assert.Null(ExcelHelper.GetListFromExcel(Workbook, "机电"));
        }

        [Fact]
        public void ExtractDwgsWritesEachAttributedBlockToItsLayersFolder()
        {
            // Two PUMP insertions on EQUIP share the attribute value P-101, one on PIPE has P/102,
            // and MARK has no attributes; the expected result is one file per distinct value and
            // none for MARK.
            var doc = Cad.Open(@"<Drawing>
  <LayerTableRecord Name='EQUIP' /><LayerTableRecord Name='PIPE' />
  <BlockTableRecord Name='PUMP'><Circle Center='0,0,0' Radius='100' /><AttributeDefinition Tag='NO' TextString='P' Position='0,150,0' /></BlockTableRecord>
  <BlockTableRecord Name='MARK'><Line Start='0,0,0' End='100,0,0' /></BlockTableRecord>
  <BlockReference Layer='EQUIP' Block='PUMP' Position='1000,0,0'><Attribute Tag='NO' TextString='P-101' /></BlockReference>
  <BlockReference Layer='PIPE' Block='PUMP' Position='2000,0,0'><Attribute Tag='NO' TextString='P/102' /></BlockReference>
  <BlockReference Layer='EQUIP' Block='PUMP' Position='3000,0,0'><Attribute Tag='NO' TextString='P-101' /></BlockReference>
  <BlockReference Layer='EQUIP' Block='MARK' Position='4000,0,0' />
</Drawing>");
            // Output folder is My Documents plus the drawing name without extension; the finally
            // block deletes it recursively so a later run starts empty.
            var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Path.GetFileNameWithoutExtension(doc.Name));
            try
            {
                Assert.DoesNotContain("[Alert]", Cad.Run("ExtractDwgs"));
                // Paths are taken relative to the output folder and sorted; the slash in P/102 is
                // dropped from the file name, and the repeated P-101 yields a single file.
                Assert.Equal(new[] { "EQUIP/P-101.dwg", "PIPE/P102.dwg" },
                    Directory.GetFiles(dir, "*.dwg", SearchOption.AllDirectories).Select(f => f.Substring(dir.Length + 1)).OrderBy(f => f));
                // Reopening a written file shows it holds only that one insertion, with its
                // original layer, position, unit scale and unaltered attribute text.
                Cad.Open(File.ReadAllText(Path.Combine(dir, "PIPE/P102.dwg")));
                Assert.Single(Cad.Entities());
                Assert.Contains("BlockReference layer=PIPE block=PUMP at=(2000,0,0) rotation=0 scale=(1,1,1) NO=\"P/102\"", Cad.Run("LIST"));
            }
            finally { Directory.Delete(dir, true); }
        }

        [Fact]
        public void ExcelHelperExportsOneColumnTablesAndReadsTheirColumnNamesAndCellValuesBack()
        {
            // A folder unique to each run, so repeated or parallel runs do not collide.
            var dir = Path.Combine(Path.GetTempPath(), "obrarix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var dt = new DataTable();
                dt.Columns.Add("编号");
                dt.Rows.Add("M1");
                dt.Rows.Add("M2");
                ExcelHelper.DataTableToExcel(dt, "门窗表", Path.Combine(dir, "table.xlsx"));
                // With the last argument true the first row becomes the column names, giving
                // column 编号 and two data rows; the false call below keeps that row as the first
                // data row.
                var read = ExcelHelper.ExcelToDataTable(Path.Combine(dir, "table.xlsx"), true, true);
                Assert.Equal(new[] { "编号" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { "M1", "M2" }, read.Rows.Cast<DataRow>().Select(r => r[0]));
                Assert.Equal(new[] { "编号", "M1", "M2" }, ExcelHelper.ExcelToDataTable(Path.Combine(dir, "table.xlsx"), true, false).Rows.Cast<DataRow>().Select(r => r[0]));

                // A head-only export writes the column names and no rows, so reading it back with
                // a header row gives zero data rows.
                ExcelHelper.DataTableToExcelHead(new List<string> { "编号" }, "门窗表", Path.Combine(dir, "head.xlsx"));
                Assert.Equal(0, ExcelHelper.ExcelToDataTable(Path.Combine(dir, "head.xlsx"), true, true).Rows.Count);

                // 列从 B 开始、C 列无标题，数据含布尔值和公式
                var workbook = new XSSFWorkbook();
                var sheet = workbook.CreateSheet();
                var names = sheet.CreateRow(0);
                names.CreateCell(1).SetCellValue("编号");
                names.CreateCell(3).SetCellValue("数量");
                var row = sheet.CreateRow(1);
                row.CreateCell(1).SetCellValue("C1");
                row.CreateCell(2).SetCellValue(true);
                // The formula cell is given a cached value of 5, and the reader returns it as the
                // text "5"; the boolean cell comes back as "True".
                row.CreateCell(3).SetCellFormula("2+3");
                row.GetCell(3).SetCellValue(5);
                using (var fs = File.Create(Path.Combine(dir, "sheet.xlsx"))) workbook.Write(fs);
                read = ExcelHelper.ExcelToDataTable(Path.Combine(dir, "sheet.xlsx"), false, true);
                // The empty header in column C becomes column3, "column" plus its one-based
                // position, while the wholly empty column A produces no column.
                Assert.Equal(new[] { "编号", "column3", "数量" }, read.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new object[] { "C1", "True", "5" }, read.Rows[0].ItemArray);
            }
            finally { Directory.Delete(dir, true); }
        }
    }
}
