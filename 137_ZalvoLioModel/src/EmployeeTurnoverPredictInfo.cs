/*
 * Entity with no properties. It can be built empty or from a DataRow, and a null row is skipped,
 * which leaves the object as the empty constructor makes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（EmployeeTurnoverPredictInfo）
    /// </summary>
    [Serializable]
    public class EmployeeTurnoverPredictInfo
    {
        public EmployeeTurnoverPredictInfo()
        {
        }

        public EmployeeTurnoverPredictInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
