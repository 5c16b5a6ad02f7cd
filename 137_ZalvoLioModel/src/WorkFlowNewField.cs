using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowNewField）
    /// </summary>
    [Serializable]
    public class WorkFlowNewField
    {
        public WorkFlowNewField()
        {
        }

        public WorkFlowNewField(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
