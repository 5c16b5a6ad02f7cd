/*
 * Serves the WeChat-side detail page for one meeting, gated on the OA module. MeetDetail loads the
 * meeting through MeetManager, stores the viewer's right in the ViewBag, marks the related message
 * read and renders the view, sending any exception's message to the error page.
 */
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.WeiXinWeb;
using System;
using System.Web.Mvc;
using ZalvoLio.Business.OA;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_MeetController : CRMWeiXinBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
            ModuleValidateManager validateManager = ModuleValidateManager.Instance;
            // Either IsEssenceCRM being true or OA failing IsValid for the current user's TypeID
            // is enough to throw.
            if (validateManager.IsEssenceCRM || !(validateManager.IsValid(Frame.Const.SoftWareMoudle.OA, base.CurrentUserInfo.TypeID)))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledOAModule, null, -1);
            }
        }

        [HttpGet()]
        public ActionResult MeetDetail(int typeId)
        {
            try
            {
                // With no user the action returns null, which MVC renders as an empty response
                // rather than the error page.
                if (!this.UserExists())
                {
                    return null;
                }
                MeetManager bizObject = new MeetManager(CurrentUserInfo);

                ViewBag.HasRight = bizObject.HasRight(CurrentUserInfo.TypeID, typeId);

                base.UpdateMessageReadState(Model.CrmBizObjectType.Meet, typeId.ToString());

                return View(bizObject.GetDetail(typeId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

    }
}
