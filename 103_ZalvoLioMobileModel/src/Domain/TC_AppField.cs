/*
 * Describes one form field as a row of the TC_AppField table. It records where the field sits in
 * the form and UI, which column and property it maps to, its bounds and digits, its formula,
 * aggregate and lookup settings, and a pending rename. Every member is a plain auto-property
 * tagged DataMember and Field, with the Field name equal to the property name. Id and RowState
 * come from EntityBase.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;
using ZalvoLio.Model;

namespace ZalvoLio.Mobile.Model.Domain
{
    /// <summary>
    /// 表单字段
    /// </summary>
    [DataContract]
    [Table("TC_AppField")]
    public class TC_AppField : EntityBase
    {
        /// <summary> 
        /// 父类型
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false)]
        public string TypeId
        {
            // Null until set. TypeId, FormId, TemplateId and ParentId are separate string
            // references, and none is derived from another in this class.
            get;
            set;
        }

        /// <summary>
        /// 所属表单类型
        /// </summary>
        [DataMember]
        [Field("FormMode", DataType.String, false)]
        public string FormMode
        {
            get;
            set;
        }

        /// <summary>
        /// 所在面板的id 
        /// </summary>
        [DataMember]
        [Field("FormId", DataType.String, false)]
        public string FormId
        {
            get;
            set;
        }

        /// <summary>
        /// 数据标识
        /// </summary>
        [DataMember]
        [Field("DataFlag", DataType.String, false)]
        public string DataFlag { get; set; }

        /// <summary>
        /// 模板ID:一个记录一行
        /// </summary>
        [DataMember]
        [Field("TemplateId", DataType.String, false)]
        public string TemplateId
        {
            get;
            set;
        }

        /// <summary>
        /// 父级实体Id
        /// </summary>
        [DataMember]
        [Field("ParentId", DataType.String, false)]
        public string ParentId
        {
            get;
            set;
        }

        /// <summary>
        /// 数据库类型
        /// </summary>
        [DataMember]
        [Field("DBType", DataType.String, false)]
        public string DBType
        {
            // Kept as free text rather than as the DataType enum, so a value is not checked
            // against Binary, Boolean, DateTime, Decimal, Int32, String or Currency when set.
            get;
            set;
        }

        /// <summary>
        /// 数据库表名
        /// </summary>
        [DataMember]
        [Field("DBTable", DataType.String, false)]
        public string DBTable
        {
            // This is a value on each field record, while the class itself is mapped to
            // TC_AppField by its Table attribute. The two names are independent, and either can
            // change without the other.
            get;
            set;
        }

        /// <summary>
        /// 属性名
        /// </summary>
        [DataMember]
        [Field("MapProperty", DataType.String, false)]
        public string MapProperty
        {
            // MapProperty and DBField are separate strings, so a field's property name and its
            // column name can differ. No code in this class links them or keeps them in step.
            get;
            set;
        }

        /// <summary>
        /// 数据库字段名
        /// </summary>
        [DataMember]
        [Field("DBField", DataType.String, false)]
        public string DBField
        {
            get;
            set;
        }

        /// <summary>
        /// 数据库字段长度
        /// </summary>
        [DataMember]
        [Field("DBLength", DataType.Int32, false)]
        public int? DBLength
        {
            // Nullable, so null means no length was given, which differs from 0. It is declared
            // DataType.Int32 to match the int beneath it.
            get;
            set;
        }

        /// <summary>
        /// Tab项标识 
        /// </summary>
        [DataMember]
        [Field("TabItemId", DataType.String, false)]
        public string TabItemId
        {
            get;
            set;
        }

        /// <summary>
        /// 控件类型
        /// </summary>
        [DataMember]
        [Field("UIType", DataType.String, false)]
        public string UIType
        {
            get;
            set;
        }

        /// <summary>
        /// 控件命令类型
        /// </summary>
        [DataMember]
        [Field("UICmdType", DataType.String, false)]
        public string UICmdType
        {
            get;
            set;
        }

        /// <summary>
        /// 动作值
        /// </summary>
        [DataMember]
        [Field("UICmdMessage", DataType.String, false)]
        public string UICmdMessage
        {
            get;
            set;
        }

        /// <summary>
        /// 字段名称
        /// </summary>
        [DataMember]
        [Field("UIName", DataType.String, false)]
        public string UIName
        {
            get;
            set;
        }

        /// <summary>
        /// 数据小数位数
        /// </summary>
        [DataMember]
        [Field("UIDigit", DataType.Int32, false)]
        public int? UIDigit
        {
            // Nullable count of decimal places. Null means none was specified, 0 asks for whole
            // numbers, and 2 suits amounts such as 12.50.
            get;
            set;
        }

        /// <summary>
        /// UI排序
        /// </summary>
        [DataMember]
        [Field("UIIndex", DataType.Int32, false)]
        public int UIIndex
        {
            // Unlike the nullable ints around it, this is plain int. An unset field reads 0 and
            // ties with any field explicitly given index 0.
            get;
            set;
        }

        /// <summary>
        /// 最大值
        /// </summary>
        [DataMember]
        [Field("MaxValue", DataType.Int32, false)]
        public int? MaxValue
        {
            // MaxValue and MinValue are int?, so bounds are whole numbers only and a bound such as
            // 2.5 cannot be stored. Null means no bound is recorded, and nothing here checks that
            // MinValue does not exceed MaxValue.
            get;
            set;
        }

        /// <summary>
        /// 最小值
        /// </summary>
        [DataMember]
        [Field("MinValue", DataType.Int32, false)]
        public int? MinValue
        {
            get;
            set;
        }

        /// <summary>
        /// 公式
        /// </summary>
        [DataMember]
        [Field("Formula", DataType.String, false)]
        public string Formula
        {
            get;
            set;
        }

        /// <summary>
        /// 聚合函数
        /// </summary>
        [DataMember]
        [Field("Aggregate", DataType.String, false)]
        public string Aggregate
        {
            // Aggregate and AggregateColumn are free strings. This class does not reject one set
            // without the other.
            get;
            set;
        }

        /// <summary>
        /// 对哪一列进行聚合
        /// </summary>
        [DataMember]
        [Field("AggregateColumn", DataType.String, false)]
        public string AggregateColumn
        {
            get;
            set;
        }

        /// <summary>
        /// 链接Id
        /// </summary>
        [DataMember]
        [Field("LinkId", DataType.String, false)]
        public string LinkId
        {
            get;
            set;
        }

        /// <summary>
        /// 指定来源表模型
        /// </summary>
        [DataMember]
        [Field("DirectSourceId", DataType.String, false)]
        public string DirectSourceId
        {
            get;
            set;
        }

        /// <summary>
        /// 指定来源表名
        /// </summary>
        [DataMember]
        [Field("DirectSourceName", DataType.String, false, false, false)]
        public string DirectSourceName
        {
            // Its Field attribute takes the five-argument form with two extra false values, like
            // NewTableName, NewColumnName and AnnexBase.Annexs. The other members here pass three
            // arguments.
            get;
            set;
        }

        /// <summary>
        /// 关联主实体的属性
        /// </summary>
        [DataMember]
        [Field("ReferMainProperty", DataType.String, false)]
        public string ReferMainProperty
        {
            get;
            set;
        }

        /// <summary>
        /// 数据来源Id
        /// </summary>
        [DataMember]
        [Field("ReferFieldId", DataType.String, false)]
        public string ReferFieldId
        {
            get;
            set;
        }

        /// <summary>
        /// 下拉控件实体类型
        /// </summary>
        [DataMember]
        [Field("SelectId", DataType.String, false)]
        public string SelectId
        {
            get;
            set;
        }

        /// <summary>
        /// 下拉控件实体属性
        /// </summary>
        [DataMember]
        [Field("SelectAttributeId", DataType.String, false)]
        public string SelectAttributeId
        {
            // SelectId, SelectAttributeId and SelectCondition are independent strings. This class
            // does not parse SelectCondition or check it against the other two.
            get;
            set;
        }

        /// <summary>
        /// 下拉控件过滤条件
        /// </summary>
        [DataMember]
        [Field("SelectCondition", DataType.String, false)]
        public string SelectCondition
        {
            get;
            set;
        }

        /// <summary>
        /// 缺省值
        /// </summary>
        [DataMember]
        [Field("DefaultValue", DataType.String, false)]
        public string DefaultValue
        {
            // Stored as a string whatever the field's DBType, so a numeric or date default is text
            // here and has to be converted by whoever uses it.
            get;
            set;
        }

        /// <summary>
        /// 界面位置
        /// </summary>
        [DataMember]
        [Field("UIPosition", DataType.String, false)]
        public string UIPosition
        {
            // UIPosition, UIGridDef, UIThickness and UIFont are all plain strings. This class does
            // not parse or validate any structure inside them.
            get;
            set;
        }

        /// <summary>
        /// 界面网格设置
        /// </summary>
        [DataMember]
        [Field("UIGridDef", DataType.String, false)]
        public string UIGridDef
        {
            get;
            set;
        }

        /// <summary>
        /// 厚度设置
        /// </summary>
        [DataMember]
        [Field("UIThickness", DataType.String, false)]
        public string UIThickness
        {
            get;
            set;
        }

        /// <summary>
        /// 字形设置
        /// </summary>
        [DataMember]
        [Field("UIFont", DataType.String, false)]
        public string UIFont
        {
            get;
            set;
        }

        /// <summary>
        /// 来源
        /// </summary>
        [DataMember]
        [Field("SourceId", DataType.String, false)]
        public string SourceId
        {
            get;
            set;
        }

        /// <summary>
        /// 用户Id
        /// </summary>
        [DataMember]
        [Field("UserId", DataType.String, false)]
        public string UserId
        {
            get;
            set;
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false)]
        public System.DateTime? CreateDate
        {
            // Nullable, so a record never stamped reads null. The file has no using System, so the
            // type is written out in full as System.DateTime.
            get;
            set;
        }

        /// <summary>
        /// 数据接口处理
        /// </summary>
        [DataMember]
        [Field("DataInterface", DataType.String, false)]
        public string DataInterface
        {
            get;
            set;
        }

        /// <summary>
        /// 验证过程
        /// </summary>
        [DataMember]
        [Field("ValidationProc", DataType.String, false)]
        public string ValidationProc
        {
            get;
            set;
        }

        /// <summary>
        /// 修改字段类型或是改字段名时需要创建的新表名
        /// </summary>
        [DataMember]
        [Field("NewTableName", DataType.String, false, false, false)]
        public string NewTableName
        {
            // NewTableName and NewColumnName sit alongside the current DBTable and DBField, so old
            // and new names travel on the same record. Both are null until set.
            get;
            set;
        }

        /// <summary>
        /// 重命名的新字段名
        /// </summary>
        [DataMember]
        [Field("NewColumnName", DataType.String, false, false, false)]
        public string NewColumnName
        {
            get;
            set;
        }

        /// <summary>
        /// 透视表源字段类型
        /// </summary>
        [DataMember]
        [Field("PivotFieldType", DataType.String, false)]
        public string PivotFieldType
        {
            get;
            set;
        }

        /// <summary>
        /// 属性集合Id
        /// </summary>
        [DataMember]
        [Field("AttributeId", DataType.String, false)]
        public string AttributeId
        {
            get;
            set;
        }

        /// <summary>
        /// 说明与备注
        /// </summary>
        [DataMember]
        [Field("Remark", DataType.String, false)]
        public string Remark
        {
            // Free text like most members here. It is the last member of the class, and it too
            // uses its property name as its Field name.
            get;
            set;
        }
    }
}
