/*
 * Base class for sales-assistant controllers. Initialization throws a BusinessException with a
 * localized message when the sales-task module is not valid for the current user's TypeID.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    ///销售助手控制器基类
    /// </summary>
    public class SaleManageBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // The check runs before base.Initialize, so a disabled module stops the request before
            // base setup.
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.SalesTask, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledSalesTaskModule, null, -1);
            }
            base.Initialize(requestContext);
        }
    }
}
