/*
 * A serializable type with no properties; the parameterless and row constructors both give an
 * empty object, and a null row is accepted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（TransferHistoryInfo）
    /// </summary>
    [Serializable]
    public class TransferHistoryInfo
    {
        public TransferHistoryInfo()
        {
        }

        public TransferHistoryInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
