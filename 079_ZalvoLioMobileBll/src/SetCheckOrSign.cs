/*
 * Applies one approval (check) or sign-off action from the mobile client to a business record and
 * reports success or failure. Excute reads the first FlowInfo entity and branches on CheckOrSing
 * (1 for check, 2 for sign), then on the record's CrmBizObjectType, into three groups. Flow
 * records are saved through FlowCoEmployeeManager and then get a type-specific send call.
 * Office-product and car records go through CheckAndSignManager plus an IResourceCheck or
 * IResourceSign built by the two private factory methods. Money-gather records are remapped to
 * GetMoney or PayMoney. Any exception is turned into a failed FetchResult carrying the exception
 * message.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.GatherManager;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Plugin.WorkAttendance;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 审批动作
    /// </summary>
    public class SetCheckOrSign:BllBase
    {
        /// <summary>
        /// Returns IsSuccess true whenever no early validation fails and nothing throws. That
        /// includes CheckOrSing being neither 1 nor 2, a type that matches no case, and a resource
        /// refusing the action through CanCheck or CanSign; in those cases no save or state update
        /// is made here.
        /// </summary>
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                // Only the first entity of the command is processed; any further entities in
                // Entities are ignored.
                FlowInfo check = JsonConvert.DeserializeObject<CmdLight<FlowInfo>>(cmdJson).Entities.FirstOrDefault();
                // A blank or whitespace-only CoObjectID is rejected before any manager is built or
                // anything is saved.
                if (string.IsNullOrWhiteSpace(check.CoObjectID))
                {
                    return new FetchResult() { IsSuccess = false, Msg = "执行动作对象不能为空。" };
                }


                // An empty LastModifyDate becomes null; otherwise Convert.ToDateTime parses it,
                // and an unparseable value throws and ends in the outer catch as a failure. The
                // value is passed to CanCheck and CanSign and stored on every FlowCoEmployeeInfo
                // built below.
                DateTime? lastModifyDate = string.IsNullOrWhiteSpace(check.LastModifyDate) ? (DateTime?)null : Convert.ToDateTime(check.LastModifyDate);

                // The integer is cast without a range check, so a value naming no enum member
                // matches no case below and the call returns success having done nothing.
                CrmBizObjectType cobjectType = (CrmBizObjectType)check.CrmBizObjectType;
                // Passed by ref to the per-type send calls below.
                CrmMsgSendResult result = new CrmMsgSendResult();

                // 1 selects the check path and 2 the sign path; any other value skips both and
                // still returns success.
                if (check.CheckOrSing==1)
                {
                    switch (cobjectType)
                    {
                        // These ten types share one flow: an optional fee budget gate, then a
                        // saved FlowCoEmployeeInfo, then a type-specific follow-up in the inner
                        // switch.
                        case CrmBizObjectType.BBS:  //论坛主题管理 
                        case CrmBizObjectType.Activity:  //活动
                        case CrmBizObjectType.Fee:  //费用申请
                        case CrmBizObjectType.Price:  //报价
                        case CrmBizObjectType.Contract:  //合同
                        case CrmBizObjectType.WorkLeave:  //请假
                        case CrmBizObjectType.WorkOut:
                        case CrmBizObjectType.WorkErrand:
                        case CrmBizObjectType.MyTask:  //任务
                        case CrmBizObjectType.SaleTaskRecord:  //销售任务记录单
                            #region
                            // The budget gate runs only for fee records and only when the action
                            // type is 0; any other action type on a fee skips it.
                            if (cobjectType == CrmBizObjectType.Fee&& check.CheckOrSingActionType==0)
                            {
                                FeeManager feeManager = new FeeManager(CurrentUser);
                                // The returned DataSet is read as eight result tables, and a row
                                // in any one of them counts as a failed validation.
                                DataSet ds = feeManager.GetFeeCheckBeforeValidation(check.CoObjectID);
                                bool isOperate = true;
                                // If the DataSet does not have exactly eight tables, isOperate
                                // stays true and the gate lets the action through.
                                if (ds.Tables.Count == 8)
                                {
                                    if (ds.Tables[0].Rows.Count > 0 || ds.Tables[1].Rows.Count > 0 || ds.Tables[2].Rows.Count > 0 ||
                                        ds.Tables[3].Rows.Count > 0 || ds.Tables[4].Rows.Count > 0 || ds.Tables[5].Rows.Count > 0 ||
                                        ds.Tables[6].Rows.Count > 0 || ds.Tables[7].Rows.Count > 0)
                                    {
                                        isOperate = false;
                                    }
                                }
                                // IsFeeCheck from the client overrides the gate. Example: table 3
                                // holds one row and IsFeeCheck is false, so the over-budget
                                // message is returned and nothing is saved; with IsFeeCheck true
                                // the same fee is processed.
                                if (!isOperate &&!check.IsFeeCheck)
                                {
                                    return new FetchResult() { IsSuccess = false, Msg = "该费用已超出预算，请返回确认后再审批。" };
                                }
                            }

                            // The approver's step record holds the current user's TypeID, the
                            // client-supplied row Id, the action mapped to its database opinion
                            // string, and FlowCoEmployeeType.Check.
                            FlowCoEmployeeInfo iInfo = new FlowCoEmployeeInfo();
                            iInfo.CoObjectID = check.CoObjectID;
                            iInfo.Opinion = CheckActionTypeDBMap.ToDBString((CheckActionType)check.CheckOrSingActionType);
                            iInfo.EmployeeTypeID = CurrentUser.TypeID;
                            iInfo.ID = Convert.ToInt32(check.Id);
                            iInfo.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                            iInfo.CoObjectType = cobjectType;
                            iInfo.Remark = check.Remark;
                            iInfo.LastModifyDate = lastModifyDate;

                            // The save runs before the per-type follow-up, so the reads the
                            // follow-up makes (contract details, sales task record) come after
                            // this step has been stored.
                            FlowCoEmployeeManager coEmployeeManager = new FlowCoEmployeeManager(cobjectType, CurrentUser);
                            coEmployeeManager.Save(iInfo);

                            // Each type sends its own follow-up; Contract and SaleTaskRecord also
                            // update money or task values first.
                            switch (cobjectType)
                            {
                                case CrmBizObjectType.BBS:  //论坛主题管理                           
                                    BBsTopicManager topicManager = new BBsTopicManager(CurrentUser);
                                    topicManager.BbsCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Activity:  //活动                          
                                    FlowSendMsgManager ADal = new FlowSendMsgManager(CurrentUser);
                                    ADal.ActivityCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Fee:  //费用申请
                                    FlowSendMsgManager FDal = new FlowSendMsgManager(CurrentUser);
                                    FDal.FeeCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Price:  //报价
                                    FlowSendMsgManager PDal = new FlowSendMsgManager(CurrentUser);
                                    PDal.PriceCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Contract:  //合同
                                    ContractManager contractManager = new ContractManager(CurrentUser);
                                    // The contract is read after the save above. Its receivable
                                    // money is edited only when its check status is CheckPass, and
                                    // a null ContractMoney is passed as zero.
                                    ContractDetail detail = contractManager.GetConractDetails(iInfo.CoObjectID);
                                    if (detail.CheckStatus.HasValue&& detail.CheckStatus.Value == CheckStateType.CheckPass)
                                    { 
                                        contractManager.EditArMoney(detail.TypeID, detail.ContractMoney ?? decimal.Zero);
                                    }
                                    FlowSendMsgManager ctmDal = new FlowSendMsgManager(CurrentUser);
                                    ctmDal.ContractCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.WorkLeave:  //请假
                                    Plugin.WorkAttendance.WorkLeaveManager wlDal = new Plugin.WorkAttendance.WorkLeaveManager(CurrentUser);
                                    wlDal.WorkLeaveCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.WorkOut:
                                    Plugin.WorkAttendance.WorkOutManager womDal = new Plugin.WorkAttendance.WorkOutManager(CurrentUser);
                                    womDal.WorkOutCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.WorkErrand:
                                    Plugin.WorkAttendance.WorkErrandManager weem = new Plugin.WorkAttendance.WorkErrandManager(CurrentUser);
                                    weem.WorkErrandCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.MyTask:  //任务
                                    FlowSendMsgManager tDal = new FlowSendMsgManager(CurrentUser);
                                    tDal.MyTaskCheckSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.SaleTaskRecord:  //销售任务记录单
                                                                        //调用审核动态改变任务状态的通用方法
                                    SalesTaskManager salesTaskManager = new SalesTaskManager(this.CurrentUser);
                                    // The CoObjectID string is converted to the integer record id;
                                    // a non-numeric value throws into the outer catch, which
                                    // reports failure after the step was already saved.
                                    SalesTaskRecordInfo salesTaskRecordInfo = salesTaskManager.GetSalesTaskRecordInfo(Convert.ToInt32(iInfo.CoObjectID));
                                    // The task is read by the record's task type; a failure here
                                    // makes the whole action return failure.
                                    SalesTaskInfo salesTaskInfo = salesTaskManager.GetSalesTaskDetail(salesTaskRecordInfo.CoSaleTaskTypeID);

                                    SaleTaskLevelManageDAL salesTaskLevelManageDAL = new SaleTaskLevelManageDAL();
                                    salesTaskLevelManageDAL.SelectSaleTaskLevelOfAlert(salesTaskInfo.Style);

                                    SalesTaskManagerDAL salesTaskManagerDAL = new SalesTaskManagerDAL();

                                    // When the record has passed and its status differs from the
                                    // task's current status, a detail row of Type 1 is inserted.
                                    // It holds the record's task type, last modify date, status,
                                    // amount (null as 0) and description, with the current user as
                                    // creator. Example: task status 2 and record status 3 give one
                                    // inserted row; if both were 3, none would be.
                                    if (salesTaskRecordInfo.CheckStatus == CheckStateType.CheckPass)
                                    {
                                        if (salesTaskRecordInfo.CoSaleTaskStatusID != salesTaskInfo.StatusID)
                                        {
                                            SalesTaskDetailInfo detailModel = new SalesTaskDetailInfo { SalesTaskTypeID = salesTaskRecordInfo.CoSaleTaskTypeID, Date = salesTaskRecordInfo.LastModifyDate, StatusID = salesTaskRecordInfo.CoSaleTaskStatusID, Sum = salesTaskRecordInfo.LastMoney ?? (decimal)0.00, Type = 1, CreatorTypeID = this.CurrentUser.TypeID, Description = salesTaskRecordInfo.Description };
                                            salesTaskManagerDAL.InsertSalesTaskDetail(detailModel);
                                        }
                                    }
                                    // Also only on CheckPass, the task's date, value and status
                                    // are overwritten from the record, whether or not the status
                                    // changed.
                                    if (salesTaskRecordInfo.CheckStatus == CheckStateType.CheckPass)
                                    {
                                        salesTaskManagerDAL.UpdateSalesTaskValue(salesTaskRecordInfo.LastModifyDate, salesTaskRecordInfo.LastMoney, salesTaskRecordInfo.CoSaleTaskStatusID.Value, salesTaskRecordInfo.CoSaleTaskTypeID);
                                    }

                                    // The record's own check step is processed last, after the
                                    // task values were updated from it.
                                    salesTaskManager.CheckSalesTaskRecord(iInfo, null);
                                    break;
                            }
                            #endregion
                            break;
                        // These four resource types do not use FlowCoEmployeeManager; their steps
                        // go through CheckAndSignManager and the matching IResourceCheck.
                        case CrmBizObjectType.OfficeProductStorageInBill:  //办公用品入库单
                        case CrmBizObjectType.OfficeProductStorageOutBill:  //办公用品出库单
                        case CrmBizObjectType.CarUseApplyBill:  //车辆用途申请单
                        case CrmBizObjectType.CarMaintain:  //车辆维护单
                            #region
                            CheckAndSignManager checkManager = new CheckAndSignManager(cobjectType, check.CoObjectID, CurrentUser);
                            CheckActionType checkActionType = (CheckActionType)check.CheckOrSingActionType;
                            // GetResourceCheckInterface gives null for any type other than these
                            // four. CanCheck receives the client's last modify date, and when
                            // either gate fails no action is taken while the call still reports
                            // success.
                            IResourceCheck resourceCheck = GetResourceCheckInterface(cobjectType, CurrentUser);
                            if (resourceCheck != null && resourceCheck.CanCheck(check.CoObjectID, lastModifyDate))
                            {
                                // Agree, Refuse and CheckContinue are handled; any other check
                                // action does nothing.
                                if (checkActionType == CheckActionType.Agree)
                                {
                                    // A true result from CheckPass leads to the all-passed
                                    // handling below. False leaves the record in Checking and
                                    // sends only the step message.
                                    if (checkManager.CheckPass(CurrentUser.TypeID, check.Remark))
                                    {
                                        // The connection comes from checkManager, so the state
                                        // update and the all-passed work commit or roll back
                                        // together.
                                        DbConnection conn = checkManager.GetConnObjectForTran();
                                        DbTransaction tran = null;
                                        bool isRollback = false;
                                        // On success the transaction commits, and the finally
                                        // block, after closing the connection, sends both the step
                                        // message and the all-passed message.
                                        try
                                        {
                                            conn.Open();
                                            tran = conn.BeginTransaction();
                                            resourceCheck.UpdateCheckState(tran, check.CoObjectID, CheckStateType.CheckPass);
                                            resourceCheck.AllCheckPassedAfter(tran, check.CoObjectID, CurrentUser.TypeID);
                                            tran.Commit();
                                        }
                                        catch (Exception)
                                        {
                                            // On failure the transaction is rolled back and the
                                            // exception is rethrown. The finally block still runs
                                            // first, and only then does the outer catch turn the
                                            // exception into a failed result.
                                            if (tran != null)
                                            {
                                                tran.Rollback();
                                                isRollback = true;
                                            }
                                            throw;
                                        }
                                        finally
                                        {
                                            // Closed whether or not the transaction committed.
                                            if (conn != null)
                                            {
                                                conn.Close();
                                            }
                                            // Messages go out only when no rollback happened;
                                            // after a rollback CheckContinue is called for the
                                            // current user with a null remark instead.
                                            if (!isRollback)
                                            {
                                                resourceCheck.CheckAfterSendMsg(check.CoObjectID, checkActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                                resourceCheck.AllCheckPassedAfterSendMsg(check.CoObjectID, CurrentUser.TypeID, CurrentUser.Name, null);
                                            }
                                            else
                                            {
                                                checkManager.CheckContinue(CurrentUser.TypeID, null);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Not every step has passed yet, so the state is set to
                                        // Checking without a transaction (null).
                                        resourceCheck.UpdateCheckState(null, check.CoObjectID, CheckStateType.Checking);
                                        resourceCheck.CheckAfterSendMsg(check.CoObjectID, checkActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                    }
                                }
                                else if (checkActionType == CheckActionType.Refuse)
                                {
                                    // A refusal records the rejection with the remark, marks the
                                    // record CheckFailure and notifies.
                                    checkManager.CheckReject(CurrentUser.TypeID, check.Remark);
                                    resourceCheck.UpdateCheckState(null, check.CoObjectID, CheckStateType.CheckFailure);
                                    resourceCheck.CheckAfterSendMsg(check.CoObjectID, checkActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                }
                                else if (checkActionType == CheckActionType.CheckContinue)
                                {
                                    // CheckContinue records the step with the remark and puts the
                                    // record back to Checking.
                                    checkManager.CheckContinue(CurrentUser.TypeID, check.Remark);
                                    resourceCheck.UpdateCheckState(null, check.CoObjectID, CheckStateType.Checking);
                                    resourceCheck.CheckAfterSendMsg(check.CoObjectID, checkActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                }
                            }
                            #endregion
                            break;
                        // GetMoney, PayMoney and Gather records are all loaded through
                        // GatherManager. The step is then saved under GetMoney or PayMoney, never
                        // under Gather.
                        case CrmBizObjectType.GetMoney:  //来款来访登记单//回款
                        case CrmBizObjectType.PayMoney:  //付款
                        case CrmBizObjectType.Gather:  //来款来访登记单//回款//付款
                            #region
                            GatherManager gatherManager = new GatherManager(CurrentUser);
                            // int.Parse throws on a non-numeric CoObjectID, and the outer catch
                            // reports that as a failure before anything is saved.
                            GatherInfo gatherDetail = gatherManager.GetDetails(int.Parse(check.CoObjectID));
                            // A Gather record is stored under GetMoney or PayMoney according to
                            // its GatherType: GetMoney, or PayMoney for any other type.
                            CrmBizObjectType objtype = (gatherDetail.GatherType == GatherType.GetMoney) ? CrmBizObjectType.GetMoney : CrmBizObjectType.PayMoney;

                            // iInfo and coEmployeeManager are declared in the first section of
                            // this switch. All sections of one switch share a scope, so they are
                            // reassigned here and not declared again.
                            iInfo = new FlowCoEmployeeInfo();
                            iInfo.CoObjectID = check.CoObjectID;
                            iInfo.Opinion = CheckActionTypeDBMap.ToDBString((CheckActionType)check.CheckOrSingActionType);
                            iInfo.EmployeeTypeID =CurrentUser.TypeID;
                            iInfo.ID = Convert.ToInt32(check.Id);
                            iInfo.FlowCoEmployeeType = FlowCoEmployeeType.Check;
                            iInfo.CoObjectType = objtype;
                            iInfo.Remark = check.Remark;
                            iInfo.LastModifyDate = lastModifyDate;

                            coEmployeeManager = new FlowCoEmployeeManager(objtype, CurrentUser);
                            coEmployeeManager.Save(iInfo);

                            // Read again after the save so CheckState reflects this action.
                            gatherDetail = gatherManager.GetDetails(int.Parse(check.CoObjectID));
                            if (gatherDetail.CheckState == CheckStateType.CheckPass)
                            {
                                // Registered money is adjusted only once the record is fully
                                // passed. A missing amount counts as zero.
                                gatherManager.EditSaleLogMoney(gatherDetail.GatherType, gatherDetail.ID, gatherDetail.CoSaleRegisterTypeID, gatherDetail.nGetMoney ?? decimal.Zero);
                            }
                            // The check notification is sent whether or not the record passed.
                            gatherManager.CheckSend(iInfo, ref result, null);
                            #endregion
                            break;
                    }
                }
                else if(check.CheckOrSing==2)
                {
                    // The sign path mirrors the check path's three groups, but it records
                    // FlowCoEmployeeType.Sign and has no fee budget gate. It also changes no
                    // contract, sales task or gather amounts.
                    switch (cobjectType)
                    {
                        case CrmBizObjectType.BBS:  //论坛主题管理 
                        case CrmBizObjectType.Activity:  //活动
                        case CrmBizObjectType.Fee:  //费用申请
                        case CrmBizObjectType.Price:  //报价
                        case CrmBizObjectType.Contract:  //合同
                        case CrmBizObjectType.WorkLeave:  //请假
                        case CrmBizObjectType.WorkOut:
                        case CrmBizObjectType.WorkErrand:
                        case CrmBizObjectType.MyTask:  //任务
                        case CrmBizObjectType.SaleTaskRecord:  //销售任务记录单
                            #region
                            // Declared anew here because this switch is a separate statement with
                            // its own scope. The opinion comes from SignActionTypeDBMap.
                            FlowCoEmployeeInfo iInfo = new FlowCoEmployeeInfo();
                            iInfo.CoObjectID = check.CoObjectID;
                            iInfo.Opinion = SignActionTypeDBMap.ToDBString((SignActionType)check.CheckOrSingActionType);
                            iInfo.EmployeeTypeID = CurrentUser.TypeID;
                            iInfo.ID =Convert.ToInt32(check.Id);
                            iInfo.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                            iInfo.CoObjectType = cobjectType;
                            iInfo.Remark = check.Remark;
                            iInfo.LastModifyDate = lastModifyDate;

                            // Saved before the per-type sign notification, as on the check path.
                            FlowCoEmployeeManager coEmployeeManager = new FlowCoEmployeeManager(cobjectType, CurrentUser);
                            coEmployeeManager.Save(iInfo);

                            switch (cobjectType)
                            {
                                case CrmBizObjectType.BBS:  //论坛主题管理                           
                                    BBsTopicManager topicManager = new BBsTopicManager(CurrentUser);
                                    topicManager.BbsSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Activity:  //活动                          
                                    FlowSendMsgManager ADal = new FlowSendMsgManager(CurrentUser);
                                    ADal.ActivitySignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Fee:  //费用申请
                                    FlowSendMsgManager FDal = new FlowSendMsgManager(CurrentUser);
                                    FDal.FeeSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Price:  //报价
                                    FlowSendMsgManager PDal = new FlowSendMsgManager(CurrentUser);
                                    PDal.PriceSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.Contract:  //合同
                                    FlowSendMsgManager ctmDal = new FlowSendMsgManager(CurrentUser);
                                    ctmDal.ContractSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.WorkLeave:  //请假
                                    Plugin.WorkAttendance.WorkLeaveManager wlDal = new Plugin.WorkAttendance.WorkLeaveManager(CurrentUser);
                                    wlDal.WorkLeaveSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.WorkOut:
                                    Plugin.WorkAttendance.WorkOutManager womDal = new Plugin.WorkAttendance.WorkOutManager(CurrentUser);
                                    womDal.WorkOutSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.WorkErrand:
                                    Plugin.WorkAttendance.WorkErrandManager weem = new Plugin.WorkAttendance.WorkErrandManager(CurrentUser);
                                    weem.WorkErrandSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.MyTask:  //任务
                                    FlowSendMsgManager tDal = new FlowSendMsgManager(CurrentUser);
                                    tDal.MyTaskSignSend(iInfo, ref result, null);
                                    break;
                                case CrmBizObjectType.SaleTaskRecord:  //销售任务记录单
                                    // Sales task records get only the sign step itself; no task
                                    // values or detail rows are touched.
                                    new SalesTaskManager(this.CurrentUser).SignSalesTaskRecord(iInfo, null);
                                    break;
                            }
                            #endregion
                            break;
                        case CrmBizObjectType.OfficeProductStorageInBill:  //办公用品入库单
                        case CrmBizObjectType.OfficeProductStorageOutBill:  //办公用品出库单
                        case CrmBizObjectType.CarUseApplyBill:  //车辆用途申请单
                        case CrmBizObjectType.CarMaintain:  //车辆维护单
                            #region
                            // As on the check path, a null IResourceSign or a false CanSign skips
                            // all work while the call still reports success.
                            CheckAndSignManager signManager = new CheckAndSignManager(cobjectType, check.CoObjectID, CurrentUser);
                            IResourceSign resourceSign = GetResourceSignInterface(cobjectType, CurrentUser);
                            SignActionType signActionType = (SignActionType)check.CheckOrSingActionType;
                            if (resourceSign != null && resourceSign.CanSign(check.CoObjectID, lastModifyDate))
                            {
                                // Signed and NotSigned are handled and any other sign action does
                                // nothing. Unlike the check path, no check state is updated and no
                                // transaction is opened.
                                if (signActionType == SignActionType.Signed)
                                {
                                    // A true SignPass also sends the all-signed message after the
                                    // step message; false sends only the step message.
                                    if (signManager.SignPass(CurrentUser.TypeID, check.Remark))
                                    {
                                        resourceSign.SignAfterSendMsg(check.CoObjectID, signActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                        resourceSign.AllSignPassedAfterSendMsg(check.CoObjectID, CurrentUser.TypeID, CurrentUser.Name, null);
                                    }
                                    else
                                    {
                                        resourceSign.SignAfterSendMsg(check.CoObjectID, signActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                    }
                                }
                                else if (signActionType == SignActionType.NotSigned)
                                {
                                    // NotSigned records a continue step with the remark and then
                                    // notifies.
                                    signManager.SignContinue(CurrentUser.TypeID, check.Remark);
                                    resourceSign.SignAfterSendMsg(check.CoObjectID, signActionType, check.Remark, CurrentUser.TypeID, CurrentUser.Name, null);
                                }
                            }
                            #endregion
                            break;
                        case CrmBizObjectType.GetMoney:  //来款来访登记单//回款
                        case CrmBizObjectType.PayMoney:  //付款
                        case CrmBizObjectType.Gather:  //来款来访登记单//回款//付款
                            #region
                            GatherManager gatherManager = new GatherManager(CurrentUser);
                            GatherInfo gatherDetail = gatherManager.GetDetails(int.Parse(check.CoObjectID));
                            // The same GatherType mapping as on the check path. Sign-off changes
                            // no amounts.
                            CrmBizObjectType objtype = (gatherDetail.GatherType == GatherType.GetMoney) ? CrmBizObjectType.GetMoney : CrmBizObjectType.PayMoney;

                            // Saved as a Sign step under the remapped GetMoney or PayMoney type.
                            iInfo = new FlowCoEmployeeInfo();
                            iInfo.CoObjectID = check.CoObjectID;
                            iInfo.Opinion = SignActionTypeDBMap.ToDBString((SignActionType)check.CheckOrSingActionType);
                            iInfo.EmployeeTypeID = CurrentUser.TypeID;
                            iInfo.ID = Convert.ToInt32(check.Id);
                            iInfo.FlowCoEmployeeType = FlowCoEmployeeType.Sign;
                            iInfo.CoObjectType = objtype;
                            iInfo.Remark = check.Remark;
                            iInfo.LastModifyDate = lastModifyDate;

                            coEmployeeManager = new FlowCoEmployeeManager(objtype, CurrentUser);
                            coEmployeeManager.Save(iInfo);

                            // Sends the sign notification for the gather record, whatever its
                            // state.
                            gatherManager.SignSend(iInfo, ref result, null);
                            #endregion
                            break;
                    }
                }

                // Reached by every path that neither returned earlier nor threw, including paths
                // that did nothing.
                return new FetchResult() { IsSuccess = true};
            }
            catch(Exception ex)
            {
                // Any exception from parsing, validation or a manager is reported only by its
                // Message, and the exception is not rethrown.
                return new FetchResult() { IsSuccess = false, Msg =ex.Message };
            }
        }


        /// <summary>
        /// 获取需要审核的data引用
        /// </summary>
        /// <param name="CobjectType"></param>
        /// <param name="currentUserInfo"></param>
        /// <returns></returns>
        private IResourceCheck GetResourceCheckInterface(CrmBizObjectType CobjectType, LoginUserInfo currentUserInfo)
        {
            // Maps the four resource types to their managers, building a new one on each call.
            // Every other type yields null, which makes the check path in Excute skip the action.
            // The same four classes are also returned as IResourceSign below, so each is usable as
            // both interfaces.
            IResourceCheck res = null;
            switch (CobjectType)
            {
                //办公用品入库单
                case CrmBizObjectType.OfficeProductStorageInBill:
                    res = new OfficeProductStorageInBillManager(currentUserInfo);
                    break;
                //办公用品出库单
                case CrmBizObjectType.OfficeProductStorageOutBill:
                    res = new OfficeProductStorageOutBillManager(currentUserInfo);
                    break;
                //车辆用途申请单
                case CrmBizObjectType.CarUseApplyBill:
                    res = new CarUseManager(currentUserInfo);
                    break;
                case CrmBizObjectType.CarMaintain:
                    res = new CarMaintainManager(currentUserInfo);
                    break;
                default:
                    break;
            }

            return res;
        }

        /// <summary>
        /// 获取需要第三方签收的model
        /// </summary>
        /// <param name="CobjectType"></param>
        /// <param name="currentUserInfo"></param>
        /// <returns></returns>
        private IResourceSign GetResourceSignInterface(CrmBizObjectType CobjectType, LoginUserInfo currentUserInfo)
        {
            // Same mapping as GetResourceCheckInterface, typed as IResourceSign. A type outside
            // the four gives null, and the sign path then does nothing.
            IResourceSign res = null;
            switch (CobjectType)
            {
                //办公用品入库单
                case CrmBizObjectType.OfficeProductStorageInBill:
                    res =new OfficeProductStorageInBillManager(currentUserInfo);
                    break;
                //办公用品出库单
                case CrmBizObjectType.OfficeProductStorageOutBill:
                    res =new OfficeProductStorageOutBillManager(currentUserInfo);
                    break;
                //车辆用途申请单
                case CrmBizObjectType.CarUseApplyBill:
                    res = new CarUseManager(currentUserInfo);
                    break;
                //车辆维护单
                case CrmBizObjectType.CarMaintain:
                    res = new CarMaintainManager(currentUserInfo);
                    break;
            }
            return res;
        }
    }
}
