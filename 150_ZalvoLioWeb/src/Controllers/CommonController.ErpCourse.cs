/*
 * Provides the ERP history views and data for the CRM controller. The two GET actions load income,
 * purchase, sell or payment bill lists from K3DataManager for one btypeId and date range, fill in
 * default dates, and hand the results to their views through ViewBag. The POST action reads the
 * configured GraspProductType and picks the matching data manager. It turns the DataTable rows of
 * the day book into typed records and, for some product types, fills display names from lookup
 * lists before returning them as JSON.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        /// <summary>
        /// Shows the customer-side K3 bills, which are income, purchase and sell lists, for one
        /// btypeId in a date range. Any exception thrown while loading goes to the error page with
        /// its message instead of rendering the view.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpCourseK3Client(string btypeId, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                // A missing start date falls back to 1 January 2009, so the range covers
                // everything from then on.
                if (!startDate.HasValue)
                {
                    startDate = new DateTime(2009, 1, 1);
                }
                if (!endDate.HasValue)
                {
                    // A missing end date becomes the current time minus one month. For example, a
                    // request at 10:00 on 15 March gets 10:00 on 15 February. From 31 March,
                    // AddMonths clamps to the last day of February.
                    endDate = DateTime.Now.AddMonths(-1);
                }
                // The view reads btypeId back from ViewBag, along with the three bill lists set
                // below.
                ViewBag.btypeId = btypeId;

                var _k3Manager = new K3DataManager();
                ViewBag.IncomeBill = _k3Manager.SelectListBillIncome(btypeId, startDate.Value, endDate.Value);
                ViewBag.PurchaseBill = _k3Manager.SelectListBillPurchase(btypeId, startDate.Value, endDate.Value);
                ViewBag.SellBill = _k3Manager.SelectListBillSell(btypeId, startDate.Value, endDate.Value);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Shows the supplier-side K3 bills, which are payment, sell and purchase lists. It uses
        /// the same date defaults and error handling as CoErpCourseK3Client but loads a payment
        /// list in place of the income list.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpCourseK3Supplier(string btypeId, DateTime? startDate, DateTime? endDate)
        {
            try
            {
                if (!startDate.HasValue)
                {
                    startDate = new DateTime(2009, 1, 1);
                }
                if (!endDate.HasValue)
                {
                    endDate = DateTime.Now.AddMonths(-1);
                }

                ViewBag.btypeId = btypeId;

                var _k3Manager = new K3DataManager();
                ViewBag.PaymentBill = _k3Manager.SelectListBillPayment(btypeId, startDate.Value, endDate.Value);
                ViewBag.SellBill = _k3Manager.SelectListBillSell(btypeId, startDate.Value, endDate.Value);
                ViewBag.PurchaseBill = _k3Manager.SelectListBillPurchase(btypeId, startDate.Value, endDate.Value);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// Returns the day book for one btypeId between startDate and endDate, read from whichever
        /// accounting product the system config names. Both dates are required here, with no
        /// defaults. Every branch ends in a return, and an unmatched product type ends in the throw
        /// at the bottom. Any exception comes back as JSON through CrmJson(ex), not as an error
        /// page.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CoErpCourseList(string btypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The product type from the system configuration decides which of the branches
                // below runs.
                GraspProductType productType = ConfigBuilder.Create<SystemConfigInfo>(true).GraspProductType;//判断账务类型

                if (productType == GraspProductType.A8)//A8账务
                {
                    IERPDataManager mgr = new A8DataManager();
                    List<A8DayBook> dataList = new List<A8DayBook>();
                    // Each DataRow becomes one A8DayBook. An empty table gives an empty list,
                    // which is returned with TotalCount 0.
                    DataTable ersDays = mgr.SelectErpDayBook(btypeId, startDate, endDate);
                    if (ersDays.Rows.Count > 0)
                    {
                        foreach (DataRow item in ersDays.Rows)
                        {
                            dataList.Add(new A8DayBook(item));
                        }
                    }

                    //获取部门、凭证类别、客户、职员
                    var manager = new A8DataManager();
                    // The four lookup lists are loaded once per request through a second
                    // A8DataManager instance. They are then matched in memory against every
                    // day-book row.
                    List<GraspDepartment> ddai = manager.SelectListDepartment();
                    List<GraspVchType> tvai = manager.SelectListVchType();
                    List<GraspBtype> tbtypeall = manager.SelectListBtype();
                    List<GraspEmployee> temai = manager.SelectListEtype();

                    foreach (A8DayBook item in dataList)
                    {
                        // FirstOrDefault takes the first matching entry, so a duplicate id uses
                        // the earlier entry. If nothing matches, the name property keeps whatever
                        // the A8DayBook constructor set.
                        var departmentPair = ddai.FirstOrDefault(p => p.DTypeId == item.DtypeId);
                        if (departmentPair != null) item.DName = departmentPair.DFullName;
                        var vchTypePair = tvai.FirstOrDefault(p => p.Vchtype == item.BillType);
                        if (vchTypePair != null) item.BillName = vchTypePair.Vname;

                        var btypePair = tbtypeall.FirstOrDefault(p => p.BTypeId == item.Btype);
                        if (btypePair != null) item.BName = btypePair.BFullName;

                        var employeePair = temai.FirstOrDefault(p => p.ETypeId == item.Etype);
                        if (employeePair != null) item.Ename = employeePair.EFullName;
                    }

                    // TotalCount is the number of converted rows, so the whole list is sent with
                    // no paging.
                    return CrmJson(new ListAndTotalCount<A8DayBook>
                    {
                        TotalCount = dataList.Count,
                        List = dataList
                    });
                }

                if (productType == GraspProductType.V3)
                {
                    IERPDataManager mgr = new V3DataManager();
                    List<V3DayBook> dataList = new List<V3DayBook>();
                    DataTable ersDays = mgr.SelectErpDayBook(btypeId, startDate, endDate);
                    if (ersDays.Rows.Count > 0)
                    {
                        foreach (DataRow item in ersDays.Rows)
                        {
                            dataList.Add(new V3DayBook(item));
                        }
                    }

                    //获取部门、凭证类别、客户、职员、科目
                    var manager = new V3DataManager();
                    // Same as the A8 branch, plus an account lookup list used to fill AtypeName.
                    List<GraspDepartment> ddai = manager.SelectListDepartment();
                    List<GraspVchType> tvai = manager.SelectListVchType();
                    List<GraspBtype> tbtypeall = manager.SelectListBtype();
                    List<GraspEmployee> temai = manager.SelectListEtype();
                    List<GraspAtype> aai = manager.SelectListAtype();

                    foreach (V3DayBook item in dataList)
                    {
                        var departmentPair = ddai.FirstOrDefault(p => p.DTypeId == item.DtypeId);
                        if (departmentPair != null) item.DName = departmentPair.DFullName;
                        var vchTypePair = tvai.FirstOrDefault(p => p.Vchtype == item.BillType);
                        if (vchTypePair != null) item.BillName = vchTypePair.Vname;

                        var btypePair = tbtypeall.FirstOrDefault(p => p.BTypeId == item.Btype);
                        if (btypePair != null) item.BName = btypePair.BFullName;

                        var employeePair = temai.FirstOrDefault(p => p.ETypeId == item.Etype);
                        if (employeePair != null) item.Ename = employeePair.EFullName;

                        // The account name is matched on Atype the same way as the other names:
                        // first match wins, and no match leaves the field unchanged.
                        var atypePair = aai.FirstOrDefault(p => p.ATypeId == item.Atype);
                        if (atypePair != null) item.AtypeName = atypePair.AFullName;
                    }

                    return CrmJson(new ListAndTotalCount<V3DayBook>
                    {
                        TotalCount = dataList.Count,
                        List = dataList
                    });
                }

                if (productType == GraspProductType.CM)
                {
                    // In this branch rows are only converted, with no name lookups.
                    IERPDataManager mgr = new RENMETRADataManager();
                    List<RENMETRADayBook> dataList = new List<RENMETRADayBook>();
                    DataTable ersDays = mgr.SelectErpDayBook(btypeId, startDate, endDate);
                    if (ersDays.Rows.Count > 0)
                    {
                        foreach (DataRow item in ersDays.Rows)
                        {
                            dataList.Add(new RENMETRADayBook(item));
                        }
                    }

                    return CrmJson(new ListAndTotalCount<RENMETRADayBook>
                    {
                        TotalCount = dataList.Count,
                        List = dataList
                    });
                }
                if (productType == GraspProductType.HH)
                {
                    IERPDataManager mgr = new HHDataManager();
                    List<HHDayBook> dataList = new List<HHDayBook>();

                    DataTable ersDays = mgr.SelectErpDayBook(btypeId, startDate, endDate);
                    if (ersDays.Rows.Count > 0)
                    {
                        foreach (DataRow item in ersDays.Rows)
                        {
                            dataList.Add(new HHDayBook(item));
                        }
                    }

                    var manager = new HHDataManager();
                    // Department, voucher-type and employee names are filled only when
                    // JudgeVerIsHHII returns true. Otherwise the rows are returned as the
                    // HHDayBook constructor built them.
                    if (manager.JudgeVerIsHHII())//判断是否为HH II版本
                    {
                        List<GraspDepartment> ddai = manager.SelectListDepartment();
                        List<GraspVchType> tvai = manager.SelectListVchType();
                        List<GraspEmployee> temai = manager.SelectListEtype();

                        foreach (HHDayBook item in dataList)
                        {
                            var departmentPair = ddai.FirstOrDefault(p => p.DTypeId == item.DtypeId);
                            if (departmentPair != null) item.DName = departmentPair.DFullName;
                            // This product matches on Vchtype and EtypeId and takes the short
                            // EName rather than EFullName. It has no btype lookup.
                            var vchTypePair = tvai.FirstOrDefault(p => p.Vchtype == item.Vchtype);
                            if (vchTypePair != null) item.VName = vchTypePair.Vname;

                            var employeePair = temai.FirstOrDefault(p => p.ETypeId == item.EtypeId);
                            if (employeePair != null) item.Ename = employeePair.EName;
                        }
                    }

                    return CrmJson(new ListAndTotalCount<HHDayBook>
                    {
                        TotalCount = dataList.Count,
                        List = dataList
                    });
                }

                if (productType == GraspProductType.GM)
                {
                    IERPDataManager mgr = new GMDataManager();
                    List<GMDayBook> dataList = new List<GMDayBook>();

                    DataTable ersDays = mgr.SelectErpDayBook(btypeId, startDate, endDate);
                    if (ersDays.Rows.Count > 0)
                    {
                        foreach (DataRow item in ersDays.Rows)
                        {
                            // Rows whose vchType column is empty are left out. DBNull.ToString()
                            // returns an empty string, so null values are dropped too. Skipped
                            // rows do not count toward TotalCount.
                            if (!String.IsNullOrEmpty(item["vchType"].ToString()))
                            {
                                dataList.Add(new GMDayBook(item));
                            }
                        }
                    }

                    return CrmJson(new ListAndTotalCount<GMDayBook>
                    {
                        TotalCount = dataList.Count,
                        List = dataList
                    });
                }

                if (productType == GraspProductType.K3)
                {
                    IERPDataManager mgr = new K3DataManager();
                    List<K3DayBook> dataList = new List<K3DayBook>();

                    DataTable ersDays = mgr.SelectErpDayBook(btypeId, startDate, endDate);
                    if (ersDays.Rows.Count > 0)
                    {
                        foreach (DataRow item in ersDays.Rows)
                        {
                            dataList.Add(new K3DayBook(item));
                        }
                    }
                    // The K3 branch returns the bare list, not a ListAndTotalCount wrapper, so the
                    // client receives a different JSON shape for this product type.
                    return CrmJson(dataList);
                }

                // This is reached only when the configured type matches none of the branches
                // above. The catch below turns it into the JSON error response.
                throw new Exception("未知账务软件版本");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
