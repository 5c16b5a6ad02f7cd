/*
 * Gates every controller derived from this base on the MyTask module being enabled for the current
 * user's type, and exposes whether the OA module is enabled too.
 */
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Web;
using System.Web.Routing;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 我的工作控制器基类
    /// </summary>
    public class MyTaskBaseController : CrmBaseController
    {
        /// <summary>
        /// Re-evaluated on every read; nothing is cached.
        /// </summary>
        public bool EnabledSchedule
        {
            get{
                return ModuleValidateManager.Instance.IsValid(SoftWareMoudle.OA,
                    base.CurrentUserInfo.TypeID);
            }
        }
        protected override void Initialize( RequestContext requestContext )
        {
            // This check runs before base initialization, so a disabled module aborts the request
            // with a localized BusinessException.
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.MyTask, base.CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledMyTaskModule);
            }
            base.Initialize( requestContext );
        }

    }  
}
