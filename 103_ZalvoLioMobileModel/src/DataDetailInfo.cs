/*
 * Holds the detail state for one record: a reply count, sign and check IDs, task and object types,
 * fee display flags, a permission value and the employee lists for checking and signing. It
 * derives from EntityBase. None of its Field tags passes an isUpdate argument, so every property
 * keeps the default IsUpdate true.
 */
using ZalvoLio.Mobile.Model.Domain;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// IDs, counts and Right are non-nullable ints, so an unset value reads as 0. CheckList and
    /// SignList are List&lt;CoEmployeeInfo&gt; tagged String, and they stay null until assigned.
    /// </summary>
    public class DataDetailInfo : EntityBase
    {
        /// <summary>
        /// 回执数
        /// </summary>
        [DataMember()]
        [Field("ReplyCount", DataType.Int32)]
        public int ReplyCount { get; set; }

        /// <summary>
        /// 签收ID
        /// </summary>
        [DataMember()]
        [Field("SignID", DataType.Int32)]
        public int SignID { get; set; }

        /// <summary>
        /// 审批ID
        /// </summary>
        [DataMember()]
        [Field("CheckID", DataType.Int32)]
        public int CheckID { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        [DataMember()]
        [Field("TaskType", DataType.Int32)]
        public int TaskType { get; set; }

        /// <summary>
        /// 是否显示费用
        /// </summary>
        [DataMember()]
        [Field("IsFeeShow", DataType.Boolean)]
        public bool IsFeeShow { get; set; }

        /// <summary>
        /// 点击查看费用的url
        /// </summary>
        [DataMember()]
        [Field("FeeUrl", DataType.String)]
        public string FeeUrl { get; set; }

        /// <summary>
        /// 是否审批费用
        /// </summary>
        [DataMember()]
        [Field("IsFeeCheck", DataType.Boolean)]
        public bool IsFeeCheck { get; set; }

        /// <summary>
        /// 从何处进入该页面的标记，DataList=资料列表，myOB=我的任务列表
        /// </summary>
        [DataMember()]
        [Field("Tag", DataType.String)]
        public string Tag { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        [DataMember()]
        [Field("ObjectType", DataType.Int32)]
        public int ObjectType { get; set; }

        /// <summary>
        /// Identifier kept as a string, so leading zeros or non-numeric values pass through
        /// unchanged.
        /// </summary>
        [DataMember()]
        [Field("TypeID", DataType.String)]
        public string TypeID { get; set; }

        /// <summary>
        /// 权限
        /// </summary>
        [DataMember()]
        [Field("Right", DataType.Int32)]
        public int Right { get; set; }

        /// <summary>
        /// 审批列表
        /// </summary>
        [DataMember()]
        [Field("CheckList", DataType.String)]
        public List<CoEmployeeInfo> CheckList { get; set; }

        /// <summary>
        /// 签收列表
        /// </summary>
        [DataMember()]
        [Field("SignList", DataType.String)]
        public List<CoEmployeeInfo> SignList { get; set; }
        /// <summary>
        /// 修改时间
        /// </summary>
        [DataMember()]
        [Field("ModifyDate", DataType.DateTime)]
        public string ModifyDate { get; set; }

        /// <summary>
        /// 流程Id
        /// </summary>
        [DataMember()]
        [Field("FlowTypeID", DataType.String)]
        public string FlowTypeID { get; set; }
    }
}
