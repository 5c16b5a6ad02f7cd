/*
 * Serves the ERP query interface from a U6 database and keeps no state, creating a new
 * U6DataManagerDAL inside each method that needs one. Customer classes and product classes are
 * copied into a TypeId/ParId/FullName table shaped as a parent/child tree. Any message from the
 * DAL's version check becomes an exception. Members beyond those also found on QP3SDataManager
 * resolve a unit name to a customer or vendor code and return opening balances, a sales invoice
 * list and invoice details.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.ERP.Model;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.PubBusiness.ERP
{
    /// <summary>
    /// U6数据管理
    /// </summary>
    public class U6DataManager : CrmBllBase, IERPDataQuery
    {

        #region 构造函数
        /// <summary>
        /// The constructor only passes the user to the base class, which supplies the Logger; there
        /// are no fields to set up.
        /// </summary>
        public U6DataManager(LoginUserInfo user)
            : base(user)
        {
        }
        #endregion

        #region 接口
        /// <summary>
        /// 往来单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunitList()
        {
            try
            {
                // All three columns are strings, so codes and names from the DAL are stored as
                // text whatever their source types.
                DataTable dataSource = new DataTable();
                dataSource.Columns.Add("TypeId", typeof(string));
                dataSource.Columns.Add("ParId", typeof(string));
                dataSource.Columns.Add("FullName", typeof(string));
                U6DataManagerDAL dal = new U6DataManagerDAL();
                DataSet ds = dal.GetCustomerClass();
                // A root "customer" row with parent "00000" is added before any class, so every
                // customer class hangs beneath it even when the DAL returns none.
                dataSource.Rows.Add("customer", "00000", "客户");
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Class codes get a "C_" prefix, so class 01 becomes "C_01" under "customer";
                    // anything mapping these IDs back to U6 has to strip the prefix.
                    dataSource.Rows.Add("C_" + dr["CCCcode"], "customer", dr["ccCName"]);
                }
                return dataSource;
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message);
            }
        }

        /// <summary>
        /// 商品类别
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommodityList()
        {
            try
            {
                DataTable dataSource = new DataTable();
                dataSource.Columns.Add("TypeId", typeof(string));
                dataSource.Columns.Add("ParId", typeof(string));
                dataSource.Columns.Add("FullName", typeof(string));
                U6DataManagerDAL dal = new U6DataManagerDAL();
                DataTable dt = dal.GetProductClass();
                foreach (DataRow dr in dt.Rows)
                {
                    // Every product class is attached directly to "00000", with no added root row,
                    // so the result is a flat one-level list.
                    dataSource.Rows.Add(dr["cInvCCode"], "00000", dr["cInvCName"]);
                }
                return dataSource;
            }
            catch (CrmCustomException e)
            {
                throw e;
            }
            catch (Exception err)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, err));
                throw new ProgramException(err.Message);
            }
        }

        /// <summary>
        /// 部门列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetDepartmentList()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 员工列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetEmployeeList()
        {
            throw new NotSupportedException();
        }

        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate)
        {
            throw new NotSupportedException();
        }

        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, string FzjgID, int pageIndex)
        {
            throw new NotSupportedException();
        }

        public DataTable GetErpDayBook(string btypeId, DateTime startDate, DateTime endDate, int page, int pageSize, out int totalCount)
        {
            throw new NotSupportedException();
        }

        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            throw new NotSupportedException();
        }

        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 版本是否匹配
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            try
            {
                string errMsg;
                U6DataManagerDAL dal = new U6DataManagerDAL();
                bool isOK = dal.IsRightDb(out errMsg);
                // The version check fails on any non-empty message, even when isOK is true; the
                // boolean is returned only when the DAL leaves errMsg empty.
                if (!string.IsNullOrEmpty(errMsg))
                {
                    throw new Exception(errMsg);
                }
                return isOK;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public ListAndTotalCount<ErpStockInfo> GetErpStock(string ErpStockNoOrName)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// 取得ERP库存产品列表
        /// </summary>
        /// <param name="stockTypeId">仓库/门店编号</param>
        /// <param name="productNoOrName">关键字</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 往来账查询
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ERPInterunitYsYfInfo QueyrInterunitArAp(string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 查询收款情况
        /// </summary>
        /// <param name="name">往来单位</param>
        /// <param name="startdate">开始时间</param>
        /// <param name="enddate">结束时间</param>
        /// <param name="other">备用字段</param>
        /// <returns></returns>
        public List<PayGatheringTotalInfo> QueryEmployeePayGathering(string[] name, DateTime startdate, DateTime enddate, params object[] other)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 查询员工销售情况
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startdate"></param>
        /// <param name="enddate"></param>
        /// <param name="other"></param>
        /// <returns></returns>
        public List<SaleInfo> QueryEmployeeSaleInfo(string[] name, DateTime startdate, DateTime enddate, params object[] other)
        {
            throw new NotSupportedException();
        }
        public GraspBtype GetInterunitInfo(string typeId) { throw new NotSupportedException(); }
        public GraspEmployee GetEmployeeInfo(string typeId) { throw new NotSupportedException(); }
        public GraspDepartment GetDepartmentInfo(string typeId) { throw new NotSupportedException(); }
        public GraspKtype GetStockInfo(string typeId) { throw new NotSupportedException(); }
        public GraspPtype GetProductInfo(string typeId) { throw new NotSupportedException(); }
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType) { throw new NotSupportedException(); }
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType) { throw new NotSupportedException(); }
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType) { throw new NotSupportedException(); }

        /// <summary>
        /// 客户期初
        /// </summary>
        /// <param name="name"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable GetQk(string name, DateTime endDate)
        {
            DataTable dt = new DataTable();
            string customerTypeId = string.Empty;
            string vendorTypeId = string.Empty;
            U6DataManagerDAL dal = new U6DataManagerDAL();
            // The same name is looked up as both a customer code and a vendor code, and either may
            // come back empty.
            customerTypeId = dal.GetCusCode(name);
            vendorTypeId = dal.GetVenCode(name);
            if (string.IsNullOrEmpty(customerTypeId) && string.IsNullOrEmpty(vendorTypeId))
            {
                // A name that matches neither a customer nor a vendor raises ProgramException
                // instead of returning an empty table.
                throw new ProgramException("第三方软件中不存在该客户。");
            }
            // When the name matches both, the vendor's opening balance wins. The customer query
            // runs only when there is no vendor code.
            if (!string.IsNullOrEmpty(vendorTypeId))
            {
                dt = dal.GetVenQk(vendorTypeId, endDate);
            }
            else if (!string.IsNullOrEmpty(customerTypeId))
            {
                dt = dal.GetCusQk(customerTypeId, endDate);
            }
            return dt;
        }
        /// <summary>
        /// 销售明细
        /// </summary>
        /// <param name="name"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public List<U6SaleList> GetXSFP(string name, DateTime startDate, DateTime endDate, string sortcol, string sortorder)
        {
            U6DataManagerDAL dal = new U6DataManagerDAL();
            // The customer code found for the name is the only filter, together with the date
            // range, for the invoice query below.
            string customerTypeId = dal.GetCusCode(name);
            List<U6SaleList> list = new List<U6SaleList>();
            //获取销售明细基础数据
            DataTable dt = new U6DataManagerDAL().GetXSFP(customerTypeId, startDate, endDate, sortorder, sortcol);
            foreach (DataRow dr in dt.Rows)
            {
                // Each DataRow is turned into a U6SaleList by its constructor, which reads the
                // row's columns; the list keeps the row order from the DAL query.
                list.Add(new U6SaleList(dr));
            }
            return list;
        }
        /// <summary>
        /// 销售明细具体
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public DataSet GetDetails(string code)
        {
            U6DataManagerDAL dal = new U6DataManagerDAL();
            // Returns the DAL's DataSet for the given invoice code unchanged; its tables and
            // columns are set by the DAL query.
            return dal.GetXsFPDetail(code);
        }

        public string GetInterunitTypeIdByName(string interunitName)
        {
            return "";
        }
        #endregion
    }
}
