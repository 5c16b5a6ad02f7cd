/*
 * Clears the LoignInterunitInfo session entry on POST and answers "OK" through CrmJson, or returns
 * the exception through CrmJson if that fails.
 */
using System;
using System.Web.Mvc;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 请求--请求登录
    /// </summary>	
    public class RequestLoginController : CrmBaseController
    {

        [HttpPost]
        public ActionResult logout()
        {
            try
            {
                Session["LoignInterunitInfo"] = null;
                return CrmJson("OK");
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
