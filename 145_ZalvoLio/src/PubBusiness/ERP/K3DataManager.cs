/*
 * Serves as the K3 implementation of the ERP query interface in the CRM business layer. Most
 * supported queries create a new K3ManagerDAL, make one DAL call and turn the returned DataTable
 * rows into model objects, one object per row. Members with no K3 behavior throw
 * NotSupportedException, so callers going through IERPDataQuery must expect that exception from
 * them. Most supported methods share one error rule: a CrmCustomException passes through
 * unchanged, while any other exception is logged with the unknown-error text and rethrown as a
 * ProgramException that carries only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using UILangBase = ZalvoLio.Common.Resources.UILang.Base;
using ZalvoLio.ERP.Model;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.ERP
{
    public class K3DataManager : CrmBllBase, IERPDataQuery
    {
        /// <summary>
        /// Passes the login user to CrmBllBase and sets up nothing else, so each method below
        /// stands alone and can be called in any order.
        /// </summary>
        public K3DataManager(LoginUserInfo user)
            : base(user)
        { }

        //往来单位类别
        public DataTable GetInterunitList()
        {
            try
            {
                // Builds the interunit category list in memory without touching K3: two fixed rows
                // with TypeId texts t_Organization and t_Supplier, labelled customer (客户) and
                // supplier (供应商), both under the same ParId.
                DataTable dt = new DataTable();
                dt.Columns.Add("TypeId", typeof(string));
                dt.Columns.Add("ParId", typeof(string));
                dt.Columns.Add("FullName", typeof(string));

                dt.Rows.Add(new object[] { "t_Organization", "00000", "客户" });
                dt.Rows.Add(new object[] { "t_Supplier", "00000", "供应商" });
                return dt;
            }
            catch (CrmCustomException)
            {
                // A business exception keeps its own type, so the caller sees the error exactly as
                // it was raised.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure is logged with its full text, including the stack trace, and
                // then replaced by a ProgramException that keeps only the message, so callers get
                // one exception type for unexpected errors.
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }

        }
        /// <summary>
        /// 获得ERP商品基本信息列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommodityList()
        {
            // Every call throws; K3 commodity lists are not served by this class, and the same
            // holds for each member below whose body is a single NotSupportedException.
            throw new NotSupportedException();
        }
        /// <summary>
        /// 获得ERP部门基本信息列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDepartmentList()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 获得ERP职员基本信息列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmployeeList()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 往来单位账簿
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Passes the interunit id and date range straight to the DAL with no paging or
                // branch filter; the overloads below, which take those extra arguments, throw
                // instead.
                return new K3ManagerDAL().SelectErpDayBook(btypeId, startDate, endDate);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 往来单位账簿
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="FzjgID">分支机构ID，为0则数据为全部数据，否则为分支机构相关的数据</param>
        /// <returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 往来单位账簿
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="page"></param>
        /// <param name="pageSize"></param>
        /// <param name="totalCount">查询条件下的总记录数</param>
        /// <returns></returns>
        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 往来单位对账单
        /// </summary>
        /// <param name="btypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="yingShouTotal">小于零的应收类型时的总金额（员工业绩提成处使用）</param>
        /// <returns></returns>
        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 获得ERP序列号的信息列表
        /// </summary>
        /// <param name="filter">条件过滤器</param>
        /// <returns></returns>
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.ERP.Model.SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 数据库验证
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            try
            {
                string ErrMsg;
                // IsRightDb reports both a flag and a message; a non-empty message takes
                // precedence and is raised as a plain Exception with that text, so the flag is
                // returned only when the DAL supplied no message.
                bool retFlag = new K3ManagerDAL().IsRightDb(out ErrMsg);
                if (!string.IsNullOrEmpty(ErrMsg))
                {
                    throw new Exception(ErrMsg);
                }
                return retFlag;
            }
            catch (Exception e)
            {
                // Unlike the other methods, failures here are neither logged nor wrapped in
                // ProgramException; whatever was caught goes back to the caller.
                throw e;
            }
        }

        //存储结构的查询
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.ERP.Model.ErpStockInfo> GetErpStock(string ErpStockNoOrName)
        {
            throw new NotSupportedException();
        }

        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.ERP.Model.ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 查询应收应付款单据
        /// </summary>
        /// <param name="name">名字可支持模糊查询</param>
        public ERPInterunitYsYfInfo QueyrInterunitArAp(string name)
        {
            // When the name matches neither a customer nor a supplier, this object is returned
            // without Name, TypeId or IsClient being set, so callers should inspect its fields
            // rather than test for null.
            ERPInterunitYsYfInfo info = new ERPInterunitYsYfInfo();
            K3ManagerDAL dal = new K3ManagerDAL();
            string tId;
            // Customers are checked first, and the supplier lookup runs only if that fails, so a
            // name found in both is reported as a customer with IsClient true. There is no
            // try/catch here, so DAL exceptions reach the caller unchanged.
            if (dal.IsExistsOrganization(name,out tId))
            {
                info.Name = name;
                info.TypeId = tId;
                info.IsClient = true;
            }
            else if (dal.IsExistsSupplier(name, out tId))
            {
                info.Name = name;
                info.TypeId = tId;
                info.IsClient = false;
            }
            return info;
        }
        /// <summary>
        /// erp员工销售收款信息
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="startdate">开始时间</param>
        /// <param name="enddate">结束时间</param>
        /// <param name="other">其他参数</param>
        /// <returns></returns>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] name, DateTime startdate, DateTime enddate, params object[] other)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// erp员工销售销售数据
        /// </summary>
        /// <param name="name">名字</param>
        /// <param name="startdate">开始时间</param>
        /// <param name="enddate">结束时间</param>
        /// <param name="other">其他参数</param>
        /// <returns></returns>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] name, DateTime startdate, DateTime enddate, params object[] other)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 往来单位
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspBtype GetInterunitInfo(string typeId)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 职工
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspEmployee GetEmployeeInfo(string typeId)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 部门
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspDepartment GetDepartmentInfo(string typeId)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 仓库
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspKtype GetStockInfo(string typeId)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 商品
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public GraspPtype GetProductInfo(string typeId)
        {
            throw new NotSupportedException();
        }

        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType)
        {
            throw new NotSupportedException();
        }

        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType)
        {
            throw new NotSupportedException();
        }

        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType)
        {
            throw new NotSupportedException();
        }

        public string GetInterunitTypeIdByName(string interunitName)
        {
            // Returns an empty string for every name, without any lookup.
            return "";
        }

        public List<K3BillIncome> SelectListBillIncome(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillIncome> kbList = new List<K3BillIncome>();
                // Rows are filtered after the query: a row whose FBilltype text equals 销售出库单 is
                // dropped, and a DBNull FBilltype turns into an empty string and is kept. For
                // example, rows typed A, 销售出库单 and B yield two K3BillIncome items.
                DataTable dt = new K3ManagerDAL().SelectListIncome(billNumberId, startDate, endDate);
                // With zero rows the guard skips the loop, and an empty list (never null) is
                // returned.
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        //去除销售出库单
                        if (dr["FBilltype"].ToString() != "销售出库单")
                        {
                            kbList.Add(new K3BillIncome(dr));
                        }
                    }
                }
                return kbList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public List<K3BillIncome> SelectListBillPayment(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillIncome> kbList = new List<K3BillIncome>();
                // Payment rows are mapped into K3BillIncome, the same type used for income rows,
                // and no bill type is filtered out, so each row the DAL returns becomes one item
                // in DAL order.
                DataTable dt = new K3ManagerDAL().SelectListPayment(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        kbList.Add(new K3BillIncome(dr));
                    }
                }
                return kbList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public List<K3BillSell> SelectListBillSell(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillSell> kbList = new List<K3BillSell>();
                // Each sales row becomes one K3BillSell, in the order the DAL returns them; an
                // empty table gives an empty list.
                DataTable dt = new K3ManagerDAL().SelectListSell(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        kbList.Add(new K3BillSell(dr));
                    }
                }
                return kbList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public List<K3BillPurchase> SelectListBillPurchase(string billNumberId, DateTime startDate, DateTime endDate)
        {
            try
            {
                List<K3BillPurchase> kbList = new List<K3BillPurchase>();
                // Each purchase row becomes one K3BillPurchase; no rows are filtered out, unlike
                // the income list.
                DataTable dt = new K3ManagerDAL().SelectListPurchase(billNumberId, startDate, endDate);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        kbList.Add(new K3BillPurchase(dr));
                    }
                }
                return kbList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public K3IncomeInfo SelectBillIncomeInfo(string billNumberId)
        {
            try
            {
                // Only the first row of the DAL result is used and any extra rows are ignored. An
                // empty result makes Rows[0] throw, and the generic catch logs that and rethrows
                // it as a ProgramException.
                K3IncomeInfo info = new K3IncomeInfo(new K3ManagerDAL().SelectBillIncomeInfo(billNumberId).Rows[0]);
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public K3PaymentInfo SelectBillPaymentInfo(string billNumberId)
        {
            try
            {
                // Same first-row rule as SelectBillIncomeInfo: an unknown bill number surfaces as
                // a ProgramException, not as null.
                K3PaymentInfo info = new K3PaymentInfo(new K3ManagerDAL().SelectBillPaymentInfo(billNumberId).Rows[0]);
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public K3SellInfo SelectBillSellInfo(string billNumberId)
        {
            try
            {
                // First row only; an empty result ends in a ProgramException through the generic
                // catch.
                K3SellInfo info = new K3SellInfo(new K3ManagerDAL().SelectBillSellInfo(billNumberId).Rows[0]);
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public K3PurchaseInfo SelectBillPurchaseInfo(string billNumberId)
        {
            try
            {
                // First row only; an empty result ends in a ProgramException through the generic
                // catch.
                K3PurchaseInfo info = new K3PurchaseInfo(new K3ManagerDAL().SelectBillPurchaseInfo(billNumberId).Rows[0]);
                return info;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public List<K3GridIncome> SelectListGridIncome(string billNumberId)
        {
            try
            {
                List<K3GridIncome> gridList = new List<K3GridIncome>();
                // Reads rows for a single bill number with no date range; each row becomes one
                // K3GridIncome, and a bill with no rows gives an empty list.
                DataTable dt = new K3ManagerDAL().SelectListGridIncome(billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        gridList.Add(new K3GridIncome(dr));
                    }
                }
                return gridList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        
        public List<K3GridPayment> SelectListGridPayment(string billNumberId)
        {
            try
            {
                List<K3GridPayment> gridList = new List<K3GridPayment>();
                // One K3GridPayment per row for the given bill number; an empty table gives an
                // empty list.
                DataTable dt = new K3ManagerDAL().SelectListGridPayment(billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        gridList.Add(new K3GridPayment(dr));
                    }
                }
                return gridList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public List<K3GridSell> SelectListGridSell(string billNumberId)
        {
            try
            {
                List<K3GridSell> gridList = new List<K3GridSell>();
                // One K3GridSell per row for the given bill number; an empty table gives an empty
                // list.
                DataTable dt = new K3ManagerDAL().SelectListGridSell(billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        gridList.Add(new K3GridSell(dr));
                    }
                }
                return gridList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        
        public List<K3GridPurchase> SelectListGridPurchase(string billNumberId)
        {
            try
            {
                List<K3GridPurchase> gridList = new List<K3GridPurchase>();
                // One K3GridPurchase per row for the given bill number; an empty table gives an
                // empty list.
                DataTable dt = new K3ManagerDAL().SelectListGridPurchase(billNumberId);
                if (dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        gridList.Add(new K3GridPurchase(dr));
                    }
                }
                return gridList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取单据类型
        /// </summary>
        /// <returns></returns>
        public List<GraspVchType> SelectListVchType()
        {
            try
            {
                List<GraspVchType> vchList = new List<GraspVchType>();
                // There is no row-count guard here; a foreach over an empty table simply leaves
                // the list empty, so the result is the same as in the methods above.
                DataTable dt = new K3ManagerDAL().SelectListVchType();
                foreach (DataRow dr in dt.Rows)
                {
                    vchList.Add(new GraspVchType(dr));
                }
                return vchList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILangBase.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }

}
