/*
 * Holds one share configuration and builds its UNC path. The constructor chooses the data folder
 * or the package folder according to isData, and after construction DirName and DirPackName are
 * kept private.
 */
namespace ObraRix.CommonFunction
{
    public class PeltetixConfig
    {
        /// <summary>
        ///     Ip地址
        /// </summary>
        public string Ip { get; set; }

        /// <summary>
        ///     最高管理属性
        /// </summary>
        string DirName { get; set; }

        /// <summary>
        ///     安装包管理属性
        /// </summary>
        string DirPackName { get; set; }

        /// <summary>
        ///     实际路径
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// 专业 如建筑 
        /// </summary>
        public string Major { get; set; } 

        public PeltetixConfig(string ip, string dirName, string dirPackName, bool isData, string major)
        {
            Ip = ip;
            DirName = dirName;
            DirPackName = dirPackName;
            if (isData)
            {
                // Plain concatenation, so the folder names must begin with a backslash. For
                // example, DirName \ObraRix\Data\ gives \\<Ip>\ObraRix\Data\.
                Path = @"\\" + Ip + DirName;
            }
            else
            {
                Path = @"\\" + Ip + DirPackName;
            }

            Major = major;
        }
    }
}
