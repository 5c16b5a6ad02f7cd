/*
 * Bundles the criteria for a contact list query. Every member is a reference or a nullable, so an
 * unset criterion is null, and the query code decides how to treat it. It holds no logic, and
 * AdvancedConditionList carries extra conditions as a list.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（LinkManSearchFilter）
    /// </summary>
    [Serializable]
    public class LinkManSearchFilter
    {
        public List<AdvancedQueryConditionInfo> AdvancedConditionList { get; set; }

        public int? Classification1 { get; set; }

        public string CreatorTypeID { get; set; }

        /// <summary>
        /// The lower and upper date limits are both nullable, so either side can be set alone.
        /// </summary>
        public DateTime? DateLowerLimit { get; set; }

        public DateTime? DateUpperLimit { get; set; }

        public string DelFlag { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// ExcludeTypeIDs is a single string, not a list, so several IDs have to be packed into it
        /// in the form the query expects.
        /// </summary>
        public string ExcludeTypeIDs { get; set; }

        public int? Inactive { get; set; }

        public string InterunitClassification1 { get; set; }

        public string InterunitClassification2 { get; set; }

        public string InterunitClassification3 { get; set; }

        public string InterunitClassification4 { get; set; }

        public string InterunitStyle { get; set; }

        public string InterunitTypeID { get; set; }

        public string Keywords { get; set; }

        public string Sex { get; set; }
    }
}
