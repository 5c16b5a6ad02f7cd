/*
 * Six GET actions build bill detail pages for two bill families: wholesale (GMDataManager with
 * GMBillType) and retail (RENMETRADataManager with RENMETRABillType). Each action loads a bill
 * header by billNumberId and fetches the full E and B type lists; the sell and returned-sell
 * actions also fetch the K list. It copies each matching full name onto the header, stores the
 * caller's dname, and passes the header and grid data to the view through ViewBag. Sell and
 * returned-sell actions load one sell grid, while income actions load an upper income grid and a
 * lower grid from SelectBillGridJie. Each action creates its own data manager, so nothing is held
 * between requests, and any exception becomes a redirect to the error page.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using System.Web.UI;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using DoddleReport;
using System.Web.UI.WebControls;
using ZalvoLio.CheckAndSign;
using ZalvoLio.Comment;

namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        //批发 开单
        #region 批发 开单
        /// <summary>
        /// 过账
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <param name="dname"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailGMSell(GMBillType billType, string billNumberId, string dname)
        {
            // One try block covers every load step, so a failure at any point ends at the error
            // page instead of rendering a partial view. If the bill comes back null, the first
            // read of bill.KtypeId throws and lands in the catch.
            try
            {
                // A fresh manager is created for each request, so no loaded lists are reused
                // between calls.
                GMDataManager gm = new GMDataManager();
                var bill = gm.SelectBillInfo(billNumberId);
                // The whole K, E and B lists are fetched and then searched in memory, so each name
                // costs a linear scan over its list.
                var ktypeList = gm.SelectListKtype();
                var etypeList = gm.SelectListEtype();
                var btypeList = gm.SelectListBtype();
                // FirstOrDefault takes the first entry whose id matches. When nothing matches it
                // returns null and KName keeps whatever SelectBillInfo put there. For example, a
                // KtypeId with no entry in ktypeList leaves KName untouched.
                var ktype = ktypeList.FirstOrDefault(p => p.KTypeId == bill.KtypeId);
                if (ktype != null) { bill.KName = ktype.KFullName; }
                var etype = etypeList.FirstOrDefault(p => p.ETypeId == bill.EtypeId);
                if (etype != null) { bill.EName = etype.EFullName; }
                var btype = btypeList.FirstOrDefault(p => p.BTypeId == bill.BtypeId);
                if (btype != null) { bill.BName = btype.BFullName; }

                // dname is copied straight from the request and is not looked up in any list. If
                // the parameter is absent it is null.
                bill.DName = dname;
                // Sell-type actions pass the header as Info and the lines as DataGrid, while the
                // income actions use UpDataGrid and DownDataGrid instead.
                ViewBag.Info = bill; 
                // billType is passed through unchanged, so this one grid query serves both sell
                // and returned-sell bills.
                ViewBag.DataGrid = gm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                // Only the exception's Message is forwarded to the error page; its type and stack
                // trace are dropped.
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// The income variant does no K lookup, so KName stays as SelectBillInfo returned it.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpCourseDetailGMIncome(GMBillType billType, string billNumberId, string dname)
        {
            try
            {
                GMDataManager gm = new GMDataManager();
                var bill = gm.SelectBillInfo(billNumberId);
                var etypeList = gm.SelectListEtype();
                var btypeList = gm.SelectListBtype();
                var etype = etypeList.FirstOrDefault(p => p.ETypeId == bill.EtypeId);
                if (etype != null) { bill.EName = etype.EFullName; }
                var btype = btypeList.FirstOrDefault(p => p.BTypeId == bill.BtypeId);
                if (btype != null) { bill.BName = btype.BFullName; }

                bill.DName = dname;
                ViewBag.Info = bill;
                ViewBag.UpDataGrid = gm.SelectBillGridIncome(billType, billNumberId);
                // SelectBillGridJie takes billNumberId first and billType second, the reverse of
                // the order used by SelectBillGridIncome above.
                ViewBag.DownDataGrid = gm.SelectBillGridJie(billNumberId,billType);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// 销售退货单 过账
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailGMReturnedSell(GMBillType billType, string billNumberId, string dname)
        {
            // The body matches CoErpCourseDetailGMSell step for step. Only the action name, and so
            // the view View() resolves, tells the two apart, and billType selects the rows.
            try
            {
                GMDataManager gm = new GMDataManager();
                var bill = gm.SelectBillInfo(billNumberId);
                var ktypeList = gm.SelectListKtype();
                var etypeList = gm.SelectListEtype();
                var btypeList = gm.SelectListBtype();
                var ktype = ktypeList.FirstOrDefault(p => p.KTypeId == bill.KtypeId);
                if (ktype != null) { bill.KName = ktype.KFullName; }
                var etype = etypeList.FirstOrDefault(p => p.ETypeId == bill.EtypeId);
                if (etype != null) { bill.EName = etype.EFullName; }
                var btype = btypeList.FirstOrDefault(p => p.BTypeId == bill.BtypeId);
                if (btype != null) { bill.BName = btype.BFullName; }

                bill.DName = dname;
                ViewBag.Info = bill; 
                ViewBag.DataGrid = gm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion

        //零售 开单
        #region 零售 开单

        [HttpGet]
        public ActionResult CoErpCourseDetailRENMETRASell(RENMETRABillType billType, string billNumberId, string dname)
        {
            // This is the retail counterpart of the wholesale sell view. It uses RENMETRADataManager
            // and RENMETRABillType instead of the GM types.
            try
            {
                RENMETRADataManager cm = new RENMETRADataManager();
                var bill = cm.SelectBillInfo(billNumberId);
                var ktypeList = cm.SelectListKtype();
                var etypeList = cm.SelectListEtype();
                var btypeList = cm.SelectListBtype();
                // Names are filled by the same first-match rule as the wholesale actions, and a
                // missing match leaves the loaded value.
                var ktype = ktypeList.FirstOrDefault(p => p.KTypeId == bill.KtypeId);
                if (ktype != null) { bill.KName = ktype.KFullName; }
                var etype = etypeList.FirstOrDefault(p => p.ETypeId == bill.EtypeId);
                if (etype != null) { bill.EName = etype.EFullName; }
                var btype = btypeList.FirstOrDefault(p => p.BTypeId == bill.BtypeId);
                if (btype != null) { bill.BName = btype.BFullName; }

                bill.DName = dname;
                ViewBag.Info = bill; 
                ViewBag.DataGrid = cm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// Like the wholesale income action, this skips the K list and fills only the E and B
        /// names.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpCourseDetailRENMETRAIncome(RENMETRABillType billType, string billNumberId, string dname)
        {
            try
            {
                RENMETRADataManager cm = new RENMETRADataManager();
                var bill = cm.SelectBillInfo(billNumberId);
                var etypeList = cm.SelectListEtype();
                var btypeList = cm.SelectListBtype();

                var etype = etypeList.FirstOrDefault(p => p.ETypeId == bill.EtypeId);
                if (etype != null) { bill.EName = etype.EFullName; }
                var btype = btypeList.FirstOrDefault(p => p.BTypeId == bill.BtypeId);
                if (btype != null) { bill.BName = btype.BFullName; }

                bill.DName = dname;
                ViewBag.Info = bill;
                // The upper grid comes from SelectBillGridIncome and the lower grid from
                // SelectBillGridJie, each keyed by the same bill number and type.
                ViewBag.UpDataGrid = cm.SelectBillGridIncome(billType, billNumberId);
                ViewBag.DownDataGrid = cm.SelectBillGridJie(billNumberId, billType);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// 零售退货单 过账
        /// </summary>
        /// <param name="billType"></param>
        /// <param name="billNumberId"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult CoErpCourseDetailRENMETRAReturnedSell(RENMETRABillType billType, string billNumberId, string dname)
        {
            try
            {
                // This repeats the retail sell action, with RENMETRABillType choosing between sale
                // and return rows.
                RENMETRADataManager cm = new RENMETRADataManager();
                var bill = cm.SelectBillInfo(billNumberId);
                var ktypeList = cm.SelectListKtype();
                var etypeList = cm.SelectListEtype();
                var btypeList = cm.SelectListBtype();
                var ktype = ktypeList.FirstOrDefault(p => p.KTypeId == bill.KtypeId);
                if (ktype != null) { bill.KName = ktype.KFullName; }
                var etype = etypeList.FirstOrDefault(p => p.ETypeId == bill.EtypeId);
                if (etype != null) { bill.EName = etype.EFullName; }
                var btype = btypeList.FirstOrDefault(p => p.BTypeId == bill.BtypeId);
                if (btype != null) { bill.BName = btype.BFullName; }

                bill.DName = dname;
                ViewBag.Info = bill; 
                // Returns reuse SelectBillGridSell rather than a separate return query.
                ViewBag.DataGrid = cm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                // As elsewhere, a failure in any step redirects with only the exception message.
                return RedirectToErrorPage(ex.Message);
            }

        }
        #endregion
    }
}
