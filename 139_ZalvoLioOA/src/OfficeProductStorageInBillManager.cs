/*
 * Manages office-supply stock-in bills: it stores a bill with its product lines, links the bill to
 * a supplier and fees, records approvers and signers, logs the change and sends in-app notices.
 * Add and Edit run the same pipeline: ValidateModel normalizes the product lines, BuildXML packs
 * them into one XML string for the DAL, and then relations, approvers, log and messages are
 * written against the bill ID. The approval, sign-off and comment hooks receive the bill ID as a
 * string, parse it, and then post stock, update the check state or notify the creator, the hand
 * person and, for comments, approvers and signers. Most public methods let CrmCustomException pass
 * unchanged, and log any other exception and rethrow it as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security;
using System.Text;
using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Comment;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Logging;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

using IComment = ZalvoLio.Comment.IComment;
namespace ZalvoLio.OA
{
    /// <summary>
    /// 办公用品入库
    /// </summary>
    public class OfficeProductStorageInBillManager : IResourceCheck, IResourceSign, IComment
    {
        /// <summary>
        /// Data access for bill rows, created once per manager and shared by every read and write
        /// here; relation, message, comment and approver managers are instead created fresh inside
        /// each method that needs them.
        /// </summary>
        private OfficeProductStorageInBillManageDAL DAL;

        public OfficeProductStorageInBillManager()
        {
            DAL = new OfficeProductStorageInBillManageDAL();
        }

        #region 私有方法
        /// <summary>
        /// 处理实体
        /// </summary>
        private void ValidateModel(OfficeProductStorageInBillInfo model, List<ProductSelectInfo> products)
        {
            // A null model throws ArgumentNullException, and a null product list raises a
            // BusinessException with a localized message. An empty list passes, and BuildXML then
            // produces "<Root></Root>", so the bill has no lines.
            if (model == null) { throw new ArgumentNullException("model"); }
            if (products == null) { throw new BusinessException(UILang.OA.OfficeProductStorageInBill_NotFindProduct); }

            // Each line is changed in place, so the caller's list sees the new values. A missing
            // amount becomes 1 and a missing price 0, and negatives are flipped: Amount -3 becomes
            // 3 and Price -2 becomes 2. Zero is kept as zero.
            foreach (ProductSelectInfo product in products)
            {
                if (!product.Amount.HasValue) { product.Amount = 1; }
                if (product.Amount.Value < 0) { product.Amount = Math.Abs(product.Amount.Value); }

                if (!product.Price.HasValue) { product.Price = 0; }
                if (product.Price.Value < 0) { product.Price = Math.Abs(product.Price.Value); }
            }
        }

        /// <summary>
        /// 构造产品XML
        /// </summary>
        /// <param name="products"></param>
        /// <param name="productXML"></param>
        private void BuildXML(List<ProductSelectInfo> products, StringBuilder productXML)
        {
            // Appends one <Product> element per line inside <Root> to the caller's builder. For
            // example, TypeId "A&B", Amount 2, Price 5 and no summary give <Product
            // ProductTypeID="A&amp;B" Amount="2" Price="5"><![CDATA[]]></Product>. The type ID is
            // escaped for use in an attribute, and the summary goes into CDATA, where only "]]>"
            // needs care.
            productXML.Append("<Root>");
            productXML.Append(string.Join("", products.Select(
                i => string.Format("<Product ProductTypeID=\"{0}\" Amount=\"{1}\" Price=\"{2}\"><![CDATA[{3}]]></Product>",
                    SecurityElement.Escape(Convert.ToString(i.TypeId)),
                    i.Amount,
                    i.Price,
                    string.IsNullOrWhiteSpace(i.Summary) ? "" : EscapeCData(i.Summary)
                )
            )));
            productXML.Append("</Root>");
        }

        /// <summary>
        /// 拆分CDATA结束标记
        /// </summary>
        private static string EscapeCData(string text)
        {
            // A CDATA section cannot contain "]]>", so each occurrence is split across two
            // sections. "a]]>b" becomes "a]]]]><![CDATA[>b", which a parser reads as "a]]"
            // followed by ">b", the same text as before.
            return text.Replace("]]>", "]]]]><![CDATA[>");
        }
        #endregion

        #region 公开方法

        /// <summary>
        /// 添加办公用品入库
        /// </summary>
        /// <param name="model">办公用品入库实体</param>
        /// <param name="products">办公用品入库物品</param>
        /// <param name="checkors">办公用品入库的审批者</param>
        /// <param name="signPersons">办公用品入库的签收者</param>
        /// <param name="cofees">办公用品入库的费用</param>
        /// <returns></returns>
        public int Add(
            OfficeProductStorageInBillInfo model,
            List<ProductSelectInfo> products,
            List<string> checkors,
            List<string> signPersons,
            List<string> cofees,
            string currentUserTypeID,
            string currentUserName
        )
        {
            // Both catch blocks follow the rule used across the class. CrmCustomException passes
            // through untouched. Any other exception is written to the Enterprise Library log with
            // its full text and rethrown as ProgramException carrying only the message, so the
            // stack trace reaches the log but not the caller.
            try
            {
                //试用版情况判断:最多只能插入100条办公用品入库
                if (Configuration.Instance.isTrialVer)
                {
                    //查询已插入的数据总数
                    int total = DAL.SelectStorageInBilltotal();
                    // The trial limit is checked before anything is validated or written, so a
                    // refused Add leaves no side effects. With 100 stored bills, total >= 100 and
                    // Add throws; with 99 it goes on and inserts the 100th.
                    if (total >= 100) { throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "办公用品入库", 100)); }
                }
                //处理入参
                this.ValidateModel(model, products);

                //产品xml
                StringBuilder xml = new StringBuilder();
                // The XML must be built after ValidateModel, because it reads the normalized
                // Amount and Price values.
                this.BuildXML(products, xml);

                //插入
                DAL.Insert(model, xml.ToString());

                // The supplier and fee relations, approvers, log entry and messages all key on
                // model.ID, so they rely on DAL.Insert having filled it in. The final
                // model.ID.Value calls throw if it is still null.
                BasicObjectManagerDAL basicObjectManagerDAL = new BasicObjectManagerDAL();
                //供应商关联
                if (!string.IsNullOrWhiteSpace(model.SupplierTypeID))
                {
                    basicObjectManagerDAL.InsertCoObjectRelation(CoObjectDirection.AToB,
                        CrmBizObjectType.OfficeProductStorageInBill,
                        model.ID.ToString(),
                        CrmBizObjectType.Supplier,
                        model.SupplierTypeID);
                }
                //费用关联
                if (cofees != null && cofees.Count > 0)
                {
                    // Writes one A-to-B relation row per fee entry, in list order. Entries are not
                    // checked here for duplicates or blanks.
                    foreach (string item in cofees)
                    {
                        basicObjectManagerDAL.InsertCoObjectRelation(CoObjectDirection.AToB,
                            CrmBizObjectType.OfficeProductStorageInBill,
                            model.ID.ToString(),
                            CrmBizObjectType.Fee, item);
                    }
                }
                //审批人
                new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageInBill, model.ID.ToString()).Save(checkors, signPersons);

                //记录日志
                LogInfoManager.Singleton.AddLog(LogAction.Create, CrmBizObjectType.OfficeProductStorageInBill, string.Format("创建主题为：『{0}』标识为：『{1}』的办公用品入库。", model.Subject, model.ID));

                //发送消息提示
                this.SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, currentUserTypeID, currentUserName);

                //返回id
                return model.ID.Value;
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
        /// 修改办公用品入库
        /// </summary>
        /// <param name="model">办公用品入库实体</param>
        /// <param name="products">办公用品入库物品</param>
        /// <param name="checkors">办公用品入库的审批者</param>
        /// <param name="signPersons">办公用品入库的签收者</param>
        /// <param name="cofees">办公用品入库的费用</param>
        public void Edit(
            OfficeProductStorageInBillInfo model, 
            List<ProductSelectInfo> products, 
            List<string> checkors, 
            List<string> signPersons,
            List<string> cofees,
            string currentUserTypeID,
            string currentUserName
        )
        {
            // Edit follows Add's pipeline without the trial limit, and it must reconcile existing
            // links. The supplier link is replaced only when the supplier ID changed, while fee
            // links are always wiped and rewritten.
            try
            {
                //处理入参
                this.ValidateModel(model, products);

                //产品xml
                StringBuilder xml = new StringBuilder();
                //办公用品入库前一个状态实体
                OfficeProductStorageInBillInfo previousBill = this.GetBillInfo(model.ID.Value);
                // previousBill is read before DAL.Update, so it still holds the stored supplier
                // ID. Reading it after the update could return the new value and hide the change.
                // An unknown bill ID makes GetBillInfo throw here, before any write is made.
                this.BuildXML(products, xml);
                
                //修改
                DAL.Update(model, xml.ToString());

                // Supplier IDs are compared as plain strings, so an unchanged ID leaves the
                // supplier relation untouched. A change from "S1" to "S2" deletes the S1 link and
                // inserts an S2 link.
                BasicObjectManagerDAL basicObjectManagerDAL = new BasicObjectManagerDAL();
                //供应商关联
                if (previousBill.SupplierTypeID != model.SupplierTypeID)
                {
                    //如果不一样，需要先删除原来的
                    basicObjectManagerDAL.DeleteSingleCoObjectRelation(CrmBizObjectType.OfficeProductStorageInBill,
                        model.ID.ToString(),
                        CrmBizObjectType.Supplier,
                        previousBill.SupplierTypeID,
                        CoObjectDirection.AToB);

                    // When the new supplier is blank, the old link is removed and none is added,
                    // which leaves the bill with no supplier.
                    if (!string.IsNullOrWhiteSpace(model.SupplierTypeID))
                    {
                        basicObjectManagerDAL.InsertCoObjectRelation(
                            CoObjectDirection.AToB,
                            CrmBizObjectType.OfficeProductStorageInBill,
                            model.ID.ToString(),
                            CrmBizObjectType.Supplier,
                            model.SupplierTypeID);
                    }
                }
                //费用关联
                basicObjectManagerDAL.DeleteBatchCoObjectRelation(CrmBizObjectType.OfficeProductStorageInBill,
                            model.ID.ToString(),
                            CrmBizObjectType.Fee,
                            CoObjectDirection.AToB);
                // All fee links were deleted just above, so a null or empty list clears every fee
                // from the bill. A list of two fee IDs leaves links to those two fees only.
                if (cofees != null && cofees.Count > 0)
                {
                    foreach (string item in cofees)
                    {
                        basicObjectManagerDAL.InsertCoObjectRelation(
                            CoObjectDirection.AToB,
                            CrmBizObjectType.OfficeProductStorageInBill,
                            model.ID.ToString(),
                            CrmBizObjectType.Fee,
                            item);
                    }
                }
                //审批人
                new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageInBill, model.ID.ToString()).Save(checkors, signPersons);

                //记录日志
                LogInfoManager.Singleton.AddLog(LogAction.Create, CrmBizObjectType.OfficeProductStorageInBill, string.Format("修改主题为：『{0}』标识为：『{1}』的办公用品入库。", model.Subject, model.ID));

                //发送消息提示
                this.SendCheckAndSignMsg(model.ID.Value, checkors, signPersons, currentUserTypeID, currentUserName);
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
        /// 发送提示信息
        /// </summary>
        /// <param name="billid">办公用品入库id</param>
        /// <param name="checkors">办公用品入库的审批者</param>
        /// <param name="signPersons">办公用品入库的签收者</param>
        public void SendCheckAndSignMsg(
            int billid,
            List<string> checkors,
            List<string> signPersons,
            string currentUserTypeID,
            string currentUserName
        )
        {
            try
            {
                // The bill is reloaded so that the texts use the stored subject, creator and hand
                // person rather than the caller's model. An unknown ID throws from GetBillInfo
                // before any old message is removed.
                OfficeProductStorageInBillInfo billInfo = this.GetBillInfo(billid);
                // Earlier notices for this bill are removed first, so calling this again after
                // Edit replaces the old prompts instead of adding to them.
                MessageManager manager = new MessageManager();
                //清除之前的消息
                manager.Remove(MessageSourceType.OfficeProductStorageInBill, billInfo.ID.ToString());
                StringBuilder sb = new StringBuilder();
                // One message object is reused for all three notices. Only Content changes between
                // sends; the sender, source and BeginSendTime set here stay the same.
                CrmImMessageInfo msg = new CrmImMessageInfo()
                {
                    MsgType = MessageType.Normal,
                    SenderName = currentUserName,
                    SenderTypeID = currentUserTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.OfficeProductStorageInBill,
                    SourceTypeID = billInfo.ID.ToString()
                };

                //发送审批消息
                if (checkors != null && checkors.Count > 0)
                {
                    // The text parts are joined without separators: the subject, the submitter
                    // name, the current time as yyyy-MM-dd HH:mm:ss, and then a RESLINK token
                    // carrying a label, the bill ID and the numeric CrmBizObjectType value.
                    sb.AppendFormat("请审批办公用品入库：【入库主题】{0}", billInfo.Subject);
                    sb.AppendFormat("【提交人】{0}", currentUserName);
                    sb.AppendFormat("【提交时间】{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", billInfo.ID, (int)CrmBizObjectType.OfficeProductStorageInBill);

                    msg.Content = sb.ToString();
                    
                    // All approvers get the same text in one call. Every send in this class passes
                    // false for the last two flags.
                    manager.SendWithoutException(msg, checkors, false, false);
                }

                //发送签收消息
                if (signPersons != null && signPersons.Count > 0)
                {
                    // Clear is needed because the builder still holds the approval text. Without
                    // it, signers would get the approval and sign texts run together.
                    sb.Clear();
                    sb.AppendFormat("请签收办公用品入库：【入库主题】{0}", billInfo.Subject);
                    sb.AppendFormat("【提交人】{0}", currentUserName);
                    sb.AppendFormat("【提交时间】{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", billInfo.ID, (int)CrmBizObjectType.OfficeProductStorageInBill);

                    msg.Content = sb.ToString();
                    manager.SendWithoutException(msg, signPersons, false, false);
                }

                //经手人指定
                if (!string.IsNullOrWhiteSpace(billInfo.HandPersonTypeID) && billInfo.HandPersonTypeID != billInfo.CreatorTypeID)
                {
                    // This goes out only when a hand person is set and differs from the creator.
                    // It reads stored bill data, so it is sent on every Add and Edit, not only
                    // when the hand person changes.
                    msg.Content = string.Format("“{0}”将办公用品入库“{1}”的经手人指定为您。『[RESLINK:查看详情|{2}|{3}]』", currentUserName, billInfo.Subject, billInfo.ID, (int)CrmBizObjectType.OfficeProductStorageInBill);
                    manager.SendWithoutException(msg, new List<string>() { billInfo.HandPersonTypeID }, false, false);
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
        /// 批量删除办公用品入库
        /// </summary>
        /// <param name="billids">办公用品入库ID集合</param>
        public void Remove(IEnumerable<int> billids)
        {
            try
            {
                // billids is enumerated several times: in Count here, in DAL.Delete, in the loop
                // and in the Select below. A lazily computed sequence is therefore re-run on each
                // pass, so pass a list or array. Null or empty input throws ArgumentNullException,
                // which the final catch logs and rethrows as ProgramException.
                if (billids != null && billids.Count() > 0)
                {
                    // The bill rows are deleted first, and then each ID's relations, messages and
                    // comments are cleared one at a time. An exception partway through stops the
                    // loop, so later IDs keep their links, messages and comments.
                    DAL.Delete(billids);
                    BasicObjectManagerDAL basicObjectManagerDAL = new BasicObjectManagerDAL();
                    MessageManager manager = new MessageManager();
                    CommentManager commentManager = new CommentManager();
                    // This relation delete is called without a target object type, unlike the
                    // fee-only delete in Edit. The approver and signer cleanup after the loop
                    // takes all IDs at once, which is why that CheckAndSignManager gets an empty
                    // ID.
                    foreach (var item in billids)
                    {
                        //删除所有的
                        basicObjectManagerDAL.DeleteBatchCoObjectRelation(CoObjectDirection.AToB, CrmBizObjectType.OfficeProductStorageInBill, item.ToString());
                        //清除提示
                        manager.Remove(MessageSourceType.OfficeProductStorageInBill, item.ToString());
                        //清除批注
                        commentManager.Remove(CrmBizObjectType.OfficeProductStorageInBill, item.ToString());
                    }
                    //清除审批人&签收人
                    new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageInBill, "").RemoveAll(
                        billids.Select(id => id.ToString())
                    );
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取办公用品入库物品
        /// </summary>
        /// <param name="billid">办公用品入库ID</param>
        /// <returns>办公用品入库物品</returns>
        public List<ProductSelectInfo> GetProductList(int billid)
        {
            try
            {
                List<ProductSelectInfo> products = new List<ProductSelectInfo>();
                // Each row becomes one ProductSelectInfo through its DataRow constructor, in the
                // order the DAL returns the rows. A bill with no lines yields an empty list, not
                // null.
                DataTable dt = DAL.SelectProductList(billid);
                foreach (DataRow row in dt.Rows)
                {
                    products.Add(new ProductSelectInfo(row));
                }
                return products;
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
        /// 获取办公用品入库列表
        /// </summary>
        /// <param name="range">选择范围</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>办公用品入库列表</returns>
        public ListAndTotalCount<OfficeProductStorageInBillInfo> GetBillList(ListDataRange range, OfficeProductStorageInBillFilter filter)
        {
            try
            {
                // The DAL call must come first, because the total is then read from
                // filter.TotalCount, so SelectBillList is expected to set that property on the
                // filter.
                DataTable dt = DAL.SelectBillList(range, filter);
                ListAndTotalCount<OfficeProductStorageInBillInfo> infos = new ListAndTotalCount<OfficeProductStorageInBillInfo>();
                infos.TotalCount = filter.TotalCount;
                // When the total is zero or less, any returned rows are ignored and an empty list
                // comes back together with that total.
                if (infos.TotalCount > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        infos.List.Add(new OfficeProductStorageInBillInfo(row));
                    }
                }
                return infos;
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
        ///  获取办公用品入库
        /// </summary>
        /// <param name="billid">办公用品入库编号</param>
        /// <returns>办公用品入库</returns>
        public OfficeProductStorageInBillInfo GetBillInfo(int billid)
        {
            try
            {
                // A missing row raises a BusinessException instead of returning null, so callers
                // can use the result directly. Edit, SendCheckAndSignMsg and all the message hooks
                // rely on this.
                var row = DAL.SelectSingle(billid);
                if (row == null) { throw new BusinessException(UILang.OA.OfficeProductStorageInBill_NotFind); }

                return new OfficeProductStorageInBillInfo(row);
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
  
        #region 审批相关
        /// <summary>
        /// 全批审批通过之后办公用品入库（审批设计器调用）
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        public void AllCheckPassedAfter(System.Data.Common.DbTransaction tran, string typeID, string currentUserTypeID)
        {
            try
            {
                // A blank ID throws ArgumentNullException, which is logged and rethrown as
                // ProgramException. A non-numeric ID is ignored and posts nothing. The transaction
                // from the approval caller is handed on, so the posting runs inside it.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int billId = 0;
                    if (int.TryParse(typeID, out billId))
                    {
                        // The bill is posted as OfficeProductBillType.Register by a storage
                        // manager built for the approving user.
                        new OfficeProductStorageManager(currentUserTypeID).Posting(tran,OfficeProductBillType.Register, billId);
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
        /// 更新审批状态（审批设计器调用）
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(System.Data.Common.DbTransaction tran, string typeID, CheckStateType state)
        {
            try
            {
                // This uses the same ID rules as AllCheckPassedAfter: a blank ID throws, and a
                // non-numeric ID does nothing.
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int billId = 0;
                    if (int.TryParse(typeID, out billId))
                    {
                        // The state is written inside the caller's transaction. No log entry or
                        // message is produced here.
                        DAL.UpdateCheckState(tran, billId, state);

                        //不需要记录日志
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
        /// 审批后发送消息（审批设计器调用）
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        /// <param name="comment"></param>
        /// <param name="currentUserTypeID"></param>
        public void CheckAfterSendMsg(string typeID, CheckActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeID))
                {
                    int billId = 0;
                    if (int.TryParse(typeID, out billId))
                    {
                        OfficeProductStorageInBillInfo info = GetBillInfo(billId);
                        CrmImMessageInfo msg = new CrmImMessageInfo()
                        {
                            MsgType = MessageType.Normal,
                            SenderName = currentUserName,
                            SenderTypeID = currentUserTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.OfficeProductStorageInBill,
                            SourceTypeID = typeID
                        };

                        // The text starts with the sender's name, and a phrase is added according
                        // to the action. Agree and Refuse add the subject and, if one was given,
                        // the comment. Checking adds text only when there is a comment. For Refuse
                        // with subject "Pens" and comment "no", the phrase is
                        // 已否决主题为【Pens】的办公用品入库，并添加批注【no】。 followed by the link token. Any other
                        // action, or Checking without a comment, sends just the name and the link.
                        StringBuilder sb = new StringBuilder(512);

                        sb.Append(currentUserName);
                        if (state == CheckActionType.Agree)
                        {
                            sb.AppendFormat("已同意主题为【{0}】的办公用品入库{1}。", info.Subject, string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Refuse)
                        {
                            sb.AppendFormat("已否决主题为【{0}】的办公用品入库{1}。", info.Subject, string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                        }
                        else if (state == CheckActionType.Checking && !string.IsNullOrWhiteSpace(comment))
                        {
                            sb.AppendFormat("为主题为【{0}】的办公用品入库添加了审批批注【{1}】。", info.Subject, comment);
                        }
                        sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", info.ID, (int)CrmBizObjectType.OfficeProductStorageInBill);

                        msg.Content = sb.ToString();

                        // The recipients are the creator plus the hand person when one is set and
                        // differs, so the creator is not listed twice. Approvers are not notified
                        // by this method.
                        List<string> ids = new List<string>() { info.CreatorTypeID };
                        if(!string.IsNullOrWhiteSpace(info.HandPersonTypeID) && info.HandPersonTypeID != info.CreatorTypeID)
                        {
                            ids.Add(info.HandPersonTypeID);
                        }
                        new MessageManager().SendWithoutException(msg, ids, false, false);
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
        /// 审批全批通过后发送消息（审批设计器调用）
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllCheckPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            // Unlike the other hooks, this method has no catch. A blank ID's ArgumentNullException
            // reaches the caller unwrapped and unlogged, while errors from GetBillInfo arrive
            // already logged and wrapped by that method.
            if (!string.IsNullOrWhiteSpace(typeID))
            {
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    OfficeProductStorageInBillInfo info = GetBillInfo(billId);
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Normal,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageInBill,
                        SourceTypeID = typeID,
                        Content = string.Format("主题为【{0}】的办公入库已全部审批通过。『[RESLINK:查看详情|{1}|{2}]』", info.Subject, info.ID, (int)CrmBizObjectType.OfficeProductStorageInBill)
                    };

                    List<string> ids = new List<string>() { info.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(info.HandPersonTypeID) && info.HandPersonTypeID != info.CreatorTypeID)
                    {
                        ids.Add(info.HandPersonTypeID);
                    }
                    new MessageManager().SendWithoutException(msg, ids , false, false);
                }
            }
            else
            {
                throw new ArgumentNullException("typeID");
            }
        }
        #endregion

        #region 签收
        /// <summary>
        /// 全批签收通过之后办公用品入库（签收设计器调用）
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="typeID"></param>
        public void AllSignPassedAfter(System.Data.Common.DbTransaction tran, string typeID, string currentUserTypeID)
        {

        }

        /// <summary>
        /// 签收后发送消息（签收设计器调用）
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="state"></param>
        /// <param name="currentUserTypeID"></param>
        public void SignAfterSendMsg(string typeID, SignActionType state, string comment, string currentUserTypeID, string currentUserName)
        {
            try
            {
                // There is no blank check here, because int.TryParse returns false for null or
                // blank input. Such an ID sends nothing and throws nothing.
                int billId = 0;
                if (int.TryParse(typeID, out billId))
                {
                    OfficeProductStorageInBillInfo info = GetBillInfo(billId);

                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Normal,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageInBill,
                        SourceTypeID = typeID
                    };

                    StringBuilder sb = new StringBuilder();

                    sb.Append(currentUserName);
                    // Signed produces the sign-off text with an optional comment. Any other action
                    // adds a comment phrase only when a comment exists; otherwise the message
                    // holds only the name and the link.
                    if (state == SignActionType.Signed)
                    {
                        sb.AppendFormat("已签收了主题为【{0}】的办公用品入库{1}。", info.Subject, string.IsNullOrWhiteSpace(comment) ? "" : string.Format("，并添加批注【{0}】", comment));
                    }
                    else if (!string.IsNullOrWhiteSpace(comment))
                    {
                        sb.AppendFormat("为主题为【{0}】的办公用品入库添加了签收批注【{1}】。", info.Subject, comment);
                    }
                    sb.AppendFormat("『[RESLINK:查看详情|{0}|{1}]』", info.ID, (int)CrmBizObjectType.OfficeProductStorageInBill);

                    msg.Content = sb.ToString();

                    List<string> ids = new List<string>() { info.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(info.HandPersonTypeID) && info.HandPersonTypeID != info.CreatorTypeID)
                    {
                        ids.Add(info.HandPersonTypeID);
                    }
                    new MessageManager().SendWithoutException(msg, ids, false, false);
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
        /// 签收全批通过后发送消息
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="currentUserTypeID"></param>
        public void AllSignPassedAfterSendMsg(string typeID, string currentUserTypeID, string currentUserName)
        {
            try
            {
                int billId = 0;
                // As in SignAfterSendMsg, a null, blank or non-numeric ID is skipped without
                // error.
                if (int.TryParse(typeID, out billId))
                {
                    OfficeProductStorageInBillInfo info = GetBillInfo(billId);
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Normal,
                        SenderName = currentUserName,
                        SenderTypeID = currentUserTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageInBill,
                        SourceTypeID = typeID,
                        Content = string.Format("主题为【{0}】的办公用品入库已全部签收通过。『[RESLINK:查看详情|{1}|{2}]』", info.Subject, info.ID, (int)CrmBizObjectType.OfficeProductStorageInBill)
                    };

                    List<string> ids = new List<string>() { info.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(info.HandPersonTypeID) && info.HandPersonTypeID != info.CreatorTypeID)
                    {
                        ids.Add(info.HandPersonTypeID);
                    }
                    new MessageManager().SendWithoutException(msg, ids, false, false);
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
        #endregion

        #region IComment 成员
        public void AfterAddComnentSendMsg(string cobjectId, string commentContent, string creatorTypeID, string creatorName)
        {
            try
            {
                int instanceId = 0;
                // A non-numeric object ID sends nothing.
                if (int.TryParse(cobjectId, out instanceId))
                {
                    OfficeProductStorageInBillInfo bill = GetBillInfo(instanceId);

                    // In the content, Replace looks for the literal four characters backslash, r,
                    // backslash, n (the C# string "\\r\\n"), not a real line break, and turns each
                    // match into <br/>. A null commentContent throws at this point and is rethrown
                    // as ProgramException.
                    CrmImMessageInfo msg = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Normal,
                        SenderName = creatorName,
                        SenderTypeID = creatorTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.OfficeProductStorageInBill,
                        SourceTypeID = cobjectId,
                        Content = string.Format("{0}为主题为【{1}】的办公用品入库添加了新的批注【{2}】。『[RESLINK:查看详情|{3}|{4}]』", creatorName, bill.Subject, commentContent.Replace("\\r\\n", "<br/>"), bill.ID, (int)CrmBizObjectType.OfficeProductStorageInBill)
                    };

                    // The recipients start with the creator, then the hand person if distinct, and
                    // then every approver and signer who is neither of those. Someone on both the
                    // approver and signer lists appears twice in ids.
                    List<string> ids = new List<string>() { bill.CreatorTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.HandPersonTypeID) && bill.HandPersonTypeID != bill.CreatorTypeID)
                    {
                        ids.Add(bill.HandPersonTypeID);
                    }
                    // A null result and null or empty approver and signer lists are all skipped.
                    // In those cases only the creator and the hand person receive the comment
                    // notice.
                    CoCheckAndSignList persons = new CheckAndSignManager(CrmBizObjectType.OfficeProductStorageInBill, instanceId.ToString()).GetEmployeeList();
                    if (persons != null)
                    {
                        if (persons.CoCheckList != null && persons.CoCheckList.Count > 0)
                        {
                            ids.AddRange(persons.CoCheckList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.HandPersonTypeID).Select(item => item.EmplyeeTypeID));
                        }
                        if (persons.CoSignList != null && persons.CoSignList.Count > 0)
                        {
                            ids.AddRange(persons.CoSignList.Where(item => item.EmplyeeTypeID != bill.CreatorTypeID && item.EmplyeeTypeID != bill.HandPersonTypeID).Select(item => item.EmplyeeTypeID));
                        }
                    }
                    // Everyone collected in ids receives the same message in a single call.
                    new MessageManager().SendWithoutException(msg, ids, false, false);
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
        #endregion
        #endregion
    }
}
