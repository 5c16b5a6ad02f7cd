/*
 * Serves read-only detail pages for archived bills. Each GET action loads a bill header into
 * ViewBag.Info and one or two row grids into ViewBag, then renders the view named after the
 * action. The HH actions use HHDataManager. They fill display names by matching each row against a
 * full product or account list, and they reduce the gift flag to either "赠品" or an empty string.
 * The V3 actions pass their arguments straight to V3DataManager. Any exception raised inside an
 * action's try block ends on the error page, and the dtype parameter is never read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web.Models;


namespace ZalvoLio.Web.Controllers
{
    public partial class CommonController : CrmBaseController
    {
        #region 销售退货开单_单据归档查看_销售退货にほ
        /// <summary>
        /// 销售退货开单_单据归档查看_销售退货にほ
        /// </summary>
        /// <param name="vchtype">单据类型</param>
        /// <param name="vchcode">单据编号</param>
        /// <param name="dtype">单据查询类型</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailHH45(string vchtype, string vchcode, string dtype)
        {
            try
            {
                // Convert.ToInt32 throws FormatException for a non-numeric vchtype, which the
                // catch turns into the error page; a null vchtype converts to 0.
                var hhd = new HHDataManager();
                ViewBag.Info = hhd.SelectBillInfo(vchcode, Convert.ToInt32(vchtype));
                // The grid is always queried as HH45, so vchtype here only affects which header
                // SelectBillInfo returns.
                List<HHBillReturnedSell> list = hhd.SelectBillGridReturnedSell(vchcode,HHBillType.HH45);
                // 商品相关
                List<GraspPtype> ptypelist = hhd.SelectListPtype();

                foreach (var item in list)
                {
                    // This is a linear search over the whole product list for every row. If no
                    // product matches, Pfullname keeps whatever the grid query supplied.
                    var ptype = ptypelist.FirstOrDefault(p => p.PTypeId == item.PtypeId);
                    if (ptype != null)
                    {
                        item.Pfullname = ptype.PFullName;
                    }
                    // This maps "1" and "赠品" to "赠品" and anything else, including null or "0", to
                    // an empty string. Because "赠品" maps to itself, running the loop twice gives
                    // the same result.
                    if (item.Pstutas == "1" || item.Pstutas == "赠品")
                    {
                        item.Pstutas = "赠品";
                    }
                    else
                    {
                        item.Pstutas = "";
                    }
                }
                ViewBag.DataGrid = list;
                return View();
            }
            catch (Exception e)
            {
                // Only the exception message reaches the error page; the stack trace and exception
                // type are dropped.
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 销售退货开单_单据归档查看_收款にほ
        /// <summary>
        /// 销售退货开单_单据归档查看_收款にほ
        /// </summary>
        /// <param name="vchtype">单据类型</param>
        /// <param name="vchcode">单据编号</param>
        /// <param name="dtype">单据查询类型</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailHH66(string vchtype, string vchcode, string dtype)
        {
            try
            {
                var hhd = new HHDataManager();
                ViewBag.Info = hhd.SelectBillInfo(vchcode, Convert.ToInt32(vchtype));
                // These rows form the upper grid, and each carries an AtypeId that is resolved
                // against the account list below.
                List<HHBillIncomeGv1> list = hhd.SelectBillGridIncome(vchcode);
                // 资金账户
                List<GraspAtype> atypelist = hhd.SelectListAtype();

                foreach (var item in list)
                {
                    // Rows whose AtypeId has no matching account keep their query values, and
                    // their Total is left unchanged.
                    var atype = atypelist.FirstOrDefault(p => p.ATypeId == item.AtypeId);
                    if (atype != null)
                    {
                        item.AfullName = atype.AFullName;
                        item.Ausercode = atype.AUserCode;
                        //加版本判断
                        if(!hhd.JudgeVerIsHHII()){
                            item.Total = -item.Total;
                        }
                    }
                }
                ViewBag.DataGridUp = list;

                // The lower grid is loaded by vchcode alone on a separate manager instance and is
                // passed to the view without further processing.
                ViewBag.DataGridDown = new HHDataManager().SelectBillGridJie(vchcode);
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 销售开单_单据归档查看_销售出库
        /// <summary>
        /// 销售开单_单据归档查看_销售出库
        /// </summary>
        /// <param name="vchtype">单据类型</param>
        /// <param name="vchcode">单据编号</param>
        /// <param name="dtype">单据查询类型</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailHH34(HHBillType vchtype, string vchcode, string dtype)
        {
            try
            {
                var hhd = new HHDataManager();
                // vchtype arrives already bound as an HHBillType, so a value that cannot be bound
                // fails before this try block is reached.
                ViewBag.Info = hhd.SelectBillInfo(vchcode, (int)vchtype);
                // Unlike the HH45 action, the grid query here receives the requested bill type, so
                // this action can serve any HHBillType.
                List<HHBillReturnedSell> list = hhd.SelectBillGridReturnedSell(vchcode,vchtype);
                // 商品相关
                List<GraspPtype> ptypelist = hhd.SelectListPtype();

                foreach (var item in list)
                {
                    var ptype = ptypelist.FirstOrDefault(p => p.PTypeId == item.PtypeId);
                    if (ptype != null)
                    {
                        item.Pfullname = ptype.PFullName;
                    }
                    if (item.Pstutas == "1" || item.Pstutas == "赠品")
                    {
                        item.Pstutas = "赠品";
                    }
                    else
                    {
                        item.Pstutas = "";
                    }
                    // A non-empty memo replaces Comment. A null or empty memo leaves Comment as
                    // the query returned it.
                    if (!String.IsNullOrEmpty(item.Vchmemo))
                    {
                        item.Comment = item.Vchmemo;
                    }
                }
                ViewBag.DataGrid = list;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 销售开单_单据归档查看_销售
        /// <summary>
        /// 销售开单_单据归档查看_销售
        /// </summary>
        /// <param name="vchtype">单据类型</param>
        /// <param name="vchcode">单据编号</param>
        /// <param name="dtype">单据查询类型</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailHH11(HHBillType vchtype, string vchcode, string dtype)
        {
            try
            {
                var hhd = new HHDataManager();
                ViewBag.Info = hhd.SelectBillInfo(vchcode, (int)vchtype);
                // The row handling matches the sales-outbound action: product name lookup,
                // gift-flag mapping and memo copying.
                List<HHBillReturnedSell> list = hhd.SelectBillGridReturnedSell(vchcode,vchtype);
                // 商品相关
                List<GraspPtype> ptypelist = hhd.SelectListPtype();

                foreach (var item in list)
                {
                    var ptype = ptypelist.FirstOrDefault(p => p.PTypeId == item.PtypeId);
                    if (ptype != null)
                    {
                        item.Pfullname = ptype.PFullName;
                    }
                    if (item.Pstutas == "1" || item.Pstutas == "赠品")
                    {
                        item.Pstutas = "赠品";
                    }
                    else
                    {
                        item.Pstutas = "";
                    }
                    if (!String.IsNullOrEmpty(item.Vchmemo))
                    {
                        item.Comment = item.Vchmemo;
                    }
                }
                ViewBag.DataGrid = list;
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 销售单_单据归档查看_销售
        /// <summary>
        /// 销售单_单据归档查看_销售
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberId">单据编号</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailV3Sell(V3BillType billType, string billNumberId)
        {
            try
            {
                var v3DataManager = new V3DataManager();
                // The header is looked up by billNumberId alone. billType only selects the grid
                // rows.
                ViewBag.Info = v3DataManager.SelectBillInfo(billNumberId);
                ViewBag.DataGrid = v3DataManager.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 销售单_单据归档查看_收入
        /// <summary>
        /// 销售单_单据归档查看_收入
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberId">单据编号</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailV3Income(V3BillType billType, string billNumberId)
        {
            try
            {
                var v3DataManager = new V3DataManager();
                ViewBag.Info = v3DataManager.SelectBillInfo(billNumberId);
                // Income rows come from a separate query and, unlike the HH income action, get no
                // account lookup or sign change here.
                ViewBag.DataGrid = v3DataManager.SelectBillGridInCome(billType, billNumberId);
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion

        #region 销售单_单据归档查看_退货出库
        /// <summary>
        /// 销售单_单据归档查看_退货出库
        /// </summary>
        /// <param name="billType">单据类型</param>
        /// <param name="billNumberId">单据编号</param>
        [HttpGet]
        public ActionResult CoErpCourseDetailV3ReturnedSell(V3BillType billType, string billNumberId)
        {
            try
            {
                var v3DataManager = new V3DataManager();
                ViewBag.Info = v3DataManager.SelectBillInfo(billNumberId);
                // Returned sales reuse the sell grid query, and billType is what tells the two
                // apart.
                ViewBag.DataGrid = v3DataManager.SelectBillGridSell(billType, billNumberId);
                return View();
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        #endregion


    }
}
