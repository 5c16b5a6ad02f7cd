/*
 * Serves the personal-task pages: a paged task-tracking list, the event (schedule) page, a
 * create/edit form for event tasks with its JSON save action, and an iframe listing co-object
 * types for a task. Each action catches any exception. Page actions redirect to the error page
 * with the message, and the save action returns the exception as JSON. The GET form sends objectA
 * and objectATypeId to the view in ViewBag, and the POST action accepts them again.
 */
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Model;
using ZalvoLio.ProductModules;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 个人任务控制器
    /// </summary>
    public partial class PersonalTaskController : MyTaskBaseController
    {
        #region ==========个人任务============

        #region ========追踪任务========
        /// <summary>
        /// 任务追踪
        /// </summary>
        [HttpGet]
        public ActionResult Tracks(MyTaskFilter filter, int? pageIndex, int? pageSize)
        {
            try
            {
                // Missing paging values default to page 1 with 30 rows, so a request with no
                // paging arguments gets rows 1–30.
                if (!pageIndex.HasValue)
                    pageIndex = 1;

                if (!pageSize.HasValue)
                    pageSize = 30;

                // Null or empty text filters become string.Empty; other values are URL-decoded
                // before filtering.
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                // The decoded filter goes to the view so the search fields can be shown again.
                ViewBag.Filter = filter;
                var pagedList = new ZalvoLio.BLL.MyTaskManager().GetMyTaskTraceList(filter, pageIndex.Value, pageSize.Value, string.Empty);
                return View(pagedList);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion


        #region ========日程========
        /// <summary>
        /// 日程界面
        /// </summary>
        [HttpGet]
        public ActionResult Event()
        {
            try
            {
                // Reuses the shared list action, fixed to the PersonalTask type.
                return PersonalTaskList(TaskType.PersonalTask);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 新建/编辑日程
        /// </summary>
        [HttpGet]
        public ActionResult EventTaskOperation(string typeId, CrmBizObjectType? objectA = null, string objectATypeId = "")
        {
            try
            {
                var rightMag = new RightManager();
                MyTaskDetailInfo model;
                // A blank typeId means a new task, which gets the add-right check and a default
                // model in Doing state with the current user's department.
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    rightMag.HasOperationRight(RightModuleOpType.MyTaskOper, OperationRightType.Add);
                    model = new MyTaskDetailInfo { Status = TaskCompleteStateType.Doing, Department = CurrentUserInfo.DepartmentTypeId, DepartmentName = CurrentUserInfo.DepartmentName };
                }
                else
                {
                    // An existing task gets a single-record edit-right check before it is loaded
                    // by id.
                    rightMag.HasSingleRecordEditRight(CrmBizObjectType.MyTask, RightModuleOpType.MyTaskOper, RightModuleViewType.MyTaskView, typeId);
                    model = new ZalvoLio.BLL.MyTaskManager().GetMyTask(typeId);
                }

                // Modules licensed for the current user decide the EnabledFY and EnabledKH view
                // flags.
                var validatoryList = ModuleValidateManager.Instance.ModulesOfHasRight(CurrentUserInfo.TypeID);

                ViewBag.EnabledFY = validatoryList.Contains(SoftWareMoudle.FY_Moudle);
                ViewBag.EnabledKH = validatoryList.Contains(SoftWareMoudle.KH_Moudle);
                SetTaskCoObjectViewBag(model.TypeID, TaskType.PersonalTask);

                // The linked object is only used when both its type and id are given, and only the
                // Interunit type is handled; other types are ignored here.
                if (objectA != null && !string.IsNullOrWhiteSpace(objectATypeId))
                {
                    var objectAType = objectA.Value;
                    switch (objectAType)
                    {
                        case CrmBizObjectType.Interunit:
                            var interunitInfo = new InterunitManager().GetInterunitInfo(objectATypeId);
                            // Serialized as a one-element JSON list of {id, Name} so the form can
                            // show the linked interunit as already chosen.
                            ViewBag.InterunitLst = (new List<object> { new { id = interunitInfo.TypeID, Name = interunitInfo.Name } }).ToJsonString();
                            break;
                    }
                }

                // Loads the attachments stored against this task's TypeID.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter { CobjectType = CrmBizObjectType.MyTask, CobjectTypeID = model.TypeID });

                // Passed back to the view so the POST can send them again on save.
                ViewBag.objectA = objectA;
                ViewBag.objectATypeId = objectATypeId;

                return View(model);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 新建/编辑日程
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult EventTaskOperation(MyTaskDetailInfo model, string exectorLst, string receiverLst, string interunitLst, string feeLst, string cotasklst, string addAnnexLst, string deletedAnnexLst, CrmBizObjectType? objectA, string objectATypeId)
        {
            try
            {
                // Each list field is a comma-separated id string. For example, "a,b" becomes
                // ["a","b"], while null or whitespace becomes an empty list.
                List<string> lstExector = string.IsNullOrWhiteSpace(exectorLst) ? new List<string>() : exectorLst.Split(',').ToList();
                List<string> lstReceiver = string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList();
                List<string> lstFee = string.IsNullOrWhiteSpace(feeLst) ? new List<string>() : feeLst.Split(',').ToList();
                List<string> lstInterunit = string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList();
                List<string> lstCotask = string.IsNullOrWhiteSpace(cotasklst) ? new List<string>() : cotasklst.Split(',').ToList();
                // The posted content is URL-decoded, then passed through LocalImageEncode before
                // saving.
                model.Content = ViewHelper.LocalImageEncode(Server.UrlDecode(model.Content));
                // The flag is set to PersonalTask whatever value was posted.
                model.Flag = TaskType.PersonalTask;
                // A blank TypeID creates a task and passes the linked object along. Otherwise the
                // task is edited with the remaining optional arguments null or empty, so objectA
                // only affects creation.
                if (string.IsNullOrWhiteSpace(model.TypeID))
                    new ZalvoLio.BLL.MyTaskManager().CreateMyEventTask(model, lstExector, lstReceiver, lstInterunit, lstFee, lstCotask, objectA, objectATypeId);
                else
                    new ZalvoLio.BLL.MyTaskManager().EditMyTask(model, lstExector, lstReceiver, lstInterunit, lstFee, lstCotask, (List<string>)null, (Dictionary<string, object>)null, (string[])null, "");
                // Attachment changes run after the task save and use model.TypeID as the owner.
                UploadAnnex(addAnnexLst, model.TypeID, CrmBizObjectType.MyTask);
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.MyTask);
                return CrmJson(model.TypeID);
            }
            catch (Exception ex)
            {
                // A failure is returned as a JSON result rather than a redirect, for the calling
                // script.
                return CrmJson(ex);
            }
        }
        #endregion

        /// <summary>
        /// 协作任务Iframe
        /// </summary>
        [HttpGet]
        public ActionResult coTaskDetail(string taskTypeId)
        {
            try
            {
                ViewBag.TypeID = taskTypeId;
                // Customer config gives two co-object type lists: the checked ones (true) and all
                // of them (false).
                var configInfo = ConfigBuilder.Create<CustomerConfigInfo>(true);
                ViewBag.CheckedCoObjectTypes = configInfo.GetCoObjectTypes(true);
                ViewBag.AllCoObjectTypes = configInfo.GetCoObjectTypes(false);
                return View();
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }
        #endregion
    }

}
