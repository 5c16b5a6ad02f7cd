/*
 * Reads Excel workbooks through EPPlus and turns them into HTML tables or ADO.NET DataTables, and
 * builds DoddleReport reports from DataTables and DataSets that can be written to temporary .xlsx
 * files. Each reader opens its own ExcelPackage from a file path and disposes it before returning,
 * so no workbook state is kept between calls. ConvertExcel2Html walks each non-empty sheet row by
 * row and asks GetCellStyle for each cell's CSS. GetCellStyle combines alignment and width with
 * the border, fill and font strings from three helpers, and widths and heights are scaled to
 * millimetres by calColWidth and calRowHeight. The only shared state is the static
 * control-character pattern used when preparing report data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using DoddleReport;
using DoddleReport.OpenXml;
using System.Data;
using System.IO;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Text.RegularExpressions;
using System.Net;
using DoddleReport.ReportSources;
using ZalvoLio.Web;
namespace ZalvoLio.PubBusiness.OpenXml
{
    /// <summary>
    /// 对openxml操作的一些封装
    /// 读操作
    /// 导出excel(直接报表对象输出成excel，报表对象输出成excel)
    /// </summary>
    public class ExcelUtility
    {
        /// <summary>
        /// Matches the C0 control characters except tab, line feed and carriage return, which are
        /// the gaps at \x09, \x0A and \x0D. It is built once and reused by
        /// CreateReportFromDataTable, which replaces each match with a space.
        /// </summary>
        private static Regex reg = new Regex(@"[\x00-\x08\x0B\x0C\x0E-\x1F]");
        /// <summary>
        /// excel里面的列计算成汇报时的宽度
        /// </summary>
        /// <param name="w"></param>
        /// <returns></returns>
        private static double calColWidth(double w)
        {
            // Multiplies an Excel column width by a fixed factor to get the millimetre value
            // written into CSS. For example, a width of 10 gives 21.17mm. ConvertExcel2Html
            // applies the same factor inline to the table's total width.
            return w * 2.117;
        }
        /// <summary>
        /// excel里面的行计算成汇报时的高度
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        private static double calRowHeight(double h)
        {
            // Scales an Excel row height by a fixed factor to get the millimetre value used for
            // the row's CSS height. For example, a height of 15 gives 5.418mm.
            return h * 0.3612;
        }
        /// <summary>
        /// 把excel转成html
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static string ConvertExcel2Html(string FileName)
        {
            var newFile = new FileInfo(FileName);
            StringBuilder html = new StringBuilder();
            // The package is opened from the path and disposed when the using block ends, after
            // the HTML for every sheet has been appended.
            using (ExcelPackage package = new ExcelPackage(newFile))
            {
                var excelWB = package.Workbook;
                if (excelWB != null)
                {
                    //遍历excel 的sheet
                    for (int wsIndex = 1; wsIndex <= excelWB.Worksheets.Count; wsIndex++)
                    {
                        var worksheet = excelWB.Worksheets[wsIndex];
                        // Dimension is null for a sheet with no used cells. Such a sheet adds
                        // nothing to the output, not even its name.
                        if (worksheet.Dimension != null)
                        {
                            // The sheet name is HTML-encoded and placed between line breaks as a
                            // caption above its table.
                            html.Append("<br/>" + WebUtility.HtmlEncode(worksheet.Name) + "<br/>");
                            //统计sheet的总宽度，换算成mm.
                            double totalwidth = 0;
                            // Sums the widths of the used columns only, from the first to the last
                            // used column. For example, three used columns of width 10 give 30,
                            // which is written as 63.51mm.
                            for (int i = worksheet.Dimension.Start.Column; i <= worksheet.Dimension.End.Column; i++)
                            {
                                totalwidth += worksheet.Column(i).Width;
                            }
                            // border-collapse merges the borders of neighbouring cells into one
                            // line, so the per-side border CSS from GetCellBorderStyle is drawn
                            // once between two cells.
                            html.AppendFormat("<table style='border-collapse: collapse;width:{0}mm' border=1><tbody>", totalwidth*2.117);
                            //取excel的行，交错行
                            int maxColumnNumber = worksheet.Dimension.End.Column;
                            List<List<string>> newContent = new List<List<string>>(worksheet.Dimension.End.Row);
                            // Groups the cells that EPPlus enumerates by their row number, so a
                            // row with no enumerated cell produces no tr at all. Each group's key
                            // is the sheet row, which the height lookup and the merge checks below
                            // use.
                            var rowGroups = from c in worksheet.Cells
                                     group c by c.Start.Row into r
                                     select r;
                            rowGroups.ToList().ForEach(r =>
                                                    {
                                                        var maxList = new List<string>(maxColumnNumber);
                                                        // Sorts the row's cells by column so that each
                                                        // column index in the loop below can be matched to
                                                        // its cell, or found missing.
                                                        var temp = r.OrderBy(cell => cell.Start.Column).ToList();
                                                        // The height is read by the cells' actual row number,
                                                        // the group key.
                                                        var tempHeight = worksheet.Row(r.Key).Height;
                                                        // The row height becomes the tr's CSS height. A
                                                        // height of 15 gives height:5.418mm.
                                                        html.AppendFormat("<tr style=\"height:{0}mm\">", calRowHeight(tempHeight));
                                                        var colwidth = 0d;
                                                        //遍历row的每一列
                                                        for (int i = worksheet.Dimension.Start.Column; i <= maxColumnNumber; i++)
                                                        {
                                                            //动态交错行的列数目不一致,需要补齐
                                                            var c = temp.Where(x => x.Start.Column == i).FirstOrDefault();
                                                            // This column's own width is the starting value. For
                                                            // a merged cell, the widths of the other merged
                                                            // columns are added onto it below.
                                                            colwidth = worksheet.Column(i).Width;
                                                            // A cell exists at this column. The steps below work
                                                            // out whether it lies inside a merged range and, if
                                                            // so, how many columns and rows its td must span.
                                                            if (c != null)
                                                            {
                                                                //看看是否有mergecell
                                                                int rowspan = 1;
                                                                int colspan = 1;
                                                                var cellAddress = new ExcelAddress(c.Address);
                                                                // Selects merged ranges that fully contain this
                                                                // cell's address. The query is deferred, so Count
                                                                // and First each run it again over MergedCells; if
                                                                // several ranges matched, only the first is used.
                                                                var qMerge = from m in worksheet.MergedCells
                                                                             let addr = new ExcelAddress(m)
                                                                             where (cellAddress.Start.Row >= addr.Start.Row && cellAddress.End.Row <= addr.End.Row && cellAddress.Start.Column >= addr.Start.Column && cellAddress.End.Column <= addr.End.Column)
                                                                             select addr;
                                                                if (qMerge.Count() > 0)
                                                                {
                                                                    // Example: for cell B2 inside the merge B2:D3,
                                                                    // colwidth becomes width(B)+width(C)+width(D),
                                                                    // colspan becomes 1+(4-2)=3 and rowspan becomes
                                                                    // 1+(3-2)=2.
                                                                    var mergedRange = qMerge.First();
                                                                    //取出colspan，以及colwidth
                                                                    for (int col = mergedRange.Start.Column + 1; col <= mergedRange.End.Column; col++)
                                                                    {
                                                                        colwidth += worksheet.Column(col).Width;
                                                                    }
                                                                    // Only the top-left cell of a merged range emits a
                                                                    // td. Any other cell in the range is skipped,
                                                                    // because that td's colspan and rowspan already
                                                                    // cover its position.
                                                                    if (mergedRange.Start.Address != cellAddress.Start.Address)
                                                                        continue;
                                                                    if (mergedRange.Start.Column != mergedRange.End.Column)
                                                                    {
                                                                        colspan += mergedRange.End.Column - mergedRange.Start.Column;
                                                                    }
                                                                    if (mergedRange.Start.Row != mergedRange.End.Row)
                                                                    {
                                                                        rowspan += mergedRange.End.Row - mergedRange.Start.Row;
                                                                    }
                                                                }
                                                                // A null value becomes empty and then a non-breaking
                                                                // space, so the td is never empty. Non-empty values
                                                                // are HTML-encoded so their text cannot break the
                                                                // markup.
                                                                var cellvalue = c.Value == null ? string.Empty : WebUtility.HtmlEncode(c.Value.ToString());
                                                                if (string.IsNullOrEmpty(cellvalue))
                                                                    cellvalue = "&nbsp;";
                                                                // The style comes from GetCellStyle using the width,
                                                                // which may include merged columns. The span
                                                                // attributes are written only when they are greater
                                                                // than 1.
                                                                html.AppendFormat("<td style=\"{0}\" {1} {2}>{3}</td>",
                                                                    GetCellStyle(colwidth, c), colspan > 1 ? "colspan=" + colspan.ToString() : string.Empty, rowspan > 1 ? "rowspan=" + rowspan.ToString() : string.Empty, cellvalue);

                                                            }
                                                            else
                                                            {
                                                                // Columns with no cell in this row are padded with
                                                                // blank tds, so every row spans up to the last used
                                                                // column. Positions covered by a merged range other
                                                                // than its top-left cell are skipped.
                                                                if (worksheet.MergedCells.Select(m => new ExcelAddress(m)).Any(a => r.Key >= a.Start.Row && r.Key <= a.End.Row && i >= a.Start.Column && i <= a.End.Column && (r.Key != a.Start.Row || i != a.Start.Column)))
                                                                    continue;
                                                                // A padding td gets only the column width and a
                                                                // non-breaking space. It has no border, fill, font
                                                                // or alignment CSS.
                                                                html.AppendFormat("<td style=\"width:{0}mm\" >{1}</td>", calColWidth(colwidth), "&nbsp;");
                                                            }
                                                        }
                                                        html.Append("</tr>");
                                                    });
                            html.Append("</tbody></table>");
                        }
                    }
                }
            }
            // Holds the captions and tables of all non-empty sheets in workbook order. It is an
            // empty string when no sheet has used cells.
            return html.ToString();
        }

        /// <summary>
        /// Builds CSS for the four sides in the order left, top, right, bottom. Each side gets a
        /// width and line style plus a separate color property. Thick maps to 3px solid, Medium to
        /// 2px solid, and Hair, Thin and Double to 1px solid. The dash styles map to 1px or 2px
        /// dashed, Dotted to 1px dotted, and None to none. A style not handled in the switch adds
        /// nothing for that side.
        /// </summary>
        private static string GetCellBorderStyle(Border border)
        {
            string borderStyle = "border-left";
            string borderColor;
            // Each side's color is resolved before its style is read: Rgb is used when it is set,
            // otherwise LookupColor. If the lookup also yields nothing, the method returns an
            // empty string for the whole border. This drops the sides already built, even when
            // this side's style is None.
            if (string.IsNullOrEmpty(border.Left.Color.Rgb))
            {
                // The lookup result has three leading characters removed rather than two. A value
                // such as "#FF112233" therefore also ends up as "#112233".
                borderColor = border.Left.Color.LookupColor(border.Left.Color);
                if (string.IsNullOrEmpty(borderColor))
                    return string.Empty;
                else
                    borderColor = "#" + borderColor.Substring(3, borderColor.Length - 3);
            }
            else
            {
                borderColor = border.Left.Color.Rgb;
                // Rgb holds an ARGB hex string. Dropping the first two characters removes the
                // alpha part, so "FF112233" becomes "#112233".
                borderColor = "#" + borderColor.Substring(2, borderColor.Length - 2);
            }
            StringBuilder sb = new StringBuilder();

            switch (border.Left.Style)
            {
                case ExcelBorderStyle.Thick:
                    sb.AppendFormat("{0}:3px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Medium:
                    sb.AppendFormat("{0}:2px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Hair:
                case ExcelBorderStyle.Thin:
                case ExcelBorderStyle.Double:
                    sb.AppendFormat("{0}:1px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.DashDot:
                case ExcelBorderStyle.DashDotDot:
                case ExcelBorderStyle.Dashed:
                    sb.AppendFormat("{0}:1px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Dotted:
                    sb.AppendFormat("{0}:1px dotted;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.MediumDashDotDot:
                case ExcelBorderStyle.MediumDashed:
                case ExcelBorderStyle.MediumDashDot:
                    sb.AppendFormat("{0}:2px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.None:
                    sb.AppendFormat("{0}:none;", borderStyle);
                    break;
            }


            // The top side repeats the left side's color resolution and style mapping. An
            // unresolved color here again empties the whole result, including the left side's CSS.
            borderStyle = "border-top";
            if (string.IsNullOrEmpty(border.Top.Color.Rgb))
            {
                borderColor = border.Top.Color.LookupColor(border.Top.Color);
                if (string.IsNullOrEmpty(borderColor))
                    return string.Empty;
                else
                    borderColor = "#" + borderColor.Substring(3, borderColor.Length - 3);
            }
            else
            {
                borderColor = border.Top.Color.Rgb;
                borderColor = "#" + borderColor.Substring(2, borderColor.Length - 2);
            }
            switch (border.Top.Style)
            {
                case ExcelBorderStyle.Thick:
                    sb.AppendFormat("{0}:3px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Medium:
                    sb.AppendFormat("{0}:2px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Hair:
                case ExcelBorderStyle.Thin:
                case ExcelBorderStyle.Double:
                    sb.AppendFormat("{0}:1px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.DashDot:
                case ExcelBorderStyle.DashDotDot:
                case ExcelBorderStyle.Dashed:
                    sb.AppendFormat("{0}:1px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Dotted:
                    sb.AppendFormat("{0}:1px dotted;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.MediumDashDotDot:
                case ExcelBorderStyle.MediumDashed:
                case ExcelBorderStyle.MediumDashDot:
                    sb.AppendFormat("{0}:2px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.None:
                    sb.AppendFormat("{0}:none;", borderStyle);
                    break;
            }
            // The right side follows the same two steps. Its CSS is appended after left and top in
            // the same builder.
            borderStyle = "border-right";
            if (string.IsNullOrEmpty(border.Right.Color.Rgb))
            {
                borderColor = border.Right.Color.LookupColor(border.Right.Color);
                if (string.IsNullOrEmpty(borderColor))
                    return string.Empty;
                else
                    borderColor = "#" + borderColor.Substring(3, borderColor.Length - 3);
            }
            else
            {
                borderColor = border.Right.Color.Rgb;
                borderColor = "#" + borderColor.Substring(2, borderColor.Length - 2);
            }
            switch (border.Right.Style)
            {
                case ExcelBorderStyle.Thick:
                    sb.AppendFormat("{0}:3px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Medium:
                    sb.AppendFormat("{0}:2px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Hair:
                case ExcelBorderStyle.Thin:
                case ExcelBorderStyle.Double:
                    sb.AppendFormat("{0}:1px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.DashDot:
                case ExcelBorderStyle.DashDotDot:
                case ExcelBorderStyle.Dashed:
                    sb.AppendFormat("{0}:1px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Dotted:
                    sb.AppendFormat("{0}:1px dotted;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.MediumDashDotDot:
                case ExcelBorderStyle.MediumDashed:
                case ExcelBorderStyle.MediumDashDot:
                    sb.AppendFormat("{0}:2px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.None:
                    sb.AppendFormat("{0}:none;", borderStyle);
                    break;
            }
            // The bottom side is handled last, so the result includes all four sides only if every
            // side's color resolved.
            borderStyle = "border-bottom";
            if (string.IsNullOrEmpty(border.Bottom.Color.Rgb))
            {
                borderColor = border.Bottom.Color.LookupColor(border.Bottom.Color);
                if (string.IsNullOrEmpty(borderColor))
                    return string.Empty;
                else
                    borderColor = "#" + borderColor.Substring(3, borderColor.Length - 3);
            }
            else
            {
                borderColor = border.Bottom.Color.Rgb;
                borderColor = "#" + borderColor.Substring(2, borderColor.Length - 2);
            }
            switch (border.Bottom.Style)
            {
                case ExcelBorderStyle.Thick:
                    sb.AppendFormat("{0}:3px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Medium:
                    sb.AppendFormat("{0}:2px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Hair:
                case ExcelBorderStyle.Thin:
                case ExcelBorderStyle.Double:
                    sb.AppendFormat("{0}:1px solid;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.DashDot:
                case ExcelBorderStyle.DashDotDot:
                case ExcelBorderStyle.Dashed:
                    sb.AppendFormat("{0}:1px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.Dotted:
                    sb.AppendFormat("{0}:1px dotted;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.MediumDashDotDot:
                case ExcelBorderStyle.MediumDashed:
                case ExcelBorderStyle.MediumDashDot:
                    sb.AppendFormat("{0}:2px dashed;{1}-color:{2};", borderStyle, borderStyle, borderColor);
                    break;
                case ExcelBorderStyle.None:
                    sb.AppendFormat("{0}:none;", borderStyle);
                    break;
            }
            // Example result for a thin black border on all sides: border-left:1px
            // solid;border-left-color:#000000; followed by the same pair for the top, right and
            // bottom sides.
            return sb.ToString();
        }

        /// <summary>
        /// Builds CSS for the font color, family, size in points, and bold, italic and underline.
        /// The color is resolved as in GetCellBorderStyle. When neither Rgb nor LookupColor yields
        /// a value, the method returns an empty string, so the family, size and weight are dropped
        /// as well.
        /// </summary>
        private static string GetCellFont(ExcelFont font)
        {
            string fontcolors;
            //字体里面的颜色取不到时，用LookupColor获取
            if (string.IsNullOrEmpty(font.Color.Rgb))
            {
                fontcolors = font.Color.LookupColor(font.Color);
                if (string.IsNullOrEmpty(fontcolors))
                    return string.Empty;
                else
                    fontcolors = "#" + fontcolors.Substring(3, fontcolors.Length - 3);
            }
            else
            {
                fontcolors = font.Color.Rgb;
                fontcolors = "#" + fontcolors.Substring(2, fontcolors.Length - 2);
            }
            StringBuilder sbf = new StringBuilder();
            // The font name is HTML-encoded so that quotes in it cannot end the double-quoted
            // style attribute. The size is written as given, so 11 gives font-size:11pt.
            sbf.AppendFormat("color:{0};font-family:{1};font-size:{2}pt;", fontcolors, WebUtility.HtmlEncode(font.Name), font.Size.ToString());
            if (font.Bold)
                sbf.AppendFormat("font-weight:bold;");
            if (font.Italic)
                sbf.Append("font-style:italic;");
            if (font.UnderLine)
                sbf.Append("text-decoration:underline;");
            return sbf.ToString();
        }
        /// <summary>
        /// Only an explicit Rgb background is used, with no LookupColor fallback; without one, the
        /// fill adds no CSS. For example, "FFFFFF00" becomes background-color:#FFFF00;.
        /// </summary>
        private static string GetCellFill(ExcelFill fill)
        {
            if (string.IsNullOrEmpty(fill.BackgroundColor.Rgb))
                return string.Empty;
            string bgcolor = fill.BackgroundColor.Rgb;
            bgcolor = "#" + bgcolor.Substring(2, bgcolor.Length - 2);
            return string.Format("background-color:{0};", bgcolor);
        }
        /// <summary>
        /// 将Excel的单元格转换成html的格式
        /// </summary>
        /// <param name="cell"></param>
        /// <returns></returns>
        private static string GetCellStyle(double colwidth, ExcelRangeBase cell)
        {
            StringBuilder sb = new StringBuilder();
            //基本文字排版
            //水平排版
            switch (cell.Style.HorizontalAlignment)
            {
                case ExcelHorizontalAlignment.Center:
                    sb.Append("text-align:center;");
                    break;
                case ExcelHorizontalAlignment.Left:
                    sb.Append("text-align:left;");
                    break;
                case ExcelHorizontalAlignment.Right:
                    sb.Append("text-align:right;");
                    break;
                case ExcelHorizontalAlignment.Justify:
                    sb.Append("text-align:justify;");
                    break;
                default:
                    break;
            }
            //缩进
            if (cell.Style.Indent > 0)
                sb.AppendFormat("text-indent:{0}px;", cell.Style.Indent);
            //垂直排版
            switch (cell.Style.VerticalAlignment)
            {
                case ExcelVerticalAlignment.Bottom:
                    sb.Append("vertical-align:bottom;");
                    break;
                case ExcelVerticalAlignment.Center:
                    sb.Append("vertical-align:middle;");
                    break;
                case ExcelVerticalAlignment.Top:
                    sb.Append("vertical-align:top;");
                    break;
                default:
                    break;
            }
            // A colwidth of 0 omits the width. Otherwise the width is scaled: a column of 10 plus
            // a merged column of 5 gives 15, which becomes width:31.755mm.
            if (colwidth != 0)
                sb.AppendFormat("width:{0}mm;", calColWidth(colwidth));
            sb.Append(GetCellBorderStyle(cell.Style.Border));
            sb.Append(GetCellFill(cell.Style.Fill));
            sb.Append(GetCellFont(cell.Style.Font));
            return sb.ToString();
        }
        /// <summary>
        /// 读取excel sheet的数据
        /// 只加载有数据的列
        /// </summary>
        /// <param name="FileName">excel文件路径</param>
        /// <param name="tablename">sheet名称</param>
        /// <returns></returns>
        public static DataTable WorksheetToDataTable(string FileName, string tablename)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(FileName)))
            {
                var excelWB = package.Workbook;
                if (excelWB != null)
                {
                    //遍历excel 的sheet
                    for (int wsIndex = 1; wsIndex <= excelWB.Worksheets.Count; wsIndex++)
                    {
                        if (excelWB.Worksheets[wsIndex].Name != tablename)
                            continue;
                        var xlWorksheet = excelWB.Worksheets[wsIndex];
                        if (xlWorksheet.Dimension == null)
                            return new DataTable(xlWorksheet.Name);
                        int rowstart = xlWorksheet.Dimension.Start.Row;
                        int rowend = xlWorksheet.Dimension.End.Row;
                        int colend = xlWorksheet.Dimension.End.Column;
                        DataTable data = new DataTable(xlWorksheet.Name);
                        DataRow row = null;
                        object cell_value = null;
                        // The header row adds no DataRow, so row stays null for the first pass.
                        // Each later pass adds a row first and then fills it in the inner loop.
                        for (int i = rowstart; i <= rowend; i++)
                        {
                            //加载excel sheet的数据,第一行是列名
                            if (i > rowstart)
                                row = data.Rows.Add();
                            // Columns are read from 1, not from the first used column, so empty
                            // leading columns still get DataTable columns. Cell j goes to row
                            // index j-1; with colend 3 there are always three columns.
                            for (int j = 1; j <= colend; j++)
                            {
                                cell_value = xlWorksheet.Cells[i, j].Value;
                                if (i == rowstart)
                                {
                                    // A null or empty header lets DataTable assign a generated
                                    // name such as Column1. A repeated non-empty header makes
                                    // Columns.Add throw DuplicateNameException. Cell values are
                                    // stored as their ToString text, and null values as empty
                                    // strings.
                                    data.Columns.Add(cell_value == null ? "" : cell_value.ToString());
                                }
                                else
                                {
                                    row[j - 1] = (cell_value == null ? "" : cell_value.ToString());
                                }
                            }
                        }
                        // Marks all added rows as Unchanged, so callers see no pending changes.
                        data.AcceptChanges();
                        return data;
                    }
                }
                // Reached when no sheet name matches tablename, or when the workbook is null.
                return null;
            }
        }
        /// <summary>
        /// 取出excel的所有sheet 类型 DataTable
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        public static DataTable GetAllWorksheet(string FileName)
        {
            // Lists, in workbook order, the names of sheets that have used cells in a one-column
            // TABLE_NAME table. Empty sheets are left out, and a workbook with none yields an
            // empty table rather than null.
            DataTable allworksheet = new DataTable("AllWorksheet");
            allworksheet.Columns.Add("TABLE_NAME", System.Type.GetType("System.String"));
            using (ExcelPackage package = new ExcelPackage(new FileInfo(FileName)))
            {
                var excelWB = package.Workbook;
                if (excelWB != null)
                {
                    //遍历excel 的sheet
                    for (int wsIndex = 1; wsIndex <= excelWB.Worksheets.Count; wsIndex++)
                    {
                        if (excelWB.Worksheets[wsIndex].Dimension != null)
                        {
                            DataRow r = allworksheet.NewRow();
                            r["TABLE_NAME"] = excelWB.Worksheets[wsIndex].Name;
                            allworksheet.Rows.Add(r);
                        }
                    }
                    allworksheet.AcceptChanges();
                }
            }
            return allworksheet;
        }

        /// <summary>
        /// 取出excel sheet的数据的列
        /// </summary>
        /// <param name="xlsFilePath"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public static DataTable GetSheetSchema(string xlsFilePath, string tablename)
        {
            using (ExcelPackage package = new ExcelPackage(new FileInfo(xlsFilePath)))
            {
                var excelWB = package.Workbook;
                if (excelWB != null)
                {
                    //遍历excel 的sheet
                    for (int wsIndex = 1; wsIndex <= excelWB.Worksheets.Count; wsIndex++)
                    {
                        if (excelWB.Worksheets[wsIndex].Name != tablename)
                            continue;
                        var xlWorksheet = excelWB.Worksheets[wsIndex];
                        if (xlWorksheet.Dimension == null)
                            return null;
                        DataTable columns = new DataTable("AllWorksheet");
                        columns.Columns.Add("Column_Name", System.Type.GetType("System.String"));
                        int rowend = xlWorksheet.Dimension.End.Row;
                        int colend = xlWorksheet.Dimension.End.Column;
                        int rowstart = xlWorksheet.Dimension.Start.Row;
                        object cell_value = null;
                        for (int j = xlWorksheet.Dimension.Start.Column; j <= xlWorksheet.Dimension.End.Column; j++)
                        {
                            DataRow row = columns.NewRow();
                            cell_value = xlWorksheet.Cells[rowstart, j].Value;
                            row["Column_Name"] = cell_value == null ? "" : cell_value.ToString();
                            columns.Rows.Add(row);
                        }
                        columns.AcceptChanges();
                        return columns;
                    }
                }
            }
            return null;
        }
        //导出excel
        public static string BuildReportFile(Report report, DataExportType exportType)
        {
            // Writes the report to a new temporary file and returns its generated file name, not
            // the full path held in tempFile. Only the Excel type writes anything. For other types
            // the folder is still created, and a name with the matching or empty extension is
            // returned with no file written.
            string fileName = IOHelper.GetTempFileName(GetFileExtName(exportType));
            string tempFile = IOHelper.GetTempFileFullName(fileName);
            try
            {
                // The folder of the temp path is created first so the FileStream below can open
                // the file. FileMode.Create overwrites any file of that name.
                IOHelper.CreateFolderFormFilePath(tempFile);
                if (exportType == DataExportType.Excel)
                {
                    using (System.IO.FileStream fileStream = new System.IO.FileStream(tempFile, FileMode.Create))
                    {
                        var writer = new ExcelReportWriter();
                        // The stream is disposed when the using block ends, which closes the file
                        // before its name is returned.
                        writer.WriteReport(report, fileStream);
                    }
                }
            }
            catch (IOException ex)
            {
                // Only IOException is caught. Its message is prefixed with the localized failure
                // text, logged, and raised again as ProgramException. Other exceptions pass up
                // unchanged.
                string failMsg = UILang.CrmCommon.REPORT_CREATEFAILED + ex.Message;
                CrmLogger crmLog = new CrmLogger();
                crmLog.Write(failMsg);
                throw new ProgramException(failMsg, null);
            }
            return fileName;
        }
        /// <summary>
        /// Maps the export type to a file extension: Excel to .xlsx, Pdf to .pdf, and any other
        /// type to an empty string.
        /// </summary>
        private static string GetFileExtName(DataExportType exportType)
        {
            if (exportType == DataExportType.Excel)
                return ".xlsx";
            else if (exportType == DataExportType.Pdf)
                return ".pdf";
            else
                return "";

        }

        /// <summary>
        /// Builds a download name from the prefix, the current time in brackets and the extension.
        /// For the prefix "Orders" and the Excel type, the result has the form Orders(time).xlsx.
        /// </summary>
        public static string GetDownloadFileDisplayName(DataExportType exportType, string prefx)
        {
            return prefx + "(" + DateTime.Now.ToCommonFormat() + ")" + GetFileExtName(exportType);
        }

        //根据Datatable创建报表对象
        public static Report CreateReportFromDataTable(DataTable dt)
        {
            List<string> strColumns = new List<string>();
            for (int i = 0; i < dt.Columns.Count; i++)
            {

                // Columns are chosen by their exact CLR type, so only System.String columns are
                // rewritten. Numeric and date columns keep their types and values.
                if (dt.Columns[i].DataType.FullName.ToLower() == "system.string")
                {
                    strColumns.Add(dt.Columns[i].ColumnName);
                }
            }
            //去掉控制字符
            foreach (string s in strColumns)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    // Every row is rewritten on each call, so calling this twice on the same table
                    // adds a second leading apostrophe.
                    dt.Rows[i][s] = "'" + reg.Replace(dt.Rows[i][s].ToString(), " ");
                }
            }
            var source = new DataTableReportSource(dt);
            Report report = new Report(source);
            return report;
        }
        /// <summary>
        /// 根据Dataset的第一个datatable的DisplayName,把第二个datatable合并到一个datatable里面
        /// </summary>
        /// <param name="ds"></param>
        /// <returns></returns>
        public static Report CreateReportFromDataSet(DataSet ds)
        {
            //创建表头
            DataTable dt = new DataTable();
            if (ds != null && ds.Tables.Count > 1)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string fieldname = dr["DisplayName"].ToString();
                    // A repeated name takes a column of its own under a generated name, so the
                    // values copied by position below stay in step.
                    dt.Columns.Add(dt.Columns.Contains(fieldname) ? null : fieldname, typeof(object));
                }
                foreach (DataRow dr in ds.Tables[1].Rows)
                {
                    // ItemArray values land in column order. If the second table has more values
                    // than there are display names, Rows.Add throws ArgumentException. If it has
                    // fewer, the remaining columns keep their default values.
                    dt.Rows.Add(dr.ItemArray);
                }
            }
            var source = new DataTableReportSource(dt);
            Report report = new Report(source);
            return report;
        }
        /// <summary>
        /// 去掉html标签
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public static DataTable RemoveHtmlFromDt(DataTable table)
        {
            return table;
        }
    }
}
