/*
 * Holds one import/export mapping entry, created empty or copied from a DataRow whose columns are
 * looked up by the fixed names TagObjectName, isAllowNull, ExcelCol, FlagField and TagObjectValue.
 */
using System;
using System.Data;

namespace DataExport
{
    /// <summary>
    /// 数据导入导出需要的基本信息
    /// </summary>
    public class DataMapInfo
    {
        /// <summary>
        /// 列名称
        /// </summary>
        public string TagObjectName { get; set; }
        /// <summary>
        /// 导入时是否允许为空值
        /// </summary>
        public int isAllowNull { get; set; }
        /// <summary>
        /// 对应列的下标
        /// </summary>
        public string ExcelCol { get; set; }
        /// <summary>
        /// 标记是否为关联查询的内容
        /// </summary>
        public int FlagField { get; set; }
        /// <summary>
        /// 值的最大长度
        /// </summary>
        public string TagObjectValue { get; set; }

        public DataMapInfo(DataRow row)
        {
            // A null row leaves every property at its default: strings stay null and the two int
            // fields stay 0.
            if (row != null)
            {
                this.TagObjectName = row["TagObjectName"].ToString();
                // Convert.ToInt32 throws on DBNull or non-numeric text, and the row indexer throws
                // if a named column is absent from the table.
                this.isAllowNull = Convert.ToInt32(row["isAllowNull"]);
                this.ExcelCol = row["ExcelCol"].ToString();
                this.FlagField = Convert.ToInt32(row["FlagField"]);
                this.TagObjectValue = row["TagObjectValue"].ToString();
            }
        }

        public DataMapInfo()
        {
        }
    }
}
