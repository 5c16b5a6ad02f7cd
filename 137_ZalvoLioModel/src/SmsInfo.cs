/*
 * One SMS message: the row constructor reads the text, receiver ID, mobile and name, the sender
 * name and ID, and the send time, each from a column named like its property. RecevierType,
 * crmBiz, IsTenentMarketSms and the circle member, service and fee-warning objects are never read
 * from the row and stay at their defaults until the caller sets them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SmsInfo）
    /// </summary>
    [Serializable]
    public class SmsInfo
    {
        public SmsInfo()
        {
        }

        /// <summary>
        /// A null row leaves the object as the parameterless constructor would.
        /// </summary>
        public SmsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Content = reader.ReadString("Content");
                this.ReceiverID = reader.ReadString("ReceiverID");
                this.ReceiverMobile = reader.ReadString("ReceiverMobile");
                this.ReceiverName = reader.ReadString("ReceiverName");
                this.SenderName = reader.ReadString("SenderName");
                this.SenderTypeId = reader.ReadString("SenderTypeId");
                // SendTime keeps the nullable result of ReadDateTime, so a message read without a
                // time holds null rather than DateTime.MinValue.
                this.SendTime = reader.ReadDateTime("SendTime");
            }
        }

        public string Content { get; set; }

        public string ReceiverID { get; set; }

        public string ReceiverMobile { get; set; }

        public string ReceiverName { get; set; }

        /// <summary>
        /// RecevierType is a non-nullable enum that is not read from the row, so on a row-built
        /// message it holds the value 0.
        /// </summary>
        public SMSRecevierType RecevierType { get; set; }

        public string SenderName { get; set; }

        public string SenderTypeId { get; set; }

        /// <summary>
        /// 接收人为客户圈成员时的成员信息（替换短信变量用）
        /// </summary>
        public InterunitCircleMemberInfo InterunitCircleMember { get; set; }

        /// <summary>
        /// 接收人为服务处理人时的服务信息（替换短信变量用）
        /// </summary>
        public ServiceInfo ServiceInfo { get; set; }

        /// <summary>
        /// 服务费用提醒的费用信息（替换短信变量用）
        /// </summary>
        public ServiceFeeWarningInfo ServiceFeeWarningInfo { get; set; }

        /// <summary>
        /// 发送短信所在的业务（决定“联系人性别”取联系人还是职员）
        /// </summary>
        public BusinessType crmBiz { get; set; }

        /// <summary>
        /// 是否腾讯营销短信
        /// </summary>
        public bool? IsTenentMarketSms { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime? SendTime { get; set; }
    }
}
