/*
 * Decides whether the current web user may edit or manage the items, such as attachments and
 * schedules, that are linked to a main business record given by its type and id. One switch first
 * refuses records that an approval or a workflow has locked. It then either answers at once from
 * ownership or a special right, or picks the module's create-operation and view right pair. In the
 * general case it reads the per-record right from the RightManager and checks for the edit-own or
 * edit-all bit, with ownership decided by the record's creator. Validators such as Interunit call
 * it and cache its answer per instance.
 */
using System;
using System.Web;
using ZalvoLio.Business.Flow;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.OA;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.ServiceManage;

namespace ZalvoLio.Web
{
    public class CoObjectHelper
    {
        /// <summary>
        /// 验证是否有修改或管理附件或日程的权限
        /// </summary>
        /// <param name="rm"></param>
        /// <param name="mainObjectType"></param>
        /// <param name="mainObjectTypeId"></param>
        /// <returns></returns>
        public static bool HasCoRelationEdit(RightManager rm, CrmBizObjectType mainObjectType, string mainObjectTypeId)
        {
            // Creator, principal and admin checks use the current web user, not rm, so rm should
            // be built for that same user; rm is used only for special rights and per-record
            // rights.
            ZalvoLio.Model.LoginUserInfo loginUser = Common.Web.WebCurrentUserInfo.CurrentUserInfo;

            // Every case that reaches the check after the switch assigns both of these; the cases
            // that answer on their own return before that check.
            RightModuleOpType operateType;
            RightModuleViewType viewType;

            switch (mainObjectType)
            {
                case CrmBizObjectType.Product:
                    // For Product the record is read as a fee detail through FeeManager, and its
                    // approval state decides whether it can still be edited.
                    FeeDetail feeDet = new FeeManager(loginUser).GetFeeDetails(mainObjectTypeId);
                    //已开始审批或结束无法修改
                    if ((feeDet.CheckStatus.HasValue && feeDet.CheckStatus != CheckStateType.CheckBefore)
                    || !string.IsNullOrEmpty(feeDet.WFInstanceTypeId))
                    {
                        // A record is locked when CheckStatus is set to anything other than
                        // CheckBefore, or when a workflow instance id is attached; for example, a
                        // null CheckStatus with an empty id stays editable and falls through to
                        // the right check.
                        return false;
                    }

                    operateType = RightModuleOpType.FeeCeateOpType;
                    viewType = RightModuleViewType.FeeDetail;
                    break;
                case CrmBizObjectType.Products:
                    operateType = RightModuleOpType.ProductDistributeCreate;
                    viewType = RightModuleViewType.ProductDistributeInfo;
                    break;
                case CrmBizObjectType.Activity:
                    // Same lock rule as the fee case: any approval status other than CheckBefore,
                    // or a linked workflow instance, refuses the edit.
                    ActivityDetail act = new ActivityManager(loginUser).GetActivityDetail(mainObjectTypeId);
                    //审批中或已完成的不允许修改
                    if ((act.CheckStatus.HasValue && act.CheckStatus != CheckStateType.CheckBefore)
                    || !string.IsNullOrEmpty(act.WFInstanceTypeId))
                    {
                        return false;
                    }

                    operateType = RightModuleOpType.ActivityCreate;
                    viewType = RightModuleViewType.ActivityView;
                    break;
                case CrmBizObjectType.CustomerTrace:
                    operateType = RightModuleOpType.CustomerTransaction;
                    viewType = RightModuleViewType.CustomerTransactionView;
                    break;
                case CrmBizObjectType.Solution:
                    operateType = RightModuleOpType.SolutionCreate;
                    viewType = RightModuleViewType.SolutionView;
                    break;
                case CrmBizObjectType.Service:
                    //处于审批流程中的服务单 不允许进行编辑和管理附件的操作
                    if (!string.IsNullOrEmpty(new ServiceManager(loginUser).GetServiceDetails(mainObjectTypeId).WFInstanceTypeId))
                    {
                        // For services only the workflow instance id is checked; CheckStatus is
                        // not consulted.
                        return false;
                    }

                    operateType = RightModuleOpType.ServiceCreate;
                    viewType = RightModuleViewType.ServiceDetail;
                    break;
                case CrmBizObjectType.Issue:
                    operateType = RightModuleOpType.IssueCreate;
                    viewType = RightModuleViewType.IssueView;
                    break;
                case CrmBizObjectType.Contract:
                    operateType = RightModuleOpType.ContractCreate;
                    viewType = RightModuleViewType.ContractView;
                    break;
                case CrmBizObjectType.OrderContract:
                    operateType = RightModuleOpType.OrderContractCreate;
                    viewType = RightModuleViewType.OrderContractView;
                    break;
                case CrmBizObjectType.Sales:
                    operateType = RightModuleOpType.SalesInstanceCreate;
                    viewType = RightModuleViewType.SalesInstanceView;
                    break;
                case CrmBizObjectType.Cquote:
                    operateType = RightModuleOpType.QuoteCreateManage;
                    viewType = RightModuleViewType.QuoteCreateDetail;
                    break;
                case CrmBizObjectType.Order:
                    operateType = RightModuleOpType.OrderCreateManage;
                    viewType = RightModuleViewType.OrderCreateDetail;
                    break;
                case CrmBizObjectType.Interunit:
                    operateType = RightModuleOpType.InterunitCreate;
                    viewType = RightModuleViewType.InterunitView;
                    break;
                case CrmBizObjectType.WorkFlow:
                    WorkFlowInstanceInfo flowInst = new WorkFlowManager(loginUser).GetWorkFlowInstanceByTypeId(mainObjectTypeId);
                    //未结束的流程只有创建人才可以修改
                    if (flowInst.IsEnd == FlowStatusType.Uncompleted)
                    {
                        // While the flow is uncompleted only its creator may edit it; with any
                        // other status nobody may, and module rights are never consulted for
                        // workflows.
                        return flowInst.CreatorTypeID == loginUser.TypeID;
                    }

                    return false;
                case CrmBizObjectType.Odocument:
                    operateType = RightModuleOpType.Odocument;
                    viewType = RightModuleViewType.Odocument;
                    break;
                case CrmBizObjectType.Odsenddispatch:
                    operateType = RightModuleOpType.OdsendDispatch;
                    viewType = RightModuleViewType.OdsendDispatch;
                    break;
                case CrmBizObjectType.OdAgreeInfo:
                    operateType = RightModuleOpType.OdAgreeInfo;
                    viewType = RightModuleViewType.OdAgreeInfo;
                    break;
                // Both kinds of received document share the receive-dispatch right pair.
                case CrmBizObjectType.OdReceiveDispatch:
                case CrmBizObjectType.OdReceiveRegister:
                    operateType = RightModuleOpType.OdReceiveDispatch;
                    viewType = RightModuleViewType.OdReceiveDispatch;
                    break;
                case CrmBizObjectType.Meet:
                    // The id must parse as an Int32, or Convert.ToInt32 throws a FormatException;
                    // access goes to admins, the meeting's creator or its principal, without any
                    // module right.
                    MeetInfo meetInfo = new MeetManager(loginUser).GetDetail(Convert.ToInt32(mainObjectTypeId));
                    if (loginUser.IsAdmin || meetInfo.CreateTypeID == loginUser.TypeID || loginUser.TypeID == meetInfo.PrincipalTypeID)
                    {
                        return true;
                    }

                    return false;
                case CrmBizObjectType.MeetRoom:
                    // Meeting rooms here, and purchase orders below, depend only on a special
                    // right read through rm, not on the record itself.
                    if (rm.GetSpecialRight(RightModuleSpecialType.MeetRoomManager) == SpecialRightType.AllowSpecialRight)
                    {
                        return true;
                    }

                    return false;
                case CrmBizObjectType.PurchaseOrder:
                    if (rm.GetSpecialRight(RightModuleSpecialType.PurchaseManager) == SpecialRightType.AllowSpecialRight)
                    {
                        return true;
                    }

                    return false;
                // All three stock order kinds share one right pair.
                case CrmBizObjectType.WmInStockOrder:
                case CrmBizObjectType.WmOutStockOrder:
                case CrmBizObjectType.WmMoveStockOrder:
                    operateType = RightModuleOpType.WmStockOrderCreate;
                    viewType = RightModuleViewType.WmStockOrder;
                    break;
                case CrmBizObjectType.WmsStock:
                    operateType = RightModuleOpType.WmsStockCreate;
                    viewType = RightModuleViewType.WmsStock;
                    break;
                case CrmBizObjectType.WmOutCheapseOrder:
                    operateType = RightModuleOpType.WmOutCheapseOrderCreate;
                    viewType = RightModuleViewType.WmOutCheapseOrder;
                    break;
                default:
                    // Any type without a case throws, so a main object type needs a case here
                    // before it can use this check.
                    throw new Exception("无效的权限类型检查");
            }

            // The per-record right is looked up with the module pair chosen above and the record
            // id.
            int opRight;
            string creatorTypeId;
            // opRight is a bit set for this record; creatorTypeId is compared whole with the
            // user's TypeID.
            rm.GetSingleRecordRight(mainObjectType, operateType, viewType, mainObjectTypeId, out opRight, out creatorTypeId);
            // Bit 2 grants edit only when the user owns the record, and bit 4 grants it for any
            // record. For example, opRight 6 passes for anyone, while 2 passes only for the
            // owner.
            if ((((opRight & (int)OperationRightType.EditSelf) == (int)OperationRightType.EditSelf) && loginUser.TypeID == creatorTypeId)
                || ((opRight & (int)OperationRightType.EditAll) == (int)OperationRightType.EditAll))
            {
                // No other bit in opRight counts; a value with neither the EditSelf nor the
                // EditAll bit returns false, whatever else it grants.
                return true;
            }

            return false;
        }
    }
}
