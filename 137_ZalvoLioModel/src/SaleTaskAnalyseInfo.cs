using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SaleTaskAnalyseInfo）
    /// </summary>
    [Serializable]
    public class SaleTaskAnalyseInfo
    {
        public SaleTaskAnalyseInfo()
        {
        }

        public SaleTaskAnalyseInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
