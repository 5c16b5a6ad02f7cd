/*
 * Carries the activity list search conditions as settable properties with no logic of their own.
 * The date limits, classifications and status enums are nullable, so a caller can leave each of
 * them unset. AdvancedConditionList holds any extra conditions.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Search conditions shared by the activity lists (mine, all, to check, received).
    /// </summary>
    [Serializable]
    public class ActivityBaseFilter
    {
        public string ChvKeywords { get; set; }

        /// <summary>
        /// 签收人（026 的活动列表按此筛选）
        /// </summary>
        public string signer { get; set; }

        /// <summary>
        /// 审核人
        /// </summary>
        public string checker { get; set; }

        public string ChvStyle { get; set; }

        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        public int? IntClassification1 { get; set; }

        public int? IntClassification2 { get; set; }

        public string ChvDepartment { get; set; }

        public string ChvInterunitTypeID { get; set; }

        public CheckStateType? ChvStatus { get; set; }

        public SignStateType? ChvSignState { get; set; }

        public string ChvDelFlag { get; set; }

        public string ChvSortField { get; set; }

        public string CreatorName { get; set; }

        public List<AdvancedQueryConditionInfo> AdvancedConditionList { get; set; }

        /// <summary>
        /// The constructor sets nothing, so every string property and the condition list start as
        /// null.
        /// </summary>
        public ActivityBaseFilter()
        {
        }
    }
}
