using System;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    /// <summary>
    /// One row per employee in a team schedule summary; each count is null when its column is null.
    /// </summary>
    public class TeamScheduleStatisticsInfo
    {
        #region 属性
        /// <summary>
        /// ScheduleStatistics object for column 'EmployeeName'.
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// ScheduleStatistics object for column 'ScheduleSum'.
        /// </summary>
        public Nullable<Int32> ScheduleSum { get; set; }

        /// <summary>
        /// ScheduleStatistics object for column 'NoResultSum'.
        /// </summary>
        public Nullable<Int32> NoResultSum { get; set; }

        /// <summary>
        /// ScheduleStatistics object for column 'NoCompleteSum'.
        /// </summary>
        public Nullable<Int32> NoCompleteSum { get; set; }

        /// <summary>
        /// ScheduleStatistics object for column 'NoCoInterunitSum'.
        /// </summary>
        public Nullable<Int32> NoCoInterunitSum { get; set; }

        /// <summary>
        /// ScheduleStatistics object for column 'NoCoTaskSum'.
        /// </summary>
        public Nullable<Int32> NoCoTaskSum { get; set; }

        #endregion 属性
        /// <summary>
        /// Column names are matched as written in lower case, and CountTotal feeds ScheduleSum.
        /// </summary>
        public TeamScheduleStatisticsInfo(DataRow row)
        {
            // A null row leaves every count null and EmployeeName unset.
            if (row == null) return;
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            EmployeeName = reader.ReadString("employeename");
            ScheduleSum = reader.ReadInt("CountTotal");
            NoResultSum = reader.ReadInt("noresultcount");
             NoCompleteSum = reader.ReadInt("nofinishcount");
            NoCoInterunitSum = reader.ReadInt("nointerunit");
            NoCoTaskSum = reader.ReadInt("notask");
        }
    }
}
