/*
 * Checks the add-in's start-up through the Cad helper: the start output, the support paths, a
 * palette whose tabs come from the command XML file in the user's Personal folder, and buttons
 * that launch commands. Further tests switch the chosen major and check the config and the rebuilt
 * tabs, compare version strings, merge a server command file into the local one, test CIDR ranges
 * and check the share path. Tests that change the local command file or the config restore it in
 * finally blocks, since other tests read the same files.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using Autodesk.AutoCAD.ApplicationServices;
using ObraRix.CommonFunction;
using Xunit;

namespace ObraRix.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Local command catalogue, read here to derive the tab names the palette should show for a
        /// major.
        /// </summary>
        private static readonly string localCommands = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "/PeltetixCADPreferences/setting/CustomCommand.xml";

        /// <summary>
        /// Returns the CommandType names under the named Major in document order; the name is
        /// placed inside single quotes in the XPath, so it must not itself contain one.
        /// </summary>
        private static string[] MajorTypes(string major)
        {
            var doc = new XmlDocument();
            doc.Load(localCommands);
            return doc.SelectNodes("//Major[@name='" + major + "']/CommandType").Cast<XmlElement>().Select(e => e.GetAttribute("name")).ToArray();
        }

        [Fact]
        public void StartBuildsThePaletteFromTheShareAndItsButtonsRunCommands()
        {
            var output = Cad.StartOutput;
            Assert.Contains("程序加载中", output);
            Assert.Contains("Lisp loaded:", output);
            Assert.DoesNotContain("[Alert]", output);
            var supportPath = ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Files.SupportPath;
            Assert.Contains("PeltetixCADPreferences\\pattern", supportPath);
            Assert.Contains("PeltetixCADPreferences\\setting", supportPath);
            // Loading the preferences again must not append support directories a second time; the
            // distinct-count check fails if any entry repeats.
            new App().LoadPreferencesFile();
            var supportDirs = ((AcadPreferences)Autodesk.AutoCAD.ApplicationServices.Application.Preferences).Files.SupportPath.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(supportDirs.Distinct().Count(), supportDirs.Length);

            var tabs = App.paletteSet.Tabs;
            // Tabs follow the CommandType order of the 建筑 major, the one the later test restores
            // as the selection.
            Assert.Equal(MajorTypes("建筑"), tabs.Select(t => t.Key).ToArray());
            var layerButtons = tabs.First(t => t.Key == "图层").Value.Controls[0].Controls.OfType<Button>().Select(b => b.Name).ToList();
            Assert.Contains("LyrToZero", layerButtons);

            var doc = Cad.Open();
            string started = null;
            // Records the global name of the next command started in this document, so the
            // button's effect can be observed.
            doc.CommandWillStart += (s, e) => started = e.GlobalCommandName;
            var legend = tabs.First(t => t.Key == "图例").Value.Controls[0].Controls.OfType<Button>().First(b => b.Name == "ArchGallery");
            // OnClick is protected on Button, so reflection raises the click without a visible
            // form; the command it starts is reported in upper case as ARCHGALLERY.
            typeof(Button).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(legend, new object[] { EventArgs.Empty });
            Assert.Equal("ARCHGALLERY", started);
            // Running RangeSel and cancelling its prompt still prints the load-success message.
            Assert.Contains("程序加载成功", Cad.Run("RangeSel", "*Cancel*"));
        }

        [Fact]
        public void ChoosingAMajorWritesTheConfigAndRebuildsTheMenu()
        {
            Cad.Start();
            // Looked up anew on each call because selecting a major rebuilds the palette tabs.
            ComboBox Box() => App.paletteSet.Tabs.First(t => t.Key == "设置").Value.Controls[0].Controls.OfType<ComboBox>().Single();
            Assert.Equal(new[] { "建筑", "结构", "机电" }, Box().Items.Cast<string>().ToArray());
            try
            {
                // Setting SelectedItem alone is enough: the config and the tabs change with no
                // further call.
                Box().SelectedItem = "结构";
                Assert.Equal("结构", XMLFileComFun.LoadXML(false).Major);
                Assert.Equal(MajorTypes("结构"), App.paletteSet.Tabs.Select(t => t.Key).ToArray());
            }
            finally { Box().SelectedItem = "建筑"; }
            // 结构工具箱 exists only under the 结构 major, so its absence after the restore shows the
            // tabs were rebuilt for 建筑.
            Assert.Contains("结构工具箱", MajorTypes("结构"));
            Assert.DoesNotContain("结构工具箱", App.paletteSet.Tabs.Select(t => t.Key));
        }

        [Theory]
        [InlineData("V 1.1.1.1", null)]
        [InlineData("V 2.0", null)]
        [InlineData("V 1.1.1.0", "检测到新版本，请关闭CAD，并打开远景CAD应用程序进行更新！")]
        [InlineData("V abc", "检测到新版本，请关闭CAD，并打开远景CAD应用程序进行更新！")]
        public void CheckUpgradeComparesTheLocalVersionWithTheShares(string local, string expected)
        {
            Cad.Start();
            // From the cases, a local string equal to or newer than the share's gives null, an
            // older one gives the update message, and one that does not parse as a version is
            // treated as outdated.
            Assert.Equal(expected, new App().CheckUpgrade(local));
        }

        [Fact]
        public void UpdateCommandXmlMergesTheSharesCommandsIntoTheLocalFile()
        {
            Cad.Start();
            // The real local file is saved first and written back in finally, since the other
            // tests read it.
            var saved = File.ReadAllText(localCommands);
            var server = Path.GetTempFileName();
            try
            {
                // The local file has openlyr in lower case with an old description, plus Gone,
                // which the server lacks.
                File.WriteAllText(localCommands, "<PeltetixCadCommand><Major name='建筑'><CommandType name='图层'>"
                    + "<Command globalName='openlyr' chineseExplain='旧说明'/><Command globalName='Gone' chineseExplain='已删除'/></CommandType></Major></PeltetixCadCommand>");
                File.WriteAllText(server, "<PeltetixCadCommand><Major name='建筑'><CommandType name='图层'>"
                    + "<Command globalName='OpenLyr' chineseExplain='打开图层'/><Command globalName='CloseLyr' chineseExplain='关闭图层'/></CommandType>"
                    + "<CommandType name='设置'><Command globalName='PeltetixStdTextStyle' chineseExplain='标准文字样式'/></CommandType></Major></PeltetixCadCommand>");
                // Commands match by globalName regardless of case, keep the local spelling and
                // take the server's description; server-only commands are added (CloseLyr and the
                // whole 设置 type) and local-only ones removed (Gone); a change returns true.
                Assert.True(new App().UpdateCommandXml(server));
                var doc = new XmlDocument();
                doc.Load(localCommands);
                var layer = doc.SelectNodes("//CommandType[@name='图层']/Command").Cast<XmlElement>().Select(e => e.GetAttribute("globalName") + "=" + e.GetAttribute("chineseExplain")).ToArray();
                Assert.Equal(new[] { "openlyr=打开图层", "CloseLyr=关闭图层" }, layer);
                Assert.NotNull(doc.SelectSingleNode("//CommandType[@name='设置']/Command[@globalName='PeltetixStdTextStyle']"));

                // A server type with no commands makes UpdateCommandXml return false.
                File.WriteAllText(server, "<PeltetixCadCommand><Major name='建筑'><CommandType name='图层'/></Major></PeltetixCadCommand>");
                Assert.False(new App().UpdateCommandXml(server));
            }
            finally
            {
                File.WriteAllText(localCommands, saved);
                File.Delete(server);
            }
        }

        [Fact]
        public void IPAddressRangeContainsExactlyTheAddressesOfItsNetwork()
        {
            // A /22 prefix fixes the top 22 bits, leaving 10 host bits or 1024 addresses; the
            // checks probe the first and last of them and the neighbour just outside each end.
            var range = IPAddressRange.Parse("10.0.0.0/22");
            Assert.True(range.Contains(IPAddress.Parse("10.0.0.0")));
            Assert.True(range.Contains(IPAddress.Parse("10.0.3.255")));
            Assert.False(range.Contains(IPAddress.Parse("10.0.4.0")));
            Assert.False(range.Contains(IPAddress.Parse("9.255.255.255")));
            // A /30 leaves 2 host bits, four addresses ending .0 to .3, so .4 falls outside.
            Assert.True(IPAddressRange.Parse("172.16.100.0/30").Contains(IPAddress.Parse("172.16.100.3")));
            Assert.False(IPAddressRange.Parse("172.16.100.0/30").Contains(IPAddress.Parse("172.16.100.4")));
            // A prefix above 32 is not valid for IPv4, so Parse throws FormatException.
            Assert.Throws<FormatException>(() => IPAddressRange.Parse("10.0.0.0/33"));
        }

        [Fact]
        public void ASavedShareAddressIsKeptAndAFailingNetUseReportsItsCause()
        {
            Cad.Start();
            var config = XMLFileComFun.LoadXML(false);
            // The config's saved share address, asserted before it is changed.
            Assert.Equal("10.0.3.210", config.Ip);
            try
            {
                config.Ip = "10.0.3.211";
                XMLFileComFun.UpdateXML(config);
                // LoadXML(true) builds the data path as a UNC path from the saved Ip, so the
                // changed address is kept.
                Assert.Equal(@"\\10.0.3.211\ObraRix\Data\", XMLFileComFun.LoadXML(true).Path);
            }
            finally
            {
                // Writing the old address back leaves the config as the other tests expect it.
                config.Ip = "10.0.3.210";
                XMLFileComFun.UpdateXML(config);
            }

            // 这里没有 net：启动失败的原因要报给调用方
            Assert.IsType<Win32Exception>(Assert.ThrowsAny<Exception>(() => ClassConnWin.KillLink(@"\\10.0.3.210\ObraRix")).InnerException);
        }
    }
}
