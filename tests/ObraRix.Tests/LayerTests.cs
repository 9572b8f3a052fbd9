/*
 * Checks the layer commands against one fixed drawing whose layers start in mixed states: A-DOOR
 * off and locked, A-TEXT frozen. States reads all four layers back as one string after each
 * command, while DoorContent lists the DOOR block's entities for the LyrToZero tests. A cancelled
 * pick must leave every layer as it was. When no layer needs the change, the commands must alert.
 */
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace ObraRix.Tests
{
    public class LayerTests
    {
        // Model space: a line on A-WALL, a line on A-DOOR, a DOOR reference on A-WALL.
        private const string Drawing = @"<Drawing>
  <LayerTableRecord Name=""A-WALL"" />
  <LayerTableRecord Name=""A-DOOR"" IsOff=""true"" IsLocked=""true"" />
  <LayerTableRecord Name=""A-TEXT"" IsFrozen=""true"" />
  <BlockTableRecord Name=""DOOR"">
    <Line Layer=""A-DOOR"" Start=""0,0,0"" End=""900,0,0"" Color=""3"" />
    <Line Layer=""A-TEXT"" Start=""0,0,0"" End=""0,900,0"" />
  </BlockTableRecord>
  <Line Layer=""A-WALL"" Start=""0,0,0"" End=""1000,0,0"" />
  <Line Layer=""A-DOOR"" Start=""0,100,0"" End=""1000,100,0"" />
  <BlockReference Layer=""A-WALL"" Block=""DOOR"" Position=""2000,0,0"" />
</Drawing>";

        /// <summary>
        /// Fixed order in which States reports the layers.
        /// </summary>
        private static readonly string[] Layers = { "0", "A-WALL", "A-DOOR", "A-TEXT" };

        /// <summary>Opens the drawing and returns the handle of the model space entity on the layer.</summary>
        private static string OpenAndPick(string layer)
        {
            Cad.Open(Drawing);
            return Cad.Entities().First(e => e.Layer == layer).Handle.ToString();
        }

        /// <summary>
        /// Summarises each layer as name:on/off plus frozen and locked flags; the unchanged drawing
        /// reads 0:on A-WALL:on A-DOOR:off,locked A-TEXT:on,frozen.
        /// </summary>
        private static string States() => string.Join(" ", Layers.Select(n => Cad.Layer(n)).Select(l => l.Name + ":" + (l.IsOff ? "off" : "on") + (l.IsFrozen ? ",frozen" : "") + (l.IsLocked ? ",locked" : "")));

        [Fact]
        public void DipSglLyrTurnsOffEveryOtherLayer()
        {
            Cad.Run("DipSglLyr", OpenAndPick("A-WALL"));
            // Only the picked A-WALL stays on, and the frozen and locked flags are left as they
            // were.
            Assert.Equal("0:off A-WALL:on A-DOOR:off,locked A-TEXT:off,frozen", States());
        }

        [Fact]
        public void IsolateLyrLocksEveryOtherLayer()
        {
            Assert.Contains("图层【A-WALL】隔离成功！", Cad.Run("IsolateLyr", OpenAndPick("A-WALL")));
            // Every other layer gets locked, while A-DOOR stays off and A-TEXT stays frozen.
            Assert.Equal("0:on,locked A-WALL:on A-DOOR:off,locked A-TEXT:on,frozen,locked", States());
        }

        [Fact]
        public void FreezeOtherLyrFreezesAllButThePickedAndTheCurrentLayer()
        {
            Cad.Run("FreezeOtherLyr", OpenAndPick("A-DOOR"));
            // Layer 0 and the picked A-DOOR stay thawed, A-WALL is frozen, and A-TEXT already was.
            Assert.Equal("0:on A-WALL:on,frozen A-DOOR:off,locked A-TEXT:on,frozen", States());
        }

        [Theory]
        [InlineData("DipSglLyr")]
        [InlineData("IsolateLyr")]
        [InlineData("FreezeOtherLyr")]
        public void ACancelledPickLeavesTheLayersAsTheyWere(string command)
        {
            Cad.Open(Drawing);
            // A cancelled pick changes no layer state.
            Cad.Run(command, "*Cancel*");
            Assert.Equal("0:on A-WALL:on A-DOOR:off,locked A-TEXT:on,frozen", States());
        }

        [Fact]
        public void OpenAllLyrTurnsOnAndThawsEveryLayer()
        {
            Cad.Open(Drawing);
            Cad.Run("OpenAllLyr");
            // Turning on and thawing leaves A-DOOR locked.
            Assert.Equal("0:on A-WALL:on A-DOOR:on,locked A-TEXT:on", States());
        }

        [Fact]
        public void UnLockAllLyrUnlocksEveryLayer()
        {
            Cad.Open(Drawing);
            Cad.Run("UnLockAllLyr");
            Assert.Equal("0:on A-WALL:on A-DOOR:off A-TEXT:on,frozen", States());
        }

        [Fact]
        public void UnFreezeAllLyrThawsEveryLayer()
        {
            Cad.Open(Drawing);
            Cad.Run("UnFreezeAllLyr");
            Assert.Equal("0:on A-WALL:on A-DOOR:off,locked A-TEXT:on", States());
        }

        [Theory]
        [InlineData("OpenAllLyr", "[Alert] 无可打开图层！")]
        [InlineData("UnLockAllLyr", "[Alert] 无可解锁图层！")]
        [InlineData("UnFreezeAllLyr", "[Alert] 无可解冻图层！")]
        public void AllLayerCommandsAlertWhenNoLayerNeedsIt(string command, string alert)
        {
            // Only layer 0 and A-WALL exist, both on, thawed and unlocked, so none needs the
            // command.
            Cad.Open("<Drawing><LayerTableRecord Name=\"A-WALL\" /></Drawing>");
            Assert.Contains(alert, Cad.Run(command));
        }

        /// <summary>The DOOR block's entities as "layer/colour index", in order.</summary>
        private static string DoorContent()
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var door = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))["DOOR"], OpenMode.ForRead);
                // ColorIndex 256 means ByLayer.
                return string.Join(" ", door.Cast<ObjectId>().Select(id => (Entity)tr.GetObject(id, OpenMode.ForRead)).Select(e => e.Layer + "/" + e.ColorIndex));
            }
        }

        [Fact]
        public void LyrToZeroMovesTheBlocksEntitiesToLayer0ByLayerAndLeavesTheRest()
        {
            Cad.Open(Drawing);
            // Two empty answers take the default target and colour, which the result shows as
            // layer 0, ByLayer.
            Cad.Run("LyrToZero", Cad.Entities().OfType<BlockReference>().Single().Handle.ToString(), "", "");
            // The entity on the frozen layer A-TEXT stays; model space is untouched.
            Assert.Equal("0/256 A-TEXT/256", DoorContent());
            // Model-space entities keep their layers: the two lines and the reference.
            Assert.Equal("A-WALL A-DOOR A-WALL", string.Join(" ", Cad.Entities().Select(e => e.Layer)));
        }

        [Theory]
        [InlineData("2", "2", "A-WALL/8")]
        [InlineData("1", "3", "0/3")]
        public void LyrToZeroTargetAndColourChoices(string target, string colour, string moved)
        {
            Cad.Open(Drawing);
            Cad.Run("LyrToZero", Cad.Entities().OfType<BlockReference>().Single().Handle.ToString(), target, colour);
            // Whatever the choices, the entity on the frozen A-TEXT layer stays A-TEXT/256.
            Assert.Equal(moved + " A-TEXT/256", DoorContent());
        }

        [Fact]
        public void LyrToZeroAlertsWhenNoBlockIsSelected()
        {
            // Picking a line gives no block, so the DOOR block's content stays as drawn.
            var output = Cad.Run("LyrToZero", OpenAndPick("A-WALL"), "", "");
            Assert.Contains("[Alert] 所选对象中没有块", output);
            Assert.Equal("A-DOOR/3 A-TEXT/256", DoorContent());
        }
    }
}
