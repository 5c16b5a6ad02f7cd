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
    /// 实体信息（DeptTurnoverPredictInfo）
    /// </summary>
    [Serializable]
    public class DeptTurnoverPredictInfo
    {
        public DeptTurnoverPredictInfo()
        {
        }

        public DeptTurnoverPredictInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
