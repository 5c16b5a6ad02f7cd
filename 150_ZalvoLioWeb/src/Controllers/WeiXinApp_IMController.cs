/*
 * MVC controller built on the WeiXin IM base controller whose Index action returns an empty
 * result.
 */
using ZalvoLio.WeiXinWeb;
using System;
using System.Web;
using System.Web.Mvc;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_IMController : CRMWeiXinIMBaseController
    {
        // GET: /WeiXinApp_IM/
        public ActionResult Index()
        {
            // EmptyResult writes nothing to the response, so the body stays empty.
            return new EmptyResult();
        }
    }
}
