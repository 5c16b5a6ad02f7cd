/*
 * Plain data classes for XML serialization. FieldMapSet is serialized as the root element
 * "configuration" in its own namespace and holds a Type string plus an array of FieldMap pairs.
 * Each FieldMap links a source field name to a destination field name. The public parameterless
 * constructors and read/write properties give XmlSerializer what it needs to rebuild these
 * objects.
 */
using System;
using System.Xml.Serialization;

namespace DataExport
{
    /// <summary>
    /// 字段映射集
    /// </summary>
    public class FieldMap
    {
        #region 构造函数
        public FieldMap( )
        {
        }
        #endregion

        #region 组成类的成员
        private string m_SourceField;
        /// <summary>
        /// 源字段
        /// </summary>
        public string SourceField
        {
            get
            {
                return m_SourceField;
            }
            set
            {
                m_SourceField = value;
            }
        }
        private string m_DestField;
        /// <summary>
        /// 目标字段
        /// </summary>
        public string DestField
        {
            get
            {
                return m_DestField;
            }
            set
            {
                m_DestField = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// 字段映射集
    /// </summary>
    [XmlRootAttribute("configuration",Namespace="Http://www.vendor.example",IsNullable=false)]
    public class FieldMapSet
    {
        #region 构造函数
        public FieldMapSet( )
        {
        }
        #endregion

        #region 组成类的成员
        private string m_Type;
        /// <summary>
        /// 类型商谈/客户/地区
        /// </summary>
        public string Type
        {
            get
            {
                return m_Type;
            }
            set
            {
                m_Type = value;
            }
        }
        private FieldMap[] m_FieldsMap;
        /// <summary>
        /// 字段映射集合
        /// </summary>
        [XmlArray]
        public FieldMap[] FieldsMap
        {
            get
            {
                return m_FieldsMap;
            }
            set
            {
                m_FieldsMap = value;
            }
        }
        #endregion
    }
}
