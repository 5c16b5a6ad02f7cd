/*
 * Serves the ERP query interface from an auto-parts and repair database by sending each supported
 * query to one QP3SManagerDAL created in the constructor. Unit lists are passed through as the
 * DAL's DataTable. Store and stock-goods results are copied column by column into typed lists
 * wrapped in ListAndTotalCount, so callers get a list plus a count instead of raw rows. The
 * version check turns a negative DAL answer into an exception. The DAL reference is the only
 * state, and a manager needs no setup call before its queries.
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
    /// 汽配汽修数据管理器
    /// </summary>
    public class QP3SDataManager : CrmBllBase, IERPDataQuery
    {
        #region 私有变量
        /// <summary>
        /// Set once in the constructor and never replaced, so every query made through one manager
        /// goes through this same DAL object.
        /// </summary>
        private QP3SManagerDAL DAL;
        #endregion

        #region 构造函数 
        /// <summary>
        /// The login user goes to the base class, which supplies the Logger used below; the DAL is
        /// built here so the queries can run as soon as the object exists.
        /// </summary>
        public QP3SDataManager(LoginUserInfo m_LoginUserInfo): base(m_LoginUserInfo)
        {
            DAL = new QP3SManagerDAL();
        }
        #endregion

        #region IERP数据接口

        /// <summary>
        /// 往来单位列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetInterunitList()
        {
            // CrmCustomException is rethrown as is so callers still see the business error type;
            // any other exception is logged with the unknown-error text and wrapped in
            // ProgramException carrying only the original message.
            try
            {
                // Returns the DAL's BType rows (parId, TypeID, FullName, sonnum) unchanged; the
                // caller rebuilds the parent/child tree from parId.
                return DAL.SelectList();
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
        /// 商品类别列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommodityList()
        {
            throw new NotSupportedException();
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

        /// <summary>
        /// 收支流水账报表
        /// </summary>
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

        /// <summary>
        /// 往来账四表数据
        /// </summary>
        public DataTable GetErpVerificationOfAccount(string btypeId, DateTime startDate, DateTime endDate, out decimal yingShouTotal)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 取得序列号列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<SerialNumberInfo> GetSerialNumberList(SerialNumberFilter filter, GraspProductType type)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 产品版本信息是否匹配
        /// </summary>
        /// <returns></returns>
        public bool ProductVerIsOK()
        {
            try
            {
                // IsRightDb always assigns errMsg, so this empty start value is never what gets
                // thrown.
                string errMsg = "";
                // A false result means the DAL found no sysdata table or no Version row, or hit an
                // error; the DAL's message becomes the exception text below.
                bool isOK = this.DAL.IsRightDb(out errMsg);
                if (!isOK)
                {
                    // This turns a false answer into an exception, so the method returns true or
                    // throws and never returns false. On success errMsg holds the version text,
                    // which is not used here.
                    throw new Exception(errMsg);
                }
                return isOK;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// 取得仓库&门店
        /// </summary>       
        /// <param name="erpStockNoOrName">仓库编号或名称关键字</param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockInfo> GetErpStock(string erpStockNoOrName)
        {
            // The DAL runs an unfiltered store query when the keyword is blank or whitespace, and
            // otherwise matches it against the store name or code.
            DataTable dataSource = this.DAL.SelectErpStock(erpStockNoOrName);

            // An empty list with TotalCount 0 is the result when nothing matches, so callers get
            // an empty object rather than null.
            ListAndTotalCount<ErpStockInfo> result = new ListAndTotalCount<ErpStockInfo>()
            {
                TotalCount = 0,
                List = new List<ErpStockInfo>()
            };
            if (dataSource.Rows.Count > 0)
            {
                // Columns are read by name ("typeId", "FullName"), so they must match the aliases
                // in the DAL's SELECT; a missing column makes the DataRow indexer throw.
                for (int i = 0; i < dataSource.Rows.Count; i++)
                {
                    result.List.Add(new ErpStockInfo()
                    {
                        TypeId = dataSource.Rows[i]["typeId"].ToString(),
                        Name = dataSource.Rows[i]["FullName"].ToString()
                    });
                }
                //记录总数
                result.TotalCount = result.List.Count;
            }
            return result;
        }

        /// <summary>
        /// 获取库存产品列表
        /// </summary>
        /// <param name="stockTypeId">仓库/门店编号</param>
        /// <param name="productNoOrName">关键字</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">分页大小</param>
        /// <returns></returns>
        public ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoods(string stockTypeId, string productNoOrName, int pageIndex, int pageSize)
        {
            // The DAL sends one batch of two statements, so the DataSet holds the requested page
            // of stock rows in table 0 and a single RecordCount row for all matches in table 1.
            DataSet dataSource = this.DAL.SelectErpStockGoods(stockTypeId, productNoOrName, pageIndex, pageSize);

            ListAndTotalCount<ErpStockGoodsInfo> result = new ListAndTotalCount<ErpStockGoodsInfo>()
            {
                TotalCount = 0,
                List = new List<ErpStockGoodsInfo>()
            };
            // If the DataSet has no tables, the zero-count empty result set up above is returned.
            if (dataSource != null && dataSource.Tables != null && dataSource.Tables.Count > 0)
            {
                DataTable ResultDataSource = dataSource.Tables[0];
                if (ResultDataSource.Rows.Count > 0)
                {
                    for (int i = 0; i < ResultDataSource.Rows.Count; i++)
                    {
                        // Each field comes from a column alias in the DAL's page query, such as
                        // ProductTypeId and GoodsQty. GoodsQty goes through Convert.ToDecimal,
                        // which throws on a DBNull quantity.
                        result.List.Add(new ErpStockGoodsInfo()
                        {
                            ProductTypeId = ResultDataSource.Rows[i]["ProductTypeId"].ToString(),
                            ProductName = ResultDataSource.Rows[i]["ProductName"].ToString(),
                            StockTypeId = ResultDataSource.Rows[i]["StockTypeId"].ToString(),
                            StockName = ResultDataSource.Rows[i]["StockName"].ToString(),
                            GoodsQty = Convert.ToDecimal(ResultDataSource.Rows[i]["GoodsQty"]),
                        });
                    }
                }
                // TotalCount comes from the count query, not from the number of rows on this page.
                // With 45 matches and pageSize 20, page 3 lists 5 rows and TotalCount is still 45,
                // which lets callers work out the page count.
                DataTable RecordCountDataSource = dataSource.Tables[1];
                // With no count row the total stays 0, the same value as the initial result.
                if (RecordCountDataSource.Rows.Count > 0)
                {
                    //记录总数
                    result.TotalCount = Convert.ToInt32(RecordCountDataSource.Rows[0]["RecordCount"]);
                }
                else
                {
                    //记录总数
                    result.TotalCount = 0;
                }
            }
            return result;
        }
      
        /// <summary>
        /// 查询往来账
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
        /// <param name="other">暂无用处</param>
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
        //基础资料接口
        public GraspBtype GetInterunitInfo(string typeId) { throw new NotSupportedException(); }
        public GraspEmployee GetEmployeeInfo(string typeId) { throw new NotSupportedException(); }
        public GraspDepartment GetDepartmentInfo(string typeId) { throw new NotSupportedException(); }
        public GraspKtype GetStockInfo(string typeId) { throw new NotSupportedException(); }
        public GraspPtype GetProductInfo(string typeId) { throw new NotSupportedException(); }

        //单据接口
        public IncomeOrPaymentBillInfo GetIncomeOrPaymentBill(string billNumber, int billType) { throw new NotSupportedException(); }
        public SellOrReturnedSellBillInfo GetSellOrReturnedSellBill(string billNumber, int billType) { throw new NotSupportedException(); }
        public PurchaseORReturnedPurchaseBillInfo GetPurchaseORReturnedPurchaseBill(string billNumber, int billType) { throw new NotSupportedException(); }

        public string GetInterunitTypeIdByName(string interunitName)
        {
            return "";
        }
        #endregion

    }
}
