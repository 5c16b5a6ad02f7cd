/*
 * Collects the criteria and paging values for a task list query. It holds no logic, and the query
 * code that reads it decides which members apply.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（MyTaskFilter）
    /// </summary>
    [Serializable]
    public class MyTaskFilter
    {
        /// <summary>
        /// ClassID, ReportType, PageIndex and PageSize are plain ints, so unset means 0 rather than
        /// null, unlike the nullable criteria around them.
        /// </summary>
        public int ClassID { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeIds { get; set; }

        public TaskDelegationType? DelegationType { get; set; }

        public string DepartmentTypeId { get; set; }

        public DateTime? EndCreateDate { get; set; }

        public string ExcutorName { get; set; }

        public int? GroupID { get; set; }

        public string Keywords { get; set; }

        public CrmBizObjectType ObjectA { get; set; }

        public string ObjectATypeId { get; set; }

        public int ReportType { get; set; }

        public DateTime? StartCreateDate { get; set; }

        public TaskCompleteStateType? Status { get; set; }

        public int? TaskStyle { get; set; }

        public string excelueds { get; set; }

        public CheckActionType? CheckOpinion { get; set; }

        public SignActionType? SignOpinion { get; set; }

        public string ExcutorTypeID { get; set; }

        public bool IsEssenceCRM { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }

        /// <summary>
        /// TotalCount is a settable int beside the paging values, and nothing in this class fills
        /// it.
        /// </summary>
        public int TotalCount { get; set; }

        public bool? IsSpecial { get; set; }

        /// <summary>
        /// ObjectB is nullable while ObjectA is not, so only the B object pair has an unset state.
        /// </summary>
        public CrmBizObjectType? ObjectB { get; set; }

        public string ObjectBTypeID { get; set; }
    }
}
