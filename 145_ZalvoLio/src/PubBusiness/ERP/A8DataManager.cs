/*
 * Reads ERP data (trading partners, products, departments, employees, stock, balances, bills and
 * voucher types) through one A8ManagerDAL and turns the returned DataTables into the model objects
 * that IERPDataQuery callers expect. Most methods share one error wrapper: a CrmCustomException is
 * rethrown as is, and any other exception is logged with the UNKNOWN_ERROR text and rethrown as a
 * ProgramException with code -1. Methods without the wrapper let DAL exceptions reach the caller
 * unchanged. The employee sales and receipt queries first resolve display names to employee
 * typeids through GetEmployeeTypeIDByName. They then filter one date-range sales table in memory
 * for each employee. The three bill readers read a master row by bill number, then read detail
 * rows for that bill number under the requested bill type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using ZalvoLio.ERP.Model;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common;
using ZalvoLio.Common.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Passes null to the CrmBllBase constructor. All instance state is the single DAL field, so
    /// concurrent calls on one manager share that data-access object.
    /// </summary>
    public class A8DataManager: CrmBllBase, IERPDataQuery
    {
        /// <summary>
        /// Assigned once in the constructor and used by nearly every query here. GetFZJGByA8
        /// creates its own A8ManagerDAL instead of using this field.
        /// </summary>
        private A8ManagerDAL DAL;

        public A8DataManager():base(null)
        {
            // The field is assigned before any method can run, so no method checks it for null.
            DAL = new A8ManagerDAL();
        }

        #region IERPDataQuery 成员

        /// <summary>
        /// 获取往来单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunitList()
        {
            // Shared wrapper: a custom exception passes through untouched for callers that handle
            // it. Any other failure is logged and replaced by a ProgramException built from its
            // message only, with a null second argument and code -1.
            try
            {
                return DAL.GetInterunit();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                // The log line uses the full exception string (type, message and stack trace),
                // while the thrown ProgramException keeps only ex.Message. The log is therefore
                // the only place the original exception detail remains.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取商品列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommodityList()
        {
            try
            {
                // Returns the DAL's product table unchanged. Its columns are whatever GetProduct
                // selects, and no mapping or filtering happens here.
                return DAL.GetProduct();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDepartmentList()
        {
            try
            {
                // Returns the DAL's department table unchanged. Errors go through the same
                // log-and-wrap path as the other list getters.
                return DAL.GetDepartment();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取员工列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmployeeList()
        {
            try
            {
                // Returns the DAL's employee table unchanged. GetEmployeeTypeIDByName uses a
                // separate SelectEmployees query rather than this table.
                return DAL.GetEmployee();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取往来单位日报账查询
        /// </summary>
        /// <param name="btypeId">A8往来单位ID</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            return null;
        }

        ///<summary>
        ///获取往来单位日报账查询
        ///</summary>
        ///<param name="btypeId">A8往来单位ID</param>
        ///<param name="startDate">开始日期</param>
        ///<param name="endDate">结束日期</param>
        ///<param name="FzjgID">支持第三方单据，FzjgID=2 ，其他单据FZjgID=0</param>
        ///<returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            try
            {
                // Both FzjgID and pageIndex go to the DAL as given; no range or value check is
                // made here. Per the parameter note, FzjgID 2 selects third-party bills and 0 the
                // others.
                return DAL.GetErpDayBook(btypeId, startDate, endDate, FzjgID, pageIndex);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 往来单位对账
        /// </summary>
        /// <param name="btypeId">A8往来单位ID</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <param name="yingShouTotal">计算出来的应收合计</param>
        /// <returns>往来单位账日报账</returns>
        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {

            // Runs two separate DAL calls over the same partner and date range. The receivable
            // total is assigned to the out parameter first, then the reconciliation table is
            // fetched and returned. If either call throws, the exception goes through the shared
            // wrapper.
            try
            {
                //退回计算的应收合计
                yingShouTotal = DAL.SelectYingShouTotal(btypeId, startDate, endDate);
                //退回往来对账
                return DAL.SelectErpVerificationOfAccount(btypeId, startDate, endDate);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 验证当前account数据是否为正确的A8产品
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            // This method never returns false. When IsRightDb fails, its out message becomes the
            // text of a plain Exception, so a caller gets either true or an exception explaining
            // why the database is not the expected product.
            try
            {
                string message;
                bool rs = DAL.IsRightDb(out message);
                if (false == rs)
                {
                    throw new Exception(message);
                }
                return rs;
            }
            catch (Exception exp)
            {
                // Unlike the wrapper used elsewhere, every exception here, including the one
                // raised just above, is rethrown without logging and without conversion to
                // ProgramException.
                throw exp;
            }
        }

        /// <summary>
        /// 获取ERP方仓库信息
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockInfo> GetErpStock(string erpStockNoOrName)
        {
            // No try/catch, so a DAL failure reaches the caller unwrapped. Each row is read by the
            // column names typeId and FullName, so the DAL's result must contain both.
            DataTable dt = DAL.SelectErpStock(erpStockNoOrName);
            ListAndTotalCount<ErpStockInfo> list = new ListAndTotalCount<ErpStockInfo>
            {
                TotalCount = 0,
                List = new List<ErpStockInfo>()
            };
            // An empty table leaves the initial empty list with TotalCount 0. Otherwise TotalCount
            // equals the number of rows mapped; for example, 3 stock rows give TotalCount 3.
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    list.List.Add(
                        new ErpStockInfo
                        {
                            TypeId = dt.Rows[i]["typeId"].ToString(),
                            Name = dt.Rows[i]["FullName"].ToString()
                        }
                        );
                }
                list.TotalCount = list.List.Count;
            }
            return list;
        }

        /// <summary>
        /// 获取ERP方仓库存货信息
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // Expects a DataSet with the goods rows in table 0 and a single count row in table 1.
            // The list and TotalCount come from different tables and can differ. For example, a
            // page of 20 goods can arrive with RecordCount 57, giving 20 items and TotalCount 57.
            DataSet ds = DAL.SelectErpStockGoods(stockTypeId, productNoOrName, pageIndex, pageSize);
            ListAndTotalCount<ErpStockGoodsInfo> ret = new ListAndTotalCount<ErpStockGoodsInfo>
            {
                TotalCount = 0,
                List = new List<ErpStockGoodsInfo>()
            };
            // A null DataSet, a null Tables collection or a DataSet with no tables returns the
            // empty result with TotalCount 0. No exception is raised in those cases.
            if (null != ds && null != ds.Tables && ds.Tables.Count > 0)
            {
                DataTable goodsDt = ds.Tables[0];
                if (goodsDt.Rows.Count > 0)
                {
                    for (int i = 0; i < goodsDt.Rows.Count; i++)
                    {
                        ret.List.Add(
                            new ErpStockGoodsInfo
                            {
                                ProductTypeId = goodsDt.Rows[i]["ProductTypeId"].ToString(),
                                ProductName = goodsDt.Rows[i]["ProductName"].ToString(),
                                StockTypeId = goodsDt.Rows[i]["StockTypeId"].ToString(),
                                StockName = goodsDt.Rows[i]["StockName"].ToString(),
                                GoodsQty = Convert.ToDecimal(goodsDt.Rows[i]["GoodsQty"])
                            }
                            );
                    }
                }

                // Requires a second table whenever the first exists. The count comes from column
                // RecordCount of its first row, and an empty count table sets TotalCount to 0.
                DataTable countDt = ds.Tables[1];
                if (countDt.Rows.Count > 0)
                {
                    ret.TotalCount = Convert.ToInt32(countDt.Rows[0]["RecordCount"]);
                }
                else
                {
                    ret.TotalCount = 0;
                }
            }
            return ret;
        }

        /// <summary>
        /// 查询往来单位应收应付
        /// </summary>
        /// <param name="name">往来单位</param>
        /// <returns>往来单位应收应付</returns>
        public ERPInterunitYsYfInfo QueyrInterunitArAp(string name)
        {
            try
            {
                // The returned object carries the name exactly as passed in, whether or not it
                // resolves to a partner.
                ERPInterunitYsYfInfo retInfo = new ERPInterunitYsYfInfo();
                retInfo.Name = name;
                // The partner name is resolved to a TypeId once, before the loop. Every branch row
                // from SelectListStype is then checked against that single TypeId.
                retInfo.TypeId = DAL.GetBType(name);
                DataTable dt = DAL.SelectListStype();
                decimal ys = 0;
                decimal yf = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    // A null or empty TypeId means no balance query runs for any branch. Both
                    // totals stay 0, and the result holds the name with the unresolved TypeId.
                    if (!string.IsNullOrEmpty(retInfo.TypeId))
                    {
                        // For each branch, only row 0 of the receivable result adds to the sum.
                        // For example, two branches with qmTotal 100 and 50 give Yingshou 150, and
                        // a branch with no row adds nothing.
                        DataTable balanceDt = DAL.GetReceivable(retInfo.TypeId, dr["typeid"].ToString());
                        if (balanceDt.Rows.Count > 0)
                        {
                            // The unboxing cast requires qmTotal to hold a non-null decimal value.
                            // The payable sum below follows the same rule.
                            ys = ys + (decimal)balanceDt.Rows[0]["qmTotal"];
                        }
                        balanceDt = DAL.GetPayable(retInfo.TypeId, dr["typeid"].ToString());
                        if (balanceDt.Rows.Count > 0)
                        {
                            yf = yf + (decimal)balanceDt.Rows[0]["qmTotal"];
                        }
                    }
                }
                retInfo.Yingshou = ys;
                retInfo.Yingfu = yf;
                return retInfo;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询当前用户的收款情况
        /// </summary>
        /// <returns></returns>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {

            try
            {
                // Names are resolved to employee typeids first. The sales table is then fetched
                // once for the whole date range, with an empty third argument and the caller's
                // extra parameters passed through.
                List<ListItem> listItem = this.GetEmployeeTypeIDByName(names);
                DataTable dt = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);
                List<PayGatheringTotalInfo> tempList = new List<PayGatheringTotalInfo>();
                foreach (ListItem item in listItem)
                {
                    // A new view is created for each employee, so the previous filter never
                    // carries over to the next employee.
                    DataView employeeView = new DataView(dt);
                    // The filter keeps rows whose typeid equals this employee's id. Only the first
                    // matching row's hk value is used, and an employee with no matching row is
                    // left out of the result rather than listed with 0.
                    employeeView.RowFilter = "typeid = '" + item.Value + "'";
                    if (employeeView.ToTable() != null && employeeView.ToTable().Rows.Count > 0)
                    {
                        // Result order follows the order of the resolved employee list, not the
                        // order of the names passed in.
                        tempList.Add(
                            new PayGatheringTotalInfo
                        {
                            Gathering = Convert.ToDecimal(employeeView.ToTable().Rows[0]["hk"]),
                            Name = item.Text
                        }
                        );
                    }
                }
                return tempList;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        /// <summary>
        /// 查询当前用户的销售情况
        /// </summary>
        /// <param name="startdate">开始日期</param>
        /// <param name="enddate">结束日期</param>
        /// <returns></returns>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            // Same flow as QueryEmployeePayGathering, but reads column xs instead of hk. It also
            // has no try/catch, so resolution and query failures propagate unwrapped.
            List<ListItem> listItem = this.GetEmployeeTypeIDByName(names);
            DataTable dt = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);
            List<SaleInfo> tempList = new List<SaleInfo>();
            foreach (ListItem item in listItem)
            {
                DataView employeeView = new DataView(dt);
                employeeView.RowFilter = "typeid = '" + item.Value + "'";
                // Employees whose typeid matches no row in the sales table are omitted rather than
                // reported with 0.
                if (employeeView.ToTable() != null && employeeView.ToTable().Rows.Count > 0)
                {
                    tempList.Add(
                        new SaleInfo
                        {
                            Money = Convert.ToDecimal(employeeView.ToTable().Rows[0]["xs"]),
                            Name = item.Text
                        }
                        );
                }
            }
            return tempList;

        }

        /// <summary>
        /// 根据类别Id 获取主要往来单位信息
        /// </summary>
        /// <param name="typeId">往来单位TypeId</param>
        /// <returns></returns>
        public GraspBtype GetInterunitInfo(string typeId)
        {
            try
            {
                // When the TypeId has no row, this returns a default-constructed GraspBtype rather
                // than null. When several rows match, only the first is used.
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据类别Id 获取人员信息
        /// </summary>
        /// <param name="typeId">人员TypeId</param>
        /// <returns></returns>
        public GraspEmployee GetEmployeeInfo(string typeId)
        {
            try
            {
                // Same pattern as GetInterunitInfo: the first row populates the model, and no row
                // gives an empty GraspEmployee rather than null.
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据类别Id 获取部门信息
        /// </summary>
        /// <param name="typeId">部门TypeId</param>
        /// <returns></returns>
        public GraspDepartment GetDepartmentInfo(string typeId)
        {
            try
            {
                // The first matching row builds the GraspDepartment. No row returns an empty
                // instance, so callers cannot test for null to detect a miss.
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据类别Id 获取仓库信息
        /// </summary>
        /// <param name="typeId">仓库TypeId</param>
        /// <returns></returns>
        public GraspKtype GetStockInfo(string typeId)
        {
            try
            {
                // The first matching row builds the GraspKtype. No row returns an empty instance
                // instead of null.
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据类别Id 获取存货商品信息
        /// </summary>
        /// <param name="typeId">存货商品TypeId</param>
        /// <returns></returns>
        public GraspPtype GetProductInfo(string typeId)
        {
            try
            {
                // The first matching row builds the GraspPtype. No row returns an empty instance
                // instead of null.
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询收付款单
        /// </summary>
        /// <param name="billNumber">单据编号</param>
        /// <returns></returns>
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType)
        {
            try
            {
                // The master row is looked up by bill number alone. If no row comes back, the
                // method returns null and never runs the detail query.
                DataTable dtMaster = DAL.SelectBillInfo(billNumber);
                if (dtMaster.Rows.Count > 0)
                {
                    IncomeOrPaymentBillInfo rptInfo = new IncomeOrPaymentBillInfo()
                    {
                        BillDate = Convert.ToDateTime(dtMaster.Rows[0]["BillDate"].ToString()),
                        BillCode = dtMaster.Rows[0]["BillCode"].ToString(),

                        BranchTypeId = dtMaster.Rows[0]["stypeid"].ToString(),
                        BranchName = dtMaster.Rows[0]["sfullname"].ToString(),
                        BTypeId = dtMaster.Rows[0]["btypeid"].ToString(),
                        BName = dtMaster.Rows[0]["btype"].ToString(),
                        HandlerTypeID = dtMaster.Rows[0]["etypeid"].ToString(),
                        HandlerName = dtMaster.Rows[0]["etype"].ToString(),
                        DTypeId = dtMaster.Rows[0]["DTypeId"].ToString(),
                        DName = dtMaster.Rows[0]["dtype"].ToString(),
                        Summary = dtMaster.Rows[0]["Comment"].ToString(),
                        Items = new List<IncomeOrPaymentItem>()
                    };
                    // Only A8BillType.Income gets the income label. Every other billType value,
                    // including values that are neither income nor payment, gets the payment
                    // label.
                    rptInfo.BillTypeName = billType == (int)A8BillType.Income ? "收款单" : "付款单";
                    // The int billType is cast straight to A8BillType and handed to the DAL. The
                    // caller must therefore pass a value the DAL's detail query supports.
                    DataTable dtSlave = DAL.SelectBillGrid((A8BillType)billType, billNumber);
                    if (dtSlave.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtSlave.Rows)
                        {
                            rptInfo.Items.Add(
                                new IncomeOrPaymentItem()
                                {
                                    AUserCode = dr["usercode"].ToString(),
                                    AFullName = dr["fullname"].ToString(),
                                    Price = Convert.ToDecimal(dr["total"].ToString()),
                                    Note = dr["base"].ToString()
                                }
                            );
                        }
                    }
                    return rptInfo;
                }
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询销售出库单或销售退货单
        /// </summary>
        /// <param name="billNumber">单据编号</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType)
        {
            try
            {
                // Same master-row lookup as GetIncomeOrPaymentBill, with extra stock fields
                // (ktypeid, ktype). A missing master row again returns null.
                DataTable dtMaster = DAL.SelectBillInfo(billNumber);
                if (dtMaster.Rows.Count > 0)
                {
                    SellOrReturnedSellBillInfo rptInfo = new SellOrReturnedSellBillInfo()
                    {
                        BillDate = Convert.ToDateTime(dtMaster.Rows[0]["BillDate"].ToString()),
                        BillCode = dtMaster.Rows[0]["BillCode"].ToString(),
                        BranchTypeId = dtMaster.Rows[0]["stypeid"].ToString(),
                        BranchName = dtMaster.Rows[0]["sfullname"].ToString(),
                        BTypeId = dtMaster.Rows[0]["btypeid"].ToString(),
                        BName = dtMaster.Rows[0]["btype"].ToString(),
                        HandlerTypeID = dtMaster.Rows[0]["etypeid"].ToString(),
                        HandlerName = dtMaster.Rows[0]["etype"].ToString(),
                        DTypeId = dtMaster.Rows[0]["dtypeid"].ToString(),
                        DName = dtMaster.Rows[0]["dtype"].ToString(),
                        KTypeId = dtMaster.Rows[0]["ktypeid"].ToString(),
                        KName = dtMaster.Rows[0]["ktype"].ToString(),
                        Summary = dtMaster.Rows[0]["comment"].ToString(),
                        Items = new List<SellOrReturnedSellBillInfoItem>()
                    };
                    // Only A8BillType.Sell gets the sales-outbound label. Any other value is
                    // labelled as a sales return.
                    rptInfo.BillTypeName = billType == (int)A8BillType.Sell ? "销售出库单" : "销售退货单";
                    DataTable dtSlave = DAL.SelectBillGrid((A8BillType)billType, billNumber);
                    if (dtSlave.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtSlave.Rows)
                        {
                            rptInfo.Items.Add(
                                new SellOrReturnedSellBillInfoItem()
                                {
                                    PCode = dr["usercode"].ToString(),
                                    PName = dr["fullName"].ToString(),
                                    KCode = dr["kusercode"].ToString(),
                                    Standard = dr["Standard"].ToString(),
                                    Type = dr["Type"].ToString(),
                                    KName = dr["kfullName"].ToString(),
                                    UnitName = dr["unit"].ToString(),
                                    Qty = !string.IsNullOrWhiteSpace(dr["qty"].ToString()) ? Convert.ToDecimal(dr["qty"].ToString()) : decimal.Zero,
                                    Price = !string.IsNullOrWhiteSpace(dr["price"].ToString()) ? Convert.ToDecimal(dr["price"].ToString()) : decimal.Zero,
                                    Total = !string.IsNullOrWhiteSpace(dr["Total"].ToString()) ? Convert.ToDecimal(dr["Total"].ToString()) : decimal.Zero,
                                    Discount = !string.IsNullOrWhiteSpace(dr["Discount"].ToString()) ? Convert.ToDecimal(dr["Discount"].ToString()) : decimal.One,
                                    DiscountPrice = !string.IsNullOrWhiteSpace(dr["DiscountPrice"].ToString()) ? Convert.ToDecimal(dr["DiscountPrice"].ToString()) : decimal.Zero,
                                    Tax = !string.IsNullOrWhiteSpace(dr["Tax"].ToString()) ? Convert.ToDecimal(dr["Tax"].ToString()) : decimal.Zero,
                                    Taxprice = !string.IsNullOrWhiteSpace(dr["Taxprice"].ToString()) ? Convert.ToDecimal(dr["Taxprice"].ToString()) : decimal.Zero,
                                    Taxtotal = !string.IsNullOrWhiteSpace(dr["Taxtotal"].ToString()) ? Convert.ToDecimal(dr["Taxtotal"].ToString()) : decimal.Zero,
                                    Note = dr["comment"].ToString()
                                }
                            );
                        }
                        // DiscountTotal is not read from the row; it is computed after all items
                        // are mapped. For example, Qty 3 with DiscountPrice 12.5 gives 37.5, and a
                        // blank quantity or discount price gives 0.
                        foreach (SellOrReturnedSellBillInfoItem item in rptInfo.Items)
                        {
                            item.DiscountTotal = item.Qty * item.DiscountPrice;
                        }
                    }
                    return rptInfo;
                }
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询进货单或进货退货单化
        /// </summary>
        /// <param name="billNumber">单据编号</param>
        /// <param name="billType">单据类型</param>
        /// <returns></returns>
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType)
        {
            try
            {
                // Same structure as the sales bill reader: a master row by bill number, null if
                // absent, then detail rows under the given bill type.
                DataTable dtMaster = DAL.SelectBillInfo(billNumber);
                if (dtMaster.Rows.Count > 0)
                {
                    PurchaseORReturnedPurchaseBillInfo rptInfo = new PurchaseORReturnedPurchaseBillInfo()
                    {
                        BillDate = Convert.ToDateTime(dtMaster.Rows[0]["BillDate"].ToString()),
                        BillCode = dtMaster.Rows[0]["BillCode"].ToString(),
                        BranchTypeId = dtMaster.Rows[0]["stypeid"].ToString(),
                        BranchName = dtMaster.Rows[0]["sfullname"].ToString(),
                        BTypeId = dtMaster.Rows[0]["btypeid"].ToString(),
                        BName = dtMaster.Rows[0]["btype"].ToString(),
                        HandlerTypeID = dtMaster.Rows[0]["etypeid"].ToString(),
                        HandlerName = dtMaster.Rows[0]["etype"].ToString(),
                        DTypeId = dtMaster.Rows[0]["dtypeid"].ToString(),
                        DName = dtMaster.Rows[0]["dtype"].ToString(),
                        KTypeId = dtMaster.Rows[0]["ktypeid"].ToString(),
                        KName = dtMaster.Rows[0]["ktype"].ToString(),
                        Summary = dtMaster.Rows[0]["comment"].ToString(),
                        Items = new List<PurchaseORReturnedPurchaseBillInfoItem>()
                    };
                    // Only A8BillType.Purchase gets the purchase label. Any other value is
                    // labelled as a purchase return.
                    rptInfo.BillTypeName = billType == (int)A8BillType.Purchase ? "进货单" : "进货退货单";
                    DataTable dtSlave = DAL.SelectBillGrid((A8BillType)billType, billNumber);
                    if (dtSlave.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtSlave.Rows)
                        {
                            // Field mapping and blank-value defaults match the sales bill items: 0
                            // for numbers, except Discount, which defaults to 1.
                            rptInfo.Items.Add(new PurchaseORReturnedPurchaseBillInfoItem()
                            {
                                PCode = dr["usercode"].ToString(),
                                PName = dr["fullName"].ToString(),
                                Standard = dr["Standard"].ToString(),
                                Type = dr["Type"].ToString(),
                                KCode = dr["kusercode"].ToString(),
                                KName = dr["kfullName"].ToString(),
                                UnitName = dr["unit"].ToString(),
                                Qty = !string.IsNullOrWhiteSpace(dr["qty"].ToString()) ? Convert.ToDecimal(dr["qty"].ToString()) : decimal.Zero,
                                Price = !string.IsNullOrWhiteSpace(dr["price"].ToString()) ? Convert.ToDecimal(dr["price"].ToString()) : decimal.Zero,
                                Total = !string.IsNullOrWhiteSpace(dr["Total"].ToString()) ? Convert.ToDecimal(dr["Total"].ToString()) : decimal.Zero,
                                Discount = !string.IsNullOrWhiteSpace(dr["Discount"].ToString()) ? Convert.ToDecimal(dr["Discount"].ToString()) : decimal.One,
                                DiscountPrice = !string.IsNullOrWhiteSpace(dr["DiscountPrice"].ToString()) ? Convert.ToDecimal(dr["DiscountPrice"].ToString()) : decimal.Zero,
                                Tax = !string.IsNullOrWhiteSpace(dr["Tax"].ToString()) ? Convert.ToDecimal(dr["Tax"].ToString()) : decimal.Zero,
                                Taxprice = !string.IsNullOrWhiteSpace(dr["Taxprice"].ToString()) ? Convert.ToDecimal(dr["Taxprice"].ToString()) : decimal.Zero,
                                Taxtotal = !string.IsNullOrWhiteSpace(dr["Taxtotal"].ToString()) ? Convert.ToDecimal(dr["Taxtotal"].ToString()) : decimal.Zero,
                                Note = dr["comment"].ToString()
                            });
                        }
                        // DiscountTotal is computed as Qty times DiscountPrice after mapping, the
                        // same derivation as in the sales bill reader.
                        foreach (PurchaseORReturnedPurchaseBillInfoItem item in rptInfo.Items)
                        {
                            item.DiscountTotal = item.Qty * item.DiscountPrice;
                        }
                    }
                    return rptInfo;
                }
                return null;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据往来单位名称获取往来单位TypeId
        /// </summary>
        /// <param name="interunitName">往来单位名称</param>
        /// <returns></returns>
        public string GetInterunitTypeIdByName(string interunitName)
        {
            // Delegates directly, without the shared wrapper. What an unknown name returns is
            // decided by GetBType, the same lookup QueyrInterunitArAp uses.
            return DAL.GetBType(interunitName);
        }

        /// <summary>
        /// 查询单据信息
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public A8BillInfo SelectBillInfo(string billNumberId)
        {
            try
            {
                // Row 0 is read without a count check. A bill number with no row raises
                // IndexOutOfRangeException, which the general catch below logs and wraps as
                // ProgramException.
                return new A8BillInfo(DAL.SelectBillInfo(billNumberId).Rows[0]);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询单据的明细分录
        /// </summary>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        public List<A8BillSell> SelectBillGrid(A8BillType billType, string billNumberId)
        {
            try
            {
                // Every detail row becomes an A8BillSell whatever the billType. An empty table
                // gives an empty list, never null.
                List<A8BillSell> retBills = new List<A8BillSell>();
                DataTable dt = DAL.SelectBillGrid(billType, billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        retBills.Add(new A8BillSell(dr));
                    }
                }
                return retBills;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取分支机构列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetFZJGByA8()
        {
            try
            {
                // Builds a fresh A8ManagerDAL instead of using the field. It returns the same
                // branch table that QueyrInterunitArAp loops over.
                return new A8ManagerDAL().SelectListStype();
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取操作员数量
        /// </summary>
        /// <returns></returns>
        public int GetAdminRowCount()
        {
            // No wrapper: a DAL exception reaches the caller as thrown.
            return DAL.GetAdminRowCount();
        }

        /// <summary>
        /// 获取凭证类型
        /// </summary>
        /// <returns></returns>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                // Each row becomes a GraspVchType. An empty table yields an empty list rather than
                // null.
                List<GraspVchType> retBills = new List<GraspVchType>();
                DataTable dt = DAL.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        retBills.Add(new GraspVchType(dr));
                    }
                }
                return retBills;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 根绝员工名字获取员工相关信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ListItem> GetEmployeeTypeIDByName(string[] name)
        {
            // Builds the condition text for SelectEmployees as a comma-separated list of quoted
            // names. Each entry keeps only the text before its first '|', and any single quote
            // inside is doubled.
            StringBuilder sb = new StringBuilder();
            foreach (string r in name)
            {
                sb.Append("'");
                // For example, the inputs "ab|7" and "o'k" produce 'ab','o''k'. An entry with no
                // '|' is used whole.
                sb.Append(r.Split('|')[0].Replace("'", "''"));
                sb.Append("',");
            }
            // TrimEnd removes the trailing comma. An empty name array leaves an empty condition
            // string, which is passed to the DAL as is.
            string conditionStr = sb.ToString().TrimEnd(',');
            List<ListItem> retVal = new List<ListItem>();
            // Output order and membership follow the rows the DAL returns. A name with no match
            // simply adds no item, and a duplicated name can produce repeated rows only if the DAL
            // returns them.
            DataTable tmpData = DAL.SelectEmployees(conditionStr);
            foreach (DataRow row in tmpData.Rows)
            {
                // Value carries the employee typeid and Text the full name. The two employee query
                // methods filter the sales table on Value and report Text as the name.
                retVal.Add(
                    new ListItem
                    {
                        Value = row["typeid"].ToString(),
                        Text = row["fullname"].ToString()
                    });
            }
            return retVal;
        }

        #endregion

        #region IERPDataQuery 成员（本账务系统不提供）

        /// <summary>
        /// Always throws NotSupportedException whatever the arguments; the page, pageSize and
        /// totalCount parameters are never used.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Always throws NotSupportedException regardless of filter or product type.
        /// </summary>
        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
