/*
 * Turns stored report definitions and query results into domain lists and HTML report tables. Each
 * public method creates its own CustomReportConditionalManagerDAL, so calls share no state and may
 * run in any order. GetFieldList and Edit read and save a report's selected condition fields.
 * GetQueryReportRessult runs the report query, reads the field definitions, and renders either a
 * flat grid or a pivot table with multi-level merged headers. The smaller helpers expose parts of
 * that pipeline (column names, the header split, transposing, number formatting) so other callers
 * can build their own output.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using System.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// Business-layer facade over CustomReportConditionalManagerDAL; exceptions other than
    /// CrmCustomException are logged and rethrown as ProgramException carrying only the message.
    /// </summary>
    public class CustomReportConditonlManager : CrmBllBase
    {
        /// <summary>
        /// Loads the fields of a form for the given field type and report, mapping each DataRow
        /// into a CustomReportFieldInfo; report defaults to 0 when the caller has none.
        /// </summary>
        public List<CustomReportFieldInfo> GetFieldList(int formId, CustomReportFieldType type, int report=0)
        {
            try
            {
                DataTable dt = new CustomReportConditionalManagerDAL().SelectField(formId, type,report);
                List<CustomReportFieldInfo> list = new List<CustomReportFieldInfo>();
                // A null or empty result yields an empty list rather than null, so callers can
                // iterate without checks.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new CustomReportFieldInfo(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException error)
            {
                // CrmCustomException is passed straight up without logging, keeping its own
                // message for the caller.
                throw error;
            }
            catch (Exception error)
            {
                // Any other failure is written to the log with the full exception text before
                // being wrapped, since the wrapper keeps only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// Saves the ordered field list as conditional fields of a report; SortOrder records each
        /// field's position in Fields, so list order is the stored order.
        /// </summary>
        public void Edit(int reportId,int formId,List<CustomReportFieldInfo> Fields)
        {
            try {
                List<CustomFormReportConditionalFieldInfo> formReportFields = new List<CustomFormReportConditionalFieldInfo>();
                // An empty list still reaches InsertCondionl, with no rows to add.
                if (Fields.Count > 0)
                {
                    int rowindex = 0;
                    foreach (CustomReportFieldInfo field in Fields)
                    {
                        // field.ID is read through .Value, so a field with no ID throws here and
                        // surfaces as ProgramException via the general catch.
                        formReportFields.Add(new CustomFormReportConditionalFieldInfo() { 
                         MasterID = reportId,
                         FormID = formId,
                         FieldID = field.ID.Value,
                         SortOrder = rowindex
                        });
                        rowindex++;
                    }
                }

                CustomReportConditionalManagerDAL dal = new CustomReportConditionalManagerDAL();
                dal.InsertCondionl(formReportFields);

            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        public string GetQueryCondtional()
        {
            return null;
        }

        /// <summary>
        /// Builds the HTML report: dt holds the data rows, Rows the row-field definitions (type 1)
        /// and Cols the column definitions (type 0). Returns an empty string when the query yields
        /// no rows; every displayed text is HTML-encoded and every value goes through GetStr.
        /// </summary>
        public String GetQueryReportRessult(string employeeTypeId,int reportId, string sqlCondionl)
        {
            try
            {
            StringBuilder sbUI = new StringBuilder();
            //B 展示方式，0表格1表头透视。
            //C 列字段数目
            //D 表格字段
            //E 表头透视字段

            CustomReportConditionalManagerDAL customReportConditionalDal = new CustomReportConditionalManagerDAL();
            DataTable dt = customReportConditionalDal.SelectFormReport(employeeTypeId,reportId,sqlCondionl);
            DataTable Rows = customReportConditionalDal.SelectQueryField(reportId, 1);
            DataTable Cols = customReportConditionalDal.SelectQueryField(reportId, 0);
            int recordcount;
            if (Rows != null && Rows.Rows.Count > 0)
            {
                // The row-field count comes from the Recordcount column of the first definition
                // row, not from Rows.Rows.Count; it decides how many leading dt columns are row
                // fields in the pivot branch.
                recordcount = Convert.ToInt32(Rows.Rows[0]["Recordcount"].ToString());
            }
            else
            {
                recordcount = 0;
            }
            if (dt != null && dt.Rows.Count > 0)
            {
                sbUI.Append("<table width=\"100%\" border=\"0\" cellspacing=\"1\" cellpadding=\"0\" bgcolor=\"#C5CED7\"  id=\"tableReport\">");
                // _ReportFlag of the first data row selects the layout: "0" gives a flat grid with
                // one column per Cols entry, anything else the pivot layout.
                if (dt.Rows[0]["_ReportFlag"].ToString() == "0")//表格
                {
                    sbUI.Append("<tr style='background-color:#E9E9E9;color:#0C5812;height:20px;font-weight:bold'>");
                    foreach (DataRow Col in Cols.Rows)
                    {
                        sbUI.Append("<td style=\"vertical-align:middle; text-align:center\">"+System.Net.WebUtility.HtmlEncode(Col["DisplayName"].ToString())+"</td>");
                    }
                    sbUI.Append("</tr>");
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Rows whose _RowFlag is "3" are total rows; they get a plain tr, while
                        // other rows alternate between ListTableRow and ListTableRowEx by even and
                        // odd index.
                        if (dt.Rows[i]["_RowFlag"].ToString() == "3")
                        {
                            sbUI.Append("<tr >");
                        }
                        else if(i%2==0)
                        {
                            sbUI.Append("<tr class=\"ListTableRow\">");
                        }
                        else
                        {
                            sbUI.Append("<tr class=\"ListTableRowEx\">");
                        }
                        int cellIndex = 0;
                        foreach (DataRow Col in Cols.Rows)
                        {
                            if (dt.Rows[i]["_RowFlag"].ToString() == "3")
                            {
                                // In a total row the first cell shows the 合计: label instead of
                                // that column's value.
                                if (cellIndex == 0)
                                {
                                    sbUI.Append("<td style=\"vertical-align:middle; text-align:right\">合计:</td>");
                                }
                                else
                                {
                                    sbUI.Append("<td style=\"vertical-align:middle; text-align:center\">" + System.Net.WebUtility.HtmlEncode(GetStr(dt.Rows[i][Col["FieldName"].ToString()].ToString())) + "</td>");
                                }
                                cellIndex++;
                            }
                            else
                            {
                                sbUI.Append("<td style=\"vertical-align:middle; text-align:center\">" + System.Net.WebUtility.HtmlEncode(GetStr(dt.Rows[i][Col["FieldName"].ToString()].ToString())) + "</td>");
                            }
                        }
                        sbUI.Append("</tr>");
                    }
                }
                else
                {
                    // Pivot layout: dt holds the row-field columns first, then one column per
                    // pivot cell, then three trailing columns that are not shown as header cells.
                    string[] rows = new string[recordcount];
                    // Pivot column names are dash-joined header levels; e.g. 9 columns with 2 row
                    // fields give 4 pivot names at indexes 2 to 5.
                    string[] cols = new string[dt.Columns.Count - recordcount - 3];
                    for (int i = 0; i < Rows.Rows.Count; i++)
                    {
                        rows[i] = Rows.Rows[i]["displayname"].ToString();
                    }
                    for (int i = recordcount; i < dt.Columns.Count - 3; i++)
                    {
                        cols[i-recordcount] = dt.Columns[i].ColumnName;
                    }
                    // The header depth is taken from the first pivot name only, e.g. "East-Qty"
                    // gives 2 levels; every other name is split into that many parts.
                    int Collength=cols[0].Split('-').Length;
                    string[,] cols1 = new string[dt.Columns.Count - recordcount-2, Collength];
                    //将一维的cols转化为cols1 二维数组
                    string[] arry1 = null;
                    for (int i = 0; i < cols.Length; i++)
                    {
                        arry1 = cols[i].Split('-');
                        for (int k = 0; k < arry1.Length; k++)
                        {
                            cols1[i, k] = arry1[k];
                        }
                    }
                    // cols2 is the transpose of cols1: cols2[level, column], so each header row
                    // can be scanned left to right.
                    string[,] cols2 = new string[Collength, dt.Columns.Count - recordcount - 3];
                    for (int i = 0; i < Collength; i++)
                    {
                        for (int k = 0; k < cols.Length; k++)
                        {
                            cols2[i, k] = cols1[k, i];
                        }
                    }
                    string str = "";
                    int l = 0;
                    int p = 0;
                    string[] UIsb = new string[Collength];
                    // Header rows are built from the deepest level up, but they are appended by
                    // index afterwards, so level 0 comes out first in the HTML.
                    for (int i = Collength-1; i >= 0; i--)
                    {
                        p = 0;
                        UIsb[i] = "<tr style=\"background-color:#E9E9E9;color:#0C5812;height:20px;font-weight:bold\">";
                        // Only the top header row carries the row-field captions, each spanning
                        // all header rows with rowspan equal to the depth.
                        if (i == 0)
                        {
                            for (l = 0; l < rows.Length; l++)
                            {
                                UIsb[i] += "<td  style=\"vertical-align:middle; text-align:center\" rowspan=\"" + Collength + "\">" + System.Net.WebUtility.HtmlEncode(rows[l]) + "</td>";
                            }
                        }
                        while (p < cols.Length)
                        {
                            str = cols2[i, p];
                            // Finds the run of equal adjacent values starting at p; below the top
                            // level the run also stops where the parent level's value changes.
                            // E.g. East-Qty, East-Amt, West-Qty gives East with colspan 2 and West
                            // with colspan 1 on level 0.
                            for (l = (p + 1); l < cols.Length; l++)
                            {
                                if (str != cols2[i, l])
                                    break;
                                if (i > 0)
                                {
                                    if (cols2[i - 1, p] != cols2[i - 1, l])
                                        break;
                                }
                            }
                            // Deepest level: the run is not given a colspan; the cell shows the
                            // field's caption instead of its raw name.
                            if (i == Collength - 1)
                            {
                                // A leading "d/" is removed from names longer than two characters
                                // before the field lookup.
                                if (str.Length > 2)
                                {
                                    if (str.Substring(0, 2) == "d/")
                                    {
                                        str = str.Substring(2, str.Length - 2);
                                    }
                                }
                                // Single quotes are doubled so the name stays a valid literal in
                                // the DataTable.Select filter; a Cols entry with attribute 4
                                // supplies displayName, otherwise the raw name is shown.
                                DataRow[] summaryField = Cols.Select("fieldName='" + str.Replace("'", "''") + "' and attribute=4");
                                if (summaryField.Length > 0)
                                {
                                    UIsb[i] += "<td style=\"vertical-align:middle; text-align:center\">" + System.Net.WebUtility.HtmlEncode(summaryField[0]["displayName"].ToString()) + "</td>";
                                }
                                else
                                {
                                    UIsb[i] += "<td style=\"vertical-align:middle; text-align:center\">" + System.Net.WebUtility.HtmlEncode(str) + "</td>";
                                }
                            }
                            else
                            {
                                UIsb[i] += "<td style=\"vertical-align:middle; text-align:center\" colspan=\"" + (l - p) + "\">" + System.Net.WebUtility.HtmlEncode(str) + "</td>";
                            }
                            // Continues scanning after the run just measured, so each run produces
                            // one cell.
                            p = l;
                        }
                        UIsb[i] = UIsb[i] + "</tr>";
                    }
                    foreach (string s in UIsb)
                    {
                        sbUI.Append(s);
                    }
                    // Data cells cover every dt column except the last three, row fields included,
                    // in column order.
                    string[] fields = new string[dt.Columns.Count - 3];
                    for (int i = 0; i < dt.Columns.Count - 3; i++)
                    {
                        fields[i] = dt.Columns[i].ColumnName;
                    }
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Total rows (_RowFlag "3") get class ListTableSum and bold text; other
                        // rows alternate classes by index parity as in the flat grid.
                        if (dt.Rows[i]["_RowFlag"].ToString() == "3")
                        {
                            sbUI.Append("<tr class=\"ListTableSum\" style=\"font-weight:bold\">");
                        }
                        else if (i%2 == 0)
                        {
                            sbUI.Append("<tr class=\"ListTableRow\">");
                        }
                        else
                        {
                            sbUI.Append("<tr class=\"ListTableRowEx\">");
                        }
                        l = 0;
                        for (int k = 0; k < fields.Length; k++)
                        {
                            if (dt.Rows[i]["_RowFlag"].ToString() == "3")
                            {
                                // As in the flat grid, the first cell of a total row is replaced
                                // by the 合计: label.
                                if (l == 0)
                                {
                                    sbUI.Append("<td style=\"vertical-align:middle; text-align:right\">合计:</td>");
                                }
                                else
                                {
                                    sbUI.Append("<td style=\"vertical-align:middle; text-align:center\">" + System.Net.WebUtility.HtmlEncode(GetStr(dt.Rows[i][fields[k].ToString()].ToString())) + "</td>");
                                }
                                l++;
                            }
                            else
                            {
                                sbUI.Append("<td style=\"vertical-align:middle; text-align:center\">");
                                sbUI.Append(System.Net.WebUtility.HtmlEncode(GetStr(dt.Rows[i][fields[k].ToString()].ToString())));
                                sbUI.Append("</td>");
                            }
                        }
                        sbUI.Append("</tr>");
                    }
                }
                sbUI.Append("</table>");
            }
            return sbUI.ToString();
            }
            catch (CrmCustomException error)
            {
                throw error;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// Returns the raw report query result without rendering, for callers that format it
        /// themselves.
        /// </summary>
        public DataTable GetQueryReport(string employeeTypeId, int reportId, string sqlCondtion)
        {
            CustomReportConditionalManagerDAL customReportConditionalDal = new CustomReportConditionalManagerDAL();
            DataTable dt = customReportConditionalDal.SelectFormReport(employeeTypeId, reportId, sqlCondtion);
            return dt;
        }

        /// <summary>
        /// Returns the definitions read with type 0, the same table that GetQueryReportRessult uses
        /// as its column list.
        /// </summary>
        public DataTable GetRow(int reportId)
        {
            return new CustomReportConditionalManagerDAL().SelectQueryField(reportId, 0);
        }

        /// <summary>
        /// Counts the definitions read with type 1, returning 0 when the DAL gives null.
        /// </summary>
        public int GetRowCount(int reportId)
        {
            DataTable Rows = new CustomReportConditionalManagerDAL().SelectQueryField(reportId, 1);
            if (Rows != null)
            {
                return Rows.Rows.Count;
            }
            else {
                return 0;
            }
        }

        /// <summary>
        /// Returns the displayname of each type-0 definition in stored order; an empty table gives
        /// an empty array.
        /// </summary>
        public string[] GetRowField(int reportId)
        {
            CustomReportConditionalManagerDAL customReportConditionalDal = new CustomReportConditionalManagerDAL();
            DataTable Cols = customReportConditionalDal.SelectQueryField(reportId, 0);
            string[] Col = new string[Cols.Rows.Count];
            if (Cols != null && Cols.Rows.Count > 0)
            {
                for (int i = 0; i < Cols.Rows.Count; i++)
                {
                    Col[i] = Cols.Rows[i]["displayname"].ToString();
                }
            }
            return Col;
        }

        /// <summary>
        /// Returns the pivot column names: columns after the leading rowDt.Rows.Count row fields,
        /// leaving out the last four columns. E.g. 10 columns and 2 row fields give the names at
        /// indexes 2 to 5.
        /// </summary>
        public string[] GetColField(DataTable dt, DataTable rowDt)
        {
            string[] cols = new string[dt.Columns.Count - rowDt.Rows.Count - 4];
            for (int i = rowDt.Rows.Count; i < dt.Columns.Count - 4; i++)
            {
                cols[i - rowDt.Rows.Count] = dt.Columns[i].ColumnName;
            }
            return cols;
        }

        /// <summary>
        /// Splits each pivot name from GetColField on '-' into one row per name and one column per
        /// header level, with the depth taken from the first name.
        /// </summary>
        public string[,] GetReportAllcols(DataTable dt, DataTable rowDt)
        {
            string[] cols = GetColField(dt, rowDt);
            int Collength = cols[0].Split('-').Length;
            string[,] cols1 = new string[dt.Columns.Count - rowDt.Rows.Count - 3, Collength];
            //将一维的cols转化为cols1 二维数组
            string[] arry1 = null;
            for (int i = 0; i < cols.Length; i++)
            {
                arry1 = cols[i].Split('-');
                for (int k = 0; k < arry1.Length; k++)
                {
                    cols1[i, k] = arry1[k];
                }
            }
            return cols1;
        }

        /// <summary>
        /// 二维数组行列转换
        /// </summary>
        /// <param name="arr"></param>
        /// <returns></returns>
        public string[,] tempcol(string[,] arr)
        {
            int row = arr.GetLength(0);
            int col = arr.GetLength(1);
            // Swaps the dimensions so arrnew[i, k] = arr[k, i]; e.g. a 3×2 array becomes 2×3.
            // Applied to GetReportAllcols output it gives one row per header level.
            string[,] arrnew = new string[col, row];
            for (int i = 0; i < col; i++)
            {
                for (int k = 0; k < row; k++)
                {
                    arrnew[i, k] = arr[k, i];
                }
            }
            return arrnew;
        }
        /// <summary>
        /// Formats a cell value: a number with a non-zero fractional part is returned unchanged,
        /// other numbers are rounded to a whole number, and text that does not parse is returned as
        /// is.
        /// </summary>
        public string GetStr(string s)
        {
            //对传过来的字符串轮椅进行处理。
            //将能转换成数字的数值转换为两位小数的格式
            double d;
            if (double.TryParse(s, out d))
            {
                if (s.LastIndexOf('.') > 0)
                {
                    // The digits after the first '.' are checked after trimming zeros: "12.50"
                    // keeps its text, while "12.00" falls through to whole-number output "12".
                    if (s.Split('.')[1].Trim().Trim('0').Length > 0)
                    {
                        return s;
                    }
                    else
                    {
                        // Format "0" drops the decimals, so whole values lose their ".00"; input
                        // with no point, e.g. "7", also lands here via the else branch below.
                        return d.ToString("0");
                    }
                }
                else
                {
                    return d.ToString("0");
                }
            }
            else
            {
                return s;
            }
        }
    }
}
