/*
 * Reads and updates an XML library of door and window numbering codes. Each section is a child of
 * the document element with a name attribute, and its child elements carry name and number, or
 * width, height and number for sizes. The readers turn a section into a dictionary keyed by that
 * name attribute, and the writers merge a WindowNumberStd back into the loaded file and save it.
 * Sections are handled in a fixed order, and one missing or malformed section makes a whole read
 * return null or a write return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ObraRix.CommonFunction
{
    public class DwXmlConfig
    {
        /// <summary>
        /// 读取门窗标准库
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static DWNumberStd ReadDwNumberXml(string path)
        {
            // A missing file gives null; a file that exists but fails to load throws, since
            // nothing in this method catches it.
            if (!File.Exists(path))
            {
                return null;
            }
            XmlDocument localXmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities are not fetched while loading.
            localXmlDoc.XmlResolver = null;
            localXmlDoc.Load(path);

            // Each section must be present and valid; the first failure returns null and drops
            // what was already read. This method does not fill Sizemantissaes.
            Dictionary<string, Dictionary<string, string>> node = DwXmlConfig.GetNode(localXmlDoc, "MaterialTypes", "Material");

            if (node == null)
            {
                return null;
            }
            DWNumberStd std = new DWNumberStd();
            std.MaterialTypes = node;
            node = DwXmlConfig.GetNode(localXmlDoc, "CharacteristicTypes", "Characteristic");
            if (node == null)
            {
                return null;
            }
            std.CharacteristicTypes = node;

            node = DwXmlConfig.GetNode(localXmlDoc, "DWTypes", "DW");
            if (node == null)
            {
                return null;
            }
            std.DwTypes = node;

            node = DwXmlConfig.GetNode(localXmlDoc, "FireProofLevels", "Level");
            if (node == null)
            {
                return null;
            }
            std.FireProofLevels = node;

            node = DwXmlConfig.GetNode(localXmlDoc, "OpenWays", "OpenWay");
            if (node == null)
            {
                return null;
            }
            std.OpenWays = node;

            node = DwXmlConfig.GetNode(localXmlDoc, "OpenStatuses", "OpenStatus");
            if (node == null)
            {
                return null;
            }
            std.OpenStatuses = node;

            return std;
        }

        /// <summary>
        /// 写入门窗标准库
        /// </summary>
        /// <param name="path"></param>
        /// <param name="std">需要保存的门窗标准库数据</param>
        public static bool WriteDwNumberXml(string path, WindowNumberStd std)
        {
            // The file must already exist, because sections are merged into its current content
            // rather than created.
            if (std == null)
            {
                return false;
            }
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                XmlDocument localXmlDoc = new XmlDocument();
                localXmlDoc.XmlResolver = null;
                localXmlDoc.Load(path);
                // Changes are made in memory. If any section fails, the method returns before
                // Save, so the file on disk stays as it was.
                bool res = DwXmlConfig.SetNode(localXmlDoc, std, "MaterialTypes", "Material");
                if (!res)
                {
                    return false;
                }
                res = DwXmlConfig.SetNode(localXmlDoc, std, "CharacteristicTypes", "Characteristic");
                if (!res)
                {
                    return false;
                }
                res = DwXmlConfig.SetNode(localXmlDoc, std, "DWTypes", "DW");
                if (!res)
                {
                    return false;
                }
                res = DwXmlConfig.SetNode(localXmlDoc, std, "FireProofLevels", "Level");
                if (!res)
                {
                    return false;
                }
                res = DwXmlConfig.SetNode(localXmlDoc, std, "OpenWays", "OpenWay");
                if (!res)
                {
                    return false;
                }
                res = DwXmlConfig.SetNode(localXmlDoc, std, "OpenStatuses", "OpenStatus");
                if (!res)
                {
                    return false;
                }
                // Size codes are written last, after all name-number sections have succeeded.
                res = DwXmlConfig.SetSizeNode(localXmlDoc, std, "Sizemantissaes", "Mantissa");
                if (!res)
                {
                    return false;
                }
                // Saving back to the same path overwrites the file with its merged form.
                localXmlDoc.Save(path);
            }
            catch (Exception)
            {
                // Load, save or number-conversion errors are reported as false rather than thrown.
                return false;
            }
            return true;
        }


        /// <summary>
        /// 查找门窗标准库的子节点
        /// </summary>
        /// <param name="localXmlDoc"></param>
        /// <param name="nodeName"></param>
        /// <param name="childNodeName"></param> 
        /// <returns></returns>
        private static Dictionary<string, Dictionary<string, string>> GetNode(XmlDocument localXmlDoc, string nodeName, string childNodeName)
        {
            // SelectSingleNode with a bare name picks the first child element of the document
            // element with that tag.
            XmlNode node = localXmlDoc.DocumentElement.SelectSingleNode(nodeName);
            if (node == null)
            {
                return null;
            }
            XmlElement root = (XmlElement)node;
            string name = root.GetAttribute("name");
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // GetElementsByTagName matches descendants at any depth, not only direct children.
            XmlNodeList xXmlNodeList = root.GetElementsByTagName(childNodeName);
            if (xXmlNodeList == null || xXmlNodeList.Count == 0)
            {
                return null;
            }
            Dictionary<string, string> valuePair = new Dictionary<string, string>();
            foreach (XmlElement item in xXmlNodeList)
            {
                string _name = item.GetAttribute("name");
                string _value = item.GetAttribute("number");
                // One entry lacking name or number voids the whole section.
                if (string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(_value))
                {
                    return null;
                }
                // With duplicate names the first wins: a=1 followed by a=2 yields {a: 1}.
                if (!valuePair.ContainsKey(_name))
                {
                    valuePair.Add(_name, _value);
                }
            }
            // The result always has exactly one key, the section's name attribute; <MaterialTypes
            // name="M"> with those entries gives {"M": {"a": "1"}}.
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            result.Add(name, valuePair);
            return result;
        }

        /// <summary>
        /// Size version of GetNode. It starts from a given element instead of the document and
        /// builds DWSize keys from width and height.
        /// </summary>
        private static Dictionary<string, Dictionary<DWSize, string>> GetSizeNode(XmlElement root, string nodeName, string childNodeName)
        {
            XmlNode node = root.SelectSingleNode(nodeName);
            if (node == null)
            {
                return null;
            }
            XmlElement subRoot = (XmlElement)node;
            string name = subRoot.GetAttribute("name");
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            XmlNodeList xXmlNodeList = subRoot.GetElementsByTagName(childNodeName);
            if (xXmlNodeList == null || xXmlNodeList.Count == 0)
            {
                return null;
            }
            Dictionary<DWSize, string> valuePair = new Dictionary<DWSize, string>();
            foreach (XmlElement item in xXmlNodeList)
            {
                string width = item.GetAttribute("width");
                string height = item.GetAttribute("height");
                string value = item.GetAttribute("number");
                // Every size entry needs width, height and number, or the whole section is
                // rejected.
                if (!string.IsNullOrEmpty(width) && !string.IsNullOrEmpty(height) && !string.IsNullOrEmpty(value))
                {
                    // Convert.ToInt32 throws FormatException on non-numeric text, which is caught
                    // neither here nor in ReadWindowNumberXml.
                    DWSize size = new DWSize { Width = Convert.ToInt32(width), Height = Convert.ToInt32(height) };
                    // Duplicate sizes keep the first number; because DWSize compares by value, two
                    // elements both sized 900 by 2100 count as the same key.
                    if (!valuePair.ContainsKey(size))
                    {
                        valuePair.Add(size, value);
                    }
                }
                else
                {
                    return null;
                }


            }
            Dictionary<string, Dictionary<DWSize, string>> result = new Dictionary<string, Dictionary<DWSize, string>>();
            result.Add(name, valuePair);
            return result;
        }

        /// <summary>
        /// Merges one section of obj.DwAttrs into the loaded document. It returns false on a null
        /// object, a missing or unnamed section, or a malformed existing child.
        /// </summary>
        private static bool SetNode(XmlDocument localXmlDoc, WindowNumberStd obj, string nodeName, string childNodeName)
        {
            if (obj == null || obj.DwAttrs == null)
            {
                return false;
            }
            XmlNode node = localXmlDoc.DocumentElement.SelectSingleNode(nodeName);
            if (node == null)
            {
                return false;
            }
            XmlElement root = (XmlElement)node;
            string name = root.GetAttribute("name");
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            // All sections share DwAttrs and are matched by their name attribute. A section whose
            // name has no entry, or a null entry, is left untouched and still counts as success.
            if (obj.DwAttrs.ContainsKey(name))
            {
                Dictionary<string, string> dic = obj.DwAttrs[name];
                if (dic != null)
                {
                    XmlNodeList xXmlNodeList = root.GetElementsByTagName(childNodeName);
                    // A section with no child elements fails even when the dictionary has entries
                    // to add.
                    if (xXmlNodeList == null || xXmlNodeList.Count == 0)
                    {
                        return false;
                    }

                    // keys starts with every dictionary name and loses each one found in the file,
                    // and whatever remains is appended. With dictionary {a:1, b:2} and a file
                    // holding a=3, a is rewritten to 1 and a new element is added for b. File
                    // entries absent from the dictionary are kept as they are.
                    List<string> keys = new List<string>(dic.Keys);

                    foreach (var child in xXmlNodeList)
                    {
                        XmlElement subRoot = (XmlElement)child;
                        string _name = subRoot.GetAttribute("name");
                        string _value = subRoot.GetAttribute("number");
                        if (string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(_value))
                        {
                            return false;
                        }
                        if (dic.ContainsKey(_name))
                        {
                            keys.Remove(_name);
                            if (dic[_name] != _value)
                            {
                                // Only number changes; the name attribute identifies the entry and
                                // is not touched.
                                subRoot.SetAttribute("number", dic[_name]);
                            }
                        }
                    }

                    foreach (var key in keys)
                    {
                        XmlElement subRoot = localXmlDoc.CreateElement(childNodeName);
                        subRoot.SetAttribute("name", key);
                        subRoot.SetAttribute("number", dic[key]);
                        root.AppendChild(subRoot);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Size counterpart of SetNode, reading obj.Sizemantissaes and matching children by width
        /// and height instead of name.
        /// </summary>
        private static bool SetSizeNode(XmlDocument localXmlDoc, WindowNumberStd obj, string nodeName, string childNodeName)
        {
            if (obj == null || obj.Sizemantissaes == null)
            {
                return false;
            }
            XmlNode node = localXmlDoc.DocumentElement.SelectSingleNode(nodeName);
            if (node == null)
            {
                return false;
            }
            XmlElement root = (XmlElement)node;
            string name = root.GetAttribute("name");
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            if (obj.Sizemantissaes.ContainsKey(name))
            {
                Dictionary<DWSize, string> dic = obj.Sizemantissaes[name];
                if (dic != null)
                {
                    XmlNodeList xXmlNodeList = root.GetElementsByTagName(childNodeName);
                    if (xXmlNodeList == null || xXmlNodeList.Count == 0)
                    {
                        return false;
                    }

                    // The merge works as in SetNode: an existing width and height gets its number
                    // updated, and unmatched sizes are appended as new childNodeName elements with
                    // width, height and number.
                    List<DWSize> keys = new List<DWSize>(dic.Keys);

                    foreach (var child in xXmlNodeList)
                    {
                        XmlElement subRoot = (XmlElement)child;
                        string _width = subRoot.GetAttribute("width");
                        string _height = subRoot.GetAttribute("height");
                        string _value = subRoot.GetAttribute("number");
                        if (!string.IsNullOrEmpty(_width) && !string.IsNullOrEmpty(_height) && !string.IsNullOrEmpty(_value))
                        {
                            DWSize _size = new DWSize { Width = Convert.ToInt32(_width), Height = Convert.ToInt32(_height) };
                            // This lookup depends on DWSize comparing by value, since _size is a
                            // fresh instance.
                            if (dic.ContainsKey(_size))
                            {
                                keys.Remove(_size);
                                if (dic[_size] != _value)
                                {
                                    subRoot.SetAttribute("number", dic[_size]);
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }

                    foreach (var key in keys)
                    {
                        XmlElement subRoot = localXmlDoc.CreateElement(childNodeName);
                        subRoot.SetAttribute("width", key.Width.ToString());
                        subRoot.SetAttribute("height", key.Height.ToString());
                        subRoot.SetAttribute("number", dic[key]);
                        root.AppendChild(subRoot);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reads the library into a WindowNumberStd, with name-number sections in DwAttrs and the
        /// size table in Sizemantissaes. It returns null if the file is missing or unreadable, or
        /// if any section is invalid.
        /// </summary>
        public static WindowNumberStd ReadWindowNumberXml(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            XmlElement root;
            try
            {
                // Unlike ReadDwNumberXml, load and parse errors here return null instead of
                // throwing.
                XmlDocument localXmlDoc = new XmlDocument();
                localXmlDoc.XmlResolver = null;
                localXmlDoc.Load(path);
                root = localXmlDoc.DocumentElement;
            }
            catch (Exception)
            {
                return null;
            }
            WindowNumberStd std = new WindowNumberStd();
            // The six name-number sections all land in std.DwAttrs keyed by their name attributes,
            // so if two sections share a name attribute only the first is kept.
            bool res = GetNodes(root, "MaterialTypes", "Material", ref std);
            if (!res)
            {
                return null;
            }
            res = GetNodes(root, "CharacteristicTypes", "Characteristic", ref std);
            if (!res)
            {
                return null;
            }
            res = GetNodes(root, "DWTypes", "DW", ref std);
            if (!res)
            {
                return null;
            }
            res = GetNodes(root, "FireProofLevels", "Level", ref std);            
            if (!res)
            {
                return null;
            }
            res = GetNodes(root, "OpenWays", "OpenWay", ref std);
            if (!res)
            {
                return null;
            }
            res = GetNodes(root, "OpenStatuses", "OpenStatus", ref std);
            if (!res)
            {
                return null;
            }
            // Sizes are also required: a missing or malformed Sizemantissaes section returns null.
            var sizemantissaes = GetSizeNode(root, "Sizemantissaes", "Mantissa");
            if (sizemantissaes == null)
            {
                return null;
            }
            std.Sizemantissaes = sizemantissaes;
            return std;
        }

        /// <summary>
        /// Adds one section to obj.DwAttrs and reports whether the section was valid.
        /// </summary>
        private static bool GetNodes(XmlElement root, string nodeName, string childNodeName, ref WindowNumberStd obj)
        {
            XmlNode node = root.SelectSingleNode(nodeName);
            if (node == null)
            {
                return false;
            }
            XmlElement subRoot = (XmlElement)node;
            string name = subRoot.GetAttribute("name");
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            XmlNodeList xXmlNodeList = subRoot.GetElementsByTagName(childNodeName);
            if (xXmlNodeList == null || xXmlNodeList.Count == 0)
            {
                return false;
            }
            Dictionary<string, string> valuePair = new Dictionary<string, string>();
            // As in GetNode, any entry missing name or number fails the section, and duplicate
            // names keep the first value.
            foreach (XmlElement item in xXmlNodeList)
            {
                string _name = item.GetAttribute("name");
                string _value = item.GetAttribute("number");
                if (string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(_value))
                {
                    return false;
                }
                if (!valuePair.ContainsKey(_name))
                {
                    valuePair.Add(_name, _value);
                }
            }
            // DwAttrs is created on first use. obj is changed in place even when a later section
            // fails, and the caller then discards it.
            if (obj.DwAttrs == null)
            {
                obj.DwAttrs = new Dictionary<string, Dictionary<string, string>>();
            }
            if (!obj.DwAttrs.ContainsKey(name))
            {
                obj.DwAttrs.Add(name, valuePair);
            }
            return true;
        }
    }
}
