/*
 * Stops any controller derived from this class from initializing unless the current user's type
 * passes the module check for SoftWareMoudle.FW_Moudle.
 */
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Web.Mvc;
using System.Web.Routing;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public class ServiceManageBaseController : CrmBaseController
    {
        protected override void Initialize(RequestContext requestContext)
        {
            // A failed check throws a BusinessException with the localized disabled-service-module
            // message, so base.Initialize is never reached.
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.FW_Moudle, this.CurrentUserInfo.TypeID))
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledServiceModule);
            }
            base.Initialize(requestContext);
        }
    }
}
