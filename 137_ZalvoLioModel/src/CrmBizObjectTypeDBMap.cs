/*
 * Extension methods translate the business object type enum to and from its stored strings, to
 * Chinese display labels, and to form field types. ToDBString and FromDBString mostly invert each
 * other: a few members map to table-style strings and back, and the rest round-trip through their
 * enum names. The round trip is not exact in every case. FromDBString also accepts
 * cardetectionrecord, report, reportforwrite and proprice, which ToDBString never produces, so
 * reading one of these and writing it back gives the enum name instead. An unknown non-empty
 * string throws a BusinessException rather than falling back to a default.
 */
using System;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
namespace ZalvoLio.Model
{
    public static class CrmBizObjectTypeDBMap
    {
        /// <summary>
        /// Returns the stored string for a type. None becomes null, and any member without its own
        /// case is written as its enum name, so Contract becomes "Contract".
        /// </summary>
        public static string ToDBString(this CrmBizObjectType t)
        {
            switch (t)
            {
                // Corrival, Demand and SWOTAnalyze map to SalesTask-prefixed strings, Annex maps
                // to Uploadfile, and the two office product bills map to OP-prefixed strings;
                // FromDBString reverses each of these.
                case CrmBizObjectType.Corrival:
                    return "SalesTaskComplete";
                case CrmBizObjectType.Demand:
                    return "SalesTaskDemand";
                case CrmBizObjectType.Annex:
                    return "Uploadfile";
                case CrmBizObjectType.SWOTAnalyze:
                    return "SalesTaskGeneral";
                case CrmBizObjectType.None:
                    return null;
                case CrmBizObjectType.OfficeProductStorageInBill:
                    return "OPStorageInBill";
                case CrmBizObjectType.OfficeProductStorageOutBill:
                    return "OPStorageOutBill";
                default:
                    return t.ToString();
            }
        }

        /// <summary>
        /// Matching ignores case: the switch compares the lowercased input and the fallback parse
        /// ignores case, so "UPLOADFILE" and "uploadfile" both give Annex.
        /// </summary>
        public static CrmBizObjectType FromDBString(string dbstr)
        {
            // Null is turned into an empty string so ToLower cannot throw; the empty string
            // matches no case and reaches the default branch.
            switch ((dbstr ?? string.Empty).ToLower())
            {
                case "salestaskcomplete":
                    return CrmBizObjectType.Corrival;
                case "salestaskdemand":
                    return CrmBizObjectType.Demand;
                case "salestaskgeneral":
                    return CrmBizObjectType.SWOTAnalyze;
                case "uploadfile":
                    return CrmBizObjectType.Annex;
                case "opstorageinbill":
                    return CrmBizObjectType.OfficeProductStorageInBill;
                case "opstorageoutbill":
                    return CrmBizObjectType.OfficeProductStorageOutBill;
                case "cardetectionrecord":
                    return CrmBizObjectType.CarMaintainBill;
                // Two stored strings both give AllCanReport, so this mapping is many-to-one, and
                // ToDBString(AllCanReport) returns "AllCanReport" rather than either of them.
                case "report":
                case "reportforwrite":
                    return CrmBizObjectType.AllCanReport;
                case "proprice":
                    return CrmBizObjectType.Price;
                default:
                    // Null and empty input both arrive here and give None, which pairs with
                    // ToDBString(None) returning null.
                    if (String.IsNullOrEmpty(dbstr))
                        return CrmBizObjectType.None;

                    CrmBizObjectType result;
                    // Any other string is parsed as an enum name with case ignored, so "contract"
                    // gives Contract. Enum.TryParse also accepts numeric strings, even ones that
                    // no member has as its value. A string that names no member throws a
                    // BusinessException carrying the not-found message.
                    if (!Enum.TryParse(dbstr, true, out result))
                        throw new BusinessException(CrmCommon.ENUMITEM_NOTFOUND);
                    else
                        return result;
            }
        }


