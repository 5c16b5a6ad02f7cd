/*
 * Describes one item of a dynamic enumeration whose column names are supplied at run time by a
 * DynamicEnumDatabaseInfo. The row constructor looks up the id, name, order index and any extra
 * parameter columns by those supplied names, so one class can read tables with different layouts.
 * Name carries DataAnnotations rules: it is required and at most 20 characters long, with messages
 * taken from the Base resource type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using System.ComponentModel.DataAnnotations;
using ZalvoLio.Common.Util;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 动态枚举项
    /// </summary>
    [Serializable]
    public class EnumItemInfo
    {
        /// <summary>
        /// 获取或设置枚举键
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 获取或设置枚举的显示值
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(Base), ErrorMessageResourceName = "ENUMNAME_ISEMPTY")]
        [StringLength(20, ErrorMessageResourceType = typeof(Base), ErrorMessageResourceName = "ENUMNAME_TOOLEN")]
        public string Name { get; set; }
        public EnumType Type { get; set; }
        /// <summary>
        /// 获取或设置顺序索引
        /// </summary>
        public int? OrderIndex { get; set; }

        /// <summary>
        /// 获取或设置其他属性，比如前缀、折算系数等信息
        /// </summary>
        public Dictionary<string, string> Params { get; set; }

        public EnumItemInfo() { }
        
        /// <summary>
        /// dbinfo is dereferenced whenever dr is not null, so it must be non-null in that case.
        /// </summary>
        public EnumItemInfo(DataRow dr, DynamicEnumDatabaseInfo dbinfo)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                // Auto-increment ids are read as an int? and turned into text, and a null int?
                // becomes an empty string rather than null. Any other id kind is read directly as
                // a string.
                if (dbinfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                {
                    this.ID = reader.ReadInt(dbinfo.IDField).ToString();
                }
                else 
                {
                    this.ID = reader.ReadString(dbinfo.IDField);
                }
                this.Name = reader.ReadString(dbinfo.NameField);
                // OrderIndex stays nullable, so a null order column is kept as null instead of
                // becoming zero.
                this.OrderIndex = reader.ReadInt(dbinfo.OrderIndexField);
                // Params stays null when no user parameter fields are configured. A field name
                // listed twice makes Dictionary.Add throw ArgumentException.
                if (dbinfo.UserParamFieldNames != null)
                {
                    Params = new Dictionary<string, string>();
                    foreach (string field in dbinfo.UserParamFieldNames)
                    {
                        Params.Add(field, reader.ReadString(field));
                    }
                }
                
            }
        }
    }
}
