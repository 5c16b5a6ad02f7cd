using System.Data;

namespace ZalvoLio.Common.DataReader
{
    /// <summary>
    /// 字段读取器工厂.
    /// </summary>
    public static class DbFieldReaderFactory
    {
        /// <summary>
        /// 为DataRow创建读取器; a null row gives a reader whose reads are all null.
        /// </summary>
        public static ISqlDbFieldReader CreateReader(DataRow row)
        {
            return new SqlDbFieldReader(row);
        }
    }
}
