/*
 * Exercises the RangeSel and EleBlkSum commands end to end. Each test writes a drawing as XML,
 * opens it through Cad.Open, feeds the command-line answers through Cad.Run, and then reads back
 * model space or the pickfirst set. RangeSel is checked for which numeric texts, MTexts,
 * dimensions, block references and tables fall inside bounds that include both ends. EleBlkSum is
 * checked for the device table it inserts at the answered point. All tests share the single host
 * that Cad starts, so each one opens a new drawing before running its commands.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace ObraRix.Tests
{
    public class ComputationTests
    {
        /// <summary>
        /// Builds one layer-0 DBText per value, stacked 500 units apart in Y (index 0 at y=0, index
        /// 2 at y=1000) so none overlap; values go into the XML attribute unescaped, so they must
        /// not contain quotes or angle brackets.
        /// </summary>
        private static string Texts(params string[] texts) =>
            string.Concat(texts.Select((t, i) => "<DBText Layer=\"0\" TextString=\"" + t + "\" Position=\"0," + i * 500 + ",0\" Height=\"250\" />"));

        /// <summary>Runs RangeSel with the bounds on every entity and returns the texts of the pickfirst set it leaves.</summary>
        private static string[] RangeSel(string drawing, string min, string max)
        {
            var doc = Cad.Open("<Drawing>" + drawing + "</Drawing>");
            // Answers the lower bound, the upper bound, and then the selection prompt with ALL, so
            // every entity in the drawing is considered.
            Cad.Run("RangeSel", min, max, "ALL");
            // SelectImplied reads the pickfirst set the command leaves behind; when Value is null,
            // picked stays null and the filter below yields an empty array.
            var picked = doc.Editor.SelectImplied().Value?.GetObjectIds().ToList();
            // Turns each picked entity into a comparable string: text contents, the block name for
            // references, and for anything else the measured value, which the cast assumes comes
            // from a Dimension.
            return Cad.Entities().Where(e => picked?.Contains(e.ObjectId) ?? false)
                .Select(e => e is DBText t ? t.TextString : e is MText m ? m.Contents : e is BlockReference b ? b.Name : ((Dimension)e).Measurement.ToString()).ToArray();
        }

        [Fact]
        public void RangeSelSelectsTheNumericTextsMtextsAndDimensionsBetweenTheBounds()
        {
            // 块中文字匹配时选中块参照本身
            var picked = RangeSel(Texts("3.5", "12", "abc") + "<MText Layer=\"0\" Contents=\"5\" Location=\"0,2000,0\" />"
                + "<AlignedDimension Layer=\"0\" XLine1Point=\"0,0,0\" XLine2Point=\"8,0,0\" DimLinePoint=\"0,5,0\" />"
                + "<BlockTableRecord Name=\"B6\">" + Texts("6") + "</BlockTableRecord><BlockTableRecord Name=\"B99\">" + Texts("99") + "</BlockTableRecord>"
                + "<BlockReference Layer=\"0\" Block=\"B6\" Position=\"5000,0,0\" /><BlockReference Layer=\"0\" Block=\"B99\" Position=\"6000,0,0\" />", "3", "10");
            // The dimension from (0,0) to (8,0) measures 8. 12 and the B99 reference are outside
            // 3..10 and abc is no number, while the B6 reference is picked because its nested text
            // 6 is in range.
            Assert.Equal(new[] { "3.5", "5", "8", "B6" }, picked);

            // EleBlkSum 的表格：单元格中的数量在范围内时选中表格
            var doc = Cad.Open("<Drawing><BlockTableRecord Name=\"灯\"><AttributeDefinition Tag=\"A\" TextString=\"吸顶灯\" /></BlockTableRecord>"
                + "<BlockReference Layer=\"0\" Block=\"灯\" Position=\"0,0,0\"><Attribute Tag=\"A\" TextString=\"吸顶灯\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"灯\" Position=\"500,0,0\"><Attribute Tag=\"A\" TextString=\"吸顶灯\" /></BlockReference></Drawing>");
            // Inserts the device table at (0,-5000); its count cell for the two lamps holds 2,
            // which the 2..2 range below matches.
            Cad.Run("EleBlkSum", "ALL", "0,-5000");
            Cad.Run("RangeSel", "2", "2", "ALL");
            // Single checks that exactly one entity is in the pickfirst set and returns it for the
            // type check.
            Assert.IsType<Table>(Cad.Entities().Single(e => doc.Editor.SelectImplied().Value.GetObjectIds().Contains(e.ObjectId)));
        }

        [Fact]
        public void RangeSelKeepsBothBoundsAndSkipsTextsThatAreNoNumbers()
        {
            // -2.5 and 10.01 fall just outside the bounds, while 3.5m, .5 and abc are not taken as
            // numbers, even though .5 would lie inside the range.
            Assert.Equal(new[] { "-2", "10" }, RangeSel(Texts("-2", "-2.5", "10", "10.01", "3.5m", ".5", "abc"), "-2", "10"));

            Cad.Open("<Drawing>" + Texts("5") + "</Drawing>");
            // The x answer to the upper bound must stop the command with an alert before it asks
            // for objects.
            var output = Cad.Run("RangeSel", "1", "x", "ALL");
            Assert.Contains("[Alert] 请输入数字！", output);
            Assert.DoesNotContain("Select objects", output);
        }

        [Fact]
        public void EleBlkSumTabulatesTheDevicesOfTheLegendDrawingAlsoInsideOtherBlocks()
        {
            // Lamps: two directly in model space, two through 灯组 (one direct, one via the nested
            // 房间), and one through the model-space 房间, giving 5. Single switches: one at 500, one
            // via 灯组>灯箱, one via the model-space 灯箱, giving 3. The 双联开关 reference and the 房间 room
            // attributes add no row.
            Cad.Open("<Drawing>"
                + "<BlockTableRecord Name=\"灯\"><Circle Layer=\"0\" Center=\"0,0,0\" Radius=\"200\" /><AttributeDefinition Tag=\"A\" TextString=\"吸顶灯\" /></BlockTableRecord>"
                + "<BlockTableRecord Name=\"开关\"><AttributeDefinition Tag=\"S\" TextString=\"单联开关\" /></BlockTableRecord>"
                // 无属性的灯箱、两个非设备属性的房间：每个块参照只判断一次
                + "<BlockTableRecord Name=\"灯箱\"><BlockReference Layer=\"0\" Block=\"开关\" Position=\"0,0,0\"><Attribute Tag=\"S\" TextString=\"单联开关\" /></BlockReference></BlockTableRecord>"
                + "<BlockTableRecord Name=\"房间\"><BlockReference Layer=\"0\" Block=\"灯\" Position=\"0,0,0\"><Attribute Tag=\"A\" TextString=\"吸顶灯\" /></BlockReference>"
                + "<AttributeDefinition Tag=\"NO\" TextString=\"101\" /><AttributeDefinition Tag=\"AREA\" TextString=\"20\" /></BlockTableRecord>"
                + "<BlockTableRecord Name=\"灯组\"><BlockReference Layer=\"0\" Block=\"灯\" Position=\"0,0,0\"><Attribute Tag=\"A\" TextString=\"吸顶灯\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"灯箱\" Position=\"0,0,0\" /><BlockReference Layer=\"0\" Block=\"房间\" Position=\"0,0,0\"><Attribute Tag=\"NO\" TextString=\"102\" /><Attribute Tag=\"AREA\" TextString=\"30\" /></BlockReference>"
                + "<AttributeDefinition Tag=\"A\" TextString=\"灯组\" /></BlockTableRecord>"
                + "<BlockReference Layer=\"0\" Block=\"灯\" Position=\"0,0,0\"><Attribute Tag=\"A\" TextString=\"吸顶灯\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"开关\" Position=\"500,0,0\"><Attribute Tag=\"S\" TextString=\"单联开关\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"灯\" Position=\"1000,0,0\"><Attribute Tag=\"A\" TextString=\"吸顶灯\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"灯组\" Position=\"2000,0,0\"><Attribute Tag=\"A\" TextString=\"灯组\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"开关\" Position=\"3000,0,0\"><Attribute Tag=\"S\" TextString=\"双联开关\" /></BlockReference>"
                + "<BlockReference Layer=\"0\" Block=\"灯箱\" Position=\"4000,0,0\" />"
                + "<BlockReference Layer=\"0\" Block=\"房间\" Position=\"5000,0,0\"><Attribute Tag=\"NO\" TextString=\"101\" /><Attribute Tag=\"AREA\" TextString=\"20\" /></BlockReference>"
                + "</Drawing>");
            // The second run at (0,-20000) sees a drawing that already holds the first table, and
            // identical rows in both tables show that table adds nothing to the counts.
            Cad.Run("EleBlkSum", "ALL", "0,-5000");
            // 再统计一次：已有的表格不是设备，也不含设备
            Cad.Run("EleBlkSum", "ALL", "0,-20000");
            var tables = Cad.Entities().OfType<Table>().ToList();
            // Tables come back in insertion order, so the first is the one placed at (0,-5000).
            Assert.Equal(new[] { new Autodesk.AutoCAD.Geometry.Point3d(0, -5000, 0), new Autodesk.AutoCAD.Geometry.Point3d(0, -20000, 0) }, tables.Select(t => t.Position));
            foreach (var table in tables)
            {
                // Joins columns 0 and 1 of each row, so the title row, whose second cell is empty,
                // reads 设备统计表=.
                var cells = Enumerable.Range(0, table.NumRows).Select(r => table.Cells[r, 0].TextString + "=" + table.Cells[r, 1].TextString).ToArray();
                Assert.Equal(new[] { "设备统计表=", "名称=数量(个)", "吸顶灯=5", "单联开关=3" }, cells);
            }
        }
    }
}
