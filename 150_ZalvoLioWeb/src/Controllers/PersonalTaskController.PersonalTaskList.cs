/*
 * Serves a personal task list in two steps: a private helper renders the list page with a title
 * and a TaskType chosen from an optional task type, plus a flag for the add right, and a POST
 * action returns one page of tasks as JSON. The POST action cleans the filter's text fields before
 * the query and returns any exception as a JSON result instead of throwing it.
 */
using System;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.BLL;
namespace ZalvoLio.Web.Controllers
{
    public partial class PersonalTaskController : MyTaskBaseController
    {
        private ActionResult PersonalTaskList(TaskType? taskType)
        {

            RightManager rightManager = new RightManager();
            // The operation right is read for the my-task module, with an empty string as the
            // second argument.
            OperationRightType operationRight = rightManager.GetOperationRight(RightModuleOpType.MyTaskOper, "");
            // Add is true only when every bit of Add is present in the combined operation
            // right flags.
            ViewBag.Add = (operationRight & OperationRightType.Add) == OperationRightType.Add; //创建分派权限
            // With no task type, the view gets the all-targets title and a null TaskType.
            if (!taskType.HasValue)
            {
                ViewBag.Title = "全部目标";
                ViewBag.TaskType = null;
            }
            else
            {
                switch (taskType.Value)
                {
                    case TaskType.Day:
                        ViewBag.Title = "日目标";
                        break;

                    case TaskType.Week:
                        ViewBag.Title = "周目标";
                        break;

                    case TaskType.Month:
                        ViewBag.Title = "月目标";
                        break;

                    case TaskType.Year:
                        ViewBag.Title = "年目标";
                        break;

                    // Any TaskType value not listed above gets this fallback title.
                    default:
                        ViewBag.Title = "事件目标";
                        break;
                }
                ViewBag.TaskType = taskType.Value;
            }
            return View("PersonalTaskList");
        }

        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult PersonalTaskList(ZalvoLio.Model.MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                // ReportType is set to zero whatever the client sent.
                filter.ReportType = 0;
                // Null and empty text both become string.Empty, and other values are URL-decoded,
                // so "a%20b" becomes "a b".
                filter.Keywords = string.IsNullOrEmpty(filter.Keywords) ? string.Empty : Server.UrlDecode(filter.Keywords);
                filter.CreatorName = string.IsNullOrEmpty(filter.CreatorName) ? string.Empty : Server.UrlDecode(filter.CreatorName);
                filter.ExcutorName = string.IsNullOrEmpty(filter.ExcutorName) ? string.Empty : Server.UrlDecode(filter.ExcutorName);
                ListAndTotalCount<MyTaskBaseInfo> data = new MyTaskManager().GetMyTaskList(filter, pageIndex, pageSize, string.Empty);
                return CrmJson(data);
            }
            catch (Exception ex)
            {
                // The exception goes back to the client through CrmJson instead of propagating.
                return CrmJson(ex);
            }
        }

    }
}
