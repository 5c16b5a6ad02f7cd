/*
 * Two GET actions for the WeiXin service pages. ModifyService loads a service's details by type
 * id, optionally overrides its style, and passes them to the shared ServiceCommon renderer.
 * SelectServiceStyle shows a view given the AddService URL and the supplied object type. Both
 * return null when UserExists() is false, and send any exception's message to the error page.
 */
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.SystemInterfaces;
using ZalvoLio.WeiXinWeb;
using System;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_ServiceController : CRMWeiXinAppBaseController
    {
        #region Action
        [HttpGet]
        public ActionResult ModifyService(string typeId, string style = "")
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
               
                ServiceManager manager = new ServiceManager(CurrentUserInfo);
                ServiceInfo sinfo = manager.GetServiceDetails(typeId);
                // A null or empty style keeps the loaded style; any other value, such as "list",
                // replaces it before rendering.
                if (!string.IsNullOrEmpty(style)) { sinfo.Style = style; }
                return ServiceCommon(sinfo, null);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        //选择服务样式
        [HttpGet]
        public ActionResult SelectServiceStyle(CoObjectTypeInfo coObjectType)
        {
            try
            {
                if (!UserExists())
                {
                    return null;
                }
                // The view receives the AddService link built with no extra parameters.
                ViewBag.AddServiceUrl = GetWeiXinUrl("AddService", null);
                ViewBag.CoObjectType = coObjectType;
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
