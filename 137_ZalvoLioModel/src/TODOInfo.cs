using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（TODOInfo）
    /// </summary>
    [Serializable]
    public class TODOInfo
    {
        public TODOInfo()
        {
        }

        public TODOInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }

        public CrmBizObjectType ObjectType { get; set; }

        public string TypeID { get; set; }

        public string Content { get; set; }
    }
}
