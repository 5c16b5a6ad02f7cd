/*
 * Builds one KPI score row from a DataRow through an ISqlDbFieldReader. Each non-nullable numeric
 * or date property has a fallback, so a null column gives a fixed value, and Score is the only
 * nullable property.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 员工在一段时间内的考核评分明细的一行（spCRM_getEmployeeKpiScoreInfo）：考核方案、来源、目标日期、任务类型和得分
    /// </summary>
    [Serializable]
    public class KPIScoreDetailInfo
    {
        public KPIScoreDetailInfo()
        {
        }

        public KPIScoreDetailInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.KPITypeID = reader.ReadString("KPITypeID");
                this.KPIName = reader.ReadString("KPIName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                // A null KPISourceType becomes 0, and a null TaskType becomes (TaskType)0; any int
                // is cast as it stands.
                this.KPISourceType = reader.ReadInt("KPISourceType") ?? 0;
                this.TaskType = (TaskType)(reader.ReadInt("TaskType") ?? 0);
                // A null TargetDate becomes DateTime.MinValue, so callers must treat that value as
                // no date.
                this.TargetDate = reader.ReadDateTime("TargetDate") ?? DateTime.MinValue;
                // Score keeps null, which tells a missing score apart from a score of zero.
                this.Score = reader.ReadDecimal("Score");
            }
        }

        /// <summary>考核方案</summary>
        public string KPITypeID { get; set; }

        public string KPIName { get; set; }

        /// <summary>被考核人（任务创建人）</summary>
        public string CreatorTypeID { get; set; }

        /// <summary>考核来源（TaskAssessType 的值）</summary>
        public int KPISourceType { get; set; }

        public TaskType TaskType { get; set; }

        public DateTime TargetDate { get; set; }

        public decimal? Score { get; set; }
    }
}
