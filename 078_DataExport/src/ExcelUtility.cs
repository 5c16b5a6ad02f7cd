/*
 * Reads .xlsx workbooks through EPPlus's ExcelPackage. Each method opens the file on its own and
 * disposes the package before returning, so the two methods share no state. GetAllWorksheet lists
 * the names of sheets that hold cells, and WorksheetToDataTable turns one named sheet into a table
 * of strings. In that table the first used row supplies the column names and every later row
 * becomes a data row, so a name from the first method can be passed to the second.
 */
using System;
using System.Data;
using OfficeOpenXml;
using System.IO;

namespace DataExport
{
    /// <summary>
    /// Excel操作帮助类
    /// </summary>
    public class ExcelUtility
    {
        /// <summary>  
        /// 获取当前文件下所有工作表（得到的工作表名称行数据，即为跟所有工作表名称）
        /// </summary>  
        /// <param name="FileName">文件路径</param>  
        public static DataTable GetAllWorksheet(string FileName)
        {
            DataTable WorksheetData = new DataTable("AllWorksheet");

            WorksheetData.Columns.Add("TABLE_NAME", System.Type.GetType("System.String"));
            using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(FileName)))
            {
                ExcelWorkbook workbook = excelPackage.Workbook;
                if (workbook != null)
                {
                    // The loop runs from 1 to Count, matching a worksheet collection indexed from
                    // 1.
                    for (int i = 1; i <= workbook.Worksheets.Count; i++)
                    {
                        // A sheet with no cells has a null Dimension, so it is left out of the
                        // list.
                        if (workbook.Worksheets[i].Dimension != null)
                        {
                            DataRow dataRow = WorksheetData.NewRow();
                            dataRow["TABLE_NAME"] = workbook.Worksheets[i].Name;
                            WorksheetData.Rows.Add(dataRow);
                        }
                    }
                    // Marks the added rows as Unchanged, so the returned table reports no pending
                    // changes.
                    WorksheetData.AcceptChanges();
                }
            }
            return WorksheetData;
        }

        /// <summary> 
        /// Excel转换为DataTable
        /// 
        /// 本方法必须指定Sheet名称
        /// </summary> 
        /// <param name="FileName">Excel文件路径</param> 
        /// <param name="tablename">获取数据的表名</param> 
        public static DataTable WorksheetToDataTable(string FileName, string tablename)
        {
            using (ExcelPackage excelPackage = new ExcelPackage(new FileInfo(FileName)))
            {
                ExcelWorkbook workbook = excelPackage.Workbook;
                if (workbook != null)
                {
                    for (int i = 1; i <= workbook.Worksheets.Count; i++)
                    {
                        // The name match is exact and case-sensitive, and the first matching sheet
                        // is used.
                        if (workbook.Worksheets[i].Name == tablename)
                        {
                            ExcelWorksheet worksheet = workbook.Worksheets[i];
                            // Dimension is null for a sheet with no cells, which gives an empty
                            // table.
                            if (worksheet.Dimension == null)
                                return new DataTable(worksheet.Name);
                            // Rows start at the first used row, but columns always start at 1, so
                            // empty leading columns still become columns. For a used range of
                            // B3:D5, rowStart is 3, rowEnd is 5 and columnEnd is 4. Row 3 gives
                            // four column names, the first taken from the empty cell A3, and rows
                            // 4 and 5 give two data rows.
                            int rowStart = worksheet.Dimension.Start.Row;
                            int rowEnd = worksheet.Dimension.End.Row;
                            int columnEnd = worksheet.Dimension.End.Column;
                            DataTable dt = new DataTable(worksheet.Name);
                            DataRow dRow = null;
                            object cellValue = null;
                            for (int rowidx = rowStart; rowidx <= rowEnd; rowidx++)
                            {
                                // The header row gets no DataRow, and each later row is added
                                // before its cells are filled, so dRow is set whenever the else
                                // branch runs.
                                if (rowidx > rowStart)
                                {
                                    dRow = dt.Rows.Add();
                                }
                                for (int columnIndex = 1; columnIndex <= columnEnd; columnIndex++)
                                {
                                    cellValue = worksheet.Cells[rowidx, columnIndex].Value;
                                    if (rowidx == rowStart)
                                    {
                                        // An empty header cell becomes an empty name, which
                                        // DataColumnCollection replaces with a default name.
                                        // Repeating a non-empty header text throws
                                        // DuplicateNameException.
                                        dt.Columns.Add(cellValue == null ? "" : cellValue.ToString());
                                        continue;
                                    }
                                    else
                                    {
                                        // The sheet column is 1-based and the DataRow index is
                                        // 0-based. Every value is stored as its string form, and
                                        // an empty cell is stored as "".
                                        dRow[columnIndex - 1] = cellValue == null ? "" : cellValue.ToString();
                                    }
                                }
                            }
                            dt.AcceptChanges();
                            return dt;
                        }
                    }
                }
                // Returned when the workbook is null or no sheet has the requested name.
                return null;

            }
        }

    }
}
