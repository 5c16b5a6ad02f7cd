/*
 * Renders the action-plan settings page with a configuration object and the user's task reports in
 * ViewBag. If either step throws, it redirects to the error page with the exception message.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    ///     行动计划设置控制器
    /// </summary>
    public class ActionManageController : CrmBaseController
    {
        #region Index

        /// <summary>
        ///     负责选项展示
        /// </summary>
        /// <returns></returns>
        [HttpGet]
        public ActionResult Index()
        {
            try
            {
                // Reports are fetched for the current user's TypeID in the "Task" category.
                ViewBag.ReportLst = new CustomReportManager().GetList(CurrentUserInfo.TypeID, "Task", -1, "");
                return View(ConfigBuilder.Create<ActionConfigInfo>(true));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }
}
