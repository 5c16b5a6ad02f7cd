using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model.Mobile
{
    /// <summary>
    /// 字段之间的值关系
    /// </summary>
    public class CrmBizObjectFieldValueRelation
    {
        /// <summary>
        /// 指定某字段的值对应到其他字段的值
        /// </summary>
        public List<FieldValueMap> MapRelation;
    }

    /// <summary>
    /// 描述一个值关系。时间 对应  显示电话条
    /// </summary>
    public class FieldValue
    {
        /// <summary>
        /// Field whose values are listed in Values.
        /// </summary>
        public ConstDefineCustomSettingInfo Field { set; get; }
        /// <summary>
        /// 将源字段的值对应到值链表， 如 value1 对应枚举项的 值 ,value2 对应枚举项的 值
        /// </summary>
        public List<object> Values { set; get; }
    }

    /// <summary>
    /// 源字段的值映射到目的字段
    /// </summary>
    public class FieldValueMap
    {
        /// <summary>
        /// 源字段的值
        /// </summary>
        public string Value { set; get; }
        /// <summary>
        /// 目标值链表
        /// </summary>
        public List<FieldValue> DestFieldAndValue { set; get; }
    }
}
