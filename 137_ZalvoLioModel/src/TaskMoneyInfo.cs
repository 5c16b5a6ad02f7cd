/*
 * Holds one employee's minimum, normal and stretch task amounts, plus the amount completed so far,
 * read from a DataRow as nullable doubles.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 员工销售明细任务表
    /// </summary>
    [Serializable()]
    public class TaskMoneyInfo
    {
        /// <summary>
        /// 下限任务金额
        /// </summary>
        public double? MinTask { get; set; }

        /// <summary>
        /// 正常任务金额
        /// </summary>
        public double? NormalTask { get; set; }

        /// <summary>
        /// 冲刺任务金额
        /// </summary>
        public double? SpurtTask { get; set; }

        /// <summary>
        /// 已完成任务
        /// </summary>
        public double? CurrentReturnedMoney { get; set; }

        public TaskMoneyInfo()
        {

        }

        public TaskMoneyInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // Results are stored as returned, so a null column stays null here rather than
                // becoming 0, and callers must handle null before comparing amounts.
                CurrentReturnedMoney = reader.ReadDouble("CurrentReturnedMoney");
                MinTask = reader.ReadDouble("MinTask");
                NormalTask = reader.ReadDouble("NormalTask");
                SpurtTask = reader.ReadDouble("SpurtTask");
            }
        }
    }
}
