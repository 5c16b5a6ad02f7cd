/*
 * Answers ERP queries by calling one HHManagerDAL instance and turning its DataTables and DataSets
 * into lists, model objects and computed figures. Most public methods share one shape: query the
 * DAL, map the first row or every row, and on failure let CrmCustomException through while logging
 * any other exception and rethrowing it as ProgramException. The bill readers build a header from
 * the bill row and call the single-record lookups for interunit, employee, department, stock and
 * product to fill in display names. They then read the bill's line grid in a separate query. Three
 * helpers turn a signed amount and a voucher type into receivable increase, decrease and balance
 * figures, and the interface overloads in the last region throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.ERP.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Implements IERPDataQuery. Members this data source cannot serve throw NotSupportedException
    /// rather than return empty data, so a caller reaching them gets an error instead of a silently
    /// blank result.
    /// </summary>
    public class HHDataManager : CrmBllBase, IERPDataQuery
    {
        /// <summary>
        /// The data-access object is created once in the constructor and shared by every method of
        /// this instance; nothing reassigns it afterwards.
        /// </summary>
        private HHManagerDAL DAL;

        /// <summary>
        /// The login user goes only to the base class; the DAL is built without it.
        /// </summary>
        public HHDataManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            DAL = new HHManagerDAL();
        }

        /// <summary>
        /// Returns the interunit table exactly as the DAL gives it. The catch pair here is the
        /// pattern used throughout the class: a CrmCustomException is rethrown as is, so its type
        /// and message reach the caller, while any other exception is logged with the unknown-error
        /// prefix and replaced by a ProgramException.
        /// </summary>
        public DataTable GetInterunitList()
        {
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
                // The whole exception, stack trace included, goes to the log first, because the
                // ProgramException thrown next carries only ex.Message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same passthrough and error handling as GetInterunitList, for the commodity table.
        /// </summary>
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same passthrough and error handling as GetInterunitList, for the department table.
        /// </summary>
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same passthrough and error handling as GetInterunitList, for the employee table.
        /// </summary>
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 获取日记账表格
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Day-book rows for one interunit between the two dates; the DAL decides how the
                // date bounds are applied.
                DataTable daytable = DAL.SelectErpDayBook(btypeId, startDate, endDate);
                // The name columns are added only when rows exist, so an empty result comes back
                // without InputName1 and PostName unless the DAL already supplied them. Code that
                // binds those columns must allow for that.
                if (daytable.Rows.Count > 0)
                {
                    // The Contains check keeps Add from failing with a duplicate-name error when
                    // the DAL query already returns the column.
                    if (!daytable.Columns.Contains("InputName1"))
                    {
                        DataColumn column = new DataColumn("InputName1", typeof(string));
                        daytable.Columns.Add(column);
                    }
                    if (!daytable.Columns.Contains("PostName"))
                    {
                        DataColumn column = new DataColumn("PostName", typeof(string));
                        daytable.Columns.Add(column);
                    }
                    // Each row costs two more queries through GetSbName, one for InputNo and one
                    // for PostNo. An id with no employee match stores an empty string, not DBNull.
                    for (int i = 0; i < daytable.Rows.Count; i++)
                    {
                        daytable.Rows[i]["InputName1"] = GetSbName(daytable.Rows[i]["InputNo"].ToString());
                        daytable.Rows[i]["PostName"] = GetSbName(daytable.Rows[i]["PostNo"].ToString());
                    }
                }
                return daytable;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 核对对账
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            try
            {              
                // The receivable total is queried and assigned before the table query. If either
                // query throws, the caller gets an exception and never sees the out value.
                yingShouTotal = DAL.SelectYingShouTotal(btypeId, startDate, endDate);
                return DAL.SelectErpVerificationOfAccount(btypeId, startDate, endDate);
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 判断产品通用版本是否正确
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            try
            {
                string errMsg = null;
                // IsRightDb fills errMsg. It stays null until that call returns.
                bool result = DAL.IsRightDb(out errMsg);
                if (result == false)
                {
                    // A failed database check is surfaced as an exception whose message is the text
                    // returned by IsRightDb. So this method never returns false: it either returns
                    // true or throws.
                    throw new Exception(errMsg);
                }
                return result;              
            }
            catch (Exception ex)
            {
                // Every exception, the one thrown above included, is rethrown without logging or
                // wrapping, unlike most other methods here.
                throw ex;
            }
        }

        /// <summary>
        /// 获取仓库
        /// </summary>
        /// <param name="erpStockNoOrName"></param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockInfo> GetErpStock(string erpStockNoOrName)
        {
            // There is no try/catch here, so DAL exceptions reach the caller without being logged
            // or wrapped. The search text goes to the DAL unchanged.
            DataTable dt = DAL.SelectErpStock(erpStockNoOrName);

            // The result starts as an empty list with TotalCount 0, so a query with no rows
            // returns that empty result and never null.
            ListAndTotalCount<ErpStockInfo> result = new ListAndTotalCount<ErpStockInfo>
            {
                TotalCount = 0,
                List = new List<ErpStockInfo>()
            };

            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    result.List.Add(new ErpStockInfo
                    {
                        TypeId = dt.Rows[i]["ktypeId"].ToString(),
                        Name = dt.Rows[i]["kFullName"].ToString()
                    });
                }
                // TotalCount is just the number of rows mapped, not a separate count from the
                // server. Seven stock rows give TotalCount 7.
                result.TotalCount = result.List.Count;
            }

            return result;
        }

        /// <summary>
        /// 获取仓库商品
        /// </summary>
        /// <param name="stockTypeId"></param>
        /// <param name="productNoOrName"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // The DataSet is expected to hold the page of goods in its first table and a single
            // RecordCount row in its second.
            DataSet ds = DAL.SelectErpStockGoods(stockTypeId, productNoOrName, pageIndex, pageSize);

            ListAndTotalCount<ErpStockGoodsInfo> result = new ListAndTotalCount<ErpStockGoodsInfo>
            {
                TotalCount = 0,
                List = new List<ErpStockGoodsInfo>()
            };

            // A null DataSet, or one with no tables, leaves the empty result with TotalCount 0.
            if (ds != null
                && ds.Tables != null
                && ds.Tables.Count > 0)
            {
                DataTable dt = ds.Tables[0];
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        // GoodsQty goes through Convert.ToDecimal, so a DBNull quantity throws.
                        // With no catch in this method, that exception reaches the caller
                        // unwrapped.
                        result.List.Add(new ErpStockGoodsInfo
                        {
                            ProductTypeId = dt.Rows[i]["ProductTypeId"].ToString(),
                            ProductName = dt.Rows[i]["ProductName"].ToString(),
                            StockTypeId = dt.Rows[i]["StockTypeId"].ToString(),
                            StockName = dt.Rows[i]["StockName"].ToString(),
                            GoodsQty = Convert.ToDecimal(dt.Rows[i]["GoodsQty"])
                        });
                    }
                }

                // The total comes from the second table, not from the list length. The list holds
                // one page while TotalCount reports what the DAL counted across all pages: for
                // example 20 items with a RecordCount of 57.
                DataTable countDt = ds.Tables[1];
                if (countDt.Rows.Count > 0)
                {
                    result.TotalCount = Convert.ToInt32(countDt.Rows[0]["RecordCount"]);
                }
                else
                {
                    result.TotalCount = 0;
                }
            }

            return result;
        }

        /// <summary>
        /// 查询单位往来帐
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ERPInterunitYsYfInfo QueyrInterunitArAp(string name)
        {
            try
            {
                // A default ERPInterunitYsYfInfo is returned when nothing matches the name, so
                // callers never get null from this method.
                ERPInterunitYsYfInfo resultInfo = new ERPInterunitYsYfInfo();
                DataTable dt = DAL.SelectYsYfInfo(name);
                if (dt.Rows.Count > 0)
                {
                    // Only the first matching row is used. Any further rows for the same name are
                    // ignored.
                    resultInfo = new ERPInterunitYsYfInfo(dt.Rows[0]);
                }
                return resultInfo;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询业务员收款数据
        /// </summary>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            try
            {
                // Names become employee ids first; GetEmployeeTypeIDByName explains how each name
                // entry is cut at '|' and quoted.
                List<ListItem> nameandID = GetEmployeeTypeIDByName(names);
                // One query loads the figures for every employee in the period. The empty string
                // and the extra arguments go to the DAL unchanged, and the per-employee split
                // happens in memory below.
                DataTable result = DAL.SelectEmployeeBuy(startdate, enddate, string.Empty, other);
                List<PayGatheringTotalInfo> list = new List<PayGatheringTotalInfo>();
                foreach (ListItem li in nameandID)
                {
                    // A new DataView per employee keeps each filter separate. The shared table
                    // underneath is read but not modified.
                    DataView dv = new DataView(result);

                    // The filter keeps that employee's rows, and only the first row's total is
                    // used. An employee with several rows in the result contributes just the
                    // first.
                    dv.RowFilter = "etypeid = '" + li.Value + "'";

                    // Employees with no row for the period are left out of the list, not added
                    // with a zero amount.
                    if (dv.ToTable() != null && dv.ToTable().Rows.Count > 0)
                    {
                        list.Add(new PayGatheringTotalInfo
                            {
                                Gathering = Convert.ToDecimal(dv.ToTable().Rows[0]["total"]),
                                Name = li.Text
                            });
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        /// <summary>
        /// 查询业务员销售数据
        /// </summary>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            try
            {
                // This follows the same scheme as QueryEmployeePayGathering but reads the sales
                // query. The sales query and the name lookup do not depend on each other, so their
                // order does not matter.
                DataTable result = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);
                List<ListItem> nameandID = GetEmployeeTypeIDByName(names);

                List<SaleInfo> list = new List<SaleInfo>();                
                // The output follows the order of the ids returned by the name lookup, not the
                // order of the names passed in.
                foreach (ListItem li in nameandID)
                {
                    DataView dv = new DataView(result);

                    dv.RowFilter = "etypeid = '" + li.Value + "'";

                    if (dv.ToTable() != null && dv.ToTable().Rows.Count > 0)
                    {
                        list.Add(new SaleInfo
                        {
                            Money = Convert.ToDecimal(dv.ToTable().Rows[0]["total"]),
                            Name = li.Text
                        });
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回往来单位信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspBtype GetInterunitInfo(string typeId)
        {
            try
            {
                // Only the first row is used. When the id matches nothing, an empty GraspBtype is
                // returned, so callers can read its properties without a null check.
                DataTable result = DAL.SelectInterunitInfo(typeId);

                if (result.Rows.Count > 0)
                {
                    return new GraspBtype(result.Rows[0]);
                }
                else
                {
                    return new GraspBtype();
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回员工信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspEmployee GetEmployeeInfo(string typeId)
        {
            try
            {
                // Same pattern as GetInterunitInfo: first row, or an empty GraspEmployee when
                // nothing matches.
                DataTable result = DAL.SelectEmployeeInfo(typeId);

                if (result.Rows.Count > 0)
                {
                    return new GraspEmployee(result.Rows[0]);
                }
                else
                {
                    return new GraspEmployee();
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回部门信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspDepartment GetDepartmentInfo(string typeId)
        {
            try
            {
                // Same pattern as GetInterunitInfo: first row, or an empty GraspDepartment when
                // nothing matches.
                DataTable result = DAL.SelectDepartmentInfo(typeId);

                if (result.Rows.Count > 0)
                {
                    return new GraspDepartment(result.Rows[0]);
                }
                else
                {
                    return new GraspDepartment();
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回仓库信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspKtype GetStockInfo(string typeId)
        {
            try
            {
                // Same pattern as GetInterunitInfo: first row, or an empty GraspKtype when nothing
                // matches.
                DataTable result = DAL.SelectStockInfo(typeId);

                if (result.Rows.Count > 0)
                {
                    return new GraspKtype(result.Rows[0]);
                }
                else
                {
                    return new GraspKtype();
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回产品信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspPtype GetProductInfo(string typeId)
        {
            try
            {
                // Same pattern as GetInterunitInfo: first row, or an empty GraspPtype when nothing
                // matches.
                DataTable result = DAL.SelectProductInfo(typeId);

                if (result.Rows.Count > 0)
                {
                    return new GraspPtype(result.Rows[0]);
                }
                else
                {
                    return new GraspPtype();
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回收付款单信息
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType)
        {
            try
            {
                // The header and the grid are read in two queries keyed by the same bill number.
                // billType is passed as an int here and cast to HHBillType for the grid.
                DataTable result = DAL.SelectBillInfo(billNumber, billType);
                if (result.Rows.Count > 0)
                {
                    // The branch fields are always empty for these bills. DATE is parsed from its
                    // string form, so it must be in a format Convert.ToDateTime accepts under the
                    // current culture, or the general catch wraps the failure.
                    IncomeOrPaymentBillInfo bill = new IncomeOrPaymentBillInfo
                    {
                        BillDate = Convert.ToDateTime(result.Rows[0]["DATE"].ToString()),
                        BillCode = result.Rows[0]["NUMBER"].ToString(),
                        BranchTypeId = string.Empty,
                        BranchName = string.Empty,
                        BTypeId = result.Rows[0]["btypeid"].ToString(),
                        HandlerTypeID = result.Rows[0]["etypeid"].ToString(),
                        DTypeId = result.Rows[0]["DeptID"].ToString(),
                        Summary = result.Rows[0]["summary"].ToString(),
                        Items = new List<IncomeOrPaymentItem>()
                    };

                    // Each name comes from its own lookup query. A missing id does not fail; the
                    // name is read from the empty object the lookup returns.
                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    // Only HHBillType.Income gets the first label. Every other billType value,
                    // including unexpected ones, gets the second.
                    bill.BillTypeName = billType == (int)HHBillType.Income ? "收款单" : "付款单";

                    DataTable items = DAL.SelectBillGrid((HHBillType)billType, billNumber);
                    // The full account list is loaded once per bill, before the loop, and searched
                    // in memory for each item instead of being queried row by row. It is loaded
                    // even when the grid turns out to be empty.
                    List<GraspAtype> listall = SelectListAtype();
                    if (items.Rows.Count > 0)
                    {
                        foreach (DataRow row in items.Rows)
                        {
                            IncomeOrPaymentItem ditem = new IncomeOrPaymentItem
                            {
                                AUserCode = row["atypeid"].ToString(),
                                Price = Convert.ToDecimal(row["total"].ToString()),
                                Note = row["vchmemo"].ToString()
                            };
                            // On a match, the raw atypeid in AUserCode is replaced by the
                            // account's user code and the full name is filled in. With no match,
                            // AUserCode keeps the raw atypeid and AFullName is left unset.
                            GraspAtype atype = listall.Find(p => p.ATypeId == ditem.AUserCode);
                            if (atype != null)
                            {
                                ditem.AUserCode = atype.AUserCode;
                                ditem.AFullName = atype.AFullName;
                            }

                            bill.Items.Add(ditem);
                        }
                    }

                    return bill;
                }
                else
                {
                    // An unknown bill number returns null rather than an empty bill, so callers
                    // must check for null before using the result.
                    return null;
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回销售或销售退货单信息
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType)
        {
            try
            {
                // The header row supplies the ids for interunit, handler, department and stock.
                // The lookups below turn those ids into names.
                DataTable result = DAL.SelectBillInfo(billNumber, billType);
                if (result.Rows.Count > 0)
                {
                    SellOrReturnedSellBillInfo bill = new SellOrReturnedSellBillInfo
                        {
                            BillDate = Convert.ToDateTime(result.Rows[0]["DATE"].ToString()),
                            BillCode = result.Rows[0]["NUMBER"].ToString(),
                            BranchTypeId = string.Empty,
                            BranchName = string.Empty,
                            BTypeId = result.Rows[0]["btypeid"].ToString(),
                            HandlerTypeID = result.Rows[0]["etypeid"].ToString(),
                            DTypeId = result.Rows[0]["deptid"].ToString(),
                            KTypeId = result.Rows[0]["ktypeid"].ToString(),
                            Summary = result.Rows[0]["summary"].ToString(),
                            Items = new List<SellOrReturnedSellBillInfoItem>()
                        };

                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    bill.KName = GetStockInfo(bill.KTypeId).KFullName;
                    // Only HHBillType.Sell gets the first label. Every other billType value gets
                    // the returned-sale label.
                    bill.BillTypeName = billType == (int)HHBillType.Sell ? "销售出库单" : "销售退货单";                   

                    DataTable items = DAL.SelectBillGrid((HHBillType)billType, billNumber);
                    if (items.Rows.Count > 0)
                    {
                        foreach (DataRow row in items.Rows)
                        {
                            // Blank numeric cells become 0, except Discount, which becomes 1. For
                            // example, a row with qty "3", price "" and Discount "" gives Qty 3,
                            // Price 0 and Discount 1. Non-blank text that is not a number throws,
                            // and the outer catch logs and wraps it.
                            bill.Items.Add(new SellOrReturnedSellBillInfoItem
                            {
                                PTypeId = row["ptypeid"].ToString(),
                                KTypeId = row["ktypeid"].ToString(),
                                UnitName = row["Uname"].ToString(),
                                Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0,
                                Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0,
                                Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0,
                                Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1,
                                DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0,
                                DiscountTotal = !string.IsNullOrWhiteSpace(row["DiscountTotal"].ToString()) ? Convert.ToDecimal(row["DiscountTotal"].ToString()) : 0,
                                Tax = !string.IsNullOrWhiteSpace(row["Taxrate"].ToString()) ? Convert.ToDecimal(row["Taxrate"].ToString()) : 0,
                                Taxprice = !string.IsNullOrWhiteSpace(row["hanTaxprice"].ToString()) ? Convert.ToDecimal(row["hanTaxprice"].ToString()) : 0,
                                Taxtotal = !string.IsNullOrWhiteSpace(row["hanTaxtotal"].ToString()) ? Convert.ToDecimal(row["hanTaxtotal"].ToString()) : 0,
                                Note = row["vchmemo"].ToString()
                            });
                        }

                        // Product and stock details are fetched per item after all rows are read,
                        // so a bill with n lines makes 2n extra queries. Both lookups return empty
                        // objects rather than null when nothing matches, so the item then takes
                        // that empty object's property values.
                        foreach (SellOrReturnedSellBillInfoItem item in bill.Items)
                        {
                            GraspPtype product = GetProductInfo(item.PTypeId);
                            if (product != null)
                            {
                                item.PCode = product.PUserCode;
                                item.PName = product.PFullName;
                                item.Standard = product.Standard;
                                item.Type = product.Type;
                            }
                            GraspKtype stock = GetStockInfo(item.KTypeId);
                            if (stock != null)
                            {
                                item.KCode = stock.KUserCode;
                                item.KName = stock.KFullName;
                            }
                        }
                    }

                    return bill;
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回进货或进货退货单信息
        /// </summary>
        /// <param name="billNumber"></param>
        /// <param name="billType"></param>
        /// <returns></returns>
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType)
        {
            try
            {
                // Same structure as GetSellOrReturnedSellBill: a header row, name lookups, then
                // grid lines enriched with product and stock details. It returns null for an
                // unknown bill.
                DataTable result = DAL.SelectBillInfo(billNumber, billType);

                if (result.Rows.Count > 0)
                {
                    PurchaseORReturnedPurchaseBillInfo bill = new PurchaseORReturnedPurchaseBillInfo
                    {
                        BillDate = Convert.ToDateTime(result.Rows[0]["DATE"].ToString()),
                        BillCode = result.Rows[0]["NUMBER"].ToString(),
                        BranchTypeId = string.Empty,
                        BranchName = string.Empty,
                        BTypeId = result.Rows[0]["btypeid"].ToString(),
                        HandlerTypeID = result.Rows[0]["etypeid"].ToString(),
                        DTypeId = result.Rows[0]["deptid"].ToString(),
                        KTypeId = result.Rows[0]["ktypeid"].ToString(),
                        Summary = result.Rows[0]["summary"].ToString(),
                        Items = new List<PurchaseORReturnedPurchaseBillInfoItem>()
                    };

                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    bill.KName = GetStockInfo(bill.KTypeId).KFullName;
                    // Only HHBillType.Purchase gets the first label. Every other billType value
                    // gets the returned-purchase label.
                    bill.BillTypeName = billType == (int)HHBillType.Purchase ? "进货单" : "进货退货单";

                    DataTable items = DAL.SelectBillGrid((HHBillType)billType, billNumber);
                    if (items.Rows.Count > 0)
                    {
                        foreach (DataRow row in items.Rows)
                        {
                            // Same cell rules as the sale bill: a blank Discount becomes 1, any
                            // other blank numeric cell becomes 0, and non-numeric text throws.
                            bill.Items.Add(new PurchaseORReturnedPurchaseBillInfoItem
                            {
                                PTypeId = row["ptypeid"].ToString(),
                                KTypeId = row["ktypeid"].ToString(),
                                UnitName = row["Uname"].ToString(),
                                Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0,
                                Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0,
                                Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0,
                                Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1,
                                DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0,
                                DiscountTotal = !string.IsNullOrWhiteSpace(row["DiscountTotal"].ToString()) ? Convert.ToDecimal(row["DiscountTotal"].ToString()) : 0,
                                Tax = !string.IsNullOrWhiteSpace(row["Taxrate"].ToString()) ? Convert.ToDecimal(row["Taxrate"].ToString()) : 0,
                                Taxprice = !string.IsNullOrWhiteSpace(row["hanTaxprice"].ToString()) ? Convert.ToDecimal(row["hanTaxprice"].ToString()) : 0,
                                Taxtotal = !string.IsNullOrWhiteSpace(row["hanTaxtotal"].ToString()) ? Convert.ToDecimal(row["hanTaxtotal"].ToString()) : 0,
                                Note = row["vchmemo"].ToString()
                            });
                        }

                        // Two lookups per line, as in the sale bill; when nothing matches, the
                        // empty objects supply the values copied into the item.
                        foreach (PurchaseORReturnedPurchaseBillInfoItem item in bill.Items)
                        {
                            GraspPtype product = GetProductInfo(item.PTypeId);
                            if (product != null)
                            {
                                item.PCode = product.PUserCode;
                                item.PName = product.PFullName;
                                item.Standard = product.Standard;
                                item.Type = product.Type;
                            }
                            GraspKtype stock = GetStockInfo(item.KTypeId);
                            if (stock != null)
                            {
                                item.KCode = stock.KUserCode;
                                item.KName = stock.KFullName;
                            }
                        }
                    }

                    return bill;
                }
                else
                {
                    return null;
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过名称得到往来单位的编码
        /// </summary>
        /// <param name="interunitName"></param>
        /// <returns></returns>
        public string GetInterunitTypeIdByName(string interunitName)
        {
            // There is no try/catch here, so DAL exceptions pass through unlogged. The type id is
            // returned exactly as the DAL gives it.
            return DAL.SelectTypeIdByName(interunitName);
        }

        /// <summary>
        /// 返回收款单信息
        /// </summary>
        /// <param name="vchcode"></param>
        /// <param name="vchtype"></param>
        /// <returns></returns>
        public HHBillIncomeInfo SelectBillInfo(string vchcode, int vchtype)
        {
            try
            {
                // Only the first row is read. If vchcode matches nothing, Rows[0] throws, and the
                // general catch below logs that and rethrows it as ProgramException.
                HHBillIncomeInfo bill = new HHBillIncomeInfo(DAL.SelectBillInfo(vchcode, vchtype).Rows[0]);

                // Each lookup runs only for a non-empty id. A missing id leaves that name field as
                // the HHBillIncomeInfo constructor set it.
                if (!string.IsNullOrEmpty(bill.EtypeId))
                {
                    GraspEmployee employee = GetEmployeeInfo(bill.EtypeId);
                    // The short name is preferred, and the full name is used only when the short
                    // name is null or empty. The interunit and stock names below follow the same
                    // rule, while the department always uses its full name.
                    if (string.IsNullOrEmpty(employee.EName))
                    {
                        bill.Ename = employee.EFullName;
                    }
                    else
                    {
                        bill.Ename = employee.EName;
                    }
                }

                if (!string.IsNullOrEmpty(bill.DtypeId))
                {
                    GraspDepartment department = GetDepartmentInfo(bill.DtypeId);
                    bill.Dname = department.DFullName;
                }

                if (!string.IsNullOrEmpty(bill.BtypeId))
                {
                    GraspBtype interunit = GetInterunitInfo(bill.BtypeId);
                    if (string.IsNullOrEmpty(interunit.BName))
                    {
                        bill.Bname = interunit.BFullName;
                    }
                    else
                    {
                        bill.Bname = interunit.BName;
                    }
                }

                if (!string.IsNullOrEmpty(bill.KtypeId))
                {
                    GraspKtype stock = GetStockInfo(bill.KtypeId);
                    if (string.IsNullOrEmpty(stock.KName))
                    {
                        bill.Kname = stock.KFullName;
                    }
                    else
                    {
                        bill.Kname = stock.KName;
                    }
                }

                return bill;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回收款单实体数据
        /// </summary>
        /// <param name="vchcode"></param>
        /// <returns></returns>
        public List<HHBillIncomeGv1> SelectBillGridIncome(string vchcode)
        {
            try
            {
                List<HHBillIncomeGv1> result = new List<HHBillIncomeGv1>();
                // The Income grid is read for this vchcode whatever the bill's real type is.
                DataTable dt = DAL.SelectBillGrid(HHBillType.Income, vchcode);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        // Only rows whose usedType text is exactly "1" become lines. Any other
                        // value, blank included, is dropped.
                        if (row["usedType"].ToString() == "1")
                        {
                            result.Add(new HHBillIncomeGv1(row));
                        }
                    }
                }
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Maps every voucher-type row in order. An empty table gives an empty list.
        /// </summary>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                List<GraspVchType> result = new List<GraspVchType>();
                DataTable dt = DAL.SelectListVchType();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.Add(new GraspVchType(row));
                    }
                }

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Loads every account row with no filter. GetIncomeOrPaymentBill searches this list in
        /// memory for each bill item.
        /// </summary>
        public List<GraspAtype> SelectListAtype()
        {
            try
            {
                List<GraspAtype> result = new List<GraspAtype>();
                DataTable dt = DAL.SelectListAtype();
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        result.Add(new GraspAtype(row));
                    }
                }

                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        #region 对应账表列表

        /// <summary>
        /// 增加应收款
        /// </summary>
        /// <param name="total"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public decimal GetYingShouAddTotal(decimal total, string vchType)
        {
            // vchType must parse as an int. Otherwise int.Parse throws FormatException, and this
            // method has no catch to wrap it.
            decimal toTotal = 0;
            // For any type but 28, a negative total counts as an increase, by its absolute value: -150
            // gives 150. Only type 28 counts a positive total as an increase: 150 gives 150.
            // Any other type with a positive total gives 0. A zero total gives 0 for every type.
            int type = int.Parse(vchType);
            //总金额小于0
            if (type != 28 && total < 0)
            {
                toTotal = Math.Abs(total);
            }
            //单据为调整单（类型28）总金额大于0时取绝对值
            if (type == 28 && total > 0)
            {
                toTotal = Math.Abs(total);
            }
            return toTotal;
        }

        /// <summary>
        /// 减少应收款
        /// </summary>
        /// <param name="total"></param>
        /// <param name="vchType"></param>
        /// <returns></returns>
        public decimal GetYingShouReduceTotal(decimal total, string vchType)
        {
            decimal toTotal = 0;

            // This is the mirror of GetYingShouAddTotal. For any type but 28, a positive total
            // counts as a reduction: 200 gives 200 and -200 gives 0. For type 28 only a negative
            // total counts: -200 gives 200 and 200 gives 0. A zero total gives 0 for every type.
            if (int.Parse(vchType) != 28)
            {
                if (total > 0)
                {
                    toTotal = total;
                }
            }
            else
            {
                if (total < 0)
                {
                    toTotal = -total;
                }
            }
            return toTotal;
        }

        /// <summary>
        /// 核算应收款余额
        /// </summary>
        /// <param name="total"></param>
        /// <param name="vchtype"></param>
        /// <param name="atypeId"></param>
        /// <returns></returns>
        public decimal GetYingShouYueTotal(decimal total, string vchtype, string atypeId)
        {
            // A zero total stays 0 whatever the type or account. vchtype must parse as an int, or
            // int.Parse throws with no catch here.
            decimal toTotal = 0;
            //类型ID
            int type = int.Parse(vchtype);
            // For any type but 28 the sign is flipped: 200 gives -200 and -200 gives 200. For type
            // 28 the total keeps its sign: 200 gives 200 and -200 gives -200.
            if (type != 28)
            {
                if (total > 0)
                {
                    toTotal = -total;
                }
                else if (total < 0)
                {
                    toTotal = Math.Abs(total);
                }
            }
            else
            {
                if (total > 0)
                {
                    toTotal = Math.Abs(total);
                }
                else if (total < 0)
                {
                    toTotal = total;
                }
            }
            //预付定金
            if (atypeId == "0000100005" && type == 115)
            {
                // After the sign rule, three account and type pairs flip the result once more.
                // With atypeId "0000100005", type 115 and total 200, the first step gives -200 and
                // this step gives 200. For any other atypeId the parameter has no effect on the
                // result.
                toTotal = -toTotal;
            }
            else if (atypeId == "0000100005" && type == 116)
            {
                toTotal = -toTotal;
            }

            else if (atypeId == "000030000300002" && type == 93)
            {
                toTotal = -toTotal;
            }
            return toTotal;

        }
        #endregion

        /// <summary>
        /// 返回销售出库、退货单据实体数据
        /// </summary>
        /// <param name="vchcode"></param>
        /// <returns></returns>
        public List<HHBillReturnedSell> SelectBillGridReturnedSell(string vchcode, HHBillType vchType)
        {
            try
            {
                List<HHBillReturnedSell> result = new List<HHBillReturnedSell>();
                // vchType chooses which grid the DAL reads. Rows with an empty ptypeid are skipped
                // and produce no line.
                DataTable dt = DAL.SelectBillGrid(vchType, vchcode);
                if (dt.Rows.Count > 0)
                {
                    string puserCode = string.Empty;
                    foreach (DataRow dr in dt.Rows)
                    {
                        if (!string.IsNullOrEmpty(dr["ptypeid"].ToString()))
                        {
                            HHBillReturnedSell hbrs = new HHBillReturnedSell(dr);
                            // Each kept row costs one more DAL call for the product code. When
                            // that code is empty, the value set by the HHBillReturnedSell
                            // constructor stays in place. puserCode is reassigned on every row
                            // before the check, so no code carries over from the previous row.
                            puserCode = DAL.GetpuserCode(dr["ptypeid"].ToString());
                            if (!string.IsNullOrEmpty(puserCode))
                            {
                                hbrs.puserCode = puserCode;//赋值产品编号
                            }
                            result.Add(hbrs);
                        }
                    }
                }
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询表格数据(结算方式单据)
        /// </summary>
        /// <param name="vchcode"></param>
        /// <returns></returns>
        public List<HHBillIncomeGv2> SelectBillGridJie(string vchcode, string vchtype)
        {
            try
            {
                List<HHBillIncomeGv2> result = new List<HHBillIncomeGv2>();
                // The settlement grid is loaded by vchcode alone.
                DataTable dt = DAL.SelectBillGridJie(vchcode);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        HHBillIncomeGv2 hig = new HHBillIncomeGv2(dr);
                        // Each amount's sign is flipped before it is returned: 300 becomes -300
                        // and -300 becomes 300.
                        hig.Jietotal = -hig.Jietotal;
                        result.Add(hig);
                    }
                }
                return result;
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据经手人编码查询系统名称
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public string GetSbName(string typeid)
        {
            try
            {
                // Returns efullname from the first row, or "" when there is no row. GetErpDayBook
                // can therefore store the result directly without a null check.
                DataTable dt = DAL.GetSbName(typeid);
                if (dt.Rows.Count > 0)
                {
                    return dt.Rows[0]["efullname"].ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据业务员姓名返回ID
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public List<ListItem> GetEmployeeTypeIDByName(string[] name)
        {
            //组装查询字符串
            StringBuilder sb = new StringBuilder();
            // Each entry is cut at its first '|' and only the part before it is kept. Single
            // quotes are doubled so the value stays one quoted literal: entries "ab|01" and "c'd"
            // become 'ab','c''d'. A null array or a null entry throws here, and this method has no
            // catch.
            foreach (string entry in name)
            {
                sb.Append("'");
                sb.Append(entry.Split('|')[0].Replace("'", "''"));
                sb.Append("',");
            }
            // Only the trailing comma is removed. An empty array leaves an empty string, which is
            // still passed to the DAL.
            string nameList = sb.ToString().TrimEnd(new char[] { ',' });

            // Count and order follow the DAL rows, not the input. A name that matches no employee
            // is dropped, and a name matching several employees yields several items.
            DataTable result = DAL.SelectEmployees(nameList);
            List<ListItem> listitem = new List<ListItem>();
            foreach (DataRow dr in result.Rows)
            {
                listitem.Add(new ListItem
                {
                    Value = dr["etypeid"].ToString(),
                    Text = dr["efullname"].ToString()
                });
            }
            return listitem;
        }

        #region IERPDataQuery 成员（本账务系统不提供）

        /// <summary>
        /// This branch-filtered overload of the day book is not offered by this data source; use
        /// the three-argument GetErpDayBook.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Paging is not offered either. The three-argument overload returns every row at once with
        /// no total count.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Serial-number lists are not available from this data source, so any call throws.
        /// </summary>
        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
