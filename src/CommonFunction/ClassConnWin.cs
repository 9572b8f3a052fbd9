/*
 * Runs Windows net.exe to open or remove network share connections without a console window. The
 * public methods build a net argument string, quoting values through QuoteArg, and pass it to
 * CallCmd. CallCmd starts the process, waits for it to exit, and turns a non-zero exit code or a
 * start failure into an exception carrying net's error text.
 */
using System;
using System.Diagnostics;

namespace ObraRix.CommonFunction
{
    public class ClassConnWin
    {
        /// <summary>
        /// Net Use 风格连接远程文件
        /// </summary>
        /// <param name="path">文件夹路径</param>
        /// <param name="user">服务器用户名</param>
        /// <param name="pass">服务器密码</param>
        public static void LinkFile(string path, string user, string pass)
        {
            // With non-empty values this produces: use "path" "password" /user:"name".
            string netUse = "use " + QuoteArg(path) + " " + QuoteArg(pass) + " /user:" + QuoteArg(user);
            CallCmd(netUse);
        }

        /// <summary>
        /// 撤销所有Net Use连接到远程计算机
        /// </summary>
        public static void KillAllLink()
        {
            string netUse = "use /delete * /yes";
            CallCmd(netUse);
        }

        /// <summary>
        /// 撤销Net Use连接到远程计算机文件夹
        /// </summary>
        /// <param name="path">远程计算机文件夹</param>
        public static void KillLink(string path)
        {
            string netUse = "use " + QuoteArg(path) + " /delete /yes";
            CallCmd(netUse);
        }

        private static string QuoteArg(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            string cleaned = value.Replace("\"", "");
            // A trailing backslash is doubled so it doesn't escape the closing quote: share\
            // becomes "share\\".
            if (cleaned.EndsWith("\\"))
            {
                cleaned += "\\";
            }
            return "\"" + cleaned + "\"";
        }

        private static void CallCmd(string strCmd){
            Process p = new Process();

            try
            {

                   p.StartInfo.FileName = "net.exe";
                   p.StartInfo.Arguments = strCmd;
                   p.StartInfo.UseShellExecute = false;
                   p.StartInfo.RedirectStandardInput = true;
                   p.StartInfo.RedirectStandardOutput = true;
                   p.StartInfo.RedirectStandardError = true;
                   p.StartInfo.CreateNoWindow = true;
                   p.Start();
                   // 关闭输入：net 要求输入密码等时读到结尾即失败，而不是一直等待
                   p.StandardInput.Close();
                   // Stderr is read to the end before WaitForExit, so net cannot stall on a full
                   // error pipe while this call waits.
                   string error = p.StandardError.ReadToEnd();
                   p.WaitForExit();
                   if (p.ExitCode != 0)
                   {
                       throw new Exception("退出码 " + p.ExitCode + "：" + error.Trim());
                   }
            }
            catch (Exception ex)
            {
                // The exit-code exception above is also caught and rewrapped, so callers get one
                // message with this prefix and the inner exception kept.
                throw new Exception("执行 net use 失败：" + ex.Message, ex);
            }
            finally
            {
                   if (p != null)
                   {
                       p.Close();
                   }
            }
        }
    }
}
