/*
 * Converts each DataRow into an ExpandoObject whose members are named after the table's columns,
 * and returns them as a list of dynamic objects in row order.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Data;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// DataTable扩展
    /// </summary>
    public static class DataTableExt
    {
        /// <summary>
        /// 将DataTable转换为动态列表
        /// </summary>
        /// <param name="dt">DataTable</param>
        /// <returns>动态列表</returns>
        public static List<dynamic> ToDynamicList(this DataTable dt)
        {
            var list = new List<dynamic>();
            foreach (DataRow row in dt.Rows)
            {
                dynamic dyn = new ExpandoObject();
                // Every column is copied by name through the dictionary interface. DBNull cells
                // stay DBNull.Value rather than null, and an empty table gives an empty list.
                foreach (DataColumn column in dt.Columns)
                {
                    ((IDictionary<string, object>)dyn)[column.ColumnName] = row[column];
                }
                list.Add(dyn);
            }
            return list;        
        }
    }
}
