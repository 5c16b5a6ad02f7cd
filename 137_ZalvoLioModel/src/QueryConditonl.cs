/*
 * Describes one custom query condition built from a DataRow: form and field ids, a display label,
 * a show type and a list of candidate values. The one-argument constructor parses those values
 * from the row's DefaultValueArray text. The two-argument constructor runs it first and can then
 * replace the parsed list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 自定义查询条件
    /// </summary>
    public class QueryConditonl
    {
        /// <summary>
        /// 显示类型：1.单选、2.多选、3.搜索选择、4.日历、5.文本、6.树型选择
        /// </summary>
        public FormFieldShowType ShowType { get; set; }
        /// <summary>
        ///  显示名称
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string Name { get; set;}
        /// <summary>
        /// 排序号
        /// </summary>
        public int? SortOrder { get; set; }
        /// <summary>
        /// 关联对象类型
        /// </summary>
        public string CoObject { get; set; }
		/// <summary>
		/// 所属业务单据ID
		/// </summary>
		public int? FormID { get; set; }
		/// <summary>
		/// 单据字段ID
		/// </summary>
		public int? FieldID { get; set; }
        /// <summary>
        /// 字段类型
        /// </summary>
        public int? FieldType { get; set; }
        /// <summary>
        /// 单据值集合
        /// </summary>
        public List<FieldValueInfo> FieldValue { get; set; }

        public int? isDetail { get; set; }
        public QueryConditonl() { }

        /// <summary>
        /// 根据查询得到的sql和字段的值集合转换成条件对象: the given values replace the ones the row's
        /// DefaultValueArray gives; a null list keeps those.
        /// </summary>
        public QueryConditonl(DataRow row, List<FieldValueInfo> fieldValue)
            : this(row)
        {
            // An empty but non-null list still replaces the parsed values; only null keeps them.
            if (fieldValue != null)
            {
                FieldValue = fieldValue;
            }
        }

        /// <summary>
        /// 根据查询得到的sql,转换成条件对象
        /// </summary>
        /// <param name="row"></param>
        public QueryConditonl(DataRow row) {
			// A null row leaves every property unset, including FieldValue, which then stays null.
			if (row!=null) {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The list is created before parsing, so any non-null row yields a non-null
                // FieldValue even without defaults.
                FieldValue = new List<FieldValueInfo>();
                FormID = reader.ReadInt("FormID");
                Name = reader.ReadString("Name");
				// The label joins form and field names, for example "Order" and "Amount" give
				// "Order.Amount". A null part renders as empty.
				DisplayName = string.Format("{0}.{1}", reader.ReadString("FormName"), reader.ReadString("DisplayName"));
				// .Value throws InvalidOperationException if the row's ShowType reads as null.
				ShowType = (FormFieldShowType)reader.ReadInt("ShowType").Value;
				isDetail = reader.ReadInt("isDetail");
                string DefaultValueArray = reader.ReadString("DefaultValueArray");
                if (!String.IsNullOrWhiteSpace(DefaultValueArray))
                {
                    // Starting from empty never blocks the first item, because empty entries are
                    // removed by the split.
                    var previousItem = string.Empty;
                    // Only consecutive repeats are skipped: "a;;b;b;a" gives a, b, a.
                    foreach (var item in DefaultValueArray.Split(new char[] { ';', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        if (item != previousItem)
                        {
                            FieldValue.Add(new FieldValueInfo() { value = item, dispaly = item });
                        }
                        previousItem = item;
                    }
                }
                SortOrder = reader.ReadInt("SortOrder");
                CoObject = reader.ReadString("CoObject");
                FieldType = reader.ReadInt("FieldType");
                FieldID = reader.ReadInt("FieldID");
            }
        }
    }
}
