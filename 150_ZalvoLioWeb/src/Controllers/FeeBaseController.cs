/*
 * Blocks requests to derived controllers when the fee module is not valid for the current user's
 * type, throwing a business error.
 */
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Web.Routing;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers  {

    public class FeeBaseController: CrmBaseController {

        protected override void Initialize(RequestContext requestContext) {

            if(!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.FeeMgr,CurrentUserInfo.TypeID)) {
                throw new BusinessException(Resources.UILang.Base.CRMVersion_DisabledFeeModule,null,-1);
            }

            // Base initialization runs only after the module check passes.
            base.Initialize(requestContext);
        }
    }
}
