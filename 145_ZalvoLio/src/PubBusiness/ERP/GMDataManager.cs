/*
 * Reads ERP records through one GMManagerDAL instance and turns the returned DataTables and
 * DataSets into lists, totals and model objects, covering interunits, products, departments,
 * employees, day books, account reconciliation, stock and business bills. Most methods share one
 * error pattern: a CrmCustomException is rethrown unchanged, and any other exception is logged
 * with the localized unknown-error text and replaced by a ProgramException. The bill detail
 * methods first read the header with SelectBillInfo, then fill display names through the
 * single-record lookups such as GetInterunitInfo, then read item rows with SelectBillGrid. The
 * employee sale and gathering queries first resolve names to typeids with GetEmployeeTypeIDByName,
 * then filter one sales table per employee. The DAL field, set in the constructor, is the only
 * state the methods share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.ERP.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// GM数据访问业务类
    /// </summary>
    public class GMDataManager : CrmBllBase, IERPDataQuery
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public GMDataManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // The DAL object is created once per manager and reused by every query below, so one
            // manager instance holds one GMManagerDAL for its lifetime; the login info goes only
            // to CrmBllBase.
            DAL = new GMManagerDAL();
        }
        /// <summary>
        /// Assigned only in the constructor; no method replaces it.
        /// </summary>
        private GMManagerDAL DAL;
        /// <summary>
        /// 获取联行单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunitList() {
            // Error pattern used by most methods here: CrmCustomException passes through as it is
            // so its message reaches the caller, while any other exception is logged and turned
            // into a ProgramException.
            try
            {
                return DAL.SelectListByInterunit();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // The format puts the localized unknown-error text on the first line and the
                // exception's full ToString text, type, message and stack, on the next, so the log
                // keeps detail that the rethrown exception drops.
                Logger.Write(string.Format("{0}\r\n{1}",UILang.Base.UNKNOWN_ERROR,ex));
                // Only ex.Message is carried over; the original exception is not attached as an
                // inner exception, so callers see the message but not the stack.
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommodityList() {
            try
            {
                // The DAL table is returned as is, with no row mapping, so the caller gets the
                // DAL's columns directly.
                return DAL.SelectListByCommodity();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDepartmentList() {
            try
            {
                // Same pass-through as the other list methods: no mapping or filtering happens in
                // this class.
                return DAL.SelectListByDepartment();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取职员列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmployeeList() {
            try
            {
                // The returned table is what GetEmployeeTypeIDByName does not use; that method
                // calls DAL.SelectEmployees with a name list instead.
                return DAL.SelectListByEmployee();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 销售业务统计-按天统计
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            try
            {
                // Paging values go to the DAL unchanged and are not checked here; totalCount is
                // set by the DAL's out parameter, and if the DAL throws the caller gets the
                // wrapped exception rather than a count.
                return DAL.SelectErpDayBook(btypeId, startDate, endDate, page, pageSize, out totalCount);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 客户往来对账数据
        /// </summary>
        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate,out decimal yingShouTotal)
        {
            try
            {
                // The reconciliation rows come back as one table; the first row may be a
                // carried-forward line that this method reads for the out total.
                DataTable dt = DAL.SelectErpVerificationOfAccount(btypeId, startDate, endDate);
                // yingShouTotal is set from the first row only, and only when that row's comment
                // column equals the literal 上期结存; a matching row anywhere else is ignored.
                // Example: first row comment 上期结存 with balance "1200.50" gives 1200.50; first row
                // with any other comment gives 0.
                if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["comment"].ToString() == "上期结存")
                {
                    // Reading through ToString lets a DBNull balance appear as an empty string,
                    // which the blank check turns into 0; a non-blank value is parsed with
                    // Convert.ToDecimal under the current culture.
                    yingShouTotal = !string.IsNullOrWhiteSpace(dt.Rows[0]["balance"].ToString()) ? Convert.ToDecimal(dt.Rows[0]["balance"].ToString()) :0;
                }
                else
                {
                    // Covers a null table, an empty table and a first row with another comment, so
                    // the out value is assigned on every path that returns.
                    yingShouTotal = 0;
                }


                // The table is returned whole, including the carried-forward row used for the
                // total, so callers that show the rows also see it.
                return dt;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 购进标准版,否则抛出异常
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            try
            {
                string msg;
                // IsRightDb reports its result both as the bool and as msg; msg matters only when
                // the result is false.
                bool isOk = DAL.IsRightDb(out msg);
                // A false result becomes an exception carrying the DAL's message, so this method
                // either returns true or throws; it never returns false.
                if (!isOk)
                    throw new Exception(msg);
                return isOk;
            }
            catch (Exception ex)
            {
                // Unlike the other methods there is no logging or ProgramException wrapping here:
                // any exception, including the one raised just above, reaches the caller as it is.
                throw ex;
            }
        }

        /// <summary>
        /// 查询Erp仓库信息
        /// </summary>
        /// <param name="erpStockNoOrName"></param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockInfo> GetErpStock(string erpStockNoOrName)
        {
            //调用DLL
            DataTable dt = DAL.SelectErpStock(erpStockNoOrName);

            // There is no try/catch in this method, so DAL exceptions reach the caller unwrapped.
            // The result starts empty with TotalCount 0, and that is what is returned when no rows
            // match.
            ListAndTotalCount<ErpStockInfo> lt = new ListAndTotalCount<ErpStockInfo>
            {
                TotalCount = 0,
                List = new List<ErpStockInfo>()
            };

            if (dt.Rows.Count > 0)
            {
                // Each row maps only the typeId and FullName columns; the other columns of the
                // table are ignored.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    lt.List.Add(new ErpStockInfo
                        {
                            TypeId = dt.Rows[i]["typeId"].ToString(),
                            Name = dt.Rows[i]["FullName"].ToString()
                        });
                }
                // TotalCount is the number of rows mapped rather than a separate count query; for
                // example 3 stock rows give TotalCount 3.
                lt.TotalCount = lt.List.Count;
            }
            return lt;
        }

        /// <summary>
        /// 查询ERP库存商品数据
        /// </summary>
        /// <param name="stockTypeId"></param>
        /// <param name="productNoOrName"></param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            //调用DLL
            DataSet ds = DAL.SelectErpStockGoods(stockTypeId, productNoOrName, pageIndex, pageSize);

            // The DataSet is read by position: table 0 holds the goods rows for the requested page
            // and table 1 holds a row with RecordCount. This method also has no try/catch.
            ListAndTotalCount<ErpStockGoodsInfo> lt = new ListAndTotalCount<ErpStockGoodsInfo>
            {
                TotalCount = 0,
                List = new List<ErpStockGoodsInfo>()
            };

            // A null DataSet or one with no tables leaves the empty list and TotalCount 0.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                DataTable goodsDt = ds.Tables[0];
                if (goodsDt.Rows.Count > 0)
                {
                    for (int i = 0; i < goodsDt.Rows.Count; i++)
                    {
                        // GoodsQty is converted straight from the cell object, while the text
                        // fields go through ToString.
                        lt.List.Add(new ErpStockGoodsInfo
                        {
                            ProductTypeId = goodsDt.Rows[i]["ProductTypeId"].ToString(),
                            ProductName = goodsDt.Rows[i]["ProductName"].ToString(),
                            StockTypeId = goodsDt.Rows[i]["StockTypeId"].ToString(),
                            StockName = goodsDt.Rows[i]["StockName"].ToString(),
                            GoodsQty = Convert.ToDecimal(goodsDt.Rows[i]["GoodsQty"])
                        });
                    }
                }

                // The count table is read whenever table 0 exists, so the DAL is expected to
                // return both tables together. TotalCount is the count across all pages, not the
                // page size; for example, with pageSize 20 and 57 matching goods, List holds 20
                // items and TotalCount is 57.
                DataTable countDt = ds.Tables[1];
                if (countDt.Rows.Count > 0)
                {
                    lt.TotalCount = Convert.ToInt32(countDt.Rows[0]["RecordCount"]);
                }
                else
                {
                    // An empty count table means TotalCount 0 even if goods rows were mapped
                    // above.
                    lt.TotalCount = 0;
                }

            }
            return lt;
        }

        /// <summary>
        /// 查询联行往来数据
        /// </summary>
        /// <param name="interunitName"></param>
        /// <returns></returns>
        public ERPInterunitYsYfInfo QueyrInterunitArAp(string interunitName)
        {
            try
            {
                // A default instance is the fallback, so callers get an empty object rather than
                // null when the name has no data.
                ERPInterunitYsYfInfo m = new ERPInterunitYsYfInfo();
                DataTable dt = DAL.SelectYsYfInfo(interunitName);
                if (dt.Rows.Count > 0)
                {
                    // Only the first row is used if the DAL returns several.
                    m = new ERPInterunitYsYfInfo(dt.Rows[0]);
                }
                return m;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询人员收款
        /// </summary>
        /// <param name="names"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            // Each entry of names may carry a suffix after '|'; only the part before the first '|'
            // is matched, and the returned pairs give each employee's typeid (Value) and fullname
            // (Text).
            List < ListItem> list=GetEmployeeTypeIDByName(names);
            // One sales table is fetched for the whole date range, with an empty third argument
            // and the extra params forwarded unchanged, and then shared by every employee in the
            // loop; QueryEmployeeSaleInfo uses the same query and reads a different column.
            DataTable dt = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);
            List<PayGatheringTotalInfo> result = new List<PayGatheringTotalInfo>();
            foreach (ListItem  model in list)
            {
                // A fresh DataView per employee keeps each RowFilter separate, and the filter
                // selects that employee's rows by etypeid.
                DataView dv = new DataView(dt);
                dv.RowFilter = "etypeid = '" + model.Value + "'";

                if (dv.ToTable() != null)
                {
                    if (dv.ToTable().Rows.Count > 0)
                    {
                        // Only the first matching row's gathertotal is used. Employees with no
                        // matching row are left out, so the result can be shorter than names; for
                        // example, names "A|1" and "B" where only A has a row give one entry for
                        // A. The order follows the rows from GetEmployeeTypeIDByName, not the
                        // input order.
                        result.Add(new PayGatheringTotalInfo()
                        {
                            Gathering = Convert.ToDecimal(dv.ToTable().Rows[0]["gathertotal"]),
                            Name = model.Text
                        });
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 查询人员销售
        /// </summary>
        /// <param name="names"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other"></param>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            // Same name resolution as QueryEmployeePayGathering: only the text before '|' in each
            // entry is looked up.
            List<ListItem> list = GetEmployeeTypeIDByName(names);
            // The same DAL query as the gathering method; this one reads the saletotal column
            // instead of gathertotal.
            DataTable dt = DAL.SelectEmployeeSale(startdate, enddate, string.Empty,other);
            List<SaleInfo> result = new List<SaleInfo>();
            foreach (ListItem model in list)
            {
                DataView dv = new DataView(dt);
                dv.RowFilter = "etypeid = '" + model.Value + "'";
                if (dv.ToTable() != null)
                {
                    if (dv.ToTable().Rows.Count > 0)
                    {
                        // Only the first filtered row counts, and employees without sales rows in
                        // the range are left out of the result.
                        result.Add(new SaleInfo()
                        {
                            Money = Convert.ToDecimal(dv.ToTable().Rows[0]["saletotal"]),
                            Name = model.Text
                        });
                    }
                }
            }
            return result;
        }


        /// <summary>
        /// 获取联行单位信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspBtype GetInterunitInfo(string typeId)
        {
            try
            {
                // With no matching row an empty GraspBtype is returned instead of null, so the
                // bill methods can read BName straight away even for a blank or unknown btypeid.
                DataTable dt = DAL.SelectInterunitInfo(typeId);
                if (dt.Rows.Count > 0)
                {
                    return new GraspBtype(dt.Rows[0]);
                }
                return new GraspBtype();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取职员资料信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspEmployee GetEmployeeInfo(string typeId)
        {
            try
            {
                // Falls back to an empty GraspEmployee, so bill methods can read EFullName for an
                // unknown etypeid without a null check.
                DataTable dt = DAL.SelectEmployeeInfo(typeId);
                if (dt.Rows.Count > 0)
                {
                    return new GraspEmployee(dt.Rows[0]);
                }
                return new GraspEmployee();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取部门资料信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspDepartment GetDepartmentInfo(string typeId)
        {
            try
            {
                // Same fallback rule: no row gives an empty GraspDepartment, and only the first
                // row is used when there are several.
                DataTable dt = DAL.SelectDepartmentInfo(typeId);
                if (dt.Rows.Count > 0)
                {
                    return new GraspDepartment(dt.Rows[0]);
                }
                return new GraspDepartment();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取仓库信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspKtype GetStockInfo(string typeId)
        {
            try
            {
                // Used for the KName of sell and purchase bills; an unknown ktypeid yields an
                // empty GraspKtype.
                DataTable dt = DAL.SelectStockInfo(typeId);
                if (dt.Rows.Count > 0)
                {
                    return new GraspKtype(dt.Rows[0]);
                }
                return new GraspKtype();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取商品信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspPtype GetProductInfo(string typeId)
        {
            try
            {
                // No row gives an empty GraspPtype rather than null; otherwise only the first row
                // is mapped.
                DataTable dt = DAL.SelectProductInfo(typeId);
                if (dt.Rows.Count > 0)
                {
                    return new GraspPtype(dt.Rows[0]);
                }
                return new GraspPtype();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取收付款单
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType)
        {
            try
            {
                // The header is looked up by billNumber alone; billType only affects the label and
                // the item query below.
                DataTable dtbill=DAL.SelectBillInfo(billNumber);
                if (dtbill.Rows.Count > 0)
                {
                    // DATE goes through ToString and then Convert.ToDateTime, so it is parsed with
                    // the current culture. The branch fields are always set to empty strings here.
                    IncomeOrPaymentBillInfo bill = new IncomeOrPaymentBillInfo
                    {
                        BillDate = Convert.ToDateTime(dtbill.Rows[0]["DATE"].ToString()),
                        BillCode = dtbill.Rows[0]["NUMBER"].ToString(),
                        BranchTypeId = "",
                        BranchName = "",
                        BTypeId = dtbill.Rows[0]["btypeid"].ToString(),
                        HandlerTypeID = dtbill.Rows[0]["etypeid"].ToString(),
                        DTypeId = dtbill.Rows[0]["projectid"].ToString(),
                        Summary = dtbill.Rows[0]["summary"].ToString(),
                        Items = new List<IncomeOrPaymentItem>()
                    };

                    // Each name lookup is a separate DAL query. Because those lookups return empty
                    // objects when nothing matches, a missing unit, employee or department gives
                    // the names their empty-object values instead of failing.
                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    // Any billType other than Income gets the second label, including values that
                    // are not income or payment types.
                    bill.BillTypeName = billType == (int)GMBillType.Income ? "收款单" : "付款单";
                    // The int is cast to GMBillType without a range check and passed straight to
                    // the item query.
                    DataTable dtBillitem = DAL.SelectBillGrid(((GMBillType)billType), billNumber);
                    if (dtBillitem.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtBillitem.Rows)
                        {
                            // Only rows whose usedType is exactly "1" become items; all other
                            // usedType values are skipped without error.
                            if (row["usedType"].ToString() == "1")
                            {//使用情况 1金额 2优惠 3实际 默认后面就不会出现其他的情况
                                // An item's Price is taken from the row's total column, not from a
                                // price column.
                                bill.Items.Add(new IncomeOrPaymentItem
                                {
                                    AUserCode = row["ausercode"].ToString(),
                                    AFullName=row["afullname"].ToString(),
                                    Price =Convert.ToDecimal(row["total"].ToString()),
                                    Note=row["aComment"].ToString()
                                });
                            }
                                
                        }
                    }

                    return bill;
                }
                // Returning null signals that the header does not exist; callers must check for
                // it.
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取销售出库|销售退货
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType) {
            try
            {
                // Header and name lookups follow GetIncomeOrPaymentBill; this bill adds a stock
                // typeid resolved to KName below.
                DataTable dtbill = DAL.SelectBillInfo(billNumber);
                if (dtbill.Rows.Count > 0)
                {
                    SellOrReturnedSellBillInfo bill = new SellOrReturnedSellBillInfo
                    {
                        BillDate = Convert.ToDateTime(dtbill.Rows[0]["DATE"].ToString()),
                        BillCode = dtbill.Rows[0]["NUMBER"].ToString(),
                        BranchTypeId = "",
                        BranchName = "",
                        BTypeId = dtbill.Rows[0]["btypeid"].ToString(),
                        HandlerTypeID = dtbill.Rows[0]["etypeid"].ToString(),
                        DTypeId = dtbill.Rows[0]["projectid"].ToString(),
                        KTypeId = dtbill.Rows[0]["ktypeid"].ToString(),
                        Summary = dtbill.Rows[0]["summary"].ToString(),
                        Items = new List<SellOrReturnedSellBillInfoItem>()
                    };

                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    bill.KName = GetStockInfo(bill.KTypeId).KFullName;
                    // Any billType other than Sell is labeled as the return bill.
                    bill.BillTypeName = billType == (int)GMBillType.Sell ? "销售出库单" : "销售退货单";
                    DataTable dtBillitem = DAL.SelectBillGrid(((GMBillType)billType), billNumber);
                    if (dtBillitem.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtBillitem.Rows)
                        {
                            // Only usedType "1" rows are kept, so one item per line with that
                            // usedType.
                            if (row["usedType"].ToString() == "1")
                            {//使用情况 1金额 2优惠 3实际 默认后面就不会出现其他的情况
                                // Each numeric cell goes through ToString, so DBNull and blank
                                // both fall back to a default: 0 for quantities, prices, totals
                                // and tax, but 1 for Discount. For example, a row with blank
                                // Discount and blank DiscountPrice gives Discount 1 and
                                // DiscountPrice 0.
                                bill.Items.Add(new SellOrReturnedSellBillInfoItem
                                {
                                    PCode = row["pusercode"].ToString(),
                                    PName = row["pfullName"].ToString(),
                                    Standard = row["Standard"].ToString(),//规格
                                    Type = row["Type"].ToString(),//型号
                                    KCode=row["kusercode"].ToString(),
                                    KName=row["kfullName"].ToString(),
                                    UnitName=row["Unit1"].ToString(),
                                    Qty=!string.IsNullOrWhiteSpace(row["qty"].ToString())?Convert.ToDecimal(row["qty"].ToString()):0,
                                    Price =!string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()):0,
                                    Total=!string.IsNullOrWhiteSpace(row["Total"].ToString())?Convert.ToDecimal(row["Total"].ToString()):0,
                                    Discount=!string.IsNullOrWhiteSpace(row["Discount"].ToString())?Convert.ToDecimal(row["Discount"].ToString()):1,
                                    DiscountPrice=!string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0,
                                    DiscountTotal=!string.IsNullOrWhiteSpace(row["DiscountTotal"].ToString())?Convert.ToDecimal(row["DiscountTotal"].ToString()):0,
                                    Tax=!string.IsNullOrWhiteSpace(row["Tax"].ToString())?Convert.ToDecimal(row["Tax"].ToString()):0,
                                    Taxprice=!string.IsNullOrWhiteSpace(row["Taxprice"].ToString())?Convert.ToDecimal(row["Taxprice"].ToString()):0,
                                    Taxtotal=!string.IsNullOrWhiteSpace(row["Taxtotal"].ToString())?Convert.ToDecimal(row["Taxtotal"].ToString()):0,
                                    Note = row["comment"].ToString()
                                });
                            }

                        }
                    }

                    return bill;
                }
                // Null means no header row was found for billNumber.
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取进货单或者进货退货单
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType)
        {
            try
            {
                // Same header, name lookup and item rules as the sell bill method; only the model
                // types and labels differ.
                DataTable dtbill = DAL.SelectBillInfo(billNumber);
                if (dtbill.Rows.Count > 0)
                {
                    PurchaseORReturnedPurchaseBillInfo bill = new PurchaseORReturnedPurchaseBillInfo
                    {
                        BillDate = Convert.ToDateTime(dtbill.Rows[0]["DATE"].ToString()),
                        BillCode = dtbill.Rows[0]["NUMBER"].ToString(),
                        BranchTypeId = "",
                        BranchName = "",
                        BTypeId = dtbill.Rows[0]["btypeid"].ToString(),
                        HandlerTypeID = dtbill.Rows[0]["etypeid"].ToString(),
                        DTypeId = dtbill.Rows[0]["projectid"].ToString(),
                        KTypeId = dtbill.Rows[0]["ktypeid"].ToString(),
                        Summary = dtbill.Rows[0]["summary"].ToString(),
                        Items = new List<PurchaseORReturnedPurchaseBillInfoItem>()
                    };

                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    bill.KName = GetStockInfo(bill.KTypeId).KFullName;
                    // Any billType other than Purchase is labeled as the purchase return bill.
                    bill.BillTypeName = billType == (int)GMBillType.Purchase ? "进货单" : "进货退货单";
                    DataTable dtBillitem = DAL.SelectBillGrid(((GMBillType)billType), billNumber);
                    if (dtBillitem.Rows.Count > 0)
                    {
                        foreach (DataRow row in dtBillitem.Rows)
                        {
                            if (row["usedType"].ToString() == "1")
                            {//使用情况 1金额 2优惠 3实际 默认后面就不会出现其他的情况
                                // Field mapping and blank defaults match the sell bill items, with
                                // Discount defaulting to 1 and the other numbers to 0.
                                bill.Items.Add(new PurchaseORReturnedPurchaseBillInfoItem
                                {
                                    PCode = row["pusercode"].ToString(),
                                    PName = row["pfullName"].ToString(),
                                    Standard = row["Standard"].ToString(),//规格
                                    Type = row["Type"].ToString(),//型号
                                    KCode = row["kusercode"].ToString(),
                                    KName = row["kfullName"].ToString(),
                                    UnitName = row["Unit1"].ToString(),
                                    Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0,
                                    Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0,
                                    Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0,
                                    Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1,
                                    DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0,
                                    DiscountTotal = !string.IsNullOrWhiteSpace(row["DiscountTotal"].ToString()) ? Convert.ToDecimal(row["DiscountTotal"].ToString()) : 0,
                                    Tax = !string.IsNullOrWhiteSpace(row["Tax"].ToString()) ? Convert.ToDecimal(row["Tax"].ToString()) : 0,
                                    Taxprice = !string.IsNullOrWhiteSpace(row["Taxprice"].ToString()) ? Convert.ToDecimal(row["Taxprice"].ToString()) : 0,
                                    Taxtotal = !string.IsNullOrWhiteSpace(row["Taxtotal"].ToString()) ? Convert.ToDecimal(row["Taxtotal"].ToString()) : 0,
                                    Note = row["comment"].ToString()
                                });
                            }

                        }
                    }

                    return bill;
                }
                return null;

            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取联行单位TypeId
        /// </summary>
        /// <param name="interunitName"></param>
        /// <returns></returns>
        public string GetInterunitTypeIdByName(string interunitName) {
            // No try/catch: DAL exceptions reach the caller unwrapped.
            return DAL.SelectTypeIdByName(interunitName);
        }
        /// <summary>
        /// 获取业务单据头信息
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public GMbillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                // Only the first header row is used. When the DAL returns no rows, Rows[0] throws,
                // and the second catch logs it and throws a ProgramException, so this method never
                // returns null, unlike the Get...Bill methods.
                return new GMbillInfo(DAL.SelectBillInfo(billNumberId).Rows[0]);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取销售出库单、销售退货单、进货单、进货退货单信息
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<GmBillSell> SelectBillGridSell(GMBillType billType, string billNumberId)
        {
            try
            {
                List<GmBillSell> m = new List<GmBillSell>();
                // The bill type is forwarded to the DAL as is; nothing here limits it to the four
                // bill kinds listed.
                DataTable dt = DAL.SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        GmBillSell gMBillSell = new GmBillSell(row);
                        // Rows whose mapped PtypeId is blank are dropped, so the list holds only
                        // rows that carry a product typeid.
                        if (!string.IsNullOrWhiteSpace(gMBillSell.PtypeId))
                        {
                            m.Add(new GmBillSell(row));
                        }
                    }
                }
                return m;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取默认业务单据使用类型
        /// </summary>
        /// <returns></returns>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                List<GraspVchType> m = new List<GraspVchType>();
                // Every row is mapped; no filtering or ordering is applied here.
                DataTable dt = DAL.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        m.Add(new GraspVchType(row));
                    }
                }
                return m;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取收付款单据信息
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<GmPaymentBill> SelectBillGridIncome(GMBillType billType, string billNumberId)
        {
            try
            {
                List<GmPaymentBill> m = new List<GmPaymentBill>();
                // Rows come from the same grid query as the other bill methods; the filter below
                // decides what is kept.
                DataTable dt = DAL.SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // A row is kept only when usedType is not blank and the type is
                        // Payment or Income. For any other bill type the list is always
                        // empty.
                        if (!string.IsNullOrWhiteSpace(row["usedType"].ToString()) && billType == GMBillType.Payment)
                        {
                            m.Add(new GmPaymentBill(row));
                        }
                        else if (!string.IsNullOrWhiteSpace(row["usedType"].ToString()) && billType == GMBillType.Income)
                        {
                            m.Add(new GmPaymentBill(row));
                        }
                    }
                }
                return m;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Builds one GmBillJie per row from the income or payment query chosen by billtype. There
        /// is no try/catch, so DAL exceptions reach the caller unwrapped.
        /// </summary>
        public List<GmBillJie> SelectBillGridJie(string billNumber,GMBillType billtype)
        {
            List<GmBillJie> result = new List<GmBillJie>();
            DataTable dt;
            // Only Income uses the income query; every other type, including values that are
            // not payment bills, goes to the payment query.
            if (billtype == GMBillType.Income)
            {
                dt = DAL.SelectBillGridJieInCome(billNumber);//收款单
            }
            else
            {
                dt = DAL.SelectBillGridJie(billNumber);//付款单
            }
           

            if (dt.Rows.Count > 0)
            {
                foreach (DataRow item in dt.Rows)
                {
                    // billtype is handed to each GmBillJie along with its row, so every item in
                    // the list is built with the same type.
                    result.Add(new GmBillJie(item,billtype));
                }
            }
            return result;
        }

        /// <summary>
        /// 通过员工姓名获取员工编号
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ListItem> GetEmployeeTypeIDByName(string[] name)
        {
            // Builds a quoted, comma-separated name list for the DAL: each entry is cut at its
            // first '|' and single quotes are doubled. For example, ["Li|001", "O'Neil"] becomes
            // 'Li','O''Neil'.
            System.Text.StringBuilder sqlStr = new System.Text.StringBuilder();
            foreach (var item in name)
            {
                sqlStr.Append("'");
                sqlStr.Append(item.Split('|')[0].Replace("'", "''"));
                sqlStr.Append("',");
            }
            // TrimEnd removes the final comma; an empty names array gives an empty string here.
            string nameList = sqlStr.ToString().TrimEnd(',');
            // Names with no matching employee simply produce no row, and the result follows the
            // DAL's row order, not the input order.
            DataTable dt = DAL.SelectEmployees(nameList);
            List<ListItem> result = new List<ListItem>();
            foreach (DataRow item in dt.Rows)
            {
                result.Add(new ListItem()
                {
                    Value = item["typeid"].ToString(),
                    Text = item["fullname"].ToString()
                });
            }
            return result;
        }

        #region IERPDataQuery 成员（本账务系统不提供）

        /// <summary>
        /// This overload is not implemented and always throws; the paged GetErpDayBook overload
        /// above is the one that returns data.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException, so callers must not use this overload through
        /// IERPDataQuery with this class.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serial number lookup is not implemented here; every call throws NotSupportedException.
        /// </summary>
        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
