/*
 * A serializable row type with no properties. An instance from either constructor holds no values,
 * and the row constructor accepts a null row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SaleTaskProductStatisticsInfo）
    /// </summary>
    [Serializable]
    public class SaleTaskProductStatisticsInfo
    {
        public SaleTaskProductStatisticsInfo()
        {
        }

        public SaleTaskProductStatisticsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
