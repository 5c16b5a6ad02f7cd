/*
 * Serves two GET pages for WeChat sales tasks: ModifySalesTask loads a task by id, optionally
 * swaps its style, and passes it to CommonSalesTask to render. SelectSalesTaskStyle gives its view
 * the AddSalesTask link and the object type. Both return null when no user exists and redirect any
 * exception's message to the error page.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using ZalvoLio.Model;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Common;
using ZalvoLio.Frame.Common;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_SalesTaskController : CRMWeiXinAppBaseController
    {
       [HttpGet]
       public ActionResult ModifySalesTask(string typeId  ,  string style="")
       {
            try
            {
                // With no current user the action returns null instead of a view, so nothing below
                // runs.
                if (!UserExists())
                    return null;
                LoginUserInfo userInfo = this.CurrentUserInfo;

                SalesTaskManager salesTaskManager = new SalesTaskManager(this.CurrentUserInfo);
                SalesTaskInfo salesTaskInfo = salesTaskManager.GetSalesTaskDetail(typeId);

                // A non-empty style replaces the loaded task's style, and ChangeStyle tells the
                // view which case applies.
                if (!string.IsNullOrEmpty(style))
                {
                    salesTaskInfo.Style = style;
                    this.ViewBag.ChangeStyle = true;
                }
                else {
                    this.ViewBag.ChangeStyle = false;
                }
                // The same manager is handed on, so shared rendering works under this user.
                return this.CommonSalesTask(salesTaskInfo, salesTaskManager);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        [HttpGet]
        public ActionResult SelectSalesTaskStyle(CoObjectTypeInfo coObjectType)
        {
            try
            {
                if (!UserExists())
                    return null;

                // The view uses this link to go on to AddSalesTask.
                ViewBag.AddSalesTaskUrl = base.GetWeiXinUrl("AddSalesTask", null);
                ViewBag.CoObjectType = coObjectType;

                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

    }
}
