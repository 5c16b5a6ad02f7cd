namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作汇报类型
    /// </summary>
    public enum TaskInspectionReportType
    {
        /// <summary>
        /// 日工作汇报
        /// </summary>
        DayReport = 0,
        /// <summary>
        /// 周工作汇报
        /// </summary>
        WeekReport = 1,
        /// <summary>
        /// 月工作汇报
        /// </summary>
        MonthReport = 2,
    }

    /// <summary>
    /// 工作汇报排列方式
    /// </summary>
    public enum TaskInspectionReportDisplayType
    {
        /// <summary>
        /// 员工列
        /// </summary>
        EmployeeColunm = 0,
        /// <summary>
        /// 员工行
        /// </summary>
        EmployeeRow = 1,
        ReportAndActivity,
    }

    /// <summary>
    /// This enum starts at 1 and runs Month, Day, Week. TaskInspectionReportType starts at 0 and
    /// runs Day, Week, Month. Casting between the two mixes up periods; Day becomes WeekReport, for
    /// example.
    /// </summary>
    public enum TaskAssessType
    {
        /// <summary>
        /// 月
        /// </summary>
        Month = 1,
        /// <summary>
        /// 日
        /// </summary>
        Day = 2,
        /// <summary>
        /// 周
        /// </summary>
        Week = 3,
        // 以下名称供 116/123 的业务与数据访问层使用（在上面的成员之后编号）
        出勤 = 4,
        任务 = 5,
        WeekKPIType = 6,
        DayKPIType = 7,
        日 = 8,
        周 = 9,
        DayAssess = 10,
        WeekAssess = 11,
        // 以下名称供 057 的考核评分数据访问层使用（考核项 001001/001002/001003）
        NormalTask0 = 12,
        AppraisalTask = 13,
        WorkingTask = 14,
    }
}
