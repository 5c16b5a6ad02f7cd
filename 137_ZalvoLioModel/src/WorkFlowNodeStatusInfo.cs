using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowNodeStatusInfo）
    /// </summary>
    [Serializable]
    public class WorkFlowNodeStatusInfo
    {
        public WorkFlowNodeStatusInfo()
        {
        }

        public WorkFlowNodeStatusInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }

        public List<WorkFlowNodeDetailInfo> NodeDetailSign { get; set; }

        public List<WorkFlowNodeDetailInfo> NodeDetailWrite { get; set; }
    }
}
