/*
 * Returns one page of sales tasks for a mobile list, filtered by an optional date range, keywords,
 * style and attention flag. It also marks on each task whether the current user may approve or
 * sign it now. Parameters are read by name from the command. Any exception is caught and returned
 * as a failed FetchResult carrying the exception message.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Mobile.Bll
{
    public class GetSalesTaskList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {

                CmdLight cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                int pageIndex = cmd.PageIndex;
                int pageSize = cmd.PageSize;

                DateTime? beginDate, endDate;

                string keyWords = null;
                string styleTypeId = null;

                // A missing parameter gives null, and null leaves that filter unset.
                beginDate = MobileParametersHandle.ReadDateTime(cmd.Parameters, "BeginDate");
                endDate = MobileParametersHandle.ReadDateTime(cmd.Parameters, "EndDate");
                keyWords = MobileParametersHandle.ReadString(cmd.Parameters, "Keywords");
                styleTypeId = MobileParametersHandle.ReadString(cmd.Parameters, "StyleTypeID");
                int? isAttention = MobileParametersHandle.ReadInt(cmd.Parameters, "IsAttention");

                SalesTaskFilter filter = new SalesTaskFilter
                {
                    DtmStartDate = beginDate.HasValue ? beginDate.Value.ToShortDateString() : null,
                    DtmEndDate = endDate.HasValue ? endDate.Value.AddDays(1).ToShortDateString() : null,
                    Keywords = keyWords,
                    ChvStyle = styleTypeId,
                    isMobile = 1,
                    isAttention = isAttention.HasValue ? isAttention.Value : 0
                };

                ListAndTotalCount<SalesTaskInfo> dataItems = new SalesTaskManager(this.CurrentUser).GetSalesTaskList(filter, pageIndex, pageSize, 0);
                if (dataItems.List != null)
                {

                    FlowCoEmployeeManager manager = new FlowCoEmployeeManager(CrmBizObjectType.SalesTaskProcessNote, this.CurrentUser);
                    int checkId = 0, signId = 0;
                    foreach (SalesTaskInfo info in dataItems.List)
                    {
                        // Both IDs and flags are reset for each task so that values from the
                        // previous task never carry over. A task with CheckRecordID 0 skips the
                        // lookup and keeps both flags false.
                        checkId = 0;
                        signId = 0;
                        info.AllowCheck = false;
                        info.AllowSign = false;
                        if (info.CheckRecordID != 0)
                        {
                            // The out parameters return the IDs of the current user's approval
                            // entry and signing entry. Those entries are then found in the
                            // returned list by ID.
                            List<FlowCoEmployeeInfo> infos = manager.GetCoCheckAndSignInfoForEmployee(info.CheckRecordID + "", this.CurrentUser.TypeID, out checkId, out signId);
                            FlowCoEmployeeInfo checkInfo = infos.Find(c => c.ID == checkId);
                            // Approval is allowed only while the user's own approval entry still
                            // has opinion Checking, meaning no action has been taken yet. Signing
                            // follows the same rule.
                            info.AllowCheck = checkInfo != null && CheckActionTypeDBMap.FromDBString(checkInfo.Opinion) == CheckActionType.Checking; //是否允许审核
                            FlowCoEmployeeInfo signInfo = infos.Find(s => s.ID == signId);
                            info.AllowSign = signInfo != null && SignActionTypeDBMap.FromDBString(signInfo.Opinion) == SignActionType.NotSigned; //是否允许签收
                        }
                    }
                }

                FetchResult result = new FetchResult { IsSuccess = true };
                // RowCount is the total across all pages, not the number of tasks on this page.
                result.RowCount = dataItems.TotalCount;
                result.Entities = new List<object>();
                // The tasks are copied one by one into Entities as plain objects, in the order the
                // manager returned them.
                dataItems.List.ForEach(item =>
                {
                    (result.Entities as List<object>).Add(item);
                });
                return result;
            }
            catch (Exception ex)
            {
                // Only the message is returned. The stack trace is not included in the result.
                return new FetchResult { IsSuccess = false, Msg = ex.Message };
            }
        }

    }
}
