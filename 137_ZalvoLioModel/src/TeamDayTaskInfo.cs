using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    public class TeamDayTaskInfo:MyTaskBaseInfo
    {
        #region 属性
        /// <summary>
        /// TeamTaskCompleteDxl object for column 'ScheduleSum'.
        /// </summary>
        public Nullable<Int32> ScheduleSum { get; set; }

        /// <summary>
        /// TeamTaskCompleteDxl object for column 'SummaryCreateDate'.
        /// </summary>
        public Nullable<DateTime> SummaryCreateDate { get; set; }

        /// <summary>
        /// TeamTaskCompleteDxl object for column 'SummaryContentLen'.
        /// </summary>
        public Nullable<Int32> SummaryContentLen { get; set; }

        /// <summary>
        /// TeamTaskCompleteDxl object for column 'SummaryID'.
        /// </summary>
        public Nullable<Int32> SummaryID { get; set; }

        #endregion 属性
        public TeamDayTaskInfo() { }
        /// <summary>
        /// The base constructor runs first; when row is null it returns before reading the summary
        /// columns.
        /// </summary>
        public TeamDayTaskInfo(DataRow row):base(row)
        {
            if (row == null) return;
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            ScheduleSum = reader.ReadInt("ScheduleSum");
            SummaryCreateDate = reader.ReadDateTime("SummaryCreateDate");
            SummaryContentLen = reader.ReadInt("SummaryContentLen");
            // KPIScore, declared on the base type, is overwritten here from the Score column.
            KPIScore = reader.ReadDecimal("Score");
            SummaryID = reader.ReadInt("SummaryID");
        }
    }
}
