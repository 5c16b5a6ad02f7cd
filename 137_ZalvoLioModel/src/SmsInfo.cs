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
            }
        }

        public string Content { get; set; }

        public string ReceiverID { get; set; }

        public string ReceiverMobile { get; set; }

        public string ReceiverName { get; set; }

        public SMSRecevierType RecevierType { get; set; }

        public string SenderName { get; set; }

        public string SenderTypeId { get; set; }
    }
}
