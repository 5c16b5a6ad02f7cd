/*
 * Carries schedule search criteria as plain settable properties with no logic of its own, on top
 * of the inherited FilterBaseWithPager members.
 */
using System;
using System.Linq.Expressions;

namespace ZalvoLio.Model
{
    public class ScheduleFilter : FilterBaseWithPager
    {
        public CrmBizObjectType? ObjectB { get; set; }
        public string ObjectBTypeID { get; set; }
        public string Keywords { get; set; }
        public string DepartmentTypeId { get; set; }
        /// <summary>
        /// BeginDate/EndDate and the create-date pair below are separate bounds; nothing here
        /// checks that the lower one comes first.
        /// </summary>
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime? MinCreateDate { get; set; }
        public DateTime? MaxCreateDate { get; set; }
        public string CoInterunitName { get; set; }
        public string CreatorName { get; set; }
        public int? GroupID { get; set; }
        public int? QueryRange { get; set; }
        public bool? IsOpen { get; set; }
        public TaskCompleteStateType? CompleteState { get; set; }
        /// <summary>
        /// Unlike ObjectB, CoObjectType is not nullable, so an unset filter holds the enum's zero
        /// value instead of null.
        /// </summary>
        public CrmBizObjectType CoObjectType { get; set; }
        public string CoObjectTypeId { get; set; }
        public bool? IncludeRoutineWork { get; set; }
        public int? ScheduleLevel { get; set; }
        /// <summary>
        /// Sort settings are kept as raw strings with no checking.
        /// </summary>
        public string SortColumn { get; set; }
        public string SortOrder { get; set; }
        /// <summary>
        /// 活动类型
        /// </summary>
        public int? ScheduleType { get; set; }
        /// <summary>
        /// 隶属群体
        /// </summary>
        public ScheduleViewRangeType? ScheduleRange { get; set; }


    }
}
