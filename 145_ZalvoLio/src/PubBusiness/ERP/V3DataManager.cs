/*
 * Reads ERP data through a V3ManagerDAL and turns the rows into DataTables, model objects and
 * lists. It covers reconciliation-reminder lookups, stock and goods queries, receivable/payable
 * and employee figures, master-data records, and bill headers with their lines. The only state is
 * the V3ManagerDAL created in the constructor, which every data-reading method shares, so the
 * calls need no particular order. Most methods handle errors the same way: CrmCustomException is
 * rethrown as is, and any other exception is logged with UILang.Base.UNKNOWN_ERROR and replaced by
 * a ProgramException built from its message. The three Get...Bill readers load a header by number
 * and then its grid, and they return null when no header row exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.ERP.Model;
using ZalvoLio.Model;
using System.Text;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Common.Model;


namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// The constructor hands the LoginUserInfo to CrmBllBase. Most public members are thin mappers
    /// over one V3ManagerDAL call each. The IERPDataQuery members at the end throw
    /// NotSupportedException.
    /// </summary>
    public class V3DataManager : CrmBllBase, IERPDataQuery
    {
        /// <summary>
        /// This field is assigned only in the constructor, so every query made through one instance
        /// uses the same V3ManagerDAL object.
        /// </summary>
        private V3ManagerDAL DAL;

        /// <summary>
        /// 构造V3数据管理者
        /// </summary>
        /// <param name="user"></param>
        public V3DataManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new V3ManagerDAL();
        }



        #region 对账提醒
        /// <summary>
        /// 获取对账提醒往来单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunitList()
        {
            try
            {
                // The four reminder list readers return the DAL table unchanged, with no mapping,
                // so callers see whatever columns the DAL query produces.
                return DAL.SelectListByInterunit();
            }
            catch (CrmCustomException ex)
            {
                // An exception that is already a CrmCustomException is passed on as the same
                // object, so its own message reaches the caller untouched.
                throw ex;
            }
            catch (Exception ex)
            {
                // Any other exception is first written to the log with its full text, including
                // the stack trace.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                // The replacement is built from ex.Message, null and -1. The original exception
                // object is not handed to it.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取对账提醒物料单位 列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommodityList()
        {
            try
            {
                return DAL.SelectListByCommodity();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取对账提醒部门列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDepartmentList()
        {
            try
            {
                return DAL.SelectListByDepartment();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取对账提醒员工信息
        /// </summary>
        /// <returns>DataTable</returns>
        public DataTable GetEmployeeList()
        {
            try
            {
                return DAL.SelectListByEmployee();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// This five-argument overload is the day-book query that does work. The IERPDataQuery
        /// overloads at the end throw instead. All arguments go straight to SelectErpDayBook, and
        /// paging here uses pageIndex with no page size.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId,
            DateTime startDate,
            DateTime endDate,
            string FzjgID,
            int pageIndex)
        {
            try
            {
                return DAL.SelectErpDayBook(btypeId, startDate, endDate, FzjgID, pageIndex);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable GetErpVerificationOfAccount(string btypeId,
                     DateTime startDate,
                     DateTime endDate, out decimal yingShouTotal)
        {
            try
            {
                // The total comes from its own query over the same btypeId and date range, and it
                // runs before the detail table. If either call throws, the caller gets the
                // exception and never sees the out value.
                yingShouTotal = DAL.SelectYingShouTotal(btypeId, startDate, endDate);
                return DAL.SelectErpVerificationOfAccount(btypeId, startDate, endDate);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion


        #region 中间层调用方法

        /// <summary>
        /// 判断版本 "企业版"
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            // This method either returns true or throws. When IsRightDb reports false, its out
            // message becomes a plain Exception. The catch below rethrows it without logging or
            // wrapping, so callers get msg as the exception text.
            try
            {
                string msg;
                var flag = DAL.IsRightDb(out msg);
                if (!flag)
                {
                    throw new Exception(msg);
                }
                return flag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 查询仓库信息
        /// </summary>
        /// <param name="erpStockNoOrName">基础资料编码或者名称</param>
        /// <returns>仓库信息</returns>
        public ListAndTotalCount<ErpStockInfo> GetErpStock(string erpStockNoOrName)
        {
            // There is no try/catch here, so an error from SelectErpStock, or a missing typeId or
            // FullName column, reaches the caller unwrapped.
            DataTable dt = DAL.SelectErpStock(erpStockNoOrName);
            // The list starts empty with TotalCount 0. With no rows the caller gets an empty list,
            // never null. Otherwise TotalCount is simply the number of rows mapped.
            ListAndTotalCount<ErpStockInfo> list = new ListAndTotalCount<ErpStockInfo>() { TotalCount = 0, List = new List<ErpStockInfo>() };
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    list.List.Add(new ErpStockInfo()
                    {
                        TypeId = dt.Rows[i]["typeId"].ToString(),
                        Name = dt.Rows[i]["FullName"].ToString()
                    });
                }
                list.TotalCount = list.List.Count;
            }
            return list;
        }

        /// <summary>
        /// 查询仓库商品
        /// </summary>
        /// <param name="stockTypeId">仓库typeid.</param>
        /// <param name="productNoOrName">基础资料商品编码或者名称</param>
        /// <returns>仓库商品信息</returns>
        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId,
                   string productNoOrName, int pageIndex, int pageSize)
        {
            // The DataSet is expected to hold one page of goods in its first table and the overall
            // RecordCount in its second.
            DataSet ds = DAL.SelectErpStockGoods(stockTypeId, productNoOrName, pageIndex, pageSize);
            ListAndTotalCount<ErpStockGoodsInfo> list = new ListAndTotalCount<ErpStockGoodsInfo>() { TotalCount = 0, List = new List<ErpStockGoodsInfo>() };
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // Each row must supply a GoodsQty that Convert.ToDecimal accepts. A DBNull
                        // value throws, and since this method has no catch, the error reaches the
                        // caller as is.
                        list.List.Add(new ErpStockGoodsInfo()
                        {
                            ProductTypeId = dt.Rows[i]["ProductTypeId"].ToString(),
                            ProductName = dt.Rows[i]["ProductName"].ToString(),
                            StockTypeId = dt.Rows[i]["StockTypeId"].ToString(),
                            StockName = dt.Rows[i]["StockName"].ToString(),
                            GoodsQty = Convert.ToDecimal(dt.Rows[i]["GoodsQty"])
                        });
                    }
                }
                // The second table is indexed with no count check, so the DAL result must contain
                // it whenever it has a first table. RecordCount covers all pages: with pageSize 20
                // and RecordCount 45, the first page lists 20 items while TotalCount is 45.
                DataTable countDt = ds.Tables[1];
                if (countDt.Rows.Count > 0)
                {
                    list.TotalCount = Convert.ToInt32(countDt.Rows[0]["RecordCount"]);
                }
                else
                {
                    list.TotalCount = 0;
                }
            }
            return list;
        }

        /// <summary>
        /// 查询往来单位应收应付
        /// </summary>
        /// <param name="interunitName">往来单位名称</param>
        /// <returns>往来单位应收应付</returns>
        public ERPInterunitYsYfInfo QueyrInterunitArAp(string interunitName)
        {
            try
            {
                // The result always carries the requested name, even when no unit matches it.
                var returnValue = new ERPInterunitYsYfInfo();

                returnValue.Name = interunitName;
                // When the TypeId found is null or empty, both amount queries are skipped, and
                // Yingshou and Yingfu keep whatever the new instance holds.
                returnValue.TypeId = DAL.SelectTypeIdByName(interunitName);
                if (!String.IsNullOrEmpty(returnValue.TypeId))
                {
                    DataTable dt = DAL.SelectYingshou(returnValue.TypeId);
                    if (dt.Rows.Count > 0)
                    {
                        // A direct (decimal) cast unboxes the value, so qmTotal must come back as
                        // a decimal column. DBNull or another numeric type throws
                        // InvalidCastException, which ends in the ProgramException path. Only the
                        // first row is read.
                        returnValue.Yingshou = (decimal)dt.Rows[0]["qmTotal"];
                    }
                    // dt is reused for the payable query. The two lookups are independent, so a
                    // missing row leaves only that one amount unset.
                    dt = DAL.SelectYingfu(returnValue.TypeId);
                    if (dt.Rows.Count > 0)
                    {
                        returnValue.Yingfu = (decimal)dt.Rows[0]["qmTotal"];
                    }
                }
                return returnValue;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询员工回款统计
        /// </summary>
        /// <param name="names">员工姓名集(text|typeid 分隔)</param>
        /// <param name="startdate">起始日期</param>
        /// <param name="enddate">结束日期</param>
        /// <returns>员工回款统计</returns>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            try
            {
                // Each entry of names is cut at its first '|' and only the name part is looked up
                // again. The result therefore follows the rows SelectEmployees returns, not the
                // order or count of names.
                List<ListItem> lis = GetEmployeeTypeIDByName(names);
                // One query loads figures for all employees over the date range. string.Empty and
                // the extra arguments in other are forwarded untouched, and the split per employee
                // happens in memory below.
                DataTable dt = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);
                List<PayGatheringTotalInfo> lisResult = new List<PayGatheringTotalInfo>();
                foreach (var item in lis)
                {
                    DataView dv = new DataView(dt);
                    // A fresh view is made for each employee. For a typeid of 00001 the filter
                    // reads typeid = '00001'.
                    dv.RowFilter = "typeid = '" + item.Value + "'";
                    // Employees with no matching row are left out rather than added with zero.
                    // When several rows match, only the first row's hk is taken. Each ToTable call
                    // builds a new table from the view.
                    if (dv.ToTable() != null && dv.ToTable().Rows.Count > 0)
                    {
                        lisResult.Add(new PayGatheringTotalInfo()
                        {
                            Gathering = Convert.ToDecimal(dv.ToTable().Rows[0]["hk"]),
                            Name = item.Text
                        });
                    }
                }
                return lisResult;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 查询员工当日销售额
        /// </summary>
        /// <param name="names">员工姓名集(text|typeid 分隔)</param>
        /// <param name="startdate">起始日期</param>
        /// <param name="enddate">结束日期</param>
        /// <returns>员工销售额</returns>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            // This uses the same name lookup and in-memory split as QueryEmployeePayGathering, but
            // reads the xs column instead of hk. There is no try/catch here, so errors are neither
            // logged nor wrapped in ProgramException.
            List<ListItem> lis = GetEmployeeTypeIDByName(names);
            DataTable dt = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);
            List<SaleInfo> lisResult = new List<SaleInfo>();
            foreach (var item in lis)
            {
                DataView dv = new DataView(dt);
                dv.RowFilter = "typeid = '" + item.Value + "'";
                if (dv.ToTable() != null && dv.ToTable().Rows.Count > 0)
                {
                    lisResult.Add(new SaleInfo()
                    {
                        Money = Convert.ToDecimal(dv.ToTable().Rows[0]["xs"]),
                        Name = item.Text
                    });
                }
            }
            return lisResult;
        }

        /// <summary>
        /// 查询往来单位信息
        /// </summary>
        /// <param name="typeId">往来单位基础资料编码</param>
        /// <returns>往来单位信息</returns>
        public GraspBtype GetInterunitInfo(string typeId)
        {
            try
            {
                // This lookup and the four below map only the first row. When nothing matches they
                // return an empty default-constructed model rather than null, so callers must test
                // the model's fields, not check for null.
                var dt = DAL.SelectInterunitInfo(typeId);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询人员信息
        /// </summary>
        /// <param name="typeId">人员基础资料编码</param>
        /// <returns>人员信息</returns>
        public GraspEmployee GetEmployeeInfo(string typeId)
        {
            try
            {
                var dt = DAL.SelectEmployeeInfo(typeId);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询部门信息
        /// </summary>
        /// <param name="typeId">部门基础资料编码</param>
        /// <returns>部门信息</returns>
        public GraspDepartment GetDepartmentInfo(string typeId)
        {
            try
            {
                var dt = DAL.SelectDepartmentInfo(typeId);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询仓库信息
        /// </summary>
        /// <param name="typeId">仓库基础资料编码</param>
        /// <returns>仓库信息</returns>
        public GraspKtype GetStockInfo(string typeId)
        {
            try
            {
                var dt = DAL.SelectStockInfo(typeId);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询商品信息
        /// </summary>
        /// <param name="typeId">商品基础资料编码</param>
        /// <returns>商品信息</returns>
        public GraspPtype GetProductInfo(string typeId)
        {
            try
            {
                var dt = DAL.SelectProductInfo(typeId);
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询收付款单信息
        /// </summary>
        /// <param name="billNumber">收付款单的单据号</param>
        /// <param name="billType">单据类型(收付款或者付款单)</param>
        /// <returns>收付款单信息</returns>
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType)
        {
            try
            {
                // The header is fetched by billNumber alone. billType only picks the label and the
                // grid query.
                var dt = DAL.SelectBillInfo(billNumber);
                if (dt.Rows.Count > 0)
                {
                    // BillDate goes through ToString and back via Convert.ToDateTime, which parses
                    // with the current culture. An empty value, such as a DBNull cell, throws
                    // FormatException and ends in the ProgramException path.
                    var bill = new IncomeOrPaymentBillInfo
                    {
                        BillDate = Convert.ToDateTime(dt.Rows[0]["BillDate"].ToString()),
                        BillCode = dt.Rows[0]["BillCode"].ToString(),
                        BranchTypeId = dt.Rows[0]["stypeid"].ToString(),
                        BranchName = dt.Rows[0]["sfullname"].ToString(),
                        BTypeId = dt.Rows[0]["btypeid"].ToString(),
                        BName = dt.Rows[0]["btype"].ToString(),
                        HandlerTypeID = dt.Rows[0]["etypeid"].ToString(),
                        HandlerName = dt.Rows[0]["etype"].ToString(),
                        DTypeId = dt.Rows[0]["DTypeId"].ToString(),
                        DName = dt.Rows[0]["dtype"].ToString(),
                        Summary = dt.Rows[0]["Comment"].ToString(),
                        Items = new List<IncomeOrPaymentItem>()
                    };
                    // Any billType other than V3BillType.Income gets the payment label. There is
                    // no separate check that the value really means a payment bill.
                    bill.BillTypeName = billType == (int)V3BillType.Income ? "收款单" : "付款单";
                    var itemDt = DAL.SelectBillGrid((V3BillType)billType, billNumber);
                    if (itemDt.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemDt.Rows)
                        {
                            // Price takes the line's total column and is parsed with no blank
                            // check. An empty total therefore throws, unlike the numeric fields in
                            // the sell and purchase readers.
                            bill.Items.Add(new IncomeOrPaymentItem()
                            {
                                AUserCode = row["usercode"].ToString(),
                                AFullName = row["fullname"].ToString(),
                                Price = Convert.ToDecimal(row["total"].ToString()),
                                Note = row["base"].ToString()
                            });
                        }
                    }
                    return bill;
                }
                // Returning null, not an empty bill, is how callers learn that no header row
                // exists for billNumber.
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询销售出货单和销售退货单信息
        /// </summary>
        /// <param name="billNumber">销售出货单和销售退货单的单据号</param>
        /// <param name="billType">单据类型(销售出货单或者销售退货单)</param>
        /// <returns>销售出货单和销售退货单信息</returns>
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType)
        {
            try
            {
                var dt = DAL.SelectBillInfo(billNumber);
                // The header mapping matches the payment reader but adds the stock columns ktypeid
                // and ktype. The same culture-dependent date parsing applies.
                if (dt.Rows.Count > 0)
                {
                    var bill = new SellOrReturnedSellBillInfo
                    {
                        BillDate = Convert.ToDateTime(dt.Rows[0]["BillDate"].ToString()),
                        BillCode = dt.Rows[0]["BillCode"].ToString(),
                        BranchTypeId = dt.Rows[0]["stypeid"].ToString(),
                        BranchName = dt.Rows[0]["sfullname"].ToString(),
                        BTypeId = dt.Rows[0]["btypeid"].ToString(),
                        BName = dt.Rows[0]["btype"].ToString(),
                        HandlerTypeID = dt.Rows[0]["etypeid"].ToString(),
                        HandlerName = dt.Rows[0]["etype"].ToString(),
                        DTypeId = dt.Rows[0]["dtypeid"].ToString(),
                        DName = dt.Rows[0]["dtype"].ToString(),
                        KTypeId = dt.Rows[0]["ktypeid"].ToString(),
                        KName = dt.Rows[0]["ktype"].ToString(),
                        Summary = dt.Rows[0]["comment"].ToString(),
                        Items = new List<SellOrReturnedSellBillInfoItem>()
                    };
                    // Only V3BillType.Sell gets the sales-out label. Every other value gets the
                    // sales-return label.
                    bill.BillTypeName = billType == (int)V3BillType.Sell
                        ? "销售出库单"
                        : "销售退货单"; ;
                    var itemDt = DAL.SelectBillGrid((V3BillType)billType, billNumber);
                    if (itemDt.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemDt.Rows)
                        {
                            // Blank numeric cells become 0, except Discount, which becomes 1.
                            // DBNull counts as blank because its ToString is empty. Text that is
                            // not blank is parsed with the current culture and throws if it is not
                            // a number.
                            bill.Items.Add(new SellOrReturnedSellBillInfoItem
                            {
                                PCode = row["usercode"].ToString(),
                                PName = row["fullName"].ToString(),
                                Standard = row["Standard"].ToString(),
                                Type = row["Type"].ToString(),
                                KCode = row["kusercode"].ToString(),
                                KName = row["kfullName"].ToString(),
                                UnitName = row["unit"].ToString(),
                                Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0,
                                Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0,
                                Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0,
                                Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1,
                                DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0,//折后单价
                                Tax = !string.IsNullOrWhiteSpace(row["Tax"].ToString()) ? Convert.ToDecimal(row["Tax"].ToString()) : 0,
                                Taxprice = !string.IsNullOrWhiteSpace(row["Taxprice"].ToString()) ? Convert.ToDecimal(row["Taxprice"].ToString()) : 0,//折后含税单价
                                Taxtotal = !string.IsNullOrWhiteSpace(row["Taxtotal"].ToString()) ? Convert.ToDecimal(row["Taxtotal"].ToString()) : 0,
                                Note = row["comment"].ToString()
                            });
                        }
                        // DiscountTotal is set only after every line is built, as Qty times
                        // DiscountPrice. For example, 4 × 2.50 gives 10.00. It ignores Total,
                        // Discount and tax, so a line with a blank DiscountPrice gets 0.
                        foreach (SellOrReturnedSellBillInfoItem item in bill.Items)
                        {
                            item.DiscountTotal = item.Qty * item.DiscountPrice;//折后金额
                        }
                    }
                    return bill;
                }
                // Null signals that no header row matched billNumber.
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询进货单和进货退货单信息
        /// </summary>
        /// <param name="billNumber">进货单和进货退货单单的单据号</param>
        /// <param name="billType">单据类型(进货单或者进货退货单)</param>
        /// <returns>进货单和进货退货单信息</returns>
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType)
        {
            try
            {
                // This reader uses the same header and line mapping as GetSellOrReturnedSellBill,
                // including the 0 and 1 defaults for blank cells. Only the labels differ.
                var dt = DAL.SelectBillInfo(billNumber);
                if (dt.Rows.Count > 0)
                {
                    var bill = new PurchaseORReturnedPurchaseBillInfo
                    {
                        BillDate = Convert.ToDateTime(dt.Rows[0]["BillDate"].ToString()),
                        BillCode = dt.Rows[0]["BillCode"].ToString(),
                        BranchTypeId = dt.Rows[0]["stypeid"].ToString(),
                        BranchName = dt.Rows[0]["sfullname"].ToString(),
                        BTypeId = dt.Rows[0]["btypeid"].ToString(),
                        BName = dt.Rows[0]["btype"].ToString(),
                        HandlerTypeID = dt.Rows[0]["etypeid"].ToString(),
                        HandlerName = dt.Rows[0]["etype"].ToString(),
                        DTypeId = dt.Rows[0]["dtypeid"].ToString(),
                        DName = dt.Rows[0]["dtype"].ToString(),
                        KTypeId = dt.Rows[0]["ktypeid"].ToString(),
                        KName = dt.Rows[0]["ktype"].ToString(),
                        Summary = dt.Rows[0]["comment"].ToString(),
                        Items = new List<PurchaseORReturnedPurchaseBillInfoItem>()
                    };
                    // Only V3BillType.Purchase gets the purchase label. Every other value is
                    // labelled as a purchase return.
                    bill.BillTypeName = billType == (int)V3BillType.Purchase
                        ? "进货单"
                        : "进货退货单"; ;
                    var itemDt = DAL.SelectBillGrid((V3BillType)billType, billNumber);
                    if (itemDt.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemDt.Rows)
                        {
                            bill.Items.Add(new PurchaseORReturnedPurchaseBillInfoItem
                            {
                                PCode = row["usercode"].ToString(),
                                PName = row["fullName"].ToString(),
                                Standard = row["Standard"].ToString(),
                                Type = row["Type"].ToString(),
                                KCode = row["kusercode"].ToString(),
                                KName = row["kfullName"].ToString(),
                                UnitName = row["unit"].ToString(),
                                Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0,
                                Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0,
                                Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0,
                                Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1,
                                DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0,//折后单价
                                Tax = !string.IsNullOrWhiteSpace(row["Tax"].ToString()) ? Convert.ToDecimal(row["Tax"].ToString()) : 0,
                                Taxprice = !string.IsNullOrWhiteSpace(row["Taxprice"].ToString()) ? Convert.ToDecimal(row["Taxprice"].ToString()) : 0,//折后含税单价
                                Taxtotal = !string.IsNullOrWhiteSpace(row["Taxtotal"].ToString()) ? Convert.ToDecimal(row["Taxtotal"].ToString()) : 0,
                                Note = row["comment"].ToString()
                            });
                        }
                        // As in the sell reader, DiscountTotal is Qty × DiscountPrice, worked out
                        // after all lines exist. For example, 10 × 1.20 gives 12.00.
                        foreach (PurchaseORReturnedPurchaseBillInfoItem item in bill.Items)
                        {
                            item.DiscountTotal = item.Qty * item.DiscountPrice;//折后金额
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
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region 商务通扩展接口

        #region 往来单位 管理

        /// <summary>
        /// 根据名称获取往来单位的编码
        /// </summary>
        /// <param name="interunitName"></param>
        /// <returns></returns>
        public string GetInterunitTypeIdByName(string interunitName)
        {
            // This is a plain pass-through with no error wrapping. QueyrInterunitArAp treats a
            // null or empty result from the same DAL call as "not found".
            return DAL.SelectTypeIdByName(interunitName);
        }
        /// <summary>
        /// 获取最大记录数 为 正式版或者过期试用版限制用
        /// </summary>
        /// <returns></returns>
        public int GetAdminRowCount()
        {
            // The DAL count is returned unchanged, and errors are not wrapped.
            return DAL.GetAdminRowCount();
        }

        #endregion


        #region 单据类型 管理

        /// <summary>
        /// 查询单据类型列表
        /// </summary>
        /// <returns></returns>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                // Each row becomes one GraspVchType through its DataRow constructor. An empty
                // table gives an empty list, never null.
                var list = new List<GraspVchType>();
                var dt = DAL.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new GraspVchType(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 辅助核算类别 管理

        /// <summary>
        /// 查询辅助核算类别列表
        /// </summary>
        /// <returns></returns>
        public List<GraspAtype> SelectListAtype()
        {
            try
            {
                // This builds the list the same way as SelectListVchType, one GraspAtype per row,
                // and returns an empty list when there are no rows.
                var list = new List<GraspAtype>();
                var dt = DAL.SelectListAtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new GraspAtype(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #region 单据 管理

        /// <summary>
        /// 查询单据信息
        /// </summary>
        /// <param name="billNumberId">fid</param>
        /// <returns></returns>
        public V3BillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                // Unlike the Get...Bill readers, this method does not check for rows. Rows[0] on
                // an empty table throws IndexOutOfRangeException, which is logged and surfaces as
                // ProgramException, so a missing bill is an error here rather than null.
                return new V3BillInfo(DAL.SelectBillInfo(billNumberId).Rows[0]);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 收付款单
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<V3BillIncome> SelectBillGridInCome(V3BillType billType, string billNumberId)
        {
            try
            {
                var list = new List<V3BillIncome>();
                // Rows come from the income-specific grid query keyed by billNumberId, not from
                // SelectBillGrid.
                var dt = DAL.SelectBillGridIncome(billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new V3BillIncome(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 是否是客户
        /// </summary>
        /// <param name="btypeId"></param>
        /// <returns></returns>
        public bool IsClient(string btypeId)
        {
            try
            {

                return false;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 销售出库单
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<V3BillSell> SelectBillGridSell(V3BillType billType, string billNumberId)
        {
            try
            {
                var list = new List<V3BillSell>();
                // billType is passed through to SelectBillGrid, the same grid query the Get...Bill
                // readers use, and each row is wrapped in a V3BillSell.
                var dt = DAL.SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new V3BillSell(row));
                    }
                }
                return list;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #endregion

        #endregion

        #endregion


        #region 公共函数

        /// <summary>
        /// 根据名称得到对应的编码
        /// </summary>
        /// <param name="name">员工姓名</param>
        /// <returns>类别编码</returns>
        private List<ListItem> GetEmployeeTypeIDByName(string[] name)
        {
            // Builds the quoted name list for SelectEmployees. For {"abc|1", "x'y|2"} each entry
            // is cut at its first '|' and its single quotes are doubled, giving 'abc','x''y'. An
            // empty array gives an empty string, and a null array throws on the foreach.
            StringBuilder sb = new StringBuilder();
            foreach (string s in name)
            {
                sb.Append("'");
                sb.Append(s.Split('|')[0].Replace("'", "''"));
                sb.Append("',");
            }
            // Every entry appends a trailing comma, so only the last one has to be trimmed off.
            string nameList = sb.ToString().TrimEnd(',');
            List<ListItem> lis = new List<ListItem>();
            // Each returned row becomes a ListItem with typeid as Value and fullname as Text. The
            // two employee query methods filter on Value and report Text.
            foreach (DataRow dr in DAL.SelectEmployees(nameList).Rows)
            {
                lis.Add(new ListItem()
                {
                    Value = dr["typeid"].ToString(),
                    Text = dr["fullname"].ToString()
                });
            }

            return lis;
        }

        #endregion

        #region IERPDataQuery 成员（本账务系统不提供）

        /// <summary>
        /// Every member in this region throws NotSupportedException. Day-book data is served only
        /// by the five-argument GetErpDayBook that takes FzjgID and pageIndex.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This paged overload never sets totalCount, because it throws before returning.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serial-number lists are not available through this manager for any filter or product
        /// type.
        /// </summary>
        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
