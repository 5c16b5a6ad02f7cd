using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（InspectRevertInfo）
    /// </summary>
    [Serializable]
    public class InspectRevertInfo
    {
        public InspectRevertInfo()
        {
        }

        public InspectRevertInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
