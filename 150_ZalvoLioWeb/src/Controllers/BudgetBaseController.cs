/*
 * Gives budget controllers a shared CrmBaseController subclass whose only override passes request
 * setup straight to the base.
 */
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using System.Web.Routing;
using ZalvoLio.Frame;
using ZalvoLio.Frame.Common;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 预算方案Controller继承基类
    /// </summary>
    public class BudgetBaseController : CrmBaseController
    {
        protected override void Initialize(RequestContext requestContext)
        {
            // Calling base keeps CrmBaseController's setup for every budget request.
            base.Initialize(requestContext);
        }
    }
}
