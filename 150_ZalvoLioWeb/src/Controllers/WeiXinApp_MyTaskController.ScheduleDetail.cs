/*
 * Serves pages for a WeChat mobile task area: a schedule's result list, a schedule's detail page,
 * a task-item page and a work-trajectory page. Each action fills ViewBag with what its view needs
 * and returns that view. ScheduleResultView and ScheduleDetail catch any exception and redirect to
 * the error page with its message. ScheduleDetail and WorkTrajectory first call UserExists and
 * return null when it fails.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using System.Web.UI;
using ZalvoLio.Common.Web;
using ZalvoLio.Frame.Const;
using ZalvoLio.PubBusiness.TreeManage;
using ZalvoLio.Model;
using ZalvoLio.Frame.Common;
using ZalvoLio.WeiXinWeb;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Web.Controllers
{
    public partial class WeiXinApp_MyTaskController : CRMWeiXinAppBaseController
    {
        public ActionResult ScheduleResultView(string typeId, string from = "", bool showNoData = false)
        {
            try
            {
                var resultList = new ZalvoLio.Business.MyTask.ScheduleManager(CurrentUserInfo).GetScheduleResultList(typeId);
            
                
                foreach (var item in resultList)
                {
                    // Only items of type "result" with non-blank content are changed; all others
                    // reach the view as loaded.
                    if (item.resultType == "result" && !string.IsNullOrWhiteSpace(item.Content))
                    {
                        // An ID of 0 sends the content through LocalImageDecode; any other ID only
                        // has its line breaks converted by LineToBR.
                        if (item.ID == 0)
                        {
                            item.Content = ViewHelper.LocalImageDecode(item.Content);
                        }
                        else
                        {
                            item.Content = item.Content.LineToBR();
                        }
                    }
                }

                ViewBag.TypeId = typeId;
                ViewBag.From = from;
                ViewBag.showNoData = showNoData;
                
                return View(resultList);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }
        /// <summary>
        /// 日程详细信息
        /// </summary>
        public ActionResult ScheduleDetail(string typeId)
        {
            try
            {
                if (!UserExists())
                {
                    // ASP.NET MVC runs a null ActionResult as an empty result, so the user gets a
                    // blank response, not a redirect.
                    return null;
                }

                // If the BaiDuMapKey setting is missing, ToString throws on null and the catch
                // below redirects to the error page.
                ViewBag.MapKey = ConfigurationManager.AppSettings["BaiDuMapKey"].ToString();
                ViewBag.CurrentUserInfoTypeID = this.CurrentUserInfo.TypeID;
                ViewBag.CurrentUserInfo = this.CurrentUserInfo;
                ViewBag.EnabledKH = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.IsValid(SoftWareMoudle.CRM, CurrentUserInfo.TypeID);
                var manager = new ZalvoLio.Business.MyTask.ScheduleManager(CurrentUserInfo);
                ScheduleDetailInfo detailInfo = new ScheduleDetailInfo();
                ViewBag.ReadTotal = 0;

                // With a blank typeId the permission check, loading and read counting are skipped.
                // The view then gets an empty ScheduleDetailInfo and no AllowEdit value, while the
                // receiver lookup and the message read-state update below still run with the blank
                // id.
                if (!string.IsNullOrWhiteSpace(typeId))
                {
                    ObjectReadManager objectReadManager = new ObjectReadManager(CurrentUserInfo);
                    OperationRightType operationRight;
                    int operationRightLong = 0;
                    string creatorTypeId = "";
                    ZalvoLio.PubBusiness.RightManage.RightManager rightManager = new ZalvoLio.PubBusiness.RightManage.RightManager(CurrentUserInfo);
                    rightManager.GetSingleRecordRight(
                        CrmBizObjectType.Schedule,
                        RightModuleOpType.GetRecords,
                        RightModuleViewType.Schedule,
                        typeId,
                        out operationRightLong, out creatorTypeId);
                    // GetSingleRecordRight returns the right as an int, so it is cast
                    // into the flags enum; any nonzero value counts as some access and only None
                    // is refused.
                    operationRight = (OperationRightType)operationRightLong;
                    if (operationRight == OperationRightType.None)
                    {
                        return RedirectToErrorPage("您没有权限查看该日程。");
                    }

                    detailInfo = manager.GetSchedule(typeId);
                    if (detailInfo.CreatorTypeID != CurrentUserInfo.TypeID) // 创建者访问记录不统计
                    {
                        objectReadManager.UpdateObjectRead(CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, typeId);
                    }
                    // The total is read after the update, so it already includes this visit when
                    // the viewer is not the creator.
                    detailInfo.ReadCount = objectReadManager.GetObjectReadTotal(CrmBizObjectType.Schedule, typeId);

                    // EditAll allows editing by anyone. EditSelf allows it only for the creator.
                    // For example, a non-creator whose right has EditSelf but not EditAll gets
                    // false.
                    ViewBag.AllowEdit = (CurrentUserInfo.TypeID == detailInfo.CreatorTypeID && ((operationRight & OperationRightType.EditSelf)) != 0) || ((operationRight & OperationRightType.EditAll) != 0);
                }

                var receiverList = manager.GetScheduleCoEmployeeList(typeId, ActionCoEmployeeType.Receiver);
                // IsReceiver is true when any receiver on the schedule has the current user's
                // TypeID.
                ViewBag.IsReceiver = receiverList.Find(item => item.TypeID == CurrentUserInfo.TypeID) != null;

                ViewBag.ScheduleDetailUrl = GetWeiXinUrl("ScheduleDetail");
                // This marks the current user's messages for this schedule as read.
                UpdateMessageReadState(CrmBizObjectType.Schedule, typeId);
                return View(detailInfo);
            }
            catch (Exception e)
            {
                return RedirectToErrorPage(e.Message);
            }
        }

        /// <summary>
        /// 任务事项
        /// </summary>
        /// <param name="index">今日 参数为1，全部 参数为0</param>
        public ActionResult TaskItemView(int index)
        {
            // Unlike the other actions, this one does no UserExists check. It takes CRM access
            // from the list of modules the user has rights to, not from IsValid.
            var modules = ZalvoLio.PubBusiness.ProductModules.ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
            ViewBag.EnabledKH = modules.Contains(SoftWareMoudle.CRM);
            ViewBag.Index = index;
            return View();
        }

        /// <summary>
        /// 工作轨迹
        /// </summary>
        public ActionResult WorkTrajectory()
        {
            if (!UserExists())
            {
                return null;
            }

            var rightManager = new ZalvoLio.PubBusiness.RightManage.RightManager(CurrentUserInfo);
            // Only ViewRightType.None is refused; any other view right opens the page.
            if (rightManager.GetViewRight(RightModuleViewType.WorkTrajectory) == ViewRightType.None)
            {
                return RedirectToErrorPage("您没有权限查看工作轨迹。");
            }

            return View();
        }
    }
}
