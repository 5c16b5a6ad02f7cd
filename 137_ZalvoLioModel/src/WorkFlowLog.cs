/*
 * An entity type with no properties. Both constructors leave the instance without any state,
 * whether or not a row is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowLog）
    /// </summary>
    [Serializable]
    public class WorkFlowLog
    {
        public WorkFlowLog()
        {
        }

        public WorkFlowLog(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
