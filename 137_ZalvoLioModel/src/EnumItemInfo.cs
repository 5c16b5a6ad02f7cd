/*
 * Represents one item of a dynamic enumeration stored in a database table, with an ID, a validated
 * name, a typed value, an order index and extra user fields. The row constructor takes every
 * column name from a DynamicEnumDatabaseInfo, so the same class can read any table that such an
 * info object describes.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.DataReader;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 枚举类基本关键性（数据库中的基本字段）
    /// </summary>
    [Serializable]

    public class EnumItemInfo<T>
    {
        public string ID
        {
            set;
            get;
        }

        /// <summary>
        /// 枚举项名称
        /// </summary>
        [Required(ErrorMessageResourceType = typeof(ZalvoLio.Common.Resources.UILang.Base), ErrorMessageResourceName = "ENUMNAME_ISEMPTY")]
        [StringLength(20, ErrorMessageResourceType = typeof(ZalvoLio.Common.Resources.UILang.Base), ErrorMessageResourceName = "ENUMNAME_TOOLEN")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 枚举项类型
        /// </summary>
        public T Type
        {
            get;set;
        }

        /// <summary>
        /// 层序
        /// </summary>
        public int? OrderIndex
        {
            get;
            set;
        }

        /// <summary>
        /// 用户字段
        /// </summary>
        public Dictionary<string, string> Params
        {
            get;
            set;
        }

        public EnumItemInfo()
        {

        }

        /// <summary>
        /// When dr is non-null, dbinfo must be non-null too, because its fields are read at once.
        /// Type is never set from the row and keeps its default.
        /// </summary>
        public EnumItemInfo(System.Data.DataRow dr,DynamicEnumDatabaseInfo dbinfo )
        {
            if (dr != null)
            {
                ISqlDbFieldReader DbReader = DbFieldReaderFactory.CreateReader(dr);
                 // Auto-increment IDs are read as integers and turned into text, so both kinds of
                 // ID end up in the same string property.
                 if (dbinfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                    {
                        this.ID = DbReader.ReadInt(dbinfo.IDField).ToString();
                    }
                    else
                    {
                        this.ID = DbReader.ReadString(dbinfo.IDField);
                    }

                     this.Name = DbReader.ReadString(dbinfo.NameField);
                     this.OrderIndex = DbReader.ReadInt(dbinfo.OrderIndexField);
                    //附加字段
                    if (dbinfo.UserParamFieldNames != null)
                    {
                         // Params is only created when extra field names are given, so otherwise
                         // it stays null. A repeated field name makes Dictionary.Add throw
                         // ArgumentException.
                         this.Params = new Dictionary<string, string>();
                        foreach (string sname in dbinfo.UserParamFieldNames)
                        {
                            this.Params.Add(sname, DbReader.ReadString(sname));
                        }
                    }
             }
        }
    }
}
