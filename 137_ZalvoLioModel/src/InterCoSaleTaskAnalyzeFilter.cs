/*
 * Query conditions that mix task, customer, product and contact criteria, a bonus range and
 * advanced-query conditions. Every property is nullable, so an unset one stays null.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（InterCoSaleTaskAnalyzeFilter）
    /// </summary>
    [Serializable]
    public class InterCoSaleTaskAnalyzeFilter
    {
        public string AssistorName { get; set; }

        public string CreatorName { get; set; }

        /// <summary>
        /// Starts null; a caller adds AdvancedQueryConditionInfo items for criteria beyond the
        /// fixed properties.
        /// </summary>
        public List<AdvancedQueryConditionInfo> CustormCondition { get; set; }

        /// <summary>
        /// EndBonus and StartBonus form a range. Both are optional and are not checked against each
        /// other here.
        /// </summary>
        public int? EndBonus { get; set; }

        public string ExcutorName { get; set; }

        public bool? HasCoInterunit { get; set; }

        public int? InterunitClassification1 { get; set; }

        public int? InterunitClassification2 { get; set; }

        public int? InterunitClassification3 { get; set; }

        public int? InterunitClassification4 { get; set; }

        public string InterunitExpField1 { get; set; }

        public string InterunitExpField2 { get; set; }

        public string InterunitExpField3 { get; set; }

        public string InterunitStyle { get; set; }

        public string InterunitTypeID { get; set; }

        public string Keywords { get; set; }

        public string LinkManTypeID { get; set; }

        public string ProductTypeId { get; set; }

        /// <summary>
        /// StageBeginDate/StageEndDate and TaskBeginCreateDate/TaskEndCreateDate are two separate
        /// date ranges, each nullable at both ends.
        /// </summary>
        public DateTime? StageBeginDate { get; set; }

        public DateTime? StageEndDate { get; set; }

        public int? StartBonus { get; set; }

        public DateTime? TaskBeginCreateDate { get; set; }

        public string TaskDepartment { get; set; }

        public DateTime? TaskEndCreateDate { get; set; }

        public int? TaskState { get; set; }

        public string TaskStyle { get; set; }

        public string ProductStyle { get; set; }
    }
}
