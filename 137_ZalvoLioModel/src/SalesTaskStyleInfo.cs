/*
 * An empty serializable entity with no properties; building it from a DataRow, null or not, sets
 * nothing, so both constructors produce identical objects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SalesTaskStyleInfo）
    /// </summary>
    [Serializable]
    public class SalesTaskStyleInfo
    {
        public SalesTaskStyleInfo()
        {
        }

        public SalesTaskStyleInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
