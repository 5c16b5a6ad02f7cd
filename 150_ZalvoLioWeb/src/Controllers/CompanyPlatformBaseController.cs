/*
 * Base controller for the public-pool (GSPT) module. Before any base setup it asks
 * ModuleValidateManager whether the module is valid for the current user's TypeID, and if not it
 * throws a BusinessException carrying the localized disabled-module message.
 */
using System.Web.Routing;

using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers {
    /// <summary>
    /// ZalvoLio公海模块（包括公共客户、公共联系人）默认控制器
    /// 本控制需要验证公海模块有效性和需要权限限制
    /// </summary>
    public class CompanyPlatformBaseController : CrmBaseController {

        #region Override Method

        protected override void Initialize(RequestContext requestContext) {

            //检查当前产品是否支持CRM公海模块
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GSPT_Moudle, CurrentUserInfo.TypeID))
                throw new BusinessException(Base.CRMVersion_DisabledCompanyPlatformModule);
                
            // Reached only after the module check passes, so base initialization never runs when
            // the module is disabled.
            base.Initialize(requestContext);
        }
        #endregion
    }
}
