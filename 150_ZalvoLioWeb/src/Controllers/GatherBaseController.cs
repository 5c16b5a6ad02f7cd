/*
 * Lets a request into any controller derived from this class only if the current user's type has
 * either the CRMSystem or the 进销存 module valid; otherwise initialization fails with a
 * BusinessException carrying a localized message. The check runs once per request in Initialize,
 * after the CRM base setup.
 */
using System.Web.Mvc;

using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.CoObject;
using System.Web.UI;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public class GatherBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // Must run first: it sets up the controller state, and CurrentUserInfo is read from it
            // in the next line.
            base.Initialize(requestContext);
            if (ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CRMSystem, base.CurrentUserInfo.TypeID)
                || ModuleValidateManager.Instance.IsValid(SoftWareMoudle.进销存, base.CurrentUserInfo.TypeID))
            {
                return;
            }
            else
            {
                // Throwing here stops the request before any action runs, so derived actions never
                // execute without one of the two modules.
                throw new BusinessException(UILang.Base.CRMVersion_DisabledGatherModule, null, -1);
            }
        }
    }
}
