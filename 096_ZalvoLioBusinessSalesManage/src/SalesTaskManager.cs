/*
 * Serves sales-task charts, one-row reports and paged task lists for the signed-in user, and sends
 * the in-app and WeiXin notices for approving and signing progress records. Chart and list methods
 * pass an OperateChartFilter or SalesTaskFilter to the DAL held in the DAL field and shape the
 * returned DataTable. Most of them let CrmCustomException pass unchanged, while other exceptions
 * are logged and rethrown as ProgramException. The approval and signing methods load the record,
 * shorten its description into message text, build one CrmImMessageInfo and one recipient list,
 * and reuse both for every send in the chosen branch. The request-message methods instead take
 * their recipients from the caller and add send errors to the caller's CrmMsgSendResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Business.WeiXinManage;

namespace ZalvoLio.Business.SalesManage
{
    public partial class SalesTaskManager : CrmBllBase, IComment
    {
        /// <summary>
        /// Data-access object that is set once in the constructor and shared by every query method
        /// except GetSalesTaskStyleList, which creates its own instance.
        /// </summary>
        private SalesTaskManagerDAL DAL;
        public SalesTaskManager(LoginUserInfo user)
            : base(user)
        {
            // The DAL is created before any query method can run, so the query methods never see
            // it null.
            this.DAL = new SalesTaskManagerDAL();
        }

        /// <summary>
        /// Returns the DAL's deal-money chart table unchanged; any row shaping is left to the
        /// caller.
        /// </summary>
        public DataTable GetDealMoneyChart(OperateChartFilter filter)
        {
            try
            {
                return this.DAL.SelectDealMoneyChart(filter);
            }
            catch (CrmCustomException cCustomExc)
            {
                // CrmCustomException comes first so that it is rethrown as is and keeps its own
                // type and stack. Placed after the general Exception catch, it would instead be
                // logged and wrapped.
                throw;
            }
            catch (Exception ex)
            {
                // The full exception, stack trace included, goes to the log before it is replaced
                // by a ProgramException built from its message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Only the first row of the DAL report is returned. Extra rows are ignored, and both a
        /// null table and an empty table give null, so callers must check for null.
        /// </summary>
        public DataRow GetDealMoneyReport(OperateChartFilter filter)
        {
            try
            {
                DataTable reTab = this.DAL.SelectDealMoneyReport(filter);
                if (reTab != null && reTab.Rows.Count > 0)
                {
                    return reTab.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same pass-through pattern as GetDealMoneyChart, for the expected-money chart.
        /// </summary>
        public DataTable GetExpectMoneyChart(OperateChartFilter filter)
        {
            try
            {
                return this.DAL.SelectExpectMoneyChart(filter);
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same first-row-or-null rule as GetDealMoneyReport, for the expected-money report.
        /// </summary>
        public DataRow GetExpectMoneyReport(OperateChartFilter filter)
        {
            try
            {
                DataTable reTab = this.DAL.SelectExpectMoneyReport(filter);
                if (reTab != null && reTab.Rows.Count > 0)
                {
                    return reTab.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Pass-through of the sales-task status chart table from the DAL.
        /// </summary>
        public DataTable GetSalesTaskStatusChart(OperateChartFilter filter)
        {
            try
            {
                return this.DAL.SelectSalesTaskStatusChart(filter);
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// First row of the status report, or null when the DAL returns no rows.
        /// </summary>
        public DataRow GetSalesTaskStatusReport(OperateChartFilter filter)
        {
            try
            {
                DataTable reTab = this.DAL.SelectSalesTaskStatusReport(filter);
                if (reTab != null && reTab.Rows.Count > 0)
                {
                    return reTab.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Pass-through of the sales-task additions chart table from the DAL.
        /// </summary>
        public DataTable GetSalesTaskAddChart(OperateChartFilter filter)
        {
            try
            {
                return this.DAL.SelectSalesTaskAddChart(filter);
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// First row of the additions report, or null when the table is null or empty.
        /// </summary>
        public DataRow GetSalesTaskAddReport(OperateChartFilter filter)
        {
            try
            {
                DataTable reTab = this.DAL.SelectSalesTaskAddReport(filter);
                if (reTab != null && reTab.Rows.Count > 0)
                {
                    return reTab.Rows[0];
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        //审批状态(审批中、已通过、已否决)
        public void CheckSalesTaskRecord(FlowCoEmployeeInfo fe, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The record id is parsed from fe.CoObjectID. This method has no try block, so a
            // conversion failure or any send error reaches the caller unwrapped.
            SalesTaskRecordInfo sinfo = this.GetSalesTaskRecordInfo(Convert.ToInt32(fe.CoObjectID));
            // With no matching record, nothing is sent for any opinion.
            if (null == sinfo) return;
            string msgcontent = sinfo.Description.ClearHtml();
            int msglength = msgcontent.Length;
            // Keeps at most the first 50 characters of the cleaned description. A 120-character
            // text becomes its first 50 characters, and a 30-character text is kept whole.
            msgcontent = msgcontent.Substring(0, msglength > 50 ? 50 : msglength);
            // Brackets are added only around non-blank text, so a blank description leaves
            // msgcontent empty instead of an empty 【】 in the message bodies.
            if (!string.IsNullOrWhiteSpace(msgcontent))
                msgcontent = "【" + msgcontent + "】";
            // This single message object is reused for every send below. Its sender fields are
            // later switched to the administrator, so anything sent after that switch goes out as
            // the administrator.
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.CRMSalesTaskCheckMsg,
                SourceTypeID = fe.CoObjectID,
            };
            // One recipient list serves every send in the branch. Each branch clears or refills it
            // before a send, so the recipients of one notice do not leak into the next.
            List<string> lstsendto = new List<string>();
            // The opinion is matched case-sensitively against "Yes", "No", "Null" and "Cancel";
            // any other value sends nothing.
            switch (fe.Opinion)
            {
                case "Yes"://同意
                    {
                        lstsendto.Clear();
                        lstsendto.Add(sinfo.CreatorTypeID);

                        // The creator is told of this approver's decision first. The flag is false
                        // here and true only in the all-passed notice below.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已同意进展记录{1}", this.CurrentUserInfo.Name, msgcontent);
                            wxmessageinfo.Title = "进展记录审批结果";
                            wxmessageinfo.toUser = lstsendto;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                        //是否审核通过，即所有审批者都通过
                        if ((sinfo.CheckStatus == CheckStateType.CheckPass))
                        {
                            // CheckStatus comes from the record loaded at the top of this method,
                            // so the all-passed notice is sent only if the status was already
                            // CheckPass when the method was called.
                            lstsendto.Clear();
                            lstsendto.Add(sinfo.CreatorTypeID);

                            // The administrator becomes the sender only now, after the approver's
                            // own notice has gone out under the approver's name.
                            im.SenderName = "管理员"; im.SenderTypeID = ConstDefined.AdminTypeID;
                            MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("进展记录{0}已全部审批通过", msgcontent);
                                wxmessageinfo.Title = "进展记录审批结果";
                                wxmessageinfo.toUser = lstsendto;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                            }
                        }
                    }
                    break;
                // A veto goes to the creator first and then, as a second send, to the other
                // approvers of the record.
                case "No"://否决
                    {
                        lstsendto.Clear();
                        lstsendto.Add(sinfo.CreatorTypeID);

                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决进展记录{1}", this.CurrentUserInfo.Name, msgcontent);
                            wxmessageinfo.Title = "进展记录审批结果";
                            wxmessageinfo.toUser = lstsendto;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                        //获取该记录所有审批人
                        lstsendto.Clear();
                        // The approver list is filtered again to drop the current user's TypeID.
                        // If no one is left, the second notice is skipped.
                        lstsendto.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.SaleTaskRecord, this.CurrentUserInfo).GetAllCoEmployeeExSelf(fe.CoObjectID).Where(s => this.CurrentUserInfo.TypeID != s));

                        if (lstsendto.Count > 0)
                        {
                            MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}已否决进展记录{1}", this.CurrentUserInfo.Name, msgcontent);
                                wxmessageinfo.Title = "进展记录审批结果";
                                wxmessageinfo.toUser = lstsendto;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                            }
                        }
                    }
                    break;
                // Ignoring without a remark sends nothing. With a remark, both the other approvers
                // and the creator receive it.
                case "Null"://忽略
                    {
                        //批注不为空
                        if (!string.IsNullOrWhiteSpace(fe.Remark))
                        {
                            lstsendto.Clear();
                            lstsendto.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.SaleTaskRecord, this.CurrentUserInfo).GetAllCoEmployeeExSelf(fe.CoObjectID).Where(s => this.CurrentUserInfo.TypeID != s));
                            // The creator is appended after the approvers without removing
                            // duplicates, so a creator who is also an approver appears twice in
                            // the list.
                            lstsendto.Add(sinfo.CreatorTypeID);

                            MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}为进展记录{1}写了以下审批批注：{2}", this.CurrentUserInfo.Name, msgcontent, fe.Remark);
                                wxmessageinfo.Title = "进展记录审批结果";
                                wxmessageinfo.toUser = lstsendto;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                            }
                        }
                    }
                    break;
                // Cancel notifies only the creator. It then repeats the all-passed check from the
                // Yes branch, using the same loaded CheckStatus.
                case "Cancel"://取消
                    {
                        lstsendto.Clear();
                        lstsendto.Add(sinfo.CreatorTypeID);

                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            // The "批注如下：" label and the remark are appended only when the remark
                            // is non-blank. With an empty remark, the text ends right after 【忽略】.
                            wxmessageinfo.messagecontent = string.Format("{0}为进展记录{1}的审批意见是【忽略】{2}{3}", this.CurrentUserInfo.Name, msgcontent, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：", fe.Remark);
                            wxmessageinfo.Title = "进展记录审批结果";
                            wxmessageinfo.toUser = lstsendto;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                        //是否审核通过，即所有审批者都通过
                        if ((sinfo.CheckStatus == CheckStateType.CheckPass))
                        {
                            lstsendto.Clear();
                            lstsendto.Add(sinfo.CreatorTypeID);

                            im.SenderName = "管理员"; im.SenderTypeID = ConstDefined.AdminTypeID;
                            // The opinion passed here is the literal "yes" in lower case, not
                            // fe.Opinion, which is "Cancel" in this branch.
                            MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, "yes", true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("进展记录{0}已全部审批通过", msgcontent);
                                wxmessageinfo.Title = "进展记录审批结果";
                                wxmessageinfo.toUser = lstsendto;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                            }
                        }
                    }
                    break;
            }
        }

        //签收状态(已签收、已超时、未签收)
        public void SignSalesTaskRecord(FlowCoEmployeeInfo fe, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Loads and trims the record the same way CheckSalesTaskRecord does. Here the message
            // source type is CRMSalesTaskCheckSign.
            SalesTaskRecordInfo sinfo = this.GetSalesTaskRecordInfo(Convert.ToInt32(fe.CoObjectID));
            // A missing record ends the call without sending anything.
            if (null == sinfo) return;
            string msgcontent = sinfo.Description.ClearHtml();
            int msglength = msgcontent.Length;
            // Same 50-character cap as the approval path, followed by the same bracket rule for
            // non-blank text.
            msgcontent = msgcontent.Substring(0, msglength > 50 ? 50 : msglength);
            if (!string.IsNullOrWhiteSpace(msgcontent))
                msgcontent = "【" + msgcontent + "】";
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.CRMSalesTaskCheckSign,
                SourceTypeID = fe.CoObjectID,
            };

            List<string> lstsendto = new List<string>();
            // Only "Yes", "Null" and "Cancel" are handled. Any other value, "No" included, sends
            // nothing. Every handled case notifies only the creator.
            switch (fe.Opinion)
            {
                case "Yes"://已签收
                    {
                        // The list starts empty for each call and each case adds the creator once,
                        // so no Clear is needed here.
                        lstsendto.Add(sinfo.CreatorTypeID);
                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                        
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已签收进展记录{1}", this.CurrentUserInfo.Name, msgcontent);
                            wxmessageinfo.Title = "进展记录签收结果";
                            wxmessageinfo.toUser = lstsendto;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                    }
                    break;
                case "Null"://忽略
                    {
                        //批注不为空
                        if (!string.IsNullOrWhiteSpace(fe.Remark))
                        {
                            lstsendto.Add(sinfo.CreatorTypeID);
                            MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                            
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}为进展记录{1}写了以下签收批注：{2}", this.CurrentUserInfo.Name, msgcontent, fe.Remark);
                                wxmessageinfo.Title = "进展记录签收结果";
                                wxmessageinfo.toUser = lstsendto;
                                CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                            }
                        }
                    }
                    break;
                case "Cancel"://取消
                    {
                        lstsendto.Add(sinfo.CreatorTypeID);

                        MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, im, lstsendto, CrmBizObjectType.SaleTaskRecord, msgcontent, fe.Opinion, false, fe.Remark);
                        
                        if (wxmessageinfo != null)
                        {
                            // The "批注如下：" label and the remark appear only when the remark is
                            // non-blank.
                            wxmessageinfo.messagecontent = string.Format("{0}为进展记录{1}的签收意见是【忽略】{2}{3}", this.CurrentUserInfo.Name, msgcontent, string.IsNullOrWhiteSpace(fe.Remark) ? "" : "批注如下：", fe.Remark);
                            wxmessageinfo.Title = "进展记录签收结果";
                            wxmessageinfo.toUser = lstsendto;
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// msgResult is passed by reference, and its Errors list must already exist because send
        /// errors are appended to it rather than replacing it.
        /// </summary>
        public void AddCheckMessage(List<string> lst, SalesTaskRecordInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            if (info == null) return;
            string msgcontent = info.Description.ClearHtml();
            int msglength = msgcontent.Length;
            // Unlike the approval path, the text is not bracketed here; the WeiXin format string
            // below adds the 【】 itself, while MessageManager receives the bare text.
            msgcontent = msgcontent.Substring(0, msglength > 50 ? 50 : msglength);
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.CRMSalesTaskCheckSign,
                SourceTypeID = info.ID.ToString()
            };
            if (info != null)
            {
                // A null or empty recipient list sends nothing and leaves msgResult unchanged.
                if (lst != null && lst.Count > 0)
                {
                    // Only the Errors of the send result are kept; they are added to any errors
                    // the caller has already collected.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, im, lst, CrmBizObjectType.SaleTaskRecord, msgcontent).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您审批进展记录【{1}】", this.CurrentUserInfo.Name, msgcontent);
                        wxmessageinfo.Title = "进展记录审批";
                        // The WeiXin notice goes to the same recipient list that the caller passed
                        // in as lst.
                        wxmessageinfo.toUser = lst;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as AddCheckMessage, but it sends a sign request instead of an approval
        /// request.
        /// </summary>
        public void AddSignMessage(List<string> lst, SalesTaskRecordInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            if (info == null) return;
            string msgcontent = info.Description.ClearHtml();
            int msglength = msgcontent.Length;
            // Same 50-character cap on the cleaned description as the other message builders, with
            // no brackets added.
            msgcontent = msgcontent.Substring(0, msglength > 50 ? 50 : msglength);
            CrmImMessageInfo im = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = this.CurrentUserInfo.Name,
                SenderTypeID = this.CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.CRMSalesTaskCheckSign,
                SourceTypeID = info.ID.ToString(),
            };
            if (info != null)
            {
                // Recipients come only from the caller; a null or empty list means no message and
                // no added errors.
                if (lst != null && lst.Count > 0)
                {
                    // Errors from the sign request are appended to the caller's msgResult.
                    msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, im, lst, CrmBizObjectType.SaleTaskRecord, msgcontent).Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您签收进展记录【{1}】", this.CurrentUserInfo.Name, msgcontent);
                        wxmessageinfo.Title = "进展记录签收";
                        wxmessageinfo.toUser = lst;
                        CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
        }

        /// <summary>
        /// 获取销售任务列表(工作报告)
        /// </summary>
        public ListAndTotalCount<SalesTaskInfo> GetCoSalesTaskList(SalesTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalCount;
                // The DAL receives the current user's TypeID together with the caller's filter and
                // paging values, and returns the total row count through the out parameter. That
                // count is used as given.
                DataTable tbl = DAL.SelectCoSalesTaskList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out totalCount);
                ListAndTotalCount<SalesTaskInfo> listcount = new ListAndTotalCount<SalesTaskInfo>();
                listcount.List = new List<SalesTaskInfo>();
                listcount.TotalCount = totalCount;
                // Each row becomes one SalesTaskInfo, kept in table order. A null table would
                // throw here and end in the catch below.
                foreach (DataRow dr in tbl.Rows)
                {
                    listcount.List.Add(new SalesTaskInfo(dr));
                }
                return listcount;
            }
            catch (Exception ex)
            {
                // This method has no separate CrmCustomException catch, so custom exceptions are
                // also logged and wrapped in ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 获取职员有权限的工作报告类别
        /// </summary>
        public List<SalesTaskStyleInfo> GetSalesTaskStyleList()
        {
            try
            {
                // Queries with a new DAL instance, passing the user's TypeID and IsAdmin flag to
                // decide which report styles the user may see.
                DataTable tbl = new SalesTaskManagerDAL().SelectSalesTaskStyle(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin);
                List<SalesTaskStyleInfo> lstInfo = new List<SalesTaskStyleInfo>();
                // An empty table gives an empty list, not null.
                foreach (DataRow dr in tbl.Rows)
                {
                    lstInfo.Add(new SalesTaskStyleInfo(dr));
                }
                return lstInfo;
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取工作报告信息列表
        /// </summary>
        public ListAndTotalCount<SalesTaskInfo> GetSalesTaskList(SalesTaskFilter filter, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                //设置默认工作报告类型
                filter.ChvStyle = !String.IsNullOrEmpty(filter.ChvStyle) ? filter.ChvStyle : string.Empty;
                // The line above changes a null ChvStyle to an empty string. This line overwrites
                // any employee id the caller set. Both changes are made on the caller's filter
                // object itself.
                filter.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                // The last argument is false here and true in GetSalesTaskList_ColTotal, which
                // uses the same query for its totals.
                DataTable tbl = this.DAL.SelectSalesTaskList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, returnAll, false);
                List<SalesTaskInfo> lstInfo = new List<SalesTaskInfo>();
                foreach (DataRow dr in tbl.Rows)
                {
                    lstInfo.Add(new SalesTaskInfo(dr));
                }
                // The total is read from the RecordCount column of the first row. With no rows or
                // no such column it is 0. If the first row carries 57, TotalCount is 57 however
                // many rows the page holds.
                ListAndTotalCount<SalesTaskInfo> lstcount = new ListAndTotalCount<SalesTaskInfo>()
                {
                    TotalCount = tbl.Rows.Count > 0 && tbl.Columns.Contains("RecordCount") ? Convert.ToInt32(tbl.Rows[0]["RecordCount"]) : 0,
                    List = lstInfo
                };
                return lstcount;
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable GetSalesTaskList_ColTotal(SalesTaskFilter filter)
        {
            try
            {
                //设置默认工作报告类型
                filter.ChvStyle = !String.IsNullOrEmpty(filter.ChvStyle) ? filter.ChvStyle : string.Empty;
                // Makes the same changes to the caller's filter as GetSalesTaskList, so the totals
                // are computed over the same rows the list would show.
                filter.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                // Paging arguments are zero and the last flag is true. The DAL's table is returned
                // as is, without mapping to SalesTaskInfo.
                return this.DAL.SelectSalesTaskList(this.CurrentUserInfo.TypeID, filter, 0, 0, 0, true);
            }
            catch (CrmCustomException cCustomExc)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors from the totals query are logged and wrapped the same way as
                // in the list methods.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }

        }
    }
}
