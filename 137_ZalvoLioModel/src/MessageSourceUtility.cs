/*
 * Translates between stored text, business object kinds and message source kinds. FromDBString
 * turns a stored string into one MessageSourceType, and fails with a BusinessException instead of
 * returning a default. CrmBizObjectType2MessageSourceType expands one business object kind into
 * every message source kind filed under it, so callers can match messages against a whole object
 * family. The two methods share no state and may be called in any order.
 */
using System;
using System.Collections.Generic;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Model
{
    public static class MessageSourceUtility
    {
        /// <summary>
        /// Parsing ignores case, so "bbsaudit" yields BBSAudit. Text that Enum.TryParse rejects,
        /// including null, raises a BusinessException with the CrmCommon.ENUMITEM_NOTFOUND resource
        /// rather than returning a value. A numeric string also parses, even when no member carries
        /// that number.
        /// </summary>
        public static MessageSourceType FromDBString(string dbstr)
        {
            MessageSourceType v;
            if (!Enum.TryParse(dbstr, true, out v))
            { throw new BusinessException(CrmCommon.ENUMITEM_NOTFOUND); }
            return v;
        }

        /// <summary>
        /// Builds a fresh list on each call, so callers may change it freely. Entries keep the
        /// order of the Add calls: Contract, for example, gives Contract, ContractPostil and
        /// ContractRecordPostil in that order. A kind with no case below yields an empty list
        /// rather than null, so callers should treat zero entries as no matching sources.
        /// </summary>
        public static List<MessageSourceType> CrmBizObjectType2MessageSourceType(CrmBizObjectType objecttype)
        {
            List<MessageSourceType> l = new List<MessageSourceType>();
            switch (objecttype)
            {
                case CrmBizObjectType.Bbs:
                    l.Add(MessageSourceType.BBS);
                    l.Add(MessageSourceType.BBSAudit);
                    l.Add(MessageSourceType.BBSReplay);
                    break;
                // MyTask falls through to EventTask, so both kinds return the same five task
                // sources: MyTask, MyTaskCheck, MyTaskPostil, MyTaskSummary and
                // MyTaskSummayPostil.
                case CrmBizObjectType.MyTask://待办任务 已确定的任务
                case CrmBizObjectType.EventTask://协办任务
                    l.Add(MessageSourceType.MyTask);
                    l.Add(MessageSourceType.MyTaskCheck);
                    l.Add(MessageSourceType.MyTaskPostil);
                    l.Add(MessageSourceType.MyTaskSummary);
                    l.Add(MessageSourceType.MyTaskSummayPostil);
                    break;
                case CrmBizObjectType.Schedule:
                    l.Add(MessageSourceType.Schedule);
                    l.Add(MessageSourceType.SchedulePostil);
                    break;
                case CrmBizObjectType.Interunit:
                    l.Add(MessageSourceType.Interunit);
                    l.Add(MessageSourceType.InterunitPostil);
                    break;
                // Besides the task and its postil, sales tasks also claim SalesTran, so a
                // SalesTask lookup returns three entries.
                case CrmBizObjectType.SalesTask:
                    l.Add(MessageSourceType.SaleTask);
                    l.Add(MessageSourceType.SaleTaskPostil);
                    l.Add(MessageSourceType.SalesTran);
                    break;
                case CrmBizObjectType.SalesRegister:
                    l.Add(MessageSourceType.SalesRegister);
                    break;
                case CrmBizObjectType.SalesTarget:
                    l.Add(MessageSourceType.SalesTarget);
                    break;
                case CrmBizObjectType.SalesTargetAdjust:
                    l.Add(MessageSourceType.SalesTargetAdjust);
                    break;
                // SaleTaskRecord maps only to the record check and record sign sources.
                case CrmBizObjectType.SaleTaskRecord:
                    l.Add(MessageSourceType.SalesTaskRecordCheck);
                    l.Add(MessageSourceType.SalesTaskRecordSign);
                    break;
                case CrmBizObjectType.Gather:
                    l.Add(MessageSourceType.Gather);
                    break;
                case CrmBizObjectType.Service:
                    l.Add(MessageSourceType.ServiceManage);
                    l.Add(MessageSourceType.ServiceNotice);
                    l.Add(MessageSourceType.servicePostil);
                    break;
                case CrmBizObjectType.Activity:
                    l.Add(MessageSourceType.Activity);
                    l.Add(MessageSourceType.ActivityPostil);
                    break;
                case CrmBizObjectType.Fee:
                    l.Add(MessageSourceType.Fee);
                    l.Add(MessageSourceType.FeePostil);
                    break;
                case CrmBizObjectType.Price:
                    l.Add(MessageSourceType.ProPrice);
                    l.Add(MessageSourceType.ProPricePostil);
                    break;
                case CrmBizObjectType.Contract:
                    l.Add(MessageSourceType.Contract);
                    l.Add(MessageSourceType.ContractPostil);
                    l.Add(MessageSourceType.ContractRecordPostil);
                    break;
                // AllCanReport covers the report source and its postil.
                case CrmBizObjectType.AllCanReport:
                    l.Add(MessageSourceType.Report);
                    l.Add(MessageSourceType.ReportPostil);
                    break;

                case CrmBizObjectType.CarUseApplyBill:
                    l.Add(MessageSourceType.CarUseApplyBill);
                    break;

                case CrmBizObjectType.CarMaintainBill:
                    l.Add(MessageSourceType.CarMaintainBill);
                    break;

                case CrmBizObjectType.Car:
                    l.Add(MessageSourceType.Car);
                    break;

                case CrmBizObjectType.Meet:
                    l.Add(MessageSourceType.Meet);
                    break;

                case CrmBizObjectType.MeetRoom:
                    l.Add(MessageSourceType.MeetRoom);
                    break;

                case CrmBizObjectType.OfficeProductStorageInBill:
                    l.Add(MessageSourceType.OfficeProductStorageInBill);
                    break;

                case CrmBizObjectType.OfficeProductStorageOutBill:
                    l.Add(MessageSourceType.OfficeProductStorageOutBill);
                    break;
                // The work leave, work out, work errand and service fee kinds each map only to
                // their audit source, one entry apiece.
                case CrmBizObjectType.WorkLeave:
                    l.Add(MessageSourceType.WorkLeaveAudit);
                    break;
                case CrmBizObjectType.WorkOut:
                    l.Add(MessageSourceType.WorkOutAudit);
                    break;
                case CrmBizObjectType.WorkErrand:
                    l.Add(MessageSourceType.WorkErrandAudit);
                    break;
                case CrmBizObjectType.ServiceFee:
                    l.Add(MessageSourceType.ServiceFeeAudit);
                    break;
            }
            // Reached with an empty list when objecttype matched no case, because the switch has
            // no default branch.
            return l;
        }
    }
}
