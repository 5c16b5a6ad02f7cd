/*
 * Serves the mobile schedule pages: a detail view, a form for completing a schedule, and a POST
 * that marks a schedule completed. The detail action collects co-workers, comments and, depending
 * on a module right, linked interunits into ViewBag, then renders the schedule itself. Failures on
 * the page actions redirect to an error page, while the POST reports them as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Frame.Const;
using ZalvoLio.ProductModules;
using ZalvoLio.BLL;
using ZalvoLio.Model;


namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {

        public ActionResult ViewScheduleDetail(string sid)
        {
            try
            {
                var graspProducts = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);
                // Interunits are loaded only when the current user's type holds the machinery
                // module; EnabledKH exposes the same flag to the view.
                bool canProEquipment = graspProducts.Contains(SoftWareMoudle.Industry_Machinery_WSRM);
                ViewBag.EnabledKH = canProEquipment;

                RightManager rm = new RightManager();
                int result = 0;
                string errorMsg = "";
                rm.GetSingleRecordRight(CrmBizObjectType.CrmSchedule, RightModuleOpType.Modify, RightModuleViewType.Detail, sid, out result, out errorMsg);

                ScheduleManager scheduleMgr = new ScheduleManager();
                #region 加载协作人员
                List<EmployeeInfo> lst_Employee = scheduleMgr.GetScheduleCoEmployeeList(sid, ActionCoEmployeeType.CoWorker);
                ViewBag.Receiverlst = lst_Employee;
                #endregion
                if (canProEquipment)
                {
                    List<InterunitInfo> interunits = scheduleMgr.GetScheduleCoInterunitList(sid);
                    ViewBag.InterunitLst = interunits;
                }
                else
                {
                    // Set to null explicitly so the view sees no interunit list when the module
                    // right is missing.
                    ViewBag.InterunitLst = null;
                }


                #region 加载回复评论内容
                //加载回复评论内容
                ViewBag.CommentList = new ScheduleManager().GetScheduleCommentList(sid);

                #endregion

                ScheduleDetailInfo scheduleInfo = new ScheduleManager().GetSchedule(sid);
                return View(scheduleInfo);
            }
            catch (Exception ex)
            {
                // The exception message is shown on the error page in place of the detail view.
                return RedirectToErrorPage(ex.Message);
            }
        }


        [CrmHandleError]
        [HttpPost]
        public ActionResult SetScheduleStatus(string typeID)
        {
            try
            {
                PersonalManager personalMgr = new PersonalManager();
                // The typeID parameter is passed to SetScheduleCompleted.
                personalMgr.SetScheduleCompleted(typeID);
                return this.CrmJson(true);
            }
            catch (Exception ex)
            {
                // An exception is sent back as a JSON result rather than a redirect.
                return this.CrmJson(ex);
            }
        }

        [HttpGet]
        public ActionResult SetScheduleComplete(string typeID)
        {
            try
            {
                // No data is loaded here; the view only receives typeID through ViewBag.
                ViewBag.TypeID = typeID;
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }


    }
}
