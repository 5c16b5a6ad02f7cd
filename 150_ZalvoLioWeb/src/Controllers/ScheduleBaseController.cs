/*
 * Before MVC initialization runs, it checks the current user's type against the module validator
 * and throws a business exception if the schedule module is unavailable, so no derived controller
 * is ever set up for that user.
 */
using System.Web;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 待办模块控制器基类
    /// </summary>
    public class ScheduleBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.Schedule, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledScheduleModule, null, -1);
            }
            // Base initialization runs only after the check passes; a disabled module stops the
            // request first.
            base.Initialize(requestContext);
        }
    }
}
