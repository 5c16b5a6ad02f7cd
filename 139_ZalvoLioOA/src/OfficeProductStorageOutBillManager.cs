/*
 * Business logic for office-supply requisition bills. It creates, edits, deletes and reads bills
 * through one DAL object, and it reacts to the approval, sign-off and comment workflows it joins
 * through IResourceCheck, IResourceSign and IComment. Add and Edit normalize the product list and
 * pack it into an XML string for the DAL. They then save approvers and signers through
 * CheckAndSignManager, log the action and send in-system messages. The workflow callbacks receive
 * the bill id as a string, parse it, reload the bill with GetBillInfo and message its creator and,
 * when different, its applicant. Most public methods let CrmCustomException pass unchanged, and
 * they log and rewrap any other exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Comment;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;

using IComment = ZalvoLio.Comment.IComment;
namespace ZalvoLio.OA
{
    /// <summary> 
    /// 办公用品领用单管理：BLL
    /// </summary>
    public class OfficeProductStorageOutBillManager : IResourceCheck, IResourceSign, IComment
    {
        /// <summary>
        /// Created once in the constructor and shared by every data call of this manager instance.
        /// </summary>
        OfficeProductStorageOutBillManageDAL DAL;

        /// <summary> 构造函数 </summary>
        public OfficeProductStorageOutBillManager()
        {
            DAL = new OfficeProductStorageOutBillManageDAL();
        }

        #region 私有

        /// <summary> 验证数据有效性 </summary>
        private void ValidateModel(OfficeProductStorageOutBillInfo model, List<ProductSelectInfo> products)
        {
            #region 验证数据有效性
            // Checks the input and normalizes amounts in place, so the caller's list is changed
            // too. A null model throws ArgumentNullException, and a null or empty product list
            // throws a BusinessException with the not-found-product text. A missing amount becomes
            // 1 and a negative one becomes its absolute value, so -3 becomes 3. Zero is left as 0.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (products == null || products.Count == 0)
            {
                throw new BusinessException(UILang.OA.OfficeProductStorageOutBill_NotFindProduct);
            }
            foreach (var item in products)
            {
                if (!item.Amount.HasValue)
                {
                    item.Amount = 1;
                }
                if (item.Amount < 0)
                {
                    item.Amount = Math.Abs(item.Amount.Value);
                }
            }
            #endregion 验证数据有效性
        }

        /// <summary> 组装XML数据 </summary>
        private void BuildXML(List<ProductSelectInfo> products, StringBuilder productXML)
        {
            // Appends into the caller's builder. For one product with TypeId 7, Amount 2 and
            // Summary "pens", it yields <Root><Product ProductTypeID="7" Amount="2"
            // ><![CDATA[pens]]></Product></Root>. An empty list gives just <Root></Root>, but
            // ValidateModel refuses that case first.
            productXML.Append("<Root>");
            productXML.Append(String.Join("", products.Select(item => String.Format(@"<Product ProductTypeID=""{0}"" Amount=""{1}"" ><![CDATA[{2}]]></Product>", item.TypeId, item.Amount, item.Summary))));
            productXML.Append("</Root>");
        }

        #endregion 私有

        #region 添加

        /// <summary>
        /// 添加一个办公用品领用单
        /// </summary>
        /// <param name="model">办公用品领用单</param>
        /// <param name="products">办公用品领用单相关产品</param>
        /// <param name="checkors">审批人集合</param>
        /// <param name="signPersons">签收员集合</param>
        /// <param name="currentUserTypeID">当前操作员工标识</param>
        /// <param name="currentUserName">当前操作人员工姓名</param>
        /// <returns>办公用品领用单ID</returns>
        public int Add(OfficeProductStorageOutBillInfo model, List<ProductSelectInfo> products, List<string> checkors, List<string> signPersons,
            string currentUserTypeID, string currentUserName)
        {
            try
            {
                // In the trial version, a new bill is refused once SelectStorageOutBilltotal
                // reports 100 or more, so the 101st is the first rejected. The limit text is
                // thrown before anything is validated or written. Edit has no such limit.
                if (Configuration.Instance.isTrialVer && DAL.SelectStorageOutBilltotal() >= 100)
                {
                    throw new BusinessException(String.Format(UILang.Base.TrialVer_MAXData_INFO,"办公用品领用",100));
                }
                // Must run before BuildXML, because it fills missing amounts and flips negative
                // ones that end up in the XML.
                ValidateModel(model, products);

                var productXML = new StringBuilder();
                BuildXML(products, productXML);

                // model.ID.Value is read after this insert by the approver save, the log text and
                // the messages. If ID is still null there, .Value throws, and the catch below
                // turns that into a ProgramException.
                DAL.Insert(model, productXML.ToString());

                // Approvers and signers are stored keyed by the bill id as a string. The same key
                // is used later by the workflow callbacks and by AfterAddComnentSendMsg.
                CheckAndSignManager cManager = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, model.ID.ToString());
                cManager.Save(checkors, signPersons);

                LogInfoManager.Singleton.AddLog(LogAction.Insert, CrmBizObjectType.OfficeProductStorageOutBill, String.Format("创建主题为：『{0}』标识为：『{1}』的办公用品领用。", model.Subject, model.ID));

                // Runs last, after the bill and its approvers are stored, because
                // SendCheckAndSignMsg reloads the bill from the database by id.
                SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, currentUserTypeID, currentUserName);

                return model.ID.Value;
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass to the caller unchanged. Any other exception is logged in
                // full and replaced below by a ProgramException, which carries only the message
                // text. The same pattern repeats in most methods here.
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 添加

        #region 修改
        /// <summary>
        /// 修改办公用品领用单
        /// </summary>
        /// <param name="model">办公用品领用单</param>
        /// <param name="products">办公用品领用单相关产品</param>
        /// <param name="checkors">审批人集合</param>
        /// <param name="signPersons">签收员集合</param>
        /// <param name="currentUserTypeID">当前操作员工标识</param>
        /// <param name="currentUserName">当前操作人员工姓名</param>
        public void Edit(OfficeProductStorageOutBillInfo model, List<ProductSelectInfo> products, List<string> checkors, List<string> signPersons,
            string currentUserTypeID, string currentUserName)
        {
            try
            {
                ValidateModel(model, products);

                var productXML = new StringBuilder();
                // The result is discarded. The call only ensures the bill exists: with no row,
                // GetBillInfo throws a BusinessException and the update never runs. A null
                // model.ID throws here as well.
                GetBillInfo(model.ID.Value);

                BuildXML(products, productXML);

                // The whole current product list goes to the DAL again as XML, together with the
                // edited model.
                DAL.Update(model, productXML.ToString());

                CheckAndSignManager cManager = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, model.ID.ToString());
                // Saves the approver and signer lists given with this edit, keyed by the same bill
                // id as in Add.
                cManager.Save(checkors, signPersons);

                LogInfoManager.Singleton.AddLog(LogAction.Insert, CrmBizObjectType.OfficeProductStorageOutBill, String.Format("修改主题为：『{0}』标识为：『{1}』的办公用品领用。", model.Subject, model.ID));

                SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, currentUserTypeID, currentUserName);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary> 为审批人、签收员及申请人发送短消息 </summary>
        public void SendCheckAndSignMsg(int billid, List<string> checkors, List<string> signPersons, string currentUserTypeID, string currentUserName)
        {
            try
            {
                // Reloads the bill, so the subject and applicant come from stored data and not
                // from the caller's model.
                OfficeProductStorageOutBillInfo bill = GetBillInfo(billid);

                MessageManager messageManager = new MessageManager();
                // Removes this bill's earlier messages first. After an edit, only the requests
                // sent below remain for this source.
                messageManager.Remove(MessageSourceType.OfficeProductStorageOutBill, bill.ID.ToString());
                StringBuilder content = new StringBuilder();

                // One message object is reused for up to three sends. Only Content is replaced
                // before each send, so sender, time and source stay the same.
                CrmImMessageInfo msg = new CrmImMessageInfo()
                {
                    MsgType = MessageType.PERSONAL,
                    SenderName = currentUserName,
                    SenderTypeID = currentUserTypeID,
                    BeginSendTime = System.DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.OfficeProductStorageOutBill,
                    SourceTypeID = bill.ID.ToString()
                };
                // Approvers get a request only when the list is non-empty. A null or empty list
                // sends nothing.
                if (checkors != null && checkors.Count > 0)
                {
                    content.AppendFormat("请审批办公用品领用：【领用主题】{0}", bill.Subject);
                    content.AppendFormat("【提交人】{0}", currentUserName);
                    content.AppendFormat("【提交时间】{0}", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    content.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill);

                    msg.Content = content.ToString();
                    messageManager.SendWithoutException(msg, checkors);
                }

                if (signPersons != null && signPersons.Count > 0)
                {
                    // The builder still holds the approver text at this point, so it must be
                    // cleared before the signer text is built.
                    content.Clear();
                    content.AppendFormat("请签收办公用品领用：【领用主题】{0}", bill.Subject);
                    content.AppendFormat("【提交人】{0}", currentUserName);
                    content.AppendFormat("【提交时间】{0}", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    content.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill);

                    msg.Content = content.ToString();
                    messageManager.SendWithoutException(msg, signPersons);
                }

                //给指定的申请人发送系统消息
                if (!String.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                {
                    // The applicant is told they were named only when an applicant is set and
                    // differs from the bill's creator. This notice goes out on every Add and Edit
                    // that reaches this point.
                    msg.Content = String.Format("“{0}”将办公用品领用“{1}”的申请人指定为您。『[RESLINK:查看详情|{2}|{3}]』", currentUserName, bill.Subject, bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill);
                    messageManager.SendWithoutException(msg, new List<string> { bill.ApplicantTypeID });
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 修改

        #region 删除

        /// <summary>
        /// 删除办公用品领用单
        /// </summary>
        /// <param name="billids">办公用品领用单标识集合</param>
        public void Remove(IEnumerable<int> billids)
        {
            try
            {
                // A null or empty id set throws ArgumentNullException. That is not a
                // CrmCustomException, so it goes through the general catch and reaches the caller
                // as a ProgramException.
                if (billids != null && billids.Count() > 0)
                {
                    // billids is enumerated several times: for Count, here, in the loop and in the
                    // final Select. It has to yield the same ids each time.
                    DAL.Delete(billids);

                    BasicObjectManagerDAL resdal = new BasicObjectManagerDAL();
                    MessageManager mManager = new MessageManager();
                    CommentManager cManager = new CommentManager();
                    foreach (int id in billids)
                    {
                        // For each deleted bill, its object relations, messages and comments are
                        // cleared one id at a time.
                        resdal.DeleteBatchCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.OfficeProductStorageOutBill, id.ToString());
                        mManager.Remove(MessageSourceType.OfficeProductStorageOutBill, id.ToString());
                        cManager.Remove(CrmBizObjectType.OfficeProductStorageOutBill, id.ToString());
                    }

                    // The bill id given to the manager is empty because RemoveAll takes the whole
                    // id list itself. All approval and sign records go in one call.
                    new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, "").RemoveAll(billids.Select(id => id.ToString()));
                }
                else
                {
                    throw new ArgumentNullException("billids");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion 删除

        #region 公开的方法
        /// <summary>
        /// 获取办公用品领用单产品列表
        /// </summary>
        /// <param name="billid">办公用品领用单标识</param>
        public List<ProductSelectInfo> GetProductList(int billid)
        {
            try
            {
                List<ProductSelectInfo> list = new List<ProductSelectInfo>();
                // One ProductSelectInfo is built per returned row. An empty table gives an empty
                // list, not an error.
                foreach (DataRow row in DAL.SelectProductList(billid).Rows)
                {
                    list.Add(new ProductSelectInfo(row));
                }

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取办公用品领用单列表
        /// </summary>
        /// <param name="range">数据范围</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>办公用品领用单列表</returns>
        public ListAndTotalCount<OfficeProductStorageOutBillInfo> GetBillList(ListDataRange range, OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                DataTable dt = DAL.SelectBillList(range, filter);

                var result = new ListAndTotalCount<OfficeProductStorageOutBillInfo>();

                // The count is read from the filter after SelectBillList, so the total comes back
                // through the filter object. When it is 0 or less, no rows are mapped and the list
                // stays empty.
                result.TotalCount = filter.TotalCount;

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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取办公用品领用单
        /// </summary>
        /// <param name="billid">办公用品领用单标识</param>
        /// <returns>办公用品领用单</returns>
        public OfficeProductStorageOutBillInfo GetBillInfo(int billid)
        {
            try
            {
                DataRow row = DAL.SelectSingle(billid);
                // A missing bill becomes a BusinessException with the not-found text. Edit and
                // every message method depend on this check.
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region IResourceCheck 成员

        /// <summary>
        /// 全部审批通过后
        /// </summary>
        /// <param name="tran">数据库链接对象</param>
        /// <param name="typeID">模块关联ID</param>
        public void AllCheckPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
            try
            {
                // A blank typeID throws ArgumentNullException, which then surfaces as a
                // ProgramException. A non-numeric typeID is skipped without error.
                if (!String.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (Int32.TryParse(typeID, out id))
                    {
                        // Posts the requisition to stock inside the caller's transaction, so the
                        // posting is committed or rolled back together with the approval step.
                        new OfficeProductStorageManager(currentUserTypeID).Posting(tran, OfficeProductBillType.Applicant, id);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新审批状态
        /// </summary>
        public void UpdateCheckState(DbTransaction tran, string typeID, CheckStateType state)
        {
            // This method has no try/catch, so every exception, including the
            // ArgumentNullException for a blank typeID, reaches the caller unchanged. A
            // non-numeric typeID does nothing.
            if (!String.IsNullOrWhiteSpace(typeID))
            {
                int id = 0;
                if (Int32.TryParse(typeID, out id))
                {
                    // Only a pass is checked against stock. Any non-blank text from CheckStorage
                    // is thrown as a BusinessException before the state is written, so the pass is
                    // not recorded.
                    if (state == CheckStateType.CheckPass)
                    {
                        //检查库存
                        var msg = new OfficeProductStorageManageDAL().CheckStorage(id);
                        if (!String.IsNullOrWhiteSpace(msg))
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
        /// 触发审批消息
        /// </summary>
        /// <param name="typeID">模块关联ID</param>
        /// <param name="state">审批操作类型</param>
        /// <param name="comment">审批批注</param>
        /// <param name="currentUserTypeID">当前操作员工标识</param>
        /// <param name="currentUserName">当前操作人员工姓名</param>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                // Same id rule as AllCheckPassedAfter: a blank id throws, and a non-numeric id
                // sends nothing.
                if (!String.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (Int32.TryParse(typeID, out id))
                    {
                        OfficeProductStorageOutBillInfo bill = GetBillInfo(id);

                        CrmImMessageInfo msg = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.PERSONAL,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = System.DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.OfficeProductStorageOutBill,
                            SourceTypeID = typeID
                        };
                        StringBuilder content = new StringBuilder(512);
                        // The text starts with the acting user's name, then the action, then the
                        // link. For Agree with comment "ok" on subject "paper", it reads
                        // "<name>已同意主题为【paper】的办公用品领用，并添加批注【ok】。" followed by the RESLINK part. A
                        // blank comment drops the 批注 clause.
                        content.Append(currentUserName);
                        // The third branch repeats the Agree test, so it is never reached; other
                        // actions get only the name and the link.
                        if (state == CheckActionType.Agree)
                        {
                            content.AppendFormat("已同意主题为【{0}】的办公用品领用{1}。", bill.Subject
                                , String.IsNullOrWhiteSpace(comment) ? "" : String.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Refuse)
                        {
                            content.AppendFormat("已否决主题为【{0}】的办公用品领用{1}。", bill.Subject
                                , String.IsNullOrWhiteSpace(comment) ? "" : String.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Agree && !String.IsNullOrWhiteSpace(comment))
                        {
                            content.AppendFormat("为主题为【{0}】的办公用品领用添加了审批批注【{1}】。", bill.Subject, comment);
                        }
                        content.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill);

                        msg.Content = content.ToString();

                        // The creator always receives the message. The applicant is added only
                        // when set and different, so the same person is not listed twice.
                        var receivers = new List<String> { bill.CreatorTypeID };  //接收人
                        if (!String.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            receivers.Add(bill.ApplicantTypeID);
                        }
                        MessageManager msgManager = new MessageManager();
                        msgManager.SendWithoutException(msg, receivers);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 触发最终审批通过后，消息推送
        /// </summary>
        /// <param name="typeID">模块关联ID</param>
        /// <param name="currentUserTypeID">当前操作员工标识</param>
        /// <param name="currentUserName">当前操作人员工姓名</param>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID,
            string currentUserName)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(typeID))
                {
                    int id = 0;
                    if (Int32.TryParse(typeID, out id))
                    {
                        // Loads the bill for its subject and id. A missing bill throws before any
                        // message is built.
                        OfficeProductStorageOutBillInfo bill = GetBillInfo(id);

                        CrmImMessageInfo msg = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.PERSONAL,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = System.DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.OfficeProductStorageOutBill,
                            SourceTypeID = typeID,
                            Content = String.Format("主题为【{0}】的办公用品已全部审批通过。『[RESLINK:查看详情|{1}|{2}]』", bill.Subject
                                , bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill)
                        };

                        // Same receiver rule as the other approval messages: the creator, plus a
                        // distinct, non-blank applicant.
                        var receivers = new List<String> { bill.CreatorTypeID };  //接收人
                        if (!String.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                        {
                            receivers.Add(bill.ApplicantTypeID);
                        }
                        MessageManager msgManager = new MessageManager();
                        msgManager.SendWithoutException(msg, receivers);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region IResourceSign 成员

        /// <summary>
        /// 全部签收通过后
        /// </summary>
        /// <param name="tran">数据库链接对象</param>
        /// <param name="typeID">模块关联ID</param>
        public void AllSignPassedAfter(DbTransaction tran, string typeID, string currentUserTypeID)
        {
        }

        #endregion

        #region IResourceSign 成员

        /// <summary>
        /// 触发签收消息
        /// </summary>
        /// <param name="typeID">模块关联ID</param>
        /// <param name="state">签收操作类型</param>
        /// <param name="comment">签收批注</param>
        /// <param name="currentUserTypeID">当前操作员工标识</param>
        /// <param name="currentUserName">当前操作人员工姓名</param>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int id = 0;
                // There is no blank check here. Int32.TryParse returns false for null, empty or
                // non-numeric text, so nothing is sent and nothing is thrown.
                if (Int32.TryParse(typeID, out id))
                {
                    OfficeProductStorageOutBillInfo bill = GetBillInfo(id);

                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.PERSONAL,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = System.DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageOutBill,
                        SourceTypeID = typeID
                    };
                    StringBuilder content = new StringBuilder();
                    content.Append(currentUserName);
                    // Signed produces a signed notice, with an optional 批注 clause. Any other
                    // action with a non-blank comment produces a comment notice. Anything else
                    // leaves only the name followed by the link.
                    if (state == SignActionType.Signed)
                    {
                        content.AppendFormat("已签收了主题为【{0}】的办公用品领用{1}。", bill.Subject
                            , String.IsNullOrWhiteSpace(comment) ? "" : String.Format("，并添加批注【{0}】", comment));
                    }
                    else if (!String.IsNullOrWhiteSpace(comment))
                    {
                        content.AppendFormat("为主题为【{0}】的办公用品领用添加了签收批注【{1}】。", bill.Subject, comment);
                    }
                    content.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill);
                    msg.Content = content.ToString();

                    // The creator always receives the message, and the applicant is added when set
                    // and different from the creator.
                    var receivers = new List<String> { bill.CreatorTypeID };  //接收人
                    if (!String.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        receivers.Add(bill.ApplicantTypeID);
                    }
                    MessageManager msgManager = new MessageManager();
                    msgManager.SendWithoutException(msg, receivers);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 触发最终签收通过后，消息推送
        /// </summary>
        /// <param name="typeID">模块关联ID</param>
        /// <param name="currentUserTypeID">当前操作员工标识</param>
        /// <param name="currentUserName">当前操作人员工姓名</param>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int id = 0;
                // Same parse rule as SignAfterSendMsg: a non-numeric or missing id sends nothing
                // and raises no error.
                if (Int32.TryParse(typeID, out id))
                {
                    OfficeProductStorageOutBillInfo bill = GetBillInfo(id);

                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.PERSONAL,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = System.DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageOutBill,
                        SourceTypeID = typeID,
                        Content = String.Format("主题为【{0}】的办公用品领用已全部签收通过。『[RESLINK:查看详情|{1}|{2}]』", bill.Subject
                            , bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill)
                    };

                    var receivers = new List<String> { bill.CreatorTypeID };  //接收人
                    if (!String.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        receivers.Add(bill.ApplicantTypeID);
                    }
                    MessageManager msgManager = new MessageManager();
                    msgManager.SendWithoutException(msg, receivers);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region IComment 成员

        /// <summary>
        /// 添加批注后触发相关操作
        /// </summary>
        /// <param name="cobjectId">操作对象标识</param>
        /// <param name="commentContent">批注内容</param>
        /// <param name="creatorTypeID">批注人员工标识</param>
        /// <param name="creatorName">批注人员工姓名</param>
        public void AfterAddComnentSendMsg(string cobjectId, string commentContent, string creatorTypeID, string creatorName)
        {
            try
            {
                int id = 0;
                // A non-numeric object id sends nothing and raises no error.
                if (Int32.TryParse(cobjectId, out id))
                {
                    var bill = GetBillInfo(id);
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.PERSONAL,
                        SenderName = creatorName,
                        SenderTypeID = creatorTypeID,
                        BeginSendTime = System.DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageOutBill,
                        SourceTypeID = cobjectId,
                        Content = String.Format("{0}为主题为【{1}】的办公用品领用添加了新的批注【{2}】。『[RESLINK:查看详情|{3}|{4}]』", creatorName.Replace("\\r\\n", "<br/>"), bill.Subject, commentContent, bill.ID, (int)CrmBizObjectType.OfficeProductStorageOutBill)
                    };

                    //发送人员
                    List<string> receiveIds = new List<string> { bill.CreatorTypeID };
                    // The applicant is added only when set and different from the creator,
                    // matching the other message methods.
                    if (!String.IsNullOrWhiteSpace(bill.ApplicantTypeID) && bill.ApplicantTypeID != bill.CreatorTypeID)
                    {
                        receiveIds.Add(bill.ApplicantTypeID);
                    }
                    var cmanager = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageOutBill, id.ToString());
                    // Reads the approvers and signers stored for this bill by Add or Edit, so they
                    // also receive the comment notice.
                    CoCheckAndSignList employees = cmanager.GetEmployeeList();

                    if (employees != null)
                    {
                        if (employees.CoCheckList != null && employees.CoCheckList.Count > 0)
                        {
                            // Approvers equal to the creator or applicant are left out because
                            // those two are already in receiveIds.
                            receiveIds.AddRange(employees.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item => item.EmplyeeTypeID));
                        }

                        if (employees.CoSignList != null && employees.CoSignList.Count > 0)
                        {
                            // Signers are filtered against the creator and applicant in the same
                            // way before they are added.
                            receiveIds.AddRange(employees.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.ApplicantTypeID).Select(item => item.EmplyeeTypeID));
                        }
                    }

                    MessageManager msgManager = new MessageManager();
                    msgManager.SendWithoutException(msg, receiveIds);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
