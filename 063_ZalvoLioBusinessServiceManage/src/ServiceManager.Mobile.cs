/*
 * Write operations for services: creating or editing a service with its products, customer link
 * and assistors, and adding processing records. ServiceOperation validates the service and fills
 * defaults. It then writes through the service, co-object and product DALs, logs the change, may
 * start a workflow on insert, and finally notifies the executor and assistors. ServiceProcessAdd
 * inserts a record, updates the customer and notifies everyone linked to the service. Both notify
 * through SendServiceMsg.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Business.Flow;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManager
    {
        /// <summary>
        /// 新增或修改服务（opaction 为 "edit" 时修改，否则新增）。新增时若服务类型的模板启用了流程，
        /// 则发起流程：OperationState 为 1，并返回流程实例ID与当前节点（TaskID）；否则 OperationState 为 0。
        /// </summary>
        public void ServiceOperation(string opaction, ServiceInfo service, List<BillDetailProductInfo> selProducts,
            CrmBizObjectType? crmObjectA, string strObjectATypeId, string coObjectOP, RelationInfo relationInfo,
            out int OperationState, out string WFInstanceTypeID, out int TaskID, ref CrmMsgSendResult msgResult,
            CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The out values are set first so they are defined even if validation throws. They
            // stay 0 or empty unless a workflow starts.
            OperationState = 0;
            WFInstanceTypeID = string.Empty;
            TaskID = 0;
            try
            {
                // Subject rejects only null or empty, while the customer, executor and department
                // checks also reject whitespace.
                if (string.IsNullOrEmpty(service.Subject))
                    throw new BusinessException("服务主题不能为空。");
                if (string.IsNullOrWhiteSpace(service.InterunitTypeID))
                    throw new BusinessException("服务客户不能为空。");
                if (string.IsNullOrWhiteSpace(service.ExcutorTypeID))
                    throw new BusinessException("服务处理人员不能为空。");
                if (string.IsNullOrWhiteSpace(service.Department))
                    throw new BusinessException("服务归属部门不能为空。");
                // 试用版最多 100 条服务（新增和修改都拒绝）
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer
                    && DAL.SelectServiceManageTotal() >= 100)
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "服务", 100));
                // Null text fields become empty strings, and missing FeeType and Quality become
                // -1, before anything reaches the DAL.
                service.WorkFlowID = service.WorkFlowID ?? string.Empty;
                service.LinkManDepartment = service.LinkManDepartment ?? string.Empty;
                if (!service.FeeType.HasValue) service.FeeType = -1;
                if (!service.Quality.HasValue) service.Quality = -1;

                BasicObjectManagerDAL coDal = new BasicObjectManagerDAL();
                // Only the exact, case-sensitive value "edit" means update, and anything else,
                // including null, means insert.
                bool isEdit = opaction == "edit";
                if (!isEdit)
                {
                    // On insert the current user becomes the creator, and a template id is looked
                    // up from Style only when none was given.
                    service.CreatorTypeID = CurrentUserInfo.TypeID;
                    if (!service.templateID.HasValue && !string.IsNullOrEmpty(service.Style))
                        service.templateID = GetServiceTemplateID(service.Style);
                    // InsertService must return 0 and fill service.TypeID. A nonzero return or an
                    // empty TypeID aborts with an error before any links are written.
                    if (DAL.InsertService(service) != 0 || string.IsNullOrEmpty(service.TypeID))
                        throw new BusinessException("新增服务失败。");
                    // Every new service is linked to its customer. A second link to source object
                    // A is added only when A is given and is not itself a customer.
                    coDal.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.Me, CrmBizObjectType.Interunit,
                        service.InterunitTypeID, CrmBizObjectType.Service, service.TypeID);
                    if (crmObjectA.HasValue && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA.Value != CrmBizObjectType.Interunit)
                    {
                        coDal.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.Me, crmObjectA.Value,
                            strObjectATypeId, CrmBizObjectType.Service, service.TypeID, 0, string.Empty, coObjectOP);
                    }
                }
                else
                {
                    // The old customer is read before the update so a changed customer can be
                    // relinked. GetServiceDetails throws if the service does not exist.
                    string oldInterunitTypeId = GetServiceDetails(service.TypeID).InterunitTypeID;
                    DAL.UpdateService(CurrentUserInfo.TypeID, service);
                    // The customer link is replaced only when the customer id actually changed.
                    if (oldInterunitTypeId != service.InterunitTypeID)
                    {
                        coDal.DeleteSingleCoObjectRelation(CrmBizObjectType.Service, service.TypeID, CrmBizObjectType.Interunit, oldInterunitTypeId, CoObjectDirection.Me);
                        coDal.InsertCoObjectRelation(CurrentUserInfo.TypeID, CoObjectDirection.Me, CrmBizObjectType.Interunit,
                            service.InterunitTypeID, CrmBizObjectType.Service, service.TypeID);
                    }
                    // Edit clears the service's product rows and its pending Services messages.
                    // Products are re-inserted below from selProducts, so a null or empty list
                    // leaves the service with none.
                    new ProductManagerDAL().DeleteProduct(service.TypeID, CrmBizObjectType.Service);
                    MessageManager.Instance.Remove(MessageSourceType.Services, service.TypeID);
                }

                if (selProducts != null && selProducts.Count > 0)
                {
                    ProductManagerDAL productDal = new ProductManagerDAL();
                    foreach (BillDetailProductInfo info in selProducts)
                    {
                        // Missing quantity, price and total default to 0, and a missing discount
                        // defaults to 1.
                        info.Qty = info.Qty ?? 0;
                        info.Price = info.Price ?? 0;
                        info.Total = info.Total ?? 0;
                        info.Discount = info.Discount ?? 1;
                        productDal.InsertProduct(service.TypeID, info, CrmBizObjectType.Service);
                    }
                }

                // 协助人（relationInfo.Signed，逗号分隔）整体替换
                DAL.DeleteContractRelationEmployee(service.TypeID);
                // Assistors are replaced as a whole: existing rows are deleted above even when
                // relationInfo is null, then each non-blank id is inserted and kept for
                // notification. For example, ",a,,b" inserts a and b.
                List<string> assistors = new List<string>();
                if (relationInfo != null && !string.IsNullOrEmpty(relationInfo.Signed))
                {
                    foreach (string item in relationInfo.Signed.ReplaceSqlInjectChar().Split(','))
                    {
                        if (!string.IsNullOrWhiteSpace(item))
                        {
                            DAL.InsertServiceRelationEmployee(service.TypeID, item);
                            assistors.Add(item);
                        }
                    }
                }

                // The log entry is written after all data changes and takes its text from
                // GetLogDescriptionBy.
                LogInfoManager.Singleton.AddLog(CurrentUserInfo, isEdit ? LogAction.Update : LogAction.Insert,
                    CrmBizObjectType.Service, GetLogDescriptionBy(service.TypeID));

                // 流程：新增时服务类型模板启用了流程则发起
                if (!isEdit && service.templateID.HasValue && service.templateID.Value > 0)
                {
                    // Only an insert with a positive templateID can start a flow, and the template
                    // must have EnabledFlow set and a positive FlowID.
                    CRMSystemTemplateInfo template = new CRMSystemTemplateManager(CurrentUserInfo).GetTemplate(service.templateID.Value);
                    if (template != null && template.EnabledFlow && template.FlowID > 0)
                    {
                        WorkFlowInstanceInfo instance = new WorkFlowInstanceInfo
                        {
                            FlowID = template.FlowID,
                            TypeID = string.Empty,
                            CreatorTypeID = CurrentUserInfo.TypeID,
                            SerialNumber = service.SerialNumber ?? string.Empty,
                            Subject = service.Subject,
                            Department = service.Department,
                            CoSysObject = CrmBizObjectType.Service,
                            CoSysObjectTypeID = service.TypeID
                        };
                        WorkFlowManageDAL wfDal = new WorkFlowManageDAL();
                        // InsertWorkFlowIndex is expected to fill instance.TypeID and NodeID.
                        // NodeID.Value throws if it is still null.
                        wfDal.InsertWorkFlowIndex(CurrentUserInfo.TypeID, instance);
                        wfDal.UpdateWriteFormTime(CurrentUserInfo.TypeID, instance.TypeID, instance.NodeID.Value);
                        // The instance id is set on the service object and returned.
                        // OperationState 1 tells the caller a flow began, and TaskID gives the
                        // current node.
                        service.WFInstanceTypeId = instance.TypeID;
                        OperationState = 1;
                        WFInstanceTypeID = instance.TypeID;
                        TaskID = instance.NodeID.Value;
                    }
                }

                // 通知服务处理人和协助人（不通知自己）
                base.AppMessageInit(service.TypeID, ref wxmessageinfo);
                if (wxmessageinfo != null)
                    wxmessageinfo.AppKey = "WeiXinApp_Service";
                string action = isEdit ? "修改了" : "新增";
                // The executor is notified only when someone other than the executor saved the
                // service.
                if (service.ExcutorTypeID != CurrentUserInfo.TypeID)
                {
                    SendServiceMsg(service, new List<string> { service.ExcutorTypeID },
                        string.Format("系统{0}服务：【{1}】指定你为服务处理人", action, service.Subject), ref msgResult, wxmessageinfo);
                }
                // The current user is removed so nobody notifies themselves. An executor who is
                // also an assistor still gets both messages.
                assistors.RemoveAll(item => item == CurrentUserInfo.TypeID);
                if (assistors.Count > 0)
                {
                    SendServiceMsg(service, assistors,
                        string.Format("系统{0}服务：【{1}】指定你为服务协助人", action, service.Subject), ref msgResult, wxmessageinfo);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Unexpected errors are logged with full text and rewrapped as a ProgramException
                // with code -1, while custom CRM exceptions pass through above.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 新增服务处理记录；客户状态随之更新，并通知服务的创建人、处理人、本次处理人员和协助人（不通知自己）
        /// </summary>
        public void ServiceProcessAdd(ServiceProcessInfo processInfo, out string processTypeId, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The DAL inserts the record and returns its new id through processTypeId.
                DAL.InsertServiceProcess(CurrentUserInfo.TypeID, processInfo, out processTypeId);
                // The service is loaded after the insert, and GetServiceDetails throws if it does
                // not exist.
                ServiceInfo service = GetServiceDetails(processInfo.ServiceTypeID);
                if (!string.IsNullOrEmpty(service.InterunitTypeID))
                {
                    // The customer update runs only when the service has a customer id.
                    new InterunitManager(CurrentUserInfo).InterunitChange(service.InterunitTypeID);
                }

                List<string> receivers = new List<string>();
                // The candidates are the creator, the executor, the record's service employee and
                // every assistor. The loop below keeps non-empty ids other than the current user,
                // each once; for example, if the creator and the executor are both X, X gets one
                // message.
                List<string> candidates = new List<string> { service.CreatorTypeID, service.ExcutorTypeID, processInfo.ServiceEmployeeTypeID };
                DataTable dt = GetServiceAssistor(service.TypeID);
                if (dt != null)
                {
                    foreach (DataRow row in dt.Rows)
                        candidates.Add(row["TypeId"].ToString());
                }
                foreach (string item in candidates)
                {
                    if (!string.IsNullOrEmpty(item) && item != CurrentUserInfo.TypeID && !receivers.Contains(item))
                        receivers.Add(item);
                }
                if (receivers.Count > 0)
                {
                    // This result only gathers send errors inside this method.
                    CrmMsgSendResult msgResult = new CrmMsgSendResult();
                    base.AppMessageInit(service.TypeID, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                        wxmessageinfo.AppKey = "WeiXinApp_Service";
                    SendServiceMsg(service, receivers, string.Format("名称为【{0}】的服务有了新的处理记录", service.Subject), ref msgResult, wxmessageinfo);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 发送服务的系统消息（带查看详情链接），有微信消息实体时同时发微信消息；错误收集到 msgResult
        /// </summary>
        private void SendServiceMsg(ServiceInfo service, List<string> receivers, string content, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo)
        {
            // The message is sent by the admin account as a notification, and its content ends
            // with a RESLINK token holding the service id and the Service object type number.
            CrmImMessageInfo message = new CrmImMessageInfo
            {
                MsgType = MessageType.Notification,
                SenderName = "管理员",
                SenderTypeID = ConstDefined.AdminTypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Services,
                SourceTypeID = service.TypeID,
                Subject = service.Subject,
                Content = content + "『[RESLINK:查看详情|" + service.TypeID + "|" + ((int)CrmBizObjectType.Service).ToString() + "]』"
            };
            // msgResult and its Errors list must be non-null, because errors from the in-app send
            // are appended to them.
            msgResult.Errors.AddRange(MessageManager.Instance.SendWithoutException(CurrentUserInfo, message, null, receivers, false, false).Errors);
            if (wxmessageinfo != null)
            {
                // The same wxmessageinfo object is overwritten on each call. In ServiceOperation,
                // the assistor send therefore replaces the executor's content and recipients on
                // it.
                wxmessageinfo.messagecontent = content + "。";
                wxmessageinfo.Title = "服务通知";
                wxmessageinfo.toUser = receivers;
                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
            }
        }
    }
}
