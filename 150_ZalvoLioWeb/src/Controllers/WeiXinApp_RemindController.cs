/*
 * Serves the WeChat-side detail page for a reminder message, whose id arrives as a string.
 * RemindDetail fetches the reminder through RemindManager, then InitRemindDetailViewBag fills the
 * ViewBag with its receivers and, for each related object type, the objects linked to the
 * reminder. The view takes the reminder as its model and reads those lists from the ViewBag.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    public class WeiXinApp_RemindController : CRMWeiXinBaseController
    {
        /// <summary>
        /// Adds no check of its own, so only the base module check applies to reminders.
        /// </summary>
        protected override void CheckHasMoudle()
        {
            base.CheckHasMoudle();
        }
        [HttpGet()]
        public ActionResult RemindDetail(string typeId)
        {
            try
            {
                if (!this.UserExists())
                {
                    return null;
                }
                // The reminder is fetched before the ViewBag is filled, so if this throws, none of
                // the related lists are queried and the user goes to the error page.
                ObjectRemindMessageInfo bizObject = PubBusiness.Message.RemindManager.Instance.GetRemindMessage(typeId);
                this.InitRemindDetailViewBag(typeId);

                return View(bizObject);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        void InitRemindDetailViewBag(string remindTypeId)
        {
            PubBusiness.CoObject.BasicObjectManagerDAL ooBasicObject = new PubBusiness.CoObject.BasicObjectManagerDAL();
            // Every list below is looked up from the reminder's side: the source is always
            // ObjectRemind with remindTypeId, and only the target object type changes.
            ViewBag.ReceiverDT = PubBusiness.Message.RemindManager.Instance.GetReceiverList(remindTypeId);
            ViewBag.BbsDT = null;
            // MyTask and Schedules use the longer overload with extra empty-string and null
            // arguments; the other types pass only the shared leading arguments.
            ViewBag.MyTaskDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.MyTask, 0, -1, 0, "", null, null, null, true);
            ViewBag.SchedulesDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.Schedules, 0, -1, 0, "", null, null, null, true);
            ViewBag.InterunitDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.Interunit, 0, -1, 0, true);
            ViewBag.LinkManDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.LinkMan, 0, -1, 0, true);
            ViewBag.SalesTaskDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.SalesTask, 0, -1, 0, true);
            ViewBag.SalesRegisterDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.SalesRegisterInfo, 0, -1, 0, true);
            ViewBag.ServiceDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.ServiceInfo, 0, -1, 0, true);
            ViewBag.ActivityDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.Activity, 0, -1, 0, true);
            ViewBag.FeeDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.MyFee, 0, -1, 0, true);
            ViewBag.PriceDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.Product, 0, -1, 0, true);
            ViewBag.ContractDT = ooBasicObject.SelectCoObjectListByObject(CurrentUserInfo.TypeID, CrmBizObjectType.ObjectRemind, remindTypeId, CrmBizObjectType.ContractInfo, 0, -1, 0, true);
        }
    }
}
