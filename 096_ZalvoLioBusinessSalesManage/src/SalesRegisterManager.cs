/*
 * Business layer for sales register records: it turns filters into DAL queries, turns DataTables
 * into models, pages and export tables, and writes records together with their dates, products,
 * payments, relations and reminders. Query methods fill blank filter fields in place with
 * defaults, then read the total count from the RecordCount column of the first row. Defaults
 * include the current user, a money range from 0 to MAX_DATA, department "001" and, for some
 * methods, a three-month date window. The dal field is shared: many methods replace it with a new
 * instance, while the statistics and payment-log methods use whatever it holds. Save goes through
 * Add or Update, then rebuilds reminders and queues a background task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using ZalvoLio.Business.InterunitManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Configuration;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.Template;
namespace ZalvoLio.Business.SalesManage
{
    /// <summary>
    ///     销售日志管理[名称：SalesRegisterManager]
    ///     将销售日志相关内容保存在该文件中，方便以后修改编译。
    /// </summary>
    public class SalesRegisterManager : CrmBllBase
    {
        #region 类变量声明
        /// <summary>
        /// Shared DAL instance. The constructor creates it, and many query and save methods replace
        /// it with a fresh instance before use. The customer and product statistics methods,
        /// GetGatherMoneyLogList, RemoveGatherMoney, GatherMoneyAdd and GetReturnedMoneyLog call
        /// whichever instance it currently holds.
        /// </summary>
        private SalesLogManagerDAL dal;
        #endregion

        /// <summary>
        /// The user passed to the base class becomes CurrentUserInfo. Its TypeID is used throughout
        /// this class as the default employee filter, the creator of payments and reminders, and a
        /// reminder recipient.
        /// </summary>
        public SalesRegisterManager(LoginUserInfo user) : base(user)
        {
            this.dal = new SalesLogManagerDAL();
        }

        /// <summary>
        /// Passes the ID and flag straight to the DAL without the log-and-wrap handling most
        /// methods here use, so DAL exceptions reach the caller unchanged; isOK defaults to true
        /// when omitted.
        /// </summary>
        public void SetSalesRegisterState(string id, bool isOK = true)
        {
            dal.UpdateSalesRegisterState(id, isOK);
        }

        /// <summary>
        ///     获取交易列表信息。
        /// </summary>
        /// <param name="search">高级搜索的查询参数．</param>
        /// <param name="pageIndex">开始索引。</param>
        /// <param name="pageSize">页大小。</param>
        /// <returns> 返回交易列表及总条数。</returns>
        public ListAndTotalCount<ExchangeLogListModel> GetCoList(ExchangeLogListFilter search,
            int pageIndex, int pageSize)
        {
            try
            {
                // search.Init() runs before any field is checked. Unlike GetList, this query only
                // defaults Department and passes the current user's TypeID to the DAL as a
                // separate argument instead of writing EmployeeTypeID into the filter.
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                // "001" is the fixed fallback department used by most list and statistics queries
                // in this class; the product statistics methods default Department to an empty
                // string instead.
                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int totalCount = 0; //总记录数
                // pageIndex and pageSize go to the DAL unchanged, so the DAL decides which slice
                // of rows this page holds and in what order.
                DataTable ds = dal.GetCoList(search, pageIndex, pageSize, CurrentUserInfo.TypeID);
                // The total match count is taken from the RecordCount column of the first row, so
                // the DAL result must carry that column. If 45 records match and the page holds 20
                // rows, the list gets 20 items while TotalCount reports 45.
                if (ds != null && ds.Rows.Count >= 1)
                {
                    totalCount = Convert.ToInt32(ds.Rows[0]["RecordCount"]);
                }
                List<ExchangeLogListModel> returnList = new List<ExchangeLogListModel>();
                // Each row becomes one ExchangeLogListModel in the order the DAL returned it, so
                // sorting is decided entirely by the query.
                foreach (DataRow myDr in ds.Rows)
                {
                    ExchangeLogListModel log = new ExchangeLogListModel(myDr);
                    returnList.Add(log);
                }
                ListAndTotalCount<ExchangeLogListModel> result = new ListAndTotalCount<ExchangeLogListModel>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    result.TotalCount = totalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = returnList;

                return result;
            }
            catch (CrmCustomException)
            {
                // Exceptions of type CrmCustomException pass through unchanged, keeping their type
                // and stack trace for the caller.
                throw;
            }
            catch (Exception e)
            {
                // Any other exception is written to the log with the localized unknown-error
                // prefix and the full exception text. It is then replaced by a ProgramException
                // carrying only the message, so the original stack trace survives only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// Returns one page of sales register rows for the list view after writing defaults into
        /// the caller's filter object, so reusing that filter later shows the filled values. Unlike
        /// GetList_ColTotal and GetListModel, no date window is defaulted here, so missing date
        /// bounds reach the DAL as null.
        /// </summary>
        public ListAndTotalCount<ExchangeLogListModel> GetList(ExchangeLogListFilter search,int pageIndex, int pageSize)
        {
            // Upper money bound used when the caller gives none: a search without limits becomes
            // LowerSum 0 to UpperSum MAX_DATA, and amounts above MAX_DATA fall outside that
            // default range.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                // The company name is looked up on every call through GetCompanyName, which runs
                // its own DAL query and falls back to a localized default text.
                search.CompanyName = GetCompanyName();

                // IsComplete is a string flag; a blank value is replaced by "0" before the query.
                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = Decimal.Zero;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = MAX_DATA;
                }
                // Both bounds are non-null at this point, so reading .Value cannot throw.
                decimal sMoney = search.LowerSum.Value;
                decimal eMoney = search.UpperSum.Value;
                search.LowerSum = sMoney;
                search.UpperSum = eMoney;

                // Without an explicit employee, results are scoped to the current user's TypeID.
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = CurrentUserInfo.TypeID;
                }
                
                // The default sort is text in ORDER BY style, qualified with the alias a, so the
                // DAL query must expose CreateDate under that alias.
                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int totalCount = 0; //总记录数
                // The false flag requests paged rows. GetList_ColTotal calls the same DAL method
                // with 0, 0 and true and returns that table directly.
                DataTable ds = dal.GetList(search,pageIndex, pageSize, false);
                if (ds != null && ds.Rows.Count >= 1)
                {
                    totalCount = Convert.ToInt32(ds.Rows[0]["RecordCount"]);
                }
                List<ExchangeLogListModel> returnList = new List<ExchangeLogListModel>();
                foreach (DataRow myDr in ds.Rows)
                {
                    ExchangeLogListModel log = new ExchangeLogListModel(myDr);
                    returnList.Add(log);
                }
                ListAndTotalCount<ExchangeLogListModel> result = new ListAndTotalCount<ExchangeLogListModel>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    result.TotalCount = totalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = returnList;

                return result;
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
        /// Applies the same defaults as GetList plus a date window, then returns the raw DataTable
        /// from the DAL's GetList called with zero paging arguments and the flag true, leaving the
        /// caller to read its columns.
        /// </summary>
        public DataTable GetList_ColTotal(ExchangeLogListFilter search)
        {
            const decimal MAX_DATA = 100000000000M;
            try
            {
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                search.CompanyName = GetCompanyName();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = Decimal.Zero;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = MAX_DATA;
                }
                decimal sMoney = search.LowerSum.Value;
                decimal eMoney = search.UpperSum.Value;
                search.LowerSum = sMoney;
                search.UpperSum = eMoney;

                // Missing dates default to a window from three months before now up to now. Each
                // bound is filled on its own, so a caller that gives only a lower bound still gets
                // the range capped at the current time.
                if (!search.DateLowerLimit.HasValue)
                {
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }

                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = CurrentUserInfo.TypeID;
                }

                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }
                // Both dates are non-null here, so .Value cannot throw.
                DateTime sDate = search.DateLowerLimit.Value;
                DateTime eDate = search.DateUpperLimit.Value;
                search.DateLowerLimit = sDate;
                search.DateUpperLimit = eDate;

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                // No paging applies here: pageIndex and pageSize are both 0 and the flag is true.
                return dal.GetList(search, 0, 0, true);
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
        /// Uses the same filtering as GetList_ColTotal but sorts by SellingDate and returns
        /// ExchangeLogInfo objects. Each object is built from the row and then patched with display
        /// values read from the same row through ExchangeLogListModel.
        /// </summary>
        public ListAndTotalCount<ExchangeLogInfo> GetListModel(ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            const decimal MAX_DATA = 100000000000M;
            try
            {
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                search.CompanyName = GetCompanyName();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = Decimal.Zero;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = MAX_DATA;
                }
                decimal sMoney = search.LowerSum.Value;
                decimal eMoney = search.UpperSum.Value;
                search.LowerSum = sMoney;
                search.UpperSum = eMoney;

                if (!search.DateLowerLimit.HasValue)
                {
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = CurrentUserInfo.TypeID;
                }

                if (string.IsNullOrEmpty(search.SortField))
                {
                    // Unlike GetList and GetList_ColTotal, the default sort uses SellingDate
                    // without a table alias.
                    search.SortField = "SellingDate DESC";
                }
                DateTime sDate = search.DateLowerLimit.Value;
                DateTime eDate = search.DateUpperLimit.Value;
                search.DateLowerLimit = sDate;
                search.DateUpperLimit = eDate;

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int totalCount = 0; //总记录数
                // A new DAL instance runs this query, separate from the dal field assigned at the
                // top of the method.
                DataTable ds = new SalesLogManagerDAL().GetList(search, pageIndex, pageSize, false);
                if (ds != null && ds.Rows.Count >= 1)
                {
                    totalCount = Convert.ToInt32(ds.Rows[0]["RecordCount"]);
                }
                List<ExchangeLogInfo> returnList = new List<ExchangeLogInfo>();
                foreach (DataRow myDr in ds.Rows)
                {
                    // Both models read the same DataRow. The list model supplies display values
                    // such as buyer name, creator name and department name, which overwrite the
                    // matching fields of the detail model.
                    ExchangeLogListModel log = new ExchangeLogListModel(myDr);
                    ExchangeLogInfo logInfo = new ExchangeLogInfo(myDr);
                    logInfo.BuyerName = log.Buyer;
                    logInfo.ArMoney = log.ArMoney;
                    // Job and the two phone numbers are stored in the generic Field3, Field4 and
                    // Field5 slots, the same mapping GetSalesRecordField lists for those labels.
                    logInfo.Field3 = log.Job;
                    logInfo.Field4 = log.OfficePhone;
                    logInfo.Field5 = log.MobilePhone;
                    logInfo.Sum = log.Sum;
                    logInfo.CreatorName = log.Creator;
                    logInfo.Department = log.DepartmentName;
					logInfo.VirtualProfit=log.VirtualProfit;
                    logInfo.Seller = log.Seller;
                    returnList.Add(logInfo);
                }
                ListAndTotalCount<ExchangeLogInfo> result = new ListAndTotalCount<ExchangeLogInfo>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    result.TotalCount = totalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = returnList;

                return result;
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
        /// 获取销售日志所属团队名称
        /// </summary>
        /// <returns></returns>
        public string GetCompanyName()
        {
            // A separate DAL instance is created here, leaving the dal field untouched. A null or
            // empty name from the store is replaced by the localized owner-company text, so the
            // result is never empty unless that text is.
            SalesLogManagerDAL spDal=new SalesLogManagerDAL();
            string companyName = spDal.GetCommpanyName();
            if (string.IsNullOrEmpty(companyName))
            {
                companyName = UILang.SalesLogManage.OWNER_COMPANY;
            }
            return companyName;
        }

        /// <summary>
        /// 检测销售
        /// </summary>
        /// <param name="IsSaleTaskToRegister">设置的值</param>
        public void CheckIsSaleTaskToRegister(string IsSaleTaskToRegister)
        {
        }
        /// <summary>
        ///     新增交易日志
        /// </summary>
        /// <param name="model">交易日志对象</param>
        /// <returns></returns>
        public string Add(ExchangeLogInfo model)
        {
            // InsertModel returns the new record's TypeID, and Save uses it to decide whether the
            // follow-up inserts run. Dates, products, payments and relations are added by Save,
            // not here.
            try
            {
                return new SalesLogManagerDAL().InsertModel(model);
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
        public void Update(ExchangeLogInfo model)
        {

            try
            {
                // The current user's TypeID goes to the DAL together with the model. As with Add,
                // related dates, products and relations are handled by Save.
                new SalesLogManagerDAL().UpdateModel(CurrentUserInfo.TypeID, model);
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
        ///     删除指定ID的交易日志
        /// </summary>
        /// <param name="ids">被删除的交易日志TypeID</param>
        public void RemoveById(List<string> ids)
        {

            try
            {
                // Every DAL helper is created once before the loop and reused for each ID. An
                // exception on one ID stops the loop and is wrapped like other errors, so IDs
                // after the failing one are not processed.
                if (!ids.Equals(null))
                {
                    BasicObjectManagerDAL basicObj = new BasicObjectManagerDAL();//关联
                    this.dal = new SalesLogManagerDAL();
                    ProductManagerDAL productDAL = new ProductManagerDAL();
                    AnnexManager annexManager = new AnnexManager(CurrentUserInfo);    //附件管理类
                    FavoriteManageDAL fmd = new FavoriteManageDAL();//收藏
                    // For each ID the main record, its delivery and collection dates, co-object
                    // relations, attachments, favourites, products and reminders are removed in
                    // that order. The reminder removal passes null as a third argument, while Save
                    // uses the two-argument form.
                    foreach (string typeId in ids)
                    {
                        //删除交易记录信息
                        dal.Delete(typeId);
                        //删除交易记录需交货日期和需回款日期
                        dal.DeleteOther(typeId);
                        //删除交易记录关联的客户联系人关联
                        basicObj.DeleteBatchCoObjectRelation(CoObjectDirection.Both, CrmBizObjectType.SalesRegister, typeId);
                        //删除附件信息
                        annexManager.DelAll(CrmBizObjectType.SalesRegister, typeId);
                        //删除收藏信息
                        fmd.DeleteBatchFavoriteByObject(CrmBizObjectType.SalesRegister, typeId);
                        //删除产品信息
                        productDAL.DeleteProduct(typeId, CrmBizObjectType.SalesRegister);
                        //删除交易记录所以关联的日程信息(交货日期、回款日期、提醒时间)
                        RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.SalesRegister, typeId, null);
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

        /// <summary>
        ///     返回指定typeId的交易日志，详细信息
        /// </summary>
        /// <param name="typeId">交易日志id</param>
        /// <returns>返回交易日志详细信息</returns>
        public ExchangeLogInfo GetDetailBy(string typeId)
        {
            try
            {
                // The DAL returns a DataSet: table 0 holds the main record, table 1 the delivery
                // dates and table 2 the collection dates. When table 0 is empty, an empty
                // ExchangeLogInfo is returned instead of null, so callers must inspect its fields
                // to detect a missing record.
                DataSet ds = new SalesLogManagerDAL().GetDetailBy(typeId);
                ExchangeLogInfo result = new ExchangeLogInfo();
                if (ds != null && ds.Tables[0] != null && ds.Tables[0].Rows.Count > 0)
                {
                    result = new ExchangeLogInfo(ds.Tables[0].Rows[0]);
                    // Once a main row exists, tables 1 and 2 are indexed directly, so the DataSet
                    // must contain at least three tables. Empty date tables leave DeliveryDateList
                    // and GetMoneyDateList at whatever the constructor set.
                    if (ds.Tables[1] != null && ds.Tables[1].Rows.Count > 0)
                    {
                        List<SalesRegisterCoDateInfo> deliveryDateList = new List<SalesRegisterCoDateInfo>();
                        foreach (DataRow dr in ds.Tables[1].Rows)
                        {
                            deliveryDateList.Add(new SalesRegisterCoDateInfo(dr));
                        }
                        result.DeliveryDateList = deliveryDateList;
                    }

                    if (ds.Tables[2] != null && ds.Tables[2].Rows.Count > 0)
                    {
                        List<SalesRegisterCoDateInfo> getMoneyDateList = new List<SalesRegisterCoDateInfo>();
                        foreach (DataRow dr in ds.Tables[2].Rows)
                        {
                            getMoneyDateList.Add(new SalesRegisterCoDateInfo(dr));
                        }
                        result.GetMoneyDateList = getMoneyDateList;
                    }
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
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        ///     返回指定typeId的交易日志，出口实体信息
        /// </summary>
        /// <param name="typeId">交易日志id</param>
        /// <returns>返回交易日志出口实体</returns>
        public ExchangeLogExportInfo GetEntityExportBy(string typeId)
        {
            try
            {
                // Only the first row is used. An unknown ID yields a new, empty
                // ExchangeLogExportInfo, which GetExportData turns into a row built from that
                // object's default values.
                DataTable table = new SalesLogManagerDAL().SelectEntityExportBy(typeId);
                if (table != null && table.Rows.Count > 0)
                {
                    return new ExchangeLogExportInfo(table.Rows[0]);
                }
                return new ExchangeLogExportInfo();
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
        /// 获取客户(联系人)名称
        /// </summary>
        /// <param name="typeId">客户(联系人)ID</param>
        /// <returns>客户(联系人)名称</returns>
        public string GetCoInterunitName(string typeId)
        {
            try
            {
                // Returns the DAL lookup result as is, with the usual exception handling.
                return new SalesLogManagerDAL().GetCoInterunitName(typeId);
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
        ///     当页面点击保存，则进入该方法保存信息
        /// </summary>
        /// <param name="model">销售日志实体．</param>
        /// <param name="productSelInfo">选中的产品列表</param>
        public void Save(ExchangeLogInfo model,
            List<BillDetailProductInfo> productSelInfo, CrmBizObjectType? crmBizObject, string coObjectID, string coObjectOP)
        {
            try
            {
                // Save handles both creating and editing: an empty TypeID means insert, anything
                // else means update. The reminder and background-task sections after the branch
                // run on both paths.
                this.dal = new SalesLogManagerDAL();
                // In trial or expired mode, once 100 sales register records exist every Save
                // throws a BusinessException with the localized limit message. Edits are blocked
                // as well, because this check runs before the insert/update branch.
                if ((Configuration.Instance.isTrialVer || Configuration.Instance.Expired) && dal.SelectSalesRegisterRecordTotal() >= 100)
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "交易记录", 100));
                }
                // model.Init() runs before any field is read or defaulted.
                model.Init();

                // Type is always overwritten with the literal "Type" before saving.
                model.Type = "Type";
                // Null money fields and a null DepartmentRange are set to zero so the DAL receives
                // values. For example, a model with Sum null and PayMoney 50 is saved with Sum 0
                // and PayMoney 50.
                if (model.Sum == null)
                {
                    model.Sum = Decimal.Zero;
                }
                if (model.PayMoney == null)
                {
                    model.PayMoney = Decimal.Zero;
                }
                if (model.DepartmentRange == null)
                {
                    model.DepartmentRange = 0;
                }
                if (model.ArMoney == null)
                {
                    model.ArMoney = Decimal.Zero;
                }

                #region 交货日期、收款日期
                // DeliveryDate arrives as comma-separated date|flag pairs. For "D1|1,D2|0," the
                // trailing comma is trimmed and two rows are produced with DateType 1 and IsOK
                // true and false. An entry without a '|' part, a non-numeric flag or an unreadable
                // date throws before anything is written.
                string deliveryDate = "";
                List<SalesRegisterCoDateInfo> dateList = new List<SalesRegisterCoDateInfo>();
                // A null DeliveryDate is treated as empty. deliveryDate then stays "" and no
                // delivery rows or reminders are created.
                foreach (string row in (model.DeliveryDate ?? string.Empty).TrimEnd(',').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] cells = row.Split('|');
                    deliveryDate = deliveryDate + cells[0] + ",";
                    dateList.Add(new SalesRegisterCoDateInfo()
                    {
                        DateType = 1,
                        IsOK = Convert.ToInt32(cells[1]) == 1,
                        DateValue = Convert.ToDateTime(cells[0])
                    });
                }

                // The field is replaced by the dates alone with their flags removed: the earlier
                // example becomes "D1,D2,". The reminder section later splits this string and
                // parses each piece as a date.
                model.DeliveryDate = deliveryDate;
                string getMoneyDate = "";
                // Collection dates use the same date|flag format but get DateType 2. Both kinds go
                // into the one dateList that InsertDate stores together.
                foreach (string row in (model.GetMoneyDate ?? string.Empty).TrimEnd(',').Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] cells = row.Split('|');
                    getMoneyDate = getMoneyDate + cells[0] + ",";
                    dateList.Add(new SalesRegisterCoDateInfo()
                    {
                        DateType = 2,
                        IsOK = Convert.ToInt32(cells[1]) == 1,
                        DateValue = Convert.ToDateTime(cells[0])
                    });
                }
                model.GetMoneyDate = getMoneyDate;
                #endregion
                // One variable is reused by both reminder loops below, each of which assigns a new
                // instance for every date.
                ObjectRemindMessageInfo objectReminderInfo;
                if (string.IsNullOrEmpty(model.TypeID))
                {
                    // Add returns the generated TypeID, which is stored back on the model so every
                    // later step and the reminders refer to the new record. An empty result skips
                    // all the inserts inside the block below.
                    model.TypeID = Add(model);
                    if (!string.IsNullOrEmpty(model.TypeID))
                    {
                        #region 主信息
                        // Date rows and the flattened date strings can only be written after Add,
                        // because both need the new TypeID. UpdateDeliveryDate also receives the
                        // linkman ID.
                        dal.InsertDate(model.TypeID, dateList);
                        dal.UpdateDeliveryDate(model.DeliveryDate, model.LinkManTypeID, model.TypeID);
                        dal.UpdateGetMoneyDate(model.GetMoneyDate, model.TypeID);
                        #endregion
                        #region 回款处理
                        // A non-zero PayMoney on a new record creates a gather entry for that
                        // amount. The entry is marked paid and checked and is tied to this record,
                        // the buyer, the linkman, the handler and the current user's department. A
                        // zero or null amount creates none.
                        if (model.PayMoney != null && model.PayMoney.Value != decimal.Zero)
                        {
                            var gather = new GatherInfo
                            {
                                CoSaleRegisterTypeID = model.TypeID,
                                CreatorTypeID = model.CreatorTypeID,
                                Description = "新增交易记录时同时回款",
                                nGetMoney = model.PayMoney,
                                GatherType = GatherType.SalesRecord,
                                InterunitTypeID = model.BuyerTypeID,
                                LinkerTypeID = model.LinkManTypeID,
                                Subject = model.Subject,
                                HandlerTypeID = model.HandlerTypeID,
                                DepartmentTypeID = this.CurrentUserInfo.DepartmentTypeId,
                                CheckType = CheckMethodType.Personal,
                                SignState = SignStateType.Payover,//已签收=1，未签收=0，已回款=2，未回款=3，已审核=4，未审核=5
                                CheckState = CheckStateType.Payover,
                                SignType = SignMethodType.None,
                                CreateDate = DateTime.Now,
                                DealDate = DateTime.Now,
                                flag = true,
                            };
                            new ZalvoLio.Business.GatherManager.GatherManager(this.CurrentUserInfo).GatherSave(gather);
                        }
                        #endregion
                        #region 交易产品
                        // Products are inserted only when some were selected. The interunit sync
                        // then reloads the stored product list instead of using productSelInfo, so
                        // it sees the defaults filled in by InsertSalesRegisterProduct.
                        if (productSelInfo != null && productSelInfo.Count > 0)
                        {
                            InsertSalesRegisterProduct(model.TypeID, productSelInfo);
                            InterunitProductConfigInfo interunitProductSetting = SystemConfigManager.Create<InterunitProductConfigInfo>(true);
                            // The sync runs only when the InterunitProductAllowFromSalesRegister
                            // setting is on. Its last argument is false here and true on the edit
                            // path.
                            if (interunitProductSetting.InterunitProductAllowFromSalesRegister)
                            {
                                List<BillDetailProductInfo> productListInfo = new ProductManager(this.CurrentUserInfo).GetProductList(model.TypeID, CrmBizObjectType.SalesRegister);
                                new InterunitManager(CurrentUserInfo).AddInterunitProductBySalesAndService(model.BuyerTypeID, model.SellingDate, InterunitProductSourceType.Sales, model.TypeID, productListInfo, false);
                            }
                        }
                        #endregion

                        #region 交易记录处理与双方共同对象添加关联
                        // A relation to the object the record was created from is added unless
                        // that object is a customer (Interunit). The buyer relation is added
                        // separately just below, with an empty relation name.
                        if (crmBizObject.HasValue && !string.IsNullOrWhiteSpace(coObjectID) && crmBizObject.Value != CrmBizObjectType.Interunit)
                        {
                            new BasicObjectManagerDAL().InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.SalesRegister, model.TypeID, crmBizObject.Value, coObjectID, 0, "", coObjectOP);                            
                        }

                        #endregion
                        #region 添加交易记录和客户的关联（客户作为共同对象，不应该有关系名）
                        // The buyer is linked as a co-object with no relation name and no
                        // operation text, and only when a buyer ID is present.
                        if (!string.IsNullOrEmpty(model.BuyerTypeID))
                        {
                            new BasicObjectManagerDAL().InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.SalesRegister, model.TypeID, CrmBizObjectType.Interunit, model.BuyerTypeID, 0, "", "");
                        }
                        #endregion
                    }
                }
                else
                {
                    // The previous buyer is read before Update so that, if the buyer has changed,
                    // the old buyer relation can be swapped for a new one afterwards.
                    var oldBuyerTypeId = this.dal.getSaleRegisterInterunit(model.TypeID);
                    // PayMoney is replaced with the stored value before Update, so an edit through
                    // Save never changes the paid amount recorded on the sales register.
                    model.PayMoney = this.dal.SelectOldPayMoney(model.TypeID);
                    Update(model);
                    // The date rows and flattened date strings are written with the same three
                    // calls as on the insert path.
                    dal.InsertDate(model.TypeID, dateList);
                    dal.UpdateDeliveryDate(model.DeliveryDate, model.LinkManTypeID, model.TypeID);
                    dal.UpdateGetMoneyDate(model.GetMoneyDate, model.TypeID);
                    //先删除以前的产品
                    new ProductManagerDAL().DeleteProduct(model.TypeID, CrmBizObjectType.SalesRegister);
                    // Products are replaced as a whole: the previous set is deleted first, so an
                    // empty or null selection leaves the record with no products.
                    if (productSelInfo != null && productSelInfo.Count > 0)
                    {
                        //插入新选择的产品
                        InsertSalesRegisterProduct(model.TypeID, productSelInfo);
                    }

                    // Unlike the insert path, the interunit sync runs even when no products were
                    // selected, and it passes true as its last argument.
                    InterunitProductConfigInfo interunitProductSetting = SystemConfigManager.Create<InterunitProductConfigInfo>(true);
                    if (interunitProductSetting.InterunitProductAllowFromSalesRegister)
                    {
                        List<BillDetailProductInfo> productList = new ProductManager(this.CurrentUserInfo).GetProductList(model.TypeID, CrmBizObjectType.SalesRegister);
                        new InterunitManager(CurrentUserInfo).AddInterunitProductBySalesAndService(model.BuyerTypeID, model.SellingDate, InterunitProductSourceType.Sales, model.TypeID, productList, true);
                    }
                    // The buyer relation changes only when the buyer ID differs. Clearing the
                    // buyer removes the old relation without adding a new one.
                    if (oldBuyerTypeId != model.BuyerTypeID)
                    {
                        var basicOp = new BasicObjectManagerDAL();
                        basicOp.DeleteSingleCoObjectRelation(CrmBizObjectType.SalesRegister, model.TypeID, CrmBizObjectType.Interunit, oldBuyerTypeId, CoObjectDirection.Both);
                        if (!string.IsNullOrEmpty(model.BuyerTypeID))
                        {
                            basicOp.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.Both, CrmBizObjectType.SalesRegister, model.TypeID, CrmBizObjectType.Interunit, model.BuyerTypeID, 0, "", "");
                        }
                    }

                }
                #region 修改后判断,有日程提醒的话一定要修改日程提醒
                // All reminders of this record are removed before new ones are created from the
                // current date strings, so each save rebuilds the reminder set from scratch.
                RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.SalesRegister, model.TypeID);
                
                #region 修改日程提醒[交货]
                // One single-occurrence reminder is created per delivery date, numbered from 1 in
                // input order. For "D1,D2," two reminders are created, and the second names batch
                // 2 as due on D2.
                if (!string.IsNullOrWhiteSpace(model.DeliveryDate))
                {
                    int deliveryNo = 1;
                    foreach (string d in model.DeliveryDate.TrimEnd(',').Split(','))
                    {
                        objectReminderInfo = new ObjectRemindMessageInfo();
                        objectReminderInfo.RemindDate = DateTime.Now;
                        objectReminderInfo.UseRemindType = 2;
                        objectReminderInfo.CreatDate = DateTime.Now;
                        objectReminderInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                        objectReminderInfo.RemindType = RemindType.OnlyOne;
                        // Begin and end are the same parsed date, and the year-to-day repeat
                        // fields are all zero, matching RemindType.OnlyOne.
                        objectReminderInfo.BeginRemindDate = Convert.ToDateTime(d);
                        objectReminderInfo.EndRemindDate = Convert.ToDateTime(d);
                        objectReminderInfo.RemindYear = 0;
                        objectReminderInfo.RemindMonth = 0;
                        objectReminderInfo.RemindWeek = 0;
                        objectReminderInfo.RemindWeekSpace = 0;
                        objectReminderInfo.RemindDay = 0;
                        objectReminderInfo.IsFinished = false;
                        objectReminderInfo.IsOverRemind = false;
                        objectReminderInfo.RemindMail = string.Empty;
                        objectReminderInfo.IsRemindToMobile = false;
                        objectReminderInfo.MainCoObject = CrmBizObjectType.SalesRegister;
                        objectReminderInfo.MainCoObjectTypeID = model.TypeID;
                        objectReminderInfo.ObjectType = RemindMessageType.SysDefalut;
                        // Recipients are the current user plus the handler when they differ.
                        // Current user U with handler H gives "U,H"; when U is also the handler,
                        // the list is just "U".
                        objectReminderInfo.RemindReceiverLst = this.CurrentUserInfo.TypeID + (CurrentUserInfo.TypeID != model.HandlerTypeID ? "," + model.HandlerTypeID : string.Empty);
                        // The subject combines the record subject, the date text as entered and
                        // the sequence number.
                        objectReminderInfo.RemindSubject = "交货提醒：【" + model.Subject + "】设定于" + d + "交付第" + deliveryNo + "批货。";
                        objectReminderInfo.RemindDescription = "交货提醒。";
                        objectReminderInfo.RemindCreatorTypeID = this.CurrentUserInfo.TypeID;
                        objectReminderInfo.RemindCreateDate = DateTime.Now;
                        objectReminderInfo.IsSystem = 1;
                        objectReminderInfo.RemindSalesRegisterLst = model.TypeID;
                        RemindManager.Instance.AppendRemindMessage(this.CurrentUserInfo, objectReminderInfo);
                        deliveryNo++;
                    }
                }
                #endregion
                #region 修改日程提醒[收店把款]
                if (!string.IsNullOrWhiteSpace(model.GetMoneyDate))
                {
                    int getMoneyNo = 1;
                    // Collection reminders follow the same pattern with their own counter.
                    // Trim(',') strips commas at both ends, and here it yields the same pieces as
                    // the delivery loop.
                    foreach (string g in model.GetMoneyDate.Trim(',').Split(','))
                    {
                        objectReminderInfo = new ObjectRemindMessageInfo();
                        objectReminderInfo.RemindDate = DateTime.Now;
                        objectReminderInfo.UseRemindType = 2;
                        objectReminderInfo.CreatDate = DateTime.Now;
                        objectReminderInfo.CreatorTypeID = this.CurrentUserInfo.TypeID;
                        objectReminderInfo.RemindType = RemindType.OnlyOne;
                        objectReminderInfo.BeginRemindDate = Convert.ToDateTime(g);
                        objectReminderInfo.EndRemindDate = Convert.ToDateTime(g);
                        objectReminderInfo.RemindYear = 0;
                        objectReminderInfo.RemindMonth = 0;
                        objectReminderInfo.RemindWeek = 0;
                        objectReminderInfo.RemindWeekSpace = 0;
                        objectReminderInfo.RemindDay = 0;
                        objectReminderInfo.IsFinished = false;
                        objectReminderInfo.IsOverRemind = false;
                        objectReminderInfo.RemindMail = string.Empty;
                        objectReminderInfo.IsRemindToMobile = false;
                        objectReminderInfo.MainCoObject = CrmBizObjectType.SalesRegister;
                        objectReminderInfo.MainCoObjectTypeID = model.TypeID;
                        objectReminderInfo.ObjectType = RemindMessageType.SysDefalut;
                        // Recipients are built the same way as for delivery reminders.
                        objectReminderInfo.RemindReceiverLst = this.CurrentUserInfo.TypeID + (CurrentUserInfo.TypeID != model.HandlerTypeID ? "," + model.HandlerTypeID : string.Empty);
                        objectReminderInfo.RemindSubject = "收款提醒：【" + model.Subject + "】设定于" + g + "交付第" + getMoneyNo + "次款。";
                        objectReminderInfo.RemindDescription = "收款提醒。";
                        objectReminderInfo.RemindCreatorTypeID = this.CurrentUserInfo.TypeID;
                        objectReminderInfo.RemindCreateDate = DateTime.Now;
                        objectReminderInfo.IsSystem = 1;
                        objectReminderInfo.RemindSalesRegisterLst = model.TypeID;

                        RemindManager.Instance.AppendRemindMessage(this.CurrentUserInfo, objectReminderInfo);
                        getMoneyNo++;

                    }
                }

                #endregion
                #endregion

                #region 加入队列更新交易记录相关属性
                // Every successful save, whether insert or edit, queues a SalesRegisterUpdate task
                // in Wait state with an error count of 0. The related record properties are then
                // updated by whatever processes that queue, not within this call.
                BehindTaskManager btm = new BehindTaskManager(this.CurrentUserInfo);
                btm.Add(new BehindTaskInfo()
                {
                    CreatorTypeID = this.CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.SalesRegisterUpdate,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = model.TypeID,
                    ErrorCount = 0
                });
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

        /// <summary>
        /// Fills null numeric fields in a fixed order so that later defaults can use earlier ones.
        /// With Price null and Total 200, Price becomes 0, DiscountPrice 0, DiscountTotal 200 and
        /// TaxTotal 200. Discount and TaxPrice default to 1, TaxRate and Tax to 0, and the input
        /// objects are modified before each insert.
        /// </summary>
        private void InsertSalesRegisterProduct(string typeId, List<BillDetailProductInfo> selProducts)
        {
            var productDAL = new ProductManagerDAL();
            foreach (BillDetailProductInfo p in selProducts)
            {
                p.Qty = p.Qty != null ? p.Qty.Value : 0;
                p.Price = p.Price != null ? p.Price.Value : 0;
                p.Total = p.Total != null ? p.Total.Value : 0;
                p.Discount = p.Discount != null ? p.Discount.Value : 1;
                // DiscountPrice falls back to Price, which the previous line has already made
                // non-null. DiscountTotal and TaxTotal chain the same way from Total.
                p.DiscountPrice = p.DiscountPrice != null ? p.DiscountPrice.Value : p.Price.Value; //折扣价 = 原价
                p.DiscountTotal = p.DiscountTotal != null ? p.DiscountTotal.Value : p.Total.Value; //折扣后总也 = 总价
                p.TaxRate = p.TaxRate != null ? p.TaxRate.Value : 0;
                p.TaxPrice = p.TaxPrice != null ? p.TaxPrice.Value : 1;
                p.TaxTotal = p.TaxTotal != null ? p.TaxTotal.Value : p.DiscountTotal.Value; //税后总价 = 折后总价
                p.Tax = p.Tax != null ? p.Tax.Value : 0;
                productDAL.InsertProduct(typeId, p, CrmBizObjectType.SalesRegister);
            }
        }

        /// <summary>
        /// 获取按客户统计的销售信息统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<CustomerSaleStatisticsInfo> GetCustomerSaleStatisticsList(CustomerSaleStatisticsFilter filter)
        {
            // Normalizes the filter in place. Blank strings become empty, the money range defaults
            // to 0 through MAX_DATA, and Department and Style get fixed defaults. TopNo is set to
            // 0 and Flag to empty. GetCustomerSaleStatisticsList_ColTotal repeats the same steps,
            // so changes here need the same change there.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                //处理参数
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : Decimal.Zero;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : MAX_DATA;
                // Unlike the list queries above, this always overwrites any EmployeeTypeID the
                // caller supplied with the current user's TypeID.
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                // "00001" is the fixed default Style code used when none is given.
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? "00001" : filter.Style;
                filter.TopNo = 0;
                filter.Flag = string.Empty;
                // When both SortField and Order are blank, the sort text is " PayMoney DESC".
                // Otherwise they are joined, so SortField "Name" with a blank Order becomes " Name
                // ".
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) && string.IsNullOrWhiteSpace(filter.Order) ? " PayMoney DESC" : string.Format(" {0} {1}", filter.SortField, filter.Order);
                filter.InterunitTypeId = string.IsNullOrWhiteSpace(filter.InterunitTypeId) ? string.Empty : filter.InterunitTypeId;
                //返回值
                List<CustomerSaleStatisticsInfo> returnList = new List<CustomerSaleStatisticsInfo>();
                int total = 0;
                // Uses the shared dal field as it stands. false requests the row list; the
                // _ColTotal method passes true and returns that table directly.
                var list = this.dal.SelectCustomerSaleStatisticsList(filter, false);
                // A blank RecordCount in the first row leaves the total at 0 instead of failing
                // the conversion.
                if (list != null && list.Rows.Count > 0 && !string.IsNullOrEmpty(list.Rows[0]["RecordCount"].ToString()))
                {
                    total = Convert.ToInt32(list.Rows[0]["RecordCount"].ToString());
                }
                if (list != null && list.Rows.Count > 0)
                {
                    foreach (DataRow row in list.Rows)
                    {
                        returnList.Add(new CustomerSaleStatisticsInfo(row));
                    }
                }
                return new ListAndTotalCount<CustomerSaleStatisticsInfo> { TotalCount = total, List = returnList };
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
        /// 按客户统计的销售信息统计列表，合计和列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerSaleStatisticsList_ColTotal(CustomerSaleStatisticsFilter filter)
        {
            // Applies the same filter normalization as GetCustomerSaleStatisticsList, then returns
            // the DAL table obtained with the flag true.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                //处理参数
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : Decimal.Zero;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : MAX_DATA;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? "00001" : filter.Style;
                filter.TopNo = 0;
                filter.Flag = string.Empty;
                filter.SortField = string.IsNullOrWhiteSpace(filter.SortField) && string.IsNullOrWhiteSpace(filter.Order) ? " PayMoney DESC" : string.Format(" {0} {1}", filter.SortField, filter.Order);
                filter.InterunitTypeId = string.IsNullOrWhiteSpace(filter.InterunitTypeId) ? string.Empty : filter.InterunitTypeId;
                return this.dal.SelectCustomerSaleStatisticsList(filter, true);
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
        /// 按客户统计的销售信息统计报表导出数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerSaleStatisticsExportData(CustomerSaleStatisticsFilter filter)
        {
            try
            {
                // Page 1 with a page size of int.MaxValue asks the list method for every matching
                // row in one page. These paging fields are written into the caller's filter.
                filter.PageIndex = 1;
                filter.PageSize = int.MaxValue;
                var list = this.GetCustomerSaleStatisticsList(filter).List;
                // The sales configuration picks the headers. The ContractBalance data source uses
                // contract-amount headers and any other source uses transaction-amount headers;
                // the cells are filled through the same two variables.
                var config = SystemConfigManager.Create<SalesConfigInfo>(true);
                string sumColumn = string.Empty, rateColumn = string.Empty;
                using (DataTable table = new DataTable())
                {
                    table.Columns.Add("客户名称", typeof(Object));
                    table.Columns.Add("所属部门", typeof(Object));
                    table.Columns.Add("地区", typeof(Object));
                    table.Columns.Add("行业", typeof(Object));
                    if (config.GatheringDataSrc == GatheringDataSrcType.ContractBalance)
                    {
                        sumColumn = "总合同金额";
                        rateColumn = "合同金额占有率";
                    }
                    else
                    {
                        sumColumn = "总交易金额";
                        rateColumn = "交易金额占有率";
                    }
                    table.Columns.Add(sumColumn, typeof(Object));
                    table.Columns.Add("已收款金额", typeof(Object));
                    table.Columns.Add(rateColumn, typeof(Object));
                    table.Columns.Add("收款比率", typeof(Object));
                    decimal tSum = 0M;
                    decimal tFSum = 0M;
                    decimal tSumAll = 0M;
                    decimal tRateAll = 0M;
                    foreach (CustomerSaleStatisticsInfo info in list)
                    {
                        DataRow row = table.NewRow();
                        row["客户名称"] = info.CustomerName;
                        row["所属部门"] = info.DepartmentName;
                        row["地区"] = info.RegionName;
                        row["行业"] = info.TradeName;
                        row[sumColumn] = info.SumAmount;
                        row["已收款金额"] = info.ReceivedAmount;
                        // The share column is this customer's SumAmount over TotalAmount, and the
                        // collection rate is ReceivedAmount over SumAmount, both as percentages
                        // rounded to two places. For example, 100 received of 300 gives "33.33%".
                        // A zero or negative operand gives "0%", which also avoids division by
                        // zero.
                        row[rateColumn] = (info.TotalAmount > Decimal.Zero && info.SumAmount > Decimal.Zero) ?
                            Math.Round((info.SumAmount / info.TotalAmount) * 100, 2) + "%" : "0%";
                        row["收款比率"] = (info.ReceivedAmount > Decimal.Zero && info.SumAmount > Decimal.Zero)
                            ? Math.Round((info.ReceivedAmount / info.SumAmount) * 100, 2) + "%" : "0%";
                        tSum += info.SumAmount;
                        tFSum += info.ReceivedAmount;
                        tSumAll += info.TotalAmount;
                        tRateAll += Convert.ToDecimal(row[rateColumn].ToString().Replace('%', ' ').Trim());
                        table.Rows.Add(row);
                    }
                    // Rows.Add with values is positional. The label goes in the fourth column, the
                    // summed amount and received amount sit under the amount columns, and both
                    // percentage columns stay blank, so reordering the Columns.Add calls requires
                    // changing this row.
                    table.Rows.Add("", "", "", "合计：", tSum, tFSum,
                                    "", //占有率
                                    ""); //收款比率 
                    return table;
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

        /// <summary>
        /// 获取按客户统计的交易活跃信息统计列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<CustomerActiveStatisticsInfo> GetCustomerActiveStatisticsList(CustomerActiveStatisticsFilter filter)
        {
            // Uses the same normalization pattern as the sales statistics, with three differences.
            // SalesNum defaults to 0, Order defaults to " DESC" or gets a leading space, and TopNo
            // and SortField are left as the caller set them.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                //处理参数
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : Decimal.Zero;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : MAX_DATA;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? "00001" : filter.Style;
                filter.Flag = string.Empty;
                filter.SalesNum = filter.SalesNum.HasValue ? filter.SalesNum : 0;
                // Order "ASC" becomes " ASC" and a blank Order becomes " DESC".
                filter.Order = string.IsNullOrWhiteSpace(filter.Order) ? " DESC" : " " + filter.Order;
                filter.InterunitTypeId = string.IsNullOrWhiteSpace(filter.InterunitTypeId) ? string.Empty : filter.InterunitTypeId;
                //返回值
                List<CustomerActiveStatisticsInfo> returnList = new List<CustomerActiveStatisticsInfo>();
                int total = 0;
                // Queries through the shared dal field; false requests the row list, as in the
                // sales statistics.
                var list = this.dal.SelectCustomerActiveStatisticsList(filter, false);
                if (list != null && list.Rows.Count > 0 && !string.IsNullOrEmpty(list.Rows[0]["RecordCount"].ToString()))
                {
                    total = Convert.ToInt32(list.Rows[0]["RecordCount"].ToString());
                }
                foreach (DataRow row in list.Rows)
                {
                    returnList.Add(new CustomerActiveStatisticsInfo(row));
                }
                return new ListAndTotalCount<CustomerActiveStatisticsInfo> { TotalCount = total, List = returnList };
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
        /// 按客户统计的交易活跃信息统计列表，合计和列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerActiveStatisticsList_ColTotal(CustomerActiveStatisticsFilter filter)
        {
            // Applies the same normalization as GetCustomerActiveStatisticsList, then returns the
            // DAL table obtained with the flag true.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                //处理参数
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.CommonityName = string.IsNullOrWhiteSpace(filter.CommonityName) ? string.Empty : filter.CommonityName;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : Decimal.Zero;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : MAX_DATA;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.CreatorName = string.IsNullOrWhiteSpace(filter.CreatorName) ? string.Empty : filter.CreatorName;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? "001" : filter.Department;
                filter.Style = string.IsNullOrWhiteSpace(filter.Style) ? "00001" : filter.Style;
                filter.Flag = string.Empty;
                filter.SalesNum = filter.SalesNum.HasValue ? filter.SalesNum : 0;
                filter.Order = string.IsNullOrWhiteSpace(filter.Order) ? " DESC" : " " + filter.Order;
                filter.InterunitTypeId = string.IsNullOrWhiteSpace(filter.InterunitTypeId) ? string.Empty : filter.InterunitTypeId;
                return this.dal.SelectCustomerActiveStatisticsList(filter, true);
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
        /// 按客户统计的交易活跃信息统计报表导出数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetCustomerActiveStatisticsExportData(CustomerActiveStatisticsFilter filter)
        {
            try
            {
                // Loads every matching row on a single page, as the sales statistics export does.
                filter.PageIndex = 1;
                filter.PageSize = int.MaxValue;
                var list = this.GetCustomerActiveStatisticsList(filter).List;
                using (DataTable table = new DataTable())
                {
                    table.Columns.Add("客户名称", typeof(Object));
                    table.Columns.Add("所属部门", typeof(Object));
                    table.Columns.Add("地区", typeof(Object));
                    table.Columns.Add("行业", typeof(Object));
                    table.Columns.Add("创建人", typeof(Object));
                    table.Columns.Add("创建日期", typeof(Object));
                    table.Columns.Add("交易次数", typeof(Object));
                    table.Columns.Add("交易金额", typeof(Object));
                    var exchangeCountSum = 0;
                    decimal tSum = 0M;

                    foreach (CustomerActiveStatisticsInfo info in list)
                    {
                        DataRow row = table.NewRow();
                        row["客户名称"] = info.CustomerName;
                        row["所属部门"] = info.DepartmentName;
                        row["地区"] = info.RegionName;
                        row["行业"] = info.TradeName;
                        row["创建人"] = info.CreatorName;
                        row["创建日期"] = info.CreateTime;
                        row["交易次数"] = info.ExchangeCount;
                        row["交易金额"] = info.ExchangeSum;
                        exchangeCountSum = exchangeCountSum + info.ExchangeCount;
                        tSum = tSum + info.ExchangeSum;
                        table.Rows.Add(row);
                    }
                    // Totals row: the label goes in the fourth column and the creator and
                    // create-date columns are left blank. The summed count and amount follow, and
                    // their positions must match the eight Columns.Add calls above.
                    table.Rows.Add("", "", "", "合计：", "", "", exchangeCountSum, tSum);
                    return table;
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

        /// <summary>
        /// 获取产品交易统计清单信息列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public ListAndTotalCount<ProductExchangeStatisticsInfo> GetProductExchangeStatisticsList(ProductExchangeStatisticsFilter filter)
        {
            // Normalizes a product statistics filter. Classifications that are null or 1 become 0,
            // blank strings become empty, and Department defaults to empty rather than "001". The
            // sort text is derived from Dimension and Order.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                //处理参数
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                // The money bounds take integer defaults here. MAX_DATA is larger than the int
                // range, so the upper default is cast to long.
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : (int)Decimal.Zero;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : (long)MAX_DATA;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                // A classification of 1 is treated the same as none and sent as 0: Classification1
                // of 1 becomes 0, while 5 stays 5.
                filter.Classification1 = filter.Classification1 != null && filter.Classification1 != 1 ? filter.Classification1 : 0;
                filter.Classification2 = filter.Classification2 != null && filter.Classification2 != 1 ? filter.Classification2 : 0;
                filter.Classification3 = filter.Classification3 != null && filter.Classification3 != 1 ? filter.Classification3 : 0;
                filter.Flag = string.Empty;
                filter.CommodityTypeId = string.IsNullOrWhiteSpace(filter.CommodityTypeId) ? string.Empty : filter.CommodityTypeId;
                filter.CreatorTypeId = string.IsNullOrWhiteSpace(filter.CreatorTypeId) ? string.Empty : filter.CreatorTypeId;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.UStyle = string.IsNullOrWhiteSpace(filter.UStyle) ? string.Empty : filter.UStyle;
                filter.UClassification1 = string.IsNullOrWhiteSpace(filter.UClassification1) ? string.Empty : filter.UClassification1;
                filter.UClassification2 = string.IsNullOrWhiteSpace(filter.UClassification2) ? string.Empty : filter.UClassification2;
                filter.UClassification3 = string.IsNullOrWhiteSpace(filter.UClassification3) ? string.Empty : filter.UClassification3;
                filter.UClassification4 = string.IsNullOrWhiteSpace(filter.UClassification4) ? string.Empty : filter.UClassification4;
                filter.InterunitTypeId = string.IsNullOrWhiteSpace(filter.InterunitTypeId) ? string.Empty : filter.InterunitTypeId;
                // The sort column follows Dimension: 1 gives " A " plus Order, 2 gives " B ", 3
                // gives " C ", and anything else gives " A DESC". With Dimension 1 and Order "ASC"
                // the sort text is " A ASC".
                if (filter.Dimension == 1) { filter.SortField = " A " + filter.Order; }
                else if (filter.Dimension == 2) { filter.SortField = " B " + filter.Order; }
                else if (filter.Dimension == 3) { filter.SortField = " C " + filter.Order; }
                else { filter.SortField = " A DESC"; }
                //返回值
                List<ProductExchangeStatisticsInfo> returnList = new List<ProductExchangeStatisticsInfo>();
                int total = 0;
                // Queries through the shared dal field; false requests the row list, and a blank
                // RecordCount leaves the total at 0.
                var list = this.dal.SelectProductExchangeStatisticsList(filter, false);
                if (list != null && list.Rows.Count > 0 && !string.IsNullOrEmpty(list.Rows[0]["RecordCount"].ToString()))
                {
                    total = Convert.ToInt32(list.Rows[0]["RecordCount"].ToString());
                }
                foreach (DataRow row in list.Rows)
                {
                    returnList.Add(new ProductExchangeStatisticsInfo(row));
                }
                return new ListAndTotalCount<ProductExchangeStatisticsInfo> { TotalCount = total, List = returnList };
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
        /// 获取产品交易统计清单信息列表，合计和列合计
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetProductExchangeStatisticsList_ColTotal(ProductExchangeStatisticsFilter filter)
        {
            const decimal MAX_DATA = 100000000000M;
            try
            {
                //处理参数
                filter.Keywords = string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords;
                filter.LowerSum = filter.LowerSum.HasValue ? filter.LowerSum : (int)Decimal.Zero;
                filter.UpperSum = filter.UpperSum.HasValue ? filter.UpperSum : (long)MAX_DATA;
                filter.EmployeeTypeID = this.CurrentUserInfo.TypeID;
                filter.Classification1 = filter.Classification1 != null && filter.Classification1 != 1 ? filter.Classification1 : 0;
                filter.Classification2 = filter.Classification2 != null && filter.Classification2 != 1 ? filter.Classification2 : 0;
                filter.Classification3 = filter.Classification3 != null && filter.Classification3 != 1 ? filter.Classification3 : 0;
                filter.Flag = string.Empty;
                filter.CommodityTypeId = string.IsNullOrWhiteSpace(filter.CommodityTypeId) ? string.Empty : filter.CommodityTypeId;
                filter.CreatorTypeId = string.IsNullOrWhiteSpace(filter.CreatorTypeId) ? string.Empty : filter.CreatorTypeId;
                filter.Department = string.IsNullOrWhiteSpace(filter.Department) ? string.Empty : filter.Department;
                filter.UStyle = string.IsNullOrWhiteSpace(filter.UStyle) ? string.Empty : filter.UStyle;
                filter.UClassification1 = string.IsNullOrWhiteSpace(filter.UClassification1) ? string.Empty : filter.UClassification1;
                filter.UClassification2 = string.IsNullOrWhiteSpace(filter.UClassification2) ? string.Empty : filter.UClassification2;
                filter.UClassification3 = string.IsNullOrWhiteSpace(filter.UClassification3) ? string.Empty : filter.UClassification3;
                filter.UClassification4 = string.IsNullOrWhiteSpace(filter.UClassification4) ? string.Empty : filter.UClassification4;
                filter.InterunitTypeId = string.IsNullOrWhiteSpace(filter.InterunitTypeId) ? string.Empty : filter.InterunitTypeId;
                // In this totals variant, Dimension 1 maps to column C and 3 maps to A, the
                // reverse of the list method; 2 still maps to B.
                if (filter.Dimension == 1) { filter.SortField = " C " + filter.Order; }
                else if (filter.Dimension == 2) { filter.SortField = " B " + filter.Order; }
                else if (filter.Dimension == 3) { filter.SortField = " A " + filter.Order; }
                else { filter.SortField = " A DESC"; }
                return this.dal.SelectProductExchangeStatisticsList(filter, true);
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
        /// 获取产品交易统计清单信息导出数据
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable GetProductExchangeStatisticsExportData(ProductExchangeStatisticsFilter filter)
        {
            try
            {
                // Loads every matching row on one page, as the other exports do.
                filter.PageIndex = 1;
                filter.PageSize = int.MaxValue;
                var list = this.GetProductExchangeStatisticsList(filter).List;
                using (DataTable table = new DataTable())
                {
                    table.Columns.Add("产品名称", typeof(Object));
                    table.Columns.Add("产品数量", typeof(Object));
                    table.Columns.Add("产品总金额", typeof(Object));
                    table.Columns.Add("交易记录总数", typeof(Object));
                    table.Columns.Add("产品类型", typeof(Object));
                    table.Columns.Add("产品总类", typeof(Object));
                    table.Columns.Add("存货方式", typeof(Object));
                    decimal productCountSum = 0M;
                    decimal productTotalAmountSum = 0M;
                    var exchangeCountSum = 0;
                    foreach (var info in list)
                    {
                        DataRow row = table.NewRow();
                        row["产品名称"] = info.ProductName;
                        row["产品数量"] = info.ProductCount;
                        row["产品总金额"] = info.ProductTotalAmount;
                        row["交易记录总数"] = info.ExchangeCount;
                        row["产品类型"] = info.ProductType;
                        row["产品总类"] = info.ProductStyle;
                        row["存货方式"] = info.ProductStorage;
                        productCountSum += info.ProductCount;
                        productTotalAmountSum += info.ProductTotalAmount;
                        exchangeCountSum += info.ExchangeCount;
                        table.Rows.Add(row);
                    }
                    // The totals row fills only the first four columns: the label, summed
                    // quantity, summed amount and summed exchange count. The three descriptive
                    // columns stay empty.
                    table.Rows.Add("合计：", productCountSum, productTotalAmountSum, exchangeCountSum);
                    return table;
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

        /// <summary>
        /// 获取回款记录列表
        /// </summary>
        /// <param name="salesRegisterTypeID">对应的交易记录的TypeID</param>
        /// <returns></returns>
        public List<GatherMoneyLogInfo> GetGatherMoneyLogList(string salesRegisterTypeID)
        {
            try
            {
                var list = new List<GatherMoneyLogInfo>();
                // Uses the shared dal field. A null or empty table returns an empty list, never
                // null.
                var sourceData = this.dal.SelectReturnedMoneyLog(salesRegisterTypeID);
                if (sourceData != null && sourceData.Rows.Count > 0)
                {
                    foreach (DataRow row in sourceData.Rows)//DataRowCollection
                    {
                        list.Add(new GatherMoneyLogInfo(row));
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除回款
        /// </summary>
        /// <param name="id">回款 记录ID</param>
        public void RemoveGatherMoney(int id)
        {
            // There is no try/catch here, so DAL errors reach the caller unwrapped. The audit log
            // entry is written only after the delete returns.
            this.dal.DeleteGatherMoney(id);

            LogInfoManager.Singleton.AddLog(CurrentUserInfo, LogAction.Delete, CrmBizObjectType.Gather, "删除回款");
        }
        /// <summary>
        /// 新增回款记录
        /// </summary>
        /// <param name="returnedMoney">回款日志</param>
        public void GatherMoneyAdd(GatherMoneyLogInfo returnedMoney, bool byAddRegister = false)
        {
            try
            {
                // The SalesRegisterIsAudit setting is read from configuration on every call. It
                // goes to the DAL along with the current user and byAddRegister, which is false
                // unless the caller sets it.
                this.dal.InsertGatherMoney(this.CurrentUserInfo.TypeID, returnedMoney,
                                        SystemConfigManager.Create<SalesConfigInfo>(true).SalesRegisterIsAudit, byAddRegister);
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
        /// 产品统计报表，产品交易详情
        /// </summary>
        public List<ProductExchangeDetails> ProductDetails(string productTypeId, string employeeTypeId, string startDate, string endDate, ProductExchangeStatisticsFilter filter)
        {
            // Each DAL row is mapped to a ProductExchangeDetails. With no try/catch, errors
            // propagate exactly as raised.
            var list = new List<ProductExchangeDetails>();
            foreach (DataRow row in new SalesLogManagerDAL().SelectProductDetails(productTypeId, employeeTypeId, startDate, endDate, filter).Rows)
            {
                list.Add(new ProductExchangeDetails(row));
            }
            return list;
        }

        /// <summary>
        /// 客户交易统计客户交易详情
        /// </summary>
        public List<CustomerExchangeDetails> CustomerDetails(string TypeID, string startDate, string endDate, string productStyle, string CommonityName, string handlerTypeId, bool isContract = false)
        {
            // The current user's TypeID is passed to the DAL ahead of the customer TypeID;
            // isContract defaults to false.
            var list = new List<CustomerExchangeDetails>();
            foreach (DataRow row in new SalesLogManagerDAL().SelecetCustomerDetails(this.CurrentUserInfo.TypeID, TypeID, startDate, endDate, productStyle, CommonityName, handlerTypeId, isContract).Rows)
            {
                list.Add(new CustomerExchangeDetails(row));
            }
            return list;
        }

        /// <summary>
        /// 客户交易统计报表交易详情
        /// </summary>
        public List<CustomerExchangeDetails> CustomerActiveDetails(string TypeID, string startDate, string endDate, string handlerTypeId, bool isContract = false)
        {
            // Same as CustomerDetails but without the product style and product name filters.
            var list = new List<CustomerExchangeDetails>();
            foreach (DataRow row in new SalesLogManagerDAL().SelecetCustomerActiveDetails(this.CurrentUserInfo.TypeID, TypeID, startDate, endDate, handlerTypeId, isContract).Rows)
            {
                list.Add(new CustomerExchangeDetails(row));
            }
            return list;
        }

        #region 模板设置
        /// <summary>
        /// Renames and orders the product-detail settings of a sales register, changing the list in
        /// place and also returning it. Recognised tags get a fixed SortOrder from 1 to 26 for
        /// SortCoTempleate, and six of them take labels from product template 1. A null or empty
        /// list, or an empty dictionary, leaves the list unchanged.
        /// </summary>
        public List<ConstDefineCustomSettingInfo> SetProductFiledNames(List<ConstDefineCustomSettingInfo> detailFileds)
        {
            //显示在交易产品一览表中的产品信息选项
            if (detailFileds != null && detailFileds.Count > 0)
            {
                // Only these six product tags are requested. The branches below index exactly
                // these keys, so the dictionary must hold every key needed by the tags present in
                // the list.
                var dict = new TemplateFieldManager(this.CurrentUserInfo).GetFieldNameDicts(new FieldTemplateFilterBase
                {
                    CobjectType = CrmBizObjectType.Product,
                    FieldTemplateKeyType = FieldTemplateKeyType.DetailField,
                    TemplateId = 1,
                }, new List<string>
                {
                    "TAG_COMMODITY_SERIALNUMBER",
                    "TAG_COMMODITY_NAME",
                    "TAG_COMMODITY_PRICE",
                    "TAG_COMMODITY_FIELD1",
                    "TAG_COMMODITY_CLASSIFICATION1",
                    "TAG_COMMODITY_UNIT",
                });
                if (dict != null && dict.Count > 0)
                {
                    foreach (ZalvoLio.Model.ConstDefineCustomSettingInfo item in detailFileds)
                    {
                        // Tags not named in any branch keep their SortOrder. Quantity, sum,
                        // discount, tax and the custom Num, Date, Text and Note fields get only an
                        // order and keep their own TagObjectValue.
                        if (item.TagObjectName == "TAG_SalesRegister_Commodity_SerialNumber")
                        {
                            item.TagObjectValue = dict["TAG_COMMODITY_SERIALNUMBER"];
                            item.SortOrder = 1;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Name")
                        {
                            item.TagObjectValue = dict["TAG_COMMODITY_NAME"];
                            item.SortOrder = 2;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Qty")
                        {
                            item.SortOrder = 3;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Price")
                        {
                            item.TagObjectValue = dict["TAG_COMMODITY_PRICE"];
                            item.SortOrder = 4;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Sum")
                        {
                            item.SortOrder = 5;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Discount")
                        {
                            item.SortOrder = 6;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_DiscountPrice")
                        {
                            item.SortOrder = 7;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_DiscountSum")
                        {
                            item.SortOrder = 8;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_TaxRate")
                        {
                            item.SortOrder = 9;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_TaxPrice")
                        {
                            item.SortOrder = 10;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_TaxSum")
                        {
                            item.SortOrder = 11;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Tax")
                        {
                            item.SortOrder = 12;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Field1")
                        {
                            item.TagObjectValue = dict["TAG_COMMODITY_FIELD1"];
                            item.SortOrder = 13;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Classification1")
                        {
                            item.TagObjectValue = dict["TAG_COMMODITY_CLASSIFICATION1"];
                            item.SortOrder = 14;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Unit")
                        {
                            item.TagObjectValue = dict["TAG_COMMODITY_UNIT"];
                            item.SortOrder = 15;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Note")
                        {
                            item.SortOrder = 16;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Num1")
                        {
                            item.SortOrder = 17;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Num2")
                        {
                            item.SortOrder = 18;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Num3")
                        {
                            item.SortOrder = 19;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Date1")
                        {
                            item.SortOrder = 20;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Date2")
                        {
                            item.SortOrder = 21;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text1")
                        {
                            item.SortOrder = 22;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text2")
                        {
                            item.SortOrder = 23;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text3")
                        {
                            item.SortOrder = 24;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text4")
                        {
                            item.SortOrder = 25;
                        }
                        else if (item.TagObjectName == "TAG_SalesRegister_Commodity_Text5")
                        {
                            item.SortOrder = 26;
                        }
                    }
                }
            }
            return detailFileds;
        }

        /// <summary>
        /// Comparison for List.Sort that orders items by SortOrder, treating null as 0 and writing
        /// that 0 back into the item. For example, a null a and a b of 3 set a.SortOrder to 0 and
        /// return a negative value, so a sorts first.
        /// </summary>
        public int SortCoTempleate(ConstDefineCustomSettingInfo a, ConstDefineCustomSettingInfo b)
        {
            if (a.SortOrder == null)
            {
                a.SortOrder = 0;
            }
            if (b.SortOrder == null)
            {
                b.SortOrder = 0;
            }
            return ((int)a.SortOrder).CompareTo((int)b.SortOrder);
        }

        /// <summary>
        /// Maps a detail field code to a column of the indexed DataRow and returns its text. Some
        /// column names differ from the codes: Commodity_Qty reads Amount, Commodity_Sum reads
        /// TotalPrice, Commodity_Classification1 reads Classification1Name and Commodity_Note reads
        /// Summary. Unknown codes return an empty string, and index must be inside the list.
        /// </summary>
        private string GetDetailTableValue(string coTableField, int index, List<DataRow> list)
        {
            string returnString = "";
            switch (coTableField)
            {
                case "Commodity_SerialNumber":
                    returnString = list[index]["SerialNumber"].ToString();
                    break;
                case "Commodity_Name":
                    returnString = list[index]["Name"].ToString();
                    break;
                case "Commodity_Qty":
                    returnString = list[index]["Amount"].ToString();
                    break;
                case "Commodity_Price":
                    returnString = list[index]["Price"].ToString();
                    break;
                case "Commodity_Sum":
                    returnString = list[index]["TotalPrice"].ToString();
                    break;
                case "Commodity_Discount":
                    returnString = list[index]["discount"].ToString();
                    break;
                case "Commodity_DiscountPrice":
                    returnString = list[index]["discountPrice"].ToString();
                    break;
                case "Commodity_DiscountSum":
                    returnString = list[index]["discountSum"].ToString();
                    break;
                case "Commodity_TaxRate":
                    returnString = list[index]["TaxRate"].ToString();
                    break;
                case "Commodity_TaxPrice":
                    returnString = list[index]["TaxPrice"].ToString();
                    break;
                case "Commodity_TaxSum":
                    returnString = list[index]["TaxSum"].ToString();
                    break;
                case "Commodity_Tax":
                    returnString = list[index]["Tax"].ToString();
                    break;
                case "Commodity_Num1":
                    returnString = list[index]["Num1"].ToString();
                    break;
                case "Commodity_Num2":
                    returnString = list[index]["Num2"].ToString();
                    break;
                case "Commodity_Num3":
                    returnString = list[index]["Num3"].ToString();
                    break;
                case "Commodity_Date1":
                    returnString = list[index]["Date1"].ToString();
                    break;
                case "Commodity_Date2":
                    returnString = list[index]["Date2"].ToString();
                    break;
                case "Commodity_Text1":
                    returnString = list[index]["Text1"].ToString();
                    break;
                case "Commodity_Text2":
                    returnString = list[index]["Text2"].ToString();
                    break;
                case "Commodity_Text3":
                    returnString = list[index]["Text3"].ToString();
                    break;
                case "Commodity_Text4":
                    returnString = list[index]["Text4"].ToString();
                    break;
                case "Commodity_Text5":
                    returnString = list[index]["Text5"].ToString();
                    break;
                case "Commodity_Field1":
                    returnString = list[index]["Field1"].ToString();
                    break;
                case "Commodity_Classification1":
                    returnString = list[index]["Classification1Name"].ToString();
                    break;
                case "Commodity_Unit":
                    returnString = list[index]["Unit"].ToString();
                    break;
                case "Commodity_Note":
                    returnString = list[index]["Summary"].ToString();
                    break;
                default:
                    returnString = "";
                    break;
            }
            return returnString;
        }
        #endregion
        /// <summary>
        /// Translates an export property name into its Chinese column header, and returns an
        /// unknown key unchanged so it becomes its own header. The table is rebuilt on every call.
        /// Its keys match the property names the export methods read by reflection.
        /// </summary>
        public string GetColumnCHNName(string htKey)
        {
            System.Collections.Hashtable ht = new System.Collections.Hashtable();
            ht.Add("Subject", "主题");
            ht.Add("SellingDate", "成交日期");
            ht.Add("BuyerName", "客户名称");
            ht.Add("BuyerTel", "客户电话");
            ht.Add("BuyerEmail", "客户邮件地址");
            ht.Add("BuyerFax", "客户传真");
            ht.Add("BuyerAddress", "客户地址");
            ht.Add("BuyerPostCode", "客户邮编");
            ht.Add("BuyerHy", "客户行业");
            ht.Add("BuyerDq", "客户地区");
            ht.Add("LinkMan", "联系人");
            ht.Add("Job", "职位");
            ht.Add("OfficePhone", "单位电话");
            ht.Add("MobilePhone", "手机");
            ht.Add("DepartmentName", "部门");
            ht.Add("Seller", "卖方单位");
            ht.Add("Creator", "创建人");
            ht.Add("CommodityCount", "产品数量");
            ht.Add("SumMoney", "交易总金额");
            ht.Add("PayMoney", "已收款金额");
            ht.Add("VirtualProfit", "虚拟利润");
            ht.Add("ArMoney", "应收款金额");
            ht.Add("DeliveryDate", "预定交货日期");
            ht.Add("GetMoneyDate", "预定回款日期");
            ht.Add("Description", "描述");
            if (ht.ContainsKey(htKey))
            {
                return ht[htKey].ToString();
            }
            return htKey;
        }
        /// <summary>
        /// 获取交易记录指定列
        /// </summary>
        /// <param name="filter">交易记录查询参数</param>
        /// <param name="ColumnName">数据列标题</param>
        /// <param name="pageIndex">开始索引</param>
        /// <param name="pageSize">页大小</param>
        /// <returns>返回交易记录列表及总条数</returns>
        public DataTable GetAllExportData(ExchangeLogListFilter filter, List<string> ColumnName, List<string> linkmanColumnNames, int pageIndex, int pageSize)
        {
            #region 获取数据代码
            // The export is capped at pageSize times the configured AllowExportMaxPageCount. For
            // example, a page size of 50 and a limit of 10 pages pass a returnCount of 500 to the
            // export query.
            int count = pageSize * SystemConfigManager.Create<SystemConfigInfo>(true).AllowExportMaxPageCount;
            var returnList = GetSalesLogListForExport(filter, pageIndex, pageSize, count).List;
            #endregion
            #region 处理列表
            // Columns are added once per header text, so two keys with the same header share one
            // column.
            DataTable table = new DataTable();
            string val;
            foreach (string key in ColumnName)
            {
                val = GetColumnCHNName(key);
                if (!table.Columns.Contains(val))
                {
                    table.Columns.Add(val, typeof(Object));
                }
            }
            // Linkman headers come from the first-class linkman fields of sales template 1. Each
            // header is "联系人" followed by the field's label, which keeps them apart from record
            // columns of the same name.
            var linkmanFields = new TemplateFieldManager(this.CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter
            {
                CobjectType = CrmBizObjectType.LinkMan,
                FieldType = FieldTemplateFieldType.FirstClassField,
                TemplateUsedType = FieldTemplateUsedType.Sale,
                TemplateId = 1,
            });
            if (linkmanColumnNames != null)
            {
                foreach (string linkmanColumn in linkmanColumnNames)
                {
                    // Find must locate a template field whose CoTableField equals each requested
                    // linkman column name.
                    val = "联系人" + linkmanFields.Find(item => item.CoTableField == linkmanColumn).TagObjectValue;
                    if (!table.Columns.Contains(val))
                    {
                        table.Columns.Add(val, typeof(Object));
                    }
                }
            }
            // One LinkMananager serves every row, and each row that has a linkman makes its own
            // GetLinkManInfo lookup.
            LinkMananager bll = new LinkMananager(this.CurrentUserInfo);
            foreach (var log in returnList)
            {
                DataRow row = table.NewRow();
                var type = log.GetType();
                foreach (string key in ColumnName)
                {
                    val = GetColumnCHNName(key);
                    // A key is filled only when the export model has a property of exactly that
                    // name, read by reflection; other keys leave the cell empty.
                    if (type.GetProperty(key) != null && table.Columns.Contains(val))
                    {
                        row[val] = type.GetProperty(key).GetValue(log, null);
                    }
                }
                if (!string.IsNullOrEmpty(log.LinkmanTypeId))
                {
                    // Any exception during the linkman lookup or copy is caught and ignored. The
                    // row is still added with whatever cells were filled before the exception.
                    try
                    {
                        var linkinfo = bll.GetLinkManInfo(log.LinkmanTypeId);
                        type = linkinfo.GetType();
                        foreach (string linkmanColumn in linkmanColumnNames)
                        {
                            val = "联系人" + linkmanFields.Find(item => item.CoTableField == linkmanColumn).TagObjectValue;
                            if (type.GetProperty(linkmanColumn) != null && table.Columns.Contains(val))
                            {
                                // Sex and Classification1 are shown through their name properties.
                                // Inactive "0" becomes "否" (no), and any other value becomes "是"
                                // (yes).
                                if (linkmanColumn == "Sex")
                                {
                                    row[val] = type.GetProperty("SexCnName").GetValue(linkinfo, null);
                                }
                                else if (linkmanColumn == "Classification1")
                                {
                                    row[val] = type.GetProperty("Classification1Name").GetValue(linkinfo, null);
                                }
                                else if (linkmanColumn == "Inactive")
                                {
                                    if (type.GetProperty("Inactive").GetValue(linkinfo, null).ToString() == "0")
                                    {
                                        row[val] = "否";
                                    }
                                    else
                                    {
                                        row[val] = "是";
                                    }
                                }
                                else
                                {
                                    row[val] = type.GetProperty(linkmanColumn).GetValue(linkinfo, null);
                                }
                            }
                        }
                    }
                    catch { }
                }
                table.Rows.Add(row);
            }
            #endregion
            // One batch-export audit entry is written per call, after the table is built.
            LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Export, CrmBizObjectType.SalesRegister, "批量导出数据");
            return table;
        }
        /// <summary>
        /// Builds an export table for the records given as a comma-separated typeId string, using
        /// the same headers and linkman handling as GetAllExportData. Each ID is loaded separately
        /// through GetEntityExportBy.
        /// </summary>
        public DataTable GetExportData(string typeId, List<string> ColumnName, List<string> linkmanColumnNames)
        {
            try
            {
                DataTable table = new DataTable();
                string val;
                foreach (string key in ColumnName)
                {
                    val = GetColumnCHNName(key);
                    if (!table.Columns.Contains(val))
                    {
                        table.Columns.Add(val, typeof(Object));
                    }
                }
                var linkmanFields = new TemplateFieldManager(this.CurrentUserInfo).GetFieldList(new FieldTemplateListQueryFilter
                {
                    CobjectType = CrmBizObjectType.LinkMan,
                    FieldType = FieldTemplateFieldType.FirstClassField,
                    TemplateUsedType = FieldTemplateUsedType.Sale,
                    TemplateId = 1,
                });
                if (linkmanColumnNames != null && linkmanColumnNames.Count > 0)
                {
                    foreach (string linkmanColumn in linkmanColumnNames)
                    {
                        val = "联系人" + linkmanFields.Find(item => item.CoTableField == linkmanColumn).TagObjectValue;
                        if (!table.Columns.Contains(val))
                        {
                            table.Columns.Add(val, typeof(Object));
                        }
                    }
                }

                #region 获取数据行表
                ExchangeLogExportInfo log;
                // Each piece is used exactly as split. "1,2" yields two rows, and an empty piece,
                // such as one after a trailing comma, is still passed to GetEntityExportBy.
                string[] tids = typeId.Split(',');
                LinkMananager bll = new LinkMananager(this.CurrentUserInfo);
                foreach (string mytypeId in tids)
                {
                    log = GetEntityExportBy(mytypeId);
                    var type = log.GetType();
                    DataRow row = table.NewRow();
                    foreach (string key in ColumnName)
                    {
                        val = GetColumnCHNName(key);
                        if (type.GetProperty(key) != null && table.Columns.Contains(val))
                        {
                            row[val] = type.GetProperty(key).GetValue(log, null);
                        }
                    }
                    if (!string.IsNullOrEmpty(log.LinkmanTypeId))
                    {
                        try
                        {
                            var linkinfo = bll.GetLinkManInfo(log.LinkmanTypeId);
                            type = linkinfo.GetType();
                            if (linkmanColumnNames != null)
                            {
                                foreach (string linkmanColumn in linkmanColumnNames)
                                {
                                    val = "联系人" + linkmanFields.Find(item => item.CoTableField == linkmanColumn).TagObjectValue;
                                    if (type.GetProperty(linkmanColumn) != null && table.Columns.Contains(val))
                                    {
                                        if (linkmanColumn == "Sex")
                                        {
                                            row[val] = type.GetProperty("SexCnName").GetValue(linkinfo, null);
                                        }
                                        else if (linkmanColumn == "Classification1")
                                        {
                                            row[val] = type.GetProperty("Classification1Name").GetValue(linkinfo, null);
                                        }
                                        else if (linkmanColumn == "Inactive")
                                        {
                                            if (type.GetProperty("Inactive").GetValue(linkinfo, null).ToString() == "0")
                                            {
                                                row[val] = "否";
                                            }
                                            else
                                            {
                                                row[val] = "是";
                                            }
                                        }
                                        else
                                        {
                                            row[val] = type.GetProperty(linkmanColumn).GetValue(linkinfo, null);
                                        }
                                    }
                                }
                            }
                        }
                        catch (ZalvoLio.Common.Exception.BusinessException ex)
                        {
                            // Only the linkman-not-found business error is ignored. Any other
                            // BusinessException is rethrown, and other exception types go to the
                            // outer handlers.
                            if (ex.Message != UILang.LinkManManage.LINKMAN_NOTINFO)
                            {
                                throw;
                            }
                        }
                    }
                    table.Rows.Add(row);
                }
                #endregion
                // The audit entry is written once per call, whatever the number of IDs exported.
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Export, CrmBizObjectType.SalesRegister, "导出一条数据");
                return table;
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
        /// 获取交易记录列表（不过滤权限）用于导出
        /// </summary>
        /// <param name="search">交易记录查询参数</param>
        /// <param name="pageIndex">开始索引</param>
        /// <param name="pageSize">页大小</param>
        /// <param name="returnCount">返回条数</param>
        public ListAndTotalCount<ExchangeLogExportInfo> GetSalesLogListForExport(ExchangeLogListFilter search,
           int pageIndex, int pageSize, int returnCount)
        {
            // Applies the same defaults as GetListModel, including the three-month window and the
            // SellingDate sort. The DAL is then asked for export rows with returnCount as an extra
            // limit, and the total arrives through an out parameter instead of a RecordCount
            // column.
            const decimal MAX_DATA = 100000000000M;
            try
            {
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                search.CompanyName = GetCompanyName();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = Decimal.Zero;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = MAX_DATA;
                }
                decimal sMoney = search.LowerSum.Value;
                decimal eMoney = search.UpperSum.Value;
                search.LowerSum = sMoney;
                search.UpperSum = eMoney;

                if (!search.DateLowerLimit.HasValue)
                {
                    search.DateLowerLimit = DateTime.Now.AddMonths(-3);
                }
                if (!search.DateUpperLimit.HasValue)
                {
                    search.DateUpperLimit = DateTime.Now;
                }
                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = CurrentUserInfo.TypeID;
                }

                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "SellingDate DESC";
                }
                DateTime sDate = search.DateLowerLimit.Value;
                DateTime eDate = search.DateUpperLimit.Value;
                search.DateLowerLimit = sDate;
                search.DateUpperLimit = eDate;

                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int totalCount = 0; //总记录数
                DataTable ds = dal.SelectSalesLogListForExport(search, pageIndex, pageSize, returnCount, out totalCount);
                List<ExchangeLogExportInfo> returnList = new List<ExchangeLogExportInfo>();
                foreach (DataRow myDr in ds.Rows)
                {
                    ExchangeLogExportInfo model = new ExchangeLogExportInfo(myDr);
                    // Product quantity is fetched with a separate DAL call for each record, so
                    // exporting N rows makes N extra queries; the value is stored as text.
                    model.CommodityCount = dal.SelectProductQTY(model.TypeID).ToString();
                    returnList.Add(model);
                }
                ListAndTotalCount<ExchangeLogExportInfo> result = new ListAndTotalCount<ExchangeLogExportInfo>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    result.TotalCount = totalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = returnList;

                return result;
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
        /// 获取回款日志
        /// </summary>
        /// <param name="id">回款日志ID</param>
        /// <returns></returns>
        public GatherMoneyLogInfo GetReturnedMoneyLog(int id)
        {
            try
            {
                // Reads one payment log by numeric ID through the shared dal field. When no row
                // exists, a ProgramException with a not-found message is thrown.
                DataTable ds = this.dal.SelectReturnedMoneyLog(id);
                if (ds.Rows.Count > 0)
                {
                    return new GatherMoneyLogInfo(ds.Rows[0]);
                }
                throw new ProgramException("没有找到指定的回款记录。");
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
        /// Uses the same defaults as GetList, with no date window. The rows come from
        /// SelectSaleLogNotAudit and are mapped to ExchageNotAudit, with the total taken from
        /// RecordCount in the first row.
        /// </summary>
        public ListAndTotalCount<ExchageNotAudit> GetExchageNotAudit(ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            const decimal MAX_DATA = 100000000000M;
            try
            {
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                search.CompanyName = GetCompanyName();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = Decimal.Zero;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = MAX_DATA;
                }
                decimal sMoney = search.LowerSum.Value;
                decimal eMoney = search.UpperSum.Value;
                search.LowerSum = sMoney;
                search.UpperSum = eMoney;

                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = CurrentUserInfo.TypeID;
                }

                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }
                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                int totalCount = 0; //总记录数
                DataTable ds = dal.SelectSaleLogNotAudit(search, pageIndex, pageSize, false);
                if (ds != null && ds.Rows.Count >= 1)
                {
                    totalCount = Convert.ToInt32(ds.Rows[0]["RecordCount"]);
                }
                List<ExchageNotAudit> returnList = new List<ExchageNotAudit>();
                foreach (DataRow myDr in ds.Rows)
                {
                    returnList.Add(new ExchageNotAudit(myDr));
                }
                ListAndTotalCount<ExchageNotAudit> result = new ListAndTotalCount<ExchageNotAudit>();
                if (ds != null && ds.Rows.Count > 0)
                {
                    result.TotalCount = totalCount;
                }
                else
                {
                    result.TotalCount = 0;
                }
                result.List = returnList;

                return result;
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
        /// Uses the same defaults as GetExchageNotAudit, passes the paging values through with the
        /// flag true and returns the DAL table directly.
        /// </summary>
        public DataTable GetExchageNotAudit_Total(ExchangeLogListFilter search, int pageIndex, int pageSize)
        {
            const decimal MAX_DATA = 100000000000M;
            try
            {
                search.Init();
                this.dal = new SalesLogManagerDAL();
                
                search.CompanyName = GetCompanyName();

                if (string.IsNullOrEmpty(search.IsComplete))
                {
                    search.IsComplete = "0";
                }
                if (!search.LowerSum.HasValue)
                {
                    search.LowerSum = Decimal.Zero;
                }
                if (!search.UpperSum.HasValue)
                {
                    search.UpperSum = MAX_DATA;
                }
                decimal sMoney = search.LowerSum.Value;
                decimal eMoney = search.UpperSum.Value;
                search.LowerSum = sMoney;
                search.UpperSum = eMoney;

                if (string.IsNullOrEmpty(search.EmployeeTypeID))
                {
                    search.EmployeeTypeID = CurrentUserInfo.TypeID;
                }

                if (string.IsNullOrEmpty(search.SortField))
                {
                    search.SortField = "a.CreateDate DESC";
                }
                if (string.IsNullOrEmpty(search.Department))
                {
                    search.Department = "001";
                }

                return dal.SelectSaleLogNotAudit(search, pageIndex, pageSize, true);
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

        public ExchageNotAudit GetExchangeNotAudit(int id)
        {
            try
            {
                // Starts from an empty object, so an unknown ID returns an empty ExchageNotAudit
                // instead of null.
                ExchageNotAudit result = new ExchageNotAudit();
                DataTable ds = new SalesLogManagerDAL().SelectRetrunMoney(id);
                if (ds != null && ds.Rows.Count > 0)
                {
                    result = new ExchageNotAudit(ds.Rows[0]);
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
                throw new ProgramException(e.Message);
            }
        }
        public void GetTotalAndQtyByTypeId(string typeId, CrmBizObjectType objectType, out decimal qty, out decimal sum)
        {
            try
            {
                // Reads qty and sum from the first row. A blank cell, including a DBNull whose
                // text is empty, gives 0, and an empty table sets both outputs to 0.
                DataTable dt = new SalesLogManagerDAL().SelectTotalAndQtyByTypeId(typeId, objectType);
                if (dt.Rows.Count > 0)
                {
                    // For a row with an empty qty and a sum of 120.5, the results are qty 0 and
                    // sum 120.5.
                    qty = Convert.ToDecimal(string.IsNullOrWhiteSpace(dt.Rows[0]["qty"].ToString()) ? 0 : dt.Rows[0]["qty"]);
                    sum = Convert.ToDecimal(string.IsNullOrWhiteSpace(dt.Rows[0]["sum"].ToString()) ? 0 : dt.Rows[0]["sum"]);
                }
                else
                {
                    qty = 0;
                    sum = 0;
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
        
        public void ChangeToSalesRegister(string typeId, CrmBizObjectType objectType)
        {
            try
            {
                // Passes the ID and object type to UpdateToSalesRegister unchanged, with the usual
                // exception handling.
                new SalesLogManagerDAL().UpdateToSalesRegister(typeId, objectType);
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
        /// Returns a fixed list of eight main fields, each pairing a Chinese label with a model
        /// property name. Field3, Field4 and Field5 carry job, office phone and mobile, the same
        /// slots GetListModel fills from the list model.
        /// </summary>
        public List<ErpFieldInfo> GetSalesRecordField() 
        {
            return new List<ErpFieldInfo> 
            { 
                new ErpFieldInfo{IsMain=true,Text="主题",Value="Subject",},
                new ErpFieldInfo{IsMain=true,Text="经手人",Value="handlerTypeID",},
                new ErpFieldInfo{IsMain=true,Text="成交日期",Value="SellingDate",},
                new ErpFieldInfo{IsMain=true,Text="客户名称",Value="BuyerTypeID",},
                new ErpFieldInfo{IsMain=true,Text="联系人",Value="LinkManTypeID",},
                new ErpFieldInfo{IsMain=true,Text="单位电话",Value="Field4",},
                new ErpFieldInfo{IsMain=true,Text="手机",Value="Field5",},
                new ErpFieldInfo{IsMain=true,Text="职位",Value="Field3",},
            };
        }
    }
}
