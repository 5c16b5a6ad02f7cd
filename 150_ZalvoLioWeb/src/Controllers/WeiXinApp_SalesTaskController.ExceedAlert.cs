/*
 * Renders the WeChat page for sales-task over-target alerts by filling ViewBag with the detail and
 * add-task URLs, the employee whose tasks are shown, and a date range. A non-blank EmployeeTypeID
 * shows that employee; otherwise the current user is shown. Any exception redirects to the error
 * page.
 */
using System;
using System.Web;
using System.Web.Mvc;


using ZalvoLio.Business.SystemManage;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.CodeRule;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Dict;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.WeiXinManage;


namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 销售任务
    /// </summary>
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 销售任务超额提醒页面
        /// </summary>
        [HttpGet]
        public ActionResult SalesTaskExceedAlertList(string EmployeeTypeID,string StartDate, String EndDate)
        {
            ActionResult result = null;
            try
            {
                // Without a current user the action returns a null ActionResult and never reaches
                // the view.
                if (!this.UserExists()) return result;
                ViewBag.SalesTaskDetailUrl = GetWeiXinUrl("SalesTaskDetail");
                ViewBag.AddSalesTaskUrl = GetWeiXinUrl("AddSalesTask"); 

                // A supplied id means another employee's list, so IsSelf is false and the passed
                // dates are honoured.
                if (!string.IsNullOrWhiteSpace(EmployeeTypeID))
                {
                    ViewBag.IsSelf = false;
                    ViewBag.EmployeeTypeID = EmployeeTypeID;

                    ZalvoLio.Model.EmployeeInfo wkInfo = new ZalvoLio.Business.SystemManage.EmployeeManager(CurrentUserInfo).GetEmployeeInfoByTypeId(EmployeeTypeID);
                    if (wkInfo != null)
                    {
                        ViewBag.EmployeeName = wkInfo.Name;
                    }
                    else
                    {
                        // An unknown id still renders, with an empty name rather than null.
                        ViewBag.EmployeeName = "";
                    }
                    // Blank dates default to a month before today through today, so on the 15th
                    // the start is the 15th of the previous month; supplied dates are reformatted
                    // as yyyy-MM-dd, and an unparseable one throws.
                    ViewBag.STime = string.IsNullOrWhiteSpace(StartDate) ? DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd") : Convert.ToDateTime(StartDate).ToString("yyyy-MM-dd");
                    ViewBag.ETime = string.IsNullOrWhiteSpace(EndDate) ? DateTime.Today.ToString("yyyy-MM-dd") : Convert.ToDateTime(EndDate).ToString("yyyy-MM-dd");
                }
                else
                {
                    ViewBag.EmployeeTypeID = CurrentUserInfo.TypeID;
                    ViewBag.EmployeeName = CurrentUserInfo.Name;
                    ViewBag.IsSelf = true;
                    // The self view ignores StartDate and EndDate and always uses the one-month
                    // range.
                    ViewBag.STime = DateTime.Today.AddMonths(-1).ToString("yyyy-MM-dd");
                    ViewBag.ETime = DateTime.Today.ToString("yyyy-MM-dd");
                }

                result = View();
            }
            catch (Exception ex)
            {
                // Any failure, including a bad date string, shows the exception message on the
                // error page.
                result = RedirectToErrorPage(ex.Message);
            }

            return result;
        }
    }
}