        /// <summary>
        /// Gives the Chinese UI label for a type; a member without a case falls back to its enum
        /// name, so the result is never null.
        /// </summary>
        public static string ToDisplayName(this CrmBizObjectType o)
        {
            switch (o)
            {
                case CrmBizObjectType.Activity: return "工作活动";
                case CrmBizObjectType.ActivityRecord: return "活动进展";
                case CrmBizObjectType.AllCanReport: return "工作流";
                case CrmBizObjectType.Annex: return "附件";
                case CrmBizObjectType.Bbs: return "公司平台";
                case CrmBizObjectType.CallLog: return "来电";
                case CrmBizObjectType.Car: return "车辆";
                case CrmBizObjectType.CarMaintainBill: return "车辆维修";
                case CrmBizObjectType.CarMaintainRecord: return "车辆维修记录";
                case CrmBizObjectType.CarReserveRecord: return "车辆预订记录";
                case CrmBizObjectType.CarUseApplyBill: return "车辆使用申请";
                case CrmBizObjectType.CarUseRecord: return "车辆使用记录";
                case CrmBizObjectType.CarYearDetectionRecord: return "车辆年检记录";
                case CrmBizObjectType.Commodity: return "产品";
                case CrmBizObjectType.ContactPicture: return "联系人头像";
                case CrmBizObjectType.Contract: return "合同";
                case CrmBizObjectType.ContractExec: return "合同执行";
                case CrmBizObjectType.ContractType: return "合同类型";
                case CrmBizObjectType.CoOutEmail: return "关联邮件";
                case CrmBizObjectType.Corrival: return "竞争对手";
                case CrmBizObjectType.CustomerActivity: return "客户活动";
                case CrmBizObjectType.Demand: return "需求分析";
                case CrmBizObjectType.DigitalWeekTask: return "数字周目标";
                case CrmBizObjectType.EditorTemplate: return "编辑器模板";
                case CrmBizObjectType.Email: return "邮件";
                case CrmBizObjectType.Employee: return "职员";
                case CrmBizObjectType.Erp: return "往来";
                case CrmBizObjectType.Evolve: return "进展记录";
                case CrmBizObjectType.Fee: return "费用";
                case CrmBizObjectType.FeeRecord: return "费用进展";
                case CrmBizObjectType.Form: return "表单";
                case CrmBizObjectType.HeadPicture: return "职员头像";
                case CrmBizObjectType.ImMsg: return "即时消息";
                case CrmBizObjectType.Interunit: return "客户";
                case CrmBizObjectType.KPI: return "绩效考核";
                case CrmBizObjectType.Linkman: return "联系人";
                case CrmBizObjectType.Meet: return "会议";
                case CrmBizObjectType.MeetRoom: return "会议室";
                case CrmBizObjectType.MeetRoomReserveRecord: return "会议室预订记录";
                case CrmBizObjectType.MyTask: return "目标";
                case CrmBizObjectType.Notepaper: return "便签";
                case CrmBizObjectType.OfficeProductStorageInBill: return "办公用品入库";
                case CrmBizObjectType.OfficeProductStorageOutBill: return "办公用品领用";
                case CrmBizObjectType.OutEmail: return "外部邮件";
                case CrmBizObjectType.Price: return "报价";
                case CrmBizObjectType.ProductPicture: return "产品图片";
                case CrmBizObjectType.ProductProject: return "产品立项";
                case CrmBizObjectType.Project: return "项目";
                case CrmBizObjectType.Remind: return "提醒";
                case CrmBizObjectType.Requirement: return "需求管理";
                case CrmBizObjectType.ReturnedMoneyLog: return "回款记录";
                case CrmBizObjectType.SalesRegister: return "交易记录";
                case CrmBizObjectType.SalesTask: return "销售跟单";
                case CrmBizObjectType.SaleTaskRecord: return "销售进展记录";
                case CrmBizObjectType.Schedule: return "日程";
                case CrmBizObjectType.ScheduleResult: return "日程结果";
                case CrmBizObjectType.Service: return "服务";
                case CrmBizObjectType.ServiceProcess: return "服务处理";
                case CrmBizObjectType.SMS: return "短信";
                case CrmBizObjectType.SWOTAnalyze: return "SWOT分析";
                case CrmBizObjectType.WorkExperience: return "工作经历";
                case CrmBizObjectType.Inspect: return "检视";
                case CrmBizObjectType.Inspected: return "被检视";
                case CrmBizObjectType.EventTask: return "任务安排";
                case CrmBizObjectType.ServiceRequest: return "服务请求";
                case CrmBizObjectType.WorkLeave: return "请假";
                case CrmBizObjectType.Post: return "岗位职责";
                case CrmBizObjectType.SalesTarget: return "销售任务";
                case CrmBizObjectType.SalesTargetAdjust: return "销售任务调整";
                case CrmBizObjectType.Ordering: return "订货";
                case CrmBizObjectType.ReturnGoods: return "退货";
                case CrmBizObjectType.GatherSalesRegiter: return "交易收款";
                case CrmBizObjectType.Recording: return "呼叫中心录音";
                case CrmBizObjectType.Budget: return "编制";
                case CrmBizObjectType.BudgetAdjust: return "编制调整";
                case CrmBizObjectType.V3SalesOrder: return "V3销售订单";
                case CrmBizObjectType.GatherContract: return "合同收款";
                case CrmBizObjectType.Gather: return "收款";
                case CrmBizObjectType.WorkOut: return "外出";
                case CrmBizObjectType.WorkErrand: return "出差";
                case CrmBizObjectType.AttenNote: return "考勤备注";
                case CrmBizObjectType.InterunitProduct: return "客户产品";
                // ExpireFee and ServiceFee share one label, so a label cannot always be traced
                // back to a single type.
                case CrmBizObjectType.ExpireFee: return "服务收费";
                case CrmBizObjectType.ServiceFee: return "服务收费";
                case CrmBizObjectType.SalaryBill: return "工资条";
                default: return o.ToString();
            }
        }

        /// <summary>
        /// Maps a business object type to a form field type. Form maps to CustomerField, and every
        /// type not listed, None included, falls back to InterunitField, so that result cannot tell
        /// a real Interunit from an unmapped type.
        /// </summary>
        public static FormFieldType ToFormFieldType(this CrmBizObjectType o)
        {
            switch (o)
            {
                case CrmBizObjectType.Service: return FormFieldType.ServiceField;
                case CrmBizObjectType.Ordering: return FormFieldType.OrderingField;
                case CrmBizObjectType.ReturnGoods: return FormFieldType.ReturnGoodsField;
                case CrmBizObjectType.Commodity: return FormFieldType.CommodityField;
                case CrmBizObjectType.Contract: return FormFieldType.ContractField;
                case CrmBizObjectType.Form: return FormFieldType.CustomerField;
                case CrmBizObjectType.Employee: return FormFieldType.EmployeeField;
                case CrmBizObjectType.Interunit: return FormFieldType.InterunitField;
                case CrmBizObjectType.Price: return FormFieldType.PriceField;
                case CrmBizObjectType.SalesTask: return FormFieldType.SalesTaskField;
                case CrmBizObjectType.WorkLeave: return FormFieldType.WorkLeaveField;
                case CrmBizObjectType.Fee: return FormFieldType.FeeField;
                case CrmBizObjectType.Activity: return FormFieldType.ActivityField;
                default: return FormFieldType.InterunitField;
            }
        }

    }
}
