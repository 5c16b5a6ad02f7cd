/*
 * Extends the reminder message with the service, customer, reminder type, subject and state it
 * belongs to. The row constructor passes the same row to the base constructor first, then reads
 * the five added columns.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务提醒：提醒消息加上所属服务、客户和提醒主题
    /// </summary>
    [Serializable]
    public class ServiceRemindMessageInfo : RemindMessageInfo
    {
        public ServiceRemindMessageInfo()
        {
        }

        public ServiceRemindMessageInfo(DataRow dr)
            : base(dr)
        {
            // A null row skips only the added columns; base(dr) has already been called with that
            // row.
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.RemindTypeID = reader.ReadString("RemindTypeID");
                this.ServiceTypeID = reader.ReadString("ServiceTypeID");
                this.CoInterunitTypeID = reader.ReadString("CoInterunitTypeID");
                this.RemindSubject = reader.ReadString("RemindSubject");
                // State stays nullable, so a row without a state value keeps null instead of 0.
                this.State = reader.ReadInt("State");
            }
        }

        /// <summary>
        /// 提醒编号（为空表示新提醒）
        /// </summary>
        public string RemindTypeID { get; set; }

        /// <summary>
        /// 服务编号
        /// </summary>
        public string ServiceTypeID { get; set; }

        /// <summary>
        /// 相关客户编号
        /// </summary>
        public string CoInterunitTypeID { get; set; }

        /// <summary>
        /// 提醒主题
        /// </summary>
        public string RemindSubject { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public int? State { get; set; }
    }
}
