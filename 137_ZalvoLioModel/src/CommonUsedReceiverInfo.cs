using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CommonUsedReceiverInfo）
    /// </summary>
    [Serializable]
    public class CommonUsedReceiverInfo
    {
        public CommonUsedReceiverInfo()
        {
        }

        public CommonUsedReceiverInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.ReceiverTypeID = reader.ReadString("ReceiverTypeID");
            }
        }

        public string CreatorTypeID { get; set; }

        public string ReceiverTypeID { get; set; }
    }
}
