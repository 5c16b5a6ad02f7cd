using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
	/// <summary>
	/// 服务过滤器
	/// </summary>
	[Serializable]
	public class ServiceFilter : FilterBaseWithPager
	{
		/// <summary>
		/// 搜索关键字
		/// </summary>
		public String Key { get; set; }

		/// <summary>
		/// 收费方式
		/// </summary>
		public String FeeType { get; set; }

		/// <summary>
		/// 服务类型
		/// </summary>
		public String SeviceType { get; set; }

		/// <summary>
		/// 对方单位
		/// </summary>
		public String Interunit { get; set; }

		/// <summary>
		/// 处理状态
		/// </summary>
		public String ProcessState { get; set; }
		/// <summary>
		/// 产品
		/// </summary>
		public string ServiceProduct { get; set; }
		/// <summary>
		/// 客户
		/// </summary>
		public string ServiceInterunit { get; set; }

		/// <summary>
		///负责人
		/// </summary>
		public string OperateEmployee { get; set; }

		/// <summary>
		/// 协助
		/// </summary>
		public string CoEmployee { get; set; }
		/// <summary>
		/// 接收时间--左
		/// </summary>
		public DateTime? StartCreateTime { get; set; }

		/// <summary>
		/// 接收时间--右
		/// </summary>
		public DateTime? EndCreateTime { get; set; }

		/// <summary>
		/// 业务时间--左
		/// </summary>
		public DateTime? StartRequestTime { get; set; }

		/// <summary>
		/// 业务时间--右
		/// </summary>
		public DateTime? EndRequestTime { get; set; }
		/// <summary>
		 /// 服务类型
		 /// </summary>
		public String Style { get; set; }
		/// <summary>
		/// Customer-type filter. It is kept apart from Style, which filters on service type.
		/// </summary>
		public string InterunitStyle { get; set; }
		/// <summary>
		/// 创建人
		/// </summary>
		public String CreatorName { get; set; }
		/// <summary>
		/// 排序字段
		/// </summary>
		public string SortField { get; set; }
		/// <summary>
		/// 协办部门对应客户类型（个人或单位或停单位）
		/// </summary>
		public CrmBizObjectType CoObjectType { get; set; }
		/// <summary>
		/// 协办部门对应的客户ID
		/// </summary>
		public string CoObjectTypeId { get; set; }

		/// <summary>
		/// 跨部门提交到的对象类型
		/// </summary>
		public CrmBizObjectType? ObjectB { get; set; }

		/// <summary>
		/// 跨部门提交到对象的ID
		/// </summary>
		public string ObjectBTypeID { get; set; }

		/// <summary>
		/// Department filter, held as a string like the other id and name filters.
		/// </summary>
		public string Department { get; set; }

		/// <summary>
		/// Non-nullable, so an unset filter arrives as 0 rather than null. Code reading it cannot
		/// tell "not given" from an explicit 0.
		/// </summary>
		public int FlowFlag { get; set; }

		/// <summary>
		/// Paired with FlowFlag; null or empty here is the only way to leave it unset.
		/// </summary>
		public string FlowStatus { get; set; }

		/// <summary>
		/// 客户质量
		/// </summary>
		public int? Quality { get; set; }
		/// <summary>
		/// 服务产品继承产品的类型
		/// </summary>
		public string ProductStyle { get; set; }
		/// <summary>
		/// 服务过程达到的状态（查询反馈周期超期）
		/// </summary>
		public string ServiceProecssState { get; set; }
		/// <summary>
		/// 是否是服务经办人
		/// </summary>
		public bool? IsMySelf { get; set; }

        /// <summary>
        /// 高级查询条件
        /// </summary>
        public List<AdvancedQueryConditionInfo> AdvancedConditionList { get; set; }
	}
}
