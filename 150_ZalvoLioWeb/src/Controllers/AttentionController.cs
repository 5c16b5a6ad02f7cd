/*
 * Shows the attention page and answers removal posts with an "OK" JSON reply. CrmHandleError turns
 * exceptions in Remove into a JSON error body.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 关注功能控制器
    /// </summary>
    public class AttentionController : CrmBaseController
    {
        [HttpGet]
        public ActionResult Index()
        {
            return View();
        }

        [CrmHandleError]
        [HttpPost]
        public ActionResult Remove(string ids)
        {
            return CrmJson("OK");
        }
    }
}
