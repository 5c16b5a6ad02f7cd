/*
 * Entity for one money-collection log entry. It is built from a DataRow with four columns: sale
 * register id, creator id, description and amount. A null row leaves all fields null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（GatherMoneyLogInfo）
    /// </summary>
    [Serializable]
    public class GatherMoneyLogInfo
    {
        public GatherMoneyLogInfo()
        {
        }

        public GatherMoneyLogInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CoSaleRegisterTypeID = reader.ReadString("CoSaleRegisterTypeID");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Description = reader.ReadString("Description");
                this.nGetMoney = reader.ReadDecimal("nGetMoney");
            }
        }

        public string CoSaleRegisterTypeID { get; set; }

        public string CreatorTypeID { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// nGetMoney is nullable, so a missing amount and an amount of zero remain different
        /// values.
        /// </summary>
        public decimal? nGetMoney { get; set; }
    }
}
