/*
 * Edits AutoCAD command aliases from inside a WPF panel. The aliases are read from
 * CustomCommand.xml under the user's Documents folder and bound to commandListView as a
 * List<CommandClass>. The full list is bound at construction, and a single Major's list is bound
 * when the combo box changes. ButtonClick takes whatever list is bound, writes the edited
 * abbreviations back into the XML Command elements by position, and rewrites the marked tail of
 * the first acad.pgp found. It then reinitializes AutoCAD so the aliases apply. Every method
 * reopens the XML from customCommandXMLWholePath, and ButtonClick depends on the bound list
 * matching the XML order of the selected Major.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Xml;
using System.IO;
using System.Windows.Media.TextFormatting;
using System.Windows.Controls.Primitives;
using System.Xml.XPath;

namespace ObraRix.Forms
{
    /// <summary>
    /// CustomCommandControl.xaml 的交互逻辑
    /// </summary>
    public partial class CustomCommandControl : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Shared by every method; each load and save reopens this file instead of keeping a
        /// document in memory.
        /// </summary>
        String customCommandXMLWholePath = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal)
        + @"\PeltetixCADPreferences\setting\CustomCommand.xml";// 自定义命令XML文件的完整路径
        public CustomCommandControl()
        {
            InitializeComponent();

            // If the file is absent the control shows an alert and stays empty, and no data is
            // bound to the ListView.
            if (!System.IO.File.Exists(customCommandXMLWholePath))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("本地缺少文件[" + customCommandXMLWholePath + "]，请联系开发人员！");
                return;
            }
            else
                InitBindingData();
        }

        /// <summary>
        /// 加载界面并初始化数据绑定
        /// </summary>
        public void InitBindingData()
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the document is loaded without fetching any external DTD or
                // entity it references.
                doc.XmlResolver = null;
                doc.Load(customCommandXMLWholePath);
                XmlNodeList major = doc.GetElementsByTagName("Major"); // 根据专业查找命令标签
                // 动态创建一个泛型List对象CommandList用来存放ListView控件的数据
                List<CommandClass> CommandList = new List<CommandClass>();

                // CommandList is created once outside this loop, so it accumulates the commands of
                // every Major in order. Reassigning ItemsSource on each pass leaves the full
                // combined list bound.
                foreach (XmlElement xe in major)
                {
                    // GetElementsByTagName on an element searches all descendants, not only direct
                    // children.
                    XmlNodeList commandNodeList = xe.GetElementsByTagName("Command");// 选择该专业所有的命令
                    foreach (XmlNode xe1 in commandNodeList)//在XmlNodeList中依次查找每一个命令数据
                    {
                        CommandClass command = new CommandClass();

                        // The appended newline ends each alias line when ButtonClick writes
                        // globalName into acad.pgp.
                        command.globalName = xe1.Attributes["globalName"].Value + "\n";// 获取xml文件中的命令
                        command.chineseExplain = xe1.Attributes["chineseExplain"].Value;// 获取xml文件中的命令说明
                        // The editable abbreviation is the element's inner content, not an
                        // attribute, and is written back through InnerXml on save.
                        command.abbreviation = xe1.InnerXml;//获取xml文件中的命令简称
                        CommandList.Add(command);

                    }
                    commandListView.ItemsSource = CommandList;//listview控件绑定的数据为CommandList
                }
            }
            catch (System.Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 确定按钮检查设置变化并作出相应操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ButtonClick(Object sender, RoutedEventArgs e)
        {

            #region 获取acad.pgp文件路径

            String acadProgramParameterFileWholePath = string.Empty;// acad.pgp文件的完整路径

            dynamic appPreference = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;
            string[] supportPath = appPreference.Files.SupportPath.Split(';');
            // 查找acad.pgp文件存放位置
            for (int i = 0; i < supportPath.Length; i++)
            {
                // Support path entries are checked in order and the first entry matching any of
                // the three substrings wins.
                if (supportPath[i].Contains(@"roaming\tangent") || supportPath[i].Contains(@"tszcad\tssd"))
                {
                    acadProgramParameterFileWholePath = supportPath[i];
                    break;
                }
                else if (supportPath[i].Contains(@"\sys19x64"))
                {
                    acadProgramParameterFileWholePath = supportPath[i];
                    break;
                }
            }
            //获取当前cad启动文件的所在文件夹完整路径
            String cadStartupfolderwholepath = System.Windows.Forms.Application.StartupPath;
            //获取当前cad启动文件的文件夹名字，也即cad的相关版本信息
            String cadStartExeFolder = System.IO.Path.GetFileNameWithoutExtension(cadStartupfolderwholepath);
            //获取存放acad.pgp文件的文件夹路径
            String acadprgWholepath = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + @"\Autodesk\" + cadStartExeFolder;
            //修改acadprgWholepath的路径成包含acad.pgp文件的路径
            if (!String.IsNullOrEmpty(acadProgramParameterFileWholePath))
            {
                // A matching support path replaces the fallback, which is %AppData%\Autodesk plus
                // the name of the folder AutoCAD started from.
                acadprgWholepath = acadProgramParameterFileWholePath;
            }
            #endregion

            //获取ListView控件绑定的数据集
            List<CommandClass> commandClasses = new List<CommandClass>();
            List<CommandClass> ListViewData = commandListView.ItemsSource as List<CommandClass>;
            // 动态创建一个泛型List对象commandClasses用来存放修改过后的ListView控件的数据
            foreach (CommandClass commandClass in ListViewData)
            {
                // Builds the two halves of a pgp alias line. For example, abbreviation "L" and
                // globalName "LINE\n" become "L," and " *LINE\n", which are written back to back
                // as "L, *LINE\n".
                commandClasses.Add(new CommandClass(commandClass.abbreviation + ",", " *" + commandClass.globalName));
            }

            #region 将ListView的数据存入CustomCommand.xml文件中
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(customCommandXMLWholePath);
                XmlNodeList majorNodeList = doc.GetElementsByTagName("Major");
                //  选中的下拉框的值
                ComboBoxItem majorItem = comboBox_Major.SelectedItem as ComboBoxItem;

                foreach (XmlElement xe in majorNodeList)//在majorNodeList中依字从根节点按次序查找每一个子节点
                {
                    // Only the Major whose name attribute equals the combo box text is updated.
                    if (majorItem.Content.ToString() == xe.Attributes["name"].Value)//检查该子结节名字是否和下拉框选中项一致
                    {
                        XmlNodeList commandNodeList = xe.GetElementsByTagName("Command");//获取选中专业的所有的命令节点
                        for (int x = 0; x < commandNodeList.Count; x++)
                        {
                            // XML Command nodes and list rows are paired by index, so the bound
                            // list must come from the same Major in the same order and have at
                            // least as many rows as there are nodes.
                            commandNodeList[x].InnerXml = ListViewData[x].abbreviation;//将ListView数据全部更新到xml文件中去
                        }
                    }
                }
                // 如果下拉框选中的是全专业，特殊处理
                if (majorItem.Content.ToString() == "全专业")
                {
                    // For the all-majors item, every Command in the document is paired by index
                    // with the combined list built in document order.
                    XmlNodeList commandNodeList = doc.GetElementsByTagName("Command");
                    for (int x = 0; x < commandNodeList.Count; x++)
                    {
                        commandNodeList[x].InnerXml = ListViewData[x].abbreviation;
                    }
                }
                // The XML is saved before acad.pgp is touched, so a failure later in this method
                // still leaves the new abbreviations in CustomCommand.xml.
                doc.Save(customCommandXMLWholePath);//保存
            }
            #endregion

            #region 将CustomCommand.xml中的命令保存到acad.pgp文件中
            // 获取pgp文件的路径，会有多个路径满足
            String[] AcadPars =
            Directory.GetFiles(acadprgWholepath,
            "acad.pgp", System.IO.SearchOption.AllDirectories);

            #region 处理acad.pgp文件
            //用来记录acad.pgp文件的所有的内容
            string acadpargcontent = string.Empty;
            // 在保存自定义命令前，先将原来自定义命令清除掉
            using (StreamReader readacadpgp = new
            StreamReader(AcadPars[0]))
            {
                // The whole file is read into memory because the same file is then overwritten
                // from the start.
                acadpargcontent = readacadpgp.ReadToEnd();

                // The lookbehind keeps the marker text itself and deletes everything after it to
                // the end of the file, including the previous alias block and its end marker.
                if (acadpargcontent.Contains(@"自定义命令所使用begin"))//将自定义命令那一部分清理掉
                {
                    //使用正则表达式将文档中的：@"自定义命令所使用begin"以后的内容全部替换成空字符""
                    acadpargcontent = Regex.Replace(acadpargcontent,
                    @"(?<=自定义命令所使用begin)[\s\S]*$", "");
                }
                readacadpgp.Close();
            }
            #endregion

            // 向acad.pgp文件中继续写自定义命令
            using (StreamWriter writeacadpgp = new StreamWriter(AcadPars[0]))
            {
                // A StreamWriter opened without the append flag truncates the file, so the content
                // read above is written back first.
                writeacadpgp.Write(acadpargcontent);

                writeacadpgp.Write("\n");//为了和行尾衔接，使写的内容顶行，所以需要添加换行符
                // After the trim the content still ends with the begin marker, so the marker line
                // is written only when no block existed before. Repeated saves therefore replace
                // one block instead of stacking new ones.
                if (!acadpargcontent.Contains(@"此处是示例CAD自定义命令所使用begin"))
                {
                    writeacadpgp.Write(";;此处是示例CAD自定义命令所使用begin\n");//是IF为了防止用户取消修改然后又修改
                }

                //获取修改过后的全局变量，将CustomCommand.xml中ListView绑定的数据集存放到acad.pgp文件中去
                foreach (CommandClass commandClass in commandClasses)
                {
                    writeacadpgp.Write(commandClass.abbreviation);
                    writeacadpgp.Write(commandClass.globalName);
                }
                // The end marker follows the last alias. The next save removes it together with
                // the aliases, because it sits after the begin marker.
                writeacadpgp.Write(";;此处是示例CAD自定义命令所使用end");

                writeacadpgp.Flush();

            }
            #endregion

            #region 显示修改成功，并重载自定义界面（使修改生效）
            System.Windows.MessageBox.Show("修改成功");
            //重载自定义界面
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("RE-INIT", 16);
            #endregion
        }
        /// <summary>
        /// 用来动态创建与在CustomCommand.xml中绑定数据的类
        /// </summary>
        public class CommandClass
        {
            /// <summary>
            /// 命令
            /// </summary>
            public string globalName { get; set; }
            /// <summary>
            /// 说明
            /// </summary>
            public string chineseExplain { get; set; }
            /// <summary>
            /// 缩写
            /// </summary>
            public string abbreviation { get; set; }
            /// <summary>
            /// Used by the XML loaders, which fill all three properties.
            /// </summary>
            public CommandClass() { }
            // 构造函数
            public CommandClass(string _abbreviation, string _globalName)
            {
                // Used only when building pgp lines, so chineseExplain stays null on these
                // instances.
                globalName = _globalName;
                abbreviation = _abbreviation;
            }
        }
        /// <summary>
        /// 专业下拉框选择更改的时候，需要将数据动态绑定到ListView中
        /// </summary>

        private void ComboBox_Major_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 窗体加载完闭，ListView的对象被实例化并赋值，不为null
            // ListView控件界面也已经加载完成
            // 合理分析可得：窗体加载完成时，下拉框选择更改事件会被触发，写这个条件防止组件没有加载时报错
            if (IsLoaded && commandListView != null && commandListView.IsLoaded)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(customCommandXMLWholePath);
                    XmlNodeList majorNodeList = doc.GetElementsByTagName("Major");//得到根节点下的所有的子节点
                    // 得到下拉框选中的项
                    ComboBoxItem majorItem = comboBox_Major.SelectedItem as ComboBoxItem;

                    foreach (XmlElement xe in majorNodeList)//在majorNodeList中依次查找每一个子节点
                    {
                        // Builds a fresh list per matching Major, so the bound list holds only
                        // that Major's commands in XML order.
                        if (majorItem.Content.ToString() == xe.Attributes["name"].Value)//查找和下拉框选中的专业字段一样的节点
                        {
                            // 动态创建一个泛型List对象CommandList用来存放ListView控件的数据
                            List<CommandClass> CommandList = new List<CommandClass>();
                            XmlNodeList commandNodeList = xe.GetElementsByTagName("Command");//选择该专业所有的命令
                            foreach (XmlNode xe1 in commandNodeList)//在XmlNodeList中依次查找每一个命令数据
                            {
                                CommandClass command = new CommandClass();
                                command.globalName = xe1.Attributes["globalName"].Value + "\n";//获取xml文件中的命令
                                command.chineseExplain = xe1.Attributes["chineseExplain"].Value;  //获取xml文件中的命令说明
                                command.abbreviation = xe1.InnerXml;//获取xml文件中的命令简称       
                                CommandList.Add(command);
                            }
                            commandListView.ItemsSource = CommandList;//listview控件绑定的数据为CommandList  
                        }
                    }
                    // The all-majors item is handled separately from the name match and rebuilds
                    // the combined list from every Command in the document. If a Major were named
                    // the same, this list would replace the one bound above.
                    if (majorItem.Content.ToString() == "全专业")
                    {
                        XmlNodeList commandNodeList = doc.GetElementsByTagName("Command");
                        List<CommandClass> CommandList = new List<CommandClass>();
                        foreach (XmlNode xe1 in commandNodeList)
                        {
                            CommandClass command = new CommandClass();
                            command.globalName = xe1.Attributes["globalName"].Value + "\n";
                            command.chineseExplain = xe1.Attributes["chineseExplain"].Value;
                            command.abbreviation = xe1.InnerXml;
                            CommandList.Add(command);
                        }
                        commandListView.ItemsSource = CommandList;//listview控件绑定的数据为CommandList  
                    }
                }
                catch (System.Exception ex)
                {
                    System.Windows.MessageBox.Show(ex.Message);
                }
            }
        }
    }



}
