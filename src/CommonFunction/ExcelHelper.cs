/*
 * Reads and writes Excel workbooks with NPOI for use inside AutoCAD. Each reading method opens the
 * file read-only and builds an XSSF reader for .xlsx or an HSSF reader for .xls, then walks
 * sheets, rows and cells. GetListFromExcel turns each data row of a named sheet into a LyrObj,
 * converting cell text into AutoCAD colour, line weight and transparency values. ExcelToDataTable
 * copies the first sheet into a DataTable. The two writers build a new .xlsx with a merged title
 * row and a column-name row, then overwrite the target file. No state is kept between calls. The
 * alert-based readers show errors in an AutoCAD dialog and return null, ExcelToDataTable returns
 * null silently, and the writers let exceptions reach the caller.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

namespace ObraRix.CommonFunction
{
    public class ExcelHelper
    {
        /// <summary>
        /// Get all sheet names
        /// </summary>
        /// <param name="fileName"></param>
        public static List<string> GetSheetsName(string fileName)
        {
            // Stays null when the extension is neither .xlsx nor .xls or when opening fails, so
            // callers must treat null as "no list", which is different from an empty list.
            List<string> sheetsName = null;
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook workbook = null;
                    string fileExt = Path.GetExtension(fileName);
                    // The extension test is exact and case-sensitive, so a name ending in .XLSX
                    // leaves workbook null and the method returns null with no alert.
                    if (fileExt == ".xlsx")
                    {
                        workbook = new XSSFWorkbook(fs);
                    }
                    else if (fileExt == ".xls")
                    {
                        workbook = new HSSFWorkbook(fs);
                    }
                    if (workbook != null)
                    {
                        int sheetCount = workbook.NumberOfSheets;
                        sheetsName = new List<string>();
                        for (int i = 0; i < sheetCount; i++)
                        {
                            // Names are added in sheet-index order, so list position i matches
                            // GetSheetAt(i).
                            sheetsName.Add(workbook.GetSheetName(i));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors such as a missing or unreadable file are shown to the AutoCAD user
                // instead of being thrown, and the caller only sees null.
                Application.ShowAlertDialog(ex.Message);
                sheetsName = null;
            }
            return sheetsName;
        }
        /// <summary>
        /// Get specified sheet
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sheetNameMatch"></param>
        /// <returns></returns>
        public static List<string> GetSpecifySheet(string fileName, string sheetNameMatch)
        {
            // Gathers the text of column B (index 1) from every row after row 0 in each sheet
            // whose name does not start with sheetNameMatch. Values from all those sheets go into
            // one flat list in sheet order, duplicates included, so the result holds cell values
            // and not sheet names.
            List<string> sheetsName = null;
            try
            {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook workbook = null;
                    string fileExt = Path.GetExtension(fileName);
                    if (fileExt == ".xlsx")
                    {
                        workbook = new XSSFWorkbook(fs);
                    }
                    else if (fileExt == ".xls")
                    {
                        workbook = new HSSFWorkbook(fs);
                    }
                    if (workbook != null)
                    {
                        int sheetCount = workbook.NumberOfSheets;
                        sheetsName = new List<string>();
                        for (int i = 0; i < sheetCount; i++)
                        {
                            ISheet sheet = workbook.GetSheetAt(i);
                            if (sheet != null && !sheet.SheetName.StartsWith(sheetNameMatch))
                            {
                                // LastRowNum is the zero-based index of the last row, so 0 means
                                // the sheet holds at most row 0 and nothing is collected from it.
                                int rowCount = sheet.LastRowNum;

                                if (rowCount > 0)
                                {
                                    for (int j = 1; j <= rowCount; j++)
                                    {
                                        IRow row = sheet.GetRow(j);
                                        // GetRow returns null for rows that were never written;
                                        // they are skipped. Rows that exist but have no cell B are
                                        // dropped by the check below.
                                        if (row == null)
                                            continue;
                                        string cellContent = "";
                                        ICell cell = row.GetCell(1);
                                        if (cell != null)
                                        {
                                            // Forcing the cell to string type lets numeric or
                                            // boolean cells be read as text, for example a numeric
                                            // 12 is read as "12". The change affects only the
                                            // in-memory workbook, because the file was opened
                                            // read-only.
                                            cell.SetCellType(CellType.String);
                                            cellContent = cell.StringCellValue;
                                            sheetsName.Add(cellContent);
                                        }

                                    }
                                }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure discards the values already gathered, so a partial list is never
                // returned.
                sheetsName = null;
                Application.ShowAlertDialog(ex.Message);
            }
            return sheetsName;
        }
        /// <summary>
        /// Get all layer objects from a sheet
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="sheetName"></param>
        /// <returns></returns>
        public static List<LyrObj> GetListFromExcel(string fileName, string sheetName)
        {
            // Reads the named sheet row by row. Row 0 is a header whose cell count limits how many
            // columns are read, column A is ignored, and columns B to M map by position to LyrObj
            // fields. Returns null when the extension is not recognised, when the sheet is
            // missing, when it has no rows after the header, or on any error.
            List<LyrObj> lyrObjs = null;
            try
            {
                int rowCount;
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    IWorkbook workbook = null;
                    string fileExt = Path.GetExtension(fileName);
                    if (fileExt == ".xlsx")
                    {
                        workbook = new XSSFWorkbook(fs);
                    }
                    else if (fileExt == ".xls")
                    {
                        workbook = new HSSFWorkbook(fs);
                    }
                    if (workbook != null)
                    {
                        ISheet sheet = workbook.GetSheet(sheetName);
                        if (sheet != null)
                        {
                            rowCount = sheet.LastRowNum;
                            if (rowCount > 0)
                            {
                                lyrObjs = new List<LyrObj>();
                                IRow firstRow = sheet.GetRow(0);
                                // LastCellNum is one past the header's last cell index, so a
                                // header filling A to M (LastCellNum 13) lets the loop read
                                // columns 1 to 12, and a shorter header leaves the later fields at
                                // their defaults. If row 0 is missing, firstRow is null and the
                                // resulting exception ends in the alert and a null result.
                                int colCountTmp = firstRow.LastCellNum;
                                for (int i = 1; i <= rowCount; i++)
                                {
                                    // A new object is created for every row index, but a null row
                                    // is skipped before it is added, so the list length equals the
                                    // number of existing data rows and not rowCount.
                                    LyrObj lyrObj = new LyrObj();
                                    IRow row = sheet.GetRow(i);
                                    if (row == null)
                                        continue;

                                    for (int j = 1; j < colCountTmp; j++)
                                    {
                                        string cellContent = "";

                                        ICell cell = row.GetCell(j);
                                        if (cell == null)
                                        {
                                            cellContent = "";
                                        }
                                        else
                                        {
                                            cell.SetCellType(CellType.String);
                                            cellContent = cell.StringCellValue;
                                        }
                                        // Mapping is by column position, not by header text, so
                                        // reordering spreadsheet columns changes which field each
                                        // value lands in.
                                        switch (j)
                                        {
                                            case 1:
                                                lyrObj.Name = cellContent.ToString();
                                                break;
                                            case 2:
                                                // This test reads the opposite way to the flags
                                                // around it: only the exact text FALSE sets IsOff to
                                                // true, while TRUE, empty or any other text sets it
                                                // to false.
                                                lyrObj.IsOff = (cellContent.ToString() == "FALSE") ? true : false;
                                                break;
                                            case 3:
                                                // The comparison is exact and case-sensitive, so
                                                // "true" or "Yes" both give false.
                                                lyrObj.IsFrozen = (cellContent.ToString() == "TRUE") ? true : false;
                                                break;
                                            case 4:
                                                lyrObj.IsLocked = (cellContent.ToString() == "TRUE") ? true : false;
                                                break;
                                            case 5:
                                                // Convert string to Autodesk.AutoCAD.Colors.Color via ColorConverter
                                                var colorConv = new Autodesk.AutoCAD.Colors.ColorConverter();
                                                // Any exception thrown while converting the colour
                                                // text reaches the catch below, which shows an alert
                                                // and returns null for the whole sheet, not just for
                                                // this row.
                                                lyrObj.ColorType = (Autodesk.AutoCAD.Colors.Color)colorConv
                                                    .ConvertFromString(cellContent.ToString());
                                                break;
                                            case 6:
                                                lyrObj.LyrLineType = cellContent.ToString();
                                                break;
                                            case 7:
                                                // An empty cell gives ByLineWeightDefault. Otherwise
                                                // Enum.Parse accepts a LineWeight member name or its
                                                // numeric value written as text, and any other text
                                                // throws, which loses the whole sheet through the
                                                // catch.
                                                lyrObj.LyrLineWeight =
                                                    cellContent.ToString() == ""
                                                        ? Autodesk.AutoCAD.DatabaseServices.LineWeight.ByLineWeightDefault
                                                        : (Autodesk.AutoCAD.DatabaseServices.LineWeight)Enum.Parse(
                                                            typeof(Autodesk.AutoCAD.DatabaseServices.LineWeight),
                                                            cellContent.ToString());
                                                break;
                                            case 8:
                                                // The pattern accepts only whole numbers 0 to 99
                                                // with no leading zero, such as "7" or "45" but not
                                                // "07" or "100", and reads them as a transparency
                                                // percentage.
                                                if (Regex.IsMatch(cellContent.ToString(), @"^([0-9]|[1-9]\d)$"))
                                                {
                                                    // The percentage becomes a byte value through
                                                    // integer arithmetic. For 30: 255 * 70 = 17850, and
                                                    // 17850 / 100 = 178. An entry of 0 gives 255 and 99
                                                    // gives 2.
                                                    byte transparency = (byte)(255 * (100 - Convert.ToInt32(cellContent.ToString())) / 100);
                                                    lyrObj.Transparency = new Autodesk.AutoCAD.Colors.Transparency(transparency);
                                                }
                                                else
                                                {
                                                    // Any other text, including an empty cell, gets 255,
                                                    // the same value a 0 percent entry produces.
                                                    lyrObj.Transparency = new Autodesk.AutoCAD.Colors.Transparency(255);
                                                }

                                                break;
                                            case 9:
                                                // Column J (index 9) is read but not stored in
                                                // LyrObj.
                                                break;
                                            case 10:
                                                // Unlike the other flags, this one defaults to true:
                                                // only the exact text FALSE makes the layer
                                                // non-plottable.
                                                lyrObj.IsPlottable = cellContent.ToString() == "FALSE" ? false : true;
                                                break;
                                            case 11:
                                                lyrObj.VptVisibile = cellContent.ToString() == "TRUE" ? true : false;
                                                break;
                                            case 12:
                                                lyrObj.Illustration = cellContent.ToString();
                                                break;
                                        }
                                    }
                                    lyrObjs.Add(lyrObj);
                                }
                            }
                            // Reached whenever the sheet exists. lyrObjs is still null here if the
                            // sheet had no rows after the header.
                            return lyrObjs;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Application.ShowAlertDialog(ex.Message);
            }
            // Reached when the extension is not recognised, when the sheet name is not found, or
            // after an exception was caught and alerted.
            return null;
        }



        /// <summary>
        /// Excel物理表格读取到Table
        /// </summary>
        /// <param name="filePath">物理文件</param>
        /// <param name="isHasHeader">是否有头</param>
        /// <param name="isHasColName">是否用表格的标题作为ColumnName</param>
        /// <returns>Table对象</returns>
        public static DataTable ExcelToDataTable(string filePath, bool isHasHeader, bool isHasColName)
        {

            // Loads the first sheet into a DataTable. isHasHeader skips row 0 so the layout starts
            // at row 1. isHasColName takes column names from that first layout row and starts data
            // on the row after it. Returns null on any error or an unrecognised extension. Returns
            // an empty table when the first sheet has nothing beyond row 0.
            DataTable tmpDataTable = null;
            FileStream stream = null;
            DataColumn column = null;
            DataRow dataRow = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;
            try
            {
                using (stream = File.Open(filePath, FileMode.Open, FileAccess.Read))
                {

                    // The .xlsx test must come first because ".xlsx" also contains ".xls". IndexOf
                    // searches the whole path, so a folder name containing either text also
                    // matches.
                    if (filePath.IndexOf(".xlsx") > 0) // 2007版本
                        workbook = new XSSFWorkbook(stream);
                    else if (filePath.IndexOf(".xls") > 0) // 2003版本
                        workbook = new HSSFWorkbook(stream);


                    if (workbook != null)
                    {
                        sheet = workbook.GetSheetAt(0);//读取第一个sheet，当然也可以循环读取每个sheet
                        tmpDataTable = new DataTable();
                        if (sheet != null)
                        {
                            int rowCount = sheet.LastRowNum;//总行数
                            if (rowCount > 0)
                            {
                                int firstRowIndex = -1;
                                if (isHasHeader)
                                {
                                    firstRowIndex = 1;
                                }
                                else
                                {
                                    firstRowIndex = 0;
                                }
                                // If the chosen row does not exist, firstRow is null and the
                                // resulting exception makes the method return null.
                                IRow firstRow = sheet.GetRow(firstRowIndex);
                                // The column span comes only from this row: columns run from its
                                // FirstCellNum to LastCellNum - 1, so cells further right in later
                                // rows are ignored.
                                int cellCount = firstRow.LastCellNum;//列数
                                startRow = firstRowIndex;
                                //构建datatable的列，下面要先把头计算下，是否头要重复
                                if (isHasColName)
                                {
                                    startRow = firstRowIndex + 1;//从列名的下一行开始
                                    // A missing header cell gets a positional name, for example an
                                    // absent cell in column C (index 2) becomes "column3".
                                    for (int i = firstRow.FirstCellNum; i < cellCount; i++)
                                    {
                                        cell = firstRow.GetCell(i);
                                        if (cell != null)
                                        {
                                            if (cell.StringCellValue != null)
                                            {
                                                // DataColumn(string) gives each column the type
                                                // string, so the dates, numbers and booleans
                                                // assigned below are stored converted to that type.
                                                // Two header cells with the same text make
                                                // Columns.Add throw, and the catch turns that into a
                                                // null result.
                                                column = new DataColumn(cell.StringCellValue);
                                                tmpDataTable.Columns.Add(column);
                                            }
                                        }
                                        else
                                        {
                                            tmpDataTable.Columns.Add(new DataColumn("column" + (i + 1)));
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = firstRow.FirstCellNum; i < cellCount; i++)
                                    {
                                        // Without header names, columns are named by sheet
                                        // position, so a first row that starts in column B yields
                                        // column2, column3 and so on.
                                        column = new DataColumn("column" + (i + 1));
                                        tmpDataTable.Columns.Add(column);
                                    }
                                }

                                //填充行
                                for (int i = startRow; i <= rowCount; ++i)
                                {
                                    row = sheet.GetRow(i);
                                    // Missing rows are skipped rather than added as blank records,
                                    // so DataTable row indices need not match sheet row numbers.
                                    if (row == null) continue;

                                    dataRow = tmpDataTable.NewRow();
                                    //按列的位置写入，列从首行的第一个单元格算起
                                    for (int j = 0; j < tmpDataTable.Columns.Count; ++j)
                                    {
                                        // Offsetting by FirstCellNum keeps each DataTable column
                                        // aligned with the first row even when that row does not
                                        // start in column A.
                                        cell = row.GetCell(j + firstRow.FirstCellNum);
                                        if (cell == null)
                                        {
                                            // Absent cells and blank cells both become empty
                                            // strings rather than DBNull.
                                            dataRow[j] = "";
                                        }
                                        else
                                        {
                                            //根据cell中的数据类型来得到datarow中的值，进行类型转换
                                            switch (cell.CellType)
                                            {
                                                case CellType.Blank:
                                                    dataRow[j] = "";
                                                    break;
                                                case CellType.Numeric:
                                                    // Numeric cells whose style uses data format index
                                                    // 14, 31, 57 or 58 are read as DateTime. Every other
                                                    // numeric format is read as a double.
                                                    short format = cell.CellStyle.DataFormat;
                                                    switch (format)
                                                    {
                                                        case 14: dataRow[j] = cell.DateCellValue; break;
                                                        case 31: dataRow[j] = cell.DateCellValue; break;
                                                        case 57: dataRow[j] = cell.DateCellValue; break;
                                                        case 58: dataRow[j] = cell.DateCellValue; break;
                                                        default: dataRow[j] = cell.NumericCellValue; break;
                                                    }
                                                    break;
                                                case CellType.String:

                                                    dataRow[j] = cell.StringCellValue;
                                                    break;
                                                case CellType.Boolean:
                                                    dataRow[j] = cell.BooleanCellValue;
                                                    break;
                                                // Formulas are not recalculated; the value cached in
                                                // the file is used. A cached error or any other
                                                // result type leaves the field at DBNull.
                                                case CellType.Formula:
                                                    //公式取其计算结果
                                                    switch (cell.CachedFormulaResultType)
                                                    {
                                                        case CellType.Numeric: dataRow[j] = cell.NumericCellValue; break;
                                                        case CellType.String: dataRow[j] = cell.StringCellValue; break;
                                                        case CellType.Boolean: dataRow[j] = cell.BooleanCellValue; break;
                                                    }
                                                    break;
                                            }
                                        }
                                    }
                                    tmpDataTable.Rows.Add(dataRow);
                                }
                            }
                        }

                    }
                }
                // Null here means the extension matched neither test. An empty table means the
                // first sheet was missing or had no rows after row 0.
                return tmpDataTable;
            }
            catch (Exception)
            {
                if (stream != null)
                {
                    stream.Close();
                }
                // Any failure, including a duplicate column name or a missing first row, yields
                // null with no message, unlike the alert-based readers above.
                return null;
            }

        }

        /// <summary>
        /// Table导出到指定的excel文件
        /// </summary>
        /// <param name="dt">要导出的Table</param>
        /// <param name="filePath">物理文件地址</param>
        /// <returns></returns>
        public static void DataTableToExcel(DataTable dt, string headerText, string filePath)
        {
            // Writes dt as a new single-sheet .xlsx, replacing any existing file. Row 0 holds
            // headerText, row 1 the column names, and data starts at row 2. Exceptions are not
            // caught here and reach the caller.
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet();

            //给于表头初始化宽度，NPOI导出EXCEL的工作表初始化后每一列的默认宽度为2048，256=1个字符宽度。
            int[] columnWidths = new int[dt.Columns.Count];
            //设置每一列的宽度　这样b<a.size(),有效防止超出指针！
            foreach (DataColumn column in dt.Columns)
            {
                columnWidths[column.Ordinal] = System.Text.Encoding.GetEncoding(936).GetBytes(column.ColumnName).Length;//传进来的column.columnName用的unicode编码，而我们看到是是双字节的中文。所以修改了编码格式来获取字节。
            }

            //得到最大列宽
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    int intTemp = System.Text.Encoding.GetEncoding(936).GetBytes(dt.Rows[i][j].ToString()).Length;
                    if (columnWidths[j] < intTemp)
                    {
                        columnWidths[j] = intTemp;
                    }
                }
            }

            //新建行标题以及行标题的样式
            IRow headerRow = sheet.CreateRow(0);
            headerRow.HeightInPoints = 25;
            ICell titleCell = headerRow.CreateCell(0);
            titleCell.SetCellValue(headerText);
            ICellStyle headStyle = workbook.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = 20;
            font.IsBold = true;
            headStyle.SetFont(font);
            titleCell.CellStyle = headStyle;
            // The title is merged across the table width only when there are at least two columns;
            // with one column the title simply sits in A1.
            if (dt.Columns.Count > 1)
            {
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, dt.Columns.Count - 1));
            }

            //新建列标题行以及其样式
            IRow headerRow1 = sheet.CreateRow(1);
            // Each style and font is created once and shared by every cell of its row kind, so the
            // number of styles in the workbook does not grow with the table size.
            ICellStyle headStyle1 = workbook.CreateCellStyle();
            headStyle1.Alignment = HorizontalAlignment.Center;
            IFont font1 = workbook.CreateFont();
            font1.FontHeightInPoints = 15;
            headStyle1.SetFont(font1);
            foreach (DataColumn column in dt.Columns)
            {
                ICell cell = headerRow1.CreateCell(column.Ordinal);
                cell.CellStyle = headStyle1;
                cell.SetCellValue(column.ColumnName);
            }

            //新建sheet内容
            ICellStyle style = workbook.CreateCellStyle();
            style.Alignment = HorizontalAlignment.Center;
            IFont font2 = workbook.CreateFont();
            font2.FontHeightInPoints = 10;
            style.SetFont(font2);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Data rows are shifted by two so they sit below the title row and the column-name
                // row.
                IRow dataRow = sheet.CreateRow(i + 2);
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    ICell dataCell = dataRow.CreateCell(j);
                    dataCell.CellStyle = style;
                    // ToString turns DBNull into an empty string and formats numbers and dates
                    // with the current culture, so every output cell holds text.
                    dataCell.SetCellValue(dt.Rows[i][j].ToString());
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                // The workbook is first serialised into memory, and the bytes are then written to
                // the file in one call.
                workbook.Write(stream, true);
                stream.Flush();
                stream.Position = 0;

                // FileMode.Create truncates an existing file at filePath or creates a new one.
                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(stream.ToArray(), 0, stream.ToArray().Length);
                    fs.Flush();
                }
            }
        }

        /// <summary>
        /// 只保存标题行
        /// </summary>
        /// <param name="colNameList">要导出的列名</param>
        /// <param name="filePath">物理文件地址</param>
        /// <returns></returns>
        public static void DataTableToExcelHead(List<string> colNameList, string headerText, string filePath)
        {
            // Produces the same layout as DataTableToExcel but with only the title row and the
            // column-name row, giving an empty sheet that has headers and no data.
            IWorkbook workbook = new XSSFWorkbook();
            ISheet sheet = workbook.CreateSheet();

            //给于表头初始化宽度，NPOI导出EXCEL的工作表初始化后每一列的默认宽度为2048，256=1个字符宽度。
            int[] columnWidths = new int[colNameList.Count];
            //设置每一列的宽度　这样b<a.size(),有效防止超出指针！
            for (int i = 0; i < colNameList.Count; i++)
            {
                columnWidths[i] = System.Text.Encoding.GetEncoding(936).GetBytes(colNameList[i]).Length;//传进来的column.columnName用的unicode编码，而我们看到是是双字节的中文。所以修改了编码格式来获取字节。
            }
            //新建行标题以及行标题的样式
            IRow headerRow = sheet.CreateRow(0);
            headerRow.HeightInPoints = 25;
            ICell titleCell = headerRow.CreateCell(0);
            titleCell.SetCellValue(headerText);
            ICellStyle headStyle = workbook.CreateCellStyle();
            headStyle.Alignment = HorizontalAlignment.Center;
            IFont font = workbook.CreateFont();
            font.FontHeightInPoints = 20;
            font.IsBold = true;
            headStyle.SetFont(font);
            titleCell.CellStyle = headStyle;
            // As in DataTableToExcel, the title is merged only across two or more columns.
            if (colNameList.Count > 1)
            {
                sheet.AddMergedRegion(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, colNameList.Count - 1));
            }

            //新建列标题行以及其样式
            IRow headerRow1 = sheet.CreateRow(1);
            ICellStyle headStyle1 = workbook.CreateCellStyle();
            headStyle1.Alignment = HorizontalAlignment.Center;
            IFont font1 = workbook.CreateFont();
            font1.FontHeightInPoints = 15;
            headStyle1.SetFont(font1);

            for (int i = 0; i < colNameList.Count; i++)
            {
                ICell cell = headerRow1.CreateCell(i);
                cell.CellStyle = headStyle1;
                cell.SetCellValue(colNameList[i]);
            }
            using (MemoryStream stream = new MemoryStream())
            {
                // The serialised bytes are copied into filePath, replacing any existing file;
                // errors reach the caller.
                workbook.Write(stream);
                stream.Flush();

                using (FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(stream.ToArray(), 0, stream.ToArray().Length);
                    fs.Flush();
                }
            }
        }

    }
}
