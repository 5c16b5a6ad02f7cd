/*
 * Carries paged query criteria for operating charts. These are a style type ID, the current user,
 * a report type, a date range kind, and nullable start and end dates for the current, previous,
 * month and quarter periods.
 */
using System;
using System.ComponentModel.DataAnnotations;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    public class OperateChartFilter : FilterBaseWithPager
    {
        public string StyleTypeId { get; set; } 

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public DateTime? PreviousStartDate { get; set; }

        public DateTime? PreviousEndDate { get; set; }
        public DateTime? MonthEndDate { get; set; }
        public DateTime? MonthStartDate { get; set; }
        public DateTime? QuarterStartDate { get; set; }
        public DateTime? QuarterEndDate { get; set; }
        public string CurrentUser { get; set; }
        public OperateReportType ReportType { get; set; }
        public ChartDateRange DateRange { get; set; }       
    }
}
