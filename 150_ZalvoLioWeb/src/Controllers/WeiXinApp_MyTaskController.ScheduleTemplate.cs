/*
 * Serves the WeChat-side pages for the current user's work records and for choosing a schedule
 * template. Each action first checks that a user exists, returns a null result if not, and sends
 * any exception's message to the error page. The template chooser fills ViewBag with the requested
 * object type, a ScheduleWrite URL and the user's last-used style id, then renders every schedule
 * style.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Mvc.Ajax;
using ZalvoLio.Frame.Const;
using ZalvoLio.Business.MyTask;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.WeiXinWeb;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 微信端-我的工作Controller
    /// </summary>
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 我的工作记录Index
        /// </summary>
        /// <returns></returns>
        public ActionResult WorkTraceOwn()
        {
            try
            {
                if (!this.UserExists())
                {
                    // A null action result makes MVC send an empty response, so no view renders.
                    return null;
                }


                // The view receives the employee type id through ViewBag.
                ViewBag.CurrEmployeeTypeID = CurrentUserInfo.TypeID;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #region 选择模版

        /// <summary>
        /// 选择模版
        /// </summary>
        /// <param name="coObjectType"></param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult ScheduleTemplateChoose(CoObjectTypeInfo coObjectType)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }
                ViewBag.coObjectType = coObjectType;
                // No route values are passed when building this URL.
                ViewBag.AddScheduleSign = GetWeiXinUrl("ScheduleWrite", null);

                int scheduleStyleId = UserHelper.CurrentUserConfigInfo.ScheduleStyleId; //上次使用日程模版
                ViewBag.ScheduleStyleId = scheduleStyleId;

                // The manager is built with the current user's info.
                ScheduleTemplateManager manage = new ScheduleTemplateManager(this.CurrentUserInfo);
                ListAndTotalCount<ScheduleStyleInfo> rvResult = manage.GetAllScheduleStyle();
                // Only the list reaches the view; the total count is dropped.
                return View(rvResult.List);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        #endregion
    }
}
