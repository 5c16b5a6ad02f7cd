/*
 * Pairs a creator with a receiver, read from a DataRow through an ISqlDbFieldReader or built
 * empty; a null row leaves every property null.
 */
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
                // IsGroup keeps the nullable read, so a null column gives null rather than false.
                this.IsGroup = reader.ReadBool("IsGroup");
            }
        }

        public string CreatorTypeID { get; set; }

        public string ReceiverTypeID { get; set; }

        /// <summary>
        /// 接收者是否为群组
        /// </summary>
        public bool? IsGroup { get; set; }
    }
}
