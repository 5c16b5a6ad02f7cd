/*
 * Rejects the request with a business exception when the module check for HD_Moudle fails for the
 * current user's type ID; otherwise it continues with the normal controller initialization.
 */
using System.Linq.Expressions;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Frame;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Web.Routing;
using ZalvoLio.Comment;
using CheckAndSign = ZalvoLio.CheckAndSign;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;
using System.Security.Cryptography;
using System.Web;
using ZalvoLio.Web.Models;

namespace ZalvoLio.Web.Controllers
{
    public class ActivityBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            // The check runs before base.Initialize. If it fails, the base initialization is
            // skipped entirely.
            if (!ModuleValidateManager.Instance.IsValid(SoftWareMoudle.HD_Moudle, CurrentUserInfo.TypeID))
            {
                throw new BusinessException(ZalvoLio.Common.Resources.UILang.Base.CRMVersion_DisabledActivityModule);
            }

            base.Initialize(requestContext);
        }
    }
}
