/*
 * Carries the filter and sort settings for a log statistics query. These include an employee,
 * keyword and department text, a date range, dLowerSum and dUpperSum, an optional action and
 * business object type, and a report mode flag. It has no behaviour; every member is an
 * auto-property.
 */
using System;

namespace ZalvoLio.Model
{
    public class LogInfoAnalysis
    {
        /// <summary>
        /// 业务上为报表统计模式 逻辑上是按部门统计
        /// </summary>
        public int ReportFlag { get; set; }
        public string szEmployeeTypeID { get; set; }
        public string chvKeywords { get; set; }
        public string chvDepartment { get; set; }
        public string nStyle { get; set; }
        /// <summary>
        /// StartDate and EndDate are not nullable, so an unset value is DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int dLowerSum { get; set; }
        public int dUpperSum { get; set; }
        public LogAction? LogAction { get; set; }
        /// <summary>
        /// null 表示统计所有类型数据
        /// </summary>
        public CrmBizObjectType? CoObject { get; set; }
        /// <summary>
        /// order by 字段，有默认值
        /// </summary>
        public string DataSort { get; set; }

    }
}
