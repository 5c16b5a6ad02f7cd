/*
 * Serves the WeChat-side detail page for a meeting room, behind the same OA module gate as the
 * meeting page. MeetRoomDetail marks the room's message read, then loads the detail through
 * MeetRoomManager; any exception along the way, including one from the read-state update, sends
 * the user to the error page with its message.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.PubBusiness.ProductModules;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.Business.OA;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_MeetRoomController : CRMWeiXinBaseController
    {
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
            ModuleValidateManager validateManager = ModuleValidateManager.Instance;
            if (validateManager.IsEssenceCRM || !(validateManager.IsValid(Frame.Const.SoftWareMoudle.OA, base.CurrentUserInfo.TypeID)))
            {
                throw new BusinessException(UILang.Base.CRMVersion_DisabledOAModule, null, -1);
            }
        }
        [HttpGet()]
        public ActionResult MeetRoomDetail(int typeId)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }
                // The message is marked read before the detail is fetched, so a failing GetDetail
                // still leaves it read.
                base.UpdateMessageReadState(Model.CrmBizObjectType.MeetRoom, typeId.ToString());
                return View(new MeetRoomManager(CurrentUserInfo).GetDetail(typeId));
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

    }
}
