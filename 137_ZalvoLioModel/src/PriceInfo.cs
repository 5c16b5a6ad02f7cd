/*
 * Compact quotation entity: type ID, serial number, subject, creator name, creation date and
 * counterparty name. The row constructor reads these six columns by name, and a null row leaves
 * them all null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（PriceInfo）
    /// </summary>
    [Serializable]
    public class PriceInfo
    {
        public PriceInfo()
        {
        }

        public PriceInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                // TypeID is the only identifier carried; there is no numeric ID property.
                this.TypeID = reader.ReadString("TypeID");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Subject = reader.ReadString("Subject");
                this.CreatorName = reader.ReadString("CreatorName");
                // CreateDate here is a nullable DateTime, whereas PriceDetail keeps its CreateDate
                // as a string.
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.InterunitName = reader.ReadString("InterunitName");
            }
        }

        public string TypeID { get; set; }

        public string SerialNumber { get; set; }

        public string Subject { get; set; }

        public string CreatorName { get; set; }

        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string InterunitName { get; set; }
    }
}
