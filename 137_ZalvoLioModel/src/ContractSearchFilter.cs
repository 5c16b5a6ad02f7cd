/*
 * Holds the criteria for a contract search as serializable, settable properties and has no logic
 * of its own. Nearly every criterion is nullable or a reference type, so it can hold no value.
 * Money, signing date and nullity date each come as an upper and a lower property that together
 * bound a range.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// [Serializable] lets the runtime serializers that honour the attribute copy the whole filter,
    /// including AdvancedConditionList.
    /// </summary>
    [Serializable]
    public class ContractSearchFilter
    {
        public string Keywords { get; set; }//关键字

        public string TypeID { get; set; }//合同编号
        public string Subject { get; set; }//合同名称

        public int? ContractClassID { get; set; }//合同类别

        public int? ContractStatus { get; set; }//合同状态

        public string CointerunitTypeID { get; set; }//相关单位

        public string ProductID { get; set; }//相关产品

        /// <summary>
        /// The two money bounds are separate nullable values, so either end of the range can be
        /// given alone.
        /// </summary>
        public decimal? UpperContractMoney { get; set; }//合同金额最大值

        public decimal? LowerContractMoney { get; set; }//合同金额最小值

        public string SignEmpoyeeID { get; set; }//签约人

        /// <summary>
        /// The signing-date bounds, like the nullity-date bounds below, are independent nullable
        /// values.
        /// </summary>
        public DateTime? UpperSignDate { get; set; }//签约日期最大值

        public DateTime? LowerSignDate { get; set; }//签约日期最小值

        public DateTime? UpperNullityDate { get; set; }//ギ效日期最大值

        public DateTime? LowerNullityDate { get; set; }//ギ效日期最小值

        public string CreatorTypeID { get; set; }//创建人ID

        public string Department { get; set; }//部门
        /// <summary>
        /// 查询条件中排序字段
        /// </summary>
        public string SortField { get; set; }
        public string CreatorTypeID1 { get; set; }//权限ID,权限管理中用
        public CheckStateType? CheckStatus { get; set; }//审批状态
        public SignStateType? ChvSignState { get; set; }//签收状态
        /// <summary>
        /// The property has the same name as its enum type; C# resolves each use of the name by
        /// context.
        /// </summary>
        public SignActionType? SignActionType { get; set; }//操作权限
        public CheckActionType? CheckActionType { get; set; }//操作权限
        /// <summary>
        ///合同打印方式 0：未打印，1，纸质，2，邮寄
        /// </summary>
        public int? IsSigned { get; set; }
        public FlowType? FlowType { get; set; }//流程类型
        /// <summary>
        /// Unlike ObjectB, this is not nullable, so it always carries a value: the enum's zero
        /// value unless set.
        /// </summary>
        public CrmBizObjectType CoObjectType { get; set; }//相关对象类型
        public string CoObjectTypeId { get; set; }//相关对象ID
        public CrmBizObjectType? ObjectB { get; set; }//合同另一方
        public string ObjectBTypeID { get; set; }//另一方对象ID

        /// <summary>
        /// 产品形态
        /// </summary>
        public string ProductStyle { get; set; }

        /// <summary>
        /// 合同到期天数
        /// </summary>
        public int ExpiredDay { get; set; }

        /// <summary>
        /// Starts as null and is never created by this class, so it stays null until a list is
        /// assigned.
        /// </summary>
        public List<AdvancedQueryConditionInfo> AdvancedConditionList { get; set; }
    }
}
