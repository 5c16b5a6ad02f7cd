/*
 * Serves the mail template management page: TemplateIndex answers GET requests with its default
 * view, passing no model and setting no ViewBag values, so it touches no manager and has no error
 * handling of its own.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.CheckAndSign;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Const;
using Newtonsoft.Json;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.BehindTask;
using DoddleReport;
using DoddleReport.OpenXml;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Comment;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 邮件处理控制器
    /// </summary>
    public partial class MailController : CrmBaseController
    {

        #region 邮件模板

        /// <summary>
        /// 邮件模板管理主页
        /// </summary>
        [HttpGet]
        public ActionResult TemplateIndex()
        {
            return View();
        }

        #endregion
    }
}
