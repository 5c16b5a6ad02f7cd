/*
 * Serializable entity with no properties. The row constructor accepts a null row and reads no
 * columns, so either constructor yields the same empty object.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（PostileInfo）
    /// </summary>
    [Serializable]
    public class PostileInfo
    {
        public PostileInfo()
        {
        }

        public PostileInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
