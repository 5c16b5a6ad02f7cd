/*
 * Stops any controller derived from this class from initializing unless the current user's type
 * passes the module check for SoftWareMoudle.GZL_Moudle.
 */
using ZalvoLio.Model;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public class WorkFlowBaseController:CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // The check runs before base.Initialize, so a failure throws the localized
            // disabled-workflow-module message and the base setup never runs.
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.GZL_Moudle, this.CurrentUserInfo.TypeID))
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledWorkFlowModule);
            }
            base.Initialize(requestContext);
        }
    }
}
