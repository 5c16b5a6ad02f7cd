/*
 * Criteria for a sales-task list query: keywords, creator, executor and assistor names,
 * department, interunit and link-man filters, date and stage spans, bonus bounds, style and sort
 * field, plus a list of advanced conditions; the members are plain settable properties with no
 * checks.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SalesTaskFilter）
    /// </summary>
    [Serializable]
    public class SalesTaskFilter
    {
        /// <summary>
        /// The class never creates this list, so it is null until a caller assigns one.
        /// </summary>
        public List<AdvancedQueryConditionInfo> AdvancedConditionList { get; set; }

        public string ChvAssistorName { get; set; }

        public string ChvCommodityTypeID { get; set; }

        public string ChvCreatorName { get; set; }

        public string ChvDepartment { get; set; }

        public string ChvEmployeeTypeID { get; set; }

        public string ChvExcutorName { get; set; }

        public string ChvSortField { get; set; }

        public string ChvStyle { get; set; }

        /// <summary>
        /// The start, end and stage dates are strings, not DateTime, so no date format is enforced
        /// on them here.
        /// </summary>
        public string DtmEndDate { get; set; }

        public string DtmStageBegin { get; set; }

        public string DtmStageEnd { get; set; }

        public string DtmStartDate { get; set; }

        public int? ExceedStateType { get; set; }

        public int? IntClassification1 { get; set; }

        public string IntEndBonus { get; set; }

        public int? IntInterunitClassification1 { get; set; }

        public int? IntInterunitClassification2 { get; set; }

        public int? IntInterunitClassification3 { get; set; }

        public int? IntInterunitClassification4 { get; set; }

        public int? IntStartBonus { get; set; }

        public string InterunitExpField1 { get; set; }

        public string InterunitExpField2 { get; set; }

        public string InterunitExpField3 { get; set; }

        public string InterunitStyle { get; set; }

        public string Keywords { get; set; }

        /// <summary>
        /// ObjectA is a non-nullable enum and holds the enum's zero value when unset, whereas
        /// ObjectB below is nullable.
        /// </summary>
        public CrmBizObjectType ObjectA { get; set; }

        public string ObjectATypeId { get; set; }

        public string SzInterunitTypeID { get; set; }

        public string SzLinkManTypeID { get; set; }

        public string excelueds { get; set; }

        // 以下供 096 的跟单列表查询（SalesTaskManagerDAL）使用
        public CrmBizObjectType? ObjectB { get; set; }

        public string ObjectBTypeID { get; set; }

        public string ProductStyle { get; set; }

        public int? SuccessSaleTask { get; set; }

        public CheckStateType? CheckStateType { get; set; }

        /// <summary>
        /// isMobile, isWeiXinMessageTo and isAttention are plain ints, so an unset filter carries 0
        /// in each.
        /// </summary>
        public int isMobile { get; set; }

        public int isWeiXinMessageTo { get; set; }

        public int isAttention { get; set; }
    }
}
