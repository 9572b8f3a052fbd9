/*
 * Loads a named sheet from an .xlsx or .xls file and builds one T per data row, filling properties
 * by reflection according to fixed column positions. The header row and column A are skipped. Each
 * column from B to M is written only if T declares a property with the name tied to that column,
 * so T may implement any subset of them. Unlike the alert-based reader in ExcelHelper, nothing is
 * caught here: I/O, parse and reflection errors all reach the caller.
 */
using NPOI.XSSF.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ObraRix.CommonFunction
{
    class ExcelUtilsGeneric<T>
    {
        /// <summary>
        /// 泛型获取某个工作表的所有数据
        /// </summary>
        ///<param name="fileName">文件名</param>
        /// <param name="sheetName">工作表</param>
        /// <returns></returns>
        public static List<T> GetListFromExcel(string fileName, string sheetName)
        {
            // Stays null for an unrecognised extension, a missing sheet, or a sheet with no rows
            // after row 0.
            List<T> ret = null;
            int rowCount;

            // The using block disposes the stream even when an exception escapes.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                IWorkbook workbook = null;
                string fileExt = Path.GetExtension(fileName);
                //xlsx文件从POIFSFileSystem更换XSSFWorkbook
                if (fileExt == ".xlsx") { workbook = new XSSFWorkbook(fs); }
                else if (fileExt == ".xls") { workbook = new HSSFWorkbook(fs); }

                if (workbook != null)
                {
                    ISheet sheet = workbook.GetSheet(sheetName);
                    if (sheet != null)
                    {
                        rowCount = sheet.LastRowNum;
                        if (rowCount > 0)
                        {
                            ret = new List<T>();
                            IRow firstRow = sheet.GetRow(0);
                            // This is one past the header's last cell index, so a full 13-cell
                            // header lets columns 1 to 12 be read.
                            int colCountTmp = firstRow.LastCellNum;
                            for (int i = 1; i <= rowCount; i++)
                            {
                                // T needs a public parameterless constructor. The instance is
                                // built before the null-row check, so a missing row just discards
                                // it.
                                T tmpData = Activator.CreateInstance<T>();
                                PropertyInfo[] ms = tmpData.GetType().GetProperties();
                                IRow row = sheet.GetRow(i);

                                if (row == null)
                                    continue;

                                for (int j = 1; j < colCountTmp; j++)
                                {
                                    object cellContent;

                                    ICell cell = row.GetCell(j);
                                    if (cell == null)
                                    {
                                        cellContent = "";
                                    }
                                    else

                                    {
                                        //将传入的值转换成字符串
                                        cell.SetCellType(CellType.String);
                                        cellContent = cell.StringCellValue;
                                    }

                                    // Properties are looked up by exact name for each column. When
                                    // T lacks one, continue moves the column loop on to the next
                                    // column rather than leaving the row.
                                    PropertyInfo property = null;
                                    //判断该列在ExcelModel中的位置
                                    switch (j)
                                    {
                                        case 1:
                                            property = typeof(T).GetProperty("Name"); if (property == null) continue;
                                            property.SetValue(tmpData, cellContent.ToString(), null);
                                            break;
                                        case 2:
                                            property = typeof(T).GetProperty("IsOff"); if (property == null) continue;
                                            property.SetValue(tmpData, (cellContent.ToString() == "FALSE") ? true : false, null);
                                            break;
                                        case 3:
                                            property = typeof(T).GetProperty("IsFrozen"); if (property == null) continue;
                                            property.SetValue(tmpData, (cellContent.ToString() == "TRUE") ? true : false, null);
                                            break;
                                        case 4:
                                            property = typeof(T).GetProperty("IsLocked"); if (property == null) continue;
                                            property.SetValue(tmpData, (cellContent.ToString() == "TRUE") ? true : false, null);
                                            break;
                                        case 5:
                                            property = typeof(T).GetProperty("ColorType");
                                            //Color不能从字符串直接转换，先转化成int类型
                                            int colorVal;
                                            // The colour is stored as a short colour index. Empty
                                            // text gives 7, and values outside 1 to 255 also give
                                            // 7: "0" or "300" become 7, while "12" stays 12.
                                            // Non-numeric text makes Convert.ToInt32 throw before
                                            // the property check, so it fails even when T has no
                                            // ColorType.
                                            colorVal = cellContent.ToString() == "" ? 7 : Convert.ToInt32(cellContent);
                                            short colorIndex = (colorVal > 0 && colorVal < 256) ? (short)colorVal : (short)7;

                                            if (property == null) continue;
                                            // The value passed is a boxed short, so the target
                                            // property must accept a short.
                                            property.SetValue(tmpData, colorIndex, null);
                                            break;
                                        case 6:
                                            property = typeof(T).GetProperty("LyrLineType"); if (property == null) continue;
                                            property.SetValue(tmpData, cellContent.ToString(), null);
                                            break;
                                        case 7:
                                            property = typeof(T).GetProperty("LyrLineWeight");
                                            if (property == null) continue;
                                            // An empty cell gives LineWeight.ByLayer here, whereas
                                            // ExcelHelper's reader uses ByLineWeightDefault. Other
                                            // text must parse as a LineWeight name or number.
                                            property.SetValue(tmpData, cellContent.ToString() == "" ? Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLayer : Enum.Parse(typeof(Autodesk.AutoCAD.DatabaseServices.LineWeight), cellContent.ToString()), null);
                                            break;
                                        case 8:
                                            property = typeof(T).GetProperty("Transparency");
                                            // Transparency stays a plain integer percentage here:
                                            // values from 0 to 90 are kept and anything else
                                            // becomes 0, so "95" becomes 0.
                                            int colorTrans = cellContent.ToString() == "" ? 0 : Convert.ToInt32(cellContent);
                                            if (property == null) continue;
                                            property.SetValue(tmpData, (colorTrans >= 0 && colorTrans <= 90) ? colorTrans : 0, null);
                                            break;
                                        case 9:
                                            property = typeof(T).GetProperty("PlotStyleColorId");
                                            // Uses the same 1 to 255 rule as the colour column,
                                            // defaulting to 7, but the value is stored as an int
                                            // rather than a short.
                                            int plotColor = cellContent.ToString() == "" ? 7 : Convert.ToInt32(cellContent);
                                            if (property == null) continue;
                                            property.SetValue(tmpData, (plotColor > 0 && plotColor < 256) ? plotColor : 7, null);
                                            break;
                                        case 10:
                                            property = typeof(T).GetProperty("IsPlottable"); if (property == null) continue;
                                            // Only the exact text FALSE clears the flag; empty or
                                            // other text leaves the row plottable.
                                            property.SetValue(tmpData, (cellContent.ToString() == "FALSE") ? false : true, null);
                                            break;
                                        case 11:
                                            property = typeof(T).GetProperty("VptVisibile"); if (property == null) continue;
                                            property.SetValue(tmpData, (cellContent.ToString() == "TRUE") ? true : false, null);
                                            break;
                                        case 12:
                                            property = typeof(T).GetProperty("Illustration"); if (property == null) continue;
                                            property.SetValue(tmpData, cellContent.ToString(), null);
                                            break;
                                    }
                                }

                                ret.Add(tmpData);
                            }
                        }
                        // Returned once the sheet is found, even when ret is still null because
                        // there were no data rows.
                        return ret;
                    }
                }
            }
            return null;
        }
    }
}
