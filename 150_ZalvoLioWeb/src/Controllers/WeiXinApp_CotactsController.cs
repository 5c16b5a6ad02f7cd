/*
 * Renders a single view behind a user check, returning an empty response when the check fails and
 * redirecting to an error page on any exception.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Common;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_CotactsController : CRMWeiXinBaseController
    {

        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }

        public ActionResult Index()
        {
            try
            {
                if (!UserExists())
                {
                    // MVC treats a null action result as an empty result, so no view is rendered.
                    return null;
                }
                return View();
            }
            catch (Exception ex)
            {
                return this.RedirectToErrorPage(ex.Message);
            }
        }

    }
}
