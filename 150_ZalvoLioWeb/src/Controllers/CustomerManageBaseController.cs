/*
 * Stops every derived controller from initializing unless the current user's TypeID is valid for
 * the KH_Moudle module, throwing a BusinessException with a localized message otherwise.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

using ComConst = ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 客户管理模块下的Controller的基类，实现了互联单位模块的模块版本控制控制
    /// </summary>
    public class CustomerManageBaseController : CrmBaseController
    {
        protected override void Initialize(RequestContext requestContext)
        {
            // Runs before base.Initialize, so a denied request stops before any base setup.
            if (!ModuleValidateManager.Instance.IsValid(ComConst.SoftWareMoudle.KH_Moudle, CurrentUserInfo.TypeID)) {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);
            }

            base.Initialize(requestContext);
        }
    }
}
