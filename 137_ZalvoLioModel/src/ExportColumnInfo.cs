/*
 * Maps one export column setting, either from explicit values or from a DataRow whose five columns
 * are read by name through a field reader. The parameterless constructor supplies the non-null
 * defaults that the DataRow constructor starts from.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 导出设置信息实体类
    /// </summary>
    [Serializable]
    public class ExportColumnInfo
    {

        public int? ID { set; get; }
        public string TagObjectValue { set; get; }
        public string CoTableField { set; get; }
        public bool? IsDefault { set; get; }
        public string CoObject { set; get; }
        public ExportColumnInfo()
        {
            ID = 0;
            TagObjectValue = string.Empty;
            CoTableField = string.Empty;
            IsDefault = false;
            CoObject = string.Empty;
        }
        /// <summary>
        /// Unlike the DataRow constructor, this one does not chain to the parameterless one, so
        /// CoObject stays null rather than an empty string.
        /// </summary>
        public ExportColumnInfo(int id, string tagObjectValue,string coTableField, bool isDefault)
        {
            this.ID = id;
            this.TagObjectValue = tagObjectValue;
            this.CoTableField = coTableField;
            this.IsDefault = isDefault;            
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so every property already holds its
        /// default before the row values are read over it.
        /// </summary>
        public ExportColumnInfo(DataRow row)
            : this()
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            ID = reader.ReadInt("ID");
            TagObjectValue = reader.ReadString("TagObjectValue");
            CoTableField = reader.ReadString("CoTableField");
            IsDefault = reader.ReadBool("IsDefault");
            CoObject = reader.ReadString("CoObject");


        }

    }
}
