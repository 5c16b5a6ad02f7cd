/*
 * Business-layer operations for service fees and for the set of employees configured for service
 * fees. Each read turns rows from the DAL field into model objects, and each write passes model
 * objects back to it. Saving a fee also links related objects and co-employees through
 * FlowCoEmployeeManager. It then sends sign and audit requests as internal messages through
 * MessageManager and, when a WeChat message object is available, through CRMWeixinAppManager.
 * ServiceFeeCheckSend is the follow-up after an approver records an opinion, and errors reported
 * by every send are gathered in a CrmMsgSendResult passed by reference. Most public methods share
 * one error policy: CrmCustomException passes through unchanged, and any other exception is logged
 * and rethrown as a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.ServiceManage
{
    public partial class ServiceManager : CrmBllBase, IComment
    {
        /// <summary>
        /// Single data-access object, created in the constructor and used by every method here that
        /// reads or writes service-fee data.
        /// </summary>
        private ServiceManagerDAL DAL;

        /// <summary>
        /// Hands the login user to the base class and creates the data-access object, so the
        /// manager is ready to use as soon as it is constructed.
        /// </summary>
        public ServiceManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new ServiceManagerDAL();
        }

        #region ServiceFeeConfigEmployee

        /// <summary>
        /// 获取服务费配置人员编号列表。
        /// </summary>
        /// <returns>服务费配置人员编号列表。</returns>
        public List<ServiceFeeConfigEmployeeInfo> GetServiceFeeConfigEmployee()
        {
            try
            {
                DataTable dt = DAL.SelectServiceFeeConfigEmployee();

                // Returns an empty list, never null, when the query yields a null table or no
                // rows; otherwise each row becomes one ServiceFeeConfigEmployeeInfo in table
                // order.
                List<ServiceFeeConfigEmployeeInfo> list = new List<ServiceFeeConfigEmployeeInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow r in dt.Rows)
                    {
                        list.Add(new ServiceFeeConfigEmployeeInfo(r));
                    }
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Non-custom failures are logged with the full exception text, then replaced by a
                // ProgramException that carries only the message and code -1, so callers see one
                // exception type for unexpected errors; the same pattern repeats in the methods
                // below.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 维护服务费配置人员编号。
        /// </summary>
        /// <param name="employeeList">一组人员编号。</param>
        /// <remarks>
        /// 1、先删除服务费配置人员再插入。
        /// </remarks>
        public void UpdateServiceFeeConfigEmployee(List<ServiceFeeConfigEmployeeInfo> employeeList)
        {
            try
            {
                //删除服务费配置人员
                DAL.DeleteServiceFeeConfigEmployee();
                // The configuration is replaced, not merged: the delete above always runs first,
                // so a null or empty list leaves no configured employees, and a list of three
                // makes three separate write calls in list order.
                if (employeeList != null && employeeList.Count > 0)
                {
                    foreach (var employee in employeeList)
                    {
                        DAL.UpdateServiceFeeConfigEmployee(employee);
                    }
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

        #endregion

        #region ServiceFee

        /// <summary>
        /// 获取服务费列表。
        /// </summary>
        /// <param name="filter">服务费过滤信息。</param>
        /// <returns>服务费列表。</returns>
        public ListAndTotalCount<ServiceFeeInfo> GetServiceFeeList(ServiceFeeFilter filter)
        {
            try
            {
                // Both date bounds are rewritten on the filter before any query runs; a null bound
                // is left untouched.
                if (filter.ChargeDateStart != null)
                {
                    filter.ChargeDateStart = filter.ChargeDateStart.Value.ToMorning();
                }
                if (filter.ChargeDateEnd != null)
                {
                    filter.ChargeDateEnd = filter.ChargeDateEnd.Value.ToLateNight();
                }
                DataTable dt = new DataTable();
                // CurrentUserTypeId is filled for every range, while CreatorTypeId below is filled
                // only for the Myself range.
                filter.CurrentUserTypeId = CurrentUserInfo.TypeID;
                // The range picks one of four queries; if it matches none of them, dt stays the
                // empty table created above and the result is an empty list with the filter's
                // TotalCount.
                if (filter.ServiceFeeRange == FlowType.Myself)//发起申请的服务费
                {
                    filter.CreatorTypeId = CurrentUserInfo.TypeID;
                    dt = DAL.SelectMyServiceFeeList(filter);
                }
                else if (filter.ServiceFeeRange == FlowType.Check)//审批服务费
                {
                    dt = DAL.SelectCheckServiceFeeList(filter);
                }
                else if (filter.ServiceFeeRange == FlowType.Sign)//签收服务费
                {
                    dt = DAL.SelectSignServiceFeeList(filter);
                }
                else if (filter.ServiceFeeRange == FlowType.All)//所有服务费
                {
                    dt = DAL.SelectAllServiceFeeList(filter);
                }
                List<ServiceFeeInfo> clist = new List<ServiceFeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    clist.Add(new ServiceFeeInfo(row));
                }
                // TotalCount is read from the filter after the query, not counted from the rows,
                // so it is whatever value the filter holds once the data layer has run.
                return new ListAndTotalCount<ServiceFeeInfo> { TotalCount = filter.TotalCount, List = clist };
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
        /// 获取服务费列表服务
        /// </summary>
        /// <param name="filter">过滤器</param>
        /// <param name="serviceTypeId">发票申请服务费</param>
        /// <returns>服务费列表服务费</returns>
        public ListAndTotalCount<ServiceFeeInfo> GetServiceFeeListForService(ServiceFeeFilter filter, string serviceTypeId)
        {
            try
            {
                // Same date rewriting and user stamping as GetServiceFeeList, but a single query
                // takes serviceTypeId alongside the filter instead of branching on
                // ServiceFeeRange.
                if (filter.ChargeDateStart != null)
                {
                    filter.ChargeDateStart = filter.ChargeDateStart.Value.ToMorning();
                }
                if (filter.ChargeDateEnd != null)
                {
                    filter.ChargeDateEnd = filter.ChargeDateEnd.Value.ToLateNight();
                }
                filter.CurrentUserTypeId = CurrentUserInfo.TypeID;
                DataTable dt = DAL.SelectServiceFeeListForService(filter, serviceTypeId);
                List<ServiceFeeInfo> clist = new List<ServiceFeeInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    clist.Add(new ServiceFeeInfo(row));
                }
                return new ListAndTotalCount<ServiceFeeInfo> { TotalCount = filter.TotalCount, List = clist };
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
        /// 获取指定服务费的详细信息。
        /// </summary>
        /// <param name="id">服务费编号。</param>
        /// <returns>指定服务费的详细信息。</returns>
        public ServiceFeeInfo GetServiceFeeDetails(int id)
        {
            ServiceFeeInfo serviceFeeInfo = null;
            try
            {
                // The data set is read as the fee header in its first table and, optionally, the
                // fee's item rows in a second table.
                DataSet ds = DAL.SelectServiceFeeDetails(id);
                // With no first table or no header row the method returns null, so callers must
                // check the result; only the first header row is used even if more come back.
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    serviceFeeInfo = new ServiceFeeInfo(ds.Tables[0].Rows[0]);

                    // Items are attached only when there are exactly two tables and the second has
                    // rows; otherwise ServiceFeeItemList keeps whatever the ServiceFeeInfo row
                    // constructor left there.
                    if (ds.Tables.Count == 2 && ds.Tables[1].Rows.Count > 0)
                    {
                        List<ServiceFeeItem> feeItemList = new List<ServiceFeeItem>();
                        for (int k = 0; k < ds.Tables[1].Rows.Count; k++)
                        {
                            feeItemList.Add(new ServiceFeeItem(ds.Tables[1].Rows[k]));
                        }
                        serviceFeeInfo.ServiceFeeItemList = feeItemList;
                    }
                    return serviceFeeInfo;
                }
                return null;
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
        /// 维护服务费。
        /// </summary>
        /// <param name="info">服务费信息。</param>
        public void AddOrModifyServiceFee(ServiceFeeInfo info, RelationInfo relationInfo, out CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // msgResult is assigned first because it is an out parameter; it starts empty and
                // collects errors from the sign and audit sends below.
                msgResult = new CrmMsgSendResult();
                // One co-employee manager for the ServiceFee object type serves both the edit and
                // the add path.
                FlowCoEmployeeManager coEmployeeManager = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo);
                // A positive Id means edit; a null, zero or negative Id takes the add path.
                if (info.Id != null && info.Id > 0)//编辑
                {
                    int result = DAL.UpdateServiceFee(info);
                    // Only the result -102 becomes a BusinessException with the status-modify
                    // message; any other non-zero result falls through, and relations and messages
                    // are still processed.
                    if (result != 0)
                    {
                        if (result == -102)//编辑的时候进行了经理审批的控制
                        {
                            throw new BusinessException(UILang.FlowManage.SERVICEFEE_STATUSMODIFY_NOT_EDIT, null, -1);
                        }
                    }
                    //修改关联的出差申请，协同人员信息
                    coEmployeeManager.RelationObject(relationInfo, info.Id.Value.ToString());
                    //删除msg表中已读未读信息
                    MessageManager.Instance.Remove(MessageSourceType.ServiceFeeAudit, info.Id.Value.ToString());

                }
                else //添加
                {
                    // New fees get the current user as creator and start in the CheckBefore and
                    // SignBefore states before the insert.
                    info.CreatorTypeId = CurrentUserInfo.TypeID;
                    info.CheckStatus = CheckStateType.CheckBefore;
                    info.SignStatus = SignStateType.SignBefore;
                    // Everything after this reads info.Id.Value, so the add path relies on the
                    // insert filling in Id; if it stays null, .Value throws
                    // InvalidOperationException, which is then wrapped as a ProgramException.
                    DAL.InsertServiceFee(info);
                    //关联的出差申请，协同人员信息
                    coEmployeeManager.RelationObject(relationInfo, info.Id.Value.ToString());
                }
                // AppMessageInit takes wxmessageinfo by reference, so it can replace the object; a
                // null result here means the WeChat sends in the helpers below are skipped.
                base.AppMessageInit(info.Id.Value.ToString(), ref wxmessageinfo);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_DoWork";
                }

                List<string> list = new List<string>();
                // Signed holds comma-separated employee type IDs; for example "E1,E2" becomes two
                // recipients, and because Split keeps empty entries, "E1,,E2" yields three, one of
                // them empty.
                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Signed))
                {
                    foreach (string strTypeId in relationInfo.Signed.Split(','))
                    {
                        list.Add(strTypeId);
                    }
                    if (list != null && list.Count > 0)
                    {
                        // Sign requests go out before audit requests, and both use the same
                        // wxmessageinfo object, whose content, title and recipients each send
                        // overwrites.
                        AddServiceFeeSendSign(list, info, ref msgResult, wxmessageinfo);
                    }
                }

                //发送审批信息
                if (relationInfo != null && !string.IsNullOrWhiteSpace(relationInfo.Auditor))
                {
                    // The same list is cleared and refilled for the auditors so the sign
                    // recipients are not carried into the audit request.
                    list.Clear();
                    foreach (string strTypeId in relationInfo.Auditor.Split(','))
                    {
                        list.Add(strTypeId);
                    }
                    if (list != null && list.Count > 0)
                    {

                        AddServiceFeeSendCheck(list, info, ref msgResult, wxmessageinfo);
                    }
                }
                // ObjectTypeID is set last, so the caller gets it only when the whole save and
                // send sequence finished without throwing.
                msgResult.ObjectTypeID = info.Id.Value.ToString();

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
        /// 获取服务费。
        /// </summary>
        /// <param name="coObject">CRM对象类型。</param>
        /// <param name="coObjectTypeId">CRM对象编号。</param>
        /// <returns>服务费。</returns>
        public ServiceFeeInfo GetServiceFeeByCoObject(CrmBizObjectType coObject, string coObjectTypeId)
        {
            ServiceFeeInfo serviceFeeInfo = null;
            try
            {
                // Same two-table reading as GetServiceFeeDetails, keyed by the owning CRM object
                // instead of the fee Id; serviceFeeInfo is still null on the no-row path, so both
                // returns give null when nothing matches.
                DataSet ds = DAL.SelectServiceFeeByCoObject(coObject, coObjectTypeId);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    serviceFeeInfo = new ServiceFeeInfo(ds.Tables[0].Rows[0]);

                    if (ds.Tables.Count == 2 && ds.Tables[1].Rows.Count > 0)
                    {
                        List<ServiceFeeItem> feeItemList = new List<ServiceFeeItem>();
                        for (int k = 0; k < ds.Tables[1].Rows.Count; k++)
                        {
                            feeItemList.Add(new ServiceFeeItem(ds.Tables[1].Rows[k]));
                        }
                        serviceFeeInfo.ServiceFeeItemList = feeItemList;
                    }
                    return serviceFeeInfo;
                }
                return serviceFeeInfo;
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
        /// 删除服务费。
        /// </summary>
        /// <param name="coObject">CRM对象类型。</param>
        /// <param name="coObjectTypeId">CRM对象编号。</param>
        public void RemoveServiceFee(CrmBizObjectType coObject, string coObjectTypeId)
        {
            try
            {
                // Deletes by owning CRM object type and ID; this overload and the one below differ
                // only in the key handed to the data layer.
                DAL.DeleteServiceFee(coObject, coObjectTypeId);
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
        /// 删除服务费。
        /// </summary>
        /// <param name="Id">服务费编号。</param>
        public void RemoveServiceFee(int Id)
        {
            try
            {
                DAL.DeleteServiceFee(Id);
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
        /// Sends audit requests for a saved fee to the given employee type IDs: an internal message
        /// through MessageManager, then, if wxmessageinfo is supplied, a WeChat graphic message to
        /// the same list. Errors from the internal send are appended to msgResult.
        /// </summary>
        public void AddServiceFeeSendCheck(List<string> lst, ServiceFeeInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The message is built before the Id check; with a null Id, SourceTypeID becomes the
            // empty string because a null nullable int formats as empty, but nothing is sent in
            // that case.
            CrmImMessageInfo messageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.NoteAndIM,//消息类型总会即时消息和内部短信
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.ServiceFeeAudit,
                SourceTypeID = info.Id.ToString()
            };
            if (info.Id != null)
            {
                // Nothing is sent for a zero or negative Id or for a null or empty recipient list.
                if (info.Id.Value > 0 && lst != null && lst.Count > 0)
                {
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, null).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您审批服务收费【{1}】", CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "服务收费审批";
                        wxmessageinfo.toUser = lst;
                        // Errors from this WeChat send are not added to msgResult.
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
        }


        /// <summary>
        /// Counterpart of AddServiceFeeSendCheck for sign requests, with the same message setup and
        /// guards but SendSignRequestMsg and sign wording. Its source type is still
        /// ServiceFeeAudit, so both kinds of message share the source key that
        /// AddOrModifyServiceFee removes when a fee is edited.
        /// </summary>
        public void AddServiceFeeSendSign(List<string> lst, ServiceFeeInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            CrmImMessageInfo messageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.NoteAndIM,//消息类型总会即时消息和内部短信
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.ServiceFeeAudit,
                SourceTypeID = info.Id.ToString()
            };
            if (info.Id != null)
            {
                if (info.Id.Value > 0 && lst != null && lst.Count > 0)
                {
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, null).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您签收服务收费【{1}】", CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "服务收费签收";
                        wxmessageinfo.toUser = lst;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
        }
        /// <summary>
        /// Notifies people after an approver records an opinion on a fee, where fe.CoObjectID is
        /// the fee Id as text. The fee is reloaded so the subject, the creator and CheckStatus come
        /// from stored data, and CheckStatus decides whether an all-approved notice also goes out.
        /// Opinions are compared case-sensitively with "Yes", "No", "Null" and "Cancel"; any other
        /// value sends nothing.
        /// </summary>
        public void ServiceFeeCheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {

            // This method has no try/catch, so a FormatException from Convert.ToInt32 on
            // non-numeric text escapes unwrapped; an Id with no stored fee makes info null and
            // nothing is sent.
            ServiceFeeInfo info = GetServiceFeeDetails(Convert.ToInt32(fe.CoObjectID));
            if (fe != null && info != null)
            {
                CrmImMessageInfo messageInfo = new CrmImMessageInfo()
                {
                    MsgType = MessageType.NoteAndIM,//消息类型总会即时消息和内部短信
                    SenderName = CurrentUserInfo.Name,
                    SenderTypeID = CurrentUserInfo.TypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.ServiceFeeAudit,
                    SourceTypeID = fe.CoObjectID
                };

                List<string> lst = new List<string>();

                // On approval the creator is always told first, with the boolean argument false,
                // and errors from both the internal and the WeChat send are collected.
                if (fe.Opinion == "Yes")
                {

                    lst.Clear();
                    lst.Add(info.CreatorTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, fe.Opinion,
                            false, fe.Remark, null).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已同意服务收费【{1}】", CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "服务收费审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                    }
                    // When the reloaded fee is fully approved, the CC employees are also told,
                    // minus the current user; for example CC entries A, B and the current user C
                    // give recipients A and B.
                    if (info.CheckStatus == CheckStateType.CheckPass)//审批已通过
                    {
                        List<FlowCoEmployeeInfo> employeelist = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);//知会

                        lst.Clear();

                        if (employeelist != null && employeelist.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo fei in employeelist)
                            {
                                if (CurrentUserInfo.TypeID != fei.EmployeeTypeID)
                                {
                                    lst.Add(fei.EmployeeTypeID);
                                }
                            }
                        }
                        if (lst != null && lst.Count > 0)
                        {
                            // For the all-approved notice the sender becomes the admin name and ID
                            // and the boolean argument becomes true; messageInfo stays changed
                            // afterwards, but nothing later in this branch reuses it.
                            messageInfo.SenderName = "管理员";
                            messageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, fe.Opinion,
                                            true, fe.Remark, null).Errors);


                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("服务收费【{0}】已全部审批通过", info.Subject);
                                wxmessageinfo.Title = "服务收费审批结果";

                                wxmessageinfo.toUser = lst;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }

                        }
                    }
                }
                else if (fe.Opinion == "No")
                {
                    //发送给创建者
                    lst.Clear();
                    // A rejection goes first to the creator alone and then, in a second batch, to
                    // the co-employees, so a creator who is also a co-employee can receive both
                    // messages.
                    lst.Add(info.CreatorTypeId);
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, fe.Opinion,
                false, fe.Remark, null).Errors);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}已否决服务收费【{1}】", CurrentUserInfo.Name, info.Subject);
                        wxmessageinfo.Title = "服务收费审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                    //批量发送给所有审批人
                    lst.Clear();
                    // Co-employees are fetched by the fee Id, and the current user is filtered out
                    // again here before the batch send.
                    List<string> tmplst = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetAllCoEmployeeExSelf(info.Id.Value.ToString());
                    foreach (string empId in tmplst)
                    {
                        if (CurrentUserInfo.TypeID != empId)
                        {
                            lst.Add(empId);
                        }
                    }
                    if (lst != null && lst.Count > 0)
                    {
                        msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, fe.Opinion,
                false, fe.Remark, null).Errors);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决服务收费【{1}】", CurrentUserInfo.Name, info.Subject);
                            wxmessageinfo.Title = "服务收费审批结果";
                            wxmessageinfo.toUser = lst;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                        }
                    }
                }
                else if (fe.Opinion == "Null" && !string.IsNullOrWhiteSpace(fe.Remark))
                {
                    // A remark without a decision goes to all co-employees plus the creator in one
                    // batch; unlike the No branch, the current user is not filtered out and
                    // duplicates are not removed.
                    lst.Clear();
                    //批量发送给所有审批人
                    List<string> tmplst = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetAllCoEmployeeExSelf(info.Id.Value.ToString());
                    foreach (string empId in tmplst)
                    {
                        lst.Add(empId);
                    }
                    //发送给创建者
                    lst.Add(info.CreatorTypeId);

                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, fe.Opinion,
    false, fe.Remark, null).Errors);
                    if (wxmessageinfo != null)
                    {
                        // The WeChat text carries the remark itself, so the recipients see the
                        // annotation without opening the fee.
                        wxmessageinfo.messagecontent = string.Format("{0}为服务收费【{1}】写了以下审批批注：{2}", CurrentUserInfo.Name, info.Subject, fe.Remark);
                        wxmessageinfo.Title = "服务收费审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
                else if (fe.Opinion == "Cancel")
                {
                    lst.Clear();
                    //发送给创建者
                    lst.Add(info.CreatorTypeId);

                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, fe.Opinion,
false, fe.Remark, null).Errors);
                    if (wxmessageinfo != null)
                    {
                        // Only the creator is told of the ignore opinion; the WeChat suffix is the
                        // annotation label when Remark is non-blank and empty otherwise.
                        wxmessageinfo.messagecontent = string.Format("{0}为服务收费【{1}】的审批意见是【忽略】{2}", CurrentUserInfo.Name, info.Subject, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：");
                        wxmessageinfo.Title = "服务收费审批结果";
                        wxmessageinfo.toUser = lst;
                        msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }

                    // If the reloaded fee is fully approved anyway, the CC list gets the same
                    // admin-sent all-approved notice as in the Yes branch, passing the literal
                    // opinion "yes" instead of fe.Opinion.
                    if (info.CheckStatus == CheckStateType.CheckPass)//审批已通过
                    {
                        List<FlowCoEmployeeInfo> employeelist = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.CC);//知会

                        lst.Clear();

                        if (employeelist != null && employeelist.Count > 0)
                        {
                            foreach (FlowCoEmployeeInfo fei in employeelist)
                            {
                                if (CurrentUserInfo.TypeID != fei.EmployeeTypeID)
                                {
                                    lst.Add(fei.EmployeeTypeID);
                                }
                            }
                        }
                        if (lst != null && lst.Count > 0)
                        {
                            messageInfo.SenderName = "管理员";
                            messageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                            msgResult.Errors.AddRange(MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, messageInfo, lst, CrmBizObjectType.ServiceFee, info.Subject, "yes",
                                            true, fe.Remark, null).Errors);


                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("服务收费【{0}】已全部审批通过", info.Subject);
                                wxmessageinfo.Title = "服务收费审批结果";
                                wxmessageinfo.toUser = lst;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                    }
                }
            }
        }
        #endregion

    }
}
