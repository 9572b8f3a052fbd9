/*
 * Runs as the AutoCAD extension entry point: on load it checks the plugin version against a shared
 * folder, detects whether the machine sits in one of a fixed set of private address ranges, and on
 * those networks obtains a login name and posts a hardware report to a web API. It then copies
 * hatch, font, Lisp and settings files from the shared folder into the user's Documents tree,
 * registers those folders as support or trusted paths, and merges the server's command XML into
 * the local copy. The palette menu is rebuilt from that local XML for the selected discipline
 * ("major"). Finally, a CommandWillStart handler on every open and later document posts a usage
 * record for each plugin command while on the intranet. The static flags isIntranet and hasLogin
 * are set in Initialize and read by the menu, the login button and the command handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Windows.Forms;
using System.Windows;
using System.Windows.Interop;
using ObraRix.CommonFunction;
using System.Net.NetworkInformation;
using System.Management;
using ObraRix.Forms;
using ObraRix.Forms.UserControls;
using System.Reflection;
using ObraRix.Tool;
using System.Web.Script.Serialization;
using System.Windows.Controls;

namespace ObraRix
{
    /// <summary>
    /// AutoCAD calls Initialize once when the assembly loads. All real work happens there and in
    /// the helpers it calls; Terminate does nothing.
    /// </summary>
    public class App : IExtensionApplication
    {
        /// <summary>
        /// Kept in the form "V " plus a dotted number. CheckUpgrade strips the "V" and spaces
        /// before parsing it, and the full string is sent as PluginVersion in each usage record.
        /// </summary>
        public static string version = "V 1.1.1.1";

        /// <summary>
        /// Set to true by Initialize or DoLogin once an OA name is known. The command handler only
        /// warns when it is false and does not block the command.
        /// </summary>
        public static bool hasLogin = false;

        /// <summary>
        /// Set only by the address-range test in Initialize. When false, login, the hardware report
        /// and usage tracking are all skipped, and the login button is hidden.
        /// </summary>
        public static bool isIntranet = false;

        /// <summary>
        /// One palette set shared by every instance. UpdateMenu clears and refills it, and DoLogin
        /// walks its ControlList to update the online indicator.
        /// </summary>
        public static PaletteSetInherit paletteSet = new PaletteSetInherit();

        /// <summary>
        /// Local merged command configuration. UpdateMenu reads it, UpdateCommandXml rewrites it,
        /// and DownloadFromServer copies the server's file only when this one is absent.
        /// </summary>
        private string customCommandXMLWholePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\PeltetixCADPreferences\setting\CustomCommand.xml";

        /// <summary>
        /// 窗口数量配置文件路径
        /// </summary>
        public static string dwNumberXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PeltetixCADPreferences\\setting\\WindowNumber.xml";

        /// <summary>
        /// lisp文件目录
        /// </summary>
        public static string lispDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PeltetixCADPreferences\\lisp";
        /// <summary>
        /// Order matters here. Preferences are loaded before the menu is built so that the settings
        /// folder, including CustomCommand.xml, is in place. The reflected command list and host
        /// info must exist before the handler that captures them is attached.
        /// </summary>
        public void Initialize()
        {
            // A null or empty result means the local version is current. Any message is shown but
            // loading still continues.
            var errorMsg = CheckUpgrade(version);
            if (!String.IsNullOrEmpty(errorMsg))
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(errorMsg);
            }

            // The active document is used only for progress messages. The code assumes one is open
            // when the plugin loads.
            Autodesk.AutoCAD.ApplicationServices.Document acDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            acDoc.Editor.WriteMessage("程序加载中......\n");
            GetComputerInfo info = new GetComputerInfo();
            acDoc.Editor.WriteMessage("判断内网\n");
            try
            {
                // Reset first, so a failure inside the loop leaves the flag false unless a match
                // was already found.
                isIntranet = false;

                List<IPAddressRange> ips = new List<IPAddressRange>();
                ips.Add(IPAddressRange.Parse("10.0.0.0/22"));
                ips.Add(IPAddressRange.Parse("10.8.8.0/24"));
                ips.Add(IPAddressRange.Parse("10.30.28.0/22"));
                ips.Add(IPAddressRange.Parse("10.60.60.0/24"));
                ips.Add(IPAddressRange.Parse("192.168.1.0/24"));
                ips.Add(IPAddressRange.Parse("192.168.201.0/24"));
                ips.Add(IPAddressRange.Parse("10.15.15.0/24"));
                ips.Add(IPAddressRange.Parse("10.10.0.0/24"));
                ips.Add(IPAddressRange.Parse("10.96.0.0/24"));
                ips.Add(IPAddressRange.Parse("10.100.0.0/23"));//分公司外地办
                ips.Add(IPAddressRange.Parse("10.18.18.0/24"));
                ips.Add(IPAddressRange.Parse("10.16.16.0/24"));
                ips.Add(IPAddressRange.Parse("10.18.51.0/24"));
                ips.Add(IPAddressRange.Parse("10.88.88.0/24"));
                ips.Add(IPAddressRange.Parse("10.145.0.0/24"));
                ips.Add(IPAddressRange.Parse("172.16.100.0/30"));
                ips.Add(IPAddressRange.Parse("172.16.113.0/24"));
                ips.Add(IPAddressRange.Parse("192.168.2.0/24"));
                ips.Add(IPAddressRange.Parse("192.168.124.0/24"));
                ips.Add(IPAddressRange.Parse("192.168.200.0/24"));
                ips.Add(IPAddressRange.Parse("10.9.9.0/24"));
                foreach (IPAddressRange ipAddressRange in ips)
                {
                    // GetIPAddress returns a comma-separated list, and empty pieces are skipped.
                    // An address IPAddress.Parse cannot read throws, which lands in the catch
                    // below with only a console note.
                    string[] arr = info.GetIPAddress().Split(',');
                    foreach (var item in arr)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            if (ipAddressRange.Contains(IPAddress.Parse(item)))
                            {
                                isIntranet = true;
                                break;
                            }
                        }
                    }
                }

            }
            catch (System.Exception ex)
            {
                acDoc.Editor.WriteMessage("内网循环出了问题\n");
            }

            // Stays empty off the intranet or if the login dialog is cancelled. It is captured by
            // the command handler, so a later DoLogin does not change the name sent in usage
            // records.
            String OAName = "";
            if (isIntranet)
            {
                // A stored name from the registry skips the dialog and counts as logged in.
                OAName = RegistryEditor.GetOAName(true);
                if (String.IsNullOrEmpty(OAName))
                {
                    // Modal login. Only a non-empty UserName is saved to the registry and marks
                    // the session as logged in.
                    LoginControl window = new LoginControl();
                    window.window.ShowDialog();
                    if (!String.IsNullOrEmpty(window.UserName))
                    {
                        RegistryEditor.SetOAName(window.UserName);
                        OAName = window.UserName;
                        hasLogin = true;
                    }
                }
                else
                {
                    hasLogin = true;
                }
                acDoc.Editor.WriteMessage("请求配置\n");
                ReqStaffPC reqPc = null;
                try
                {
                    PCInfo pcInfo = new PCInfo()
                    {
                        OpSystem = info.GetOSVersion(),
                        MacAddress = info.GetMacAddress(),
                        IPAddress = info.GetIPAddress(),
                        CPU = info.GetCPUInfo(),
                        InternalStorage = info.GetPhysicalMemoryInfo(),
                        GraphicsCard = info.GetGPUinfo(),
                        HardDisk = info.GetDiskInfo(),
                        Remark = "",
                        OAName = OAName
                    };
                    // If any hardware query throws, reqPc stays null and the message is printed.
                    // The post below still runs with that null serialised.
                    reqPc = new ReqStaffPC() { ApiType = "StaffComputer", InfoList = new List<PCInfo>() { pcInfo } };
                }
                catch (System.Exception ex)
                {
                    acDoc.Editor.WriteMessage(ex.Message);
                }

                String postData = String.Empty;
                JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                postData = jsonSerializer.Serialize(reqPc);
                // The response body is not parsed. Only an empty result is reported, as a failure
                // to fetch the staff configuration.
                String result = HttpWebRequestFun.PostRequest("http://plugin.cadtools.example:8055/api/PlugApi", postData);
                if (String.IsNullOrEmpty(result))
                {
                    acDoc.Editor.WriteMessage("请求员工配置失败！\n");
                }
            }

            // An empty string means every preferences step succeeded. Otherwise the accumulated
            // messages are shown, and the toolbox Lisp is not auto-loaded.
            string res = LoadPreferencesFile();
            if (res != "")
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(res);
            }
            else
            {
                //自动记忆加载命令
                try
                {
                    Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                    DirectoryInfo fileDir = new DirectoryInfo(lispDir);
                    // The search pattern is an exact file name, so this loop runs at most once,
                    // and not at all if the download did not produce the file.
                    foreach (FileInfo file in fileDir.GetFiles("PeltetixStructureToolbox.VLX"))
                    {
                        // Backslashes are turned into forward slashes so the path can sit inside a
                        // Lisp string literal without escaping.
                        string fileName = file.FullName.Replace(@"\", @"/");
                        string LispStr = string.Format("(vl-load-all \"{0}\") ", fileName);
                        // Queued on the command line rather than run immediately. The VLX
                        // therefore loads after Initialize returns.
                        doc.SendStringToExecute(LispStr, true, false, false);
                    }
                }
                catch (Autodesk.AutoCAD.BoundaryRepresentation.Exception ex)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(ex.Message);
                }
            }

            // Only a warning: UpdateMenu below shows its own alert and returns without building
            // the menu when this file is missing.
            if (!File.Exists(customCommandXMLWholePath))
            {
                acDoc.Editor.WriteMessage("本地缺少文件[" + customCommandXMLWholePath + "]，请联系开发人员！");
            }
            acDoc.Editor.WriteMessage("添加菜单\n");
            // The discipline last chosen in the "选择专业" combo box is persisted in this config and
            // selects which Major block the menu shows.
            PeltetixConfig config = XMLFileComFun.LoadXML(false);
            string major = config.Major;
            UpdateMenu(major);

            acDoc.Editor.WriteMessage("获取方法列表\n");
            List<string> methods = new List<string>();
            try
            {
                // Collects the GlobalName of every CommandMethod attribute on public methods of
                // classes in the ObraRix.Tool namespace. Names are stored upper-cased so they can
                // be compared with the command names AutoCAD reports. A reflection failure leaves
                // the list partly filled or empty, which just disables tracking.
                var types = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && t.Namespace == "ObraRix.Tool");

                foreach (var type in types)
                {
                    foreach (MethodInfo method in type.GetMethods())
                    {
                        CommandMethodAttribute commandMethod = method.GetCustomAttributes(typeof(CommandMethodAttribute), false).FirstOrDefault() as CommandMethodAttribute;
                        if (commandMethod != null)
                        {
                            methods.Add(commandMethod.GlobalName.ToUpper());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {

            }


            acDoc.Editor.WriteMessage("使用软件和版本\n");
            // Splits the registry host name into product and version for the usage record. For
            // example, "AutoCAD2018" gives hostName "AutoCAD" and hostVersion "2018". "ABCV2020"
            // takes the second branch and gives "ABC" and "V2020". A name matching neither rule
            // leaves both empty.
            string hostSoftVersion = RegistryEditor.select_host_name();
            string hostVersion = "";
            string hostName = "AutoCAD";
            if (hostSoftVersion.StartsWith(hostName))
            {
                hostVersion = hostSoftVersion.Substring(hostName.Length, hostSoftVersion.Length - hostName.Length);
            }
            else if (hostSoftVersion.Contains("V"))
            {
                hostName = hostSoftVersion.Substring(0, hostSoftVersion.IndexOf('V'));
                hostVersion = hostSoftVersion.Substring(hostSoftVersion.IndexOf('V'), hostSoftVersion.Length - hostName.Length);
            }
            else
            {
                hostName = "";
            }

            // The handler below closes over methods, hostName, hostVersion, OAName and info. On
            // the intranet, for a plugin command, it posts a "BuriedPoint" record with machine,
            // host, command and plugin version. Post errors are swallowed. The closing "程序加载成功"
            // line is written on every command start in every document, not only once.
            acDoc.Editor.WriteMessage("执行命令自动触发\n");
            //监听执行命令触发（已打开及之后新建、打开的每张图纸）
            CommandEventHandler commandWillStart = delegate (object cmdsender, CommandEventArgs cmde)
            {
                if (isIntranet)
                {
                    string globalName = cmde.GlobalCommandName;
                    // Built-in AutoCAD commands are not in the reflected list and are never
                    // reported.
                    if (methods.Contains(globalName))
                    {
                        if (!hasLogin)
                        {
                            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("请在【设置】-【登录】项登录！");
                        }
                        BPInfo bpInfo = new BPInfo()
                        {
                            MacAddress = info.GetMacAddress(),
                            IPAddress = info.GetIPAddress(),
                            HostName = hostName,
                            HostVersion = hostVersion,
                            Command = globalName,
                            PluginVersion = version,
                            ComputerName = info.GetPCName(),
                            Remark = "",
                            OAName = OAName
                        };
                        ReqBuriedPoint reqPoint = new ReqBuriedPoint()
                        {
                            ApiType = "BuriedPoint",
                            InfoList = new List<BPInfo>() { bpInfo }
                        };
                        JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                        String postData = jsonSerializer.Serialize(reqPoint);
                        try
                        {
                            string result = HttpWebRequestFun.PostRequest("http://plugin.cadtools.example:8055/api/PlugApi", postData);
                            if (String.IsNullOrEmpty(result))
                            {
                                ((Document)cmdsender).Editor.WriteMessage("请求埋点失败！\n");
                            }
                        }
                        catch (System.Exception e)
                        {
                        }
                        finally
                        {
                        }
                    }
                }

                ((Document)cmdsender).Editor.WriteMessage("程序加载成功\n");
            };
            // Covers drawings already open at load time. The DocumentCreated subscription on the
            // next line covers drawings opened or created afterwards, so each document is hooked
            // once.
            foreach (Document openDoc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
                openDoc.CommandWillStart += commandWillStart;
            Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += (docsender, doce) => doce.Document.CommandWillStart += commandWillStart;
        }
        /// <summary>
        /// Nothing is unsubscribed or released here. AutoCAD calls this only on shutdown.
        /// </summary>
        public void Terminate()
        {

        }

        //加载配置文件
        public string LoadPreferencesFile()
        {
            // Returns "" on full success; otherwise it returns newline-joined messages, or returns
            // early when a required server folder is missing. Each download is followed by adding
            // its local folder to the support path, and failures there are only printed.
            Autodesk.AutoCAD.ApplicationServices.Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            dynamic acadPrefs = null;
            try
            {
                // Taken as dynamic because the COM preferences object is used late-bound. If this
                // fails, acadPrefs stays null and each later AddSupportPath call throws into its
                // own catch, printing a message.
                acadPrefs = Autodesk.AutoCAD.ApplicationServices.Application.Preferences;
            }
            catch (System.Exception ee)
            {
                doc.Editor.WriteMessage("接口调用失败：" + ee.Message + "\n");
            }

            // The folder for hatch, font and Lisp packages comes from the config loaded with true.
            // The settings folder further down uses the config loaded with false.
            PeltetixConfig config = XMLFileComFun.LoadXML(true);
            string networkPackagesPath = config.Path;
            if (!Directory.Exists(networkPackagesPath))
            {
                return "访问服务器失败，部分功能无法使用！请使用vpn连接远景内网！";
            }

            string err = "";
            //加载服务器上的 标准填充 数据到本地,并将填充数据路径datas添加到支持路径中
            string hatchLocalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PeltetixCADPreferences\\pattern";
            // The folder name is appended directly, so the configured path must end with a
            // separator for this to point inside it.
            string hatchServerDir = networkPackagesPath + "标准填充";
            if (!DownloadFromServer(hatchServerDir, hatchLocalDir))
            {
                err += "服务器不存在标准填充文件，请联系开发人员！\n";
            }

            try
            {
                // Re-read before each AddSupportPath call. A failure for one folder does not stop
                // the others.
                dynamic acadPref = acadPrefs.Files;
                AddSupportPath(acadPref, hatchLocalDir);
            }
            catch (System.Exception ee)
            {
                doc.Editor.WriteMessage("填充文件支持路径添加失败！\n");
            }

            //加载服务器上的 标准字体 数据到本地,并将包路径添加到支持路径中
            string fontLocalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PeltetixCADPreferences\\text";
            string fontServerDir = networkPackagesPath + "标准字体";
            if (!DownloadFromServer(fontServerDir, fontLocalDir))
            {
                err += "服务器不存在标准字体文件，请联系开发人员！\n";
            }
            try
            {
                dynamic acadPref = acadPrefs.Files;
                AddSupportPath(acadPref, fontLocalDir);
            }
            catch (System.Exception ee)
            {
                doc.Editor.WriteMessage("标准字体支持路径添加失败！\n");
            }

            //加载服务器上的 lisp 数据到本地,并将包路径添加到支持路径中
            string lispLocalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PeltetixCADPreferences\\lisp";
            string lispServerDir = networkPackagesPath + "lisp";
            if (!DownloadFromServer(lispServerDir, lispLocalDir))
            {
                err += "服务器不存在lisp文件，请联系开发人员！\n";
            }
            try
            {
                dynamic acadPref = acadPrefs.Files;
                AddSupportPath(acadPref, lispLocalDir);
            }
            catch (System.Exception ee)
            {
                doc.Editor.WriteMessage("lisp文件支持路径添加失败！\n");
            }

            //加载未知类符号到可信任位置
            string trustedPathsVar = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("trustedpaths").ToString().ToLower();
            // The system variable is lower-cased before splitting, so the membership test is
            // case-insensitive. When the Lisp folder is added, the whole variable is written back
            // with the existing entries in lower case, joined by ';'.
            List<string> trustedPaths = trustedPathsVar.Split(new char[]{';'}, StringSplitOptions.RemoveEmptyEntries).ToList();
            if (!trustedPaths.Contains(lispLocalDir.ToLower()))
            {
                trustedPaths.Add(lispLocalDir);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("trustedpaths", string.Join(";", trustedPaths.ToArray()));
            } 
            
            //加载服务器上的相关包 到本地,并将包路径添加到支持路径中
            config = XMLFileComFun.LoadXML(false);
            // A missing package folder ends the method at once. Settings are not downloaded, and
            // the command XML is not merged.
            string packageServerDir = config.Path;
            if (!Directory.Exists(packageServerDir))
            {
                // The compound assignment returns the accumulated errors plus this message.
                return err += "服务器不存在Package目录，请联系开发人员！";
            }


            string settingLocalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\PeltetixCADPreferences\\setting";
            string settingServerDir = packageServerDir + "设置";
            // Settings must download successfully before the command XML merge. A failure returns
            // immediately.
            if (!DownloadFromServer(settingServerDir, settingLocalDir))
            {
                return err += "服务器不存在设置目录，请联系开发人员！";
            }
            try
            {
                dynamic acadPref = acadPrefs.Files;
                AddSupportPath(acadPref, settingLocalDir);
            }
            catch (System.Exception ee)
            {
                doc.Editor.WriteMessage("设置文件支持路径添加失败！\n");
            }


            // The merge runs only when a local CustomCommand.xml exists. DownloadFromServer copies
            // the server file only when the local one is missing, so on a first run the local file
            // is that fresh copy.
            if (File.Exists(customCommandXMLWholePath))
            {
                string commandXMLPath = settingServerDir + "\\" + "CustomCommand.xml";
                if (!File.Exists(commandXMLPath))
                {
                    err += "服务器不存在命令配置文件,请联系开发人员！";
                }
                else
                {
                    if (!UpdateCommandXml(commandXMLPath))
                    {
                        err += "服务器命令配置文件格式异常，请联系开发人员！";
                    }
                }
            }
                

            return err;
        }

        //支持路径中还没有该目录时才添加，重复加载不会重复添加
        private static void AddSupportPath(dynamic acadPref, string dir)
        {
            // Splits the current SupportPath on ';' and compares case-insensitively, so repeated
            // loads do not add duplicates. A new entry is appended with a leading ';'.
            if (!((string)acadPref.SupportPath).ToLower().Split(';').Contains(dir.ToLower()))
                acadPref.SupportPath += ";" + dir;
        }

        /// <summary>
        /// Click handler for the "登录" palette button. It does nothing once logged in or when off
        /// the intranet. If a name is already stored in the registry it also returns without
        /// changes. Only a successful dialog login updates state, the UI and the server.
        /// </summary>
        private void DoLogin(object sender, EventArgs e)
        {
            if (hasLogin || !isIntranet)
            {
                return;
            }
            string OAName = RegistryEditor.GetOAName(true);
            if (String.IsNullOrEmpty(OAName))
            {
                LoginControl window = new LoginControl();
                window.window.ShowDialog();
                if (!String.IsNullOrEmpty(window.UserName))
                {
                    RegistryEditor.SetOAName(window.UserName);
                    OAName = window.UserName;

                    hasLogin = true;
                    // When the sender is not a WinForms Button, the login is still recorded, but
                    // the status labels are not changed and no report is posted.
                    System.Windows.Forms.Button btn = sender as System.Windows.Forms.Button;
                    if (btn == null)
                    {
                        return;
                    }
                    btn.Visible = false;

                    // Every control in the palette set is treated as a MainMenuControl, and its
                    // status text is set to green "在线".
                    foreach (System.Windows.Forms.UserControl control in paletteSet.ControlList)
                    {
                        MainMenuControl mainControl = control as MainMenuControl;
                        mainControl.OnLineStatusTxt.BackColor = System.Drawing.Color.PaleGreen;
                        mainControl.OnLineStatusTxt.Text = "在线";
                    }
                    //请求员工配置
                    GetComputerInfo info = new GetComputerInfo();
                    // Same hardware report as in Initialize. Here a failure to gather info is
                    // silently ignored, and the post's result is discarded.
                    ReqStaffPC reqPc = null;
                    try
                    {
                        PCInfo pcInfo = new PCInfo()
                        {
                            OpSystem = info.GetOSVersion(),
                            MacAddress = info.GetMacAddress(),
                            IPAddress = info.GetIPAddress(),
                            CPU = info.GetCPUInfo(),
                            InternalStorage = info.GetPhysicalMemoryInfo(),
                            GraphicsCard = info.GetGPUinfo(),
                            HardDisk = info.GetDiskInfo(),
                            Remark = "",
                            OAName = OAName
                        };
                        reqPc = new ReqStaffPC() { ApiType = "StaffComputer", InfoList = new List<PCInfo>() { pcInfo } };
                    }
                    catch (System.Exception ex)
                    {

                    }

                    String postData = String.Empty;
                    JavaScriptSerializer jsonSerializer = new JavaScriptSerializer();
                    postData = jsonSerializer.Serialize(reqPc);
                    String result = HttpWebRequestFun.PostRequest("http://plugin.cadtools.example:8055/api/PlugApi", postData);
                }
            }
        }

        /// <summary>
        /// Handler for the discipline combo box. It saves the chosen item as the Major in the
        /// config loaded with false, then rebuilds the palette for it.
        /// </summary>
        private void Cbx_SelectedIndexChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.ComboBox cbx = sender as System.Windows.Forms.ComboBox;
            string major = cbx.SelectedItem.ToString();
            PeltetixConfig config = XMLFileComFun.LoadXML(false);
            config.Major = major;
            XMLFileComFun.UpdateXML(config);

            UpdateMenu(major);
        }

        //更新菜单
        public void UpdateMenu(string major)
        {
            // Builds one MainMenuControl per CommandType under the Major whose name attribute
            // equals major. Each Command element becomes a button from its globalName and
            // chineseExplain. Any exception, such as a missing attribute, is shown as an alert and
            // leaves the palette as far as it got.
            try
            {
                XmlDocument doc = new XmlDocument();
                // With the resolver set to null, external DTDs and entities are not fetched while
                // loading.
                doc.XmlResolver = null;
                if (!File.Exists(customCommandXMLWholePath))
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("文件[" + customCommandXMLWholePath + "]不存在！");
                    return;
                }
                doc.Load(customCommandXMLWholePath);
                XmlNodeList majorList = doc.GetElementsByTagName("Major");
                //将默认命令赋值给菜单

                foreach (XmlElement majorEle in majorList)
                {
                    // The palette is cleared only when a matching Major exists. An unknown major
                    // leaves the current menu in place. If several Major elements share the name,
                    // only the last one's controls remain.
                    if (majorEle.Attributes["name"].Value == major)
                    {
                        paletteSet.ClearPalette();

                        XmlNodeList commandTypeList = majorEle.GetElementsByTagName("CommandType");
                        List<string> commandTypeNames = new List<string>();
                        foreach (XmlElement commandTypeEle in commandTypeList)
                        {
                            string commandTypeName = commandTypeEle.Attributes["name"].Value;
                            commandTypeNames.Add(commandTypeName);

                            XmlNodeList commandList = commandTypeEle.GetElementsByTagName("Command");
                            List<CustomControl> customControls = new List<CustomControl>();
                            foreach (XmlElement commandEle in commandList)
                            {
                                string globalName = commandEle.Attributes["globalName"].Value;
                                string chineseExplain = commandEle.Attributes["chineseExplain"].Value;
                                customControls.Add(new CustomControl(globalName, chineseExplain, true, false));
                            }

                            // Only the "设置" group gets the extra login and discipline controls.
                            // Login is visible only on the intranet before a login has succeeded.
                            if (commandTypeName == "设置")
                            {
                                customControls.Add(new CustomControl("DoLogin", "登录", DoLogin, (hasLogin || !isIntranet) ? false : true, false));

                                customControls.Add(new CustomControl("SelectMajor", "选择专业", Cbx_SelectedIndexChanged, true, true));
                            }
                            MainMenuControl mainMenuControl = new MainMenuControl(commandTypeName, customControls, major);
                            paletteSet.AddPalette(mainMenuControl);
                        }
                    }
                }

            }
            catch (System.Exception e)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog(e.Message);
            }

        }
        /// <summary>
        /// 2019-9-18 新增
        /// 1.改动dll会导致命令匹配失败
        /// 补救措施：根据文件更新时间，判断文件是否需要更新
        /// 2.新增命令没有配置
        /// 补救措施：从服务器拉取并合并
        /// 3.修改命令无法维护
        /// 补救措施：方法变更的话，名称应该变更，重新做映射
        /// </summary>
        /// <param name="serverPath"></param>
        public bool UpdateCommandXml(string serverPath)
        {
            // Merges the server command XML into the local file, matching Major by name,
            // CommandType by name, and Command by globalName case-insensitively. It adds or moves
            // missing commands, syncs chineseExplain, and deletes local commands absent on the
            // server. It returns false on any malformed server entry or any exception. Since the
            // document is saved only at the end, a false result leaves the local file untouched.
            try
            {
                XmlDocument localXmlDoc = new XmlDocument();
                localXmlDoc.XmlResolver = null;
                localXmlDoc.Load(customCommandXMLWholePath);
                XmlNodeList localMajorList = localXmlDoc.GetElementsByTagName("Major");


                XmlDocument serverXmlDoc = new XmlDocument();
                serverXmlDoc.XmlResolver = null;
                serverXmlDoc.Load(serverPath);
                XmlNodeList serverMajorList = serverXmlDoc.GetElementsByTagName("Major");

                // An empty server file is rejected rather than wiping the local menu.
                if (serverMajorList.Count == 0)
                {
                    return false;
                }

                foreach (XmlElement sMajorEle in serverMajorList)
                {
                    string sMajorEleName = sMajorEle.GetAttribute("name");
                    if (String.IsNullOrEmpty(sMajorEleName))
                    {
                        return false;
                    }
                    XmlNodeList sCommandTypeEles = sMajorEle.GetElementsByTagName("CommandType");
                    if (sCommandTypeEles.Count == 0)
                    {
                        return false;
                    }

                    String xPath = "";
                    // Builds an XPath from the document root to this server Major, then narrows it
                    // by name so the same Major is found in the local document.
                    GetXPath(sMajorEle, ref xPath);
                    xPath += "[@name='" + sMajorEleName + "']";

                    // A Major that exists only on the server makes the local file unusable for
                    // merging. The server file then replaces it outright and the method stops.
                    XmlNode MajorNode = localXmlDoc.SelectSingleNode(xPath);
                    if (MajorNode == null)
                    {
                        File.Copy(serverPath, customCommandXMLWholePath, true);
                        return true;
                    }
                    XmlElement MajorEle = (XmlElement)MajorNode;

                    foreach (XmlElement sCommandTypeEle in sCommandTypeEles)
                    {
                        string sCommandTypeEleName = sCommandTypeEle.Attributes["name"].Value;
                        if (sCommandTypeEleName == null)
                        {
                            return false;
                        }
                        XmlNodeList sCommands = sCommandTypeEle.GetElementsByTagName("Command");
                        if (sCommands.Count == 0)
                        {
                            return false;
                        }

                        // Relative to the local Major, so only its direct CommandType children are
                        // searched. A missing one is created empty and filled below.
                        xPath = "CommandType[@name='" + sCommandTypeEleName + "']";
                        XmlNode CommandTypeNode = MajorEle.SelectSingleNode(xPath);
                        XmlElement CommandTypeEle;
                        if (CommandTypeNode == null)
                        {
                            CommandTypeEle = localXmlDoc.CreateElement("CommandType");
                            CommandTypeEle.SetAttribute("name", sCommandTypeEleName);
                            MajorEle.AppendChild(CommandTypeEle);
                        }
                        else
                        {
                            CommandTypeEle = (XmlElement)CommandTypeNode;
                        }

                        foreach (XmlElement sCommandEle in sCommands)
                        {
                            //拉取时最好都转大写
                            string globalName = sCommandEle.GetAttribute("globalName");
                            if (String.IsNullOrEmpty(globalName))
                                return false;

                            string chineseExplain = sCommandEle.GetAttribute("chineseExplain");
                            if (String.IsNullOrEmpty(chineseExplain))
                                return false;

                            string innerText = sCommandEle.InnerText;
                            if (String.IsNullOrEmpty(chineseExplain))
                            {
                                return false;
                            }

                            // XPath 1.0 has no case-insensitive compare, so translate upper-cases
                            // the local attribute before comparing it with the upper-cased server
                            // name. For example, server "drawAxis" matches local "DRAWAXIS".
                            string attrExp = "[translate(@globalName,'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ')='" + globalName.ToUpper() + "']";
                            xPath = "Command" + attrExp;
                            XmlNode CommandNode = CommandTypeEle.SelectSingleNode(xPath);
                            XmlElement CommandEle;
                            if (CommandNode == null)
                            {
                                // Also looks for the command as a direct child of the Major,
                                // outside any CommandType. If found there, it is moved under this
                                // CommandType, keeping its element and inner text.
                                CommandNode = MajorEle.SelectSingleNode(xPath);//从专业目录下拉取（伴随版本更新，可能会移动）
                                if (CommandNode == null)//本地和平台都没有找到
                                {
                                    CommandEle = localXmlDoc.CreateElement("Command");
                                    CommandEle.SetAttribute("globalName", globalName);
                                    CommandEle.SetAttribute("chineseExplain", chineseExplain);
                                    CommandEle.InnerText = innerText;
                                    CommandTypeEle.AppendChild(CommandEle);
                                }
                                else//从平台拉取
                                {
                                    CommandEle = (XmlElement)CommandNode;
                                    // Removed from the Major before being appended to the
                                    // CommandType, so the element ends up in exactly one place.
                                    MajorEle.RemoveChild(CommandEle);//从专业目录下删除
                                    string chineseExplainAttr = CommandEle.GetAttribute("chineseExplain");
                                    if (String.IsNullOrEmpty(chineseExplainAttr) || chineseExplainAttr != chineseExplain)
                                    {
                                        CommandEle.SetAttribute("chineseExplain", chineseExplain);
                                    }
                                    CommandTypeEle.AppendChild(CommandEle);
                                }
                            }
                            else
                            {
                                CommandEle = (XmlElement)CommandNode;
                                string chineseExplainAttr = CommandEle.GetAttribute("chineseExplain");
                                // Only chineseExplain is synced for existing commands. The local
                                // inner text and globalName casing are kept.
                                if (String.IsNullOrEmpty(chineseExplainAttr) || chineseExplainAttr != chineseExplain)
                                {
                                    CommandEle.SetAttribute("chineseExplain", chineseExplain);
                                }
                            }
                        }

                        //去掉本地多余的命令
                        XmlNodeList nodeList = CommandTypeEle.GetElementsByTagName("Command");
                        // The node list from GetElementsByTagName is live, so removals are
                        // collected first and applied after the loop. Removing during iteration
                        // would skip elements.
                        List<XmlElement> eleRemove = new List<XmlElement>();
                        foreach (XmlElement commandEle in nodeList)
                        {
                            string globalName = commandEle.GetAttribute("globalName");
                            if (String.IsNullOrEmpty(globalName))
                                return false;

                            string attrExp = "[translate(@globalName,'abcdefghijklmnopqrstuvwxyz','ABCDEFGHIJKLMNOPQRSTUVWXYZ')='" + globalName.ToUpper() + "']";
                            xPath = "Command" + attrExp;
                            // Searched among the server CommandType's direct Command children. Any
                            // local command with no server counterpart in the same group is
                            // dropped.
                            XmlNode CommandNode = sCommandTypeEle.SelectSingleNode(xPath);
                            if (CommandNode == null)
                            {
                                eleRemove.Add(commandEle);
                            }
                        }

                        foreach (var item in eleRemove)
                        {
                            item.ParentNode.RemoveChild(item);
                        }

                    }

                }

                //去掉本地多余的专业下的命令父类
                XmlNodeList majorCommandNodes = localXmlDoc.SelectNodes("PeltetixCadCommand/Major/Command");
                // Removes every Command left directly under a Major, meaning those not moved into
                // a group above. The path assumes the root element is PeltetixCadCommand.
                foreach (XmlNode item in majorCommandNodes)
                {
                    item.ParentNode.RemoveChild(item);
                }

                // Written back to the same local path that UpdateMenu reads.
                localXmlDoc.Save(customCommandXMLWholePath);
                return true;

            }
            catch (System.Exception e)
            {
                // Any failure, including a missing name attribute that throws on .Value, is
                // treated as a malformed server file.
                return false;
            }
        }

        /// <summary>
        /// 获取节点全路径
        /// </summary>
        /// <param name="ele"></param>
        /// <param name="xPath"></param>
        private void GetXPath(XmlElement ele, ref String xPath)
        {
            // Walks up through the parents, prefixing "//" plus each element name, until it
            // reaches the element whose parent is the document. That element's name is added
            // without a prefix. For example, a Major directly under root R yields "R//Major".
            if (ele.ParentNode != null && ele.ParentNode.NodeType != XmlNodeType.Document)
            {
                xPath = "//" + ele.Name + xPath;
                XmlElement parentElement = (XmlElement)ele.ParentNode;

                GetXPath(parentElement, ref xPath);
            }
            else
            {
                xPath = ele.Name + xPath;
            }
        }
        /// <summary>
        /// 将文件从服务器拷贝到本地
        /// </summary>
        /// <param name="serverPath">服务器文件目录</param>
        /// <param name="localPath">本地文件目录</param>
        /// <returns></returns>
        private bool DownloadFromServer(string serverPath, string localPath)
        {
            // Copies the top-level files of serverPath into localPath, creating the local folder
            // first. Subfolders are not copied. It returns false if the server folder is missing
            // or on the first copy that throws, and files after that one are not attempted.
            if (!Directory.Exists(localPath))
            {
                Directory.CreateDirectory(localPath);
            }

            DirectoryInfo localDir = new DirectoryInfo(localPath);
            if (Directory.Exists(serverPath))
            {
                DirectoryInfo source = new DirectoryInfo(serverPath);

                foreach (FileInfo file in source.GetFiles())
                {
                    // An exact-name lookup, so the array holds zero or one file.
                    FileInfo[] localFile = localDir.GetFiles(file.Name);//获取本地相同文件名的文件，比较更新时间
                    // Since && binds tighter than ||, a missing local file is always copied. An
                    // existing one is replaced only when the server copy is newer and the name
                    // does not contain "CustomCommand", leaving that file to UpdateCommandXml's
                    // merge.
                    if (localFile.Count() == 0 || localFile[0].LastWriteTime < file.LastWriteTime && !localFile[0].Name.Contains("CustomCommand"))
                    {
                        try
                        {
                            File.Copy(file.FullName, localPath + "\\" + file.Name, true);
                        }
                        catch (System.Exception e)
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null when the local version is at least the server's. Otherwise it returns a
        /// message for the caller to show: server unreachable, malformed Upgrade.xml, a bad server
        /// version, or an update needed. Any exception's message is returned as is.
        /// </summary>
        public string CheckUpgrade(string localVersionStr)
        {
            try
            {
                WebClient client = new WebClient();
                PeltetixConfig config = XMLFileComFun.LoadXML(false);
                string serverAddress = config.Path;
                if (!Directory.Exists(serverAddress))
                {
                    return "访问服务器失败，请使用vpn连接远景内网！";
                }
                // Read from the config loaded with false, with "\Upgrade.xml" joined by an
                // explicit separator.
                string networkPackagesPath = serverAddress + "\\Upgrade.xml";
                if (File.Exists(networkPackagesPath))
                {
                    // WebClient opens the local or UNC path as a file URI. The stream is handed
                    // straight to XmlDocument.Load.
                    System.IO.Stream stream = client.OpenRead(networkPackagesPath);

                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.Load(stream);

                    XmlNode rootEle = doc?.SelectSingleNode("Upgrade");
                    if (rootEle != null)
                    {

                        XmlNode verEle = rootEle.SelectSingleNode("Version");
                        var remoteVersionStr = verEle?.InnerText;
                        string formatReg = @"^\d+(.\d+){1,3}$";
                        if (!String.IsNullOrEmpty(remoteVersionStr))
                        {
                            if (Regex.IsMatch(remoteVersionStr, formatReg))
                            {
                                Version rv = new Version(remoteVersionStr);

                                localVersionStr = localVersionStr.Replace("V", "");
                                localVersionStr = localVersionStr.Trim();
                                if (String.IsNullOrEmpty(localVersionStr) || !Regex.IsMatch(localVersionStr, formatReg))
                                {
                                    return "检测到新版本，请关闭CAD，并打开远景CAD应用程序进行更新！";
                                }

                                Version lv = new Version(localVersionStr);
                                if (lv.CompareTo(rv) < 0)
                                {
                                    return "检测到新版本，请关闭CAD，并打开远景CAD应用程序进行更新！";
                                }
                            }
                            else
                            {
                                return "服务器版本号" + remoteVersionStr + "异常！";
                            }
                        }
                        else
                        {
                            return networkPackagesPath + "格式不正确！";
                        }
                    }
                    else
                    {
                        return networkPackagesPath + "格式不正确！";
                    }
                }
                else
                {
                    return "访问服务器失败，请使用vpn连接远景内网！";
                }
            }
            catch (System.Exception e)
            {
                return e.Message;
            }
            // Reached only after a successful comparison in which the local version is not older.
            return null;
        }



    }

}
