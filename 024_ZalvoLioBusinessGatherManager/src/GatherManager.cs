/*
 * Gives list, detail, delete and amount-update access to gather records through GatherManagerDAL,
 * and sends in-app and WeiXin notices when a record is submitted, approved, signed or commented
 * on. The list methods all prepare the filter the same way (trim keywords, force a
 * creation-date-descending sort, stamp the current user's TypeID) and pass the resulting DataTable
 * to FillModel. The notice methods load the record with GetDetails, build a list of employee type
 * IDs, and send through MessageManager. When a WeiXin message object is supplied, they fill it
 * with new content, title and recipients, and most of them append its send errors to the caller's
 * msgResult. Each method wrapped in try/catch rethrows CrmCustomException unchanged, and logs any
 * other exception before rethrowing its message as a ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.GatherManager
{
    public partial class GatherManager : CrmBllBase, IComment
    {
        /// <summary>
        /// Created once in the constructor and used by every data method except GetNextCheck, which
        /// builds its own GatherManagerDAL.
        /// </summary>
        GatherManagerDAL dal;
        /// <summary>
        /// 业务操作
        /// </summary>
        /// <param name="user"></param>
        public GatherManager(LoginUserInfo user) : base(user)
        {
            // The login user is handed to CrmBllBase; the methods below read the caller's identity
            // from CurrentUserInfo, for example its TypeID and Name.
            dal = new GatherManagerDAL();
        }

        #region --绑定到Model-----------------
        /// <summary>
        /// 绑定Model
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        private ListAndTotalCount<GatherInfo> FillModel(DataTable dt)
        {
            // dt must not be null, because dt.Rows is read without a check.
            List<GatherInfo> list = new List<GatherInfo>();
            // Rows are converted in table order, so the list keeps whatever order the query
            // produced.
            foreach (DataRow row in dt.Rows)
            {
                var info = new GatherInfo(row);
                list.Add(info);
            }
            // TotalCount comes from the RecordCount column of the first row, not from the row
            // count. A page of 10 rows whose RecordCount is 57 gives List.Count 10 and TotalCount
            // 57, and an empty table gives an empty list and 0.
            return new ListAndTotalCount<GatherInfo>()
            {
                List = list,
                TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0 //总计                          
            };
        }
        #endregion

        #region 获得【我签收的】列表
        public ListAndTotalCount<GatherInfo> GetGatherListMineSign(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // Blank or whitespace-only keywords are left untouched; only non-blank ones are
                // trimmed. A null search is not checked, and the NullReferenceException it raises
                // ends up as a ProgramException through the general catch.
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                // Any sort field the caller set is discarded, so every page comes back newest
                // first.
                search.ChvSortField = "a.CreateDate DESC";
                // Any employee ID the caller put in the filter is replaced by the logged-in user's
                // TypeID.
                search.ChvEmployeeTypeID = CurrentUserInfo.TypeID;
                // pageIndex, pageSize and returnAll are passed to the data layer as given, without
                // range checks here.
                return FillModel(dal.GetGatherListMineSign(search, pageIndex, pageSize, returnAll));
            }
            catch (CrmCustomException)
            {
                // A bare rethrow keeps the original custom exception type and stack trace for the
                // caller.
                throw;
            }
            catch (Exception exp)
            {
                // The full exception text, including the stack trace, is logged under the
                // UNKNOWN_ERROR prefix before the type is replaced.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                // Only the message text is carried into the new ProgramException, so callers no
                // longer see the original exception type.
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        #region 获得全部收款
        public ListAndTotalCount<GatherInfo> GetAllMyGatherList(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "a.CreateDate DESC";
                search.ChvEmployeeTypeID = CurrentUserInfo.TypeID;
                // The same FillModel rule applies: the total comes from RecordCount on the first
                // returned row.
                return FillModel(dal.GetAllMyGatherList(search, pageIndex, pageSize, returnAll));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        #region 获得【我审批的】列表
        public ListAndTotalCount<GatherInfo> GetGatherListMineCheck(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "a.CreateDate DESC";
                search.ChvEmployeeTypeID = CurrentUserInfo.TypeID;
                // An empty result gives TotalCount 0 rather than an error.
                return FillModel(dal.GetGatherListMineCheck(search, pageIndex, pageSize, returnAll));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        #region 获得收款详情
        /// <summary>
        /// 获得收款详情
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public GatherInfo GetDetails(int ID)
        {
            // Used by every notice method below to load the record named by a string ID that they
            // parse first.
            try
            {
                // Only the first row of the result is used, even if the query returns more.
                DataTable dtLog = dal.Select(ID);
                // When the table is null or has no rows, this freshly constructed GatherInfo is
                // returned. So a missing ID yields an empty object rather than null.
                GatherInfo info = new GatherInfo();
                if (dtLog != null && dtLog.Rows.Count > 0)
                {
                    // The DataRow constructor fills the fields from the row's columns, the same
                    // way FillModel does for lists.
                    info = new GatherInfo(dtLog.Rows[0]);
                }
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion
        #region 获得收款列表我的列表
        /// <summary>
        /// 获得收款列表我的列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnAll"></param>
        /// <returns></returns>
        public ListAndTotalCount<GatherInfo> GetGatherMyList(GatherBaseFilter search, int pageIndex, int pageSize, int returnAll)
        {
            // Same preparation as the other lists, for the user's own records, read through
            // SelectMyList.
            try
            {
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "a.CreateDate DESC";
                search.ChvEmployeeTypeID = CurrentUserInfo.TypeID;
                // The sort and employee ID set just above override anything the caller supplied.
                return FillModel(dal.SelectMyList(search, pageIndex, pageSize, returnAll));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        #region 审批有返回的发送结果
        /// <summary>
        /// Sends the outcome of one approval step, chosen by fe.Opinion. fe.CoObjectID must be an
        /// integer string; otherwise int.Parse throws, and nothing in this method catches it. The
        /// same imMessageInfo and lstResent objects are reused across both sends in a case, so the
        /// order of steps matters.
        /// </summary>
        public void CheckSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            //创建模型
            GatherInfo info = this.GetDetails(int.Parse(fe.CoObjectID));
            // GetDetails returns an empty object instead of null for a missing ID, so this guard
            // only stops a null result.
            if (info == null)
                return;

            //消息模型
            CrmImMessageInfo imMessageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Gather,
                SourceTypeID = fe.CoObjectID,
            };

            //方法入参
            List<string> lstResent = new List<string>();

            // The comparison is exact and case-sensitive. Any opinion other than "Yes", "No",
            // "Null" or "Cancel" sends nothing.
            switch (fe.Opinion)
            {
                //发送通过的消息给收款申请者
                case "Yes":
                    {
                        // The first notice of an approval goes to the record's creator alone.
                        lstResent.Clear();
                        lstResent.Add(info.CreatorTypeID);

                        // The true/false argument is false for this per-approver notice. The final
                        // "all passed" notice below passes true.
                        MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                        // The WeiXin object is optional. When it is null, only the in-app message
                        // is sent.
                        if (wxmessageinfo != null)
                        {
                            // The caller's WeiXin object is overwritten in place: its content,
                            // title and recipients are replaced on every send.
                            wxmessageinfo.messagecontent = string.Format("{0}已同意收款【{1}】", CurrentUserInfo.Name, info.Subject);
                            //发送微信信息
                            wxmessageinfo.Title = "收款审批结果";
                            // toUser now refers to lstResent itself, not a copy. So the list must
                            // not be cleared or refilled until the send on the next line has
                            // returned.
                            wxmessageinfo.toUser = lstResent;
                            // Errors returned by the WeiXin send are collected into the caller's
                            // result rather than thrown.
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                        }
                        //是否需发送收款通过提示消息
                        if (info.CheckState == CheckStateType.CheckPass)
                        {
                            //消息模型重置
                            lstResent.Clear();
                            // The second round runs only when the record's CheckState is already
                            // CheckPass. It goes to the creator, to the handler if that is a
                            // different person, and to approvers not already named. For example,
                            // creator A, handler A and approvers A, B, C give [A, B, C].
                            lstResent.Add(info.CreatorTypeID);
                            if (info.CreatorTypeID != info.HandlerTypeID)
                            {
                                lstResent.Add(info.HandlerTypeID);
                            }
                            // Only co-employees of the Check type are read here; signers are not
                            // included in this final notice.
                            foreach (FlowCoEmployeeInfo item in new FlowCoEmployeeManager(CrmBizObjectType.Gather, CurrentUserInfo).GetList(fe.CoObjectID, FlowCoEmployeeType.Check))
                            {
                                // Approvers are only checked against the creator and the handler,
                                // not against each other.
                                if (item.EmployeeTypeID != info.CreatorTypeID && item.EmployeeTypeID != info.HandlerTypeID)
                                {
                                    lstResent.Add(item.EmployeeTypeID);
                                }
                            }
                            // The final notice goes out under the admin name and AdminTypeID. This
                            // changes the shared message object after the first send has already
                            // used it.
                            imMessageInfo.SenderName = "管理员";
                            imMessageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                            // This call differs from the first one only in its recipients, the
                            // admin sender and the true flag.
                            MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("收款【{0}】已全部审批通过", info.Subject);
                                wxmessageinfo.Title = "收款审批结果";
                                wxmessageinfo.toUser = lstResent;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                            }

                        }
                        break;
                    }

                //发送否决消息
                case "No":
                    {
                        // A rejection first goes to the creator and, if that is a different
                        // person, the handler.
                        lstResent.Clear();
                        lstResent.Add(info.CreatorTypeID);
                        if (info.CreatorTypeID != info.HandlerTypeID)
                        {
                            lstResent.Add(info.HandlerTypeID);
                        }
                        // The rejection notice keeps the current approver as sender, since the
                        // sender fields are not changed in this case.
                        MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已否决收款【{1}】", CurrentUserInfo.Name, info.Subject);
                            //发送微信信息
                            wxmessageinfo.Title = "收款审批结果";
                            wxmessageinfo.toUser = lstResent;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                        }
                        // The list is cleared only after the WeiXin send above has used it as
                        // toUser.
                        lstResent.Clear();
                        // The second round goes to the other collaborators on the record, with the
                        // current user filtered out again by TypeID. It is not deduplicated
                        // against the creator and handler notified above.
                        lstResent.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.Gather, CurrentUserInfo).GetAllCoEmployeeExSelf(Convert.ToString(info.ID)).Where(s => CurrentUserInfo.TypeID != s));
                        //如果审批过信息
                        if (lstResent.Count > 0)
                        {
                            //发送否决消息
                            MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                            // The second WeiXin notice repeats the rejection text for this wider
                            // group.
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}已否决收款【{1}】", CurrentUserInfo.Name, info.Subject);
                                //发送微信信息
                                wxmessageinfo.Title = "收款审批结果";
                                wxmessageinfo.toUser = lstResent;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                            }
                        }
                        break;
                    }

                //发送有意见信息
                case "Null":
                    {
                        // A neutral opinion ("Null") sends nothing unless a non-blank remark was
                        // written.
                        if (!string.IsNullOrWhiteSpace(fe.Remark))
                        {
                            lstResent.Clear();
                            // Collaborators are gathered first, excluding the current user, and
                            // then the creator and handler are appended after them.
                            lstResent.AddRange(new FlowCoEmployeeManager(CrmBizObjectType.Gather, CurrentUserInfo).GetAllCoEmployeeExSelf(Convert.ToString(info.ID)).Where(s => CurrentUserInfo.TypeID != s));
                            // The creator is added without a check against the collaborators or
                            // the current user.
                            lstResent.Add(info.CreatorTypeID);
                            if (info.CreatorTypeID != info.HandlerTypeID)
                            {
                                lstResent.Add(info.HandlerTypeID);
                            }
                            // The WeiXin text for this case quotes fe.Remark in full.
                            MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}为收款【{1}】写了以下审批批注：{2}", CurrentUserInfo.Name, info.Subject, fe.Remark);
                                //发送微信信息
                                wxmessageinfo.Title = "收款审批结果";
                                wxmessageinfo.toUser = lstResent;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                            }
                        }
                        break;
                    }

                case "Cancel":
                    {
                        // An ignore ("Cancel") first notifies the creator and, if different, the
                        // handler, with the current approver as sender.
                        lstResent.Clear();
                        lstResent.Add(info.CreatorTypeID);
                        if (info.CreatorTypeID != info.HandlerTypeID)
                        {
                            lstResent.Add(info.HandlerTypeID);
                        }
                        // fe.Opinion ("Cancel") is passed through unchanged for this first notice.
                        MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}为收款【{1}】的审批意见是【忽略】{2}", CurrentUserInfo.Name, info.Subject, (!string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : ""));
                            //发送微信信息
                            wxmessageinfo.Title = "收款审批结果";
                            wxmessageinfo.toUser = lstResent;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                        }
                        //是否需发送收款通过提示消息
                        if (info.CheckState == CheckStateType.CheckPass)
                        {
                            //消息模型重置
                            lstResent.Clear();
                            // If the record has nonetheless reached CheckPass, a final notice goes
                            // only to the creator and handler. Unlike the "Yes" case, approvers
                            // are not added.
                            lstResent.Add(info.CreatorTypeID);
                            if (info.CreatorTypeID != info.HandlerTypeID)
                            {
                                lstResent.Add(info.HandlerTypeID);
                            }
                            // As in the "Yes" case, the shared message object is switched to the
                            // admin sender after the first send.
                            imMessageInfo.SenderName = "管理员";
                            imMessageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                            // This call passes the literal opinion "yes" instead of fe.Opinion,
                            // together with the true flag.
                            MessageManager.Instance.SendAuditResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, "yes", true, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("收款【{0}】已全部审批通过", info.Subject);
                                wxmessageinfo.Title = "收款审批结果";
                                wxmessageinfo.toUser = lstResent;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                            }
                        }

                        break;
                    }
            }
        }
        #endregion

        #region 签收有返回的发送结果
        /// <summary>
        /// Sends the outcome of one sign step through SendSignResultMsg. Unlike CheckSend, there is
        /// no "No" case, so "No" or any unmatched opinion sends nothing. fe.CoObjectID must parse
        /// as an integer.
        /// </summary>
        public void SignSend(FlowCoEmployeeInfo fe, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            //创建模型
            GatherInfo info = GetDetails(int.Parse(fe.CoObjectID));
            // This guard only fires on a null result, which GetDetails does not produce for a
            // missing ID.
            if (info == null)
                return;

            //消息模型
            CrmImMessageInfo imMessageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Gather,
                SourceTypeID = fe.CoObjectID,
            };

            //方法入参
            List<string> lstResent = new List<string>();

            // Every case that sends uses the same recipients: the creator, plus the handler when
            // the two type IDs differ.
            switch (fe.Opinion)
            {
                //同意
                case "Yes":
                    {
                        // The list is new and each case runs at most once, so no Clear is needed
                        // before adding here.
                        lstResent.Add(info.CreatorTypeID);
                        if (info.CreatorTypeID != info.HandlerTypeID)
                        {
                            lstResent.Add(info.HandlerTypeID);
                        }
                        // The sender stays the current user in every sign case; there is no admin
                        // follow-up notice.
                        MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}已签收收款【{1}】", CurrentUserInfo.Name, info.Subject);
                            //发送微信信息
                            wxmessageinfo.Title = "收款签收结果";
                            wxmessageinfo.toUser = lstResent;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                        }
                        break;
                    }
                case "Null":
                    {
                        // A neutral sign opinion sends only when the remark is non-blank, and the
                        // WeiXin text quotes that remark.
                        if (!string.IsNullOrWhiteSpace(fe.Remark))
                        {
                            lstResent.Add(info.CreatorTypeID);
                            if (info.CreatorTypeID != info.HandlerTypeID)
                            {
                                lstResent.Add(info.HandlerTypeID);
                            }
                            MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                            if (wxmessageinfo != null)
                            {
                                wxmessageinfo.messagecontent = string.Format("{0}为收款【{1}】写了以下签收批注：{2}", CurrentUserInfo.Name, info.Subject, fe.Remark);
                                //发送微信信息
                                wxmessageinfo.Title = "收款签收结果";
                                wxmessageinfo.toUser = lstResent;
                                msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                            }
                        }
                        break;
                    }
                // An ignore on signing notifies the same two people as an acceptance.
                case "Cancel":
                    {
                        lstResent.Add(info.CreatorTypeID);
                        if (info.CreatorTypeID != info.HandlerTypeID)
                        {
                            lstResent.Add(info.HandlerTypeID);
                        }
                        MessageManager.Instance.SendSignResultMsg(CurrentUserInfo, imMessageInfo, lstResent, CrmBizObjectType.Gather, info.Subject, fe.Opinion, false, fe.Remark);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("{0}为收款【{1}】的签收意见是【忽略】{2}", CurrentUserInfo.Name, info.Subject, (!string.IsNullOrWhiteSpace(fe.Remark) ? "批注如下：" : ""));
                            //发送微信信息
                            wxmessageinfo.Title = "收款签收结果";
                            wxmessageinfo.toUser = lstResent;
                            msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                        }
                        break;
                    }
            }
        }
        #endregion

        #region 添加审批
        /// <summary>
        /// 添加审批    
        /// </summary>
        /// <param name="lst">审批列表</param>
        /// <param name="info">审批内容</param>
        /// <param name="msgResult">消息结果</param>
        public void AddSendChk(List<string> lst, GatherInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // The message is built before the guard, so SourceTypeID falls back to null when info
            // is null; in that case nothing is sent.
            CrmImMessageInfo imMessageRequest = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Gather,
                SourceTypeID = info != null ? info.ID.ToString() : null,
            };

            // Nothing is sent unless there is a record and at least one recipient. An empty or
            // null lst is silently ignored.
            if (info != null && lst != null && lst.Count > 0)
            {
                //业务逻辑层发送审批请求消息

                msgResult.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(CurrentUserInfo, imMessageRequest, lst, CrmBizObjectType.Gather, info.Subject).Errors);
                // The caller's list object becomes toUser directly, so changing lst later changes
                // the stored recipients.
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您审批收款【{1}】", CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "收款申请";
                    // The WeiXin notice reuses the same recipients as the in-app request.
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                }
            }

        }
        #endregion

        #region 添加签收
        /// <summary>
        /// 添加签收
        /// </summary>
        /// <param name="lst"></param>
        /// <param name="info"></param>
        /// <param name="msgResult"></param>
        public void AddSendSign(List<string> lst, GatherInfo info, ref CrmMsgSendResult msgResult, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            //创建模型
            CrmImMessageInfo imMessageInfo = new CrmImMessageInfo()
            {
                MsgType = MessageType.System,
                SenderName = CurrentUserInfo.Name,
                SenderTypeID = CurrentUserInfo.TypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.Gather,
                SourceTypeID = info != null ? info.ID.ToString() : null,
            };
            // Same guard as AddSendChk: no record or no recipients means no message of either
            // kind.
            if (info != null && lst != null && lst.Count > 0)
            {
                //发送消息
                msgResult.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(CurrentUserInfo, imMessageInfo, lst, CrmBizObjectType.Gather, info.Subject).Errors);
                // Only the wording and the request type (SendSignRequestMsg instead of
                // SendAuditRequestMsg) differ from AddSendChk; the title is the same.
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.messagecontent = string.Format("{0}请您签收收款【{1}】", CurrentUserInfo.Name, info.Subject);
                    wxmessageinfo.Title = "收款申请";
                    // As in AddSendChk, toUser refers to the caller's lst itself.
                    wxmessageinfo.toUser = lst;
                    msgResult.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));

                }
            }
        }
        #endregion

        #region 获得下一审批

        /// <summary>
        /// 获得下一审批
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public string GetNextCheck(string typeId)
        {
            // Returns the EmployeeTypeID from the first row of SelectNextCheck, or null when the
            // query finds no row.
            try
            {
                // A new data-access object is created here instead of using the dal field.
                DataTable dtLog = new GatherManagerDAL().SelectNextCheck(typeId);
                if (dtLog != null && dtLog.Rows.Count > 0)
                {
                    // Only the first row is read, so any further rows the query returns are
                    // ignored.
                    return dtLog.Rows[0]["EmployeeTypeID"].ToString();
                }
                // Callers must handle null, which means the query returned no row.
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        #region 删除收款
        /// <summary>
        ///  删除收款
        /// </summary>
        /// <param name="typeId"></param>
        public void Remove(string typeId)
        {
            try
            {
                // typeId must be an integer string. A non-numeric value raises a FormatException,
                // which the general catch logs and rethrows as a ProgramException.
                dal.Delete(int.Parse(typeId));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        #region 编辑收款费用关联销售记录金额
        /// <summary>
        ///  编辑收款费用关联销售记录金额
        /// </summary>
        /// <param name="gatherType">0客户、1订单、2合同</param>
        /// <param name="Id">客户、订单、合同ID</param>
        /// <param name="typeId">登录账号</param>
        /// <param name="money">操作金额</param>
        public void EditSaleLogMoney(GatherType gatherType, int Id, string typeId, decimal money)
        {
            try
            {
                // The call is passed straight to the data layer; the amount is not validated here,
                // so its sign and size are whatever the caller gives.
                dal.UpdateSaleRegisterMoney(gatherType, Id, typeId, money);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
        #endregion

        /// <summary>
        /// 添加信息后发送消息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="wxmessageinfo"></param>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // The comment's CoObjectTypeId is parsed as the gather record ID. A non-numeric
                // value ends in the general catch below.
                GatherInfo info = GetDetails(int.Parse(model.CoObjectTypeId));
                List<string> lstMsgSend = new List<string>();
                // GetDetails returns an empty object rather than null, so this check passes even
                // for a missing ID.
                if (info != null)
                {
                    #region 获得协同列表并发送消息
                    // The creator and handler are each added only if non-empty and not the current
                    // user. There is no check between the two of them.
                    if (this.CurrentUserInfo.TypeID != info.CreatorTypeID && !string.IsNullOrEmpty(info.CreatorTypeID))
                    {
                        lstMsgSend.Add(info.CreatorTypeID);
                    }
                    if (this.CurrentUserInfo.TypeID != info.HandlerTypeID && !string.IsNullOrEmpty(info.HandlerTypeID))
                    {
                        lstMsgSend.Add(info.HandlerTypeID);
                    }
                    // Unlike CheckSend, all collaborators are read here, not just approvers.
                    List<FlowCoEmployeeInfo> list = new FlowCoEmployeeManager(CrmBizObjectType.Gather, CurrentUserInfo).GetList(info.ID.ToString());
                    if (list != null && list.Count > 0)
                    {
                        foreach (FlowCoEmployeeInfo fe in list)
                        {
                            // Collaborators skip the current user and anyone already listed. For
                            // example, creator A, handler B, collaborators B, C and current user D
                            // give [A, B, C].
                            if (fe.EmployeeTypeID != this.CurrentUserInfo.TypeID && !lstMsgSend.Contains(fe.EmployeeTypeID))
                            {
                                lstMsgSend.Add(fe.EmployeeTypeID);
                            }
                        }
                    }
                    // The in-app notice goes out under the admin identity, with a RESLINK marker
                    // carrying the record ID and the numeric Gather object type.
                    // SendWithoutException is used for this send.
                    if ((lstMsgSend != null) && (lstMsgSend.Count > 0))
                    {
                        //发送消息
                        MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, new CrmImMessageInfo()
                        {
                            MsgType = default(MessageType),
                            Content = this.CurrentUserInfo.Name + " 对收款【 " + info.Subject + " 】有了新的批注：" + model.Content + "『[RESLINK:查看详情|" + model.CoObjectTypeId + "|" + ((int)CrmBizObjectType.Gather) + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.Gather,
                            SourceTypeID = model.CoObjectTypeId,
                            Subject = info.Subject
                        }, null, lstMsgSend, false, false);
                        //发送微信信息
                        AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                        // AppMessageInit takes wxmessageinfo by ref and runs before this check, so
                        // the object it leaves there is the one tested and filled.
                        if (wxmessageinfo != null)
                        {
                            // AppKey is set only in this comment notice; the approval and sign
                            // methods leave it as supplied.
                            wxmessageinfo.AppKey = "WeiXinApp_Message";
                            wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + " 对收款：【 " + info.Subject + " 】有了新的批注：" + model.Content;

                            wxmessageinfo.Title = "收款批注";
                            wxmessageinfo.toUser = lstMsgSend;
                            // The errors from this WeiXin send are not collected, because this
                            // method has no msgResult parameter.
                            CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }

                    }

                    #endregion
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions raised by any step, including the message sends, reach the
                // caller unchanged.
                throw;
            }
            catch (Exception exp)
            {
                // Any other failure is logged in full and rethrown as a ProgramException, even if
                // the in-app notice was already sent.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
    }
}
