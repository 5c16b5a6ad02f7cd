/*
 * Handles office-product requisition bills: saving edits, deleting bills with their linked data,
 * reading bills and product lines, and reacting to check (approval) and sign workflow events. Edit
 * validates the product lines, turns them into an XML string for the DAL update, saves the checker
 * and signer lists, writes a log entry, sends pending-action notices and queues a background
 * posting task. The workflow callbacks receive the bill id as a string typeID, parse it, load the
 * bill through GetBillInfo and notify creator, applicant and sometimes other participants by IM
 * and, when set up, WeChat. AllCheckPassedAfter posts the stock change inside the caller's
 * transaction. Most public methods rethrow CrmCustomException untouched and log and wrap any other
 * exception in a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Comment;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.LogManage;
using System.Data.Common;
using System.Data;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Frame.BehindTask;
namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 办公用品领取操作
    /// </summary>
    public class OfficeProductStorageOutBillManager : CrmBllBase, IResourceCheck, IResourceSign, IComment
    {
        /// <summary>
        /// Data-access object for bill rows, product lines, check state and the can-check test. It
        /// is created once in the constructor and shared by every method of this instance.
        /// </summary>
        private OfficeProductStorageOutBillManageDAL DAL;

        /// <summary>
        /// The login user goes to the base class, and the methods below read it back as
        /// CurrentUserInfo for DAL calls, logging and message sending.
        /// </summary>
        public OfficeProductStorageOutBillManager(LoginUserInfo m_loginuserinfgo)
            : base(m_loginuserinfgo)
        {
            DAL = new OfficeProductStorageOutBillManageDAL();
        }

        #region 私有方法
        /// <summary>
        /// 验证模型
        /// </summary>
        private void ValidateModel(OfficeProductStorageOutBillInfo model, List<BillDetailProductInfo> products)
        {
            // Quantity given to any product line that arrives with no quantity.
            int defaultAmount = 1;
            // A null model raises ArgumentNullException. That is not a CrmCustomException, so
            // Edit's general catch logs it and rethrows it as ProgramException.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            // A bill can't be saved without product lines. A null or empty list stops Edit before
            // anything is written.
            if (products == null || products.Count == 0)
            {
                throw new BusinessException(UILang.OA.OfficeProductStorageOutBill_NotFindProduct);
            }
            // Quantities are fixed in place on the caller's objects, so the caller's list holds
            // the corrected values afterwards. For example, null becomes 1, -3 becomes 3, and 0
            // stays 0 because only negatives are changed.
            foreach (BillDetailProductInfo item in products)
            {
                if (item.Qty == null)
                {
                    item.Qty = defaultAmount;
                }
                if (item.Qty < 0)
                {
                    // The nullable quantity is cast to decimal so Math.Abs can be applied. The
                    // null case was already handled above.
                    item.Qty = Math.Abs((decimal)item.Qty);
                }
            }
        }
        /// <summary>
        /// 组织XML
        /// </summary>
        private void BuildXML(List<BillDetailProductInfo> products, StringBuilder productXML)
        {
            // Writes into the builder the caller passes in, adding to anything it already holds.
            // Edit passes a fresh builder, so the result is exactly one Root element.
            productXML.Append("<Root>");
           
            // Each product becomes one Product element carrying its type id and amount as
            // attributes and its summary in a CDATA section, joined with no separator. For
            // example, type 5, quantity 2 and summary "pens" give <Product ProductTypeID="5"
            // Amount="2" ><![CDATA[pens]]></Product>. An empty list would give only <Root></Root>.
            productXML.Append(string.Join("",products.Select(item=>string.Format("<Product ProductTypeID=\"{0}\" Amount=\"{1}\" ><![CDATA[{2}]]></Product>",item.TypeId,item.Qty,item.Summary))));

            productXML.Append("</Root>");
        }

        #endregion

        /// <summary>
        /// 修改记录，并且发送待办提醒短信
        /// </summary>
        /// <param name="model">办公用品领用</param>
        /// <param name="products">产品列表</param>
        /// <param name="checkors">检查人列表</param>
        /// <param name="signPersons">签收人列表</param>
        public void Edit(OfficeProductStorageOutBillInfo model, List<BillDetailProductInfo> products, List<string> checkors, List<string> signPersons,string currentUserTypeID,string currentUserName, out CrmMsgSendResult msgResult,CRMWeiXinNewsInfo wxmessageinfo=null)
        {
            // Order matters here: validate, confirm the bill exists, serialize, update, save the
            // participants, log, notify, then queue posting. A failure at any step stops the steps
            // after it.
            try
            {
                // Validation runs first so that the quantities written into the XML are already
                // normalized.
                ValidateModel(model, products);
                StringBuilder productXML = new StringBuilder();
                // The returned bill is discarded. The call only makes a missing id fail with the
                // not-found BusinessException before any update is attempted.
                GetBillInfo((int)model.ID);
                BuildXML(products,productXML);
                // The product lines go to the DAL as one XML string together with the editing
                // user's TypeID.
                DAL.Update(this.CurrentUserInfo.TypeID, model, productXML.ToString());

                // The checker and signer lists are saved for this bill id before the notices go
                // out, so they are stored even if messaging later reports errors.
                new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, model.ID.ToString(), this.CurrentUserInfo).Save(checkors, signPersons);
                                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Edit, CrmBizObjectType.OfficeProductStorageOutBill, string.Format("修改主题为：『{0}』标识为：『{1}』的办公用品领用。", model.Subject, model.ID));
                // Notification problems come back in msgResult as an error list and do not make
                // Edit throw, so the saved bill stays as written.
                msgResult = SendCheckAndSignMsg((int)model.ID, checkors, signPersons, currentUserTypeID, currentUserName,wxmessageinfo);
                // Queues a background posting task for this bill in the Wait state with no errors
                // so far. The bill id is stored as a string in CobjectTypeId.
                new BehindTaskManager(this.CurrentUserInfo).Add(new BehindTaskInfo { CreatorTypeID = this.CurrentUserInfo.TypeID, TaskType = BehindTaskType.OA_OfficeProductStorageOutBill_Posting, TaskState = BehindTaskStateType.Wait, CobjectTypeId = model.ID.ToString(), ErrorCount = 0 });
            }
            catch (CrmCustomException)
            {
                // Custom business exceptions pass through unchanged so the caller can show their
                // text.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full details, and only its message is
                // carried on in the new ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 发送检查人和签收人的待办短信
        /// </summary>
        /// <param name="billid"></param>
        /// <param name="checkors"></param>
        /// <param name="signPersons"></param>
        public CrmMsgSendResult SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Errors from every send are collected into this result. Unexpected exceptions are
            // also added to it instead of being thrown, so callers must check result.Errors.
            CrmMsgSendResult result = new CrmMsgSendResult();
            try
            {
                // Loading the bill first gives the subject and the applicant and creator ids, and
                // it fails early if the bill is gone.
                OfficeProductStorageOutBillInfo bill = GetBillInfo(billid);
                // Messages linked to this bill are removed before the new requests are sent. A
                // repeated Edit therefore does not pile reminders on top of earlier ones.
                MessageManager.Instance.Remove(MessageSourceType.OfficeProductStorageOutBill, bill.ID.ToString());
                // wxmessageinfo is passed by ref and may be replaced here. The null checks below
                // decide whether any WeChat message is sent at all.
                base.AppMessageInit(billid.ToString(), ref wxmessageinfo);
                // One IM message object is reused for the checker, signer and applicant sends. Its
                // Content is set only for the applicant send below.
                CrmImMessageInfo message = new CrmImMessageInfo
                {
                    MsgType = MessageType.Normal,
                    SenderName = currentUserName,
                    SenderTypeID = currentUserTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.OfficeProductStorageOutBill,
                    SourceTypeID = bill.ID.ToString(),
                    Subject = bill.Subject
                };
                // Checkers are asked to approve only when the list has entries. A null or empty
                // list sends nothing to them.
                if (checkors != null && checkors.Count > 0)
                {
                    result.Errors.AddRange(MessageManager.Instance.SendAuditRequestMsg(this.CurrentUserInfo, message, checkors, CrmBizObjectType.OfficeProductStorageOutBill, bill.Subject, "办公用品领用").Errors);
                    // The same WeChat object is reused for each branch. Its text, title and
                    // recipients are overwritten before every send, so the values left on it are
                    // those of the last branch that ran.
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent =string.Format( "{0}请您审批办公用品领用【{1}】", currentUserName, bill.Subject);
                        wxmessageinfo.Title = "办公用品领用申请";
                        wxmessageinfo.toUser = checkors;
                        result.Errors.AddRange(WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
                // Signers get a sign request the same way, using the same message object.
                if (signPersons != null && signPersons.Count > 0)
                {
                    result.Errors.AddRange(MessageManager.Instance.SendSignRequestMsg(this.CurrentUserInfo, message, signPersons, CrmBizObjectType.OfficeProductStorageOutBill, bill.Subject, "办公用品领用").Errors);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("{0}请您签收办公用品领用【{1}】", currentUserName, bill.Subject);
                        wxmessageinfo.Title = "办公用品领用";
                        wxmessageinfo.toUser = signPersons;
                        result.Errors.AddRange(WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
                // This text is used both as the IM template and as the start of the message
                // content below.
                string msgTemplate = string.Format("“{0}”将办公用品领用“{1}”的申请人指定为您。", currentUserName, bill.Subject);
                // The applicant is told only when one is set and is not the creator. When the
                // creator is also the applicant, no message is sent.
                if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                {
                    // Adds a RESLINK token carrying the bill id and the numeric business-object
                    // type after the template text.
                    message.Content = string.Format("{0}『[RESLINK:查看详情|{1}|{2}]』", msgTemplate, bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill);
                    List<string> userIds = new List<string> { bill.ApplicantTypeID };
                    result.Errors.AddRange(MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, message, msgTemplate, userIds).Errors);
                    if (wxmessageinfo != null)
                    {
                        // The AppKey is changed for the applicant notice and stays changed on the
                        // shared object after this method returns.
                        wxmessageinfo.AppKey= "WeiXinApp_Message";
                        wxmessageinfo.messagecontent =string.Format("{0}将办公用品领用【{1}】的申请人指定为您", currentUserName, bill.Subject);
                        wxmessageinfo.Title = "办公用品领用";
                        wxmessageinfo.toUser = userIds;
                        result.Errors.AddRange(WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // Unlike the other methods, an unexpected failure here becomes one more entry in
                // the result instead of a ProgramException.
                result.Errors.Add(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// 删除办公用品领取，并且同时删除对应的处理人和签收人信息
        /// </summary>
        /// <param name="billids"></param>
        public void Remove(IEnumerable<int> billids)
        {
            // Bill rows are deleted first. Then, for each id, the attachments, outgoing object
            // relations, messages and comments are removed, and finally all check and sign records
            // are removed in one batch.
            try
            {
                // billids is enumerated several times (Count, DAL.Delete, the loop and the final
                // Select), so a lazily computed sequence is recomputed on each pass.
                if (billids != null && billids.Count() > 0)
                {
                    DAL.Delete(billids);
                    BasicObjectManagerDAL dal = new BasicObjectManagerDAL();
                    AnnexManager annexManager = new AnnexManager(this.CurrentUserInfo);
                    foreach (int id in billids)
                    {
                        annexManager.DelAll(CrmBizObjectType.OfficeProductStorageOutBill, id.ToString());
                        dal.DeleteBatchCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.OfficeProductStorageOutBill, id.ToString());
                        //删除办公用品领用相关的消息记录
                        MessageManager.Instance.Remove(MessageSourceType.OfficeProductStorageOutBill, id.ToString());
                        CommentManager.Instance.Remove(CrmBizObjectType.OfficeProductStorageOutBill, id.ToString());
                    }
                    // An empty object id is enough here because RemoveAll receives the bill ids
                    // explicitly.
                    CheckAndSignManager checkAndSignManager = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, string.Empty, this.CurrentUserInfo);
                    checkAndSignManager.RemoveAll(billids.Select(id =>id.ToString()));
                }
                else
                {
                    // A null or empty id list is rejected. The general catch below turns this into
                    // a ProgramException.
                    throw new ArgumentNullException("billids");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 办公用品领取产品记录
        /// </summary>
        public List<BillDetailProductInfo> GetProductList(int billid)
        {
            try
            {
                List<BillDetailProductInfo> productlist = new List<BillDetailProductInfo>();
                // Each row of the returned table becomes one BillDetailProductInfo. A bill with no
                // lines gives an empty list, not an error.
                DataTable productTable = DAL.SelectProductList(billid);
                foreach (DataRow row in productTable.Rows)
                {
                    productlist.Add(new BillDetailProductInfo(row));
                }
                return productlist;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据条件过滤办公用品领取
        /// </summary>
        /// <param name="range">分页信息</param>
        /// <param name="filter">过滤信息</param>
        public ListAndTotalCount<OfficeProductStorageOutBillInfo> GetBillList(ListDataRange range, OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                // The total is read from filter.TotalCount as it stands after this query, not from
                // the number of rows returned.
                DataTable dt = DAL.SelectBillList(range, filter);
                ListAndTotalCount<OfficeProductStorageOutBillInfo> result = new ListAndTotalCount<OfficeProductStorageOutBillInfo>();
                result.TotalCount = filter.TotalCount;
                // Rows are converted only when the total is positive. With a total of 0 the list
                // stays empty even if the table had rows.
                if (result.TotalCount > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.List.Add(new OfficeProductStorageOutBillInfo(row));
                    }
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获得办公用品领取详细信息
        /// </summary>
        public OfficeProductStorageOutBillInfo GetBillInfo(int billid)
        {
            try
            {
                // Nearly every other method loads its bill here. A missing row becomes the
                // not-found BusinessException instead of a null return.
                DataRow row = DAL.SelectSingle(billid);
                if (row == null)
                {
                    throw new BusinessException(UILang.OA.OfficeProductStorageOutBill_NotFind);
                }
                return new OfficeProductStorageOutBillInfo(row);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查完成后处理
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID">当前登陆人</param>
        public void AllCheckPassedAfter(DbTransaction tran,string typeID,string currentUserTypeID)
        {
            try
            {
                // A blank typeID raises ArgumentNullException, which is then wrapped as
                // ProgramException. A non-numeric typeID does nothing and raises no error.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int billId = 0;
                    if (int.TryParse(typeID, out billId))
                    {
                        // This manager is built from the user's TypeID string, not from the full
                        // login info.
                        OfficeProductStorageManager manager = new OfficeProductStorageManager(currentUserTypeID);
                        // Posts the bill as an Applicant-type bill using the caller's transaction,
                        // so the stock change runs in the same transaction as the caller's check
                        // handling.
                        manager.Posting(tran, OfficeProductBillType.Applicant, billId);
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置办公用品领用的审核状态 ,这个里面会写提交数据库的
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state)
        {
            // Has no try/catch, so every exception, including the stock-check BusinessException,
            // reaches the caller unchanged. A numeric-looking but unparsable typeID updates
            // nothing.
            if (!string.IsNullOrWhiteSpace(typeID))
            {
                int id = 0;
                if (int.TryParse(typeID, out id))
                {
                    // Stock is checked only when the state is moving to CheckPass. A non-empty
                    // message from CheckStorage aborts the change before the state is written.
                    if (state == CheckStateType.CheckPass)
                    {
                        // The stock check uses its own DAL instance and is not given the
                        // transaction.
                        string msg = new OfficeProductStorageManageDAL().CheckStorage(id);
                        if (!string.IsNullOrWhiteSpace(msg))
                        {
                            throw new BusinessException(msg);
                        }
                    }
                    // The new state is written inside the caller's transaction.
                    DAL.UpdateCheckState(tran, id, state);
                }
            }
            else
            {
                throw new ArgumentNullException("typeID");
            }
        }

        /// <summary>
        /// 检查后发送消息，这个肯定是发送给所有人
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        /// <param name="comment"></param>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int billId = 0;
                    if (int.TryParse(typeID, out billId))
                    {
                        // The WeChat object is prepared before the bill is loaded. The reverse
                        // order is used in SendCheckAndSignMsg.
                        base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                        OfficeProductStorageOutBillInfo bill = this.GetBillInfo(billId);
                        CrmImMessageInfo message = new CrmImMessageInfo
                        {
                            MsgType = MessageType.Normal,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.OfficeProductStorageOutBill,
                            SourceTypeID = typeID
                        };
                        string appcontent = "";
                        // Recipients always include the creator. The applicant is added only when
                        // set and different from the creator.
                        List<string> users = new List<string>{ bill.CreatorTypeID };
                        bool? checkPassed = null;
                        if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            users.Add(bill.ApplicantTypeID);
                        }
                        // An approval is reported only to the creator and the applicant.
                        if (state == CheckActionType.Agree)//同意
                        {
                            checkPassed = true;
                            appcontent = string.Format("{0}已同意主题为【{1}】的办公用品领用", currentUserName, bill.Subject);
                        }
                        else
                        {
                            // For any action other than Agree, the other checkers and signers are
                            // also told, leaving out the creator, the applicant and the user
                            // acting now. Someone who is on both lists is added once for each
                            // list.
                            CoCheckAndSignList listUsers = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, billId.ToString(), this.CurrentUserInfo).GetEmployeeList();
                            users.AddRange(listUsers.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID && item.EmplyeeTypeID != currentUserTypeID).Select(item => item.EmplyeeTypeID));
                            users.AddRange(listUsers.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID &&item.EmplyeeTypeID != bill.ApplicantTypeID&& item.EmplyeeTypeID != currentUserTypeID).Select(item => item.EmplyeeTypeID));
                            // For actions other than Refuse, appcontent stays empty and
                            // checkPassed stays null, so the WeChat message below has no text.
                            if (state == CheckActionType.Refuse)
                            {
                                checkPassed = false;
                                appcontent = string.Format("{0}已否决主题为【{1}】的办公用品领用", currentUserName, bill.Subject);
                            }
                        }
                        // The comment is passed through as given. This method passes false for the
                        // flag that AllCheckPassedAfterSendMsg sets to true.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, message, users, CrmBizObjectType.OfficeProductStorageOutBill, bill.Subject, checkPassed.HasValue ? (checkPassed.Value ? "Yes" : "No") : "", false, comment);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent =appcontent;
                            wxmessageinfo.Title = "办公用品领用审批";
                            wxmessageinfo.toUser = users;
                            // The result of the WeChat send is ignored here, unlike in
                            // SendCheckAndSignMsg.
                            WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 全部检查通过后发送消息
        /// </summary>
        /// <param name="typeID"></param>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int billId = 0;
                    if (int.TryParse(typeID, out billId))
                    {
                        base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                        OfficeProductStorageOutBillInfo bill = this.GetBillInfo(billId);
                        CrmImMessageInfo message = new CrmImMessageInfo
                        {
                            MsgType = MessageType.Normal,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.OfficeProductStorageOutBill,
                            SourceTypeID = typeID
                        };
                        // Only the creator and, when different, the applicant are told that the
                        // whole approval has finished. Other participants get nothing.
                        List<string> users = new List<string>{ bill.CreatorTypeID };
                        if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            users.Add(bill.ApplicantTypeID);
                        }
                        // The outcome is fixed to "Yes" with no comment, and the flag argument is
                        // true here.
                        MessageManager.Instance.SendAuditResultMsg(this.CurrentUserInfo, message, users, CrmBizObjectType.OfficeProductStorageOutBill, bill.Subject, "Yes", true, null);
                        if (wxmessageinfo != null)
                        {
                            wxmessageinfo.messagecontent = string.Format("主题为【{0}】的办公用品领用已全部审批通过", bill.Subject);
                            wxmessageinfo.Title = "办公用品领用审批";
                            wxmessageinfo.toUser = users;
                            WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                        }
                    }
                }
                else
                {
                    throw new ArgumentNullException("typeID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 全部签收通过之后
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
        }

        /// <summary>
        /// 签收之后发送消息
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        /// <param name="wxmessageinfo"></param>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // There is no blank check here. A null, empty or non-numeric typeID makes TryParse
                // fail, so the method quietly does nothing.
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                    OfficeProductStorageOutBillInfo bill = GetBillInfo(billId);
                    CrmImMessageInfo message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.Normal,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageOutBill,
                        SourceTypeID = typeID
                    };
                    string appContent = "";
                    // Signing produces a WeChat text. Any other action produces text only when a
                    // comment was written; otherwise the WeChat message is still sent, with empty
                    // content.
                    if (state == SignActionType.Signed)
                    {
                        appContent = string.Format("{0}已签收了主题为的办公用品领用【{1}】", currentUserName, bill.Subject);
                    }
                    else
                    {
                        if (!string.IsNullOrWhiteSpace(comment))
                        {
                            appContent = string.Format("{0}为办公用品领用【{1}】写了以下签收批注：", currentUserName, bill.Subject);
                        }
                    }
                    List<string> users = new List<string>() { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        users.Add(bill.ApplicantTypeID);
                    }
                    // The sign action is turned into its stored string form before being passed
                    // on. The comment goes to the IM message, not to the WeChat text.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, message, users, CrmBizObjectType.OfficeProductStorageOutBill, bill.Subject, SignActionTypeDBMap.ToDBString(state), false, comment);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = appContent;
                        wxmessageinfo.Title = "办公用品领用签收";
                        wxmessageinfo.toUser = users;
                        WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 全部签收通过之后发送消息
        /// </summary>
        /// <param name="typeID"></param>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int billId = 0;
                // As in SignAfterSendMsg, an unparsable typeID is skipped without error.
                if (int.TryParse(typeID, out billId))
                {
                    base.AppMessageInit(billId.ToString(), ref wxmessageinfo);
                    OfficeProductStorageOutBillInfo bill = this.GetBillInfo(billId);
                    CrmImMessageInfo message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.Normal,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageOutBill,
                        SourceTypeID = typeID
                    };
                    List<string> users = new List<string>{ bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        users.Add(bill.ApplicantTypeID);
                    }
                    // The outcome is fixed to "Yes" with no comment. The flag is false, whereas
                    // the check counterpart passes true.
                    MessageManager.Instance.SendSignResultMsg(this.CurrentUserInfo, message, users, CrmBizObjectType.OfficeProductStorageOutBill, bill.Subject, "Yes", false, null);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("主题为【{0}】的办公用品领用已全部签收通过", bill.Subject);
                        wxmessageinfo.Title = "办公用品领用签收";
                        wxmessageinfo.toUser = users;
                        WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 有了新的批注之后 发送相应的提示消息
        /// </summary>
        /// <param name="wxmessageinfo">主流程微信消息，一般保留NULL</param>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int billID = 0;
                // The bill id comes from the comment's object id. If it isn't numeric, no message
                // is sent.
                if (int.TryParse(model.CoObjectTypeId, out billID))
                {
                    OfficeProductStorageOutBillInfo bill = GetBillInfo(billID);

                    // The verbatim string matches the literal characters backslash-r-backslash-n
                    // in the user's name, not real line breaks. The comment text is inserted as
                    // is.
                    string msgTemplate = string.Format("{0} 对办公用品领用【{1}】有了新的批注：{2}。", this.CurrentUserInfo.Name.Replace(@"\r\n", "<br/>"), bill.Subject, model.Content);
                    // Sent as a System message under the administrator's identity and name, not as
                    // the commenting user.
                    CrmImMessageInfo message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.System,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageOutBill,
                        SourceTypeID = model.CoObjectTypeId,
                        Content = string.Format("{0} 『[RESLINK:查看详情|{1}|{2}]』", msgTemplate, bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill),
                        Subject = bill.Subject
                    };
                    // Starts with the creator and the applicant, then adds the checkers and
                    // signers.
                    List<string> users = new List<string> { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        users.Add(bill.ApplicantTypeID);
                    }
                    CheckAndSignManager checkAndSignManager = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, billID.ToString(), this.CurrentUserInfo);
                    CoCheckAndSignList listUsers = checkAndSignManager.GetEmployeeList();
                    // The participant lists are checked for null and empty here, which
                    // CheckAfterSendMsg does not do.
                    if (listUsers != null)
                    {
                        if (listUsers.CoCheckList != null && listUsers.CoCheckList.Count > 0)
                        {
                            // The commenting user, the creator and the applicant are left out so
                            // that none of them is notified twice or about their own comment.
                            users.AddRange(listUsers.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != CurrentUserInfo.TypeID && item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item => item.EmplyeeTypeID));
                        }
                        if (listUsers.CoSignList != null && listUsers.CoSignList.Count > 0)
                        {
                            users.AddRange(listUsers.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != CurrentUserInfo.TypeID && item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item => item.EmplyeeTypeID));
                        }
                    }
                    // The send result is ignored, and IM delivery problems do not stop the WeChat
                    // notice.
                    MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, message, msgTemplate, users);
                    // The WeChat object is prepared only after the IM send, using the object id
                    // string from the comment.
                    base.AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + " 对办公用品领用：【 " + bill.Subject + " 】有了新的批注：" + model.Content;
                        wxmessageinfo.Title = "办公用品领用批注";
                        wxmessageinfo.toUser = users;
                        WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 单据是否可以检查
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        public bool CanCheck(string typeID, DateTime? lastModifyDate)
        {
            // The DAL returns 1 when checking is not allowed, and this becomes a
            // BusinessException. Any other value returns true, so the method never returns false.
            if (DAL.CanCheckOrSign(typeID, lastModifyDate) == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_CHECKFALSE);
            }
            return true;
        }

        /// <summary>
        /// Uses the same DAL test as CanCheck and differs only in the error message shown when the
        /// result is 1.
        /// </summary>
        public bool CanSign(string typeID, DateTime? lastModifyDate)
        {
            if (DAL.CanCheckOrSign(typeID, lastModifyDate) == 1)
            {
                throw new BusinessException(UILang.FlowManage.FLOWCOEMPLOYEEINFO_SIGNFALSE);
            }
            return true;
        }
    }
}
