using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
	/// <summary>
	/// Every value is nullable so an empty column stays null instead of falling back to zero or
	/// false.
	/// </summary>
	public class CustomReportFieldInfo
	{

		public int? ID { get; set; }

		/// <summary>
		/// 通用属性
		/// 
		/// 经预览发现，该字段是列显示的字段名，列固定显示在表格第二行第一格
		/// 现在定义
		/// 1--新建日期
		/// 2--年
		/// 3--季度
		/// 4--月
		/// 5--星期
		/// 6--日
		/// </summary>
		public string ShowName { get; set; }

		public int? FormID { get; set; }

		public string FormName { get; set; }
        /// <summary>
        /// 显示类型
        /// </summary>
		public int? ShowType { get; set; }

        /// <summary>
        /// 
        /// 类型
        /// 0-dbfield字段  
        /// 1-计算字段  
        /// 2-已有计算字段  
        /// 3-统计字段
        /// </summary>
		public int? Attribute { get; set; }

        /// <summary>
        /// 报表显示名称
        /// </summary>
		public string ReportDisplayName { get; set; }

		/// <summary>
		/// 横向是否合计
		/// </summary>
        public bool? ColSumFlag { get; set; }

		/// <summary>
		/// 纵向是否合计
		/// </summary>
        public bool? RowSumFlag { get; set; }

		/// <summary>
		/// 横向是否小计
		/// </summary>
        public bool? ColSubTotal { get; set; }

		/// <summary>
		/// 横向小计字段
		/// </summary>
		public string ColSubTotalField { get; set; }

		/// <summary>
		/// 纵向是否小计
		/// </summary>
        public bool? RowSubTotal { get; set; }

		/// <summary>
		/// 纵向小计字段
		/// </summary>
		public string RowSubTotalField { get; set; }

		/// <summary>
		/// 报表字段
		/// </summary>
		public string FieldName{get;set;}

        /// <summary>
        /// 是否来自明细数据
        /// </summary>
		public bool? IsDetail { get; set; }
		/// <summary>
		/// Set from the TablePrefix column as an integer; nothing here restricts its range.
		/// </summary>
		public int? TablePrefix { get; set; }

		/// <summary>
		/// 统计公式 
		/// </summary>
		public string Expression { get; set; }

		/// <summary>
		/// Leaves every property null.
		/// </summary>
		public CustomReportFieldInfo()
		{

		}
        /// <summary>
        /// 可用字段实体赋值
        /// 可以直接给CustomFieldInfo的实体列赋值
        /// </summary>
        /// <param name="row"></param>
		public CustomReportFieldInfo(DataRow row)
		{
			if (row != null)
			{
				ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
				this.ID = dr.ReadInt("ID");

				this.ShowName = dr.ReadString("ShowName");

				this.FormID = dr.ReadInt("FormID");

                this.ShowType = dr.ReadInt("ShowType");

				this.FormName = dr.ReadString("FormName");

				this.Expression = dr.ReadString("Expression");

				this.Attribute = dr.ReadInt("Attribute");

				this.ReportDisplayName = dr.ReadString("ReportDisplayName");

				this.RowSumFlag = dr.ReadBool("RowSumFlag");

				this.ColSumFlag = dr.ReadBool("ColSumFlag");

				this.ColSubTotal = dr.ReadBool("ColSubTotal");

				this.ColSubTotalField = dr.ReadString("ColSubTotalField");

				this.RowSubTotal = dr.ReadBool("RowSubTotal");

				this.RowSubTotalField = dr.ReadString("RowSubTotalField");
				this.FieldName = dr.ReadString("FieldName");
                // The column is read as isDetail in lower camel case, unlike the other column
                // names; the reader's case handling decides whether this matches.
                this.IsDetail = dr.ReadBool("isDetail");
                this.TablePrefix = dr.ReadInt("TablePrefix");
			}
		}
	}
}
