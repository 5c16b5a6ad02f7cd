/*
 * Carries fee search criteria as settable properties on top of FilterBaseWithPager and has no
 * logic of its own. Amount, record date and occurrence date each come as a nullable lower and
 * upper pair. CoObjectType and the bool flags are not nullable, so they always hold a value:
 * false, or the enum's zero value, unless set.
 */
using System;

namespace ZalvoLio.Model
{
    [Serializable]
    public class FeeSearchFilter : FilterBaseWithPager
    {
        public string Keywords { get; set; }
        //费用报销金额范围
        public Decimal? MinAmount { get; set; }
        /// <summary>
        /// Each amount bound is nullable on its own, so a range can be open at either end.
        /// </summary>
        public Decimal? MaxAmount { get; set; }

        /// <summary>
        /// Uses the same CheckStateType as FeeInfo.CheckStatus.
        /// </summary>
        public CheckStateType? Status { get; set; }//审批状态
        public SignStateType? ChvSignState { get; set; }//签收状态

        public CheckActionType? CheckActionType { get; set; }//操作权限
        /// <summary>
        /// Despite its name, this holds a SignActionType; the sign state itself is ChvSignState.
        /// </summary>
        public SignActionType? SignState { get; set; }//操作权限

        public string Style { get; set; }//理由/用途（模板类型）
        public int? Classification1 { get; set; }//费用报销项1
        public int? Classification2 { get; set; }//费用报销项2
        public string Department { get; set; }//部门（只有经理才有的权限）
        /// <summary>
        /// Like the RealDate pair below, these two bounds are independent nullable dates.
        /// </summary>
        public DateTime? DateLowerLimit { get; set; }//时间段
        public DateTime? DateUpperLimit { get; set; }//时间段
        public string EmployeeTypeID { get; set; }//员工ID（只有经理才有的权限）
        /// <summary>
        /// 查询条件中排序字段
        /// </summary>
        public string SortField { get; set; }
        /// <summary>
        /// 费用报销人名称
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 费用发生起始时间
        /// </summary>
        public DateTime? RealDateLowerLimit { get; set; }
        /// <summary>
        /// 费用发生截至时间
        /// </summary>
        public DateTime? RealDateUpperLimit { get; set; }

        /// <summary>
        /// 相关单位名称，添加于2016-10-15，用于图表时间使用
        /// </summary>
        public String InterunitName { get; set; }

        /// <summary>
        /// 图表时间进入的界面标识:2我的 3下属 4按部门
        /// </summary>
        public int? Flag { get; set; }

        //相关对象添加
        public CrmBizObjectType CoObjectType { get; set; }//相关对象类型

        /// <summary>
        /// Paired with CoObjectType, which is not nullable and so always holds an enum value.
        /// </summary>
        public String CoObjectTypeId { get; set; }//相关对象ID

        /// <summary>
        /// Nullable, unlike CoObjectType, so the other party can be left unset.
        /// </summary>
        public CrmBizObjectType? ObjectB { get; set; }//费用另一方

        public string ObjectBTypeID { get; set; }//另一方对象ID

        //费用类型
        public FlowType? FeeType { get; set; }

        //排除的过滤条件
        public string excelueds { get; set; }

        //过滤岗位
        public string Post { get; set; }
        //审批人过滤
        public string Checker { get; set; }
        //签收人过滤
        public string Signer { get; set; }
        //参与人过滤
        public string Post2 { get; set; }

        // 判断是否为总经理（admins的child是all，只适合总经理查询）
        public bool IsAllDepartment { get; set; }
        /// <summary>
        /// Nullable, so it can be left without a value, unlike the bool flags.
        /// </summary>
        public int? rankings { get; set; }

        public int? DateUnit { get; set; }
        // 按类型统计复选框使用
        public bool IsFeeTypeSum { get; set; }

        /// <summary>
        /// A plain bool that stays false unless set.
        /// </summary>
        public bool year { get; set; }

        /// <summary>
        /// Shares its name and string type with FeeInfo.FeeUseTypeID.
        /// </summary>
        public string FeeUseTypeID { get; set; }

        // 第一页时，是否有 部门下拉
        public bool IsSelectDeptment { get; set; }
    }
}
