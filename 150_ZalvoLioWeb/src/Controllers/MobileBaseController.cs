/*
 * Blocks mobile requests for product modules the current user's type is not licensed for. Before
 * MVC initialization, it reads the "module" route value and matches it against ten module names.
 * For a match, it asks ModuleValidateManager whether CurrentUserInfo.TypeID may use that module,
 * and throws a BusinessException carrying a localized message if not. Any other module name passes
 * through unchecked, and base initialization runs only once the check has passed.
 */
using System.Web.Routing;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// Controllers deriving from this class inherit the module check, so every action on them is
    /// gated before it can run.
    /// </summary>
    public class MobileBaseController : CrmBaseController
    {
        protected override void Initialize(RequestContext requestContext)
        {
            var routeValues = requestContext.RouteData.Values;
            // The value comes from the route's {module} segment. If the route has no such key, the
            // dictionary yields null and ToString throws before any module check runs.
            var moduleName = routeValues["module"].ToString();
            // String switch matching is ordinal and case-sensitive, so "activity" or "CONTRACT"
            // matches no case and skips the check entirely.
            switch (moduleName)
            {
                // Each case pairs a route name with a SoftWareMoudle member and a message key, and
                // the names need not match: "Fee" maps to FeeMgr, "Task" to TaskMgr with the
                // MyTask message.
                case "Activity":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Activity, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledActivityModule);
                    }
                    break;
                case "Contract":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Contract, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledContractModule);
                    }
                    break;
                case "Fee":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.FeeMgr, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledFeeModule);
                    }
                    break;
                case "Price":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.PriceMgr, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledPriceModule);
                    }
                    break;
                case "WorkFlow":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.工作流, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledWorkFlowModule);
                    }
                    break;
                case "CompanyPlatform":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CompanyPlatform, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledCompanyPlatformModule);
                    }
                    break;
                case "Task":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.TaskMgr, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledMyTaskModule);
                    }
                    break;
                // The route name "Customer" is checked against SoftWareMoudle.Customer and reports
                // the Interunit message, so the message key does not share the route name's
                // spelling.
                case "Customer":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Customer, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledInterunitModule);
                    }
                    break;
                case "OA":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.OA, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledOAModule);
                    }
                    break;
                case "Schedule":
                    if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Schedule, CurrentUserInfo.TypeID))
                    {
                        throw new BusinessException(UILang.Base.CRMVersion_DisabledScheduleModule);
                    }
                    break;
            }
            // This is reached only when no exception was thrown, so a denied request never
            // completes base controller setup.
            base.Initialize(requestContext);
        }
    }
}
