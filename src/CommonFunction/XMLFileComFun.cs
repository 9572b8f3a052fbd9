/*
 * Keeps the plugin's share settings in config.xml under the user's roaming application data
 * folder. LoadXML makes sure the file exists and parses, and that its Path element has Ip,
 * DirName, DirPackageName and Major attributes with Ip in dotted IPv4 form. Whenever any of these
 * checks fails, the file is rewritten with defaults and read again, and the values are
 * then handed to PeltetixConfig. UpdateXML writes Ip and Major back into the existing file, and
 * InitializeXML is the only code that writes the default content.
 */
#region

using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;

#endregion

namespace ObraRix.CommonFunction {
    public class XMLFileComFun {
        /// <summary>
        ///     获取XML文件路径
        /// </summary>
        private static readonly string filePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                                  "\\config.xml";

        /// <summary>
        ///     Data数据文件内容
        /// </summary>
        private static void InitializeXML() {
            var xmlDoc = new XmlDocument();
            try {
                var xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                // In a new document the root is null, so the declaration is simply added first and
                // Path then becomes the root element.
                var root = xmlDoc.DocumentElement;
                xmlDoc.InsertBefore(xmldecl, root);
                var path = xmlDoc.CreateElement("Path");
                path.SetAttribute("Ip", "10.0.3.210");
                path.SetAttribute("DirName", @"\ObraRix\Data\");
                path.SetAttribute("DirPackageName", @"\ObraRix\Package\");
                path.SetAttribute("Major", "建筑");
                xmlDoc.AppendChild(path);
                // Overwrites any existing file, which is how LoadXML replaces content that is
                // missing, broken or out of range.
                xmlDoc.Save(filePath);
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message);
                throw;
            }
        }

        /// <summary>
        ///     读取XML文件
        /// </summary>
        /// <returns></returns>
        public static PeltetixConfig LoadXML(bool isData) {
            // A missing file is created with defaults before it is read.
            if (!System.IO.File.Exists(filePath)) {
                InitializeXML();
            }

            var xmlDoc = new XmlDocument();
            //检查衔接文件
            var isNecessaryInit = false;
            try {
                xmlDoc.Load(filePath);
            }
            catch (Exception) {
                isNecessaryInit = true;
            }

            // Content that fails to parse is replaced by defaults and read a second time.
            if (isNecessaryInit) {
                InitializeXML();
                xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);
            }

            //读取数据信息
            var root = xmlDoc.SelectSingleNode("Path");
            var ip = (root != null ? root.Attributes["Ip"] : null);
            var dirName = (root != null ? root.Attributes["DirName"] : null);
            var dirPackageName = (root != null ? root.Attributes["DirPackageName"] : null);
            var major = (root != null ? root.Attributes["Major"] : null);
            // Resets the file when an attribute is missing, or when Ip is not in dotted IPv4 form
            // with each part between 0 and 255. An Ip saved through UpdateXML is kept.
            if (
                ip == null ||
                (dirName == null || dirPackageName == null) ||
                !Regex.IsMatch(ip.Value, @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$")
                || major == null
            ) {
                InitializeXML();
                xmlDoc = new XmlDocument();
                xmlDoc.Load(filePath);
                root = xmlDoc.SelectSingleNode("Path");
                ip = (root != null ? root.Attributes["Ip"] : null);
                dirName = (root != null ? root.Attributes["DirName"] : null);
                dirPackageName = (root != null ? root.Attributes["DirPackageName"] : null);
                major = (root != null ? root.Attributes["Major"] : null);
            }

            // isData is passed straight through and decides which share path PeltetixConfig
            // builds.
            return new PeltetixConfig(ip.Value, dirName.Value, dirPackageName.Value, isData, major.Value);
        }

        /// <summary>
        ///     更新XML文件
        /// </summary>
        /// <returns></returns>
        public static void UpdateXML(PeltetixConfig config) {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(filePath);
            var root = xmlDoc.SelectSingleNode("Path");
            // A null config leaves the file untouched. DirName and DirPackageName are never
            // written by this method.
            if (config == null)
                return;
            // Expects a Path element that already has Ip and Major attributes, as a prior LoadXML
            // guarantees.
            root.Attributes["Ip"].Value = config.Ip;
            root.Attributes["Major"].Value = config.Major;
            xmlDoc.Save(filePath);
        }
    }
}
