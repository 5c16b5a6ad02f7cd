/*
 * Has no properties; both constructors leave the object empty, and the DataRow one reads no
 * column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（InspectNoticeInfo）
    /// </summary>
    [Serializable]
    public class InspectNoticeInfo
    {
        public InspectNoticeInfo()
        {
        }

        public InspectNoticeInfo(DataRow dr)
        {
            // A null row skips creating the reader.
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
