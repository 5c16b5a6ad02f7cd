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
            // Loads a wholesale sell bill for display. It resolves the warehouse, employee and
            // business partner ids to full names, then loads the line grid for the given bill
            // type.
            try
            {
                GMDataManager gm = new GMDataManager();
                // If SelectBillInfo returns null, the id comparisons below throw a
                // NullReferenceException. The catch then turns it into the error page.
                var k = gm.SelectBillInfo(billNumberId);
                var l = gm.SelectListKtype();
                var l1 = gm.SelectListEtype();
                var l2 = gm.SelectListBtype();
                // Each name stays as SelectBillInfo returned it when no matching id is found in
                // the lookup list. A missing or deleted warehouse, employee or partner therefore
                // still renders instead of throwing.
                var kname = l.FirstOrDefault(p => p.KTypeId == k.KtypeId);
                if (kname != null) { k.KName = kname.KFullName; }
                var ename = l1.FirstOrDefault(p => p.ETypeId == k.EtypeId);
                if (ename != null) { k.EName = ename.EFullName; }
                var bname = l2.FirstOrDefault(p => p.BTypeId == k.BtypeId);
                if (bname != null) { k.BName = bname.BFullName; }

                // DName is taken from the query string as is and is not checked against any lookup
                // list, so the view shows whatever the caller passed, including null.
                k.DName = dname;
                ViewBag.Info = k; 
                ViewBag.DataGrid = gm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                // Every failure, from a data call or a lookup, goes to the error page with only
                // the exception message. No partial view is rendered.
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// Shows a wholesale receipt bill. It sets no warehouse name, because only the employee and
        /// business partner names are looked up. It fills two grids: the bill's rows and the rows
        /// from SelectBillGridJie, which takes its arguments in the reverse order.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpCourseDetailGMIncome(GMBillType billType, string billNumberId, string dname)
        {
            try
            {
                GMDataManager gm = new GMDataManager();
                var k = gm.SelectBillInfo(billNumberId);
                var l1 = gm.SelectListEtype();
                var l2 = gm.SelectListBtype();
                var ename = l1.FirstOrDefault(p => p.ETypeId == k.EtypeId);
                if (ename != null) { k.EName = ename.EFullName; }
                var bname = l2.FirstOrDefault(p => p.BTypeId == k.BtypeId);
                if (bname != null) { k.BName = bname.BFullName; }

                k.DName = dname;
                ViewBag.Info = k;
                ViewBag.UpDataGrid = gm.SelectBillGridIncome(billType, billNumberId);
                // The bill number comes first here, while every other grid call takes the bill
                // type first.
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
            // The body is the same as the wholesale sell view. It is kept as a separate action so
            // each bill kind has its own view.
            try
            {
                GMDataManager gm = new GMDataManager();
                var k = gm.SelectBillInfo(billNumberId);
                var l = gm.SelectListKtype();
                var l1 = gm.SelectListEtype();
                var l2 = gm.SelectListBtype();
                var kname = l.FirstOrDefault(p => p.KTypeId == k.KtypeId);
                if (kname != null) { k.KName = kname.KFullName; }
                var ename = l1.FirstOrDefault(p => p.ETypeId == k.EtypeId);
                if (ename != null) { k.EName = ename.EFullName; }
                var bname = l2.FirstOrDefault(p => p.BTypeId == k.BtypeId);
                if (bname != null) { k.BName = bname.BFullName; }

                k.DName = dname;
                ViewBag.Info = k; 
                // Returns reuse the sell grid query. The bill type passed in is what tells a
                // return apart from a sale.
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
                var k = cm.SelectBillInfo(billNumberId);
                var l = cm.SelectListKtype();
                var l1 = cm.SelectListEtype();
                var l2 = cm.SelectListBtype();
                var kname = l.FirstOrDefault(p => p.KTypeId == k.KtypeId);
                if (kname != null) { k.KName = kname.KFullName; }
                var ename = l1.FirstOrDefault(p => p.ETypeId == k.EtypeId);
                if (ename != null) { k.EName = ename.EFullName; }
                var bname = l2.FirstOrDefault(p => p.BTypeId == k.BtypeId);
                if (bname != null) { k.BName = bname.BFullName; }

                k.DName = dname;
                ViewBag.Info = k; 
                ViewBag.DataGrid = cm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }

        /// <summary>
        /// Shows a retail receipt bill. As with the wholesale receipt, only the employee and
        /// business partner names are filled in, and the view gets an upper and a lower grid.
        /// </summary>
        [HttpGet]
        public ActionResult CoErpCourseDetailRENMETRAIncome(RENMETRABillType billType, string billNumberId, string dname)
        {
            try
            {
                RENMETRADataManager cm = new RENMETRADataManager();
                var k = cm.SelectBillInfo(billNumberId);
                var l1 = cm.SelectListEtype();
                var l2 = cm.SelectListBtype();

                var ename = l1.FirstOrDefault(p => p.ETypeId == k.EtypeId);
                if (ename != null) { k.EName = ename.EFullName; }
                var bname = l2.FirstOrDefault(p => p.BTypeId == k.BtypeId);
                if (bname != null) { k.BName = bname.BFullName; }

                k.DName = dname;
                ViewBag.Info = k;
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
                RENMETRADataManager cm = new RENMETRADataManager();
                var k = cm.SelectBillInfo(billNumberId);
                var l = cm.SelectListKtype();
                var l1 = cm.SelectListEtype();
                var l2 = cm.SelectListBtype();
                var kname = l.FirstOrDefault(p => p.KTypeId == k.KtypeId);
                if (kname != null) { k.KName = kname.KFullName; }
                var ename = l1.FirstOrDefault(p => p.ETypeId == k.EtypeId);
                if (ename != null) { k.EName = ename.EFullName; }
                var bname = l2.FirstOrDefault(p => p.BTypeId == k.BtypeId);
                if (bname != null) { k.BName = bname.BFullName; }

                k.DName = dname;
                ViewBag.Info = k; 
                // The retail return uses the same sell grid query, selected by billType.
                ViewBag.DataGrid = cm.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }

        }
        #endregion
    }
}
