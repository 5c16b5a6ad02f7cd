/*
 * Holds one task-setting scheme as flat nullable fields read from a single row, one column per
 * property with the same name. For each period it keeps a summary-template switch and template ID,
 * and auditing switches for the month, week, quarter and year tasks. Month, week and day also have
 * check switches with check times split into separate number columns. Schedule, sales-target and
 * KPI switches follow. SchemeUserList is not in the row and is filled separately with
 * TaskAssessRangeInfo entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 任务设置方案（计划/总结的模板、审核与提醒设置，适用人员）
    /// </summary>
    [Serializable]
    public class TaskSetSchemeInfo
    {
        public TaskSetSchemeInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property null, the same as the parameterless constructor.
        /// </summary>
        public TaskSetSchemeInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                this.Name = reader.ReadString("Name");
                // Template settings come in pairs of a bool switch and a string ID; the day, week
                // and month IDs end in TemplateId and the year and quarter IDs in TempleteID, so
                // the exact spelling matters when adding or renaming a column.
                this.DaySummaryTemplateId = reader.ReadString("DaySummaryTemplateId");
                this.YearSummaryTemplete = reader.ReadBool("YearSummaryTemplete");
                this.QuarterSummaryTemplete = reader.ReadBool("QuarterSummaryTemplete");
                this.YearSummaryTempleteID = reader.ReadString("YearSummaryTempleteID");
                this.QuarterSummaryTempleteID = reader.ReadString("QuarterSummaryTempleteID");
                this.DaySummaryTemplete = reader.ReadBool("DaySummaryTemplete");
                this.WeekSummaryTemplateId = reader.ReadString("WeekSummaryTemplateId");
                this.WeekSummaryTemplete = reader.ReadBool("WeekSummaryTemplete");
                this.MonthSummaryTemplateId = reader.ReadString("MonthSummaryTemplateId");
                this.MonthSummaryTemplete = reader.ReadBool("MonthSummaryTemplete");
                // Month task settings: an auditing switch, a check switch and a check time split
                // into day, hour and minute, each kept as its own nullable value with no range
                // check.
                this.MonthTaskIsAuditing = reader.ReadBool("MonthTaskIsAuditing");
                this.MonthTaskIsCheck = reader.ReadBool("MonthTaskIsCheck");
                this.MonthTaskCheckDay = reader.ReadInt("MonthTaskCheckDay");
                this.MonthTaskCheckHour = reader.ReadInt("MonthTaskCheckHour");
                this.MonthTaskCheckMinute = reader.ReadInt("MonthTaskCheckMinute");
                // The month summary check adds MonthSummaryCheckMonth before its day, hour and
                // minute, so its time has four parts where the month task check has three.
                this.MonthSummaryIsCheck = reader.ReadBool("MonthSummaryIsCheck");
                this.MonthSummaryCheckMonth = reader.ReadInt("MonthSummaryCheckMonth");
                this.MonthSummaryCheckDay = reader.ReadInt("MonthSummaryCheckDay");
                this.MonthSummaryCheckHour = reader.ReadInt("MonthSummaryCheckHour");
                this.MonthSummaryCheckMinute = reader.ReadInt("MonthSummaryCheckMinute");
                // Week settings repeat the month pattern, and the week summary check has
                // WeekSummaryCheckWeek where the month summary has its month part.
                this.WeekTaskIsAuditing = reader.ReadBool("WeekTaskIsAuditing");
                this.WeekTaskIsCheck = reader.ReadBool("WeekTaskIsCheck");
                this.WeekTaskCheckDay = reader.ReadInt("WeekTaskCheckDay");
                this.WeekTaskCheckHour = reader.ReadInt("WeekTaskCheckHour");
                this.WeekTaskCheckMinute = reader.ReadInt("WeekTaskCheckMinute");
                this.WeekSummaryIsCheck = reader.ReadBool("WeekSummaryIsCheck");
                this.WeekSummaryCheckWeek = reader.ReadInt("WeekSummaryCheckWeek");
                this.WeekSummaryCheckDay = reader.ReadInt("WeekSummaryCheckDay");
                this.WeekSummaryCheckHour = reader.ReadInt("WeekSummaryCheckHour");
                this.WeekSummaryCheckMinute = reader.ReadInt("WeekSummaryCheckMinute");
                // The day summary check has only day, hour and minute parts;
                // DaySummaryCheckIsToday, which belongs with it, is read further down.
                this.DaySummaryIsCheck = reader.ReadBool("DaySummaryIsCheck");
                this.DaySummaryCheckDay = reader.ReadInt("DaySummaryCheckDay");
                this.DaySummaryCheckHour = reader.ReadInt("DaySummaryCheckHour");
                this.DaySummaryCheckMinute = reader.ReadInt("DaySummaryCheckMinute");
                // Quarter and year get only auditing switches here, besides their summary-template
                // pairs above; no check times are read for them.
                this.QuarterTaskIsAuditing = reader.ReadBool("QuarterTaskIsAuditing");
                this.YearTaskIsAuditing = reader.ReadBool("YearTaskIsAuditing");
                // Schedule settings pair an up and a down switch with a day count each, and the
                // counts are kept exactly as read.
                this.ScheduleIsUpAdd = reader.ReadBool("ScheduleIsUpAdd");
                this.ScheduleIsDownAdd = reader.ReadBool("ScheduleIsDownAdd");
                this.ScheduleUpAddDay = reader.ReadInt("ScheduleUpAddDay");
                this.ScheduleDownAddDay = reader.ReadInt("ScheduleDownAddDay");
                this.TaskDefaultSetting = reader.ReadBool("TaskDefaultSetting");
                this.DaySummaryCheckIsToday = reader.ReadBool("DaySummaryCheckIsToday");
                // Sales-target switches cover year, quarter and month, while the KPI switches
                // below cover day, week and month, the same three periods as the KPI lists of
                // TaskAssessTemplateInfo.
                this.YearSalesTarget = reader.ReadBool("YearSalesTarget");
                this.QuarterSalesTarget = reader.ReadBool("QuarterSalesTarget");
                this.MonthSalesTarget = reader.ReadBool("MonthSalesTarget");
                this.IsDayKPI = reader.ReadBool("IsDayKPI");
                this.IsWeekKPI = reader.ReadBool("IsWeekKPI");
                this.IsMonthKPI = reader.ReadBool("IsMonthKPI");
                // ID is read last, but the order has no effect because each column is read on its
                // own.
                this.ID = reader.ReadInt("ID");
            }
        }

        public string Name { get; set; }

        public string DaySummaryTemplateId { get; set; }

        public bool? YearSummaryTemplete { get; set; }

        public bool? QuarterSummaryTemplete { get; set; }

        public string YearSummaryTempleteID { get; set; }

        public string QuarterSummaryTempleteID { get; set; }

        public bool? DaySummaryTemplete { get; set; }

        public string WeekSummaryTemplateId { get; set; }

        public bool? WeekSummaryTemplete { get; set; }

        public string MonthSummaryTemplateId { get; set; }

        public bool? MonthSummaryTemplete { get; set; }

        public bool? MonthTaskIsAuditing { get; set; }

        public bool? MonthTaskIsCheck { get; set; }

        public int? MonthTaskCheckDay { get; set; }

        public int? MonthTaskCheckHour { get; set; }

        public int? MonthTaskCheckMinute { get; set; }

        public bool? MonthSummaryIsCheck { get; set; }

        public int? MonthSummaryCheckMonth { get; set; }

        public int? MonthSummaryCheckDay { get; set; }

        public int? MonthSummaryCheckHour { get; set; }

        public int? MonthSummaryCheckMinute { get; set; }

        public bool? WeekTaskIsAuditing { get; set; }

        public bool? WeekTaskIsCheck { get; set; }

        public int? WeekTaskCheckDay { get; set; }

        public int? WeekTaskCheckHour { get; set; }

        public int? WeekTaskCheckMinute { get; set; }

        public bool? WeekSummaryIsCheck { get; set; }

        public int? WeekSummaryCheckWeek { get; set; }

        public int? WeekSummaryCheckDay { get; set; }

        public int? WeekSummaryCheckHour { get; set; }

        public int? WeekSummaryCheckMinute { get; set; }

        public bool? DaySummaryIsCheck { get; set; }

        public int? DaySummaryCheckDay { get; set; }

        public int? DaySummaryCheckHour { get; set; }

        public int? DaySummaryCheckMinute { get; set; }

        public bool? QuarterTaskIsAuditing { get; set; }

        public bool? YearTaskIsAuditing { get; set; }

        public bool? ScheduleIsUpAdd { get; set; }

        public bool? ScheduleIsDownAdd { get; set; }

        public int? ScheduleUpAddDay { get; set; }

        public int? ScheduleDownAddDay { get; set; }

        public bool? TaskDefaultSetting { get; set; }

        public bool? DaySummaryCheckIsToday { get; set; }

        public bool? YearSalesTarget { get; set; }

        public bool? QuarterSalesTarget { get; set; }

        public bool? MonthSalesTarget { get; set; }

        public bool? IsDayKPI { get; set; }

        public bool? IsWeekKPI { get; set; }

        public bool? IsMonthKPI { get; set; }

        public int? ID { get; set; }

        /// <summary>
        /// Neither constructor sets SchemeUserList, so code that reads it after building from a row
        /// must allow for null.
        /// </summary>
        public List<TaskAssessRangeInfo> SchemeUserList { get; set; }
    }
}

