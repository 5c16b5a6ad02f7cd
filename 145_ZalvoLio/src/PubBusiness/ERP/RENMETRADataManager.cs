/*
 * Turns rows from an accounting database into CRM model objects, lists and raw tables, using one
 * data-access object built per instance. Lookups for business units, employees, departments, stock
 * and products wrap the first matching row, or return an empty model when nothing matches. The
 * income, sell and purchase bill readers call those lookups to fill in display names beside the
 * IDs. The employee receipt and sales totals first turn names into type IDs with
 * GetEmployeeTypeIDByName, then filter one shared result table per ID. Some interface members
 * throw NotSupportedException, and the stock queries return a list together with a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Common.Exception;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.ERP.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// Reads the accounting database for the CRM through RENMETRAManagerDAL. Most methods log
    /// unexpected errors and rethrow them as ProgramException with the message only, while
    /// CrmCustomException passes through unchanged.
    /// </summary>
    public class RENMETRADataManager : CrmBllBase, IERPDataQuery
    {
        /// <summary>
        /// Built once in the constructor and used by every query method; no method of this class
        /// assigns it again.
        /// </summary>
        private RENMETRAManagerDAL DAL;

        /// <summary>
        /// The login user goes only to CrmBllBase; no user value is passed to the data-access
        /// object or to any of its query calls.
        /// </summary>
        public RENMETRADataManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new RENMETRAManagerDAL();
        }

        #region 往来单位
        /// <summary>
        /// 获取往来单位
        /// </summary>
        public DataTable GetInterunitList()
        {
            try
            {
                // The table goes back unchanged, so callers depend directly on the column names
                // that the data-access query produces.
                return DAL.SelectListByInterunit();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                // The log entry joins the localized unknown-error text with the exception's
                // ToString output, which includes its type and stack trace. The other catch blocks
                // in this class follow the same pattern.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 商品列表
        /// <summary>
        /// 获取商品列表
        /// </summary>
        public DataTable GetCommodityList()
        {
            try
            {
                return DAL.SelectListByCommodity();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 往来单位应收应付
        /// <summary>
        /// 往来单位应收应付
        /// </summary>
        public ZalvoLio.ERP.Model.ERPInterunitYsYfInfo QueyrInterunitArAp(string interunitName)
        {
            try
            {
                // Starts from a default-constructed result, so a business unit with no matching
                // row still gets a non-null object rather than null.
                ZalvoLio.ERP.Model.ERPInterunitYsYfInfo info = new ZalvoLio.ERP.Model.ERPInterunitYsYfInfo();

                DataTable table = this.DAL.SelectYsYfInfo(interunitName);

                // When several rows come back, only the first is used and the rest are ignored.
                if (table.Rows.Count > 0)
                {
                    info = new ZalvoLio.ERP.Model.ERPInterunitYsYfInfo(table.Rows[0]);
                }

                return info;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 资金查询
        /// <summary>
        /// Has no try/catch, so data-access and conversion errors reach the caller as thrown,
        /// without logging or wrapping. The sales table is fetched once for the whole date range,
        /// and each resolved employee then filters that same table.
        /// </summary>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            // The names go through GetEmployeeTypeIDByName, so anything after a '|' in a name is
            // dropped. Names with no matching employee row produce no entry at all.
            List<ListItem> itemList = GetEmployeeTypeIDByName(names);

            // An empty string is passed as the third argument, and any extra arguments go to the
            // data-access call unchanged.
            DataTable table = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);

            List<PayGatheringTotalInfo> array = new List<PayGatheringTotalInfo>();

            foreach (ListItem item in itemList)
            {
                // Each employee gets a fresh DataView over the shared table, so one employee's
                // filter never affects the next.
                DataView view = new DataView(table);

                // The type ID is placed between single quotes and compared as a string against the
                // etypeid column.
                view.RowFilter = "etypeid = '" + item.Value + "'";

                // Only the first filtered row's gathertotal is read. Employees with no rows in the
                // period are left out instead of being listed with zero. A DBNull gathertotal
                // makes Convert.ToDecimal throw.
                if (view.ToTable() != null && view.ToTable().Rows.Count > 0)
                {
                    // Entries follow the row order returned by SelectEmployees, which may differ
                    // from the order of the names passed in.
                    array.Add(new PayGatheringTotalInfo()
                    {
                        Gathering = Convert.ToDecimal(view.ToTable().Rows[0]["gathertotal"]),
                        Name = item.Text
                    });
                }
            }


            return array;
        }

        #endregion

        #region 销售情况查询
        /// <summary>
        /// Has the same flow as QueryEmployeePayGathering and uses the same sales query. The only
        /// difference is that it reads the saletotal column into Money instead of gathertotal into
        /// Gathering. It also has no try/catch.
        /// </summary>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] names, DateTime startdate, DateTime enddate, params object[] other)
        {
            List<ListItem> itemList = GetEmployeeTypeIDByName(names);

            DataTable table = DAL.SelectEmployeeSale(startdate, enddate, string.Empty, other);

            List<SaleInfo> array = new List<SaleInfo>();

            foreach (ListItem item in itemList)
            {
                DataView view = new DataView(table);

                view.RowFilter = "etypeid = '" + item.Value + "'";

                // Only the first matching row's saletotal is used, and employees with no rows are
                // omitted from the result.
                if (view.ToTable() != null && view.ToTable().Rows.Count > 0)
                {
                    array.Add(new SaleInfo()
                    {
                        Money = Convert.ToDecimal(view.ToTable().Rows[0]["saletotal"]),
                        Name = item.Text
                    });
                }
            }


            return array;
        }
        #endregion

        #region 部门列表

        #region IERPDataQuery 成员
        /// <summary>
        /// 获取部门列表
        /// </summary>
        public DataTable GetDepartmentList()
        {
            try
            {
                // Passes the department table straight through with no mapping.
                return DAL.SelectListByDepartment();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #endregion

        #region 员工列表

        #region IERPDataQuery 成员
        /// <summary>
        /// 获取员工列表
        /// </summary>
        public DataTable GetEmployeeList()
        {
            try
            {
                // Passes the employee table straight through with no mapping.
                return DAL.SelectListByEmployee();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #endregion

        #region 往来单位对账

        #region IERPDataQuery 成员

        /// <summary>
        /// 往来单位对账
        /// </summary>
        /// <param name="btypeId">往来单位编号</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">截至日期</param>
        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            try
            {
                // Returns the statement rows and derives the receivable figure from them. The out
                // value is assigned on every path that does not throw, as C# requires.
                DataTable table = DAL.SelectErpVerificationOfAccount(btypeId, startDate, endDate);

                // The opening balance is taken only when the first row's comment exactly matches
                // the fixed marker text; any other first row gives zero. A null or empty table
                // also gives zero, and a null table is returned as null.
                if (table != null && table.Rows.Count > 0 && table.Rows[0]["comment"].ToString() == "上期结存")
                {
                    // For example, a marker first row with balance "1200.50" gives 1200.50, and a
                    // marker row with a blank balance gives 0. The non-blank text is parsed with
                    // the current culture's number format.
                    yingShouTotal = !string.IsNullOrWhiteSpace(table.Rows[0]["balance"].ToString())
                                  ? Convert.ToDecimal(table.Rows[0]["balance"].ToString())
                                  : 0;
                }
                else
                {
                    yingShouTotal = 0;
                }

                return table;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #endregion

        #region 往来对账单

        #region IERPDataQuery 成员

        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Passes the date-ranged statement table straight through from the data-access
                // call.
                return DAL.SelectErpDayBook(btypeId, startDate, endDate);
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #endregion

        #region 往来对账单（含客户汇总查询）

        #region IERPDataQuery 成员

        /// <summary>
        /// Throws straight away for this data source, so callers going through IERPDataQuery must
        /// use the three-argument overload.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IERPDataQuery 成员


        /// <summary>
        /// Throws straight away, so the paged form with a total count is not available here.
        /// </summary>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            throw new NotSupportedException();
        }

        #endregion

        #endregion

        #region 单据信息 - EP使用

        #region 往来单位信息与单据绑定

        /// <summary>
        /// Never returns null: an unknown ID gives an empty GraspBtype. The bill readers rely on
        /// this when they read BName straight off the result.
        /// </summary>
        public GraspBtype GetInterunitInfo(string typeId)
        {
            try
            {
                DataTable table = DAL.SelectInterunitInfo(typeId);

                if (table.Rows.Count > 0)
                {
                    return new GraspBtype(table.Rows[0]);
                }

                return new GraspBtype();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 员工信息与单据绑定

        /// <summary>
        /// Returns the first matching employee or an empty GraspEmployee, so EFullName can be read
        /// without a null check.
        /// </summary>
        public GraspEmployee GetEmployeeInfo(string typeId)
        {
            try
            {
                DataTable table = DAL.SelectEmployeeInfo(typeId);

                if (table.Rows.Count > 0)
                {
                    return new GraspEmployee(table.Rows[0]);
                }

                return new GraspEmployee();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 部门信息与单据绑定

        /// <summary>
        /// Returns the first matching department or an empty GraspDepartment when the ID has no
        /// row.
        /// </summary>
        public GraspDepartment GetDepartmentInfo(string typeId)
        {
            try
            {
                DataTable table = DAL.SelectDepartmentInfo(typeId);

                if (table.Rows.Count > 0)
                {
                    return new GraspDepartment(table.Rows[0]);
                }

                return new GraspDepartment();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 仓库信息与单据绑定

        /// <summary>
        /// Returns the first matching warehouse or an empty GraspKtype. SelectBillGridSell also
        /// uses this to fill in stock names that are blank.
        /// </summary>
        public GraspKtype GetStockInfo(string typeId)
        {
            try
            {
                DataTable table = DAL.SelectStockInfo(typeId);

                if (table.Rows.Count > 0)
                {
                    return new GraspKtype(table.Rows[0]);
                }

                return new GraspKtype();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 产品信息与单据绑定

        /// <summary>
        /// Returns the first matching product or an empty GraspPtype. SelectBillGridSell uses it to
        /// fill in product names.
        /// </summary>
        public GraspPtype GetProductInfo(string typeId)
        {
            try
            {
                DataTable table = DAL.SelectProductInfo(typeId);

                if (table.Rows.Count > 0)
                {
                    return new GraspPtype(table.Rows[0]);
                }

                return new GraspPtype();
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 收退款单

        /// <summary>
        /// Returns null when the bill number has no header row. Otherwise the bill is built from
        /// the first header row, three name lookups and the grid rows. Each lookup is a separate
        /// query, so one bill costs up to five data-access calls.
        /// </summary>
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType)
        {
            try
            {
                DataTable table = DAL.SelectBillInfo(billNumber);

                if (table.Rows.Count > 0)
                {
                    IncomeOrPaymentBillInfo bill = new IncomeOrPaymentBillInfo();

                    // DATE is parsed from its string form, so a DBNull date, which becomes an
                    // empty string, makes Convert.ToDateTime throw.
                    bill.BillDate = Convert.ToDateTime(table.Rows[0]["DATE"].ToString());
                    bill.BillCode = table.Rows[0]["NUMBER"].ToString();
                    // Branch fields are always set to empty strings for this data source.
                    bill.BranchTypeId = "";
                    bill.BranchName = "";
                    bill.BTypeId = table.Rows[0]["btypeid"].ToString();
                    bill.HandlerTypeID = table.Rows[0]["etypeid"].ToString();
                    bill.DTypeId = table.Rows[0]["projectid"].ToString();
                    bill.Summary = table.Rows[0]["summary"].ToString();
                    bill.Items = new List<IncomeOrPaymentItem>() ;

                    // The lookups follow the header reads because they need the IDs taken from
                    // those columns. A lookup error is wrapped as ProgramException inside the
                    // lookup, then caught and logged again here.
                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;

                    // Only an exact match with Income gives the receipt title; every other value,
                    // including unexpected ones, gets the payment title.
                    bill.BillTypeName = billType == (int)CMBillType.Income ? "收款单" : "付款单";

                    // The integer bill type is cast to CMBillType by its numeric value, so it must
                    // match that enum's numbering for the right grid to load.
                    DataTable itemTable = DAL.SelectBillGrid((CMBillType)billType, billNumber);

                    if (itemTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemTable.Rows)
                        {
                            // Only rows whose usedType text is exactly "1" become items; blank or
                            // other values are skipped.
                            if (row["usedType"].ToString() == "1")
                            {
                                IncomeOrPaymentItem item = new IncomeOrPaymentItem();

                                item.AUserCode = row["ausercode"].ToString();
                                item.AFullName = row["afullname"].ToString();

                                // Unlike the sell and purchase readers, total has no blank check,
                                // so an empty total makes Convert.ToDecimal throw and the whole
                                // bill fails.
                                item.Price = Convert.ToDecimal(row["total"].ToString());

                                item.Note = row["comment"].ToString();

                                bill.Items.Add(item);
                            }
                        }
                    }

                    return bill;
                }

                return null;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 销售出库

        /// <summary>
        /// Follows the same steps as GetIncomeOrPaymentBill, and also reads the warehouse ID and
        /// name. Returns null when no header row exists.
        /// </summary>
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType)
        {
            try
            {
                DataTable table = DAL.SelectBillInfo(billNumber);

                if (table.Rows.Count > 0)
                {
                    SellOrReturnedSellBillInfo bill = new SellOrReturnedSellBillInfo();

                    bill.BillDate = Convert.ToDateTime(table.Rows[0]["DATE"].ToString());
                    bill.BillCode = table.Rows[0]["NUMBER"].ToString();
                    bill.BranchTypeId = "";
                    bill.BranchName = "";
                    bill.BTypeId = table.Rows[0]["btypeid"].ToString();
                    bill.HandlerTypeID = table.Rows[0]["etypeid"].ToString();
                    bill.DTypeId = table.Rows[0]["projectid"].ToString();
                    bill.KTypeId = table.Rows[0]["ktypeid"].ToString();
                    bill.Summary = table.Rows[0]["summary"].ToString();
                    bill.Items = new List<SellOrReturnedSellBillInfoItem>();

                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    // The warehouse lookup returns an empty model for an unknown ID, so KFullName
                    // is read without a null check.
                    bill.KName = GetStockInfo(bill.KTypeId).KFullName;

                    // Only an exact match with Sell gives the sales-out title; any other value
                    // gets the sales-return title.
                    bill.BillTypeName = billType == (int)CMBillType.Sell ? "销售出库单" : "销售退货单";

                    DataTable itemTable = DAL.SelectBillGrid((CMBillType)billType, billNumber);

                    if (itemTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemTable.Rows)
                        {
                            if (row["usedType"].ToString() == "1")
                            {
                                SellOrReturnedSellBillInfoItem item = new SellOrReturnedSellBillInfoItem();

                                item.PCode = row["pusercode"].ToString();
                                item.PName = row["pfullName"].ToString();
                                item.Standard = row["Standard"].ToString();
                                item.Type = row["Type"].ToString();
                                item.KCode = row["kusercode"].ToString();
                                item.KName = row["kfullName"].ToString();
                                item.UnitName = row["Unit1"].ToString();

                                // Blank numeric text becomes 0 instead of a parse error. For
                                // example, qty "5" with a blank price gives Qty 5 and Price 0.
                                item.Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0;
                                item.Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0;
                                item.Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0;
                                // Discount alone defaults to 1 when blank, while every other
                                // numeric column defaults to 0.
                                item.Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1;
                                item.DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0;
                                item.DiscountTotal = !string.IsNullOrWhiteSpace(row["DiscountTotal"].ToString()) ? Convert.ToDecimal(row["DiscountTotal"].ToString()) : 0;
                                item.Tax = !string.IsNullOrWhiteSpace(row["Tax"].ToString()) ? Convert.ToDecimal(row["Tax"].ToString()) : 0;
                                item.Taxprice = !string.IsNullOrWhiteSpace(row["Taxprice"].ToString()) ? Convert.ToDecimal(row["Taxprice"].ToString()) : 0;
                                item.Taxtotal = !string.IsNullOrWhiteSpace(row["Taxtotal"].ToString()) ? Convert.ToDecimal(row["Taxtotal"].ToString()) : 0;

                                item.Note = row["comment"].ToString();

                                bill.Items.Add(item);
                            }
                        }
                    }

                    return bill;
                }

                return null;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 进货入库

        /// <summary>
        /// Mirrors GetSellOrReturnedSellBill with purchase item types, reading the same header and
        /// grid columns.
        /// </summary>
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType)
        {
            try
            {
                DataTable table = DAL.SelectBillInfo(billNumber);

                if (table.Rows.Count > 0)
                {
                    PurchaseORReturnedPurchaseBillInfo bill = new PurchaseORReturnedPurchaseBillInfo();

                    bill.BillDate = Convert.ToDateTime(table.Rows[0]["DATE"].ToString());
                    bill.BillCode = table.Rows[0]["NUMBER"].ToString();
                    bill.BranchTypeId = "";
                    bill.BranchName = "";
                    bill.BTypeId = table.Rows[0]["btypeid"].ToString();
                    bill.HandlerTypeID = table.Rows[0]["etypeid"].ToString();
                    bill.DTypeId = table.Rows[0]["projectid"].ToString();
                    bill.KTypeId = table.Rows[0]["ktypeid"].ToString();
                    bill.Summary = table.Rows[0]["summary"].ToString();
                    bill.Items = new List<PurchaseORReturnedPurchaseBillInfoItem>();

                    bill.BName = GetInterunitInfo(bill.BTypeId).BName;
                    bill.HandlerName = GetEmployeeInfo(bill.HandlerTypeID).EFullName;
                    bill.DName = GetDepartmentInfo(bill.DTypeId).DFullName;
                    bill.KName = GetStockInfo(bill.KTypeId).KFullName;

                    // Only an exact match with Purchase gives the purchase title; any other value
                    // gets the purchase-return title.
                    bill.BillTypeName = billType == (int)CMBillType.Purchase ? "进货单" : "进货退货单";

                    DataTable itemTable = DAL.SelectBillGrid((CMBillType)billType, billNumber);

                    if (itemTable.Rows.Count > 0)
                    {
                        foreach (DataRow row in itemTable.Rows)
                        {
                            if (row["usedType"].ToString() == "1")
                            {
                                PurchaseORReturnedPurchaseBillInfoItem item = new PurchaseORReturnedPurchaseBillInfoItem();

                                item.PCode = row["pusercode"].ToString();
                                item.PName = row["pfullName"].ToString();
                                item.Standard = row["Standard"].ToString();
                                item.Type = row["Type"].ToString();
                                item.KCode = row["kusercode"].ToString();
                                item.KName = row["kfullName"].ToString();
                                item.UnitName = row["Unit1"].ToString();

                                item.Qty = !string.IsNullOrWhiteSpace(row["qty"].ToString()) ? Convert.ToDecimal(row["qty"].ToString()) : 0;
                                item.Price = !string.IsNullOrWhiteSpace(row["price"].ToString()) ? Convert.ToDecimal(row["price"].ToString()) : 0;
                                item.Total = !string.IsNullOrWhiteSpace(row["Total"].ToString()) ? Convert.ToDecimal(row["Total"].ToString()) : 0;
                                // As in the sell reader, Discount defaults to 1 and the other
                                // numeric columns default to 0 when blank.
                                item.Discount = !string.IsNullOrWhiteSpace(row["Discount"].ToString()) ? Convert.ToDecimal(row["Discount"].ToString()) : 1;
                                item.DiscountPrice = !string.IsNullOrWhiteSpace(row["DiscountPrice"].ToString()) ? Convert.ToDecimal(row["DiscountPrice"].ToString()) : 0;
                                item.DiscountTotal = !string.IsNullOrWhiteSpace(row["DiscountTotal"].ToString()) ? Convert.ToDecimal(row["DiscountTotal"].ToString()) : 0;
                                item.Tax = !string.IsNullOrWhiteSpace(row["Tax"].ToString()) ? Convert.ToDecimal(row["Tax"].ToString()) : 0;
                                item.Taxprice = !string.IsNullOrWhiteSpace(row["Taxprice"].ToString()) ? Convert.ToDecimal(row["Taxprice"].ToString()) : 0;
                                item.Taxtotal = !string.IsNullOrWhiteSpace(row["Taxtotal"].ToString()) ? Convert.ToDecimal(row["Taxtotal"].ToString()) : 0;

                                item.Note = row["comment"].ToString();

                                bill.Items.Add(item);
                            }
                        }
                    }

                    return bill;
                }

                return null;
            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #endregion

        #region 往来单位查询

        /// <summary>
        /// Has no try/catch, so data-access errors reach the caller unwrapped and unlogged.
        /// </summary>
        public string GetInterunitTypeIdByName(string interunitName)
        {
            return DAL.SelectTypeIdByName(interunitName);
        }

        #endregion

        #region 收入单

        #region 收入单据信息

        /// <summary>
        /// 收入单据信息
        /// </summary>
        public RENMETRABillInfo SelectBillInfo(string billNumberId)
        {
            try
            {

                // Reads Rows[0] with no row check. An unknown bill number therefore throws inside
                // the try and reaches the caller as ProgramException, rather than as the null that
                // the Get…Bill readers return.
                return new RENMETRABillInfo(DAL.SelectBillInfo(billNumberId).Rows[0]);

            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 收入单据列表
        /// <summary>
        /// 收入单据列表
        /// </summary>
        public List<RENMETRAPaymentBill> SelectBillGridIncome(CMBillType billType, string billNumberId)
        {
            // Keeps grid rows whose usedType is non-blank, unlike the bill readers, which need it
            // to be exactly "1".
            try
            {
                List<RENMETRAPaymentBill> array = new List<RENMETRAPaymentBill>();

                DataTable table = DAL.SelectBillGrid(billType, billNumberId);

                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // Both branches add the same object, so Payment and Income behave the same
                        // way. Any other bill type still runs the grid query but returns an empty
                        // list.
                        if (!string.IsNullOrWhiteSpace(row["usedType"].ToString())
                            && billType == CMBillType.Payment)
                        {
                            array.Add(new RENMETRAPaymentBill(row));
                        }
                        else if (!string.IsNullOrWhiteSpace(row["usedType"].ToString())
                            && billType == CMBillType.Income)
                        {
                            array.Add(new RENMETRAPaymentBill(row));
                        }

                    }
                }

                return array;

            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }



        #endregion

        #region 单据类型查询
        /// <summary>
        /// 获取单据类型
        /// </summary>
        public List<GraspVchType> SelectListVchType()
        {
            // Maps every row of the voucher-type table in order; an empty table gives an empty
            // list, not null.
            try
            {
                List<GraspVchType> array = new List<GraspVchType>();

                DataTable table = DAL.SelectListVchType();

                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        array.Add(new GraspVchType(row));
                    }
                }

                return array;

            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 销售单据列表
        /// </summary>
        public List<RENMETRABillSell> SelectBillGridSell(CMBillType billType, string billNumberId)
        {
            // Adds every grid row, enriching it first. A row is filled in only when its stock name
            // is blank but its stock ID is present.
            try
            {
                List<RENMETRABillSell> array = new List<RENMETRABillSell>();

                DataTable table = DAL.SelectBillGrid(billType, billNumberId);

                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        RENMETRABillSell item = new RENMETRABillSell(row);

                        if (string.IsNullOrWhiteSpace(item.Kfullname) && !string.IsNullOrWhiteSpace(item.KtypeId))
                        {
                            GraspKtype stockInfo = GetStockInfo(item.KtypeId);

                            // Names are copied only when the lookup's KTypeId is non-blank. This
                            // keeps the row's own blank values when the stock ID has no match.
                            if (!string.IsNullOrWhiteSpace(stockInfo.KTypeId))
                            {
                                item.Kfullname = stockInfo.KFullName;

                                item.Kusercode = stockInfo.KUserCode;
                            }

                            // The product lookup sits inside the stock-name check. A row that
                            // already has a stock name keeps its product fields as they are, even
                            // if they are blank.
                            GraspPtype ptypeInfo = GetProductInfo(item.PtypeId);

                            if (!string.IsNullOrWhiteSpace(ptypeInfo.PTypeId))
                            {
                                item.Pfullname = ptypeInfo.PFullName;

                                item.Pusercode = ptypeInfo.PUserCode;
                            }
                        }

                        array.Add(item);
                    }
                }

                return array;

            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        #endregion

        #region 收入单据借支信息列表
        /// <summary>
        /// 借支信息列表
        /// </summary>
        public List<RENMETRABillJie> SelectBillGridJie(string billNumber, CMBillType billtype)
        {
            try
            {
                List<RENMETRABillJie> array = new List<RENMETRABillJie>();

                DataTable table;

                // Income bills use one query and every other bill type uses the other.
                if (billtype == CMBillType.Income)
                {
                    table = DAL.SelectBillGridJieIncome(billNumber);
                }
                else
                {
                    table = DAL.SelectBillGridJie(billNumber);
                }
              



                if (table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        // The enum cast converts by numeric value, so the CMBillType number is
                        // read as a RENMETRABillType.
                        array.Add(new RENMETRABillJie(row, (RENMETRABillType)billtype));
                    }
                }

                return array;

            }
            catch (CrmCustomException e) { throw e; }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #endregion

        #region 员工类型顺序保持不变

        /// <summary>
        /// Builds a quoted, comma-separated name list for SelectEmployees. For example, ["Li|1001",
        /// "O'Neil"] becomes 'Li','O''Neil'. A null element makes Split throw, and there is no
        /// try/catch here.
        /// </summary>
        public List<ListItem> GetEmployeeTypeIDByName(string[] name)
        {
            StringBuilder builder = new StringBuilder();

            foreach (string item in name)
            {
                builder.Append("'");

                // Keeps only the text before the first '|' and doubles any single quote inside it.
                builder.Append(item.Split('|')[0].Replace("'", "''"));

                builder.Append("',");
            }

            // Drops the trailing comma; an empty input array leaves nameList as an empty string.
            string nameList = builder.ToString().TrimEnd(',');

            List<ListItem> itemList = new List<ListItem>();

            // Each returned employee row becomes one item, with typeid as Value and fullname as
            // Text, in the order the rows come back.
            foreach (DataRow row in DAL.SelectEmployees(nameList).Rows)
            {
                itemList.Add(new ListItem()
                {
                    Value = row["typeid"].ToString(),
                    Text = row["fullname"].ToString()
                });
            }

            return itemList;
        }

        #endregion

        #region 产品查询
        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region 判断数据库能否请求使用ERP插件

        /// <summary>
        ///  判断数据库能否请求使用ERP插件
        /// </summary>
        public bool ProductVerIsOK()
        {
            // Returns true or throws; it never returns false. The error text from IsRightDb
            // becomes the exception message, which is neither logged nor turned into a
            // ProgramException.
            try
            {
                string error;

                bool verIsOK = DAL.IsRightDb(out error);

                if (! verIsOK)
                {
                    throw new Exception(error);
                }

                return verIsOK;
            }
            catch (Exception e)
            {

                throw e;
            }
        }

        #endregion

        #region 仓库查询

        public ListAndTotalCount<ErpStockInfo> GetErpStock(string erpStockNoOrName)
        {
            DataTable table = DAL.SelectErpStock(erpStockNoOrName);

            // Starts with an empty list and a zero count, so a search with no rows returns an
            // empty result rather than null.
            ListAndTotalCount<ErpStockInfo> data = new ListAndTotalCount<ErpStockInfo>()
            {
                TotalCount = 0,
                List = new List<ErpStockInfo>()
            };

            if (table.Rows.Count > 0)
            {
                for (int i = 0; i < table.Rows.Count; i++)
                {
                    data.List.Add(new ErpStockInfo()
                    {
                        TypeId = table.Rows[i]["typeId"].ToString(),
                        Name = table.Rows[i]["FullName"].ToString()
                    });
                }

                // The count is the number of rows listed; this query has no paging.
                data.TotalCount = data.List.Count;
            }

            return data;
        }

        #endregion

        #region 仓库商品查询

        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // Expects a DataSet whose first table holds the goods rows and whose second holds a
            // RecordCount row.
            DataSet ds = DAL.SelectErpStockGoods(stockTypeId, productNoOrName, pageIndex, pageSize);

            ListAndTotalCount<ErpStockGoodsInfo> data = new ListAndTotalCount<ErpStockGoodsInfo>()
            {
                TotalCount = 0,
                List = new List<ErpStockGoodsInfo>()
            };

            // A null or empty DataSet returns the empty result with TotalCount 0.
            if (ds != null && ds.Tables != null && ds.Tables.Count > 0)
            {
                DataTable goodsTable = ds.Tables[0];

                if (goodsTable.Rows.Count > 0)
                {
                    for (int i = 0; i < goodsTable.Rows.Count; i++)
                    {
                        data.List.Add(new ErpStockGoodsInfo()
                        {
                            ProductTypeId = goodsTable.Rows[i]["ptypeid"].ToString(),
                            ProductName = goodsTable.Rows[i]["pname"].ToString(),
                            StockTypeId = goodsTable.Rows[i]["Ktypeid"].ToString(),
                            StockName = goodsTable.Rows[i]["Kname"].ToString(),
                            GoodsQty = Convert.ToDecimal(goodsTable.Rows[i]["Qty"])
                        });
                    }
                }

                // The second table is read whenever at least one table exists, so a DataSet with
                // only the goods table throws here.
                DataTable countTable = ds.Tables[1];

                if (countTable.Rows.Count > 0)
                {
                    // TotalCount comes from RecordCount, not from the list, so the two can differ.
                    // For example, 20 listed goods with a RecordCount of 57 give a TotalCount of
                    // 57.
                    data.TotalCount = Convert.ToInt32(countTable.Rows[0]["RecordCount"]);
                }
                else
                {
                    data.TotalCount = 0;
                }
            }

            return data;
        }

        #endregion
    }
}
