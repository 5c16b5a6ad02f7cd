/*
 * Holds one configuration entry (id, parameter name, title, value and description). It is built
 * either empty or from a DataRow through the shared field reader.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 配置信息类型定义
    /// </summary>
    [System.Serializable]
    public sealed class ConfigItemInfo
    {
        #region public prop
        public int? ID { get; set; }

        public string ParameterName { get; set; }

        public string Title { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public ConfigItemInfo()
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dr">DataRow数据行</param>
        public ConfigItemInfo(DataRow dr)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
            ID = reader.ReadInt("ID");
            // ParameterName is filled from the column named Parameter, not ParameterName.
            ParameterName = reader.ReadString("Parameter");
            Title = reader.ReadString("Title");
            Value = reader.ReadString("Value");
            Description = reader.ReadString("Description");
        }
    }
}
