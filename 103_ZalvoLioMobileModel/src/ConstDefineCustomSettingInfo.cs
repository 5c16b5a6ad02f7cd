/*
 * Describes one configurable field setting, mapped by [Table] to ConstDefineCustomSettingInfo,
 * with properties for display, editing, default values and links to other tables. Unlike several
 * sibling classes it carries [DataContract], so only its [DataMember] properties take part in data
 * contract serialization. Every [Field] tag passes isKey false and isUpdate false, so no property
 * here is marked as a key or as updatable. Most flags are nullable ints rather than bools, so each
 * one may be null as well as hold a number. Only IFStartUse, IsMultiSelect and IsDynamic are plain
 * bools that default to false.
 */
using ZalvoLio.Mobile.Model.Domain;
using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// The table name matches the class name, but several Field names differ from their properties
    /// in case, such as isSysData for IsSysData, styleClass for StyleClass and isDetail for
    /// IsDetail. A property name and its field name therefore must not be assumed equal when
    /// matching by name. CoTempletID, RowPosition, ShowType and Digital are nullable, so a missing
    /// value is null rather than 0.
    /// </summary>
    [DataContract()]
    [Table("ConstDefineCustomSettingInfo")]
    public class ConstDefineCustomSettingInfo: AnnexBase
    {
        /// <summary>
        /// 获取或设置序号。
        /// </summary>
        [DataMember()]
        [Field("SortOrder", DataType.Int32, false, false)]
        public Nullable<int> SortOrder { get; set; }
        /// <summary>
        /// 获取或设置是否保密。
        /// </summary>
        [DataMember()]
        [Field("IsSecrecy", DataType.Int32, false, false)]
        public Nullable<int> IsSecrecy { get; set; }

        /// <summary>
        /// 获取或设置选择框的字段模板ID
        /// 当与客户表的客户名称关联，读取的该字段。值为：3
        /// </summary>
        [DataMember()]
        [Field("CoTempletID", DataType.Int32, false, false)]
        public int? CoTempletID { get; set; }

        /// <summary>
        /// 是否系统数据
        /// </summary>
        [DataMember()]
        [Field("isSysData", DataType.Int32, false, false)]
        public int? IsSysData { get; set; }

        /// <summary>
        /// 是否可以显示在新增页面
        /// </summary>
        [DataMember()]
        [Field("isShowInAdd", DataType.Int32, false, false)]
        public int? IsShowInAdd { get; set; }

        /// <summary>
        /// 是否允许为空
        /// </summary>
        [DataMember()]
        [Field("isAllowNull", DataType.Int32, false, false)]
        public int? IsAllowNull { get; set; }
        /// <summary>
        /// 禁止编辑，是否可以显示在新增页面 单位直接为空
        /// </summary>
        [DataMember()]
        [Field("Flag", DataType.Int32, false, false)]
        public int? Flag { get; set; }
        /// <summary>
        /// 是否默认值
        /// </summary>
        [DataMember()]
        [Field("IsDefault", DataType.Int32, false, false)]
        public int? IsDefault { get; set; }
        /// <summary>
        /// 是否启用
        /// </summary>
        [DataMember()]
        [Field("IFStartUse", DataType.Boolean, false, false)]
        public bool IFStartUse { get; set; }
        /// <summary>
        /// 所在列
        /// </summary>
        [DataMember()]
        [Field("RowPosition", DataType.Int32, false, false)]
        public int? RowPosition { get; set; }
        /// <summary>
        /// 显示类型
        /// 1文本框   2下拉框  3checkbox   4描述   7文件上传   8日期 9选择树的框 
        /// </summary>
        [DataMember()]
        [Field("ShowType", DataType.Int32, false, false)]
        public int? ShowType { get; set; }

        /// <summary>
        /// Holds the default values as one string, and its format is not interpreted anywhere in
        /// this class. Like the rest, its Field tag passes false, false, so it is neither a key nor
        /// marked updatable.
        /// </summary>
        [DataMember()]
        [Field("DefaultValueArray", DataType.String, false, false)]
        public string DefaultValueArray { get; set; }
        
        /// <summary>
        /// 是否是详细资料。默认为1，如果为1,表示是此模块的详细资料中的字段.
        /// </summary>
        [DataMember()]
        [Field("isDetail", DataType.Int32, false, false)]
        public int? IsDetail { get; set; }
        /// <summary>
        /// 是否可以多选
        /// </summary>
        [DataMember()]
        [Field("IsMultiSelect", DataType.Boolean, false, false)]
        public bool IsMultiSelect { get; set; }
        /// <summary>
        /// 小数点后几位
        /// </summary>
        [DataMember()]
        [Field("Digital", DataType.Int32, false, false)]
        public int? Digital { get; set; }
        /// <summary>
        /// 表示颜色  选择树的框 以后又后继发展
        /// </summary>
        [DataMember()]
        [Field("styleClass", DataType.String, false, false)]
        public string StyleClass { get; set; }
        /// <summary>
        /// 取值类型
        /// </summary>
        [DataMember()]
        [Field("getValueFlag", DataType.Int32, false, false)]
        public int? GetValueFlag { get; set; }
        /// <summary>
        /// 点击响应事件
        /// </summary>
        [DataMember()]
        [Field("clickFunction", DataType.String, false, false)]
        public string ClickFunction { get; set; }
        /// <summary>
        /// 选择后的响应事件
        /// </summary>
        [DataMember()]
        [Field("valueChangeFunc", DataType.String, false, false)]
        public string ValueChangeFunc { get; set; }
        /// <summary>
        /// 表单ID
        /// </summary>
        [DataMember()]
        [Field("FormID", DataType.Int32, false, false)]
        public int? FormID { get; set; }
        /// <summary>
        /// 页面标签值
        /// </summary>
        [DataMember()]
        [Field("TagObjectName", DataType.String, false, false)]
        public string TagObjectName { get; set; }
        /// <summary>
        /// 页面标签值的ID
        /// </summary>
        [DataMember()]
        [Field("TagObjectValue", DataType.String, false, false)]
        public string TagObjectValue { get; set; }
        /// <summary>
        /// 对应的表名
        /// </summary>
        [DataMember()]
        [Field("CoObject", DataType.String, false, false)]
        public string CoObject { get; set; }
        /// <summary>
        /// 原页面标签值名称
        /// </summary>
        [DataMember()]
        [Field("OldTagObjectName", DataType.String, false, false)]
        public string OldTagObjectName { get; set; }
        /// <summary>
        /// 对应覆盖的字段
        /// </summary>
        [DataMember()]
        [Field("CoTableField", DataType.String, false, false)]
        public string CoTableField { get; set; }
        /// <summary>
        /// 是否显示
        /// </summary>
        [DataMember()]
        [Field("IsShow", DataType.Int32, false, false)]
        public int? IsShow { get; set; }
        /// <summary>
        /// 是否可以编辑
        /// </summary>
        [DataMember()]
        [Field("CanEdit", DataType.Int32, false, false)]
        public int? CanEdit { get; set; }
        /// <summary>
        /// 返回表前缀
        /// </summary>
        [DataMember()]
        [Field("TablePrefix", DataType.Int32, false, false)]
        public int? TablePrefix { get; set; }

        /// <summary>
        /// 动态列标记
        /// </summary>
        [DataMember()]
        [Field("IsDynamic", DataType.Boolean, false, false)]
        public bool IsDynamic { get; set; }

    }
}
