/*
 * Serializable entity with no properties of its own. Both constructors leave it with no state, and
 * the row constructor accepts a null row and reads no column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（OperatorStateAnalyzerModel）
    /// </summary>
    [Serializable]
    public class OperatorStateAnalyzerModel
    {
        public OperatorStateAnalyzerModel()
        {
        }

        public OperatorStateAnalyzerModel(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }
    }
}
