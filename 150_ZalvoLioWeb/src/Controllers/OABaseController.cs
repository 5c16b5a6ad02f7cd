/*
 * Every controller derived from this base checks, before normal MVC request initialization, that
 * the OA module is enabled for the current user's type. If it is not, the request is aborted with
 * a business exception.
 */
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;
namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// OA 模块控制器基类
    /// </summary>
    public class OABaseController
        : CrmBaseController
    {
        /// <summary>
        /// 用于对请求上下文的初始化
        /// </summary>
        /// <param name="requestContext"></param>
        protected override void Initialize(RequestContext requestContext)
        {
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.OA, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledOAModule, null, -1);
            }
            // This is reached only after the module check passes, so base initialization never
            // runs when the OA module is disabled.
            base.Initialize(requestContext);
        }
    }
}
