/*
 * Returns one page of the current user's activities from the stored procedure
 * spCRM_ActivityListMine, filtered by the date range, keywords and status in the command. The
 * total row count is taken from the first row and added as the @TotalCount out parameter. Each
 * returned row is then enriched in place with its check status code and display name, its auditor
 * and signer lists, and the Allow flags that tell the client which actions to offer. Rows without
 * a workflow instance get these from co-employee settings and record rights; rows inside a
 * workflow get them from the instance's current node.
 */
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.PubBusiness.CommonBusiness;
using System;
using System.Collections.Generic;
using ZalvoLio.Business.Flow;
using System.Data;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 活动清单
    /// </summary>
    public class GetActivityList : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            CmdLight param = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            // DateTime.Parse throws when BeginDate or EndDate is missing or not a date, so both
            // dates are required in the command.
            string begin = (param.Parameters as IDictionary<string, object>)["BeginDate"] as string;
            string end = (param.Parameters as IDictionary<string, object>)["EndDate"] as string;
            string keywords = (param.Parameters as IDictionary<string, object>)["Keywords"] as string;
            string status = (param.Parameters as IDictionary<string, object>)["Status"] as string;
            // Page number and size are turned into strings here, while the procedure parameters
            // that receive them are declared as Int32.
            string pageindex = param.PageIndex.ToString();
            string pagesize = param.PageSize.ToString();
            CmdWrapper cmd = CmdHelper.CommandProc<ActivityInfoForList>();
            cmd.Text = "spCRM_ActivityListMine";
            // Only keywords, dates, status, creator and paging come from the request.
            // Classifications, department, delete flag, sort order and the remaining filters are
            // fixed values, so the procedure runs with the same settings for every call.
            cmd.Parameters = new List<DbParam>
            {
                CmdHelper.CreateParam("@chvKeywords", keywords, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvStyle", string.Empty, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@dtmDateLowerLimit", UtilityManager.ToMorning(DateTime.Parse(begin)), DataType.DateTime, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@dtmDateUpperLimit", UtilityManager.ToLateNight(DateTime.Parse(end)), DataType.DateTime, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@intClassification1", 0, DataType.Int32, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@intClassification2",0, DataType.Int32, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvDepartment", "001", DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvStatus", status, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvSignState", string.Empty, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@CreatorTypeID", CurrentUser.TypeID, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvDelFlag", "0", DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvSortField", null, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvInterunitTypeID", null, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@intPageNo", pageindex, DataType.Int32, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@intCount", pagesize, DataType.Int32, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@isDesc", false, DataType.Boolean, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@signer", null, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@checker", null, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@chvCustormCondition", string.Empty, DataType.String, direction:ParamDirection.Input),
                CmdHelper.CreateParam("@returnAll", 0, DataType.Int32, direction:ParamDirection.Input)
            };
            var re = DbContext.Execute(cmd);
            // Every row carries the total, so the first row's RecordCount is used. For example, a
            // page of 20 rows out of 57 gives @TotalCount 57, and an empty page gives 0.
            re.OutParams.Add(new OutParam() { Name = "@TotalCount", value = re.Entities == null || re.Entities.Count == 0 ? 0 : (re.Entities[0] as ActivityInfoForList).RecordCount });

            //补充按钮的权限
            if(re != null && re.Entities != null && re.Entities.Count > 0)
            {
                RightManager manager = new RightManager(CurrentUser);
                WorkFlowManager flowManager = new WorkFlowManager(CurrentUser);

                OperationRightType right = manager.GetOperationRight(RightModuleOpType.Read, "");
                int readbit = 0;
                string creatorTypeId = "";

                int checkbit = 0;
                int receiveId = 0;
                int canEdit = 0;
                int depBit = 0;
                int signId = 0;
                int canAudit = 0;
                int noqualfy = 0;
                int canReceive = 0;
                string strcourse = "";
                foreach (ActivityInfoForList item in re.Entities)
                {
                    // A status string that CheckStateTypeDBMap cannot map gives CheckStatus 0.
                    // Without a workflow instance it also gives an empty status name.
                    CheckStateType? state = CheckStateTypeDBMap.FromDBString2(item.Status);
                    item.CheckStatus = state.HasValue ? (int)state : 0;
                    if (string.IsNullOrEmpty(item.WFInstanceTypeId))
                    {
                        item.CheckStatusName = state.HasValue ? state.Value.GetNamedEnumItemDisplayName() : string.Empty;
                    }
                    else
                    {
                        // A missing WFStatus counts as 0 before it is shown as a FlowStatusType
                        // name.
                        if (item.WFStatus == null) item.WFStatus = 0;
                        item.CheckStatusName = ((FlowStatusType)item.WFStatus.Value).GetNamedEnumItemDisplayName();
                    }
                    // The lists and Allow flags are reset for every row, so a row starts with no
                    // actions allowed and is granted only what the branch below finds.
                    item.SignedList = new List<EnumInfo>();
                    item.AuditorList = new List<EnumInfo>();
                    item.AllowCheck = false;
                    item.AllowSign = false;
                    item.AllowWriter = false;
                    item.AllowReturn = false;
                    item.AllowAgainWriter = false;
                    if (string.IsNullOrWhiteSpace(item.WFInstanceTypeId))
                    {
                        // Co-employees of type Check become auditors and those of type Signatary
                        // become signers; other types are skipped.
                        foreach (FlowCoEmployeeInfo coItem in new FlowCoEmployeeManager(CrmBizObjectType.Activity, CurrentUser).GetCoCheckAndSignInfoForEmployee(item.TypeID, CurrentUser.TypeID, out depBit, out signId))
                        {
                            if (coItem.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                            {
                                item.AuditorList.Add(new EnumInfo() { Id = coItem.EmployeeTypeID, Name = coItem.EmployeeName });
                            }
                            if (coItem.FlowCoEmployeeType == FlowCoEmployeeType.Signatary)
                            {
                                item.SignedList.Add(new EnumInfo() { Id = coItem.EmployeeTypeID, Name = coItem.EmployeeName });
                            }
                        }
                        manager.GetSingleRecordRight(CrmBizObjectType.Activity, RightModuleOpType.Read, RightModuleViewType.CourseSheet, item.TypeID,
                          out readbit, out creatorTypeId);
                        // The record's read bits are treated as OperationRightType flags. For
                        // example, when the Audit bit is set, AllowCheck is true whatever other
                        // bits are set, and the same test on SignPerson sets AllowSign.
                        right = (OperationRightType)readbit;

                        item.AllowCheck = (right & OperationRightType.Audit) == OperationRightType.Audit;//审批权限
                        item.AllowSign = (right & OperationRightType.SignPerson) == OperationRightType.SignPerson;//签收权限
                    }
                    else
                    {
                        
                        WorkFlowInstanceInfo WFIInfo = flowManager.GetWorkFlowInstanceByTypeId(item.WFInstanceTypeId);
                        // The employees of the instance's current node are sorted into the two
                        // lists by their Style column. Rows with any other Style are ignored.
                        DataTable dt = new WorkFlowManageDAL().SelectEmployeeByNode(WFIInfo.TypeID, WFIInfo.NodeID.Value);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (dr["Style"].ToString()=="Signatary")
                                {
                                    item.AuditorList.Add(new EnumInfo() { Id = dr["EmployeeTypeID"].ToString(), Name = dr["EmployeeName"].ToString() });
                                }
                                if (dr["Style"].ToString() == "Writor")
                                {
                                    item.SignedList.Add(new EnumInfo() { Id = dr["EmployeeTypeID"].ToString(), Name = dr["EmployeeName"].ToString() });
                                }
                            }
                        }
                        // canEdit and depBit come from CheckModify. canAudit and canReceive come
                        // from the process info, and a value of 1 means allowed. noqualfy is
                        // written by both calls, and the second call's value is the one kept.
                        new WorkFlowManageDAL().CheckModify(CurrentUser.TypeID, WFIInfo.NodeID.Value, WFIInfo.TypeID, out canEdit, out depBit, out noqualfy);
                        flowManager.GetWorkFlowProcessInfo(WFIInfo.TypeID, WFIInfo.NodeID.Value, out canAudit, out canReceive, out noqualfy, out signId, out receiveId);
                        item.AllowCheck = canAudit == 1;
                        item.AllowSign = canReceive == 1;
                        item.AllowWriter = canEdit == 1;
                        // Returning needs all three conditions: depBit 1, the current user being
                        // the row's creator, and the instance still in Draft.
                        item.AllowReturn = depBit == 1 && item.CreatorTypeID == CurrentUser.TypeID && WFIInfo.IsEnd == FlowStatusType.Draft;
                        // Rewriting is offered only to a user who may edit while the instance is
                        // still a draft.
                        item.AllowAgainWriter = item.AllowWriter && WFIInfo.IsEnd == FlowStatusType.Draft;
                    }
                }
            }
            // The same result object is returned, with its rows changed in place and the total
            // count added.
            return re;
        }
    }
}
