/*
 * Business-layer service for price quotes. It prepares list filters, maps DAL tables into
 * PriceInfo and PriceDetail models, saves and deletes quotes with their product lines and
 * related-object links, exports chosen fields, manages comments, and adjusts product column
 * captions and order. The data methods share one error pattern: a CrmCustomException passes
 * through unchanged, and any other exception is logged and rethrown as a ProgramException that
 * carries only the message. Saving, deleting and commenting also write operation logs through
 * LogInfoManager and send notices through MessageManager; the log text is rebuilt from the stored
 * record via GetDetailsInfo. The export methods reuse the list and detail queries, then project
 * the models into a DataTable by reflection, using column captions from the export field template.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using System.Collections;
using ZalvoLio.Common.Resources;


namespace ZalvoLio.BLL
{
    /// <summary>
    /// Derives from CrmBllBase, which supplies CurrentUserInfo. The current user's TypeID is
    /// stamped into filters, new quotes and message senders, so calls need a logged-in user
    /// context.
    /// </summary>
    public class PriceManager : CrmBllBase
    {
        /// <summary>
        /// One DAL instance per manager, shared by the list, detail, save, delete and comment
        /// methods. GetPriceDetailOfMyLast creates its own instance instead.
        /// </summary>
        private readonly PriceManagerDAL dal = new PriceManagerDAL();

        #region 我的报价查询

        /// <summary>
        /// Pages the creator view of quotes. pageIndex, pageSize and returnAll go straight to the
        /// DAL, and the final false asks for rows rather than the column-total table that
        /// GetMyPriceDataList_ColTotal requests with true. The filter object is modified in place,
        /// so the caller sees the defaults written here.
        /// </summary>
        public ListAndTotalCount<PriceInfo> GetListMine(PriceMineFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                // A missing IntIsSigned is replaced with -1, so the DAL always receives a value.
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    // Only non-blank keywords are trimmed; a whitespace-only value is passed on
                    // untouched.
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                // The sort order and both identity fields are overwritten on every call, so any
                // values the caller put there are ignored. The list query sorts by the aliased
                // a.CreateDate.
                search.ChvSortField = "a.CreateDate DESC";
                search.ChvCreatorTypeID = this.CurrentUserInfo.TypeID;
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                // FillModel reads the total from the RecordCount column of the first row, so this
                // DAL result must carry that column.
                return FillModel(dal.GetListMine(search, pageIndex, pageSize, returnAll, false));

            }
            catch (CrmCustomException)
            {
                // Custom exceptions raised below are rethrown with "throw;" to keep their original
                // type and stack; without this clause the general handler would wrap them.
                throw;
            }
            catch (Exception ex)
            {
                // The log gets the localized unknown-error text plus the full exception text. The
                // thrown ProgramException keeps only ex.Message, so the stack trace survives only
                // in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Same filter preparation as GetListMine, but it sorts by PriceDate, passes zero paging
        /// values with the flag true, and returns the DAL table as it is, without mapping to
        /// models.
        /// </summary>
        public DataTable GetMyPriceDataList_ColTotal(PriceMineFilter search)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                // Column totals are sorted by the unaliased PriceDate, unlike the list query's
                // a.CreateDate.
                search.ChvSortField = "PriceDate DESC";
                search.ChvCreatorTypeID = this.CurrentUserInfo.TypeID;
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                return dal.GetListMine(search, 0, 0, 0, true);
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

        #region 待我审核
        /// <summary>
        /// Lists the quotes awaiting the current user's review. Unlike the creator view it sets
        /// only ChvEmployeeTypeID and leaves any creator id on the filter untouched.
        /// </summary>
        public ListAndTotalCount<PriceInfo> GetListMineCheck(PriceMineCheckFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }

                search.ChvSortField = "a.CreateDate desc";
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;
                return FillModel(dal.GetListMineCheck(search, pageIndex, pageSize, returnAll, false));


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
        /// Column-total counterpart of GetListMineCheck: same filter defaults, PriceDate sort,
        /// zeroed paging and the true flag, returned as the raw DataTable.
        /// </summary>
        public DataTable GetListMineCheck_CoTotal(PriceMineCheckFilter search)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }

                search.ChvSortField = "PriceDate DESC";
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;
                return dal.GetListMineCheck(search, 0, 0, 0, true);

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

        #region 我参与的报价
        /// <summary>
        /// Lists the quotes the current user takes part in. It is prepared like GetListMineCheck,
        /// with only the employee id forced to the current user.
        /// </summary>
        public ListAndTotalCount<PriceInfo> GetListMineSign(PriceMineSignFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "a.CreateDate DESC";
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                return FillModel(dal.GetListMineSign(search, pageIndex, pageSize, returnAll, false));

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
        /// Column-total counterpart of GetListMineSign; the DAL table is returned unmapped.
        /// </summary>
        public DataTable GetListMineSign_ColTotal(PriceMineSignFilter search)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "PriceDate DESC";
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                return dal.GetListMineSign(search, 0, 0, 0, true);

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

        #region 所有报价
        /// <summary>
        /// Query behind the all-quotes view. Its preparation matches the review and participation
        /// lists; only the filter type and DAL method differ.
        /// </summary>
        public ListAndTotalCount<PriceInfo> GetListMineAll(PriceMineAllFilter search, int pageIndex, int pageSize, int returnAll)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "a.CreateDate DESC";
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                return FillModel(dal.GetListMineAll(search, pageIndex, pageSize, returnAll, false));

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
        /// Column-total counterpart of GetListMineAll; the DAL table is returned unmapped.
        /// </summary>
        public DataTable GetListMineAll_ColTotal(PriceMineAllFilter search)
        {
            try
            {
                if (!search.IntIsSigned.HasValue)
                {
                    search.IntIsSigned = -1;
                }
                if (!string.IsNullOrWhiteSpace(search.ChvKeywords))
                {
                    search.ChvKeywords = search.ChvKeywords.Trim();
                }
                search.ChvSortField = "PriceDate DESC";
                search.ChvEmployeeTypeID = this.CurrentUserInfo.TypeID;

                return dal.GetListMineAll(search, 0, 0, 0, true);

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


        #region 联系人报价列表
        /// <summary>
        /// 获取联系人报价列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<PriceInfo> GetCoPriceList(PriceMineFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalCount = 0;
                // Unlike the other lists, the total comes from the DAL's out parameter rather than
                // a RecordCount column. No filter defaults or sort order are applied here.
                DataTable dt = dal.SelectCoPriceList(filter, pageIndex, pageSize, out totalCount);
                List<PriceInfo> modelList = new List<PriceInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    modelList.Add(new PriceInfo(dr));
                }
                return new ListAndTotalCount<PriceInfo>() { TotalCount = totalCount, List = modelList };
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


        /// <summary>
        /// Maps each row to a PriceInfo and takes TotalCount from the first row's RecordCount; an
        /// empty table yields an empty list and a total of 0. Example: a page of 3 rows whose first
        /// row has RecordCount 57 gives a list of 3 with TotalCount 57.
        /// </summary>
        private ListAndTotalCount<PriceInfo> FillModel(DataTable dt)
        {
            List<PriceInfo> modelList = new List<PriceInfo>();
            PriceInfo model;
            foreach (DataRow dr in dt.Rows)
            {
                model = new PriceInfo(dr);
                modelList.Add(model);
            }
            return new ListAndTotalCount<PriceInfo>()
            {
                List = modelList,
                TotalCount = dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0
            };
        }
        #region 查（返回实体）

        public PriceDetail GetDetailsInfo(string typeId)
        {
            try
            {
                DataTable dtblInfo = GetDataTableDetail(typeId);
                // Builds the model from the first row only. When no row matches, Rows[0] throws,
                // and the handler below logs it and throws a ProgramException, so this method
                // never returns null.
                PriceDetail info = new PriceDetail(dtblInfo.Rows[0]);
                return info;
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
        /// Returns null rather than throwing when the DAL finds no row for the given user id. If
        /// there are several rows, only the first is used.
        /// </summary>
        public PriceDetail GetPriceDetailOfMyLast(string currentTypeId)
        {
            try
            {

                DataTable dtblInfo = new PriceManagerDAL().SelectPriceDetailOfMyLast(currentTypeId);
                if (dtblInfo.Rows.Count > 0)
                {
                    return new PriceDetail(dtblInfo.Rows[0]);
                }
                else
                {
                    return null;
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

        #region 查（返回表）

        public DataTable GetDataTableDetail(string typeId)
        {
            try
            {
                // Thin wrapper over the DAL detail query. GetDetailsInfo, and through it the log
                // text and single-record export, depend on this table.
                return dal.GetDetailBy(typeId);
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

        /// <summary>
        /// 保存报价信息
        /// </summary>
        /// <param name="model">对应报价主要表字段数据实体</param>
        /// <param name="szCoObjectA">协作对象A，如客户，None代表没有</param>
        /// <param name="szCoObjectATypeID"></param>
        /// <param name="coObjectOP">协作相关操作代码</param>
        /// <param name="productSelInfo">产品清单列表</param>
        /// <returns></returns>
        public string Save(PriceDetail model, CrmBizObjectType? szCoObjectA, string szCoObjectATypeID, string coObjectOP, RelationInfo relation, List<ProductSelectInfo> productSelInfo)
        {
            try
            {
                // A blank model.TypeID selects insert; any other value selects update of that id.
                // Both branches end with the same signer and auditor notices.
                if (!string.IsNullOrWhiteSpace(model.TypeID))
                {
                    // The stored customer id is read before Update overwrites it, so the
                    // comparison further down can tell whether the customer changed.
                    string oldInterTypeID = dal.getPriceInterunit(model.TypeID);
                    dal.Update(model);
                    // The log text is built by re-reading the saved record, so it must follow
                    // Update to show the new values.
                    LogInfoManager.Singleton.AddLog(LogAction.Edit, CrmBizObjectType.Price, GetLogDescriptionBy(model.TypeID));
                    var productDal = new ProductManagerDAL();
                    // Product lines are replaced wholesale: all existing lines are deleted, then
                    // the submitted list is inserted. A null or empty list therefore leaves the
                    // quote with no products.
                    productDal.DeleteProduct(model.TypeID, CrmBizObjectType.Price);
                    if (productSelInfo != null && productSelInfo.Count > 0)
                    {
                        foreach (var item in productSelInfo)
                        {
                            // Null Amount, Price, TotalPrice and Discount values are stored as 0,
                            // and the items in the caller's list are changed in place.
                            item.Amount = (item.Amount.HasValue ? item.Amount.Value : 0);
                            item.Price = (item.Price.HasValue ? item.Price.Value : 0);
                            item.TotalPrice = (item.TotalPrice.HasValue ? item.TotalPrice.Value : 0);
                            item.Discount = (item.Discount.HasValue ? item.Discount.Value : 0);
                            productDal.InsertProduct(model.TypeID, item, CrmBizObjectType.Price);
                        }
                    }

                    //客户变化了
                    if (model.CoInterunit_TypeID != oldInterTypeID)
                    {
                        //更新协作对象
                        var basicDal = new BasicObjectManagerDAL();
                        // When the customer id differs from the stored one, the old customer link
                        // is removed and the new one is inserted with coObjectOP; an unchanged
                        // customer keeps its link. Example: old "C1" and new "C2" delete Price→C1
                        // and insert Price→C2.
                        basicDal.DeleteSingleCoObjectRelation(CrmBizObjectType.Price,
                            model.TypeID, CrmBizObjectType.Customer, oldInterTypeID, CoObjectDirection.SelfWatch);

                        //添加协作对象
                        basicDal.InsertCoObjectRelation(CoObjectDirection.SelfWatch, CrmBizObjectType.Price, model.TypeID,
                            CrmBizObjectType.Customer, model.CoInterunit_TypeID, 0, "", coObjectOP);
                    }

                    // Applies the co-employee relations in relation to this quote. Then pending
                    // messages whose source is this quote are removed, before the new notices
                    // below are sent.
                    new FlowCoEmployeeManager(CrmBizObjectType.Price).RelationObject(relation, model.TypeID);
                    new MessageManager().Remove(MessageSourceType.Price, model.TypeID);//修改保存，删除消息
                }
                else
                {
                    #region 试用版数据判断
                    if (Configuration.Instance.isTrialVer)
                    {
                        // Trial installations cap quotes at 100. The count is taken before
                        // inserting: with 99 existing quotes the insert goes ahead, and with 100 a
                        // BusinessException with the localized limit text is thrown before
                        // anything is written.
                        int count = dal.SelectPriceTotal();
                        if (count >= 100)
                        {
                            throw new BusinessException(string.Format(ZalvoLio.Common.Resources.UILang.Base.TrialVer_MAXData_INFO, "报价", 100));
                        }
                    }
                    #endregion
                    // The creator is always the current user, whatever the caller set on the
                    // model.
                    model.CreatorTypeID = this.CurrentUserInfo.TypeID;
                    // Insert returns the new id. It replaces model.TypeID and is used for the log,
                    // product lines, relations and messages that follow.
                    model.TypeID = dal.Insert(model);//新增
                    LogInfoManager.Singleton.AddLog(LogAction.Add, CrmBizObjectType.Price, GetLogDescriptionBy(model.TypeID));

                    if (productSelInfo != null && productSelInfo.Count > 0)
                    {
                        var productDal = new ProductManagerDAL();
                        foreach (var item in productSelInfo)
                        {
                            item.Amount = (item.Amount.HasValue ? item.Amount.Value : 0);
                            item.Price = (item.Price.HasValue ? item.Price.Value : 0);
                            item.TotalPrice = (item.TotalPrice.HasValue ? item.TotalPrice.Value : 0);
                            item.Discount = (item.Discount.HasValue ? item.Discount.Value : 0);
                            productDal.InsertProduct(model.TypeID, item, CrmBizObjectType.Price);
                        }
                    }

                    // A new quote always gets a customer link with an empty operation code,
                    // whatever szCoObjectA holds.
                    var basicObjectManagerDAL = new BasicObjectManagerDAL();
                    //插入客户作为协作对象
                    basicObjectManagerDAL.InsertCoObjectRelation(CoObjectDirection.SelfWatch, CrmBizObjectType.Price, model.TypeID,
                        CrmBizObjectType.Customer, model.CoInterunit_TypeID, 0, "", "");

                    //插入联系人作为协作对象
                    if (szCoObjectA != null && !string.IsNullOrWhiteSpace(szCoObjectATypeID))
                    {
                        // A second related object is linked only when its type and id are both
                        // given and the type is not Customer, which the previous step already
                        // linked. Example: a contact type with a non-blank id adds a Price→contact
                        // link using coObjectOP.
                        if (szCoObjectA != CrmBizObjectType.Customer || szCoObjectA == null)
                        {
                            basicObjectManagerDAL.InsertCoObjectRelation(CoObjectDirection.SelfWatch, CrmBizObjectType.Price, model.TypeID,
                                szCoObjectA.Value, szCoObjectATypeID, 0, "", coObjectOP);
                        }
                    }

                    new FlowCoEmployeeManager(CrmBizObjectType.Price).RelationObject(relation, model.TypeID);
                }

                //发送消息
                var content = new StringBuilder();
                // One message object is built once and reused for both notices; only Content
                // changes between the signer send and the auditor send.
                var message = new CrmImMessageInfo
                {
                    MsgType = MessageType.Automatic,
                    SenderName = this.CurrentUserInfo.Name,
                    SenderTypeID = this.CurrentUserInfo.TypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.Price,
                    SourceTypeID = model.TypeID
                };
                List<string> recLst = new List<string>();
                // Signers come from the comma-separated relation.Signed. Each piece is used as it
                // is, without trimming or de-duplication, and every signer gets the sign-off
                // notice.
                if (relation != null && !string.IsNullOrWhiteSpace(relation.Signed))
                {
                    var signeds = relation.Signed.Split(',');

                    foreach (var item in signeds)
                    {
                        recLst.Add(item);
                    }

                    content.Append("请签收报价：【报价主题】" + model.Subject);
                    content.Append("【提交人】" + this.CurrentUserInfo.Name);
                    content.Append("【创建时间】" + DateTime.Now);
                    // The RESLINK token carries the quote id and the numeric
                    // CrmBizObjectType.Price value, which identify the quote the notice points to.
                    content.Append("『[RESLINK:查看详情|" + model.TypeID + "|" + Convert.ToInt32(CrmBizObjectType.Price) + "]』");

                    message.Content = content.ToString();
                    //发送消息
                    if (recLst != null && recLst.Count > 0)
                    {
                        // recLst is non-empty whenever Signed had text, because Split always
                        // yields at least one element.
                        new MessageManager().SendWithoutException(message, recLst, false, false);
                    }
                }

                if (relation != null && !string.IsNullOrWhiteSpace(relation.Auditor))
                {
                    // The list still holds the signers, so it is cleared before the auditors are
                    // added.
                    recLst.Clear();
                    // With WhereverPass every auditor is notified at once; any other check type
                    // notifies only the first id. Example: Auditor "u1,u2,u3" with a
                    // non-WhereverPass type sends to u1 only.
                    if (model.CheckType == CheckMethodType.WhereverPass)//三种情况  串行减签， 串行必签，并行必签
                    {
                        var auditors = relation.Auditor.Split(',');
                        foreach (var item in auditors)
                        {
                            recLst.Add(item);
                        }
                    }
                    else
                    {
                        var auditors = relation.Auditor.Split(',');
                        recLst.Add(auditors[0]);
                    }

                    // content still holds the signer text, so it is cleared before the approval
                    // notice is built.
                    content.Clear();
                    content.Append("请审批报价：【报价主题】" + model.Subject);
                    content.Append("【提交人】" + this.CurrentUserInfo.Name);
                    content.Append("【创建时间】" + DateTime.Now);
                    content.Append("『[RESLINK:查看详情|" + model.TypeID + "|" + Convert.ToInt32(CrmBizObjectType.Price) + "]』");

                    message.Content = content.ToString();
                    //发送消息
                    if (recLst != null && recLst.Count > 0)
                    {
                        new MessageManager().SendWithoutException(message, recLst, false, false);
                    }
                }

                // For an update this is the id passed in; for an insert, it is the id Insert
                // generated.
                return model.TypeID;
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
        /// Deletes only the quote row for this id. Unlike the list overload, it writes no log and
        /// leaves relations, attachments and product lines in place.
        /// </summary>
        public void Remove(string typeId, string mode)
        {
            try
            {

                dal.Delete(typeId);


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

        public void Remove(List<string> ids)
        {
            try
            {
                // A null list does nothing. For each id, the log entry is written before Delete,
                // because GetLogDescriptionBy reads the record and would fail once it is gone.
                if (ids != null)
                {
                    var annexDal = new AnnexManager();
                    var basicDal = new BasicObjectManagerDAL();
                    var productDal = new ProductManagerDAL();
                    foreach (var typeId in ids)
                    {
                        LogInfoManager.Singleton.AddLog(LogAction.DelData, CrmBizObjectType.Price, GetLogDescriptionBy(typeId));
                        dal.Delete(typeId);//删除报价
                        // After the quote row, its concern records, related-object links,
                        // attachments and product lines are removed. An exception stops the loop,
                        // and the ids handled before it stay removed.
                        basicDal.DeleteConcern(CrmBizObjectType.Price, typeId);
                        basicDal.DeleteBatchCoObjectRelation(CoObjectDirection.SelfWatch, CrmBizObjectType.Price, typeId);

                        annexDal.DelAll(CrmBizObjectType.Price, typeId);//删除附件
                        productDal.DeleteProduct(typeId, CrmBizObjectType.Price); //删除产品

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
        /// Runs the list query that matches filter.FlowType, using the deserialized JSONFilter and
        /// returnAll 1, then projects the results onto the requested columns. A blank JSONFilter or
        /// an unmatched FlowType leaves the list empty, giving a table with headers and no rows.
        /// </summary>
        public DataTable GetAllExportData(FlowFilter filter, List<string> ColumnName, int pageIndex, int pageSize)
        {
            try
            {
                List<PriceInfo> infoLists = new List<PriceInfo>();
                if (!string.IsNullOrWhiteSpace(filter.JSONFilter))
                {
                    Newtonsoft.Json.JsonSerializer jsSer = new Newtonsoft.Json.JsonSerializer();
                    switch (filter.FlowType)
                    {
                        case FlowType.Myself:
                            // The JSON is deserialized into the filter type the chosen list method
                            // expects. That method then applies its own defaults and current-user
                            // ids on top.
                            infoLists = GetListMine(jsSer.Deserialize<PriceMineFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter))), pageIndex, pageSize, 1).List;
                            break;
                        case FlowType.Check:
                            infoLists = GetListMineCheck(jsSer.Deserialize<PriceMineCheckFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter))), pageIndex, pageSize, 1).List;
                            break;
                        case FlowType.Sign:
                            infoLists = GetListMineSign(jsSer.Deserialize<PriceMineSignFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter))), pageIndex, pageSize, 1).List;
                            break;
                        case FlowType.All:
                            infoLists = GetListMineAll(jsSer.Deserialize<PriceMineAllFilter>(new Newtonsoft.Json.JsonTextReader(new System.IO.StringReader(filter.JSONFilter))), pageIndex, pageSize, 1).List;
                            break;
                        default:
                            break;
                    }
                }

                DataTable dtbl = new DataTable();
                // Header captions come from the export template. Columns whose captions coincide
                // are added once, and in each row the last such column in ColumnName supplies the
                // value.
                var dicts = GetColumnCHNNameDicts();
                string htKey;
                foreach (string colName in ColumnName)
                {
                    htKey = GetColumnCHNName(colName, dicts);
                    if (!dtbl.Columns.Contains(htKey))
                    {
                        dtbl.Columns.Add(htKey, typeof(object));
                    }
                }

                string propertyName;
                foreach (var info in infoLists)
                {
                    var type = info.GetType();
                    var dr = dtbl.NewRow();
                    foreach (string colName in ColumnName)
                    {
                        // Some export column names differ from PriceInfo property names and are
                        // mapped here; any other name is looked up as a property of the same name.
                        // Example: "CustName" reads CoInterunit_Name under the caption stored for
                        // "CustName".
                        propertyName = colName;
                        if (colName == "StatusName")
                        {
                            propertyName = "CheckStatusName";
                        }
                        else if (colName == "ProvidePriceSum")
                        {
                            propertyName = "PriceAmount";
                        }
                        else if (colName == "LinkManName")
                        {
                            propertyName = "CoContact_Name";
                        }
                        else if (colName == "CommodityDescription")
                        {
                            propertyName = "Remark";
                        }
                        else if (colName == "CompanyFax")
                        {
                            propertyName = "CoInterunit_Fax";
                        }
                        else if (colName == "CompanyTelphone")
                        {
                            propertyName = "CoInterunit_Telphone";
                        }
                        else if (colName == "CustName")
                        {
                            propertyName = "CoInterunit_Name";
                        }
                        else if (colName == "Email")
                        {
                            propertyName = "CoInterunit_Email";
                        }
                        else if (colName == "OrderOfSign")
                        {
                            propertyName = "CheckTypeName";
                        }

                        htKey = GetColumnCHNName(colName, dicts);
                        // A column with no matching public property keeps DBNull in that cell
                        // instead of causing an error.
                        if ((type.GetProperty(propertyName) != null) && dtbl.Columns.Contains(htKey))
                        {
                            dr[htKey] = type.GetProperty(propertyName).GetValue(info, null);
                        }
                    }
                    dtbl.Rows.Add(dr);
                }
                // One log entry covers the whole export and is written only after all rows are
                // built.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Price, "批量导出数据");
                return dtbl;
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
        /// Single-record export: it uses the same captions and name mapping as GetAllExportData,
        /// filled from GetDetailsInfo. An id with no record therefore ends in a ProgramException
        /// rather than an empty table.
        /// </summary>
        public DataTable GetExportData(string typeId, List<string> ColumnName)
        {
            try
            {
                DataTable dtbl = new DataTable();
                var dicts = GetColumnCHNNameDicts();
                string htKey;
                foreach (string colName in ColumnName)
                {
                    htKey = GetColumnCHNName(colName, dicts);
                    if (!dtbl.Columns.Contains(htKey))
                    {
                        dtbl.Columns.Add(htKey, typeof(object));
                    }
                }

                var info = GetDetailsInfo(typeId);
                string propertyName;
                var type = info.GetType();
                var dr = dtbl.NewRow();
                foreach (string colName in ColumnName)
                {
                    propertyName = colName;
                    if (colName == "StatusName")
                    {
                        propertyName = "CheckStatusName";
                    }
                    else if (colName == "ProvidePriceSum")
                    {
                        propertyName = "PriceAmount";
                    }
                    else if (colName == "LinkManName")
                    {
                        propertyName = "CoContact_Name";
                    }
                    else if (colName == "CommodityDescription")
                    {
                        propertyName = "Remark";
                    }
                    else if (colName == "CompanyFax")
                    {
                        propertyName = "CoInterunit_Fax";
                    }
                    else if (colName == "CompanyTelphone")
                    {
                        propertyName = "CoInterunit_Telphone";
                    }
                    else if (colName == "CustName")
                    {
                        propertyName = "CoInterunit_Name";
                    }
                    else if (colName == "Email")
                    {
                        propertyName = "CoInterunit_Email";
                    }
                    else if (colName == "OrderOfSign")
                    {
                        propertyName = "CheckTypeName";
                    }
                    htKey = GetColumnCHNName(colName, dicts);
                    if ((type.GetProperty(propertyName) != null) && dtbl.Columns.Contains(htKey))
                    {
                        dr[htKey] = type.GetProperty(propertyName).GetValue(info, null);
                    }
                }

                dtbl.Rows.Add(dr);
                // The log entry names the exported quote by its subject.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.Price, "导出一条数据:" + info.Subject);
                return dtbl;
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
        /// Returns the trimmed caption for a field key, or the key itself when the template has no
        /// entry. Example: "Email" with no entry in dicts stays "Email" as the header.
        /// </summary>
        public string GetColumnCHNName(string htKey, Hashtable dicts)
        {
            if (dicts.ContainsKey(htKey))
            {
                return dicts[htKey].ToString().Trim();
            }
            else
            {
                return htKey;
            }
        }

        private Hashtable GetColumnCHNNameDicts()
        {
            // Maps CoTableField to caption for the quote export template. Hashtable.Add throws on
            // a repeated CoTableField, which the export methods' handlers turn into a
            // ProgramException.
            Hashtable ht = new Hashtable();
            List<ConstDefineCustomSettingInfo> items = new TemplateFieldManager().GetFieldList(
            new FieldTemplateListQueryFilter()
            {
                CobjectType = CrmBizObjectType.Price,
                TemplateUsedType = FieldTemplateUsedType.Export
            }, null, null, null);
            foreach (ConstDefineCustomSettingInfo item in items)
            {
                ht.Add(item.CoTableField, item.TagObjectValue);
            }
            return ht;
        }

        #region 批注

        /// <summary>
        /// 获取批注列表
        /// </summary>
        /// <param name="typeID">报价ID</param>
        /// <returns>CommentInfo列表</returns>
        public List<CommentInfo> GetCommentList(string typeID)
        {
            try
            {
                // Each row becomes a CommentInfo through CommentEntityBuilder for the Price object
                // type; no rows gives an empty list.
                DataTable dt = dal.SelectCommentList(typeID);
                List<CommentInfo> list = new List<CommentInfo>();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(CommentEntityBuilder.Create(CrmBizObjectType.Price, dr));
                }
                return list;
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
        /// 增加批注
        /// </summary>
        /// <param name="commentInfo">批注信息</param>
        public void CommentAdd(CommentInfo commentInfo)
        {
            try
            {
                // The comment is stored before the recipients are worked out. If loading the quote
                // or building the notice fails afterwards, the inserted comment remains.
                dal.InsertComment(commentInfo);

                //批注消息
                var info = GetDetailsInfo(commentInfo.TypeID);
                if (info != null)
                {
                    List<string> recLst = new List<string>();
                    //当前用户不是创建人，则发消息
                    if (this.CurrentUserInfo.TypeID != info.CreatorTypeID && !string.IsNullOrEmpty(info.CreatorTypeID))
                    {
                        recLst.Add(info.CreatorTypeID);
                    }

                    //发给审批人和协作人
                    var listCoEmployee = new FlowCoEmployeeManager(CrmBizObjectType.Price).GetList(info.TypeID);
                    if (listCoEmployee != null && listCoEmployee.Count > 0)
                    {
                        foreach (var item in listCoEmployee)
                        {
                            // A co-employee is added unless they wrote the comment or are already
                            // listed, so each recipient appears once. Example: creator E1,
                            // co-employees E1 and E2, and commenter E2 yield only E1.
                            if (item.EmployeeTypeID != this.CurrentUserInfo.TypeID && !recLst.Contains(item.EmployeeTypeID))
                            {
                                recLst.Add(item.EmployeeTypeID);
                            }
                        }
                    }
                    //有消息接收者才发送消息
                    if (recLst != null && recLst.Count > 0)
                    {
                        // Sent as a system message under the admin identity, with PriceComment as
                        // the source type and the comment's quote id as SourceTypeID.
                        new MessageManager().SendWithoutException(new CrmImMessageInfo()
                        {
                            MsgType = MessageType.System,
                            Content = "报价【 " + info.Subject + " 】有了新的批注：" + commentInfo.Content + "『[RESLINK:查看详情|" + info.TypeID + "|" + Convert.ToInt32(CrmBizObjectType.Price) + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.PriceComment,
                            SourceTypeID = commentInfo.TypeID
                        }, recLst, false, false);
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
        /// 删除批注
        /// </summary>
        /// <param name="id">批注ID</param>
        public void CommentRemove(int id)
        {
            try
            {
                // Deletes by comment id only; no log entry or message follows.
                dal.DeleteComment(id);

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

        #region private methods

        //编辑记录日志
        private string GetLogDescription(PriceDetail newInfo)
        {
            // Captions come from template 1's detail-UI field list for quotes.
            var filter = new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.Price,
                FieldType = FieldTemplateFieldType.Field,
                TemplateId = 1,
                TemplateUsedType = FieldTemplateUsedType.DetailsUiUsed
            };

            var fieldList = new TemplateFieldManager().GetFieldList(filter, null, null, null);
            var content = new StringBuilder();

            // Each part is "caption:value" followed by LogInfoManager's separator. Subject and
            // SerialNumber are appended without an Exists check, so template 1 must contain both.
            // The department uses a fixed caption, and every other field is included only when the
            // template lists it.
            content.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            content.Append(fieldList.Find(item => item.CoTableField == "Subject").TagObjectValue + ":" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "StatusName"))
                content.Append(fieldList.Find(item => item.CoTableField == "StatusName").TagObjectValue + ":" + newInfo.PriceStatusName + LogInfoManager.Singleton.Seg);
            content.Append(fieldList.Find(item => item.CoTableField == "SerialNumber").TagObjectValue + ":" + newInfo.SerialNumber + LogInfoManager.Singleton.Seg);
            content.Append("归属部门:" + newInfo.DepartmentName + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "ProvidePriceSum"))
                content.Append(fieldList.Find(item => item.CoTableField == "ProvidePriceSum").TagObjectValue + ":" + newInfo.PriceAmount + LogInfoManager.Singleton.Seg);
            // The captions use export-style keys while the values come from the renamed model
            // properties, the same pairing the export mapping uses: CustName→CoInterunit_Name,
            // LinkManName→CoContact_Name, CommodityDescription→Remark.
            if (fieldList.Exists(item => item.CoTableField == "CustName"))
                content.Append(fieldList.Find(item => item.CoTableField == "CustName").TagObjectValue + ":" + newInfo. CoInterunit_Name + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "LinkManName"))
                content.Append(fieldList.Find(item => item.CoTableField == "LinkManName").TagObjectValue + ":" + newInfo.CoContact_Name + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Email"))
                content.Append(fieldList.Find(item => item.CoTableField == "Email").TagObjectValue + ":" + newInfo.CoInterunit_Email + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "CompanyFax"))
                content.Append(fieldList.Find(item => item.CoTableField == "CompanyFax").TagObjectValue + ":" + newInfo.CoInterunit_Fax + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "CompanyTelphone"))
                content.Append(fieldList.Find(item => item.CoTableField == "CompanyTelphone").TagObjectValue + ":" + newInfo.CoInterunit_Telphone + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "PriceDate"))
                content.Append(fieldList.Find(item => item.CoTableField == "PriceDate").TagObjectValue + ":" + newInfo.PriceDate + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Field1"))
                content.Append(fieldList.Find(item => item.CoTableField == "Field1").TagObjectValue + ":" + newInfo.Field1 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Field2"))
                content.Append(fieldList.Find(item => item.CoTableField == "Field2").TagObjectValue + ":" + newInfo.Field2 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Field3"))
                content.Append(fieldList.Find(item => item.CoTableField == "Field3").TagObjectValue + ":" + newInfo.Field3 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Num1"))
                content.Append(fieldList.Find(item => item.CoTableField == "Num1").TagObjectValue + ":" + newInfo.Num1 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Num2"))
                content.Append(fieldList.Find(item => item.CoTableField == "Num2").TagObjectValue + ":" + newInfo.Num2 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Date1"))
                content.Append(fieldList.Find(item => item.CoTableField == "Date1").TagObjectValue + ":" + newInfo.Date1 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Date2"))
                content.Append(fieldList.Find(item => item.CoTableField == "Date2").TagObjectValue + ":" + newInfo.Date2 + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Combox1Name"))
                content.Append(fieldList.Find(item => item.CoTableField == "Combox1Name").TagObjectValue + ":" + newInfo.Combox1Name + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Combox2Name"))
                content.Append(fieldList.Find(item => item.CoTableField == "Combox2Name").TagObjectValue + ":" + newInfo.Combox2Name + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "Description"))
                content.Append(fieldList.Find(item => item.CoTableField == "Description").TagObjectValue + ":" + newInfo.Description + LogInfoManager.Singleton.Seg);
            if (fieldList.Exists(item => item.CoTableField == "CommodityDescription"))
                content.Append(fieldList.Find(item => item.CoTableField == "CommodityDescription").TagObjectValue + ":" + newInfo.Remark + LogInfoManager.Singleton.Seg);
            return content.ToString();
        }

        private string GetLogDescriptionBy(string typeId)
        {
            // Re-reads the stored quote by id and formats it, so callers must pass an id whose
            // record still exists.
            return GetLogDescription(GetDetailsInfo(typeId));
        }

        #endregion

        #region 列自定义设置

        /// <summary>
        /// 报价产品明细列的固定顺序（字段名去掉 TAG_Price_Commodity_ 前缀），SortOrder 依次为 1、2……
        /// </summary>
        private static readonly string[] ProductFieldOrder = { "SerialNumber", "Name", "Qty", "Price", "Sum", "Discount", "DiscountPrice", "DiscountSum",
            "TaxRate", "TaxPrice", "TaxSum", "Tax", "Field1", "Classification1", "Unit", "Note", "Num1", "Num2", "Num3", "Date1", "Date2",
            "Text1", "Text2", "Text3", "Text4", "Text5" };

        /// <summary>
        /// 取全局产品模板列名的报价产品明细列
        /// </summary>
        private static readonly Dictionary<string, string> ProductFieldNameKeys = new Dictionary<string, string> {
            { "SerialNumber", "TAG_COMMODITY_SERIALNUMBER" }, { "Name", "TAG_COMMODITY_NAME" }, { "Price", "TAG_COMMODITY_PRICE" },
            { "Field1", "TAG_COMMODITY_FIELD1" }, { "Classification1", "TAG_COMMODITY_CLASSIFICATION1" }, { "Unit", "TAG_COMMODITY_UNIT" } };

        /// <summary>
        /// 将产品的列名用全局的替换，并给产品列固定的排序
        /// </summary>
        public List<ConstDefineCustomSettingInfo> SetProductFiledNames(List<ConstDefineCustomSettingInfo> detailFileds)
        {
            // Only fields whose TagObjectName starts with "TAG_Price_Commodity_" and whose suffix
            // appears in ProductFieldOrder are changed. Suffixes listed in ProductFieldNameKeys
            // also take their caption from the global product template 1. The fields are changed
            // in place, and the same list is returned.
            if (detailFileds != null && detailFileds.Count > 0)
            {
                Dictionary<string, string> productDetailDictionary = new ZalvoLio.PubBusiness.Template.TemplateFieldManager(CurrentUserInfo).GetFieldNameDicts(
                    new FieldTemplateFilterBase() { CobjectType = CrmBizObjectType.Product, TemplateId = 1, FieldTemplateKeyType = FieldTemplateKeyType.CoTableField },
                    new List<string>(ProductFieldNameKeys.Values));
                // When the product template yields no names, nothing is changed, including sort
                // orders.
                if (productDetailDictionary != null && productDetailDictionary.Count > 0)
                {
                    foreach (var item in detailFileds)
                    {
                        const string prefix = "TAG_Price_Commodity_";
                        if (item.TagObjectName == null || !item.TagObjectName.StartsWith(prefix))
                        {
                            continue;
                        }
                        // The suffix must match a ProductFieldOrder entry exactly, using
                        // Array.IndexOf's default string equality, or the field is skipped.
                        // Example: "TAG_Price_Commodity_Price" gives key "Price" at index 3, so
                        // SortOrder 4 and the caption from TAG_COMMODITY_PRICE.
                        // "TAG_Price_Commodity_Qty" gets SortOrder 3 and keeps its caption.
                        string key = item.TagObjectName.Substring(prefix.Length);
                        int index = Array.IndexOf(ProductFieldOrder, key);
                        if (index < 0)
                        {
                            continue;
                        }
                        string nameKey;
                        if (ProductFieldNameKeys.TryGetValue(key, out nameKey))
                        {
                            // The dictionary indexer throws KeyNotFoundException if the product
                            // template returned no entry for that key. This method has no handler,
                            // so the exception reaches the caller unwrapped.
                            item.TagObjectValue = productDetailDictionary[nameKey];
                        }
                        item.SortOrder = index + 1;
                    }
                }
            }
            return detailFileds;
        }

        /// <summary>
        /// 重新定义动态字段的排序规则：没有排序号的按 0
        /// </summary>
        public int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            // Usable as a Comparison for List.Sort. Missing SortOrder values are written back as 0
            // on the items themselves, so sorting also fills them in. Example: a with no order and
            // b with 2 compare as 0 against 2, giving a negative result, so a sorts first.
            if (!a.SortOrder.HasValue)
            {
                a.SortOrder = 0;
            }
            if (!b.SortOrder.HasValue)
            {
                b.SortOrder = 0;
            }
            return a.SortOrder.Value.CompareTo(b.SortOrder.Value);
        }

        /// <summary>
        /// 得到报价单的动态扩展字段列表
        /// </summary>
        public List<ConstDefineCustomSettingInfo> GetExtFiledsList(int? templateID)
        {
            try
            {
                // Each row becomes a ConstDefineCustomSettingInfo, and an empty table gives an
                // empty list. Failures are logged with the data-access error text rather than the
                // unknown-error text used elsewhere.
                DataTable dt = new ZalvoLio.Business.Flow.PriceManagerDAL().SelectExtFiledsList(templateID);
                List<ConstDefineCustomSettingInfo> list = new List<ConstDefineCustomSettingInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ConstDefineCustomSettingInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
}
