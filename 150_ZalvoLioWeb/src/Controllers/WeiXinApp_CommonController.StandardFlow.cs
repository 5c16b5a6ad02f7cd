/*
 * Keeps the standard-flow form marker in two places: ViewBag for the view of this request, and
 * Session under one fixed key for later requests.
 */
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_CommonController : CRMWeiXinBaseController
    {
        /// <summary>
        /// 存储当前标准流程页面的“表单类型”：本页视图取 ViewBag.Obj，之后的请求取 Session
        /// </summary>
        /// <param name="obj">表单标识</param>
        protected void SetStandardFlowInfo<T>(T obj)
        {
            this.ViewBag.Obj = obj;
            this.Session["WeiXinStandardFlowObj"] = obj;
        }
    }
}
