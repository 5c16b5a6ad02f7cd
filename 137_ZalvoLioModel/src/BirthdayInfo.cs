/*
 * A serializable entity with no properties; both constructors create an instance that carries no
 * data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（BirthdayInfo）
    /// </summary>
    [Serializable]
    public class BirthdayInfo
    {
        public BirthdayInfo()
        {
        }

        public BirthdayInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
