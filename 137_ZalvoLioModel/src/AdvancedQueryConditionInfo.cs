/*
 * Holds one condition of an advanced query: the field, its comparison, a value or value pair, the
 * join symbol to the next condition and optional brackets, plus display texts for the field and
 * value. It can be created empty or filled from a DataRow through SqlDbFieldReader. Neither
 * constructor assigns DataType, so it keeps its type's default value until a caller sets it.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    ///  高级查询实体类 
    /// </summary>
    [Serializable]
    public class AdvancedQueryConditionInfo
    {
        /// <summary>
        ///  构造函数
        /// </summary>
        public AdvancedQueryConditionInfo()
        {
            // Strings start as string.Empty rather than null. ID and ProjectID are set to 0
            // explicitly, and IsDynamic stays false.
            this.ID = 0;
            this.ProjectID = 0;
            this.FieldName = string.Empty;
            this.Condition = string.Empty;
            this.Value = string.Empty;
            this.MaxValue = string.Empty;
            this.JoinSymbol = string.Empty;
            this.LeftBracket = string.Empty;
            this.RightBracket = string.Empty;
            this.FieldShowName = string.Empty;
            this.ShowValue = string.Empty;
        }

        /// <summary>
        /// Reads one column per property, named after the property. No column is read for DataType,
        /// so it stays at its default.
        /// </summary>
        public AdvancedQueryConditionInfo(DataRow row)
        {
            SqlDbFieldReader reader = new SqlDbFieldReader(row);
            // Declared as object so the nullable bool from ReadBool can be boxed and null-checked
            // below.
            object isDynamic = null;
            // ReadInt gives a nullable int, and .Value throws InvalidOperationException when it
            // holds no value, so ID and ProjectID must be non-null in the row.
            this.ID = reader.ReadInt("ID").Value;
            this.ProjectID = reader.ReadInt("ProjectID").Value;
            // String columns are stored exactly as ReadString returns them, with no trimming and
            // no empty-string default, unlike the parameterless constructor.
            this.FieldName = reader.ReadString("FieldName");
            this.Condition = reader.ReadString("Condition");
            this.Value = reader.ReadString("Value");
            this.MaxValue = reader.ReadString("MaxValue");
            this.JoinSymbol = reader.ReadString("JoinSymbol");
            this.LeftBracket = reader.ReadString("LeftBracket");
            this.RightBracket = reader.ReadString("RightBracket");
            this.FieldShowName = reader.ReadString("FieldShowName");
            this.ShowValue = reader.ReadString("ShowValue");
            // ReadBool yields a nullable bool; boxed into isDynamic, a null becomes a null
            // reference, so a DB null gives IsDynamic false.
            isDynamic = reader.ReadBool("IsDynamic");
            // Example: a stored true gives IsDynamic true, while a stored false or a null gives
            // false.
            this.IsDynamic = (isDynamic != null) && Convert.ToBoolean(isDynamic);
        }

        #region 属性
        /// <summary>
        /// 自增ID列
        /// </summary>
        public int ID
        {
            get;
            set;
        }
        /// <summary>
        /// 项目ID
        /// </summary>
        public int ProjectID
        {
            get;
            set;
        }
        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldName
        {
            get;
            set;
        }
        /// <summary>
        /// 条件，大于，小于，等于
        /// </summary>
        public string Condition
        {
            get;
            set;
        }
        /// <summary> 
        /// 最小值
        /// </summary>
        public string Value
        {
            get;
            set;
        }
        /// <summary>
        /// 最大值
        /// </summary>
        public string MaxValue
        {
            get;
            set;
        }
        /// <summary>
        /// 是否动态运算符字段
        /// </summary>
        public bool IsDynamic
        {
            get;
            set;
        }

        /// <summary>
        /// 连接运算符
        /// </summary>
        public string JoinSymbol
        {
            get;
            set;
        }

        /// <summary>
        /// 字段数据类型
        /// </summary>
        public FieldAbstractDataType DataType
        {
            get;
            set;
        }
        /// <summary>
        /// 左括弧
        /// </summary>
        public string LeftBracket
        {
            get;
            set;
        }
        /// <summary>
        /// 右括弧
        /// </summary>
        public string RightBracket
        {
            get;
            set;
        }
        /// <summary>
        /// 字段显示名称
        /// </summary>
        public string FieldShowName
        {
            get;
            set;
        }

        /// <summary>
        /// 显示值
        /// </summary>
        public string ShowValue
        {
            get;
            set;
        }
        #endregion
    }
}
