/*
 * Blocks every controller derived from this class unless the HT_Moudle product module is valid for
 * the current user's type. The check throws a BusinessException before base.Initialize runs.
 */
using System.Web;
using System.Web.Mvc;
using ZalvoLio.ProductModules;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    public class ContractBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // 受产品版本模块控制，没有权限访问，则弹异常
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.HT_Moudle, this.CurrentUserInfo.TypeID))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledContractModule, null, -1);
            }
            // Base initialization runs only after the module check has passed.
            base.Initialize(requestContext);
        }
    }
}
