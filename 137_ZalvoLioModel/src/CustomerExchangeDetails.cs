/*
 * A serializable type with no properties; the row constructor creates a field reader for a
 * non-null row and reads no column, so instances carry no data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（CustomerExchangeDetails）
    /// </summary>
    [Serializable]
    public class CustomerExchangeDetails
    {
        public CustomerExchangeDetails()
        {
        }

        public CustomerExchangeDetails(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
