/*
 * A serializable type with no properties; either constructor gives an empty object, and passing a
 * null DataRow is allowed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（TurnoverStatisticsInfo）
    /// </summary>
    [Serializable]
    public class TurnoverStatisticsInfo
    {
        public TurnoverStatisticsInfo()
        {
        }

        public TurnoverStatisticsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
