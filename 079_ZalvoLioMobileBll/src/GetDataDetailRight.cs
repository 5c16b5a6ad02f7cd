/*
 * Builds the permission and approval details that the mobile client shows for one business record,
 * and returns them as the only entity of a successful FetchResult. The JSON command supplies
 * typeID and objectType. A WorkFlow request whose instance is tied to a business object is first
 * redirected to that object. One branch per group of object types then loads the record and stamps
 * ModifyDate. It asks RightManager or the workflow engine what the current user may do, ORs fixed
 * bits into Right, and fills CheckList and SignList. Bits are only ever added, never cleared, so
 * every condition that matches in a branch adds to the final mask.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZalvoLio.Common.Util;
using System.Diagnostics;
using ZalvoLio.Common.GenericsEnumManager;

using ZalvoLio.Frame.Const;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.GatherManager;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.MyTask;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.Flow;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.CoObject;
using System.Data;
using ServiceInfo = ZalvoLio.Model.ServiceInfo;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// Command handler that relies on CurrentUser from BllBase for every manager and permission
    /// lookup, so the same record can yield different Right masks for different users.
    /// </summary>
    public class GetDataDetailRight : BllBase
    {
        /// <summary>
        /// 执行
        /// </summary>
        /// <param name="cmdJson">传入参数</param>
        /// <returns>返回值</returns>
        public override FetchResult Excute(string cmdJson)
        {
            // Parameters is read as a string-keyed dictionary, so both typeID and objectType must
            // be present. A missing key makes the indexer throw. If the objectType value is not a
            // string, the "as string" cast yields null, Convert.ToInt32 turns that into 0, and the
            // request is treated as object type 0.
            CmdLight cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            string typeID = (cmd.Parameters as IDictionary<string, object>)["typeID"] as string;
            // objectType is taken here before any redirect. It is reassigned below for
            // workflow-backed objects, so later branches see the underlying business type.
            ZalvoLio.Model.CrmBizObjectType objectType = (CrmBizObjectType)Convert.ToInt32((cmd.Parameters as IDictionary<string, object>)["objectType"] as string);

            // These defaults are what the client receives for any type that no branch handles.
            // ModifyDate starts as the server's current time and is overwritten only by branches
            // that load a record. TaskType -1 means no task flag.
            DataDetailInfo info = new DataDetailInfo
            {
                IsFeeShow=false,FeeUrl=string.Empty, IsFeeCheck = false,
                Tag = string.Empty,
                ObjectType = (int)objectType,
                TypeID = typeID,
                Right = 0,
                CheckList = new List<CoEmployeeInfo>(),
                SignList = new List<CoEmployeeInfo>(),
                ModifyDate=DateTime.Now.ToString(),
                FlowTypeID=string.Empty,
                TaskType=-1,
                CheckID=0,
                SignID=0
            };
            // This test uses the type as requested, before the workflow redirect. A WorkFlow
            // request that is redirected to a Topic therefore still gets bit 128, while a direct
            // Topic request does not.
            switch (objectType)
            {
                case ZalvoLio.Model.CrmBizObjectType.Topic:
                case ZalvoLio.Model.CrmBizObjectType.WorkPlan:
                    break;
                default:
                    // Every other type, including WorkFlow itself, starts with bit 128 set. For
                    // example, an unhandled type returns Right = 128 and nothing else.
                    info.Right = info.Right | 128; 
                    break;
            }
            // These three objects are created once and shared by all branches below. Each lookup
            // they make is scoped to CurrentUser.
            RightManager rightManager = new RightManager(CurrentUser);
            WorkFlowManager flow = new WorkFlowManager(CurrentUser);
            WorkFlowManageDAL flowdal = new WorkFlowManageDAL();
            WorkFlowInstanceInfo workflow;
            // When the workflow instance carries a linked system object, objectType and typeID are
            // swapped for that object's type and id, and the same values are written back into
            // info. The branches below then treat the request as that object. When nothing is
            // linked, the type stays WorkFlow and the workflow branch reloads the same instance.
            if (objectType == CrmBizObjectType.WorkFlow)
            {
                workflow = flow.GetWorkFlowInstanceByTypeId(typeID);
                if (workflow.CoSysObject != null)
                {
                    objectType = workflow.CoSysObject.Value;
                    typeID = workflow.CoSysObjectTypeID;
                    info.TypeID = typeID;
                    info.ObjectType = (int)objectType;
                }
            }

            // rights and recordCreatorTypeId are filled through out parameters by
            // GetSingleRecordRight, in every path that later reads rights.
            int rights;
            string recordCreatorTypeId = "";
            #region 公共部分
            // Shared out-parameter targets for the workflow and check/sign calls. Their zero
            // defaults matter: a branch that never calls the filling method reads 0. The WorkFlow
            // branch, however, resets executable and modifiable to 1.
            int executable = 0;
            int modifiable = 0;
            int canAudit = 0;
            int currentactionID = 0;
            int signId = 0;
            int isEnd = 0;
            int checkId = 0;
            int canReceive = 0;
            int action = 0;
            int receiveId = 0;
            bool pass = false;

            #endregion
            #region 用品进出库、车辆维护/申请
            // Office product in/out bills, car maintenance and car use applications share one
            // permission rule. It is driven by the bill's CheckState, the check/sign lists and the
            // Audit and SignPerson flags.
            if (objectType == CrmBizObjectType.OfficeProductStorageOutBill || objectType == CrmBizObjectType.OfficeProductStorageInBill || objectType == CrmBizObjectType.CarMaintain || objectType == CrmBizObjectType.CarUseApplyBill)
            {
                CheckStateType? checkState;
                switch (objectType)
                {
                    //用品出库
                    case CrmBizObjectType.OfficeProductStorageOutBill:
                        // These bills use integer ids, so a non-numeric typeID throws in
                        // Convert.ToInt32 before any permission is read.
                        OfficeProductStorageOutBillInfo outbill = new OfficeProductStorageOutBillManager(CurrentUser).GetBillInfo(Convert.ToInt32(typeID));
                        // A record without LastModifyTime sends an empty ModifyDate instead of the
                        // default current time.
                        info.ModifyDate = outbill.LastModifyTime.HasValue ? outbill.LastModifyTime.Value.ToCommonFormat() : string.Empty;
                        rightManager.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageOutBill, RightModuleOpType.OfficeProductOutBillOper, RightModuleViewType.OfficeProductOutBillView, typeID, out rights, out recordCreatorTypeId);
                        checkState = outbill.CheckState;
                        break;
                    //用品进库
                    case CrmBizObjectType.OfficeProductStorageInBill:
                        OfficeProductStorageInBillInfo inbill = new OfficeProductStorageInBillManager(CurrentUser).GetBillInfo(Convert.ToInt32(typeID));
                        info.ModifyDate = inbill.LastModifyTime.HasValue ? inbill.LastModifyTime.Value.ToCommonFormat() : string.Empty;
                        rightManager.GetSingleRecordRight(CrmBizObjectType.OfficeProductStorageInBill, RightModuleOpType.OfficeProductBillOper, RightModuleViewType.OfficeProductBillView, typeID, out rights, out recordCreatorTypeId);
                        checkState = inbill.CheckState;
                        break;
                    //车辆维护
                    case CrmBizObjectType.CarMaintain:
                        CarMaintainBill carMaintain = new CarMaintainManager(CurrentUser).GetBillInfo(Convert.ToInt32(typeID));
                        info.ModifyDate = carMaintain.LastModifyTime.HasValue ? carMaintain.LastModifyTime.Value.ToCommonFormat() : string.Empty;
                        rightManager.GetSingleRecordRight(CrmBizObjectType.CarMaintain, RightModuleOpType.CarMaintainOper, RightModuleViewType.CarMaintainView, typeID, out rights, out recordCreatorTypeId);
                        checkState = carMaintain.CheckState;
                        break;
                    //车辆申请
                    case CrmBizObjectType.CarUseApplyBill:
                        CarUseApplyBill caruse = new CarUseManager(CurrentUser).GetBillInfo(Convert.ToInt32(typeID));
                        info.ModifyDate = caruse.LastModifyTime.HasValue ? caruse.LastModifyTime.Value.ToCommonFormat() : string.Empty;
                        rightManager.GetSingleRecordRight(CrmBizObjectType.CarUseApplyBill, RightModuleOpType.CarApplyOper, RightModuleViewType.CarApplyView, typeID, out rights, out recordCreatorTypeId);
                        checkState = caruse.CheckState;
                        break;
                    default:
                        rightManager.GetSingleRecordRight(CrmBizObjectType.CarUseApplyBill, RightModuleOpType.CarApplyOper, RightModuleViewType.CarApplyView, typeID, out rights, out recordCreatorTypeId);
                        checkState = CheckStateType.CheckBefore;
                    break;
                }
                // The right mask from GetSingleRecordRight is cast to the enum,
                // so each permission below is tested as a flag with the bitwise AND.
                OperationRightType operationRight = (OperationRightType)rights;
                #region
                //审核
                if (checkState != CheckStateType.WaitSigned && new CheckAndSignManager(objectType, typeID, CurrentUser)
                    .GetEmployeeList().CoCheckList.Find(item => item.EmplyeeTypeID == CurrentUser.TypeID && (item.CheckState == null || item.CheckState == CheckStateType.CheckBefore)) != null
                    && (operationRight & OperationRightType.Audit) == OperationRightType.Audit)
                {
                    info.Right = info.Right | 1;
                }
                //签收
                if (checkState != CheckStateType.WaitSigned && new CheckAndSignManager(objectType, typeID, CurrentUser)
                    .GetEmployeeList().CoSignList.Find(item => item.EmplyeeTypeID == CurrentUser.TypeID && (item.SignState == null || item.SignState == SignActionType.NotSigned)) != null
                    && (operationRight & OperationRightType.SignPerson) == OperationRightType.SignPerson)
                {
                    info.Right = info.Right | 2;
                }
                // The returned lists hold every co-employee regardless of their check or sign
                // state. Each entry keeps only the employee id and name.
                var eList = new CheckAndSignManager(objectType, typeID, CurrentUser).GetEmployeeList();
                if (eList!=null)
                {
                    if (eList.CoCheckList!=null && eList.CoCheckList.Count>0)
                    {
                        foreach (var item in eList.CoCheckList)
                        {
                            info.CheckList.Add(new CoEmployeeInfo
                            {
                                 TypeId=item.EmplyeeTypeID,
                                  Name=item.EmplyeeName
                            });
                        }
                    }
                    if (eList.CoSignList!=null && eList.CoSignList.Count>0)
                    {
                        foreach (var item in eList.CoSignList)
                        {
                            info.SignList.Add(new CoEmployeeInfo
                            {
                                TypeId = item.EmplyeeTypeID,
                                Name = item.EmplyeeName
                            });
                        }
                    }
                }
                #endregion
            }
            #endregion
            else
            {
                if (objectType == ZalvoLio.Model.CrmBizObjectType.WorkFlow)
                {
                    // In this branch the instance id itself becomes FlowTypeID. For redirected
                    // objects the other branches set FlowTypeID from the record's own instance id,
                    // or leave it empty.
                    info.FlowTypeID = typeID;
                    #region 工作流发起类型
                    workflow = flow.GetWorkFlowInstanceByTypeId(typeID);
                    // This uses ToString on the nullable value rather than ToCommonFormat, so the
                    // date format here can differ from the other branches.
                    info.ModifyDate = workflow.ModifyDate.HasValue ? workflow.ModifyDate.ToString() : "";
                    isEnd = 0;
                    // executable and modifiable start at 1. In the non-editable path nothing
                    // overwrites modifiable, so bits 64, 32 and 8192 cannot be set there.
                    executable = 1;
                    modifiable = 1;
                    canAudit = 0;
                    currentactionID = 0;
                    List<WorkFlowInstanceSteps> lightInfoList;
                    // The two paths set different state. The IsEdit path gets executable,
                    // modifiable and isEnd from GetStatusOfInstance, but canAudit stays 0, so bits
                    // 1, 512 and 2048 are only reachable in the other path. The other path gets
                    // canAudit and the sign and receive ids from GetWorkFlowProcessInfo.
                    if (workflow.IsEdit == 1)
                    {
                        flow.GetStatusOfInstance(workflow.TypeID, workflow.FlowID.Value, out executable, out modifiable, out isEnd);
                        // currentactionID goes in as 0 and comes back through the out parameter.
                        // The fourth argument is 0 here and 1 in the other path. End nodes are
                        // dropped, so only real process steps can contribute check-list entries.
                        lightInfoList = flow.GetWorkFlowProcessNode(workflow.FlowID.Value, workflow.TypeID, currentactionID, 0, out currentactionID).FindAll(p => p.NodeType != WorkFlowNodeType.EndNode);//非结束节点
                    }
                    else
                    {
                        // Here isEnd holds the IsEnd status cast to int,
                        // so the tests below compare against flow status values.
                        isEnd = (int)workflow.IsEnd;
                        flow.GetWorkFlowProcessInfo(workflow.TypeID, workflow.NodeID.Value, out canAudit, out canReceive, out action, out signId, out receiveId);
                        lightInfoList = flow.GetWorkFlowProcessNode(workflow.FlowID.Value, workflow.TypeID, currentactionID, 1, out currentactionID).FindAll(p => p.NodeType != WorkFlowNodeType.EndNode);//非结束节点
                    }
                    // When modifiable is 0, isEnd must be 0 or 1 for bit 64 to be set. Any
                    // other IsEnd value leaves it unset.
                    if (modifiable == 0)
                    {
                        if (isEnd == 1 || isEnd == 0)
                            info.Right = info.Right | 64;
                    }
                    // Bits 32 and 8192 need a stricter state than bit 64. For example, modifiable
                    // 0 with isEnd 0 gives only 64, while modifiable 0 with isEnd 1 gives 64, 32
                    // and 8192.
                    if (modifiable==0 && isEnd==1)
                    {
                        info.Right = info.Right | 32;
                        info.Right = info.Right | 8192;
                    }
                    // Audit-related bits 1, 512 and 2048 need both canAudit 1 and isEnd 1. isEnd
                    // comes from the instance's IsEnd in this path.
                    if (canAudit ==1 && isEnd==1)
                    {
                        info.Right = info.Right | 1;
                        info.Right = info.Right | 512;
                        info.Right = info.Right | 2048;
                    }
                    // The currentactionID returned by GetWorkFlowProcessNode selects which audit
                    // rows are fetched, so that call must run before this one.
                    var nodestepInfoList = flow.GetAuditInfoByTypeId(workflow.TypeID, currentactionID);//如果没有签收和审核，这里会得不到数据
                    // A step row becomes a check-list entry only when it belongs to one of the
                    // kept nodes and to the instance's current node. This branch never fills
                    // SignList.
                    foreach (var lightInfo in lightInfoList)
                    {
                        foreach (var stepInfo in nodestepInfoList)
                        {
                            if (lightInfo.ID == stepInfo.StepsId && stepInfo.NodeID == workflow.NodeID)
                            {
                                info.CheckList.Add(new CoEmployeeInfo
                                {
                                    TypeId = stepInfo.EmployeeTypeID,
                                    Name = stepInfo.EmployeeName
                                });
                            }
                        }
                    }
                    
                    #endregion

                    
                }
                else if (objectType == CrmBizObjectType.Contract || objectType == CrmBizObjectType.Price || objectType == CrmBizObjectType.MyTask)
                {
                    // Contracts, price tables and tasks share one rule. Rights come from
                    // RightManager with the module's Oper and View types, and pass is derived from
                    // the record's CheckStatus.
                    pass = false;
                    switch (objectType)
                    {
                        #region 合同
                        case CrmBizObjectType.Contract:
                            ContractDetail contractDetail = new ContractManager(CurrentUser).GetConractDetails(typeID);
                            info.ModifyDate = contractDetail.ModifyDate.HasValue ? contractDetail.ModifyDate.Value.ToCommonFormat() : string.Empty;
                            
                            rightManager.GetSingleRecordRight(CrmBizObjectType.Contract, RightModuleOpType.ContractOper, RightModuleViewType.ContractView, typeID, out rights, out recordCreatorTypeId);
                            // A null CheckStatus counts as Passed. pass is true only for None or
                            // CheckFailure, so only unsubmitted or rejected records get the extra
                            // delete-related bit below.
                            var contractcheckstate = contractDetail.CheckStatus ?? CheckStateType.CheckPass;//审核状态
                            pass = contractcheckstate == CheckStateType.CheckBefore || contractcheckstate == CheckStateType.CheckFailure;
                            break;
                        #endregion 合同
                        #region 价格表
                        case CrmBizObjectType.Price:
                            PriceDetail priceDetail = new PriceManager(CurrentUser).GetDetailsInfo(typeID);
                            info.ModifyDate = priceDetail.ModifyDate.HasValue ? priceDetail.ModifyDate.Value.ToCommonFormat() : string.Empty;
                            
                            rightManager.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper, RightModuleViewType.PriceView, typeID, out rights, out recordCreatorTypeId);
                            var pricecheckstate = priceDetail.CheckStatus ?? CheckStateType.CheckPass;//审核状态
                            pass = pricecheckstate == CheckStateType.CheckBefore || pricecheckstate == CheckStateType.CheckFailure;
                            break;
                        #endregion 价格表
                        #region 任务跟进
                        case CrmBizObjectType.MyTask:
                            MyTaskDetailInfo myTask = new MyTaskManager(CurrentUser).GetMyTask(typeID);
                            // A null task flag gives TaskType -1, the same as the initial default.
                            info.TaskType = myTask.Flag.HasValue ? (int)myTask.Flag.Value : -1;
                            info.ModifyDate = myTask.ModifyDate.HasValue ? myTask.ModifyDate.Value.ToCommonFormat() : string.Empty;
                            rightManager.GetSingleRecordRight(CrmBizObjectType.MyTask, RightModuleOpType.MyTaskOper, RightModuleViewType.MyTaskView, typeID, out rights, out recordCreatorTypeId);
                            var taskcheckstate = myTask.CheckStatus ?? CheckStateType.CheckPass;//审核状态
                            pass = taskcheckstate == CheckStateType.CheckBefore || taskcheckstate == CheckStateType.CheckFailure;
                            break;
                        #endregion 任务跟进
                        default:
                            rightManager.GetSingleRecordRight(CrmBizObjectType.Price, RightModuleOpType.PriceOper, RightModuleViewType.PriceView, typeID, out rights, out recordCreatorTypeId);
                            break;

                    }
                   
                    // EditAll adds bits 512, 2048, 1 and 1024. DelAll adds 2, 1024 and 4096, plus
                    // 512 when pass is true. For example, a rejected contract where the user has
                    // only DelAll ends with 128+2+1024+4096+512 = 5762.
                    OperationRightType operationRight = (OperationRightType)rights;
                    if ((operationRight & OperationRightType.EditAll) == OperationRightType.EditAll)
                    {
                        info.Right = info.Right | 512;
                        info.Right = info.Right | 2048;
                        info.Right = info.Right | 1;
                        info.Right = info.Right | 1024;

                    }
                    if ((operationRight & OperationRightType.DelAll) == OperationRightType.DelAll)
                    {
                        info.Right = info.Right | 2;
                        info.Right = info.Right | 1024;
                        info.Right = info.Right | 4096;
                        if (pass)
                        {
                            info.Right = info.Right | 512;
                        }
                    }
                    //审核
                    foreach (var item in new FlowCoEmployeeManager(objectType, CurrentUser).GetList(typeID, null))
                    { 
                        if (item.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                        {
                            info.CheckList.Add(new CoEmployeeInfo()
                            {
                                TypeId = item.EmployeeTypeID,
                                Name = item.EmployeeName
                            });
                         }
                        //签收
                        if (item.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                        {
                            info.SignList.Add(new CoEmployeeInfo()
                            {
                                TypeId = item.EmployeeTypeID,
                                Name = item.EmployeeName
                            });
                        }
                    }
                }
                //--------------------------------------------收付款--------------------------------------------
                else if (objectType == ZalvoLio.Model.CrmBizObjectType.Gather || objectType == ZalvoLio.Model.CrmBizObjectType.PayMoney || objectType == CrmBizObjectType.PaymentClaim)
                {
                    pass = false;
                    // Receipts, payments and payment claims all load through GatherManager by
                    // integer id, so typeID must be numeric here.
                    GatherInfo gatherInfo = new GatherManager(CurrentUser).GetDetails(Convert.ToInt32(typeID));
                    info.ModifyDate = gatherInfo.ModifyDate.HasValue ? gatherInfo.ModifyDate.Value.ToCommonFormat() : string.Empty;
                    // All three types (Gather, PayMoney, PaymentClaim) load from GatherManager. The
                    // right check uses Gather or PayMoney, chosen by the record's GatherType rather
                    // than the requested type, so PaymentClaim is checked as one of those two.
                    ZalvoLio.Model.CrmBizObjectType typeGather = (gatherInfo.GatherType == GatherType.GetMoney) ? ZalvoLio.Model.CrmBizObjectType.Gather : ZalvoLio.Model.CrmBizObjectType.PayMoney;
                    rightManager.GetSingleRecordRight(typeGather, RightModuleOpType.GatherOper, RightModuleViewType.GatherView, typeID, out rights, out recordCreatorTypeId);

                    // As in the contract branch, a null CheckState counts as passed and does not
                    // set pass.
                    var gatherCheckState = gatherInfo.CheckState ?? CheckStateType.CheckPass;//审核状态
                    pass = gatherCheckState == CheckStateType.CheckBefore || gatherCheckState == CheckStateType.CheckFailure;
                    OperationRightType operationRight = (OperationRightType)rights;

                    // The Edit and Delete bits use the same values as in the contract branch. The
                    // rights behind them come from the Gather/PayMoney type chosen above.
                    if ((operationRight & OperationRightType.EditAll) == OperationRightType.EditAll)
                    {
                        info.Right = info.Right | 1;
                        info.Right = info.Right | 2048;
                        info.Right = info.Right | 512;
                        info.Right = info.Right | 1024;
                    }
                    if ((operationRight & OperationRightType.DelAll) == OperationRightType.DelAll)
                    {
                        info.Right = info.Right | 2;
                        info.Right = info.Right | 1024;
                        info.Right = info.Right | 4096;
                        if (pass)
                        {
                            info.Right = info.Right | 512;
                        }
                    }
                    //审核
                    foreach (
                        var e in
                            new FlowCoEmployeeManager(typeGather, CurrentUser).GetCoCheckAndSignInfoForEmployee(typeID,
                                CurrentUser.TypeID, out checkId, out signId))
                    {
                        if (e.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                        {
                            info.CheckList.Add(new CoEmployeeInfo()
                            {
                                Name = e.EmployeeName,
                                TypeId = e.EmployeeTypeID
                            });
                        }
                        if (e.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                        {
                            info.SignList.Add(new CoEmployeeInfo()
                            {
                                Name = e.EmployeeName,
                                TypeId = e.EmployeeTypeID
                            });
                        }
                    }
                }
                else if (objectType == ZalvoLio.Model.CrmBizObjectType.Fee || objectType == ZalvoLio.Model.CrmBizObjectType.Activity)
                {
                    // Fees and activities choose their permission source by whether the record has
                    // a workflow instance. Without one, RightManager flags decide. With one, the
                    // instance's node state decides.
                    pass = false;
                    string insId;
                    string creatorTypeId;
                    RightModuleOpType opType;
                    RightModuleViewType viewType;
                    switch (objectType)
                    {
                        case ZalvoLio.Model.CrmBizObjectType.Fee:
                            FeeDetail fee = new FeeManager(CurrentUser).GetFeeDetails(typeID);
                            info.ModifyDate = fee.ModifyDate.HasValue ? fee.ModifyDate.Value.ToCommonFormat() : string.Empty;
                            // insId decides the path below. creatorTypeId is kept for the
                            // executable check in the workflow path.
                            insId = fee.WFInstanceTypeId; 
                            opType = RightModuleOpType.FeeManageOper;
                            viewType = RightModuleViewType.FeeManageView;
                            creatorTypeId = fee.CreatorTypeID;
                            var feestate = fee.CheckStatus ?? CheckStateType.CheckPass;//审核状态
                            pass = feestate == CheckStateType.CheckBefore || feestate == CheckStateType.CheckFailure;
                            //报销单报销前发票、发票金额、审核信息、支持附件、支持附件新增是否显示校验
                                System.Data.DataSet dsCheck = new FeeManager(CurrentUser).GetFeeCheckBeforeValidation(typeID);
                                if (dsCheck != null)
                                {
                                    if (dsCheck.Tables.Count > 0)
                                    {
                                        info.FeeUrl = string.Format("~/m/Fee/FeeCheckBeforeDetail/?typeID={0}", typeID);
                                        info.IsFeeShow = true;
                                        //增加是否有报销前发票，发票金额，批注，附件
                                        if (dsCheck.Tables.Count == 8)
                                        {
                                            if (dsCheck.Tables[0].Rows.Count > 0 || dsCheck.Tables[1].Rows.Count > 0 || dsCheck.Tables[2].Rows.Count > 0
                                                || dsCheck.Tables[3].Rows.Count > 0 || dsCheck.Tables[4].Rows.Count > 0 || dsCheck.Tables[5].Rows.Count > 0
                                                || dsCheck.Tables[6].Rows.Count > 0 || dsCheck.Tables[7].Rows.Count > 0)
                                            {
                                                info.IsFeeCheck = true;
                                            }
                                        }
                                    }
                                }
                            
                            break;
                        case ZalvoLio.Model.CrmBizObjectType.Activity:
                            ActivityDetail activity = new ActivityManager(CurrentUser).GetActivityDetail(typeID);
                            info.ModifyDate = activity.ModifyDate.HasValue ? activity.ModifyDate.Value.ToCommonFormat() : string.Empty;
                            insId = activity.WFInstanceTypeId;
                            opType = RightModuleOpType.ActivityOper;
                            viewType = RightModuleViewType.ActivityView;
                            creatorTypeId = activity.CreatorTypeID;
                            var activitystate = activity.CheckStatus ?? CheckStateType.CheckPass;//审核状态
                            pass = activitystate == CheckStateType.CheckBefore || activitystate == CheckStateType.CheckFailure;
                            //当审批单创建员工编辑已通过的审批单,会让流程中已审批的节点作废，并重新触发工作流；
                            //仅支持工作流模式的审批单编辑。
                            if (!pass
                                && ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<ActivityConfigInfo>(true).ActivityAfterApproval                              
                                && CurrentUser.TypeID == creatorTypeId
                                && activitystate == CheckStateType.CheckPass)
                            {
                                pass = true;
                            }
                            break;
                        default:
                            opType = RightModuleOpType.ActivityOper;
                            viewType = RightModuleViewType.ActivityView;
                            insId = "";
                            creatorTypeId = "";
                            break;
                    }
                    info.FlowTypeID = insId;
                    // FlowTypeID was already set, so the client receives an empty value when no
                    // workflow was started.
                    if (string.IsNullOrWhiteSpace(insId))//没有发起工作流
                    {
                        // Unlike the gather branch, rights are checked against objectType itself,
                        // so Fee and Activity use their own right modules.
                        rightManager.GetSingleRecordRight(objectType, opType, viewType, typeID, out rights, out recordCreatorTypeId);
                        OperationRightType operationRight = (OperationRightType)rights;
                        if ((operationRight & OperationRightType.EditAll) == OperationRightType.EditAll)
                        {
                            info.Right = info.Right | 1;
                            info.Right = info.Right | 2048;
                            info.Right = info.Right | 512;
                            info.Right = info.Right | 1024;
                        }
                        if ((operationRight & OperationRightType.DelAll) == OperationRightType.DelAll)
                        {
                            info.Right = info.Right | 2;
                            info.Right = info.Right | 1024;
                            info.Right = info.Right | 4096;
                            if (pass)
                            {
                                info.Right = info.Right | 512;
                            }
                        }
                        // Here pass adds 512 and 1024 even when the user has neither EditAll nor
                        // DelAll. That differs from the contract, gather and topic branches, which
                        // add 512 only together with DelAll.
                        if (pass)
                        {
                            info.Right = info.Right | 512;
                            info.Right = info.Right | 1024;
                        }
                        foreach (var e in new FlowCoEmployeeManager(objectType, CurrentUser).GetCoCheckAndSignInfoForEmployee(typeID, CurrentUser.TypeID, out checkId, out signId))
                        {
                            if (e.FlowCoEmployeeType == FlowCoEmployeeType.Check)
                            {
                                info.CheckList.Add(new CoEmployeeInfo()
                                {
                                    Name = e.EmployeeName,
                                    TypeId = e.EmployeeTypeID
                                });
                            }
                            if (e.FlowCoEmployeeType == FlowCoEmployeeType.Sign)
                            {
                                info.SignList.Add(new CoEmployeeInfo()
                                {
                                    Name = e.EmployeeName,
                                    TypeId = e.EmployeeTypeID
                                });
                            }
                        }

                    }
                    else//发起了工作流
                    {
                        // In the workflow path RightManager is not called and rights is never
                        // read. Every bit comes from the node state returned by CheckModify and
                        // GetWorkFlowProcessInfo for the instance's current node.
                        workflow = flow.GetWorkFlowInstanceByTypeId(insId);
                        flowdal.CheckModify(CurrentUser.TypeID, workflow.NodeID.Value,
                                    workflow.TypeID,
                                  out modifiable,
                                      out executable,
                                      out currentactionID);

                        flow.GetWorkFlowProcessInfo(workflow.TypeID, workflow.NodeID.Value,
                                    out canAudit,
                                      out canReceive,
                                      out action,
                                      out signId,
                                      out receiveId);

                        if (canAudit == 1)
                        {
                            info.Right = info.Right | 1;
                            info.Right = info.Right | 2048;
                            info.Right = info.Right | 512;
                        }
                        if (modifiable == 1)
                        {
                            info.Right = info.Right | 64;
                        }
                        // Bit 16 needs three things: the node is executable for the user, the user
                        // created the fee or activity, and the flow is still Handling.
                        if (executable == 1 && creatorTypeId == CurrentUser.TypeID && workflow.IsEnd == FlowStatusType.Handling)
                        {
                            info.Right = info.Right | 16;
                        }
                        // Bits 32 and 8192 go together and need the flow to be Handling and
                        // modifiable for the current user.
                        if (workflow.IsEnd == FlowStatusType.Handling && modifiable == 1)
                        {
                            info.Right = info.Right | 32;
                            info.Right = info.Right | 8192;
                        }
                        WorkFlowManageDAL nodeDal = new WorkFlowManageDAL();
                        // Node employees are sorted by their Style column. Signatary rows go to
                        // CheckList and Writor rows to SignList. Rows with any other style are
                        // ignored, and an empty or null table leaves both lists empty.
                        DataTable dt = nodeDal.SelectEmployeeByNode(workflow.TypeID, workflow.NodeID.Value);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (dr["Style"].ToString() == "Signatary")
                                {
                                    info.CheckList.Add(new Model.CoEmployeeInfo() { TypeId = dr["EmployeeTypeID"].ToString(), Name = dr["EmployeeName"].ToString() });

                                }
                                if (dr["Style"].ToString() == "Writor")
                                {
                                    info.SignList.Add(new Model.CoEmployeeInfo() { TypeId = dr["EmployeeTypeID"].ToString(), Name = dr["EmployeeName"].ToString() });

                                }
                            }
                        }
                    }

                }
                else if (objectType == ZalvoLio.Model.CrmBizObjectType.Service)
                {
                    // A service without a workflow instance gets no right bits from this branch
                    // except bit 8. When it has an instance, the same node-state rules as in the
                    // fee workflow path apply.
                    ServiceInfo serviceInfo = new ServiceManager(CurrentUser).GetServiceDetails(typeID);
                    info.ModifyDate = serviceInfo.ModifyDate.HasValue ? serviceInfo.ModifyDate.Value.ToCommonFormat() : string.Empty;
                    info.FlowTypeID = serviceInfo.WFInstanceTypeId;
                    if (!string.IsNullOrEmpty(serviceInfo.WFInstanceTypeId))
                    {
                        //问题修复 工作流规则 未审核之前，反审核按钮不应该允许显示
                        workflow = flow.GetWorkFlowInstanceByTypeId(serviceInfo.WFInstanceTypeId);
                        flowdal.CheckModify(CurrentUser.TypeID, workflow.NodeID.Value,
                                    workflow.TypeID,
                                  out modifiable,
                                      out executable,
                                      out currentactionID);

                        flow.GetWorkFlowProcessInfo(workflow.TypeID, workflow.NodeID.Value,
                                    out canAudit,
                                      out canReceive,
                                      out action,
                                      out signId,
                                      out receiveId);

                        if (canAudit == 1)
                        {
                            info.Right = info.Right | 1;
                            info.Right = info.Right | 2048;
                            info.Right = info.Right | 512;
                        }
                        if (modifiable == 1)
                        {
                            info.Right = info.Right | 64;
                        }
                        // The creator check uses the service record's CreatorTypeID, compared with
                        // the current user's TypeID.
                        if (executable == 1 && serviceInfo.CreatorTypeID == CurrentUser.TypeID && workflow.IsEnd == FlowStatusType.Handling)
                        {
                            info.Right = info.Right | 16;
                        }
                        if (workflow.IsEnd == FlowStatusType.Handling && modifiable == 1)
                        {
                            info.Right = info.Right | 32;
                            info.Right = info.Right | 8192;
                        }
                        WorkFlowManageDAL nodeDal = new WorkFlowManageDAL();
                        DataTable dt = nodeDal.SelectEmployeeByNode(workflow.TypeID, workflow.NodeID.Value);
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            foreach (DataRow dr in dt.Rows)
                            {
                                if (dr["Style"].ToString() == "Signatary")
                                {
                                    info.CheckList.Add(new Model.CoEmployeeInfo() { TypeId = dr["EmployeeTypeID"].ToString(), Name = dr["EmployeeName"].ToString() });

                                }
                                if (dr["Style"].ToString() == "Writor")
                                {
                                    info.SignList.Add(new Model.CoEmployeeInfo() { TypeId = dr["EmployeeTypeID"].ToString(), Name = dr["EmployeeName"].ToString() });

                                }
                            }
                        }
                    }
                    //有关闭按钮
                    if (!serviceInfo.IsOK.HasValue || !serviceInfo.IsOK.Value)
                    {
                        info.Right = info.Right | 8;
                    }
                }
                else if (objectType == ZalvoLio.Model.CrmBizObjectType.Topic)
                {
                    // Topics never receive bit 128, because Topic was excluded at the start.
                    var topic = new ZalvoLio.Business.BBS.BBsTopicManager(CurrentUser).GetTopicInfo(typeID);
                    info.ModifyDate = topic.ModifyDate.HasValue ? topic.ModifyDate.Value.ToCommonFormat() : string.Empty;
                    var approveState = topic.CheckStatus ?? CheckStateType.CheckPass;
                    pass = approveState == CheckStateType.CheckBefore || approveState == CheckStateType.CheckFailure;
                    // The lifted != makes a null CheckStatus count as not passed here, so the
                    // rights check runs. pass stays false in that case, because the line above
                    // maps null to CheckPass. Topics that need no audit, or are already passed,
                    // get no bits and empty lists.
                    if (topic.NeedAudit && topic.CheckStatus != CheckStateType.CheckPass)
                    {
                        rightManager.GetSingleRecordRight(CrmBizObjectType.Topic, RightModuleOpType.BbsOper, RightModuleViewType.BBS, typeID, out rights, out recordCreatorTypeId);
                        var operationRight = (OperationRightType)rights;
                        if ((operationRight & OperationRightType.EditAll) == OperationRightType.EditAll)
                        {
                            info.Right = info.Right | 2048;
                            info.Right = info.Right | 1024;
                            info.Right = info.Right | 512;
                            info.Right = info.Right | 1;
                        }
                        if ((operationRight & OperationRightType.DelAll) == OperationRightType.DelAll)
                        {
                            info.Right = info.Right | 2;
                            info.Right = info.Right | 1024;
                            info.Right = info.Right | 4096;
                            if (pass)
                            {
                                info.Right = info.Right | 512;
                            }
                        }
                        foreach (var e in new FlowCoEmployeeManager(objectType, CurrentUser).GetCoCheckAndSignInfoForEmployee(typeID, CurrentUser.TypeID, out checkId, out signId))
                        {
                            switch (e.FlowCoEmployeeType)
                            {
                                case FlowCoEmployeeType.Sign:
                                    info.SignList.Add(new CoEmployeeInfo()
                                    {
                                        Name = e.EmployeeName,
                                        TypeId = e.EmployeeTypeID
                                    });
                                    break;
                                case FlowCoEmployeeType.Check:
                                    info.CheckList.Add(new CoEmployeeInfo()
                                    {
                                        Name = e.EmployeeName,
                                        TypeId = e.EmployeeTypeID
                                    });
                                    break;
                            }
                        }
                    }
                }
                //销售任务
                else if (objectType == ZalvoLio.Model.CrmBizObjectType.SalesTask)
                {
                    // Sales tasks use integer ids. Bits and lists are produced only when the sales
                    // record has a CheckStatus. Otherwise Right keeps just the initial bits.
                    var salesRecord = new ZalvoLio.Business.SalesManage.SalesTaskManager(CurrentUser).GetSalesTaskRecord(Convert.ToInt32(typeID));
                    info.ModifyDate = salesRecord.LastModifyDate.HasValue ? salesRecord.LastModifyDate.Value.ToCommonFormat() : string.Empty;
                    if (salesRecord.CheckStatus.HasValue)
                    {
                        var checkorsignList = new FlowCoEmployeeManager(objectType, CurrentUser).GetCoCheckAndSignInfoForEmployee(typeID, CurrentUser.TypeID, out checkId, out signId);
                        // checkId and signId come back from the call above. They pick out the
                        // current user's own check and sign entries from the returned list.
                        var myCheck = checkorsignList.Find(c => c.ID == checkId);

                        // Bit 1 is set when the user's check entry's opinion maps to Agree and the
                        // record is not WaitSigned.
                        if (myCheck != null && (CheckActionTypeDBMap.FromDBString(myCheck.Opinion) == CheckActionType.Agree))
                        {
                            if (salesRecord.CheckStatus != CheckStateType.WaitSigned)
                            {
                                info.Right = info.Right | 1;
                               
                            }
                        }

                        //签收
                        var mySign = checkorsignList.Find(s => s.ID == signId);
                        // Bit 2 is set when the user's sign entry's opinion maps to NotSigned.
                        if (mySign != null && SignActionTypeDBMap.FromDBString(mySign.Opinion) == SignActionType.NotSigned)
                        {
                            info.Right = info.Right | 2;
                        }
                        foreach (var e in checkorsignList)
                        {
                            switch (e.FlowCoEmployeeType)
                            {
                                case FlowCoEmployeeType.Sign:
                                    info.SignList.Add(new CoEmployeeInfo()
                                    {
                                        Name = e.EmployeeName,
                                        TypeId = e.EmployeeTypeID
                                    });
                                    break;
                                case FlowCoEmployeeType.Check:
                                    info.CheckList.Add(new CoEmployeeInfo()
                                    {
                                        Name = e.EmployeeName,
                                        TypeId = e.EmployeeTypeID
                                    });
                                    break;
                            }
                        }
                        
                    }
                }
                else if (objectType == ZalvoLio.Model.CrmBizObjectType.CallBackPhoneSchedule)
                {
                    //答复任务
                    SalesTaskInfo detail = new ZalvoLio.Business.SalesManage.SalesTaskManager(CurrentUser).GetSalesTaskDetail(typeID);
                    info.ModifyDate = detail.ModifyDate.HasValue ? detail.ModifyDate.Value.ToCommonFormat() : string.Empty;
                    // Replies are allowed when the linked sales record has no approval status or
                    // is passed. Any other status blocks bit 4 in both cases below.
                    bool enableReply = !detail.RecordCheckStatus.HasValue || detail.RecordCheckStatus.Value == CheckStateType.CheckPass;//销售记录审批状态为空，或者已经审批后，答复/新建联系任务按钮可见。
                    //答复/新建联系任务按钮铺设置项“答复销售任务时不需要9点钟结束联系任务”控制                
                    if (detail.StatusID == (int)SalesTaskStatus.FailFinished)
                    {
                        if (ZalvoLio.PubBusiness.Configuration.SystemConfigManager.Create<SalesConfigInfo>(true).IfCanReplySaleTaskAt9 && enableReply)
                        {
                            info.Right = info.Right | 4;
                        }
                    }
                    else if (enableReply)
                    {
                        info.Right = info.Right | 4;
                    }
                }
            }

            // The result always reports success. Failures in the lookups above surface as
            // exceptions rather than as IsSuccess false.
            FetchResult result = new FetchResult
            {
                IsSuccess = true,
                Entities = new List<dynamic>() 
                { 
                    info
                }
            };
            return result;
        }
    }
}
