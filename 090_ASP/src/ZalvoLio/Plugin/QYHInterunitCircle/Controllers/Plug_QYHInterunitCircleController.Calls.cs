/*
 * Provides three helpers for the controller's other actions: filling a topic's viewing scope,
 * sending the approval result of a community registration as an app message, and dispatching a
 * service request. DistriBatch is the main path. It resolves the department and handler and checks
 * the required fields. It then creates a service from the service type's template, records the
 * dispatch on the request, logs progress and sends notifications. Each helper builds its own
 * managers from CurrentUserInfo, so the signed-in user is the only state they share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.CodeRule;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.QYHInterunitCircleCommunity;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Web;

namespace ZalvoLio.Plugin.QYHInterunitCircle.Controllers
{
    /// <summary>
    /// 话题查看范围、注册审批消息与服务请求分派（.cs、.ChangeApprovalKey.cs、.Distribution.cs 调用）
    /// </summary>
    public partial class Plug_QYHInterunitCircleController : CrmBaseController
    {
        /// <summary>
        /// 填充话题的查看范围（职员类型及其名称）
        /// </summary>
        private void GetModel(BBsTopicManager mgr, BbsTopicInfo info)
        {
            // Both lists are replaced before the query, so a null table leaves them empty rather
            // than null or holding earlier values.
            info.CircleStyle = new List<string>();
            info.CircleStyleName = new List<string>();
            DataTable dt = mgr.GetEmployeeStyleByBbsTypeId(info.TypeID);
            if (dt == null)
                return;
            // Each row adds one entry to each list, so style ids and names stay aligned by index.
            foreach (DataRow row in dt.Rows)
            {
                info.CircleStyle.Add(Convert.ToString(row["EmployeeStyle"]));
                info.CircleStyleName.Add(Convert.ToString(row["EmployeeStyleName"]));
            }
        }

        /// <summary>
        /// 把注册的审批结果发给注册所填的后台推荐人（往来单位互动应用）
        /// </summary>
        private List<string> SendCommMsg(int registerId, CommunityManager manager, CheckedStatusType status)
        {
            CommunityInterunitRegisterInfo register = manager.SelectCommunityRegisterByID(new CommunityRegisterFilter { ID = registerId });
            // An unknown register id sends nothing and returns an empty list.
            if (register == null)
                return new List<string>();

            // The message joins the status description with the customer name, contact name and
            // mobile phone. It goes through the inside app to the register's suggested employee,
            // and the helper's list is returned as is.
            string content = string.Format("客户圈注册{0}：{1} {2} {3}", CommunityEntityTool.GetEnumDescription(status), register.InterunitName, register.LinkManName, register.LinkManMobilePhone);
            return QYHInterunitCircleHelper.Send(WeiXinAppKeyName.WeiXinApp_InterunitCircleInSide, content, CurrentUserInfo, register.SuggestEmployeeTypeID);
        }

        /// <summary>
        /// 分派一条服务请求：请求自己的部门、处理人优先，否则用页面所选。按服务类型的模板新增服务（模板启用流程时发起流程），
        /// 请求记下分派与所生成的服务，记进度并发消息。缺部门、处理人、服务类型或客户时不分派：批量时记入结果，单条时抛出
        /// </summary>
        private DistributionResultInfo DistriBatch(string dept, string excutor, string styleTypeId, ServiceRequestInfo serviceRequest, int flowVersionId, int workFlowId, bool isBatch)
        {
            DistributionResultInfo result = new DistributionResultInfo
            {
                ServiceRequest = serviceRequest,
                StyleTypeId = styleTypeId,
                FlowID = flowVersionId,
                NextNodeId = workFlowId
            };

            // Values already on the request win over the page's choice. For example, a request
            // with department D1 and no handler, dispatched with page values D2 and E2, uses D1
            // and E2.
            string departmentId = string.IsNullOrWhiteSpace(serviceRequest.DepartmentTypeId) ? dept : serviceRequest.DepartmentTypeId;
            string excutorTypeId = string.IsNullOrWhiteSpace(serviceRequest.ExcutorTypeID) ? excutor : serviceRequest.ExcutorTypeID;
            string error = null;
            // The checks run in this order, and only the first missing field is reported.
            if (string.IsNullOrWhiteSpace(departmentId))
                error = "请选择服务部门。";
            else if (string.IsNullOrWhiteSpace(excutorTypeId))
                error = "请选择服务处理人。";
            else if (string.IsNullOrWhiteSpace(styleTypeId))
                error = "请选择服务类型。";
            else if (string.IsNullOrWhiteSpace(serviceRequest.InterunitTypeId))
                error = "服务客户不能为空。";
            if (error != null)
            {
                // A single dispatch throws the message to its caller. A batch returns it on the
                // result without creating a service or touching the request.
                if (!isBatch)
                    throw new Exception(error);
                result.IsSuccess = false;
                result.ResultMessage = error;
                return result;
            }

            // 服务：模板、编号与流程同微信新增服务
            ServiceManager serviceManager = new ServiceManager(CurrentUserInfo);
            int templateID = serviceManager.GetServiceTemplateID(styleTypeId);
            ServiceInfo service = new ServiceInfo
            {
                Style = styleTypeId,
                templateID = templateID,
                Subject = serviceRequest.QuestionDescription,
                Description = serviceRequest.QuestionDescription,
                InterunitTypeID = serviceRequest.InterunitTypeId,
                LinkManTypeID = serviceRequest.LinkManTypeId,
                Department = departmentId,
                ExcutorTypeID = excutorTypeId,
                RequestDate = DateTime.Now,
                RequestID = serviceRequest.Id
            };
            // The numbering rule tied to the template is tried first. A blank number falls back to
            // the general serial number for the current user.
            service.SerialNumber = new SerialNumberRuleManager(CurrentUserInfo).BuildSerialNumber(CrmBizObjectType.Service, templateID);
            if (string.IsNullOrWhiteSpace(service.SerialNumber))
                service.SerialNumber = UtilityManager.GetSerialNumber(CrmBizObjectType.Service, CurrentUserInfo.TypeID);
            int operationState;
            string wfInstanceId;
            int taskId;
            CrmMsgSendResult msgResult = new CrmMsgSendResult();
            // The add receives the request as the related object. operationState, wfInstanceId and
            // taskId come back for the result below.
            serviceManager.ServiceOperation("add", service, null, CrmBizObjectType.ServiceRequest, serviceRequest.Id.ToString(), string.Empty, new RelationInfo(),
                out operationState, out wfInstanceId, out taskId, ref msgResult);

            // The dispatch is saved first and then copied onto the in-memory request, so
            // AddProgress and the message below see the new status, department, handler,
            // dispatcher and service id. service.TypeID is read only after the add call.
            new ServiceRequestManager(CurrentUserInfo).ModifyServiceRequestDistribution(serviceRequest.Id.ToString(), ServiceRequestStatusType.Dispatching, departmentId, CurrentUserInfo.TypeID, service.TypeID, excutorTypeId);
            serviceRequest.Status = ServiceRequestStatusType.Dispatching;
            serviceRequest.DepartmentTypeId = departmentId;
            serviceRequest.ExcutorTypeID = excutorTypeId;
            serviceRequest.DistributionEmployeeTypeId = CurrentUserInfo.TypeID;
            serviceRequest.ServiceTypeId = service.TypeID;

            AddProgress(serviceRequest);
            QYHInterunitCircleHelper.SendServiceRequestMessage(serviceRequest, CurrentUserInfo);

            result.IsSuccess = true;
            // The status is already Dispatching here, so the message uses that status's
            // description.
            result.ResultMessage = "服务请求" + CommunityEntityTool.GetEnumDescription(serviceRequest.Status) + "。";
            result.ServiceTypeId = service.TypeID;
            // 模板启用流程时服务已进入流程：流程实例与当前节点
            result.IsHandNext = operationState;
            result.WFInstanceId = wfInstanceId;
            result.CurrentNodeId = taskId;
            return result;
        }
    }
}
