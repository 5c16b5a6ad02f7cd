using System.Web.Mvc;

using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;
using ZalvoLio.PubBusiness.DictManage;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Excel;
using System.Web.UI;
using ZalvoLio.Common.Web.Control;
using ZalvoLio.Frame.IBusinessReImp;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Model.Common;
using ZalvoLio.Common.Web.Control.ComboTreeBox;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.Gather;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.ProductModules;

namespace ZalvoLio.Web.Controllers
{
    public class GatherBaseController : CrmBaseController
    {
        protected override void Initialize(System.Web.Routing.RequestContext requestContext)
        {
            base.Initialize(requestContext);
            // Access is allowed if the company's licence type includes either the CRM or the ERP
            // module; one match is enough.
            if (ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CRM, base.CurrentUserInfo.TypeID)
                || ModuleValidateManager.Instance.IsValid(SoftWareMoudle.ERP, base.CurrentUserInfo.TypeID))
            {
                return;
            }
            else
            {
                // Throwing inside Initialize stops every action of derived controllers before it
                // runs, with a localized message and code -1.
                throw new BusinessException(UILang.Base.CRMVersion_DisabledGatherModule, null, -1);
            }
        }
    }
}
