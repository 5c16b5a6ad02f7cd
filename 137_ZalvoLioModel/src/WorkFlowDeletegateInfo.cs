/*
 * An entity type with no properties. Both the parameterless and the DataRow constructor yield an
 * instance without any state, whether or not a row is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowDeletegateInfo）
    /// </summary>
    [Serializable]
    public class WorkFlowDeletegateInfo
    {
        public WorkFlowDeletegateInfo()
        {
        }

        public WorkFlowDeletegateInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
