/*
 * Serves the WeChat app pages for viewing one's salary bill and for setting up or changing its
 * password. Each action first calls UserExists and stops with a null result when it fails. The
 * auth and detail actions also require a SalaryBillView right other than None. The auth page sends
 * users without an initialised password to the init page. Any exception, including the
 * BusinessException thrown on a missing right, is caught and turned into an error-page redirect
 * carrying its message.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.Mvc;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.Frame.Common;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.OA;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.WeiXinWeb;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_SalaryBillController : CRMWeiXinAppBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }

        public ActionResult Index()
        {
            // The index has no page of its own and returns empty content.
            return Content(string.Empty);
        }

        [HttpGet]
        public ActionResult SalaryBillPwdAuth()
        {
            try
            {
                if (!UserExists()) { return null; }
                RightManager rightManager = new RightManager(this.CurrentUserInfo);
                // The BusinessException thrown here is caught below, so the user sees the error
                // page rather than an unhandled failure.
                if (rightManager.GetViewRight(RightModuleViewType.SalaryBillView) == ViewRightType.None)
                {
                    throw new BusinessException(Base.NOTGOADMINPAGE, null, -1);
                }
                SalaryBillPwdManage manage = new SalaryBillPwdManage(CurrentUserInfo);
                // Only the user's own password type (MyPwd) is checked; until it is set, the auth
                // view is never shown.
                if (!manage.CheckPwdInit(SalaryBillPwdType.MyPwd))
                {
                    return RedirectToAction("InitSalaryBillPwd");
                }

                // The view gets ready-made WeChat URLs for the modify page and the detail page it
                // leads to.
                ViewBag.ModifySalaryBillPwd = GetWeiXinUrl("ModifySalaryBillPwd", null);
                ViewBag.SalaryBillDetail = GetWeiXinUrl("SalaryBillDetail", null);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 初始化工资条密码
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult InitSalaryBillPwd()
        {
            try
            {
                if (!UserExists()) { return null; }
                ViewBag.SalaryBillDetail = GetWeiXinUrl("SalaryBillDetail", null);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 修改工资条密码
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ModifySalaryBillPwd()
        {
            try
            {
                if (!UserExists()) { return null; }
                ViewBag.SalaryBillDetail = GetWeiXinUrl("SalaryBillDetail", null);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult SalaryBillDetail(DateTime? TargetDate)
        {
            try
            {
                if (!UserExists()) { return null; }
                RightManager rightManager = new RightManager(this.CurrentUserInfo);
                if (rightManager.GetViewRight(RightModuleViewType.SalaryBillView) == ViewRightType.None)
                {
                    throw new BusinessException(Base.NOTGOADMINPAGE, null, -1);
                }
                // With no date given, the bill for the current month is shown.
                if (!TargetDate.HasValue) { TargetDate = DateTime.Now; }
                ViewBag.SalaryBillDetail = GetWeiXinUrl("SalaryBillDetail", null);
                ViewBag.TargetDate = TargetDate;
                SalaryBillManage manage = new SalaryBillManage(CurrentUserInfo);
                SalaryBillListFilter filter = new SalaryBillListFilter();
                // Moves back to day 1 of the same month, e.g. day 15 gives AddDays(-14); the time
                // of day is kept, since DateTime.Now carries one.
                filter.SalaryStartDate =TargetDate.Value.AddDays(1-TargetDate.Value.Day) ;
                // From day 1, adding a month and subtracting a day gives the month's last day,
                // which is correct for 28 to 31 day months alike.
                filter.SalaryEndDate = TargetDate.Value.AddDays(1 - TargetDate.Value.Day).AddMonths(1).AddDays(-1);
                filter.TypeID = this.CurrentUserInfo.TypeID;
                // A page size of 1 means only the first matching bill for the month is ever shown.
                filter.pageindex = 1;
                filter.pagesize = 1;
                ListAndTotalCount<SalaryBillRow> salaryBills = manage.GetSalaryBill(filter);
                // An empty row is passed when nothing matches, so the view always receives a
                // non-null model.
                SalaryBillRow row = new SalaryBillRow();
                if (salaryBills != null && salaryBills.List != null && salaryBills.List.Count > 0)
                {
                    row = salaryBills.List[0];
                }
                return View(row);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
    }
}
