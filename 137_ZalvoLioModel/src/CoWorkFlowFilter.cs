/*
 * Holds paged search conditions for picking workflows to relate to an object; it has no logic of
 * its own.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 关联流程选择列表的查询条件（对象 A 关联对象 B，排除已关联的流程）
    /// </summary>
    public class CoWorkFlowFilter : FilterBaseWithPager
    {
        /// <summary>
        /// ObjectA is a non-nullable enum and so always has a value, while ObjectB may be left
        /// null.
        /// </summary>
        public CrmBizObjectType ObjectA { get; set; }

        public string ObjectATypeID { get; set; }

        public CrmBizObjectType? ObjectB { get; set; }

        public string ObjectBTypeID { get; set; }

        public string Excelueds { get; set; }

        public DateTime? BeginDate { get; set; }

        public DateTime? EndDate { get; set; }

        public string CoInterunitID { get; set; }

        public string DepartmentTypeId { get; set; }

        public int? FlowId { get; set; }
    }
}
