/*
 * Controller base that blocks initialization with a BusinessException when ModuleValidateManager
 * rejects SoftWareMoudle.报价管理 for CurrentUserInfo.TypeID.
 */
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    public class PriceBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.报价管理, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledPriceModule);
            }
            // Reached only after the module check passes, so a rejected request throws before any
            // base initialization runs.
            base.Initialize(requestContext);
        }

    }
}
