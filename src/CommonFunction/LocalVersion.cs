/*
 * Keeps the plug-in's local version record in a small XML file. InitializeXML writes a new
 * document whose Upgrade root holds a Version element with the given text and an UpgradeTime
 * element with the current local time, each with a Remark attribute. GetVersionFromXML reads the
 * Version text back. It returns null for a missing file, XML that fails to load, a missing root or
 * Version node, or empty text, so null means no recorded version. Neither method reads or sets the
 * Version and UpgradeTime properties.
 */
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml;
using System.Windows;

namespace ObraRix.CommonFunction
{
    public class LocalVersion
    {
        public string Version { get; set; }

        public string UpgradeTime { get; set; }

        /// <summary>
        /// 初始化XML文档结构
        /// 包含CAD版本号和日期
        /// 当前版本更新时间(DateTime)属性参数修改某些标签中的修改时间，不影响XML读写，用于追踪修改时间。
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="version"></param>
        public void InitializeXML(string filePath, string version)
        {
            XmlDocument xml = new XmlDocument();
            try
            {
                #region 初始化
                //声明文档类型
                XmlDeclaration dec = xml.CreateXmlDeclaration("1.0", "utf-8", null);
                // In a new document DocumentElement is null, and InsertBefore with a null
                // reference appends, so the declaration becomes the first node, ahead of the root
                // added next.
                XmlElement first = xml.DocumentElement;
                xml.InsertBefore(dec, first);

                //父结点       
                XmlElement root = xml.CreateElement("Upgrade");
                xml.AppendChild(root);

                // 创建本地版本结点
                XmlNode textNode = xml.CreateElement("Version");
                textNode.InnerText = version;
                XmlAttribute attr1 = xml.CreateAttribute("Remark");
                attr1.Value = "本地版本号";
                textNode.Attributes.Append(attr1);
                root.AppendChild(textNode);

                // 创建本地版本更新时间结点
                textNode = xml.CreateElement("UpgradeTime");
                // DateTime.Now.ToString() uses the current culture's format, so the stored text
                // depends on the machine's regional settings.
                textNode.InnerText = DateTime.Now.ToString();
                attr1 = xml.CreateAttribute("Remark");
                attr1.Value = "当前版本更新时间";
                textNode.Attributes.Append(attr1);
                root.AppendChild(textNode);

                // 保存文档到指定位置
                xml.Save(filePath);
                #endregion
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
                throw;
            }
        }

        /// <summary>
        /// 读取XML文档中CAD插件本地版本号信息
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string GetVersionFromXML(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                return null;
            }
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.Load(filePath);
            }
            catch (Exception ex)
            {
                return null;
            }

            // 读取版本号信息
            XmlNode root = xml.SelectSingleNode("Upgrade");
            if (root == null)
            {
                return null;
            }
            XmlNode serverVersionNode = root.SelectSingleNode("Version");
            // The null-conditional covers a missing Version element as well as empty text.
            if (string.IsNullOrEmpty(serverVersionNode?.InnerText))
            {
                return null;
            }
            return serverVersionNode.InnerText;
        }
    }
}
