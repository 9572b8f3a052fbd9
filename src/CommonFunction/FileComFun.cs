/*
 * Removes every character that Path.GetInvalidFileNameChars reports from a file name and returns
 * the rest, so a name made only of such characters becomes empty.
 */
using System;
using System.IO;

namespace ObraRix.CommonFunction
{
    class FileComFun
    {
        /// <summary>
        /// 获取有效文件名
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>有效文件名</returns>
        public static string FileNameValid(string fileName)
        {
            char[] invalidChars = Path.GetInvalidFileNameChars();

            for (int i = 0; i < invalidChars.Length; i++)
            {

                fileName = fileName.Replace(invalidChars[i].ToString(), "");
            }
            return fileName;
        }
    }
}
