/*
 * Business layer for sales register records. It fills in defaults on list, statistics and export
 * filters, passes them to SalesLogManagerDAL, and turns the returned DataTables into model lists
 * with a total count. It also drives creating, editing and deleting a record together with its
 * product lines, object relations, payment entries and reminder messages. The constructor fills
 * the shared dal field: some methods replace it with a fresh instance before use, some build a
 * local DAL, and the statistics and payment-log methods use whatever instance the field holds.
 * Most public methods rethrow CrmCustomException unchanged and log any other exception before
 * replacing it with a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using System.Linq;
using System.Collections;

using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 交易记录
    /// </summary>
    public class SalesRegisterManager : CrmBllBase
    {
        #region 属性
        /// <summary>
        /// The DAL instance shared across calls. GetList, GetList_ColTotal, RemoveById, Save and
        /// GetSalesLogListForExport overwrite it with a new instance. The statistics queries,
        /// GetGatherMoneyLogList, RemoveGatherMoney, GatherMoneyAdd and GetReturnedMoneyLog use
        /// whichever instance it holds at that moment.
        /// </summary>
        SalesLogManagerDAL dal = null;
        #endregion

        #region 构造方法
        /// <summary>
        /// Creating the DAL here means the field is set before any method runs, including those
        /// that use it without reassigning it, such as the statistics queries and
        /// RemoveGatherMoney.
        /// </summary>
        public SalesRegisterManager()
        {
            dal = new SalesLogManagerDAL();
        }
        #endregion

        #region 交易记录

        #region GetExchangeLogList
        /// <summary>
        /// 获得销售记录列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public ListAndTotalCount<ExchangeLogListModel> GetList(ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            // Fills in the filter in place and returns one page of records. Each unset criterion
            // gets a default, and the money and date bounds go through ChkChange. Each returned
            // row becomes an ExchangeLogListModel with its product quantity added. Because the
            // caller's filter object is changed, any reuse of it afterwards sees the defaults
            // written here.
            try
            {
                // Init runs first, so the null and empty checks below apply to the filter as Init
                // leaves it.
                search.Init();
                // A fresh DAL replaces the shared field. Later methods that read the field without
                // reassigning it will use this instance.
                dal = new SalesLogManagerDAL();

                // The company name is always looked up and overwrites whatever the caller put on
                // the filter. GetCompanyName falls back to the OWNER_COMPANY resource text when
                // the DAL returns nothing.
                search.CompanyName = GetCompanyName();

                //是否完结
                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    // An empty IsComplete becomes "0"; any value the caller supplied is kept as
                    // is.
                    search.IsComplete = "0";
                }

                //交易金额
                if (!search.LowerSum.HasValue)
                {
                    // A missing lower amount becomes 0, so with no bounds at all the range runs
                    // from 0 to the upper default below.
                    search.LowerSum = 0;
                }
                if (!search.UpperSum.HasValue)
                {
                    // With no upper bound the range tops out at 100000000000. Together with the
                    // lower default, a filter with neither bound covers 0 to 100000000000.
                    search.UpperSum = 100000000000;
                }
                // The nullable bounds are copied into locals because ref arguments need plain
                // variables. ChkChange may rewrite the pair, and the results are written back so
                // the DAL receives the adjusted values.
                decimal L_sum = search.LowerSum.Value;
                decimal U_sum = search.UpperSum.Value;
                CrmBllBase.ChkChange(ref L_sum, ref U_sum);
                search.LowerSum = L_sum;
                search.UpperSum = U_sum;

                //成交日期
                if (!search.DateLowerLimit.HasValue)
                {
                    // With no start date the window begins three months before now; with no end
                    // date it ends at now. Both use the server clock at the moment of the call.
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }

                //排序
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    // An empty EmployeeTypeID is replaced with the current user's TypeID, but a
                    // caller-supplied one is kept. The customer statistics methods below instead
                    // always overwrite it.
                    search.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                }
                if (string.IsNullOrEmpty(search.SortField))
                {
                    // The default sort is newest creation first, written as the raw expression
                    // a.CreateDate DESC. GetListModel and GetSalesLogListForExport default to
                    // SellingDate DESC instead.
                    search.SortField = "a.CreateDate DESC";
                }

                // The date bounds get the same ChkChange round trip as the money bounds. This
                // happens after defaulting, so a filter with only a start date is paired with now
                // before the check.
                DateTime L_date = search.DateLowerLimit.Value;
                DateTime U_date = search.DateUpperLimit.Value;
                CrmBllBase.ChkChange(ref L_date, ref U_date);
                search.DateLowerLimit = L_date;
                search.DateUpperLimit = U_date;

                if (string.IsNullOrEmpty(search.Department))
                {
                    // An empty Department becomes "001"; a non-empty value passes through
                    // unchanged.
                    search.Department = "001";
                }

                int TotalCount = 0;
                // The DAL returns a single page for pageIndex and pageSize. The total across all
                // pages is read from the RecordCount column of the first row, so an empty page
                // leaves TotalCount at 0.
                DataTable table = dal.GetList(search, pageIndex, pageSize);
                if (table != null && table.Rows.Count >= 1)
                {
                    TotalCount = Convert.ToInt32(table.Rows[0]["RecordCount"]);     //总记录数
                }

                List<ExchangeLogListModel> list = new List<ExchangeLogListModel>();

                // Each row makes one extra SelectProductQTY call with the record's TypeID. A page
                // of 20 rows therefore costs 21 DAL calls in total.
                foreach (DataRow row in table.Rows)
                {
                    ExchangeLogListModel info = new ExchangeLogListModel(row);
                    info.productNum = dal.SelectProductQTY(info.TypeID);
                    list.Add(info);
                }
                ListAndTotalCount<ExchangeLogListModel> result = new ListAndTotalCount<ExchangeLogListModel>();
                // The count read above is reported only when ChkDataTableHasRow accepts the table;
                // otherwise the result carries 0 together with an empty list.
                if (base.ChkDataTableHasRow(table))
                {
                    result.TotalCount = TotalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = list;
                return result;
            }
            catch (CrmCustomException ex)
            {
                // CrmCustomException and its subclasses pass through unchanged and are not logged.
                // Every other exception falls to the next handler.
                throw;
            }
            catch (Exception ex)
            {

                // Other exceptions are logged with the UNKNOWN_ERROR text followed by the full
                // exception. They are then replaced by a ProgramException built from the message
                // alone, so the full exception text survives only in the log.
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
           
        }
        #endregion

        #region 列合计
        public DataTable GetList_ColTotal(ExchangeLogListFilter search)
        {
            // Applies the same defaults and ChkChange adjustments as GetList, then returns the
            // DAL's table for the column totals. Any change to GetList's defaults needs the same
            // change here, or the totals would be computed over a different filter than the rows
            // the list shows.
            try
            {
                search.Init();
                dal = new SalesLogManagerDAL();

                search.CompanyName = GetCompanyName();

                //是否完结
                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }

                //交易金额
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = 0;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = 100000000000;
                }
                decimal L_sum = search.LowerSum.Value;
                decimal U_sum = search.UpperSum.Value;
                CrmBllBase.ChkChange(ref L_sum, ref U_sum);
                search.LowerSum = L_sum;
                search.UpperSum = U_sum;

                //成交日期
                if (!search.DateLowerLimit.HasValue)
                {
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }

                //排序
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                }
                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }

                DateTime L_date = search.DateLowerLimit.Value;
                DateTime U_date = search.DateUpperLimit.Value;
                CrmBllBase.ChkChange(ref L_date, ref U_date);
                search.DateLowerLimit = L_date;
                search.DateUpperLimit = U_date;

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                // Page index and size are both 0 here. The trailing true is the only other
                // difference from the paged call in GetList, and the DAL's table is returned
                // without conversion.
                DataTable list = dal.GetList(search, 0, 0, true);

                return list;
               
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region GetExchangeLogList
        /// <summary>
        /// 获得交易记录列表
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex">当前页</param>
        /// <param name="pageSize">页大小</param>
        /// <returns></returns>
        public ListAndTotalCount<ExchangeLogInfo> GetListModel(ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            // Fills in the filter the same way as GetList, except the default sort is SellingDate
            // DESC. It then maps each row to the ExchangeLogInfo model rather than the list model.
            // Total-count rules match GetList, but no per-row product quantity is fetched.
            try
            {
                search.Init();
                dal = new SalesLogManagerDAL();

                search.CompanyName = GetCompanyName();

                //是否完结
                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }

                //交易金额
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = 0;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = 100000000000;
                }
                decimal L_sum = search.LowerSum.Value;
                decimal U_sum = search.UpperSum.Value;
                CrmBllBase.ChkChange(ref L_sum, ref U_sum);
                search.LowerSum = L_sum;
                search.UpperSum = U_sum;

                //成交日期
                if (!search.DateLowerLimit.HasValue)
                {
                    //当没有设置日期限定时，默认设定最近3个月
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }

                //排序
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                }
                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "SellingDate DESC";
                }

                DateTime L_date = search.DateLowerLimit.Value;
                DateTime U_date = search.DateUpperLimit.Value;
                CrmBllBase.ChkChange(ref L_date, ref U_date);
                search.DateLowerLimit = L_date;
                search.DateUpperLimit = U_date;

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int TotalCount = 0;
                // This query runs on a newly created DAL rather than on the field instance
                // refreshed a few lines above.
                DataTable table = new SalesLogManagerDAL().GetList(search, pageIndex, pageSize);
                if (table != null && table.Rows.Count >= 1)
                {
                    TotalCount = Convert.ToInt32(table.Rows[0]["RecordCount"]);     //总记录数
                }

                List<ExchangeLogInfo> list = new List<ExchangeLogInfo>();

                // Each row is read twice. ExchangeLogInfo takes the columns it knows, and an
                // ExchangeLogListModel built from the same row supplies the display values copied
                // below, some under other names: Buyer into BuyerName, Job into Field3,
                // OfficePhone into Field4, MobilePhone into Field5, Creator into CreatorName.
                foreach (DataRow row in table.Rows)
                {
                    ExchangeLogListModel infoM = new ExchangeLogListModel(row);
                    ExchangeLogInfo info = new ExchangeLogInfo(row);
                    info.BuyerName = infoM.Buyer;
                    info.ArMoney = infoM.ArMoney;
                    info.Field3 = infoM.Job;
                    info.Field4 = infoM.OfficePhone;
                    info.Field5 = infoM.MobilePhone;
                    info.Sum = infoM.Sum;
                    info.CreatorName = infoM.Creator;
                    info.Department = infoM.DepartmentName;
                    info.VirtualProfit = infoM.VirtualProfit;
                    info.Seller = infoM.Seller;

                    list.Add(info);
                }
                ListAndTotalCount<ExchangeLogInfo> result = new ListAndTotalCount<ExchangeLogInfo>();
                if (base.ChkDataTableHasRow(table))
                {
                    result.TotalCount = TotalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = list;
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 获得公司名称
        /// </summary>
        /// <returns></returns>
        public string GetCompanyName()
        {
            // Each call queries the DAL again, with no caching. A null or empty name falls back to
            // the localised OWNER_COMPANY text, so an empty result is possible only if that
            // resource is itself empty.
            string result = new SalesLogManagerDAL().GetCommpanyName();
            if (string.IsNullOrEmpty(result))
            {
                result = UILang.SalesLogManage.OWNER_COMPANY;
            }
            return result;
        }

        /// <summary>
        /// 检查销售记录变成交易记录设置
        /// </summary>
        public void CheckIsSaleTaskToRegister(string IsSaleTaskToRegister)
        {

        }

        #region 新建 修改 删除

        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="model"></param>
        public string Add(ExchangeLogInfo model)
        {
            try
            {
                // Returns the key produced by InsertModel. Save treats a null or empty return as a
                // failed insert and skips every follow-up write tied to the new record.
                return new SalesLogManagerDAL().InsertModel(model);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="model"></param>
        public void Update(ExchangeLogInfo model)
        {
            try
            {
                // Writes the model through a new DAL. Unlike Add it returns nothing, so Save keeps
                // using the TypeID already on the model.
                new SalesLogManagerDAL().UpdateModel(model);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids"></param>
        public void RemoveById(List<string> ids)
        {
            try
            {
                // For each id, the record and its dependent data are removed in a fixed order: the
                // record row, DeleteOther, two-way object relations, attachments, favourites, then
                // product lines. The four DAL objects are created once and reused for every id,
                // and an empty list does nothing.
                if (!ids.Equals(null))
                {
                    BasicObjectManagerDAL m_Dal = new BasicObjectManagerDAL();
                    dal = new SalesLogManagerDAL();
                    ProductManagerDAL productDAL = new ProductManagerDAL();
                    AnnexManagerDAL annexDal = new AnnexManagerDAL();
                    foreach (string id in ids)
                    {
                        //删除销售记录
                        dal.Delete(id);

                        dal.DeleteOther(id);

                        //删除关联对象
                        m_Dal.DeleteBatchCoObjectRelation(CoObjectDirection.Double, CrmBizObjectType.SalesRegister, id);

                        //删除对应附件
                        annexDal.delAll(CrmBizObjectType.SalesRegister, id);

                        //删除加星星
                        m_Dal.DeleteBatchFavoriteByObject(CrmBizObjectType.SalesRegister, id);

                        #region 删除产品关联数据
                        // Product lines are keyed by the record id plus the SalesRegister object
                        // type, the same pair Save uses when inserting them.
                        productDAL.DeleteProduct(id, CrmBizObjectType.SalesRegister);//产品列表
                        #endregion
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 销售登记
        /// <summary>
        /// 检查是否允许录新记录
        /// </summary>
        public bool IsSalesRegisterRecord(String typeId)
        {
            try
            {
                // The answer depends only on whether rows exist: any row returned for typeId gives
                // false, and a table ChkDataTableHasRow rejects gives true.
                DataTable table = new SalesLogManagerDAL().GetSalesRegisterRecord(typeId);
                if (base.ChkDataTableHasRow(table))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从表里面提取出所有显示的信息信息
        /// </summary>
        /// <param name="typeId">主键</param>
        /// <returns></returns>
        public ExchangeLogInfo GetDetailBy(String typeId)
        {
            try
            {
                // When nothing matches, a default-constructed ExchangeLogInfo is returned instead
                // of null. Callers therefore always receive an object and must inspect its fields
                // to tell a missing record apart.
                DataTable result = new SalesLogManagerDAL().GetDetailBy(typeId);
                if (base.ChkDataTableHasRow(result))
                {
                    return new ExchangeLogInfo(result.Rows[0]);
                }
                else
                {
                    return new ExchangeLogInfo();
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 提取Excel导出数据
        /// </summary>
        /// <param name="typeId">编号ID</param>
        /// <returns>Excel导出实体</returns>
        public ExchangeLogExportInfo GetEntityExportBy(string typeId)
        {
            try
            {
                // Same found-or-empty rule as GetDetailBy, but reading the export projection.
                // GetExportData calls this once per id, so an unknown id yields a row of default
                // values rather than an error.
                DataTable result = new SalesLogManagerDAL().SelectEntityExportBy(typeId);
                if (base.ChkDataTableHasRow(result))
                {
                    return new ExchangeLogExportInfo(result.Rows[0]);
                }
                else
                {
                    return new ExchangeLogExportInfo();
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取相关对象名称
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public string GetCoInterunitName(String typeId)
        {
            try
            {
                // Straight pass-through to the DAL on a new instance; only the exception handling
                // is added here.
                return new SalesLogManagerDAL().GetCoInterunitName(typeId);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="model"></param>
        /// <param name="productSelInfo"></param>
        /// <param name="crmBizObject"></param>
        /// <param name="coObjectID"></param>
        /// <param name="coObjectOP"></param>
        public void Save(ExchangeLogInfo model, List<ProductSelectInfo> productSelInfo, CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP)
        {
            // Creates or updates a sales record depending on whether model.TypeID is empty. It
            // keeps the record's product lines, customer and other relations and first payment
            // entry in step, then rebuilds its delivery and payment reminders. This method opens
            // no transaction itself; the DAL calls run one after another in the order written.
            try
            {
                dal = new SalesLogManagerDAL();
                
                // In the trial edition, once SelectSalesRegisterRecordTotal reports 100 or more
                // records, saving throws a BusinessException. The check runs before the
                // new-versus-edit branch, so at the cap edits are refused as well as inserts.
                if (Configuration.Instance.isTrialVer)
                {
                    if (dal.SelectSalesRegisterRecordTotal() >= 100)
                    {
                        throw new BusinessException(String.Format(UILang.Base.TrialVer_MAXData_INFO, "交易记录", 100));
                    }
                }

                model.Init();
                model.Type = "Type";
                //所在部门范围为自己
                if (!model.DepartmentRange.HasValue)
                {
                    // Unset DepartmentRange and ArMoney both become 0 before the write, so the
                    // insert or update always receives a value for each.
                    model.DepartmentRange = 0;
                }

                if (!model.ArMoney.HasValue)
                {
                    model.ArMoney = 0;
                }
                #region 新增
                if (String.IsNullOrEmpty(model.TypeID))
                {
                    // A new record is stamped with the current user as creator. On edits
                    // CreatorTypeID stays as the caller sent it, and that value is also what the
                    // edit-path payment entry records.
                    model.CreatorTypeID = this.CurrentUserInfo.TypeID;

                    // The key returned by Add is stored on the model so the date, payment,
                    // product, relation and reminder steps can all reference the new record.
                    model.TypeID = this.Add(model);

                    // If the insert yields no key, every dependent write for the new record is
                    // skipped. The message section after the branch still runs.
                    if (!string.IsNullOrEmpty(model.TypeID))
                    {
                        // Delivery and payment dates are written by separate DAL calls after the
                        // main insert. The delivery update also takes the linkman id.
                        dal.UpdateDeliveryDate(model.DeliveryDate, model.LinkManTypeID, model.TypeID);
                        dal.UpdateGetMoneyDate(model.GetMoneyDate, model.TypeID);


                        // A positive PayMoney at creation becomes the first payment entry, added
                        // through GatherMoneyAdd with byAddRegister true. Zero, negative or null
                        // amounts add no entry.
                        if (model.PayMoney.HasValue)
                        {
                            if (model.PayMoney > 0)
                            {
                                //添加回款
                                this.GatherMoneyAdd(new GatherMoneyLogInfo() { CoSaleRegisterTypeID = model.TypeID, CreatorTypeID = model.CreatorTypeID, Description = "新增交易记录时同时回款", nGetMoney = model.PayMoney }, true);
                            }
                        }

                        //插入关联产品信息
                        if (null != productSelInfo && productSelInfo.Count > 0)
                        {
                            // Each selected product is inserted after null Amount, Price,
                            // TotalPrice and Discount are replaced by 0. No total is computed
                            // here: a line sent with only Price 10 and Amount 2 is stored with
                            // TotalPrice 0 and Discount 0.
                            ProductManagerDAL m_ProductDal = new ProductManagerDAL();

                            foreach (ProductSelectInfo selected in productSelInfo)
                            {
                                selected.Amount = selected.Amount.HasValue ? selected.Amount : 0;
                                selected.Price = selected.Price.HasValue ? selected.Price : 0;
                                selected.TotalPrice = selected.TotalPrice.HasValue ? selected.TotalPrice : 0;
                                selected.Discount = selected.Discount.HasValue ? selected.Discount : 0;
                                m_ProductDal.InsertProduct(model.TypeID, selected, CrmBizObjectType.SalesRegister);
                            }
                        }

                        // Customer is excluded here because the call below always links the buyer
                        // as the customer. A related object is linked only when its type is
                        // present and its id is not blank.
                        if (crmBizObject.HasValue && !string.IsNullOrWhiteSpace(coObjectID) && crmBizObject != CrmBizObjectType.Customer)
                        {
                            new BasicObjectManagerDAL().InsertCoObjectRelation(
                                                CoObjectDirection.Double,
                                                CrmBizObjectType.SalesRegister,
                                                model.TypeID,
                                                crmBizObject.Value,
                                                coObjectID,
                                                0,
                                                "",
                                                coObjectOP);
                        }

                        // 客户信息与交易记录关联
                        new BasicObjectManagerDAL().InsertCoObjectRelation(
                                            CoObjectDirection.Double,
                                            CrmBizObjectType.SalesRegister,
                                            model.TypeID,
                                            CrmBizObjectType.Customer,
                                            model.BuyerTypeID,
                                            0,
                                            "",
                                            "");
                    }
                }
                #endregion
                #region 编辑
                else
                {
                    // The old buyer link is read before Update overwrites the record. This lets it
                    // be compared with the new BuyerTypeID when the customer relation is fixed up
                    // below.
                    string oldInterunit = dal.getSaleRegisterInterunit(model.TypeID);

                    //处理收款为 0 时不能修改回款
                    if (dal.CanEditPayMoney(model.TypeID))
                    {
                        //支持修改已收款金额
                        //判断是否已经添加回款，产生了首次回款

                        if (dal.ExistGatherMoney(model.TypeID))
                        {
                            //更新首次回款金额
                            dal.UpdateFirstGatherMoney(model.TypeID, model.PayMoney);
                        }
                        else
                        {
                            // Reached only when no payment entry exists yet. A positive PayMoney
                            // creates one, passing byAddRegister true, while zero or null leaves
                            // the record without payments. When an entry already exists, the first
                            // one is updated instead, so editing changes the amount rather than
                            // adding a second entry.
                            if (model.PayMoney.HasValue)
                            {
                                if (model.PayMoney > 0)
                                {
                                    //添加回款
                                    this.GatherMoneyAdd(new GatherMoneyLogInfo() { CoSaleRegisterTypeID = model.TypeID, CreatorTypeID = model.CreatorTypeID, Description = "修改交易记录时同时回款", nGetMoney = model.PayMoney }, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        //表单未提交收款时，应该取出数据表里面的原有数据填充表单。
                        model.PayMoney = dal.SelectOldPayMoney(model.TypeID);
                    }

                    // Update runs after PayMoney has been settled. When payment editing is not
                    // allowed, the stored amount is therefore written back rather than the form's
                    // value.
                    this.Update(model); //更新交易记录

                    //预定交货日期
                    dal.UpdateDeliveryDate(model.DeliveryDate, model.LinkManTypeID, model.TypeID);
                    //预定回款日期
                    dal.UpdateGetMoneyDate(model.GetMoneyDate, model.TypeID);

                    #region 关联数据处理

                    // 修改产品列表
                    ProductManagerDAL m_ProductDal = new ProductManagerDAL();
                    // Product lines are replaced wholesale: every existing line is deleted, then
                    // the submitted ones are inserted. A null or empty productSelInfo therefore
                    // leaves the edited record with no products.
                    m_ProductDal.DeleteProduct(model.TypeID, CrmBizObjectType.SalesRegister);
                    if (null != productSelInfo)
                    {
                        foreach (ProductSelectInfo selected in productSelInfo)
                        {
                            selected.Amount = selected.Amount.HasValue ? selected.Amount : 0;
                            selected.Price = selected.Price.HasValue ? selected.Price : 0;
                            selected.TotalPrice = selected.TotalPrice.HasValue ? selected.TotalPrice : 0;
                            selected.Discount = selected.Discount.HasValue ? selected.Discount : 0;
                            m_ProductDal.InsertProduct(model.TypeID, selected, CrmBizObjectType.SalesRegister);
                        }
                    }

                    #endregion

                    //更新客户关联
                    if (oldInterunit == model.BuyerTypeID)
                    {
                        //不修改
                    }
                    else
                    {
                        // The customer relation changes only when the buyer differs: the old
                        // two-way link is deleted and a new one inserted. An unchanged buyer keeps
                        // its existing relation row untouched.
                        BasicObjectManagerDAL baseDal = new BasicObjectManagerDAL();

                        //删除客户记录
                        baseDal.DeleteSingleCoObjectRelation(CrmBizObjectType.SalesRegister, model.TypeID, CrmBizObjectType.Customer, oldInterunit, CoObjectDirection.Double);

                        //插入客户记录
                        baseDal.InsertCoObjectRelation(CoObjectDirection.Double, CrmBizObjectType.SalesRegister, model.TypeID, CrmBizObjectType.Customer, model.BuyerTypeID, 0, "", "");
                    }

                }
                #endregion

                //消息处理
                MessageManager m_Message = new MessageManager();
                // All messages sourced from this record are removed before reminders are rebuilt.
                // Re-saving therefore does not stack reminders for dates that were changed or
                // dropped.
                m_Message.Remove(MessageSourceType.SalesRegister, model.TypeID);

                #region 创建交货提醒
                //插入消息表 交货提醒
                if (!string.IsNullOrWhiteSpace(model.DeliveryDate))
                {
                    //默认消息接收人
                    List<String> arrEmployeeIDs = new List<string>();
                    // Each reminder goes only to the user doing the save, with the admin id as
                    // sender.
                    arrEmployeeIDs.Add(this.CurrentUserInfo.TypeID);
                    //设置提醒时间
                    int currTimes = 1;
                    //拆分交货日期      
                    string[] arrTypeId = model.DeliveryDate.TrimEnd(',').Split(',');
                    // DeliveryDate holds comma-separated dates with any trailing comma trimmed.
                    // Each entry becomes one reminder whose BeginSendTime is that date, numbered
                    // by batch: for "d1,d2," two reminders are sent for batches 1 and 2. An entry
                    // Convert.ToDateTime cannot parse throws and ends in the generic handler.
                    foreach (var typeId in arrTypeId)
                    {
                        // The content embeds the date string, the batch number and a RESLINK token
                        // carrying the record id and the numeric SalesRegister type. The message
                        // is sent through SendWithoutException with both trailing flags false.
                        m_Message.SendWithoutException(new CrmImMessageInfo()
                        {
                            //消息类型
                            MsgType = MessageType.Guide,
                            //消息内容
                            Content = "提醒交货通知：某交易记录设定于" + typeId + "交付第" + currTimes + "批货。" +  
                                                            "『[RESLINK:查看详情|" + model.TypeID + "|" + (int)CrmBizObjectType.SalesRegister + "]』",
                            SenderName = "管理员",//发送者姓名
                            //发送者类型
                            SenderTypeID = ConstDefined.AdminTypeID,
                            //提醒时间
                            BeginSendTime = Convert.ToDateTime(typeId),
                            //已读状态
                            IsRead = false,
                            //消息来源类型
                            SourceType = MessageSourceType.SalesRegister,
                            //消息来源ID
                            SourceTypeID = model.TypeID,
                        }, arrEmployeeIDs,false,false);
                        // The batch number grows by one per date, so reminder numbering follows
                        // the order of dates in the string.
                        currTimes++;
                    }
                }
                #endregion

                #region 创建回款提醒

                //插入消息表 回款提醒
                if (!string.IsNullOrWhiteSpace(model.GetMoneyDate))
                {
                    //默认消息接收人
                    List<String> arrEmployeeIDs2 = new List<string>();
                    arrEmployeeIDs2.Add(this.CurrentUserInfo.TypeID);
                    // Payment reminders follow the same pattern with their own counter.
                    // GetMoneyDate is trimmed of commas at both ends, whereas DeliveryDate above
                    // loses only trailing ones.
                    int currTimes2 = 1;
                    //拆分回款日期      
                    string[] arrTypeId2 = model.GetMoneyDate.Trim(',').Split(',');
                    foreach (var typeId in arrTypeId2)
                    {
                        m_Message.SendWithoutException(new CrmImMessageInfo()
                        {
                            //消息类型
                            MsgType = MessageType.Guide,
                            //消息内容
                            Content = "提醒回款通知：某交易记录设定于" + typeId + "交付第" + currTimes2 + "次款。" +  
                                                            "『[RESLINK:查看详情|" + model.TypeID + "|" + (int)CrmBizObjectType.SalesRegister + "]』",
                            SenderName = "管理员",//发送者姓名
                            //发送者类型
                            SenderTypeID = ConstDefined.AdminTypeID,
                            //提醒时间
                            BeginSendTime = Convert.ToDateTime(typeId),
                            //已读状态
                            IsRead = false,
                            //消息来源类型
                            SourceType = MessageSourceType.SalesRegister,
                            //消息来源ID
                            SourceTypeID = model.TypeID,
                        }, arrEmployeeIDs2,false,false);
                        currTimes2++;
                    }
                }
                #endregion
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 客户满意度统计部分

        /// <summary>
        /// 统计表（客户满意度统计部分）
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>ListAndTotalCount<CustomerSaleStatisticsInfo></returns>
        public ListAndTotalCount<CustomerSaleStatisticsInfo> GetCustomerSaleStatisticsList( CustomerSaleStatisticsFilter filter )
        {
            // Fills in the customer satisfaction statistics filter and runs the paged query on the
            // shared dal field. Rows become CustomerSaleStatisticsInfo, and the total comes from
            // the RecordCount column. The result is built inside the try and returned after it, so
            // a normal return is never null.
            ListAndTotalCount<CustomerSaleStatisticsInfo> ResultVal = null;
            try
            {
            List<CustomerSaleStatisticsInfo> CustomerSaleStatisticsList = new List<CustomerSaleStatisticsInfo>();

            //参数过滤
            filter.Keywords = string.IsNullOrWhiteSpace( filter.Keywords ) ? string.Empty : filter.Keywords;
            // Blank text criteria become empty strings and missing money bounds become 0 and
            // 100000000000, so the DAL never sees null here.
            filter.CommonityName = string.IsNullOrWhiteSpace( filter.CommonityName ) ? string.Empty : filter.CommonityName;
            filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : 0;
            filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : 100000000000;
            // EmployeeTypeID is always the current user's id, whatever the filter carried.
            filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
            filter.CreatorName = string.IsNullOrWhiteSpace( filter.CreatorName ) ? string.Empty : filter.CreatorName;
            filter.Department = string.IsNullOrWhiteSpace( filter.Department ) ? "001" : filter.Department;
            // Style defaults to "00001" when blank, while TopNo and Flag are forced to 0 and empty
            // on every call.
            filter.Style=string.IsNullOrWhiteSpace(filter.Style)?"00001":filter.Style;
            filter.TopNo=0;
            filter.Flag= string.Empty;
            // The sort defaults to " PayMoney DESC" only when both SortField and Order are blank.
            // Otherwise the two are joined with leading spaces: SortField SumAmount with Order ASC
            // gives " SumAmount ASC", and a blank Order leaves a trailing space.
            filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) && string.IsNullOrWhiteSpace(filter.Order) ? " PayMoney DESC" : string.Format(" {0} {1}",filter.SortField,filter.Order);


            int RecordCount = 0;
            DataTable dtInfo = dal.SelectCustomerSaleStatisticsList( filter );

            //获取总记录数
            if(dtInfo != null && dtInfo.Rows.Count > 0 && !string.IsNullOrEmpty( dtInfo.Rows[ 0 ][ "RecordCount" ].ToString() ))
            {
                // The count is converted only when the first row's RecordCount text is non-empty,
                // so a NULL in that column gives 0 rather than a conversion error.
                RecordCount = Convert.ToInt32( dtInfo.Rows[ 0 ][ "RecordCount" ].ToString() );
            }

            // Rows are mapped only when the table exists and has rows; otherwise the list stays
            // empty.
            if(dtInfo != null && dtInfo.Rows.Count > 0)
            {
                foreach(DataRow dr in dtInfo.Rows)
                {
                    CustomerSaleStatisticsList.Add( new CustomerSaleStatisticsInfo( dr ) );
                }
            }

            ListAndTotalCount<CustomerSaleStatisticsInfo> ResultInfo = new ListAndTotalCount<CustomerSaleStatisticsInfo>()
            {
                TotalCount = RecordCount,
                List = CustomerSaleStatisticsList
            };
            ResultVal = ResultInfo;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return ResultVal;
        }


        /// <summary>
        /// 统计表（客户满意度统计部分）_列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerSaleStatisticsList_ColTotal(CustomerSaleStatisticsFilter filter)
        {
            // Repeats GetCustomerSaleStatisticsList's filter defaults line for line, then calls
            // the DAL with true and returns its table. Both blocks have to stay identical for the
            // totals to describe the listed rows.
            try
            {
                filter.Keywords = string.IsNullOrWhiteSpace( filter.Keywords ) ? string.Empty : filter.Keywords;
                filter.CommonityName = string.IsNullOrWhiteSpace( filter.CommonityName ) ? string.Empty : filter.CommonityName;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : 0;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : 100000000000;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace( filter.CreatorName ) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace( filter.Department ) ? "001" : filter.Department;
                filter.Style=string.IsNullOrWhiteSpace(filter.Style)?"00001":filter.Style;
                filter.TopNo=0;
                filter.Flag= string.Empty;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) && string.IsNullOrWhiteSpace(filter.Order) ? " PayMoney DESC" : string.Format(" {0} {1}",filter.SortField,filter.Order);

                DataTable dtInfo = dal.SelectCustomerSaleStatisticsList(filter, true);
                return dtInfo;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取导出数据（客户满意度统计部分）
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerSaleStatisticsExportData(CustomerSaleStatisticsFilter filter)
        {
            try
            {
                // Forces page 1 with Int32.MaxValue rows, so the paged query returns every match
                // in one call. These values are written back onto the caller's filter object.
                filter.PageIndex = 1;
                filter.PageSize = Int32.MaxValue;
                List<CustomerSaleStatisticsInfo> CustomerSaleStatisticsList = GetCustomerSaleStatisticsList(filter).List;

                using(DataTable result = new DataTable())
                {
                    // Eight object-typed columns are built in display order. The positional totals
                    // row at the end depends on this order.
                    result.Columns.Add( "客户名称", typeof( object ) );
                    result.Columns.Add( "所属部门", typeof( object ) );
                    result.Columns.Add( "地区", typeof( object ) );
                    result.Columns.Add( "行业", typeof( object ) );
                    result.Columns.Add( "总交易金额", typeof( object ) );
                    result.Columns.Add( "已收款金额", typeof( object ) );
                    result.Columns.Add( "交易金额占有率", typeof( object ) );
                    result.Columns.Add( "收款比率", typeof( object ) );

                    decimal ResultSumAmount = 0;
                    decimal ResultReceivedAmount = 0;
                    decimal ResultTotalAmountPer = 0;
                    decimal ResultSumAmountPer = 0;
                    int ResultExchangeCount = 1;
                    foreach(CustomerSaleStatisticsInfo customerSaleStatisticsInfo in CustomerSaleStatisticsList)
                    {
                        DataRow row = result.NewRow();
                        row[ "客户名称" ] = customerSaleStatisticsInfo.CustomerName;
                        row[ "所属部门" ] = customerSaleStatisticsInfo.DepartmentName;
                        row[ "地区" ] = customerSaleStatisticsInfo.RegionName;
                        row[ "行业" ] = customerSaleStatisticsInfo.TradeName;
                        row[ "总交易金额" ] = customerSaleStatisticsInfo.SumAmount;
                        row[ "已收款金额" ] = customerSaleStatisticsInfo.ReceivedAmount;
                        // Share of total trade is SumAmount / TotalAmount × 100, rounded to two
                        // decimals with a % suffix: 250 of 1000 gives 25.00%. Either amount at
                        // zero or below shows 0%.
                        row[ "交易金额占有率" ] = customerSaleStatisticsInfo.TotalAmount > 0 && customerSaleStatisticsInfo.SumAmount > 0 ? Math.Round( customerSaleStatisticsInfo.SumAmount / customerSaleStatisticsInfo.TotalAmount * 100, 2 ) + "%" : "0%";
                        // Collection ratio is ReceivedAmount / SumAmount × 100 with the same
                        // rounding: 150 received of 250 gives 60 percent. A zero on either side
                        // shows 0%.
                        row[ "收款比率" ] = customerSaleStatisticsInfo.ReceivedAmount > 0 && customerSaleStatisticsInfo.SumAmount > 0 ? Math.Round( customerSaleStatisticsInfo.ReceivedAmount / customerSaleStatisticsInfo.SumAmount * 100, 2 ) + "%" : "0%";

                        ResultSumAmount += customerSaleStatisticsInfo.SumAmount;
                        ResultReceivedAmount += customerSaleStatisticsInfo.ReceivedAmount;
                        ResultTotalAmountPer += customerSaleStatisticsInfo.TotalAmount;
                        ResultSumAmountPer += Convert.ToDecimal( row[ "交易金额占有率" ].ToString().Replace( '%',' ' ).Trim() );
                        result.Rows.Add( row );
                        ResultExchangeCount++;
                    }
                    // The totals row puts its label in the fourth column and the summed trade and
                    // received amounts in the fifth and sixth. Both ratio cells stay empty.
                    result.Rows.Add( new object[] { "", "", "", "合计：", ResultSumAmount, ResultReceivedAmount, "",""} );

                    return result;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 客户活跃度统计部分

        /// <summary>
        /// 统计表（客户活跃度统计部分）
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>ListAndTotalCount<CustomerActiveStatisticsInfo></returns>
        public ListAndTotalCount<CustomerActiveStatisticsInfo> GetCustomerActiveStatisticsList(CustomerActiveStatisticsFilter filter)
        {
            // Same shape as the satisfaction statistics: filter defaults, a query on the shared
            // dal field, rows mapped to CustomerActiveStatisticsInfo and RecordCount as the total.
            // The differences are that SalesNum defaults to 0, TopNo is left alone, and sorting is
            // driven by Order alone.
            ListAndTotalCount<CustomerActiveStatisticsInfo> ResultVal = null;
            try
            {
            List<CustomerActiveStatisticsInfo> CustomerActiveStatisticsList = new List<CustomerActiveStatisticsInfo>();

            //参数过滤
            filter.Keywords = string.IsNullOrWhiteSpace( filter.Keywords ) ? string.Empty : filter.Keywords;
            filter.CommonityName = string.IsNullOrWhiteSpace( filter.CommonityName ) ? string.Empty : filter.CommonityName;
            filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : 0;
            filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : 100000000000;
            filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
            filter.CreatorName = string.IsNullOrWhiteSpace( filter.CreatorName ) ? string.Empty : filter.CreatorName;
            filter.Department = string.IsNullOrWhiteSpace( filter.Department ) ? "001" : filter.Department;
            filter.Style=string.IsNullOrWhiteSpace(filter.Style)?"00001":filter.Style;
            filter.Flag= string.Empty;
            filter.SalesNum = filter.SalesNum.HasValue ? filter.SalesNum : 0;
                // Order gets a leading space or defaults to " DESC", so ASC becomes " ASC".
                // SortField is not set by this method.
                filter.Order = string.IsNullOrWhiteSpace(filter.Order) ? " DESC" : " " + filter.Order;

            int RecordCount = 0;
            DataTable dtInfo = dal.SelectCustomerActiveStatisticsList(filter);

            //获取总记录数
            if(dtInfo != null && dtInfo.Rows.Count > 0 && !string.IsNullOrEmpty( dtInfo.Rows[ 0 ][ "RecordCount" ].ToString() ))
            {
                // As in the satisfaction list, a blank RecordCount in the first row leaves the
                // total at 0.
                RecordCount = Convert.ToInt32( dtInfo.Rows[ 0 ][ "RecordCount" ].ToString() );
            }

            foreach(DataRow dr in dtInfo.Rows)
            {
                CustomerActiveStatisticsList.Add( new CustomerActiveStatisticsInfo( dr ) );
            }

            ListAndTotalCount<CustomerActiveStatisticsInfo> ResultInfo = new ListAndTotalCount<CustomerActiveStatisticsInfo>()
            {
                TotalCount = RecordCount,
                List = CustomerActiveStatisticsList
            };
            ResultVal = ResultInfo;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return ResultVal;
        }

        /// <summary>
        /// 统计表（客户活跃度统计部分）_列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerActiveStatisticsList_ColTotal(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                // Same filter defaults as GetCustomerActiveStatisticsList. The two must match for
                // the totals row to cover the listed customers.
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : 0;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : 100000000000;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? "00001" : filter.Style;
                filter.Flag = string.Empty;
                filter.SalesNum = filter.SalesNum.HasValue ? filter.SalesNum : 0;
                filter.Order = string.IsNullOrWhiteSpace(filter.Order) ? " DESC" : " " + filter.Order;

                // The trailing true is the only difference from the list query, and the DAL's
                // table is returned unchanged.
                DataTable dtInfo = dal.SelectCustomerActiveStatisticsList(filter, true);
                return dtInfo;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取导出数据（客户活跃度统计部分）
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerActiveStatisticsExportData(CustomerActiveStatisticsFilter filter)
        {
            try
            {


                // Page 1 with Int32.MaxValue rows pulls every matching customer through the list
                // method in a single call. The values are written onto the caller's filter.
                filter.PageIndex = 1;
                filter.PageSize = Int32.MaxValue;
                List<CustomerActiveStatisticsInfo> CustomerActiveStatisticsList = GetCustomerActiveStatisticsList(filter).List;

                using(DataTable result = new DataTable())
                {
                    result.Columns.Add( "客户名称", typeof( object ) );
                    result.Columns.Add( "所属部门", typeof( object ) );
                    result.Columns.Add( "地区", typeof( object ) );
                    result.Columns.Add( "行业", typeof( object ) );
                    result.Columns.Add( "创建人", typeof( object ) );
                    result.Columns.Add( "创建日期", typeof( object ) );
                    result.Columns.Add( "交易次数", typeof( object ) );
                    result.Columns.Add( "交易金额", typeof( object ) );

                    // Trade counts and amounts are summed across all exported rows and placed in
                    // the seventh and eighth columns of the totals row.
                    int ResultSumCount = 0;
                    decimal ResultSumMoney = 0;

                    foreach(CustomerActiveStatisticsInfo customerActiveStatisticsInfo in CustomerActiveStatisticsList)
                    {
                        DataRow row = result.NewRow();
                        row[ "客户名称" ] = customerActiveStatisticsInfo.CustomerName;
                        row[ "所属部门" ] = customerActiveStatisticsInfo.DepartmentName;
                        row[ "地区" ] = customerActiveStatisticsInfo.RegionName;
                        row[ "行业" ] = customerActiveStatisticsInfo.TradeName;
                        row[ "创建人" ] = customerActiveStatisticsInfo.CreatorName;
                        row[ "创建日期" ] = customerActiveStatisticsInfo.CreateTime;
                        row[ "交易次数" ] = customerActiveStatisticsInfo.ExchangeCount;
                        row[ "交易金额" ] = customerActiveStatisticsInfo.ExchangeSum;

                        ResultSumCount += customerActiveStatisticsInfo.ExchangeCount;
                        ResultSumMoney += customerActiveStatisticsInfo.ExchangeSum;

                        result.Rows.Add( row );
                    }

                    // The label sits in the fourth column; creator and date cells are empty on the
                    // totals row.
                    result.Rows.Add( new object[] { "", "", "", "合计：", "", "", ResultSumCount, ResultSumMoney } );

                    return result;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 产品热销统计部分
        /// <summary>
        /// 统计表（产品热销统计部分）
        /// </summary>
        /// <param name="filter">筛选条件</param>
        /// <returns>ListAndTotalCount<ProductExchangeStatisticsInfo></returns>
        public ListAndTotalCount<ProductExchangeStatisticsInfo> GetProductExchangeStatisticsList( ProductExchangeStatisticsFilter filter )
        {
            // Fills in the product sales filter, picks a sort column code from Dimension, and
            // returns ProductExchangeStatisticsInfo rows with the total taken from the RecordCount
            // column.
            ListAndTotalCount<ProductExchangeStatisticsInfo> ResultVal = null;
            try
            {
            List<ProductExchangeStatisticsInfo> ProductExchangeStatisticsList = new List<ProductExchangeStatisticsInfo>();

            //参数过滤
            filter.Keywords = string.IsNullOrWhiteSpace( filter.Keywords ) ? string.Empty : filter.Keywords;
            filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : 0;
            filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : 100000000000;
            filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
            // For each of the three classification levels, null or 1 becomes 0 and any other value
            // is kept: 1 gives 0, 5 stays 5.
            filter.Classification1 = filter.Classification1 == null || filter.Classification1 == 1 ? 0 : filter.Classification1;
            filter.Classification2 = filter.Classification2 == null || filter.Classification2 == 1 ? 0 : filter.Classification2;
            filter.Classification3 = filter.Classification3 == null || filter.Classification3 == 1 ? 0 : filter.Classification3;
            filter.Flag = string.Empty;
            // Dimension picks column code A, B or C and appends Order as given: Dimension 2 with
            // Order "DESC" gives " B DESC". Any other Dimension sorts by " A DESC" and ignores
            // Order.
            if(filter.Dimension == 1)
            {
                filter.SortField = " A " + filter.Order; //产品数量
            }
            else if(filter.Dimension == 2)
            {
                filter.SortField = " B " + filter.Order; //产品金额
            }
            else if(filter.Dimension == 3)
            {
                filter.SortField = " C " + filter.Order; //交易记录数
            }
            else
            {
                filter.SortField = " A DESC";
            }

            int RecordCount = 0;
            DataTable dtInfo = dal.SelectProductExchangeStatisticsList( filter );

            //获取总记录数
            if(dtInfo != null && dtInfo.Rows.Count > 0 && !string.IsNullOrEmpty( dtInfo.Rows[ 0 ][ "RecordCount" ].ToString() ))
            {
                // A blank RecordCount in the first row leaves the total at 0, the same as in the
                // customer statistics.
                RecordCount = Convert.ToInt32( dtInfo.Rows[ 0 ][ "RecordCount" ].ToString() );
            }

            foreach(DataRow dr in dtInfo.Rows)
            {
                ProductExchangeStatisticsList.Add( new ProductExchangeStatisticsInfo( dr ) );
            }

            ListAndTotalCount<ProductExchangeStatisticsInfo> ResultInfo = new ListAndTotalCount<ProductExchangeStatisticsInfo>()
            {
                TotalCount = RecordCount,
                List = ProductExchangeStatisticsList
            };
            ResultVal = ResultInfo;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            return ResultVal;
        }


        /// <summary>
        /// 统计表（产品热销统计部分）_列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetProductExchangeStatisticsList_ColTotal(ProductExchangeStatisticsFilter filter)
        {
            try
            {
                //参数过滤
                filter.Keywords = string.IsNullOrWhiteSpace( filter.Keywords ) ? string.Empty : filter.Keywords;
                // Filter defaults match GetProductExchangeStatisticsList: empty keywords, 0 to
                // 100000000000 for amounts, current user, and classification 1 or null turned into
                // 0.
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : 0;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : 100000000000;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1 == null || filter.Classification1 == 1 ? 0 : filter.Classification1;
                filter.Classification2 = filter.Classification2 == null || filter.Classification2 == 1 ? 0 : filter.Classification2;
                filter.Classification3 = filter.Classification3 == null || filter.Classification3 == 1 ? 0 : filter.Classification3;
                filter.Flag = string.Empty;
                if (filter.Dimension == 1)
                {
                    filter.SortField = " C " + filter.Order; //产品数量
                }
                else if (filter.Dimension == 2)
                {
                    filter.SortField = " B " + filter.Order; //产品金额
                }
                else if (filter.Dimension == 3)
                {
                    filter.SortField = " A " + filter.Order; //交易记录数
                }
                else
                {
                    filter.SortField = " A DESC";
                }
                // Called with true and returned as the DAL produces it, with no row mapping.
                DataTable dtInfo = dal.SelectProductExchangeStatisticsList(filter,true);
                return dtInfo;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取导出数据（产品热销统计部分）
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetProductExchangeStatisticsExportData(ProductExchangeStatisticsFilter filter)
        {
            try
            {
                // Page 1 with Int32.MaxValue rows fetches every product through the list method.
                // The values stay on the caller's filter afterwards.
                filter.PageIndex = 1;
                filter.PageSize = Int32.MaxValue;
                List<ProductExchangeStatisticsInfo> ProductExchangeStatisticsList = GetProductExchangeStatisticsList(filter).List;

                using(DataTable result = new DataTable())
                {
                    result.Columns.Add( "产品名称", typeof( object ) );
                    result.Columns.Add( "产品数量", typeof( object ) );
                    result.Columns.Add( "产品总金额", typeof( object ) );
                    result.Columns.Add( "交易记录总数", typeof( object ) );

                    // Quantity and amount totals are decimals and the trade count is an int, each
                    // summed across all exported rows.
                    decimal ResultSumProductCount = 0;
                    decimal ResultSumProductTotalAmount = 0;
                    int ResultSumExchangeCount = 0;

                    foreach(ProductExchangeStatisticsInfo productExchangeStatisticsInfo in ProductExchangeStatisticsList)
                    {
                        DataRow row = result.NewRow();
                        row[ "产品名称" ] = productExchangeStatisticsInfo.ProductName;
                        row[ "产品数量" ] = productExchangeStatisticsInfo.ProductCount;
                        row[ "产品总金额" ] = productExchangeStatisticsInfo.ProductTotalAmount;
                        row[ "交易记录总数" ] = productExchangeStatisticsInfo.ExchangeCount;

                        ResultSumProductCount += productExchangeStatisticsInfo.ProductCount;
                        ResultSumProductTotalAmount += productExchangeStatisticsInfo.ProductTotalAmount;
                        ResultSumExchangeCount += productExchangeStatisticsInfo.ExchangeCount;

                        result.Rows.Add( row );
                    }

                    // The totals row puts its label in the first column, followed by the three
                    // sums in column order.
                    result.Rows.Add( new object[] { "合计：", ResultSumProductCount, ResultSumProductTotalAmount, ResultSumExchangeCount } );

                    return result;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #endregion //交易记录

        #region 回款

        /// <summary>
        /// 查询交易记录的回款记录（按达成时间排序）
        /// </summary>
        /// <param name="salesRegisterTypeID">当前交易记录编号</param>
        /// <returns>回款记录列表</returns>
        public List<GatherMoneyLogInfo> GetGatherMoneyLogList(string salesRegisterTypeID)
        {
            try
            {
                // Reads through the shared dal field. A null or empty table yields an empty list,
                // never null.
                List<GatherMoneyLogInfo> list = new List<GatherMoneyLogInfo>();
                DataTable table = dal.SelectReturnedMoneyLog(salesRegisterTypeID);
                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        list.Add(new GatherMoneyLogInfo(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除一条回款记录
        /// </summary>
        /// <param name="id">回款记录编号</param>
        public void RemoveGatherMoney(int id)
        {
            // No exception wrapping here, so DAL errors reach the caller exactly as thrown.
            dal.DeleteGatherMoney(id);
        }

        /// <summary>
        /// 新增一条回款记录
        /// </summary>
        /// <param name="returnedMoney">回款记录的详细信息体</param>
        /// <param name="byAddRegister">是否新增交易记录时添加回款</param>
        public void GatherMoneyAdd(GatherMoneyLogInfo returnedMoney,bool byAddRegister=false)
        {
            try
            {
                // The audit setting is read from SalesConfigInfo via ConfigBuilder on every call
                // and passed along with byAddRegister. Save passes true for the entries it
                // creates; other callers get false by default.
                dal.InsertGatherMoney(returnedMoney,ConfigBuilder.Create<SalesConfigInfo>(true).SalesRegisterIsAudit,byAddRegister);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 统计交易产品信息
        /// <summary>
        /// 产品交易明细
        /// </summary>
        /// <param name="productTypeId"></param>
        /// <param name="employeeTypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<ProductExchangeDetails> ProductDetails(string productTypeId, string employeeTypeId, string startDate, string endDate)
        {
            // Dates pass to the DAL as strings, unparsed. There is no exception wrapping, and each
            // row maps directly to one ProductExchangeDetails.
            List<ProductExchangeDetails> list = new List<ProductExchangeDetails>();
            DataTable table = new SalesLogManagerDAL().SelectProductDetails(productTypeId, employeeTypeId, startDate, endDate);
            foreach (DataRow row in table.Rows)
            {
                list.Add(new ProductExchangeDetails(row));
            }
            return list;
        }

        /// <summary>
        /// 客户交易明细
        /// </summary>
        /// <param name="TypeID"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<CustomerExchangeDetails> CustomerDetails(string TypeID, string startDate, string endDate)
        {
            List<CustomerExchangeDetails> list = new List<CustomerExchangeDetails>();
            // The current user's TypeID is always passed to the DAL ahead of the customer TypeID
            // and the two date strings.
            DataTable table = new SalesLogManagerDAL().SelecetCustomerDetails(this.CurrentUserInfo.TypeID, TypeID, startDate, endDate);
            foreach (DataRow row in table.Rows)
            {
                list.Add(new CustomerExchangeDetails(row));
            }
            return list;
        }
        #endregion

        #region 导出

        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="ColumnName"></param>
        /// <param name="linkmanColumnNames"></param>
        /// <returns></returns>
        public DataTable GetExportData(string typeId, List<string> ColumnName, List<string> linkmanColumnNames)
        {
            try
            {
                // Builds an export table for the comma-separated ids in typeId. Record columns
                // come from ColumnName through GetColumnCHNName, and linkman columns are titles
                // taken from the Linkman field template. Each id fills one row by reflection over
                // ExchangeLogExportInfo and, when a linkman is set, over LinkManInfo.
                DataTable result = new DataTable();
                string columnName;

                foreach (string key in ColumnName)
                {
                    // Keys mapping to the same title share one column because of the Contains
                    // check. An unknown key becomes its own title.
                    columnName = GetColumnCHNName(key);
                    if (!result.Columns.Contains(columnName))
                    {
                        result.Columns.Add(columnName, typeof(System.Object));
                    }
                }

                #region 联系人导出列
                // Linkman titles come from the default system template of the Linkman object with
                // TemplateId 1. Each key's TagObjectValue is prefixed with the contact word, and
                // the same lookup is repeated per row to find the column again.
                List<ConstDefineCustomSettingInfo> linkmanList = new TemplateFieldManager().GetFieldList(
                    new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Linkman, FieldType = FieldTemplateFieldType.System, TemplateUsedType = FieldTemplateUsedType.Default, TemplateId = 1 });

                foreach (string key in linkmanColumnNames)
                {
                    columnName = "联系人" + linkmanList.Find(item => item.CoTableField == key).TagObjectValue;
                    if (!result.Columns.Contains(columnName))
                    {
                        result.Columns.Add(columnName, typeof(System.Object));
                    }
                }
                #endregion

                //拆分数据得到集合
                string[] arrTypeId = typeId.Split(',');

                // One LinkMananager serves every row of the export.
                LinkMananager linkmanManager = new LinkMananager();
                foreach (string oneTypeId in arrTypeId)
                {
                    // Each id costs a separate export query, so n ids mean n record reads plus up
                    // to n linkman reads.
                    ExchangeLogExportInfo info = GetEntityExportBy(oneTypeId);

                    Type infoType = info.GetType();

                    DataRow infoRow = result.NewRow();

                    foreach (string key in ColumnName)
                    {
                        columnName = GetColumnCHNName(key);
                        // Only keys naming a public property of ExchangeLogExportInfo are filled;
                        // other columns stay DBNull in that row.
                        if (infoType.GetProperty(key) != null && result.Columns.Contains(columnName))
                        {
                            infoRow[columnName] = infoType.GetProperty(key).GetValue(info, null);
                        }
                    }

                    //插入获取的联系人数据
                    if (!string.IsNullOrEmpty(info.LinkmanTypeId))
                    {
                        try
                        {
                            LinkManInfo linkmanInfo = linkmanManager.GetLinkManInfo(info.LinkmanTypeId);
                            Type linkmanInfoType = linkmanInfo.GetType();

                            foreach (string key in linkmanColumnNames)
                            {
                                columnName = "联系人" + linkmanList.Find(item => item.CoTableField == key).TagObjectValue;
                                //判断显示的值
                                if (linkmanInfoType.GetProperty(key) != null && result.Columns.Contains(columnName))
                                {
                                    // Three keys are shown as display text instead of raw values:
                                    // Sex reads SexCnName, Classification1 reads
                                    // Classification1Name, and Inactive shows 否 for "0" and 是 for
                                    // anything else.
                                    if (key == "Sex")
                                    {
                                        infoRow[columnName] = linkmanInfoType.GetProperty("SexCnName").GetValue(linkmanInfo, null);
                                    }
                                    else if (key == "Classification1")
                                    {
                                        infoRow[columnName] = linkmanInfoType.GetProperty("Classification1Name").GetValue(linkmanInfo, null);
                                    }
                                    else if (key == "Inactive")
                                    {
                                        if (linkmanInfoType.GetProperty("Inactive").GetValue(linkmanInfo, null).ToString() == "0")
                                        {
                                            infoRow[columnName] = "否";
                                        }
                                        else
                                        {
                                            infoRow[columnName] = "是";
                                        }
                                    }
                                    else
                                    {
                                        infoRow[columnName] = linkmanInfoType.GetProperty(key).GetValue(linkmanInfo, null);
                                    }
                                }
                            }
                        }
                        catch (BusinessException ex)
                        {
                            // A BusinessException carrying LINKMAN_NOTINFO is absorbed, so the row
                            // is still added with empty linkman cells. Any other business error
                            // propagates.
                            if (ex.Message != UILang.LinkManManage.LINKMAN_NOTINFO)
                            {
                                throw;
                            }
                        }
                    }

                    result.Rows.Add(infoRow);
                }

                // One DataExport log entry is written per call, however many ids were exported.
                LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.SalesRegister, "导出一条数据");
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 列名翻译票
        /// </summary>
        /// <param name="htKey"></param>
        /// <returns></returns>
        public string GetColumnCHNName(string htKey)
        {
            // Maps export property names to display titles. The table is rebuilt on every call,
            // and an unknown key comes back unchanged: PayMoney gives 已收款金额, while LinkmanTypeId
            // is returned as LinkmanTypeId.
            Hashtable htColumnName = new Hashtable();

            htColumnName.Add("SellingDate", "成交日期");
            htColumnName.Add("BuyerName", "客户名称");
            htColumnName.Add("BuyerTel", "客户电话");
            htColumnName.Add("BuyerEmail", "客户邮件地址");
            htColumnName.Add("BuyerFax", "客户传真");
            htColumnName.Add("BuyerAddress", "客户地址");
            htColumnName.Add("BuyerPostCode", "客户邮编");
            htColumnName.Add("BuyerHy", "客户行业");
            htColumnName.Add("BuyerDq", "客户地区");
            htColumnName.Add("LinkMan", "联系人");
            htColumnName.Add("Job", "职位");
            htColumnName.Add("OfficePhone", "单位电话");
            htColumnName.Add("MobilePhone", "手机");
            htColumnName.Add("DepartmentName", "部门");
            htColumnName.Add("Seller", "卖方单位");
            htColumnName.Add("Creator", "创建人");
            htColumnName.Add("CommodityCount", "产品数量");
            htColumnName.Add("SumMoney", "交易总金额");
            htColumnName.Add("PayMoney", "已收款金额");
            htColumnName.Add("VirtualProfit", "虚拟利润");
            htColumnName.Add("ArMoney", "应收款金额");
            htColumnName.Add("DeliveryDate", "预定交货日期");
            htColumnName.Add("GetMoneyDate", "预定回款日期");
            htColumnName.Add("Description", "描述");

            if (htColumnName.ContainsKey(htKey))
            {
                return htColumnName[htKey].ToString();
            }
            else
            {
                return htKey;
            }
        }
        /// <summary>
        /// 获取导出数据
        /// </summary>
        /// <returns>导出数据表</returns>
        public DataTable GetAllExportData(ExchangeLogListFilter filter, List<string> ColumnName, List<string> linkmanColumnNames, int pageIndex, int pageSize)
        {
            // The export is capped at pageSize times AllowExportMaxPageCount rows: 20 per page
            // with a limit of 50 pages allows 1000 rows. The rows are then fetched through
            // GetSalesLogListForExport, which applies the list view's filter defaults.
            int returnCount = pageSize * ConfigBuilder.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
            //从数据库拿到数据集合
            List<ExchangeLogExportInfo> infoList = GetSalesLogListForExport(filter, pageIndex, pageSize, returnCount).List;

            DataTable result = new DataTable();
            string columnName;

            foreach (string key in ColumnName)
            {
                columnName = GetColumnCHNName(key);
                if (!result.Columns.Contains(columnName))
                {
                    result.Columns.Add(columnName, typeof(System.Object));
                }
            }

            #region 联系人导出列
            List<ConstDefineCustomSettingInfo> linkmanList = new TemplateFieldManager().GetFieldList(
                new FieldTemplateListQueryFilter() { CobjectType = CrmBizObjectType.Linkman, FieldType = FieldTemplateFieldType.System, TemplateUsedType = FieldTemplateUsedType.Default, TemplateId = 1 });
            // Linkman columns are added only when a list of linkman keys was supplied.
            if (linkmanColumnNames != null)
            {
                foreach (string key in linkmanColumnNames)
                {
                    columnName = "联系人" + linkmanList.Find(item => item.CoTableField == key).TagObjectValue;
                    if (!result.Columns.Contains(columnName))
                    {
                        result.Columns.Add(columnName, typeof(System.Object));
                    }
                }
            }
            #endregion

            DataRow infoRow;
            Type infoType;

            LinkMananager linkmanManager = new LinkMananager();
            //循环每一条数据
            foreach (ExchangeLogExportInfo info in infoList)
            {
                // Each record fills one new row; columns without a matching property keep DBNull.
                infoRow = result.NewRow();

                infoType = info.GetType();

                foreach (string key in ColumnName)
                {
                    columnName = GetColumnCHNName(key);
                    if (infoType.GetProperty(key) != null && result.Columns.Contains(columnName))
                    {
                        infoRow[columnName] = infoType.GetProperty(key).GetValue(info, null);
                    }
                }

                //插入获取的联系人数据
                if (!string.IsNullOrEmpty(info.LinkmanTypeId))
                {
                    // Here any exception while reading the linkman is swallowed, not only
                    // LINKMAN_NOTINFO as in GetExportData. A failing lookup leaves that row's
                    // linkman cells empty and the row is still added.
                    try
                    {
                        LinkManInfo linkmanInfo = linkmanManager.GetLinkManInfo(info.LinkmanTypeId);
                        Type linkmanInfoType = linkmanInfo.GetType();

                        foreach (string key in linkmanColumnNames)
                        {
                            columnName = "联系人" + linkmanList.Find(item => item.CoTableField == key).TagObjectValue;
                            //判断显示的值
                            if (linkmanInfoType.GetProperty(key) != null && result.Columns.Contains(columnName))
                            {
                                if (key == "Sex")
                                {
                                    infoRow[columnName] = linkmanInfoType.GetProperty("SexCnName").GetValue(linkmanInfo, null);
                                }
                                else if (key == "Classification1")
                                {
                                    infoRow[columnName] = linkmanInfoType.GetProperty("Classification1Name").GetValue(linkmanInfo, null);
                                }
                                else if (key == "Inactive")
                                {
                                    if (linkmanInfoType.GetProperty("Inactive").GetValue(linkmanInfo, null).ToString() == "0")
                                    {
                                        infoRow[columnName] = "否";
                                    }
                                    else
                                    {
                                        infoRow[columnName] = "是";
                                    }
                                }
                                else
                                {
                                    infoRow[columnName] = linkmanInfoType.GetProperty(key).GetValue(linkmanInfo, null);
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                }

                result.Rows.Add(infoRow);
            }

            // A single batch-export log entry is written after all rows are built.
            LogInfoManager.Singleton.AddLog(LogAction.DataExport, CrmBizObjectType.SalesRegister, "批量导出数据");
            return result;
        }

        /// <summary>
        /// 获取符合条件的Excel导出数据（交易记录部分）
        /// </summary>
        /// <param name="search"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="returnCount"></param>
        /// <returns></returns>
        public ListAndTotalCount<ExchangeLogExportInfo> GetSalesLogListForExport(ExchangeLogListFilter search, int pageIndex, int pageSize, int returnCount)
        {
            try
            {
                // Applies GetListModel's defaults, including the SellingDate DESC sort, then
                // queries the export projection capped at returnCount rows. The total arrives
                // through the DAL's out parameter rather than a RecordCount column.
                search.Init();
                dal = new SalesLogManagerDAL();

                search.CompanyName = GetCompanyName();

                //是否完结
                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }

                //交易金额
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = 0;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = 100000000000;
                }
                decimal L_sum = search.LowerSum.Value;
                decimal U_sum = search.UpperSum.Value;
                CrmBllBase.ChkChange(ref L_sum, ref U_sum);
                search.LowerSum = L_sum;
                search.UpperSum = U_sum;

                //成交日期
                if (!search.DateLowerLimit.HasValue)
                {
                    //当没有设置日期限定时，默认设定最近3个月
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }

                //排序
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                }
                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "SellingDate DESC";
                }

                DateTime L_date = search.DateLowerLimit.Value;
                DateTime U_date = search.DateUpperLimit.Value;
                CrmBllBase.ChkChange(ref L_date, ref U_date);
                search.DateLowerLimit = L_date;
                search.DateUpperLimit = U_date;

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int TotalCount = 0;
                DataTable table = dal.SelectSalesLogListForExport(search, pageIndex, pageSize, returnCount, out TotalCount);

                List<ExchangeLogExportInfo> list = new List<ExchangeLogExportInfo>();

                foreach (DataRow row in table.Rows)
                {
                    ExchangeLogExportInfo info = new ExchangeLogExportInfo(row);
                    // CommodityCount is the per-record product quantity turned into a string,
                    // costing one extra DAL call per row.
                    info.CommodityCount = dal.SelectProductQTY(info.TypeID).ToString();
                    list.Add(info);
                }
                ListAndTotalCount<ExchangeLogExportInfo> result = new ListAndTotalCount<ExchangeLogExportInfo>();
                if (base.ChkDataTableHasRow(table))
                {
                    result.TotalCount = TotalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = list;
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 编辑回款

        /// <summary>
        /// 当前交易记录回款是否可以编辑
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public bool CanEditPayMoney(string typeid)
        {
            // Thin pass-through on a new DAL instance. Save queries the DAL directly instead of
            // calling this method.
            return new SalesLogManagerDAL().CanEditPayMoney(typeid);
        }
        /// <summary>
        /// 获取一条回款记录详细信息
        /// </summary>
        /// <param name="id">回款记录编号</param>
        /// <returns>回款记录详细信息体</returns>
        public GatherMoneyLogInfo GetReturnedMoneyLog(int id)
        {
            try
            {
                // Reads by integer id through the shared dal field, a different overload from the
                // string one used for a record's payment list. No matching row throws a
                // ProgramException with a not-found message.
                DataTable table = dal.SelectReturnedMoneyLog(id);
                if (table.Rows.Count > 0)
                {
                    return new GatherMoneyLogInfo(table.Rows[0]);
                }
                else
                {
                    throw new ProgramException("没有找到指定的回款记录。");
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        
    }
}
