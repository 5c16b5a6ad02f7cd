/*
 * A serializable type with no properties; both constructors give an empty object, and the row
 * constructor accepts a null row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（TaskStatusInfo）
    /// </summary>
    [Serializable]
    public class TaskStatusInfo
    {
        public TaskStatusInfo()
        {
        }

        public TaskStatusInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
