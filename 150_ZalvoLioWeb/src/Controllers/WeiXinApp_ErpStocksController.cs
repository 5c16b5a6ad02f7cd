/*
 * Serves the WeChat app pages that show ERP stock levels, a customer's account ledger and single
 * bill details. The ERP back end is chosen from the system configuration. Each action reads
 * SystemConfigInfo and picks a data manager class by GraspProductType. Most actions call that
 * manager through IERPDataQuery; the ledger uses the concrete class for its customer-id and
 * bill-type lookups. Every GET action first calls UserExists and returns null when it fails, and
 * any exception it raises ends on RedirectToErrorPage. StocksQuery and ErpAccountList render pages
 * without a data model, while the POST actions GetErpStockGoods and ErpAccountDataList return the
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Web.Controllers;
using ZalvoLio.ERP.Plugin;
using ZalvoLio.ERP.Model;
using System.Data;
using ZalvoLio.PubBusiness.ERP;
using ZalvoLio.Common.Web;
using ZalvoLio.PubBusiness.Configuration;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信APP进销存控制器
    /// </summary>
    public class WeiXinApp_ErpStocksController : ZalvoLio.WeiXinWeb.CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 检查模块是否启用
        /// </summary>
        protected override void CheckHasMoudle()
        {
            // Adds no condition of its own, so whether the module counts as enabled is decided
            // entirely by the base controller's check.
            base.CheckHasMoudle();
        }

        /// <summary>
        /// 默认页
        /// </summary>
        /// <returns>空内容</returns>
        public ActionResult Index()
        {
            // The default action writes an empty body; the usable pages are the named actions that
            // follow.
            return Content(string.Empty);
        }

        #region 进销存库存查询
        /// <summary>
        /// 进销存库存查询
        /// </summary>
        [HttpGet()]
        public ActionResult StocksQuery()
        {
            try
            {
                // When UserExists is false the action returns null, so no view is rendered and the
                // product-type and connection checks below never run.
                if (!UserExists())
                {
                    return null;
                }

                // Each action obtains SystemConfigInfo itself; nothing in this controller keeps
                // the configuration or the chosen manager between requests.
                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);

                // None, U6, QP and K3 stop the page with the "no accounting system set" message;
                // V3, A8, CM, GM and HH fall through. Any enum value not listed also falls
                // through, since the switch has no default branch.
                switch (systemConfig.GraspProductType)
                {
                    case GraspProductType.None:
                    case GraspProductType.U6:
                    case GraspProductType.QP:
                    case GraspProductType.K3:
                        throw new Exception("没有设置账务系统，请先配置账务系统。");
                }
                // Even with an accepted product type, an empty ERP connection setting stops here
                // with the ERP_NOT_CONFIG_DB message, before any view is built.
                if (string.IsNullOrEmpty(Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                {
                    throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                }

                // The page is rendered without a model; in this controller the stock rows are
                // produced only by GetErpStockGoods.
                return View();
            }
            catch (Exception ex)
            {
                // Both the explicit throws above and any failure while reading configuration end
                // here, with the exception message shown on the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 获取进销存库存
        /// </summary>
        [HttpPost()]
        public ActionResult GetErpStockGoods(string stockID, string productNoOrName, int? pageIndex, int? pageSize)
        {
            try
            {
                // stockID is handed to the view unchanged and is not validated, so a null or empty
                // value also reaches the data manager as it arrived.
                ViewBag.StockID = stockID;

                // The search text is URL-decoded only when it has non-space content; null, empty
                // or blank input reaches the query exactly as sent. For example "abc%20123"
                // becomes "abc 123".
                if (!string.IsNullOrWhiteSpace(productNoOrName))
                {
                    productNoOrName = Server.UrlDecode(productNoOrName);
                }

                // Missing paging values default to page 1 and 20 rows per page; supplied values,
                // including zero or negative ones, are passed on without range checks.
                if (!pageIndex.HasValue)
                {
                    pageIndex = 1;
                }
                if (!pageSize.HasValue)
                {
                    pageSize = 20;
                }
                // The effective paging values, after defaults are applied, go to the view through
                // ViewBag, separately from the list model.
                ViewBag.PageIndex = pageIndex;
                ViewBag.PageSize = pageSize;
                // With pageIndex absent and pageSize 50, this calls GetErpStockGoodsList(stockID,
                // decodedText, 1, 50) and renders the returned page with its total count.
                ListAndTotalCount<ErpStockGoodsInfo> listModel = GetErpStockGoodsList(stockID, productNoOrName, pageIndex.Value, pageSize.Value);

                return View(listModel);
            }
            catch (Exception ex)
            {
                // Unlike the GET actions, this POST does not redirect to the error page; any
                // exception from decoding or querying propagates out of the action.
                throw ex;
            }
        }


        /// <summary>
        /// Maps the configured product type to an IERPDataQuery implementation and returns one page
        /// of stock goods together with the total count. NonAction keeps MVC from treating it as a
        /// routable action.
        /// </summary>
        [NonAction()]
        private ListAndTotalCount<ErpStockGoodsInfo> GetErpStockGoodsList(string stockID, string productNoOrName, int pageIndex, int pageSize)
        {
            // Remains null when the product type matches none of the eight branches below, for
            // example GraspProductType.None.
            IERPDataQuery erpDataQuery = null;
            Model.SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
            if (systemConfig.GraspProductType == GraspProductType.V3)
            {
                // Every manager in this chain except A8DataManager is constructed with
                // CurrentUserInfo.
                erpDataQuery = new V3DataManager(CurrentUserInfo);
            }
            else if (systemConfig.GraspProductType == GraspProductType.A8)
            {
                erpDataQuery = new A8DataManager();
            }
            else if (systemConfig.GraspProductType == GraspProductType.CM)
            {
                erpDataQuery = new RENMETRADataManager(CurrentUserInfo);
            }
            else if (systemConfig.GraspProductType == GraspProductType.GM)
            {
                erpDataQuery = new GMDataManager(CurrentUserInfo);
            }
            else if (systemConfig.GraspProductType == GraspProductType.K3)
            {
                erpDataQuery = new K3DataManager(CurrentUserInfo);
            }
            else if (systemConfig.GraspProductType == GraspProductType.HH)
            {
                erpDataQuery = new HHDataManager(CurrentUserInfo);
            }
            else if (systemConfig.GraspProductType == GraspProductType.U6)
            {
                erpDataQuery = new U6DataManager(CurrentUserInfo);
            }
            else if (systemConfig.GraspProductType == GraspProductType.QP)
            {
                erpDataQuery = new QP3SDataManager(CurrentUserInfo);
            }

            try
            {
                // ProductVerIsOK runs before the stock query and nothing it returns is used, so it
                // can prevent the query only by throwing.
                erpDataQuery.ProductVerIsOK();
                // Paging and filtering are left entirely to the manager; the controller passes the
                // decoded text and page numbers through unchanged.
                return erpDataQuery.GetErpStockGoods(stockID, productNoOrName, pageIndex, pageSize);
            }
            catch (Exception ex)
            {
                // Errors from either call are rethrown to GetErpStockGoods, which rethrows them
                // again rather than showing the error page.
                throw ex;
            }

        }
        #endregion


        #region 客户往来账查询

        /// <summary>
        /// 往来客户账查询
        /// </summary>
        [HttpGet()]
        public ActionResult ErpAccountList(string interunitName)
        {
            try
            {
                // As in StocksQuery, a missing user ends the action with a null result before any
                // configuration is read.
                if (!UserExists())
                {
                    return null;
                }

                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);

                // Rejects the same four product types as StocksQuery, here with a message saying
                // the accounting system is unset or unsupported.
                switch (systemConfig.GraspProductType)
                {
                    case GraspProductType.None:
                    case GraspProductType.U6:
                    case GraspProductType.QP:
                    case GraspProductType.K3:
                        throw new Exception("没有设置账务系统或设置的不被支持，请联系管理员。");
                }
                // An empty ERP connection setting stops the ledger page before the customer name
                // or any link is prepared.
                if (string.IsNullOrEmpty(Frame.Configuration.Configuration.Instance.Setting.DBConfigInfo.ErpDbConstr))
                {
                    throw new Exception(SystemManage.ERP_NOT_CONFIG_DB);
                }

                // The customer name arrives URL-encoded; the decoded text is what the view
                // receives in ViewBag.InterunitName.
                ViewBag.InterunitName = Server.UrlDecode(interunitName);
                // These three URLs are built for the bill-detail actions of this controller,
                // giving the ledger view links to the purchase, sale and receipt/payment detail
                // pages.
                ViewBag.ErpPurchaseOrReturnedPurchaseDetailUrl = GetWeiXinUrl("ErpPurchaseOrReturnedPurchaseDetail");
                ViewBag.ErpSellOrReturnedSellDetailUrl = GetWeiXinUrl("ErpSellOrReturnedSellDetail");
                ViewBag.ErpIncomeOrPaymentDetailUrl = GetWeiXinUrl("ErpIncomeOrPaymentDetail");
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }


        /// <summary>
        /// 往来客户账查询
        /// </summary>
        [HttpPost()]
        public ActionResult ErpAccountDataList(string interunitName, DateTime sDate, DateTime eDate)
        {

            // Builds the ledger of one customer between sDate and eDate. Each branch resolves the
            // customer id, reads the bills plus a starting figure (zeroTotal) from its manager,
            // maps rows to VerificationOfAccount, names each bill from SelectListVchType and
            // returns every row unpaged. V3 and A8 compute a running balance here, HH rebuilds
            // both the opening and running balances, and CM, GM and K3 keep the balance read from
            // the back end.
            try
            {
                // The name is decoded before the lookup, so the id search uses plain text rather
                // than the encoded form.
                interunitName = Server.UrlDecode(interunitName);
                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                IERPDataQuery erpDataQuery;
                // Filled per branch from the customer name before the ledger query.
                string interunitID = "";

                if (systemConfig.GraspProductType == GraspProductType.V3)
                {
                    V3DataManager erpManager = new V3DataManager(CurrentUserInfo);
                    erpDataQuery = erpManager;
                    interunitID = erpManager.GetInterunitTypeIdByName(interunitName);
                    // Only the V3 branch rejects a blank id, ending on a "customer not found"
                    // error page; the other branches query with whatever id their lookup returns.
                    if (string.IsNullOrWhiteSpace(interunitID))
                    {
                        throw new Exception("未找到客户。");
                    }
                    List<VerificationOfAccount> model = new List<VerificationOfAccount>();

                    decimal zeroTotal;

                    // zeroTotal comes back through the out parameter and serves as the starting
                    // balance for the running total computed below.
                    DataTable dt = erpDataQuery.GetErpVerificationOfAccount(interunitID, sDate, eDate, out zeroTotal);
                    // A missing column, or a value that is not a valid date or decimal, throws and
                    // ends on the error page; a blank BillDate becomes the current time and blank
                    // amounts become 0.
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            model.Add(new VerificationOfAccount
                            {
                                BillDate = string.IsNullOrWhiteSpace(row["BillDate"].ToString()) ? DateTime.Now : Convert.ToDateTime(row["BillDate"].ToString()),
                                BillCode = row["BillCode"].ToString(),
                                BillType = row["BillType"].ToString(),
                                YingShouZeng = string.IsNullOrWhiteSpace(row["addtotal"].ToString()) ? 0 : Convert.ToDecimal(row["addtotal"].ToString()),
                                YingShouJian = string.IsNullOrWhiteSpace(row["rectotal"].ToString()) ? 0 : Convert.ToDecimal(row["rectotal"].ToString()),
                                Summary = row["Comment"].ToString(),
                                BillNumberId = row["billNumberId"].ToString()
                            });
                        }
                    }

                    // The bill-type list is read once per request and then searched for each bill.
                    List<GraspVchType> listVchType = erpManager.SelectListVchType();
                    // Running balance: with zeroTotal 100 and rows (added 50, received 20) then
                    // (added 0, received 30), YingShouYu becomes 130 and then 100. The order of
                    // model, which follows the DataTable row order, decides each balance.
                    decimal t = zeroTotal;
                    foreach (VerificationOfAccount obj in model)
                    {
                        // A bill whose type has no entry in the list keeps BillName unset; when
                        // several entries share a type, the first one wins.
                        GraspVchType voucherType = listVchType.FirstOrDefault(p => p.Vchtype == obj.BillType);
                        if (voucherType != null)
                            obj.BillName = voucherType.Vname;

                        obj.YingShouYu = t + obj.YingShouZeng - obj.YingShouJian;
                        // All three operands were set from the row as 0 or a parsed value, so the
                        // sum is never null and the fallback to 0 is not reached.
                        t = obj.YingShouYu ?? 0;
                    }

                    ListAndTotalCountMore<VerificationOfAccount> listModel = new ListAndTotalCountMore<VerificationOfAccount>();
                    // TotalCount is the full row count, since this action does no paging;
                    // ZeroTotal passes the starting figure to the view unchanged.
                    listModel.TotalCount = model.Count;
                    listModel.List = model;
                    listModel.ZeroTotal = zeroTotal;
                    return View(listModel);
                }
                else if (systemConfig.GraspProductType == GraspProductType.A8)
                {
                    A8DataManager erpManager = new A8DataManager();
                    erpDataQuery = erpManager;
                    interunitID = erpManager.GetInterunitTypeIdByName(interunitName);

                    List<VerificationOfAccount> model = new List<VerificationOfAccount>();

                    decimal zeroTotal;

                    // Same row mapping and running-balance rule as the V3 branch, but no blank-id
                    // check is made before this query.
                    DataTable dt = erpDataQuery.GetErpVerificationOfAccount(interunitID, sDate, eDate, out zeroTotal);
                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            model.Add(new VerificationOfAccount
                            {
                                BillDate = string.IsNullOrWhiteSpace(row["BillDate"].ToString()) ? DateTime.Now : Convert.ToDateTime(row["BillDate"].ToString()),
                                BillCode = row["BillCode"].ToString(),
                                BillType = row["BillType"].ToString(),
                                YingShouZeng = string.IsNullOrWhiteSpace(row["addtotal"].ToString()) ? 0 : Convert.ToDecimal(row["addtotal"].ToString()),
                                YingShouJian = string.IsNullOrWhiteSpace(row["rectotal"].ToString()) ? 0 : Convert.ToDecimal(row["rectotal"].ToString()),
                                Summary = row["Comment"].ToString(),
                                BillNumberId = row["billNumberId"].ToString()
                            });
                        }
                    }
                    List<GraspVchType> listVchType = erpManager.SelectListVchType();
                    decimal t = zeroTotal;
                    foreach (VerificationOfAccount obj in model)
                    {
                        GraspVchType voucherType = listVchType.FirstOrDefault(p => p.Vchtype == obj.BillType);
                        if (voucherType != null)
                            obj.BillName = voucherType.Vname;

                        // Same chaining as in V3: each balance is the previous balance plus this
                        // bill's increase minus its decrease.
                        obj.YingShouYu = t + obj.YingShouZeng - obj.YingShouJian;
                        t = obj.YingShouYu ?? 0;
                    }

                    ListAndTotalCountMore<VerificationOfAccount> listModel = new ListAndTotalCountMore<VerificationOfAccount>();
                    listModel.TotalCount = model.Count;
                    listModel.List = model;
                    listModel.ZeroTotal = zeroTotal;
                    return View(listModel);
                }
                else if (systemConfig.GraspProductType == GraspProductType.CM)
                {
                    RENMETRADataManager erpManager = new RENMETRADataManager(CurrentUserInfo);
                    erpDataQuery = erpManager;
                    interunitID = erpManager.GetInterunitTypeIdByName(interunitName);

                    List<VerificationOfAccount> model = new List<VerificationOfAccount>();

                    decimal zeroTotal;

                    // These rows carry their own balance column, so this branch computes no
                    // running total; it only filters rows and converts their values.
                    DataTable dt = erpDataQuery.GetErpVerificationOfAccount(interunitID, sDate, eDate, out zeroTotal);
                    if (dt.Rows.Count > 0)
                    {
                        string aTotal = "";
                        string dTotal = "";
                        string balance = "";
                        foreach (DataRow row in dt.Rows)
                        {
                            // Rows with a blank vchtype or the value "-1" are dropped before
                            // conversion, so they never appear in the list or count toward
                            // TotalCount.
                            if (!string.IsNullOrWhiteSpace(row["vchtype"].ToString()) && row["vchtype"].ToString() != "-1")
                            {
                                // These locals hold only the current row's strings and are
                                // overwritten on each kept row before use.
                                aTotal = row["ATotal"].ToString();
                                dTotal = row["DTotal"].ToString();
                                balance = row["balance"].ToString();
                                // Blank or zero amounts and balances become null rather than 0;
                                // for example ATotal "0.00" gives a null YingShouZeng, while
                                // "120.5" gives 120.5. A non-numeric value throws and ends on the
                                // error page.
                                model.Add(new VerificationOfAccount
                                {
                                    BillDate = string.IsNullOrWhiteSpace(row["date"].ToString()) ? DateTime.Now : Convert.ToDateTime(row["date"].ToString()),
                                    BillCode = row["number"].ToString(),
                                    BillType = row["vchtype"].ToString(),
                                    YingShouZeng = (string.IsNullOrWhiteSpace(aTotal) || (Convert.ToDecimal(aTotal) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(aTotal),
                                    YingShouJian = (string.IsNullOrWhiteSpace(dTotal) || (Convert.ToDecimal(dTotal) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(dTotal),
                                    YingShouYu = (string.IsNullOrWhiteSpace(balance) || (Convert.ToDecimal(balance) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(balance),
                                    Summary = row["comment"].ToString(),
                                    BillNumberId = row["vchcode"].ToString()
                                });

                            }
                        }
                    }

                    // Only BillName is filled after mapping; YingShouYu keeps the balance read
                    // from the back end.
                    List<GraspVchType> listVchType = erpManager.SelectListVchType();
                    foreach (VerificationOfAccount obj in model)
                    {
                        GraspVchType voucherType = listVchType.FirstOrDefault(p => p.Vchtype == obj.BillType);
                        if (voucherType != null)
                            obj.BillName = voucherType.Vname;
                    }

                    ListAndTotalCountMore<VerificationOfAccount> listModel = new ListAndTotalCountMore<VerificationOfAccount>();
                    listModel.TotalCount = model.Count;
                    listModel.List = model;
                    listModel.ZeroTotal = zeroTotal;
                    return View(listModel);
                }
                else if (systemConfig.GraspProductType == GraspProductType.HH)
                {
                    HHDataManager erpManager = new HHDataManager(CurrentUserInfo);
                    erpDataQuery = erpManager;
                    interunitID = erpManager.GetInterunitTypeIdByName(interunitName);

                    List<VerificationOfAccount> model = new List<VerificationOfAccount>();

                    decimal zeroTotal, orgZeroTotal;

                    // Here the DataTable may be null, which leaves the list empty; each row
                    // carries one Total that the manager later assigns to an increase or a
                    // decrease by bill type.
                    DataTable dt = erpDataQuery.GetErpVerificationOfAccount(interunitID, sDate, eDate, out zeroTotal);
                    // orgZeroTotal starts from the back-end figure and is walked back through
                    // every bill below to obtain the balance before the first bill.
                    orgZeroTotal = zeroTotal;
                    if (dt != null)
                    {
                        if (dt.Rows.Count > 0)
                        {
                            foreach (DataRow row in dt.Rows)
                            {
                                model.Add(new VerificationOfAccount
                                {
                                    BillDate = string.IsNullOrWhiteSpace(row["date"].ToString()) ? DateTime.Now : Convert.ToDateTime(row["date"].ToString()),
                                    BillCode = row["Number"].ToString(),
                                    BillType = row["Vchtype"].ToString(),
                                    Total = string.IsNullOrWhiteSpace(row["Total"].ToString()) ? 0 : Convert.ToDecimal(row["Total"].ToString()),
                                    Summary = row["Summary"].ToString(),
                                    BillNumberId = row["Vchcode"].ToString()
                                });
                            }
                        }
                    }

                    List<GraspVchType> listVchType = erpManager.SelectListVchType();
                    foreach (VerificationOfAccount obj in model)
                    {
                        GraspVchType voucherType = listVchType.FirstOrDefault(p => p.Vchtype == obj.BillType);
                        if (voucherType != null)
                            obj.BillName = voucherType.Vname;

                        // GetYingShouAddTotal and GetYingShouReduceTotal each run twice per bill,
                        // once to test and once to assign; only results above zero are stored, so
                        // zero or negative results leave the field null.
                        if (erpManager.GetYingShouAddTotal(obj.Total, obj.BillType) > decimal.Zero)
                        {
                            obj.YingShouZeng = erpManager.GetYingShouAddTotal(obj.Total, obj.BillType);
                        }
                        if (erpManager.GetYingShouReduceTotal(obj.Total, obj.BillType) > decimal.Zero)
                        {
                            obj.YingShouJian = erpManager.GetYingShouReduceTotal(obj.Total, obj.BillType);
                        }

                        #region 重算期初余额
                        // Walking back: with a back-end figure of 500 and bills adding 200 and
                        // reducing 50, orgZeroTotal becomes 500 − 200 + 50 = 350. The back-end
                        // figure is therefore handled as the balance after all listed bills.
                        if (obj.YingShouZeng != null)
                        {
                            orgZeroTotal -= (decimal)obj.YingShouZeng;
                        }
                        if (obj.YingShouJian != null)
                        {
                            orgZeroTotal += (decimal)obj.YingShouJian;
                        }
                        #endregion
                    }

                    #region 重算应收余下
                    // Replays the bills forward from the recovered start: 350 + 200 = 550, then
                    // 550 − 50 = 500, ending back at the back-end figure. A bill with both amounts
                    // shows the balance after its decrease; a bill with neither keeps YingShouYu
                    // null.
                    decimal total = orgZeroTotal;
                    foreach (VerificationOfAccount obj in model)
                    {
                        if (obj.YingShouZeng != null)
                        {
                            obj.YingShouYu = total = total + (decimal)obj.YingShouZeng;
                        }
                        if (obj.YingShouJian != null)
                        {
                            obj.YingShouYu = total = total - (decimal)obj.YingShouJian;
                        }
                    }
                    // With no bills, the opening balance shown is forced to zero instead of the
                    // back-end figure.
                    if (model.Count == 0)
                    {
                        orgZeroTotal = decimal.Zero;
                    }
                    #endregion

                    ListAndTotalCountMore<VerificationOfAccount> listModel = new ListAndTotalCountMore<VerificationOfAccount>();
                    listModel.TotalCount = model.Count;
                    listModel.List = model;
                    // Unlike the other branches, ZeroTotal here is the recovered starting balance
                    // rather than the raw value from the back end.
                    listModel.ZeroTotal = orgZeroTotal;
                    return View(listModel);
                }
                else if (systemConfig.GraspProductType == GraspProductType.GM)
                {
                    GMDataManager erpManager = new GMDataManager(CurrentUserInfo);
                    erpDataQuery = erpManager;
                    interunitID = erpManager.GetInterunitTypeIdByName(interunitName);

                    List<VerificationOfAccount> model = new List<VerificationOfAccount>();

                    decimal zeroTotal;

                    // This follows the same row filtering and null-for-zero rule as the RENMETRA
                    // branch, with the balance taken from the back-end.
                    DataTable dt = erpDataQuery.GetErpVerificationOfAccount(interunitID, sDate, eDate, out zeroTotal);
                    if (dt.Rows.Count > 0)
                    {
                        string aTotal = "";
                        string dTotal = "";
                        string balance = "";
                        foreach (DataRow row in dt.Rows)
                        {
                            if (!string.IsNullOrWhiteSpace(row["vchtype"].ToString()) && row["vchtype"].ToString() != "-1")
                            {
                                aTotal = row["ATotal"].ToString();
                                dTotal = row["DTotal"].ToString();
                                balance = row["balance"].ToString();
                                model.Add(new VerificationOfAccount
                                {
                                    BillDate = string.IsNullOrWhiteSpace(row["date"].ToString()) ? DateTime.Now : Convert.ToDateTime(row["date"].ToString()),
                                    BillCode = row["number"].ToString(),
                                    BillType = row["vchtype"].ToString(),
                                    YingShouZeng = (string.IsNullOrWhiteSpace(aTotal) || (Convert.ToDecimal(aTotal) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(aTotal),
                                    YingShouJian = (string.IsNullOrWhiteSpace(dTotal) || (Convert.ToDecimal(dTotal) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(dTotal),
                                    YingShouYu = (string.IsNullOrWhiteSpace(balance) || (Convert.ToDecimal(balance) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(balance),
                                    Summary = row["comment"].ToString(),
                                    BillNumberId = row["vchcode"].ToString()
                                });

                            }
                        }
                    }

                    // As in the CM branch, the only value added after mapping is BillName.
                    List<GraspVchType> listVchType = erpManager.SelectListVchType();
                    foreach (VerificationOfAccount obj in model)
                    {
                        GraspVchType voucherType = listVchType.FirstOrDefault(p => p.Vchtype == obj.BillType);
                        if (voucherType != null)
                            obj.BillName = voucherType.Vname;
                    }

                    // ZeroTotal is passed to the view exactly as returned by the back end.
                    ListAndTotalCountMore<VerificationOfAccount> listModel = new ListAndTotalCountMore<VerificationOfAccount>();
                    listModel.TotalCount = model.Count;
                    listModel.List = model;
                    listModel.ZeroTotal = zeroTotal;
                    return View(listModel);
                }
                else if (systemConfig.GraspProductType == GraspProductType.K3)
                {
                    // K3 is accepted by this POST although the ErpAccountList page rejects it;
                    // this branch makes no customer-name lookup, so interunitID keeps its initial
                    // value.
                    K3DataManager erpManager = new K3DataManager(CurrentUserInfo);
                    erpDataQuery = erpManager;

                    List<VerificationOfAccount> model = new List<VerificationOfAccount>();

                    decimal zeroTotal;

                    // This also follows the RENMETRA pattern: skip blank or "-1" types and keep the
                    // back-end balance.
                    DataTable dt = erpDataQuery.GetErpVerificationOfAccount(interunitID, sDate, eDate, out zeroTotal);
                    if (dt.Rows.Count > 0)
                    {
                        string aTotal = "";
                        string dTotal = "";
                        string balance = "";
                        foreach (DataRow row in dt.Rows)
                        {
                            if (!string.IsNullOrWhiteSpace(row["vchtype"].ToString()) && row["vchtype"].ToString() != "-1")
                            {
                                aTotal = row["ATotal"].ToString();
                                dTotal = row["DTotal"].ToString();
                                balance = row["balance"].ToString();
                                model.Add(new VerificationOfAccount
                                {
                                    BillDate = string.IsNullOrWhiteSpace(row["date"].ToString()) ? DateTime.Now : Convert.ToDateTime(row["date"].ToString()),
                                    BillCode = row["number"].ToString(),
                                    BillType = row["vchtype"].ToString(),
                                    YingShouZeng = (string.IsNullOrWhiteSpace(aTotal) || (Convert.ToDecimal(aTotal) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(aTotal),
                                    YingShouJian = (string.IsNullOrWhiteSpace(dTotal) || (Convert.ToDecimal(dTotal) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(dTotal),
                                    YingShouYu = (string.IsNullOrWhiteSpace(balance) || (Convert.ToDecimal(balance) == decimal.Zero)) ? (decimal?)null : Convert.ToDecimal(balance),
                                    Summary = row["comment"].ToString(),
                                    BillNumberId = row["vchcode"].ToString()
                                });

                            }
                        }
                    }

                    List<GraspVchType> listVchType = erpManager.SelectListVchType();
                    foreach (VerificationOfAccount obj in model)
                    {
                        GraspVchType voucherType = listVchType.FirstOrDefault(p => p.Vchtype == obj.BillType);
                        if (voucherType != null)
                            obj.BillName = voucherType.Vname;
                    }

                    // Same result shape as the other branches: every kept row, its count, and the
                    // back-end starting figure.
                    ListAndTotalCountMore<VerificationOfAccount> listModel = new ListAndTotalCountMore<VerificationOfAccount>();
                    listModel.TotalCount = model.Count;
                    listModel.List = model;
                    listModel.ZeroTotal = zeroTotal;
                    return View(listModel);
                }
                // Reached for None, U6, QP or any other product type without a branch above; the
                // message is shown on the error page.
                throw new Exception("未知账务软件版本");
            }
            catch (Exception ex)
            {
                // Every failure in the ledger, including lookup errors and values that cannot be
                // converted, ends here with its message on the error page.
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        #region 账单查询
        /// <summary>
        /// ERP采购入库/退货明细
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="typeId">入库/退货ID</param>
        [HttpGet()]
        public ActionResult ErpPurchaseOrReturnedPurchaseDetail(int billType, string typeId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                // billType 34 selects the purchase-receipt title and any other value the
                // purchase-return title; the same billType is also passed to the manager.
                ViewBag.Title = (billType == 34 ? "采购入库单" : "采购退货单");

                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                IERPDataQuery erpDataQuery;

                // Five product types are supported for bill details; K3, U6, QP, None and any
                // other value reach the unsupported-type error.
                if (systemConfig.GraspProductType == GraspProductType.V3)
                {
                    erpDataQuery = new V3DataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.A8)
                {
                    erpDataQuery = new A8DataManager();
                }
                else if (systemConfig.GraspProductType == GraspProductType.CM)
                {
                    erpDataQuery = new RENMETRADataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.HH)
                {
                    erpDataQuery = new HHDataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.GM)
                {
                    erpDataQuery = new GMDataManager(CurrentUserInfo);
                }
                else
                {
                    throw new Exception("不支持的进销存类型。");
                }

                // The manager receives both the id and billType, so one action serves receipts and
                // returns; the title above depends only on billType.
                return View(erpDataQuery.GetPurchaseORReturnedPurchaseBill(typeId, billType));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// ERP销售出库/退货明细
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="typeId">入库/退货ID</param>
        [HttpGet()]
        public ActionResult ErpSellOrReturnedSellDetail(int billType, string typeId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                // billType 11 selects the sales-delivery title and any other value the
                // sales-return title.
                ViewBag.Title = (billType == 11 ? "销售出库单" : "销售退货单");

                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                IERPDataQuery erpDataQuery;
                // Same five-way choice as the purchase detail; every other product type ends on
                // the unsupported-type error page.
                if (systemConfig.GraspProductType == GraspProductType.V3)
                {
                    erpDataQuery = new V3DataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.A8)
                {
                    erpDataQuery = new A8DataManager();
                }
                else if (systemConfig.GraspProductType == GraspProductType.CM)
                {
                    erpDataQuery = new RENMETRADataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.HH)
                {
                    erpDataQuery = new HHDataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.GM)
                {
                    erpDataQuery = new GMDataManager(CurrentUserInfo);
                }
                else
                {
                    throw new Exception("不支持的进销存类型。");
                }

                // The bill is loaded from the id and billType, and the returned object is passed
                // straight to the view as its model.
                return View(erpDataQuery.GetSellOrReturnedSellBill(typeId, billType));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// ERP付款/收款单详情
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="typeId">ERPID</param>
        [HttpGet()]
        public ActionResult ErpIncomeOrPaymentDetail(int billType, string typeId)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }

                SystemConfigInfo systemConfig = SystemConfigManager.Create<SystemConfigInfo>(true);
                // billType 4 selects the receipt title and any other value the payment title.
                ViewBag.Title = (billType == 4 ? "收款单" : "付款单");
                IERPDataQuery erpDataQuery;
                // Same manager selection as the other detail actions, with A8DataManager again the
                // only one built without CurrentUserInfo.
                if (systemConfig.GraspProductType == GraspProductType.V3)
                {
                    erpDataQuery = new V3DataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.A8)
                {
                    erpDataQuery = new A8DataManager();
                }
                else if (systemConfig.GraspProductType == GraspProductType.CM)
                {
                    erpDataQuery = new RENMETRADataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.HH)
                {
                    erpDataQuery = new HHDataManager(CurrentUserInfo);
                }
                else if (systemConfig.GraspProductType == GraspProductType.GM)
                {
                    erpDataQuery = new GMDataManager(CurrentUserInfo);
                }
                else
                {
                    throw new Exception("不支持的进销存类型。");
                }

                // Whatever the manager returns for this id and type becomes the view model; an
                // exception from the lookup ends on the error page.
                return View(erpDataQuery.GetIncomeOrPaymentBill(typeId, billType));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
