/*
 * Drives the CreateHandrail command and the door and window standard reader and writer. Railing
 * tests build a drawing from XML, then answer prompts for railing kind, height, and (for glass)
 * hatch scale, followed by how lines are chosen. They then read back every block reference on the
 * railing layer, with its position, rotation and dynamic properties. Picks are answered with hex
 * handles, and a pick inside a block is answered as the outer reference's handle, '>', then the
 * inner entity's handle.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using ObraRix.CommonFunction;
using Xunit;

namespace ObraRix.Tests
{
    public class GenerativeDesignTests
    {
        private const string RailLayer = "A-立面阳台栏杆";

        /// <summary>
        /// Hex handle text, the form the command line takes as a pick answer.
        /// </summary>
        private static string H(Entity e) => e.Handle.Value.ToString("X");
        private static List<BlockReference> Railings() => Cad.Entities().OfType<BlockReference>().Where(b => b.Layer == RailLayer).ToList();
        private static List<DBObject> Contents(BlockReference br)
        {
            using (var tr = br.Database.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead)).Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).ToList();
        }
        /// <summary>
        /// Dynamic block properties keyed by name; a repeated property name would make ToDictionary
        /// throw.
        /// </summary>
        private static Dictionary<string, object> Props(BlockReference br) => br.DynamicBlockReferencePropertyCollection.ToDictionary(p => p.PropertyName, p => p.Value);

        [Fact]
        public void IronRailingsFollowPickedLinesPolylineSegmentsAndLinesInABlock()
        {
            Cad.Open(@"<Drawing>
  <BlockTableRecord Name=""BAL""><Line Start=""0,-3000,0"" End=""1000,-3000,0"" /></BlockTableRecord>
  <Line Start=""3000,0,0"" End=""0,0,0"" />
  <Polyline><vertices><i Point=""0,5000"" /><i Point=""2000,5000"" /><i Point=""2000,7000"" /></vertices></Polyline>
  <BlockReference Block=""BAL"" Position=""30000,5000,0"" />
</Drawing>");
            var ents = Cad.Entities();
            var bal = (BlockReference)ents[2];
            var nested = H((Entity)Contents(bal)[0]);
            // Iron kind (1), height 1200, empty answer for the line-choice prompt, then picks of
            // the plain line and the polyline; *Cancel* ends the pick loop.
            Cad.Run("CreateHandrail", "1", "1200", "", H(ents[0]), H(ents[1]), "*Cancel*");
            // 块中单线：按块参照所在位置生成，Esc 结束
            Cad.Run("CreateHandrail", "", "", "2", H(bal) + ">" + nested, "*Cancel*");

            var rails = Railings();
            // The line from (3000,0) to (0,0) yields a railing at (0,0) with rotation 0. The
            // block's line at local (0,-3000) is offset by the reference position (30000,5000) to
            // (30000,2000).
            Assert.Equal(new[] { "0,0", "0,5000", "2000,5000", "30000,2000" }, rails.Select(r => r.Position.X + "," + r.Position.Y));
            Assert.Equal(new[] { 0, 0, 90, 0 }, rails.Select(r => (int)System.Math.Round(r.Rotation * 180 / System.Math.PI)));
            Assert.Equal(new[] { 2940d, 1940, 1940, 940 }, rails.Select(r => (double)Props(r)["ArrayLength"]));
            // The block-line railing shows 1100 because the height prompt in the second run was
            // answered empty.
            Assert.Equal(new[] { 1200d, 1200, 1200, 1100 }, rails.Select(r => (double)Props(r)["Height"]));
            Assert.True(Cad.Layer(RailLayer).ObjectId.IsValid);
        }

        [Fact]
        public void GlassRailingsFillEveryLineOfTheRailingLayerAndHatchThePanel()
        {
            Cad.Open(@"<Drawing>
  <LayerTableRecord Name=""A-立面阳台栏杆"" />
  <BlockTableRecord Name=""BAL""><Line Layer=""A-立面阳台栏杆"" Start=""0,3000,0"" End=""2000,3000,0"" /></BlockTableRecord>
  <Line Layer=""A-立面阳台栏杆"" Start=""0,0,0"" End=""3000,0,0"" />
  <Line Layer=""0"" Start=""0,9000,0"" End=""3000,9000,0"" />
  <BlockReference Block=""BAL"" Position=""0,0,0"" />
</Drawing>");
            // Glass kind, height 1000, hatch scale 30, and choice 3, which takes the railing-layer
            // lines in model space and in the BAL block, but not the layer-0 line.
            var output = Cad.Run("CreateHandrail", "2", "1000", "30", "3");

            Assert.DoesNotContain("[Alert]", output);
            var rails = Railings();
            Assert.Equal(new[] { "0,0", "0,3000" }, rails.Select(r => r.Position.X + "," + r.Position.Y));
            var p = Props(rails[0]);
            // Values for the railing on the 3000 line; the railing on the 2000 block line starts
            // at 330 instead of 230.
            Assert.Equal(new[] { 1000d, 3000, 230, 2400, 230 }, new[] { "Height", "Length", "StartLength", "ArrayLength", "EndLength" }.Select(n => (double)p[n]));
            Assert.Equal(330d, (double)Props(rails[1])["StartLength"]);
            var hatch = Contents(rails[0]).OfType<Hatch>().First();
            Assert.Equal("栏杆_玻璃", hatch.PatternName);
            Assert.Equal(30d, hatch.PatternScale);
            Assert.True(hatch.Area > 0);
            Assert.Single(Contents(rails[1]).OfType<Hatch>());

            // 再画铁艺栏杆并再次按图层生成：玻璃栏杆不变，栏杆块中的线不再生成栏杆
            Cad.Run("CreateHandrail", "1", "", "1", H(Cad.Entities()[1]), "*Cancel*");
            Cad.Run("CreateHandrail", "1", "", "3");
            // Two glass railings from before plus three iron ones: one on the picked line and two
            // from the railing-layer lines, with none from lines inside existing railing blocks.
            Assert.Equal(new[] { "筑博栏杆_玻璃", "筑博栏杆_玻璃", "筑博栏杆_铁艺", "筑博栏杆_铁艺", "筑博栏杆_铁艺" }, Railings().Select(r => r.Name));
            // 只填充新生成的玻璃栏杆一次，铁艺栏杆不填充
            Assert.Single(Contents(Railings()[0]).OfType<Hatch>());
        }

        [Fact]
        public void WrongAnswersAndUnfitLinesGiveAlertsAndNoRailing()
        {
            Cad.Open(@"<Drawing>
  <Line Start=""0,0,0"" End=""1300,0,0"" />
  <Polyline Closed=""true""><vertices><i Point=""0,5000"" /><i Point=""2000,5000"" /><i Point=""2000,7000"" /></vertices></Polyline>
</Drawing>");
            var ents = Cad.Entities();
            // A height of 1.1m alerts as non-numeric.
            Assert.Contains("[Alert] 请输入数字！", Cad.Run("CreateHandrail", "1", "1.1m"));
            // An x answer to the glass hatch-scale prompt alerts as non-numeric.
            Assert.Contains("[Alert] 请输入数字！", Cad.Run("CreateHandrail", "2", "", "x"));
            // A glass railing on a 1300 line alerts that the line must be longer than 1200.
            Assert.Contains("[Alert] 线长度需大于1200mm", Cad.Run("CreateHandrail", "2", "", "", "", H(ents[0]), "*Cancel*"));
            // Picking a closed polyline alerts and draws nothing.
            Assert.Contains("[Alert] 本功能不支持闭合多义线！", Cad.Run("CreateHandrail", "1", "", "", H(ents[1]), "*Cancel*"));
            Assert.Empty(Railings());
        }

        [Fact]
        public void TheDoorAndWindowStandardIsReadAndSavedSectionBySection()
        {
            // Works on a temporary copy so the shipped standard file is not rewritten.
            var path = Path.GetTempFileName();
            try
            {
                File.Copy("/10.0.3.210/ObraRix/Package/设置/WindowNumber.xml", path, true);
                Assert.Equal("L", DwXmlConfig.ReadDwNumberXml(path).MaterialTypes["材料类型"]["铝合金"]);

                var std = DwXmlConfig.ReadWindowNumberXml(path);
                std.DwAttrs["门窗类型"]["门"] = "MM";
                std.DwAttrs["开启方式"]["上悬"] = "X";
                // The lookup at the end uses a new DWSize instance, so it only finds this entry if
                // DWSize keys compare by value.
                std.Sizemantissaes["尺寸尾数"][new DWSize { Width = 50, Height = 0 }] = "e";
                // Writes all edited sections, then re-reads them to show each edit survived the
                // round trip.
                Assert.True(DwXmlConfig.WriteDwNumberXml(path, std));
                var saved = DwXmlConfig.ReadWindowNumberXml(path);
                Assert.Equal(new[] { "MM", "X" }, new[] { saved.DwAttrs["门窗类型"]["门"], saved.DwAttrs["开启方式"]["上悬"] });
                Assert.Equal("e", saved.Sizemantissaes["尺寸尾数"][new DWSize { Width = 50, Height = 0 }]);
            }
            finally { File.Delete(path); }
        }
    }
}
