using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 日程安排高级查询
    /// </summary>
    public class CoScheduleAnalyzeFilter
    {
        /// <summary>
        /// 关键字，搜索 服务主题 或 服务内容
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 隶属部门名称
        /// </summary>
        public string Department { get; set; }
        
        /// <summary>
        /// 任务开始时间
        /// </summary>
        public DateTime? BeginDate { get; set; }

        /// <summary>
        /// 任务结束时间
        /// </summary>
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// 协作客户
        /// </summary>
        public string CoInterunitName { get; set; }

        /// <summary>
        /// 主办人
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 执行状况
        /// </summary>
        public TaskCompleteStateType? CompleteState { get; set; }

        /// <summary>
        /// 是否包含了协作客户信息
        /// </summary>
        public bool IsHasCoInter { get; set; }

        /// <summary>
        /// 员工类型：成员，主管，助理等
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 排序字段，格式：字段名+空格+顺序（参考：BeginDate desc）
        /// </summary>
        public string SortField { get; set; }
    }
}
