/*
 * Records a property's field name, data type and key, update and identity flags; AttributeUsage
 * allows only one per property.
 */
using System;

namespace ZalvoLio.Mobile.Model
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class FieldAttribute : Attribute
    {
        /// <summary>
        /// 字段名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 字段类型
        /// </summary>
        public DataType Type { get; set; }

        /// <summary>
        /// 是否主键
        /// </summary>
        public bool IsKey { get; set; }

        public bool IsIdentity { get; set; }
        
        /// <summary>
        /// 是否修改
        /// </summary>
        public bool IsUpdate { get; set; }

        /// <summary>
        /// Arguments run name, type, isKey, isUpdate, isIdentity, so the fourth one sets IsUpdate.
        /// For example, Field("X") yields String, IsKey false, IsUpdate true and IsIdentity false.
        /// </summary>
        public FieldAttribute(string name, DataType type = DataType.String, bool isKey = false, bool isUpdate=true,bool isIdentity = false)
        {
            this.Name = name;
            this.Type = type;
            this.IsKey = isKey;
            this.IsUpdate = isUpdate;
            this.IsIdentity = isIdentity;
        }
    }
}
