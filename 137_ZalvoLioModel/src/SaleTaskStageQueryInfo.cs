/*
 * A serializable row type with no properties. Either constructor yields an instance with nothing
 * set, and a null row is accepted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SaleTaskStageQueryInfo）
    /// </summary>
    [Serializable]
    public class SaleTaskStageQueryInfo
    {
        public SaleTaskStageQueryInfo()
        {
        }

        public SaleTaskStageQueryInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
