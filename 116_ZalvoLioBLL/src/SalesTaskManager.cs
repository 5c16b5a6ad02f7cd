/*
 * Business layer for sales follow-up records (SalesTask) and sales targets. It calls
 * SalesTaskManagerDAL and turns the DataTables that come back into model objects, and it adds
 * defaults, audit log entries and in-app messages around writes. Queries are filtered by
 * CurrentUserInfo.TypeID, and new or edited rows are stamped with it. List methods return
 * ListAndTotalCount, taking the total from an out parameter, a RecordCount column or the row
 * count, depending on the method. SalesTaskOperation is the main write path. It saves the record,
 * then its status-detail row, object relations, products and related employees, and last it sends
 * messages to the executor and signers. Most public methods rethrow CrmCustomException unchanged
 * and log and wrap any other exception as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using System.Configuration;
using ZalvoLio.DAL;
using System.Collections;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;
using System.Web;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
namespace ZalvoLio.BLL
{
    /// <summary>
    /// Stateless apart from the DAL field, so one instance can serve several calls. The current
    /// user always comes from CurrentUserInfo, never from a parameter, so results and audit stamps
    /// depend on who is calling.
    /// </summary>
    public class SalesTaskManager : CrmBllBase
    {

        /// <summary>
        /// Shared data-access object created once in the constructor. Some methods create a fresh
        /// SalesTaskManagerDAL for a single call instead, and both reach the same data.
        /// </summary>
        private SalesTaskManagerDAL DAL;
        #region 构造函数
        /// <summary>
        /// The only constructor, so DAL is never null once the object exists.
        /// </summary>
        public SalesTaskManager()
        {
            DAL = new SalesTaskManagerDAL();
        }
        #endregion



        #region 获取销售跟单列表
        /// <summary>
        /// 获取销售跟单列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<SalesTaskInfo> GetCoSalesTaskList(SalesTaskFilter filter, int pageIndex, int pageSize)
        {
            // The total comes from the DAL's out parameter, not from a column. Unlike the other
            // methods, this one has no separate CrmCustomException branch, so every failure,
            // business errors included, is logged and rewrapped as ProgramException.
            int recordCount;
            DataTable dt;

            try
            {
                // recordCount is the DAL's full match count for the filter, independent of
                // pageIndex and pageSize, so a pager can show the whole size while List holds one
                // page.
                dt = DAL.SelectCoSalesTaskList(filter, pageIndex, pageSize, out recordCount);

                ListAndTotalCount<SalesTaskInfo> result = new ListAndTotalCount<SalesTaskInfo>();
                result.List = new List<SalesTaskInfo>();
                result.TotalCount = recordCount;
                foreach (DataRow dr in dt.Rows)
                {
                    result.List.Add(new SalesTaskInfo(dr));
                }

                return result;
            }
            catch (Exception e)
            {
                // Writes the generic unknown-error text plus the full exception (type, message,
                // stack) to the log. Only e.Message is passed on to the caller, so the stack trace
                // survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取销售跟单风格列表
        /// <summary>
        /// 获取销售跟单风格列表
        /// </summary>
        /// <returns></returns>
        public List<SalesTaskStyleInfo> GetSalesTaskStyleList()
        {
            // Styles are looked up for the current user's TypeID, so different users may see
            // different style lists. Returns an empty list when the DAL gives no rows.
            DataTable dt;
            List<SalesTaskStyleInfo> salesTaskStyleList;

            try
            {
                dt = new SalesTaskManagerDAL().SelectSalesTaskStyle(CurrentUserInfo.TypeID);
                salesTaskStyleList = new List<SalesTaskStyleInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    salesTaskStyleList.Add(new SalesTaskStyleInfo(dr));
                }

                return salesTaskStyleList;
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, and it stops business exceptions
                // from reaching the generic handler below, which would log them as unknown errors.
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        /// <summary>
        /// Main paged list. pageIndex and pageSize shape the page, and returnAll is passed straight
        /// to the DAL, which decides what it means. The filter object is changed in place, so the
        /// caller sees the normalized style and the forced employee id afterwards.
        /// </summary>
        public ListAndTotalCount<SalesTaskInfo> GetSalesTaskList(SalesTaskFilter filter, int pageIndex, int pageSize, int returnAll)
        {

            DataTable dt;
            List<SalesTaskInfo> list;
            ListAndTotalCount<SalesTaskInfo> result;

            try
            {
                // Turns a null ChvStyle into an empty string so the DAL always gets a non-null
                // value. A non-empty value passes through unchanged.
                filter.ChvStyle = !string.IsNullOrEmpty(filter.ChvStyle) ? filter.ChvStyle : string.Empty;
                // Always overwritten with the current user's id, so any ChvEmployeeTypeID the
                // caller set, for example from deserialized JSON, is ignored.
                filter.ChvEmployeeTypeID = CurrentUserInfo.TypeID;
                // The final false asks for the normal row list. GetSalesTask_ColTotal calls the
                // same DAL method with true to get column totals.
                dt = DAL.SelectSalesTaskList(filter, pageIndex, pageSize, returnAll, false);

                list = new List<SalesTaskInfo>();

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(dr));
                }

                // Every row carries the same RecordCount, so the first row gives the total.
                // Example: a 20-row page whose rows all say RecordCount 135 gives TotalCount 135.
                // With no rows, or no RecordCount column, the total is 0.
                result = new ListAndTotalCount<SalesTaskInfo>()
                {
                    TotalCount = dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };



                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// Same filter normalization as GetSalesTaskList, but the DAL is asked for column totals.
        /// The raw DataTable is returned without mapping.
        /// </summary>
        public DataTable GetSalesTaskList_ColTotal(SalesTaskFilter filter)
        {
            try
            {
                filter.ChvStyle = !string.IsNullOrEmpty(filter.ChvStyle) ? filter.ChvStyle : string.Empty;
                filter.ChvEmployeeTypeID = CurrentUserInfo.TypeID;
                // The paging arguments are zeros because totals cover the whole filtered set. The
                // last argument, true, switches the DAL into totals mode.
                DataTable dt = DAL.SelectSalesTaskList(filter, 0, 0, 0, true);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 跟单操作
        /// <summary>
        /// 跟单操作
        /// </summary>
        /// <param name="salesTask"></param>
        /// <param name="opaction"></param>
        public void SalesTaskOperation(string opaction, SalesTaskInfo salesTask, List<ProductSelectInfo> selProducts, CrmBizObjectType? crmObjectA, string strObjectATypeId, string coObjectOP, RelationInfo relation, out string typeId)
        {
            #region 判断试用版限制
            // Runs before the try block, so the trial-limit BusinessException is neither logged
            // nor wrapped. In a trial build, once the DAL's count reaches 100, both add and edit
            // are refused, because the check does not look at opaction.
            if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer && DAL.SelectSalesTaskTotal() >= 100)
            {
                throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "跟单", 100));
            }
            #endregion

            // The out parameter has to be assigned on every path. It stays empty unless opaction
            // is "add" or "edit", and then the message block below still runs with an empty
            // SourceTypeID.
            typeId = string.Empty;
            // A null LastMoney becomes 0 before either branch, so the first detail row on add
            // records 0 rather than null.
            salesTask.LastMoney = salesTask.LastMoney == null ? 0 : salesTask.LastMoney;
            // An empty Department falls back to the literal code "001". The same default is used
            // in GetSalesTargetList and GetSalesTaskQuickQueryList.
            salesTask.Department = !string.IsNullOrEmpty(salesTask.Department) ? salesTask.Department : "001";

            try
            {
                // Classification1 is required on both add and edit. The resulting
                // BusinessException is caught by whichever catch clause matches its type.
                if (salesTask.Classification1 == null)
                {
                    throw new BusinessException("跟单状态不能为空。");
                }

                if (opaction == "add")
                {
                    salesTask.CreatorTypeID = CurrentUserInfo.TypeID;

                    // StatusID.Value throws when StatusID is null, and that error reaches the
                    // generic handler. The result is the current time only when the status is the
                    // highest level of the chosen Style; any other status gets the placeholder
                    // date.
                    salesTask.CompleteDate = GetSaleCompleteDate(salesTask.Style, salesTask.StatusID.Value);

                    // The DAL returns the new record's TypeID through typeId, and every step below
                    // links to the record through that id.
                    DAL.InsertSalesTask(salesTask, out typeId);

                    #region 日志记录
                    // Must come after the insert, because GetLogDescriptionBy reloads the saved
                    // row through GetSalesTaskDetail, which throws when no row exists.
                    LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.SalesTask, GetLogDescriptionBy(typeId));
                    #endregion

                    #region 增加首跟单状态
                    // Writes the first status-history row for the new record. Type 0 marks it as
                    // the initial entry, while SalesTaskProcessNoteAdd writes Type 1 on later
                    // level changes. Sum carries the already defaulted LastMoney.
                    SalesTaskDetailInfo std = new SalesTaskDetailInfo();
                    std.SalesTaskTypeID = typeId;
                    std.Date = DateTime.Now;
                    std.StatusID = salesTask.StatusID;
                    std.Sum = salesTask.LastMoney;
                    std.Type = 0;
                    std.CreatorTypeID = CurrentUserInfo.TypeID;
                    std.Description = string.Empty;
                    DAL.InsertSalesTaskDetail(std);
                    #endregion
                    #region 增加跟单对象关联
                    BasicObjectManagerDAL bomDAL = new BasicObjectManagerDAL();
                    // The customer link is always created, even when InterunitTypeID is empty. The
                    // optional second relation below skips an Interunit object so the customer is
                    // not linked twice.
                    bomDAL.InsertCoObjectRelation(CoObjectDirection.ClueSale, CrmBizObjectType.Interunit, salesTask.InterunitTypeID, CrmBizObjectType.SalesTask, typeId, 0, "", "");
                    // A second relation is added only when a source object type and id are given
                    // and the source is not a customer. coObjectOP is stored only on this second
                    // relation.
                    if (crmObjectA != null && !string.IsNullOrEmpty(strObjectATypeId) && crmObjectA.Value != CrmBizObjectType.Interunit)
                    {
                        bomDAL.InsertCoObjectRelation(CoObjectDirection.ClueSale, crmObjectA.Value, strObjectATypeId, CrmBizObjectType.SalesTask, typeId, 0, "", coObjectOP);
                    }
                    #endregion

                    #region 添加产品信息
                    if (selProducts != null && selProducts.Count > 0)
                    {
                        ProductManagerDAL productManagerDAL = new ProductManagerDAL();
                        foreach (var seleProduct in selProducts)
                        {
                            // Null quantities, prices, totals and discounts become 0 on the
                            // caller's own product objects before each insert, so the caller sees
                            // the zeroed values afterwards.
                            seleProduct.Amount = seleProduct.Amount == null ? 0 : seleProduct.Amount;
                            seleProduct.Price = seleProduct.Price == null ? 0 : seleProduct.Price;
                            seleProduct.TotalPrice = seleProduct.TotalPrice == null ? 0 : seleProduct.TotalPrice;
                            seleProduct.Discount = seleProduct.Discount == null ? 0 : seleProduct.Discount;
                            productManagerDAL.InsertProduct(typeId, seleProduct, CrmBizObjectType.SalesTask);
                        }
                    }
                    #endregion
                    #region 销售跟单关联人

                    // opaction null makes SalesTaskRelationObject first delete every related
                    // employee of the record and then insert those listed in relation.Signed.
                    SalesTaskRelationObject(relation, typeId, null);
                    #endregion
                }


                else if (opaction == "edit")
                {
                    // The current customer id is read before the update so the change check below
                    // compares the stored value with the new one. After UpdateSalesTask the stored
                    // value would already match.
                    string salesTaskInterunitTypeId = DAL.getSalesTaskInterunit(salesTask.TypeID);

                    // The three-argument overload keeps the stored completion date when the status
                    // is final (or uses the current time if none is set), and returns the fixed
                    // placeholder date otherwise.
                    salesTask.CompleteDate = GetSaleCompleteDate(salesTask.Style, salesTask.StatusID.Value, salesTask.TypeID);

                    salesTask.ModifyTypeID = CurrentUserInfo.TypeID;

                    // Keeps the stored creator when the caller sends a blank CreatorTypeID, so an
                    // edit form without that field does not clear it.
                    salesTask.CreatorTypeID = !string.IsNullOrWhiteSpace(salesTask.CreatorTypeID) ? salesTask.CreatorTypeID : GetSalesTaskDetail(salesTask.TypeID).CreatorTypeID;

                    //销售跟单修改
                    DAL.UpdateSalesTask(salesTask);

                    #region 日志记录
                    LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.SalesTask, GetLogDescriptionBy(salesTask.TypeID));
                    #endregion

                    #region 跟单对象关联
                    //编辑时客户改变（删除关联，新增关联）
                    if (salesTaskInterunitTypeId != salesTask.InterunitTypeID)
                    {
                        // Only when the customer changed: the old customer relation is deleted and
                        // a new one inserted. Relations to other source objects created on add are
                        // left alone.
                        BasicObjectManagerDAL bomDAL = new BasicObjectManagerDAL();
                        bomDAL.DeleteSingleCoObjectRelation(CrmBizObjectType.SalesTask, salesTask.TypeID, CrmBizObjectType.Interunit, salesTaskInterunitTypeId, CoObjectDirection.ClueSale);
                        bomDAL.InsertCoObjectRelation(CoObjectDirection.ClueSale, CrmBizObjectType.Interunit, salesTask.InterunitTypeID, CrmBizObjectType.SalesTask, salesTask.TypeID, 0, "", "");
                    }
                    #endregion

                    #region 添加产品信息
                    //删除关联产品信息
                    ProductManagerDAL productManagerDAL = new ProductManagerDAL();
                    // Products are replaced as a whole. Every stored product row is deleted first,
                    // so an empty or null selProducts list leaves the record with no products.
                    productManagerDAL.DeleteProduct(salesTask.TypeID, CrmBizObjectType.SalesTask);

                    if (selProducts != null && selProducts.Count > 0)
                    {
                        foreach (var seleProduct in selProducts)
                        {
                            seleProduct.Amount = seleProduct.Amount == null ? 0 : seleProduct.Amount;
                            seleProduct.Price = seleProduct.Price == null ? 0 : seleProduct.Price;
                            seleProduct.TotalPrice = seleProduct.TotalPrice == null ? 0 : seleProduct.TotalPrice;
                            seleProduct.Discount = seleProduct.Discount == null ? 0 : seleProduct.Discount;
                            productManagerDAL.InsertProduct(salesTask.TypeID, seleProduct, CrmBizObjectType.SalesTask);
                        }
                    }
                    #endregion
                    #region 销售跟单关联人
                    // As on add, this clears and rewrites the related-employee list. A null
                    // relation or an empty Signed value leaves the record with no related
                    // employees.
                    SalesTaskRelationObject(relation, salesTask.TypeID, null);
                    #endregion
                    // On edit the out parameter and the message source id come from the edited
                    // record.
                    typeId = salesTask.TypeID;
                    // Deletes earlier executor notifications for this record before new ones are
                    // sent below, so recipients keep at most the latest one of this source type.
                    new BLL.MessageManager().Remove(MessageSourceType.SalesLeadExcutorInSalesTask, typeId);
                }
                #region 发送消息
                // One message object and one recipient list are shared by the executor notice and
                // the signer notice, and both are created only when at least one of the two will
                // be sent.
                CrmImMessageInfo msg = null;
                MessageManager msgMgr = null;
                List<string> recvrs = null;
                if (!String.IsNullOrEmpty(salesTask.ExcutorTypeID) || !string.IsNullOrEmpty(relation.Signed))
                {
                    msg = new CrmImMessageInfo();
                    msgMgr = new MessageManager();
                    recvrs = new List<string>();
                    msg.MsgType = MessageType.Info;
                    msg.SenderName = "管理员";
                    msg.SenderTypeID = ConstDefined.AdminTypeID;
                    msg.BeginSendTime = DateTime.Now;
                    msg.IsRead = false;
                    msg.SourceType = MessageSourceType.SalesLeadExcutorInSalesTask;
                    msg.SourceTypeID = typeId;

                }
                if (!string.IsNullOrEmpty(salesTask.ExcutorTypeID))
                {

                    // The current user is never messaged about their own action. Example: if the
                    // current user is also the executor, recvrs stays empty and the first message
                    // is skipped.
                    if (CurrentUserInfo.TypeID != salesTask.ExcutorTypeID)
                        recvrs.Add(salesTask.ExcutorTypeID);
                    if (recvrs != null && recvrs.Count > 0)
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append("新建销售跟单通知：系统中新建了一个销售跟单 ：【");
                        str.Append(salesTask.Subject);
                        str.Append("】指定你为跟单人：");
                        // The RESLINK token carries the record id and the numeric CrmBizObjectType
                        // value, joined by vertical bars, after a display label.
                        str.Append("『[RESLINK:查看详情|" + typeId + "|" + (int)(CrmBizObjectType.SalesTask) + "]』");
                        msg.Content = str.ToString();
                        msgMgr.SendWithoutException(msg, recvrs, false, false);
                    }
                }
                if (!string.IsNullOrEmpty(relation.Signed))
                {
                    // The executor entry is cleared first, so the executor does not also get the
                    // signer notice. Content is overwritten on the same msg object.
                    recvrs.Clear();
                    // Signed is split on commas with no trimming or empty-entry removal. Example:
                    // "a,,b" yields "a", "" and "b", and the empty id is added too unless it
                    // equals the current user id.
                    foreach (string signerId in relation.Signed.Split(','))
                    {
                        if (CurrentUserInfo.TypeID != signerId)
                            recvrs.Add(signerId);
                    }
                    if (recvrs != null && recvrs.Count > 0)
                    {
                        StringBuilder str = new StringBuilder();
                        str.Append("新建销售跟单通知：系统中新建了一个销售跟单 ：【");
                        str.Append(salesTask.Subject);
                        str.Append("】指定你为跟单协助人：");
                        str.Append("『[RESLINK:查看详情|" + typeId + "|" + (int)(CrmBizObjectType.SalesTask) + "]』");
                        msg.Content = str.ToString();
                        msgMgr.SendWithoutException(msg, recvrs, false, false);
                    }
                }
                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #region 保存跟单相关人员
        /// <summary>
        /// opaction empty or null: delete all of the record's related employees first, then insert
        /// each listed id. "del": delete only the listed ids. Any other value: insert the listed
        /// ids without clearing, so ids already stored may be inserted again.
        /// </summary>
        public void SalesTaskRelationObject(RelationInfo relationInfo, string typeId, string opaction)
        {
            if (string.IsNullOrEmpty(opaction))
            {
                SalesTaskManagerDAL DAL = new SalesTaskManagerDAL();
                DAL.DeleteSalesTaskRelationEmployee(typeId);
            }
            if (relationInfo != null && !string.IsNullOrEmpty(relationInfo.Signed))
            {
                // ReplaceSqlInjectChar is applied to the whole Signed string before it is split,
                // so every id goes through it.
                string[] types = relationInfo.Signed.ReplaceSqlInjectChar().Split(',');
                for (int i = 0; i < types.Length; i++)
                {
                    // Blank or whitespace-only entries from doubled or trailing commas are
                    // skipped, and no DAL call is made for them.
                    if (!string.IsNullOrWhiteSpace(types[i]))
                    {
                        SalesTaskManagerDAL DAL = new SalesTaskManagerDAL();
                        if (opaction == "del")
                        {
                            DAL.DeleteSalesTaskRelationEmployee(typeId, types[i]);
                        }
                        else
                        {
                            DAL.InsertSalesTaskRelationEmployee(typeId, types[i]);
                        }

                    }
                }
            }
        }
        #endregion
        #region 计划结束日期
        /// <summary>
        /// The completion date an opportunity carries until it reaches the final level.
        /// </summary>
        private static readonly DateTime OpenCompleteDate = DateTime.Parse("1905-03-14");

        /// <summary>
        /// Used on add. The final level is the largest ID among the levels whose
        /// CoSalesTaskStyleTypeID equals the style. Example: levels 3, 5 and 8 give 8, so status 8
        /// returns the current time and status 5 returns OpenCompleteDate.
        /// </summary>
        public DateTime GetSaleCompleteDate(string salesTaskStyleId, int statusId)
        {
            List<SaleTaskLevelInfo> saleTasklevlList;
            int? maxStatusId;

            try
            {
                saleTasklevlList = new SelectSaleTaskLevelManager().GetSaleTaskLevelList(salesTaskStyleId, false);
                // If no level matches the style, either Max or the .Value below throws. That error
                // is not a CrmCustomException, so it ends up logged and wrapped as
                // ProgramException.
                maxStatusId = saleTasklevlList.Where(p => p.CoSalesTaskStyleTypeID == salesTaskStyleId).Max(p => p.ID);

                if (statusId == maxStatusId.Value)
                {
                    return DateTime.Now;
                }
                return OpenCompleteDate;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// Completion date on edit. At the final level the stored completion date is kept, or the
        /// current time is used when no completion date is set yet. At any other level the same
        /// fixed date as on add is used.
        /// </summary>
        public DateTime GetSaleCompleteDate(string salesTaskStyleId, int statusId, string salesTaskTypeId)
        {
            // Same final-level test as the two-argument overload, plus one extra read of the
            // stored record when the status is final.
            List<SaleTaskLevelInfo> saleTasklevlList;
            int? maxStatusId;

            try
            {
                saleTasklevlList = new SelectSaleTaskLevelManager().GetSaleTaskLevelList(salesTaskStyleId, false);
                maxStatusId = saleTasklevlList.Where(p => p.CoSalesTaskStyleTypeID == salesTaskStyleId).Max(p => p.ID);
                if (statusId == maxStatusId.Value)
                {
                    // GetSalesTaskDetail throws when salesTaskTypeId has no stored row, so this
                    // overload only works for existing records.
                    DateTime? storedDate = GetSalesTaskDetail(salesTaskTypeId).CompleteDate;
                    // Comparing .Date means a stored placeholder still counts as "no completion
                    // date" even if a time part was saved with it.
                    if (storedDate.HasValue && storedDate.Value.Date != OpenCompleteDate)
                    {
                        return storedDate.Value;
                    }
                    return DateTime.Now;
                }
                return OpenCompleteDate;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }
        #endregion

        #region 获取销售跟单详细
        /// <summary>
        /// 获取销售跟单详细
        /// </summary>
        /// <param name="salesTaskTypeId"></param>
        /// <returns></returns>
        public SalesTaskInfo GetSalesTaskDetail(string salesTaskTypeId)
        {
            // The shared single-record loader behind logging, editing, transfer and notifications.
            // It returns the first row only and throws a BusinessException when nothing comes
            // back.
            DataTable dt;

            try
            {
                dt = new SalesTaskManagerDAL().SelectSalesTaskDetail(salesTaskTypeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTaskInfo(dt.Rows[0]);
                }
                throw new BusinessException(UILang.SalesTaskManage.SALESTASK_ISNOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 获取跟单相关人员
        /// <summary>
        /// 获取跟单相关人员
        /// </summary>
        /// <param name="salesTaskTypeId"></param>
        /// <returns></returns>
        public DataTable GetSalesTaskAssistor(string salesTaskTypeId)
        {
            // Returns the DAL's DataTable unchanged. Callers read the employee id from its TypeId
            // column.
            try
            {
                return DAL.SelectSalesTaskAssistor(salesTaskTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 跟单删除
        /// <summary>
        /// 跟单删除
        /// </summary>
        /// <param name="typeIds"></param>
        public void SalesTaskRemove(List<string> typeIds)
        {
            // Handles each id in order with no transaction in this method. If the fifth id fails,
            // the first four are already fully removed.
            try
            {
                AnnexManager annexManager = new AnnexManager();
                BasicObjectManagerDAL bomDAL = new BasicObjectManagerDAL();
                ProductManagerDAL pmDAL = new ProductManagerDAL();
                foreach (string typeId in typeIds)
                {
                    #region 日志记录
                    // The log entry is built before deleting, because GetLogDescriptionBy loads
                    // the row through GetSalesTaskDetail, which throws when no row comes back.
                    LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.SalesTask, GetLogDescriptionBy(typeId));
                    #endregion
                    // Removes the record and then its follows, relations, attachments and
                    // products, all keyed by the same typeId.
                    DAL.DeleteSalesTask(typeId);
                    bomDAL.DeleteConcern(CrmBizObjectType.SalesTask, typeId);
                    bomDAL.DeleteBatchCoObjectRelation(CoObjectDirection.ClueSale, CrmBizObjectType.SalesTask, typeId);
                    annexManager.DelAll(CrmBizObjectType.SalesTask, typeId);
                    //删除关联产品
                    pmDAL.DeleteProduct(typeId, CrmBizObjectType.SalesTask);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 跟单批注
        /// <summary>
        /// 跟单批注
        /// </summary>
        /// <param name="commentInfo"></param>
        public void SalesTaskCommentAdd(CommentInfo commentInfo)
        {
            try
            {
                // A null Content becomes an empty string, both for storage and for the message
                // text built below.
                commentInfo.Content = !string.IsNullOrEmpty(commentInfo.Content) ? commentInfo.Content : string.Empty;
                // The comment author is always the current user, whatever CreatorTypeID the caller
                // sent.
                commentInfo.CreatorTypeID = CurrentUserInfo.TypeID;
                DAL.InsertSalesTaskComment(commentInfo);

                #region 发送消息
                // The comment is stored before the record is loaded. If the record no longer
                // exists, GetSalesTaskDetail throws after the insert has already happened.
                SalesTaskInfo salesTaskInfo = GetSalesTaskDetail(commentInfo.TypeID);
                DataTable dt = DAL.SelectSalesTaskAssistor(commentInfo.TypeID);
                // Recipients are the executor, each assistor and the creator, minus the current
                // user. There is no de-duplication, so someone who is both executor and assistor
                // gets the message twice.
                List<string> recvrs = new List<string>();

                if (CurrentUserInfo.TypeID != salesTaskInfo.ExcutorTypeID)
                    recvrs.Add(salesTaskInfo.ExcutorTypeID);
                foreach (DataRow dr in dt.Rows)
                {
                    // DataRow column lookup falls back to a case-insensitive match, so "TypeID"
                    // and "TypeId" resolve to the same column.
                    if (dr["TypeID"].ToString() != CurrentUserInfo.TypeID)
                        recvrs.Add(dr["TypeId"].ToString());
                }

                if (CurrentUserInfo.TypeID != salesTaskInfo.CreatorTypeID)
                    recvrs.Add(salesTaskInfo.CreatorTypeID);
                if (recvrs != null && recvrs.Count > 0)
                {
                    new MessageManager().SendWithoutException(new CrmImMessageInfo()
                    {
                        MsgType = MessageType.Info,
                        Content = "跟单【 " + salesTaskInfo.Subject + " 】有了新的批注：" + commentInfo.Content + "『[RESLINK:查看详情|" + commentInfo.TypeID + "|" + (int)(CrmBizObjectType.SalesTask) + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,//admin
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.SalesTaskPostillInSalesTask,
                        SourceTypeID = commentInfo.TypeID
                    }, recvrs, false, false);
                }
                #endregion
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取销售跟单批注列表
        /// <summary>
        /// 获取销售跟单批注列表
        /// </summary>
        /// <param name="salesTaskTypeId"></param>
        /// <returns></returns>
        public List<CommentInfo> GetSalesTaskPostileList(string salesTaskTypeId)
        {
            DataTable dt;
            List<CommentInfo> postilList;

            try
            {
                // Each row becomes a CommentInfo through CommentEntityBuilder for the SalesTask
                // object type. No rows gives an empty list.
                dt = DAL.SelectSalesTaskPostilList(salesTaskTypeId);
                postilList = new List<CommentInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    postilList.Add(CommentEntityBuilder.Create(CrmBizObjectType.SalesTask, dr));
                }

                return postilList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 跟单批注删除
        /// <summary>
        /// 跟单批注删除
        /// </summary>
        /// <param name="id"></param>
        public void SalesTaskPostilRemove(int id)
        {
            try
            {
                // Deletes by numeric id only. Which record the comment belongs to is not checked
                // here.
                DAL.DeleteSalesTaskPostil(id);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取销售指标列表
        /// <summary>
        /// 获取销售指标列表
        /// </summary>
        public ListAndTotalCount<SalesTargetInfo> GetSalesTargetList(SalesTargetFilter filter)
        {

            // filter.StartDate and filter.EndDate are derived in place from the period type before
            // the query. TaskStyle empty defaults to "1". Values other than "1" to "4" leave the
            // caller's dates untouched.
            String styleTypeId, taskCycle;
            DataTable dt;
            List<SalesTargetInfo> list;

            try
            {

                styleTypeId = !string.IsNullOrEmpty(filter.TaskStyle) ? filter.TaskStyle : "1";
                if (styleTypeId == "1")
                {
                    // Type "1" covers the whole filter.Year, from the first of January to the
                    // thirty-first of December.
                    filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                    filter.EndDate = DateTime.Parse(filter.Year + "-12-31");

                }
                else if (styleTypeId == "2")
                {
                    // Type "2" picks a three-month range. Example: Quarter 3 gives the first of
                    // July to the thirtieth of September of filter.Year. A Quarter outside 1 to 4
                    // leaves both dates unchanged.
                    switch (filter.Quarter)
                    {
                        case 1:
                            filter.StartDate = DateTime.Parse(filter.Year + "-1-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-3-31");
                            break;
                        case 2:
                            filter.StartDate = DateTime.Parse(filter.Year + "-4-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-6-30");
                            break;
                        case 3:
                            filter.StartDate = DateTime.Parse(filter.Year + "-7-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-9-30");
                            break;
                        case 4:
                            filter.StartDate = DateTime.Parse(filter.Year + "-10-1");
                            filter.EndDate = DateTime.Parse(filter.Year + "-12-31");
                            break;
                    }
                }
                else if (styleTypeId == "3")
                {
                    filter.StartDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-1");
                    // DaysInMonth gives the last day. Example: Month 2 in a leap year gives 29, so
                    // the range ends on the twenty-ninth. A Month outside 1 to 12 makes
                    // DaysInMonth throw, and that error is wrapped.
                    filter.EndDate = DateTime.Parse(filter.Year + "-" + filter.Month + "-" + DateTime.DaysInMonth(filter.Year, filter.Month));
                }
                else if (styleTypeId == "4")
                {
                    // WeekDate must end in "(start-end)". The text after the first "(" has its
                    // trailing ")" removed and is split on '-'. Because the split uses '-', each
                    // date inside must be written without hyphens, or elements 0 and 1 would be
                    // pieces of the start date.
                    taskCycle = filter.WeekDate.Substring(filter.WeekDate.IndexOf("(") + 1).TrimEnd(')');
                    filter.StartDate = DateTime.Parse(taskCycle.Split('-')[0]);
                    filter.EndDate = DateTime.Parse(taskCycle.Split('-')[1]);
                }
                // The employee scope always comes from the current user, overriding the caller's
                // value.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = !string.IsNullOrEmpty(filter.Department) ? filter.Department : "001";
                filter.CreatorTypeID = !string.IsNullOrEmpty(filter.CreatorTypeID) ? filter.CreatorTypeID : string.Empty;
                dt = DAL.SelectSalesTargetList(filter);

                list = new List<SalesTargetInfo>();

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new SalesTargetInfo(dr));
                }

                // Not paged: TotalCount is just the number of rows returned.
                return new ListAndTotalCount<SalesTargetInfo>() { TotalCount = dt.Rows.Count, List = list };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 销售指标操作
        /// <summary>
        /// 销售指标操作
        /// </summary>
        /// <param name="salesTarget"></param>
        /// <param name="opaction"></param>
        public void SalesTargetOperation(string opaction, SalesTargetInfo salesTarget, out List<string> listTar)
        {
            // listTar returns empty when a target was inserted or edited. When an add finds an
            // existing target it holds [existing id, existing Subject] and nothing is inserted.
            try
            {
                listTar = new List<string>();
                if (opaction == "add")
                {
                    // Runs before the duplicate check so the check sees the derived Subject, dates
                    // and zeroed period fields.
                    InitSalesTarget(salesTarget);
                    SalesTargetInfo stInfo = CheckSalesTargetIsExist(salesTarget);
                    if (stInfo == null)
                    {

                        DAL.InsertSalesTarget(salesTarget);
                    }
                    else if (stInfo != null)
                    {
                        if (stInfo.id.HasValue)
                        {
                            listTar.Add(stInfo.id.Value.ToString());
                            listTar.Add(stInfo.Subject);
                        }
                    }

                }
                else if (opaction == "edit")
                {
                    // Edit skips InitSalesTarget, so Subject, dates and period fields are stored
                    // exactly as the caller sent them.
                    DAL.UpdateSalesTarget(salesTarget);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 初始化销售指标
        /// <summary>
        /// A null Flag is treated as 1. The Flag value decides which of Ji, Yue and Zhou are reset
        /// to 0 and how Subject, StartDate and EndDate are built from Nian. A Flag outside 1 to 4
        /// changes only CreatorTypeID.
        /// </summary>
        private void InitSalesTarget(SalesTargetInfo salesTarget)
        {


            salesTarget.CreatorTypeID = CurrentUserInfo.TypeID;

            int finishYear, daysInMonth;
            string finishWeek;

            switch (salesTarget.Flag.HasValue ? salesTarget.Flag.Value : 1)
            {
                case 1:
                    salesTarget.Subject = salesTarget.Nian + "年任务";
                    salesTarget.Ji = 0;
                    salesTarget.Yue = 0;
                    salesTarget.Zhou = 0;
                    // Nian supplies the year part of both parsed dates. A null Nian gives an empty
                    // string here, so the parse throws.
                    salesTarget.StartDate = DateTime.Parse(salesTarget.Nian.ToString() + "-1-1");
                    salesTarget.EndDate = DateTime.Parse(salesTarget.Nian.ToString() + "-12-31");
                    break;
                case 2:
                    salesTarget.Subject = salesTarget.Nian + "年第" + salesTarget.Ji + "季度任务";
                    salesTarget.Yue = 0;
                    salesTarget.Zhou = 0;
                    // Ji.Value throws when Ji is null. Values outside 1 to 4 leave StartDate and
                    // EndDate as the caller set them.
                    switch (salesTarget.Ji.Value)
                    {
                        case 1:
                            salesTarget.StartDate = DateTime.Parse(salesTarget.Nian.ToString() + "-1-1");
                            salesTarget.EndDate = DateTime.Parse(salesTarget.Nian.ToString() + "-3-31");
                            break;
                        case 2:
                            salesTarget.StartDate = DateTime.Parse(salesTarget.Nian.ToString() + "-4-1");
                            salesTarget.EndDate = DateTime.Parse(salesTarget.Nian.ToString() + "-6-30");
                            break;
                        case 3:
                            salesTarget.StartDate = DateTime.Parse(salesTarget.Nian.ToString() + "-7-1");
                            salesTarget.EndDate = DateTime.Parse(salesTarget.Nian.ToString() + "-9-30");
                            break;
                        case 4:
                            salesTarget.StartDate = DateTime.Parse(salesTarget.Nian.ToString() + "-10-1");
                            salesTarget.EndDate = DateTime.Parse(salesTarget.Nian.ToString() + "-12-31");
                            break;
                    }
                    break;
                case 3:
                    finishYear = salesTarget.Nian.Value;
                    // The month length comes before any field is reset. A Yue outside 1 to 12
                    // makes DaysInMonth throw, and the exception is wrapped by
                    // SalesTargetOperation's handler.
                    daysInMonth = DateTime.DaysInMonth(finishYear, salesTarget.Yue.Value);
                    salesTarget.Subject = salesTarget.Nian + "年第" + salesTarget.Yue + "月任务";
                    salesTarget.Ji = 0;
                    salesTarget.Zhou = 0;
                    salesTarget.StartDate = DateTime.Parse(salesTarget.Nian + "-" + salesTarget.Yue + "-1");
                    salesTarget.EndDate = DateTime.Parse(salesTarget.Nian + "-" + salesTarget.Yue + "-" + daysInMonth);
                    break;
                case 4:
                    // Subject is built while Yue still holds the caller's value. Only after that
                    // is Yue set to 0, so moving this line below the reset would put 0 into the
                    // subject.
                    salesTarget.Subject = salesTarget.Nian + "年" + salesTarget.Yue + "月第" + salesTarget.Zhou + "周任务";
                    salesTarget.Ji = 0;
                    salesTarget.Yue = 0;
                    // Same "(start-end)" parsing as the week filter in GetSalesTargetList. The
                    // dates must not contain '-'.
                    finishWeek = salesTarget.WeekName.Substring(salesTarget.WeekName.IndexOf("(") + 1).TrimEnd(')');
                    salesTarget.StartDate = DateTime.Parse(finishWeek.Split('-')[0]);
                    salesTarget.EndDate = DateTime.Parse(finishWeek.Split('-')[1]);
                    break;
            }
        }
        #endregion

        #region 检测销售指标
        /// <summary>
        /// Returns the first matching stored target, or null when none matches.
        /// SalesTargetOperation uses null to mean "safe to insert".
        /// </summary>
        public SalesTargetInfo CheckSalesTargetIsExist(SalesTargetInfo salesTarget)
        {
            try
            {
                DataTable dt = DAL.CheckSalesTargetIsExist(salesTarget);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTargetInfo(dt.Rows[0]);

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
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取销售指标详细
        /// <summary>
        /// 获取销售指标详细
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SalesTargetInfo GetSalesTargetDetail(int id)
        {
            DataTable dt;

            try
            {
                // Like GetSalesTaskDetail, a missing row raises a BusinessException instead of
                // returning null.
                dt = DAL.SelectSalesTargetDetail(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTargetInfo(dt.Rows[0]);
                }
                throw new BusinessException(UILang.SalesTaskManage.SALESTARGET_ISNOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 销售指标删除
        /// <summary>
        /// 销售指标删除
        /// </summary>
        /// <param name="lst"></param>
        public void SalesTargetRemove(List<int> lst)
        {
            try
            {
                // The whole id list goes to the DAL in one call. An empty list is passed through
                // as is.
                DAL.DeleteSalesTarget(lst);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取跟单状态变化列表
        /// <summary>
        /// 获取跟单状态变化列表
        /// </summary>
        /// <returns></returns>
        public List<SalesTaskRecordInfo> GetSalesTaskRecord(string salesTaskTypeId, string styleTypeId)
        {
            List<SalesTaskRecordInfo> litInfo;
            DataTable dt;

            try
            {
                litInfo = new List<SalesTaskRecordInfo>();
                // Status-change history for one record, narrowed by style through the two-argument
                // DAL query.
                dt = DAL.SelectSalesTaskRecordList(salesTaskTypeId, styleTypeId);

                foreach (DataRow dr in dt.Rows)
                {
                    litInfo.Add(new SalesTaskRecordInfo(dr));
                }
                return litInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取指定状态详细
        /// <summary>
        /// 获取指定状态详细
        /// </summary>
        /// <returns></returns>
        public SalesTaskRecordInfo GetSalesTaskRecord(int id)
        {
            DataTable dt;

            try
            {
                // Unlike the other detail loaders, a missing row does not throw. The caller gets a
                // default-constructed SalesTaskRecordInfo instead.
                SalesTaskRecordInfo resultInfo = new SalesTaskRecordInfo();
                dt = DAL.SelectSalesRecord(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    resultInfo = new SalesTaskRecordInfo(dt.Rows[0]);
                }
                return resultInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 获取跟单状态变化列表
        /// <summary>
        /// 获取跟单状态变化列表
        /// </summary>
        /// <returns></returns>
        public List<SalesTaskRecordInfo> GetSalesTaskRecord(string salesTaskTypeId)
        {
            List<SalesTaskRecordInfo> litInfo;
            DataTable dt;

            try
            {
                litInfo = new List<SalesTaskRecordInfo>();
                // Same mapping as the style-filtered overload, but the history is not narrowed by
                // style.
                dt = DAL.SelectSalesTaskRecordList(salesTaskTypeId);

                foreach (DataRow dr in dt.Rows)
                {
                    litInfo.Add(new SalesTaskRecordInfo(dr));
                }
                return litInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 销售跟单转移
        public ListAndTotalCount<SalesTaskInfo> GetSalesTaskTransferList(SalesTaskTransferFilter filter, int pageIndex, int pageSize)
        {
            int recordCount;
            List<SalesTaskInfo> salesTaskList;
            DataTable dt;

            try
            {
                // Scope is forced to the current user. Missing text filters become empty strings,
                // and missing money bounds become 0 and 100000000000, so the DAL always gets a
                // closed range.
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.CreatorName = !string.IsNullOrEmpty(filter.CreatorName) ? filter.CreatorName : string.Empty;
                filter.Keywords = !string.IsNullOrEmpty(filter.Keywords) ? filter.Keywords : string.Empty;
                filter.LowerSum = filter.LowerSum != null ? filter.LowerSum : 0;
                filter.UpperSum = filter.UpperSum != null ? filter.UpperSum : 100000000000m;
                // StatusID and StatusChooseType default to "0" when empty.
                filter.StatusID = !string.IsNullOrEmpty(filter.StatusID) ? filter.StatusID : "0";
                filter.StatusChooseType = !string.IsNullOrEmpty(filter.StatusChooseType) ? filter.StatusChooseType : "0";
                // Sorting is fixed to newest first, whatever SortField the caller set.
                filter.SortField = "CreateDate DESC";
                recordCount = 0;

                
                dt = DAL.SelectSalesTaskTransferList(filter, pageIndex, pageSize, out recordCount);

                salesTaskList = new List<SalesTaskInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    salesTaskList.Add(new SalesTaskInfo(dr));
                }

                return new ListAndTotalCount<SalesTaskInfo>() { TotalCount = recordCount, List = salesTaskList };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        public void SalesTaskTransferOperation(string typeIds, string CreatorTypeId, string ExcutorTypeId, string Department, string Reason)
        {
            try
            {
                // Ids are split on commas without removing empty entries. Empty ids skip the
                // update below, but each loop pass still reaches the message block.
                string[] salesTaskTypeIds = typeIds.Split(',');
                SalesTaskInfo salestask = new SalesTaskInfo();
                // A single log object is reused for every id. Each pass resets all New* fields to
                // empty before setting them, so values from one record do not carry over to the
                // next.
                SalesTaskTransferLogInfo logInfo = new SalesTaskTransferLogInfo();
                InterunitManager iuMgr = new InterunitManager();
                EmployeeManager empMgr = new EmployeeManager();
                MessageManager manager = new MessageManager();
                foreach (string typeId in salesTaskTypeIds)
                {
                    if (!string.IsNullOrEmpty(typeId))
                    {
                        salestask = GetSalesTaskDetail(typeId);
                        logInfo.CoObject = CrmBizObjectType.SalesTask;
                        logInfo.CoObjectTypeID = typeId;
                        logInfo.MoveDateTime = DateTime.Now;
                        logInfo.OldMasterTypeID = salestask.CreatorTypeID;
                        logInfo.OldExcutorTypeID = salestask.ExcutorTypeID;
                        logInfo.MoveOperator = CurrentUserInfo.TypeID;
                        logInfo.OldDepartmentTypeID = salestask.Department;
                        logInfo.NewDepartmentTypeID = string.Empty;
                        logInfo.NewMasterTypeID = string.Empty;
                        logInfo.NewExcutorTypeID = string.Empty;
                        logInfo.Comment = !string.IsNullOrEmpty(Reason) ? Reason : string.Empty;
                        if (salestask != null)
                        {
                            if (!string.IsNullOrEmpty(CreatorTypeId))
                            {
                                // Each chained assignment updates the record and its transfer log
                                // together. A blank argument leaves that field unchanged and logs
                                // an empty new value.
                                salestask.CreatorTypeID = logInfo.NewMasterTypeID = CreatorTypeId;
                            }
                            if (!string.IsNullOrEmpty(ExcutorTypeId))
                            {
                                salestask.ExcutorTypeID = logInfo.NewExcutorTypeID = ExcutorTypeId;
                            }
                            if (!string.IsNullOrEmpty(Department))
                            {
                                salestask.Department = logInfo.NewDepartmentTypeID = Department;
                            }
                            // The full record is written back with its loaded values plus the
                            // changed owner fields, and then the move log is inserted.
                            DAL.UpdateSalesTask(salestask);
                            DAL.InsertSaletaskMoveLog(logInfo);
                        }
                    }
                    List<string> arrUID = new List<string>();
                    // Messages go out only when a new executor or creator is given and that person
                    // is not the current user. The executor and the creator each get their own
                    // message.
                    if (!string.IsNullOrEmpty(ExcutorTypeId) || !string.IsNullOrEmpty(CreatorTypeId))
                    {
                        CrmImMessageInfo msg = new CrmImMessageInfo();
                        msg.MsgType = MessageType.Info;
                        msg.SenderName = "管理员";
                        msg.SenderTypeID = ConstDefined.AdminTypeID;
                        msg.BeginSendTime = DateTime.Now;
                        msg.IsRead = false;
                        msg.SourceType = MessageSourceType.SaleTaskMove;
                        msg.SourceTypeID = typeId;
                        if (!string.IsNullOrEmpty(ExcutorTypeId))
                        {
                            if (ExcutorTypeId != CurrentUserInfo.TypeID)
                            {
                                arrUID.Add(ExcutorTypeId);
                                if (arrUID != null && arrUID.Count > 0)
                                {
                                    msg.Content = CurrentUserInfo.Name + "于" + DateTime.Now + "将以下目标客户的销售跟单指定跟单人移交给了你," + salestask.InterunitName;
                                }
                                manager.SendWithoutException(msg, arrUID, false, false);
                            }
                        }
                        if (!string.IsNullOrEmpty(CreatorTypeId))
                        {
                            if (CreatorTypeId != CurrentUserInfo.TypeID)
                            {
                                // The list is cleared so the creator notice does not also reach
                                // the executor added above.
                                arrUID.Clear();
                                arrUID.Add(CreatorTypeId);
                                if (arrUID != null && arrUID.Count > 0)
                                {
                                    msg.Content = CurrentUserInfo.Name + "于" + DateTime.Now + "将以下目标客户的销售跟单指定创建人移交给了你," + salestask.InterunitName;
                                }
                                manager.SendWithoutException(msg, arrUID, false, false);
                            }
                        }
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
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 跟单快速搜索
        public ListAndTotalCount<SalesTaskInfo> GetSalesTaskQuickQueryList(SalesTaskQuickQueryFilter filter, int pageIndex, int pageSize)
        {
            DataTable dt;
            List<SalesTaskInfo> list;
            ListAndTotalCount<SalesTaskInfo> result;

            try
            {
                // Fills Startdate and Enddate from dayName before the other filter fields are set.
                ComputeDate(filter);
                filter.EmployeeTypeID = CurrentUserInfo.TypeID;
                filter.Department = !string.IsNullOrEmpty(filter.Department) ? filter.Department : "001";
                filter.Style = !string.IsNullOrEmpty(filter.Style) ? filter.Style : string.Empty;
                dt = DAL.SelectSaleTaskQuickQueryList(filter, pageIndex, pageSize);

                list = new List<SalesTaskInfo>();

                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(dr));
                }

                result = new ListAndTotalCount<SalesTaskInfo>()
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };



                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        /// <summary>
        /// Enddate is always today at midnight, taken from the date part of the current time.
        /// Startdate counts back from today, so each named range includes today.
        /// </summary>
        private void ComputeDate(SalesTaskQuickQueryFilter filter)
        {
            filter.Enddate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
            switch (filter.dayName)
            {
                case "DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                    break;
                case "WEEK":
                    // Weeks start on Monday. Example: on a Thursday the start is three days back,
                    // which is Monday. On a Sunday it is six days back.
                    string dayOfWeek = DateTime.Now.DayOfWeek.ToString();
                    switch (dayOfWeek)
                    {
                        case "Monday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM-dd"));
                            break;
                        case "Tuesday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd"));
                            break;
                        case "Wednesday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-2).ToString("yyyy-MM-dd"));
                            break;
                        case "Thursday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-3).ToString("yyyy-MM-dd"));
                            break;
                        case "Friday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-4).ToString("yyyy-MM-dd"));
                            break;
                        case "Saturday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-5).ToString("yyyy-MM-dd"));
                            break;
                        case "Sunday":
                            filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd"));
                            break;
                    }
                    break;
                case "MOTH":
                    // Appends "-1" to the current year and month, giving the first day of the
                    // current month.
                    filter.Startdate = DateTime.Parse(DateTime.Now.ToString("yyyy-MM") + "-1");
                    break;
                case "OTHERDAY":
                    // day counts today as one of the days. Example: day 10 starts nine days back,
                    // so the range spans 10 calendar dates, and day 1 gives today only.
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(-(filter.day - 1)).ToString("yyyy-MM-dd"));
                    break;
                case "7DAY":
                    // The fixed windows work the same way: 7DAY goes back 6 days, and 15, 30, 60
                    // and 90 go back 14, 29, 59 and 89, so each spans exactly that many dates
                    // including today.
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(0 - 6).ToString("yyyy-MM-dd"));
                    break;
                case "15DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(0 - 14).ToString("yyyy-MM-dd"));
                    break;
                case "30DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(0 - 29).ToString("yyyy-MM-dd"));
                    break;
                case "60DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(0 - 59).ToString("yyyy-MM-dd"));
                    break;
                case "90DAY":
                    filter.Startdate = DateTime.Parse(DateTime.Now.AddDays(0 - 89).ToString("yyyy-MM-dd"));
                    break;
                default:
                    // Any other dayName, null included, replaces both dates with a fixed very wide
                    // range, which in practice removes the date restriction.
                    filter.Startdate = DateTime.Parse("1900-1-1");
                    filter.Enddate = DateTime.Parse("2080-1-1");
                    break;
            }
        }

        #endregion

        #region 跟单批量导出
        /// <summary>
        /// 获取所有导出数据
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="JSONFilter"></param>
        /// <returns></returns>
        public DataTable GetAllExportData(List<string> ColumnName, string JSONFilter, string advancedConditionJson, SalesType salestype, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                DataTable dt = new DataTable();
                // An empty or whitespace JSONFilter returns an empty table with no columns, and
                // the export is still logged below.
                if (!string.IsNullOrWhiteSpace(JSONFilter))
                {
                    Newtonsoft.Json.JsonSerializer json = new Newtonsoft.Json.JsonSerializer();
                    // The filter is rebuilt from JSON. Conditions from advancedConditionJson
                    // replace AdvancedConditionList only when that string is not blank.
                    SalesTaskFilter filter = json.Deserialize<SalesTaskFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(JSONFilter)));
                    //高级过滤条件
                    if (!string.IsNullOrWhiteSpace(advancedConditionJson))
                    {
                        Newtonsoft.Json.JsonSerializer jsonAdvanced = new Newtonsoft.Json.JsonSerializer();
                        Newtonsoft.Json.JsonTextReader TextReader = new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(advancedConditionJson));
                        filter.AdvancedConditionList = jsonAdvanced.Deserialize<List<AdvancedQueryConditionInfo>>(TextReader);
                    }
                    // Goes through GetSalesTaskList, so the current user's scope and style
                    // normalization apply to exports too.
                    ListAndTotalCount<SalesTaskInfo> salestaskList = GetSalesTaskList(filter, pageIndex, pageSize, returnAll);
                    foreach (string key in ColumnName)
                    {
                        // Column captions come from the template field labels, and a key without a
                        // label keeps its raw name. GetColumnCHNName reloads the field list on
                        // each call, here once per key and again once per key for every row.
                        string value = GetColumnCHNName(key);
                        // Two keys with the same caption share one column. In the row loop the
                        // later key then overwrites the earlier key's value.
                        if (!dt.Columns.Contains(value))
                        {
                            dt.Columns.Add(value, typeof(object));
                        }
                    }
                    foreach (SalesTaskInfo salestask in salestaskList.List)
                    {
                        DataRow row = dt.NewRow();
                        foreach (string key in ColumnName)
                        {
                            string value = GetColumnCHNName(key);
                            if (dt.Columns.Contains(value))
                            {
                                //跟单的部分字段显示的是代码，直接取对应的显示字段
                                if (key == "Job")
                                {
                                    // These export keys hold codes, so the matching display
                                    // properties are read instead: Job from Field5, MobilePhone
                                    // from Field4, OfficePhone from Field3, Bonus from StatusName,
                                    // and qty from Qty.
                                    row[value] = UtilityManager.GetModelPropertyValue(salestask, "Field5");
                                }
                                else if (key == "MobilePhone")
                                {
                                    row[value] = UtilityManager.GetModelPropertyValue(salestask, "Field4");
                                }
                                else if (key == "OfficePhone")
                                {
                                    row[value] = UtilityManager.GetModelPropertyValue(salestask, "Field3");
                                }
                                else if (key == "Bonus")
                                {
                                    row[value] = UtilityManager.GetModelPropertyValue(salestask, "StatusName");
                                }
                                else if (key == "qty")
                                {
                                    row[value] = UtilityManager.GetModelPropertyValue(salestask, "Qty");
                                }
                                else
                                {
                                    row[value] = UtilityManager.GetModelPropertyValue(salestask, key);
                                }
                            }
                        }
                        dt.Rows.Add(row);
                    }
                }
                // Logged for every call, including empty exports.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.SalesTask, "批量导出数据");
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 根据元数据取相应的显示的中文
        /// </summary>
        /// <param name="htKey"></param>
        /// <returns></returns>
        public string GetColumnCHNName(string htKey)
        {
            // Builds a lookup from CoTableField to label from template 1's list fields.
            // Hashtable.Add throws on a duplicate CoTableField. A key with no entry is returned
            // unchanged.
            Hashtable ht = new Hashtable();
            List<ConstDefineCustomSettingInfo> list = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.SalesTask,
                FieldType = FieldTemplateFieldType.Normal,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.ListUiUsed
            });
            foreach (ConstDefineCustomSettingInfo info in list)
            {
                ht.Add(info.CoTableField, info.TagObjectValue);
            }
            if (ht.ContainsKey(htKey))
            {
                return ht[htKey].ToString();
            }
            else
            {
                return htKey;
            }
        }
        #endregion

        public List<AdvancedFieldQueryInfo> GetAdvancedFieldList()
        {
            try
            {
                // Classification1 is always the first entry, added by hand as an enum field. Rows
                // from the DAL follow in the order it returns them.
                List<AdvancedFieldQueryInfo> result = new List<AdvancedFieldQueryInfo>();
                result.Add(new AdvancedFieldQueryInfo() { DataType = FieldAbstractDataType.Enum, DisplayName = "跟单状态", TagObjectName = "TAG_SALESTASK_STATUS", FieldName = "Classification1", IsSyaData = true });
                DataSet ds = DAL.SelectAdvancedFieldList();
                AdvancedFieldQueryInfo afInfo = null;
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    afInfo = new AdvancedFieldQueryInfo();
                    // TagObjectName picks the data type. An unmatched name leaves DataType at the
                    // default of its type.
                    switch (dr["TagObjectName"].ToString())
                    {
                        case "TAG_SALESTASK_LINKMANJOB":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_LINKMANOFFICEPHONE":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_LINKMANMOBILEPHONE":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_QTY":
                            afInfo.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_SALESTASK_LASTMONEY":
                            afInfo.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_SALESTASK_SUBJECT":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_STYLE":
                            afInfo.DataType = FieldAbstractDataType.Enum;
                            break;
                        case "TAG_SALESTASK_SUM":
                            afInfo.DataType = FieldAbstractDataType.Number;
                            break;
                        case "TAG_SALESTASK_PLANENDTIME":
                            afInfo.DataType = FieldAbstractDataType.DateAndTime;
                            break;
                        case "TAG_SALESTASK_CREATORNAME":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_EXCUTORNAME":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_DEPARTMENTNAME":
                            afInfo.DataType = FieldAbstractDataType.String;
                            break;
                        case "TAG_SALESTASK_CREATEDATE":
                            afInfo.DataType = FieldAbstractDataType.DateAndTime;
                            break;
                        case "TAG_SALESTASK_STATUS":
                            afInfo.DataType = FieldAbstractDataType.Status;
                            break;
                        case "虚拟利润":
                            afInfo.DataType = FieldAbstractDataType.Number;
                            break;
                    }
                    afInfo.DisplayName = dr["TagObjectValue"].ToString();
                    afInfo.TagObjectName = dr["TagObjectName"].ToString();
                    afInfo.FieldName = dr["CoTableField"].ToString();
                    // Convert.ToBoolean throws on a DBNull isSysData, and that error is wrapped by
                    // the handler below.
                    afInfo.IsSyaData = Convert.ToBoolean(dr["isSysData"]);
                    result.Add(afInfo);
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 跟单最近动态查询列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<SalesTaskRecentChangeInfo> GetSalesTaskRecentChangeList(string typeId, int pageIndex, int pageSize)
        {
            try
            {
                List<SalesTaskRecentChangeInfo> list = new List<SalesTaskRecentChangeInfo>();
                DataTable dt = DAL.SelectSalesTaskRecentChangeList(typeId, pageIndex, pageSize);
                if (dt != null && dt.Rows.Count > 0)
                {
                    #region 软件模块权限处理(获取权限模块)
                    // The user's module rights are read only when there are rows, and each row is
                    // then filtered against them.
                    HashSet<SoftWareMoudle> setModule = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                    bool hasInterUnitRight = setModule.Contains(SoftWareMoudle.BasicData);
                    bool hasPriceRight = setModule.Contains(SoftWareMoudle.PriceMgr);
                    bool hasContractRight = setModule.Contains(SoftWareMoudle.ContractMgr);
                    bool hasFeeRight = setModule.Contains(SoftWareMoudle.FeeMgr);
                    bool hasServiceRight = setModule.Contains(SoftWareMoudle.ServiceMgr);
                    bool hasActivityRight = setModule.Contains(SoftWareMoudle.ActivityMgr);
                    bool hasScheduleRight = setModule.Contains(SoftWareMoudle.ScheduleMgr);
                    bool hasMyTask = setModule.Contains(SoftWareMoudle.TaskMgr);
                    bool hasAllCanReport = setModule.Contains(SoftWareMoudle.AllCanReport);//全员报告
                    bool hasSalesTaskRight = setModule.Contains(SoftWareMoudle.SalesTaskMgr);
                    bool isPublicHaiUsing = setModule.Contains(SoftWareMoudle.PubliccHaiManagement);
                    #endregion
                    string dataSourceType;
                    foreach (DataRow dr in dt.Rows)
                    {
                        dataSourceType = dr["objectb"].ToString();
                        // A row is kept unless its objectb names a module the user lacks. Example:
                        // a "Fee" row stays only with FeeMgr, and "interunit", "linkman" and "tel"
                        // all need BasicData. Types not listed here always pass.
                        if (((dataSourceType != "interunit" && dataSourceType != "linkman" && dataSourceType != "tel") || hasInterUnitRight)&&
                          (dataSourceType!="Schedule" || hasScheduleRight)&&
                          (dataSourceType!="MyTask" || setModule.Contains(SoftWareMoudle.TaskMgr))&&
                          (dataSourceType != "Activity" || hasActivityRight) &&
                          ((dataSourceType != "ProPrice" && dataSourceType != "Price") || hasPriceRight)&&
                          (dataSourceType != "Fee" || hasFeeRight) &&
                          (dataSourceType != "Contract" || hasContractRight) &&
                          (dataSourceType != "allcanreport" || hasAllCanReport) &&
                          ((dataSourceType != "SalesTask" && dataSourceType != "SaleTaskRecord" && dataSourceType != "SalesRegister") ||
                          hasSalesTaskRight)&&
                          (dataSourceType != "Service" || hasServiceRight) &&
                          (dataSourceType != "BBS" || isPublicHaiUsing))
                        {
                            list.Add(new SalesTaskRecentChangeInfo(dr));
                        }
                    }
                }
                return new ListAndTotalCount<SalesTaskRecentChangeInfo>
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("recordcount") ? Convert.ToInt32(dt.Rows[0]["recordcount"]) : 0,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 奖金变动记录
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="viewModel">1：累计模式 其他明细</param>
        /// <returns></returns>
        public ListAndTotalCount<object> GetBonusChanges(string typeid, DateTime? startdate, DateTime? enddate, int viewModel)
        {
            try
            {
                ListAndTotalCount<object> list = new ListAndTotalCount<object>();
                // viewModel is passed straight to the DAL. Per the doc comment, 1 asks for
                // accumulated figures and any other value for detail rows.
                DataTable dt = new SalesTaskManagerDAL().SelectBonusChanges(typeid, startdate, enddate, viewModel);
                if (dt != null)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each row becomes an anonymous object. Bonus is converted to text and
                        // trimmed, and Description keeps its raw cell value.
                        list.List.Add(new { DateScope = dr["DateScope"].ToString(), Description = dr["Description"], Bonus = dr["Bonus"].ToString().Trim() });
                    }
                    list.TotalCount = list.List.Count;
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        
        /// <summary>
        /// 获取跟单流转日志
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public ListAndTotalCount<SalesTaskMoveLogInfo> GetSalesTaskMoveLogList(string typeId, int pageIndex, int pageSize)
        {
            try
            {
                List<SalesTaskMoveLogInfo> list = new List<SalesTaskMoveLogInfo>();
                int recordCount = 0;
                // The total comes from the DAL's out parameter and covers every move-log row, not
                // just this page.
                DataTable dt = DAL.SelectSalesTaskMoveLogList(typeId, pageIndex, pageSize, out recordCount);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new SalesTaskMoveLogInfo(dr));
                }
                return new ListAndTotalCount<SalesTaskMoveLogInfo>()
                {
                    TotalCount = recordCount, 
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        public void SalesTaskProcessNoteAdd(SalesTaskProcessNoteInfo processNoteInfo, int oldStatusID)
        {
            try
            {
                // The new note's id is written back onto the caller's object.
                processNoteInfo.ID = DAL.InsertSalesTaskProcessNote(processNoteInfo);
                // A status-history row is added only when the level changed. Example: oldStatusID
                // 3 and SaleTaskLevel 4 write a Type 1 row dated SaleTaskLevelModifDate, while
                // equal levels write nothing.
                if (processNoteInfo.SaleTaskLevel != oldStatusID)
                {
                    SalesTaskDetailInfo std = new SalesTaskDetailInfo();
                    std.SalesTaskTypeID = processNoteInfo.SaleTaskID;
                    std.Date = processNoteInfo.SaleTaskLevelModifDate;
                    std.StatusID = processNoteInfo.SaleTaskLevel;
                    std.Sum = processNoteInfo.LastMoney.HasValue ? processNoteInfo.LastMoney : 0;
                    std.Type = 1;
                    std.CreatorTypeID = CurrentUserInfo.TypeID;
                    std.Description = processNoteInfo.Description;
                    DAL.InsertSalesTaskDetail(std);
                }

                // Assistors, executor and creator are notified, each except the current user, with
                // no de-duplication. The notice is sent under the executor notification source
                // type.
                SalesTaskInfo salesTaskInfo = GetSalesTaskDetail(processNoteInfo.SaleTaskID);
                DataTable dt = GetSalesTaskAssistor(processNoteInfo.SaleTaskID);
                List<string> recvrs = new List<string>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (CurrentUserInfo.TypeID != dr["TypeId"].ToString())
                            recvrs.Add(dr["TypeId"].ToString());
                    }

                }
                if (salesTaskInfo != null)
                {
                    if (CurrentUserInfo.TypeID != salesTaskInfo.ExcutorTypeID)
                        recvrs.Add(salesTaskInfo.ExcutorTypeID);
                    if (CurrentUserInfo.TypeID != salesTaskInfo.CreatorTypeID)
                        recvrs.Add(salesTaskInfo.CreatorTypeID);
                    if (recvrs != null && recvrs.Count > 0)
                    {
                        new MessageManager().SendWithoutException(new CrmImMessageInfo()
                        {
                            MsgType = MessageType.Info,
                            Content = "购买意向为：【 " + salesTaskInfo.Subject + " 】的跟单有了新的进展" + "『[RESLINK:查看详情|" + salesTaskInfo.TypeID + "|" + (int)(CrmBizObjectType.SalesTask) + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.SalesLeadExcutorInSalesTask,
                            SourceTypeID = processNoteInfo.SaleTaskID
                        }, recvrs, false, false);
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
                throw new ProgramException(e.Message, null);
            }
        }

        public void SalesTaskRecordRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> idsList = new List<int>();
                    // Every id is parsed before the DAL call. One non-numeric item throws
                    // FormatException and nothing is deleted.
                    foreach (string item in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        idsList.Add(int.Parse(item));
                    }
                    DAL.DeleteSaleTaskRecord(idsList);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }


        #region 跟单竞争对手
        /// <summary>
        /// 添加跟单竞争对手
        /// </summary>
        /// <param name="corrivalInfo"></param>
        /// <returns></returns>
        public int CoCorrivalAdd(SalesTaskCorrivalInfo corrivalInfo)
        {
            try
            {
                // Null or empty text fields become empty strings before storage. Whitespace-only
                // text is kept, unlike the SWOT methods.
                corrivalInfo.Subject = string.IsNullOrEmpty(corrivalInfo.Subject) ? string.Empty : corrivalInfo.Subject;
                corrivalInfo.Content = string.IsNullOrEmpty(corrivalInfo.Content) ? string.Empty : corrivalInfo.Content;
                corrivalInfo.SolveDescription = string.IsNullOrEmpty(corrivalInfo.SolveDescription) ? string.Empty : corrivalInfo.SolveDescription;
                // Returns the id the DAL assigns to the new row.
                return DAL.InsertCoCorrival(corrivalInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 修改跟单竞争对手
        /// </summary>
        /// <param name="corrivalInfo"></param>
        public void CoCorrivalEdit(SalesTaskCorrivalInfo corrivalInfo)
        {
            try
            {
                corrivalInfo.Subject = string.IsNullOrEmpty(corrivalInfo.Subject) ? string.Empty : corrivalInfo.Subject;
                corrivalInfo.Content = string.IsNullOrEmpty(corrivalInfo.Content) ? string.Empty : corrivalInfo.Content;
                corrivalInfo.SolveDescription = string.IsNullOrEmpty(corrivalInfo.SolveDescription) ? string.Empty : corrivalInfo.SolveDescription;
                DAL.UpdateCoCorrival(corrivalInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 获取跟单竞争对手详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SalesTaskCorrivalInfo GetCorrivalDetails(int id)
        {
            try
            {
                // A missing row raises a BusinessException instead of returning null.
                DataTable dt = DAL.GetCoCorrivalDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTaskCorrivalInfo(dt.Rows[0]);
                }
                throw new BusinessException(UILang.SalesTaskManage.SALESTASKCORRIVAL_NOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 删除跟单竞争对手
        /// </summary>
        /// <param name="ids"></param>
        public void CorravalRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> idsList = new List<int>();
                    // Same parse-everything-first rule: a bad item stops the whole delete.
                    foreach (string item in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        idsList.Add(int.Parse(item));
                    }
                    DAL.DeleteCorrival(idsList);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion


        #region 跟单项目需求分析
        /// <summary>
        /// 添加跟单项目需求
        /// </summary>
        /// <param name="demandInfo"></param>
        /// <returns></returns>
        public int DemandAdd(SalesTaskDemandInfo demandInfo)
        {
            try
            {
                // Null or empty text becomes an empty string. Whitespace-only text is kept.
                demandInfo.Subject = string.IsNullOrEmpty(demandInfo.Subject) ? string.Empty : demandInfo.Subject;
                demandInfo.Content = string.IsNullOrEmpty(demandInfo.Content) ? string.Empty : demandInfo.Content;
                demandInfo.SolveDescription = string.IsNullOrEmpty(demandInfo.SolveDescription) ? string.Empty : demandInfo.SolveDescription;
                return DAL.InsertDemand(demandInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 修改跟单项目需求
        /// </summary>
        /// <param name="demandInfo"></param>
        public void DemandEdit(SalesTaskDemandInfo demandInfo)
        {
            try
            {
                demandInfo.Subject = string.IsNullOrEmpty(demandInfo.Subject) ? string.Empty : demandInfo.Subject;
                demandInfo.Content = string.IsNullOrEmpty(demandInfo.Content) ? string.Empty : demandInfo.Content;
                demandInfo.SolveDescription = string.IsNullOrEmpty(demandInfo.SolveDescription) ? string.Empty : demandInfo.SolveDescription;
                DAL.UpdateDemand(demandInfo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 获取跟单项目需求详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SalesTaskDemandInfo GetDemandDetails(int id)
        {
            try
            {
                // A missing row raises a BusinessException.
                DataTable dt = DAL.GetDemandDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTaskDemandInfo(dt.Rows[0]);
                }
                throw new BusinessException(UILang.SalesTaskManage.SALESTASKDEMAND_NOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 删除跟单项目需求
        /// </summary>
        /// <param name="ids"></param>
        public void DemandRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> idsList = new List<int>();
                    // The whole list is parsed before deleting, so a bad id means nothing is
                    // deleted.
                    foreach (string item in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        idsList.Add(int.Parse(item));
                    }
                    DAL.DeleteDemand(idsList);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        #region 跟单SWOT&矩阵分析
        /// <summary>
        /// 添加跟单SWOT&矩阵分析
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        /// <returns></returns>
        public int SWOTAnalyzeAdd(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            try
            {
                // IsNullOrWhiteSpace is used here, so whitespace-only text is stored as an empty
                // string.
                SWOTAnalyzefo.Subject = string.IsNullOrWhiteSpace(SWOTAnalyzefo.Subject) ? string.Empty : SWOTAnalyzefo.Subject;
                SWOTAnalyzefo.SWOT1 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT1) ? string.Empty : SWOTAnalyzefo.SWOT1;
                SWOTAnalyzefo.SWOT2 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT2) ? string.Empty : SWOTAnalyzefo.SWOT2;
                SWOTAnalyzefo.SWOT3 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT3) ? string.Empty : SWOTAnalyzefo.SWOT3;
                SWOTAnalyzefo.SWOT4 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT4) ? string.Empty : SWOTAnalyzefo.SWOT4;
                SWOTAnalyzefo.SWOT_Note = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT_Note) ? string.Empty : SWOTAnalyzefo.SWOT_Note;
                return DAL.InsertSWOTAnalyze(SWOTAnalyzefo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 修改跟单SWOT&矩阵分析
        /// </summary>
        /// <param name="SWOTAnalyzefo"></param>
        public void SWOTAnalyzeEdit(SalesTaskSWOTAnalyzeInfo SWOTAnalyzefo)
        {
            try
            {
                // Same whitespace normalization as on add, before the update.
                SWOTAnalyzefo.Subject = string.IsNullOrWhiteSpace(SWOTAnalyzefo.Subject) ? string.Empty : SWOTAnalyzefo.Subject;
                SWOTAnalyzefo.SWOT1 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT1) ? string.Empty : SWOTAnalyzefo.SWOT1;
                SWOTAnalyzefo.SWOT2 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT2) ? string.Empty : SWOTAnalyzefo.SWOT2;
                SWOTAnalyzefo.SWOT3 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT3) ? string.Empty : SWOTAnalyzefo.SWOT3;
                SWOTAnalyzefo.SWOT4 = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT4) ? string.Empty : SWOTAnalyzefo.SWOT4;
                SWOTAnalyzefo.SWOT_Note = string.IsNullOrWhiteSpace(SWOTAnalyzefo.SWOT_Note) ? string.Empty : SWOTAnalyzefo.SWOT_Note;
                DAL.UpdateSWOTAnalyze(SWOTAnalyzefo);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 获取跟单SWOT&矩阵分析详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SalesTaskSWOTAnalyzeInfo GetSWOTAnalyzeDetails(int id)
        {
            try
            {
                // A missing row raises a BusinessException.
                DataTable dt = DAL.GetSWOTAnalyzeDetails(id);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return new SalesTaskSWOTAnalyzeInfo(dt.Rows[0]);
                }
                throw new BusinessException(UILang.SalesTaskManage.SALESTASKCORRIVAL_NOTEXIST);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 删除跟单SWOT&矩阵分析
        /// </summary>
        /// <param name="ids"></param>
        public void SWOTAnalyzeRemove(string ids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(ids))
                {
                    List<int> idsList = new List<int>();
                    // The whole list is parsed before deleting, so a bad id means nothing is
                    // deleted.
                    foreach (string item in ids.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        idsList.Add(int.Parse(item));
                    }
                    DAL.DeleteSWOTAnalyze(idsList);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        #endregion

        public int GetPageSize()
        {
            try
            {
                // A blank stored value gives 0. A non-numeric value throws FormatException, which
                // is logged and wrapped.
                string pageSize = new SalesTaskManagerDAL().SelectSalePageSize();
                if (string.IsNullOrWhiteSpace(pageSize))
                {
                    return 0;
                }
                return int.Parse(pageSize);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        /// <summary>
        /// 跟单详细页的导出
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                // Every name in ColumnName must exist in template 1's list fields. Find returns
                // null for an unknown name, and reading TagObjectValue from null throws, so the
                // whole export fails.
                List<ConstDefineCustomSettingInfo> cds = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
                {
                    CobjectType = CrmBizObjectType.SalesTask,
                    FieldType = FieldTemplateFieldType.Normal,
                    TemplateId = 1,
                    TemplateUsedType = FieldTemplateUsedType.ListUiUsed
                });
                SalesTaskInfo si = GetSalesTaskDetail(typeId);
                DataTable dt = new DataTable();
                foreach (string field in ColumnName)
                {
                    string ColumnCaption = cds.Find(item => item.CoTableField == field).TagObjectValue;
                    if (!dt.Columns.Contains(ColumnCaption))
                    {
                        dt.Columns.Add(ColumnCaption, typeof(object));
                    }
                }
                // Values are read by reflection. A property name not found on SalesTaskInfo leaves
                // that cell empty instead of failing.
                Type t = si.GetType();
                DataRow dr = dt.NewRow();
                foreach (string pro in ColumnName)
                {
                    string ColumnCaption = cds.Find(item => item.CoTableField == pro).TagObjectValue;
                    // Uses the same code-to-display mapping as GetAllExportData, for example Bonus
                    // to StatusName, so both exports show the same text.
                    string propertyname = pro;
                    //跟单的部分字段显示的是代码，直接取详细信息中对应的显示字段
                    if (propertyname == "Job")
                    {
                        propertyname = "Field5";
                    }
                    else if (pro == "MobilePhone")
                    {
                        propertyname = "Field4";
                    }
                    else if (pro == "OfficePhone")
                    {
                        propertyname = "Field3"; ;
                    }
                    else if (pro == "Bonus")
                    {
                        propertyname = "StatusName";
                    }
                    else if (pro == "qty")
                    {
                        propertyname = "Qty";
                    }
                    if (t.GetProperty(propertyname) != null && dt.Columns.Contains(ColumnCaption))
                    {
                        dr[ColumnCaption] = t.GetProperty(propertyname).GetValue(si, null);
                    }
                }
                dt.Rows.Add(dr);
                // The log entry names the exported record by its Subject.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.SalesTask, "导出一条数据:" + si.Subject);
                return dt;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }

        /// <summary>
        /// 修改销售跟单的状态
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="State">0不可修改，1可修改</param>
        public void EditSalesTaskState(string typeId, int State)
        {
            try
            {
                // Per the doc comment, 0 marks the record as not editable and 1 as editable. The
                // value goes to the DAL unchecked.
                new SalesTaskManagerDAL().UpdateState(typeId, State);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
        /// <summary>
        /// 获取操作记录的description
        /// </summary>
        /// <param name="newInfo"></param>
        /// <returns></returns>
        private string GetLogDescription(SalesTaskInfo newInfo)
        {
            // Builds a label:value text from template 1's field labels, joined by
            // LogInfoManager.Singleton.Seg. The StyleName, Classification1Name and Subject labels
            // are looked up without an Exists check, so they must be in the template. The other
            // fields are added only when present.
            List<ConstDefineCustomSettingInfo> cds = new TemplateFieldManager().GetFieldList(new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.SalesTask,
                FieldType = FieldTemplateFieldType.Normal,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.ListUiUsed
            });
            StringBuilder description = new StringBuilder();
            description.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            if (!string.IsNullOrEmpty(newInfo.StyleName))
            {
                description.Append(cds.Find(item => item.CoTableField == "StyleName").TagObjectValue + ":" + newInfo.StyleName + LogInfoManager.Singleton.Seg);
            }
            else
            {
                // When the loaded record has no StyleName, the name is fetched from the DAL by
                // Style code.
                description.Append(cds.Find(item => item.CoTableField == "StyleName").TagObjectValue + ":" + DAL.SelectStyleName(newInfo.Style) + LogInfoManager.Singleton.Seg);
            }
            description.Append(cds.Find(item => item.CoTableField == "Classification1Name").TagObjectValue + ":" + newInfo.Classification1Name + LogInfoManager.Singleton.Seg);
            if (cds.Exists(item => item.CoTableField == "Bonus"))
            {
                // The Bonus label is paired with StatusName, matching the export mapping.
                description.Append(cds.Find(item => item.CoTableField == "Bonus").TagObjectValue + ":" + newInfo.StatusName + LogInfoManager.Singleton.Seg);
            }
            //跟单主题
            description.Append(cds.Find(item => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            if (cds.Exists(item => item.CoTableField == "InterunitName"))
            {
                description.Append(cds.Find(item => item.CoTableField == "InterunitName").TagObjectValue + ":" + newInfo.InterunitName + LogInfoManager.Singleton.Seg);//客户名称
            }
            if (cds.Exists(item => item.CoTableField == "Field1"))
            {
                description.Append(cds.Find(item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);//客户公司
            }
            if (cds.Exists(item => item.CoTableField == "PlanEndTime"))
            {
                description.Append(cds.Find(item => item.CoTableField == "PlanEndTime").TagObjectValue + ":" + newInfo.PlanEndTime + LogInfoManager.Singleton.Seg);//计划结束日期
            }
            if (cds.Exists(item => item.CoTableField == "Sum"))
            {
                description.Append(cds.Find(item => item.CoTableField == "Sum").TagObjectValue + ":" + newInfo.Sum + LogInfoManager.Singleton.Seg);//预计成单金额
            }
            if (cds.Exists(item => item.CoTableField == "OfficePhone"))
            {
                // The phone and job labels show Field3, Field4 and Field5, the same display
                // properties the exports use.
                description.Append(cds.Find(item => item.CoTableField == "OfficePhone").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);//办公电话
            }
            if (cds.Exists(item => item.CoTableField == "MobilePhone"))
            {
                description.Append(cds.Find(item => item.CoTableField == "MobilePhone").TagObjectValue + ":" + newInfo.Field4 + LogInfoManager.Singleton.Seg);//手机
            }
            if (cds.Exists(item => item.CoTableField == "Job"))
            {
                description.Append(cds.Find(item => item.CoTableField == "Job").TagObjectValue + ":" + newInfo.Field5 + LogInfoManager.Singleton.Seg);//职务
            }
            if (cds.Exists(item => item.CoTableField == "DepartmentName"))
            {
                description.Append(cds.Find(item => item.CoTableField == "DepartmentName").TagObjectValue + ":" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);//归属部门
            }
            if (cds.Exists(item => item.CoTableField == "ExcutorName"))
            {
                description.Append(cds.Find(item => item.CoTableField == "ExcutorName").TagObjectValue + ":" + newInfo.ExcutorName + LogInfoManager.Singleton.Seg);//跟单人
            }
            // Always added with a fixed label, even when Description is empty.
            description.Append("跟单详情:" + newInfo.Description + LogInfoManager.Singleton.Seg);
            return description.ToString();
        }
        /// <summary>
        /// 根据销售跟单typeid获取销售跟单的info，然后得到logdescription
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        private string GetLogDescriptionBy(string typeId)
        {
            // Reloads the stored row, so the log shows the values as saved, including joined names
            // such as ExcutorName.
            SalesTaskInfo newInfo = GetSalesTaskDetail(typeId);
            return GetLogDescription(newInfo);
        }
        /// <summary>
        /// 批量获取八周内销售跟单状态
        /// </summary>
        /// <param name="salestaskTypeIds">多个类型id以“，”分隔</param>
        /// <returns></returns>
        public List<SalesTaskDetailInfo> GetStatusListOf8WeeksByIds(string salestaskTypeIds)
        {
            try
            {
                List<SalesTaskDetailInfo> list = new List<SalesTaskDetailInfo>();
                // The ids go to the DAL as one comma-separated string. Each returned row becomes a
                // SalesTaskDetailInfo, and no rows gives an empty list.
                DataTable dt = DAL.SelectStatusListOf8WeeksByIds(salestaskTypeIds);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new SalesTaskDetailInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null);
            }
        }
    }
}
