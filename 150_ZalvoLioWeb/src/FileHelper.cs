/*
 * Writes a DataTable to a TextWriter as CSV, sending every header and cell through one quoting
 * helper; the caller owns the writer and must flush or close it.
 */
using System.Data;
using System.IO;
using System.Linq;

namespace ZalvoLio.Web
{
    /// <summary>
    /// 文件帮助类
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// 把数据表写成 CSV：第一行为列名，其后每行一条记录；含逗号、引号或换行的值用双引号括起，值中的双引号写两次
        /// </summary>
        public static void DataTableToCSV(DataTable dt, TextWriter writer)
        {
            writer.WriteLine(string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => CsvValue(c.ColumnName))));
            foreach (DataRow dr in dt.Rows)
            {
                // Convert.ToString turns DBNull into an empty string, so an empty cell becomes an
                // empty field.
                writer.WriteLine(string.Join(",", dr.ItemArray.Select(v => CsvValue(System.Convert.ToString(v)))));
            }
        }

        private static string CsvValue(string value)
        {
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            // For example, a"b,c is written as "a""b,c".
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
