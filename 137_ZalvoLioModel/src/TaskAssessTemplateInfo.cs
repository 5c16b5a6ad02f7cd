/*
 * An assessment template read from a row, holding its name, score mode and day, week and month
 * percentages. The three KPI item lists are not read from the row and stay null until the caller
 * fills them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（TaskAssessTemplateInfo）
    /// </summary>
    [Serializable]
    public class TaskAssessTemplateInfo
    {
        public TaskAssessTemplateInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property null, as the parameterless constructor does.
        /// </summary>
        public TaskAssessTemplateInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // Each ReadFloat result is kept nullable, so one period's percentage can be
                // missing while the others are present.
                this.DayPercentage = reader.ReadFloat("DayPercentage");
                this.ID = reader.ReadInt("ID");
                this.Name = reader.ReadString("Name");
                this.ScoreModeTypeName = reader.ReadString("ScoreModeTypeName");
                this.WeekPercentage = reader.ReadFloat("WeekPercentage");
                this.MonthPercentage = reader.ReadFloat("MonthPercentage");
            }
        }

        public List<TaskAssessKPIItemInfo> DayKPIList { get; set; }

        public float? DayPercentage { get; set; }

        public int? ID { get; set; }

        public string Name { get; set; }

        public string ScoreModeTypeName { get; set; }

        public List<TaskAssessKPIItemInfo> WeekKPIList { get; set; }

        public float? WeekPercentage { get; set; }

        public List<TaskAssessKPIItemInfo> MonthKPIList { get; set; }

        public float? MonthPercentage { get; set; }
    }
}
