/*
 * Builds the data a task view needs, mostly as JSON arrays of id/name objects for linked
 * executors, receivers, interunits, fees, co-tasks, sales tasks and unfinished event tasks. Each
 * array starts as "[]", so the view gets valid JSON even when nothing loads. The six linked lists
 * and the annex list load only for a non-blank taskTypeId. The unfinished event tasks load only
 * when the task type is Event, with or without an id. One serializer is shared, and each list is
 * written into its own StringWriter.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using Newtonsoft.Json;
using ZalvoLio.Frame.Const;

namespace ZalvoLio.Web.Controllers
{
    public partial class PersonalTaskController : MyTaskBaseController
    {
        public void SetTaskCoObjectViewBag(string taskTypeId, TaskType?tasktype) {
            // These defaults hold for a blank taskTypeId, and the unfinished-event default also
            // holds for non-event types or an empty result.
            ViewBag.ExectorLst = "[]";
            ViewBag.ReceiverLst = "[]";
            ViewBag.InterunitLst = "[]";
            ViewBag.FeeLst = "[]";
            ViewBag.CoTaskLst = "[]";
            ViewBag.NotFinishedEventTaskLst = "[]";
            ViewBag.CoSalesTaskLst = "[]";
            List<Model.MyTaskBaseInfo> sourceViews;

            // A null tasktype compares unequal to Event, so it takes the else branch like any
            // other type.
            if (tasktype == TaskType.Event)
            {
                // Keyed by the current user's TypeID rather than taskTypeId, so this list can fill
                // before the task has an id.
                sourceViews = new MyTaskManager().GetNotFinishedEventTaskViewList(CurrentUserInfo.TypeID);
            }
            else {
                sourceViews = null;
            }
            // This first writer holds only the executor JSON; every later list gets a fresh
            // writer.
            StringWriter writer = new StringWriter();
            var json = new JsonSerializer();

            if (!string.IsNullOrWhiteSpace(taskTypeId))
            {
                MyTaskManager myTaskManager = new MyTaskManager();
                var exectorNodes = myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.Exector, taskTypeId);
                var ReceiverNodes = myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.Receiver, taskTypeId);
                var InterunitNodes = myTaskManager.GetMyTaskCoInterunitList(taskTypeId);
                var FeeNodes = myTaskManager.GetMyTaskCoFeeList(taskTypeId);
                var CoTaskNodes = myTaskManager.GetMyEventTaskCoMyTask(taskTypeId);
                var CoSalesTaskNodes = myTaskManager.GetMyTaskCoSalesTaskList(taskTypeId);
                // Executors alone (with receivers below) carry an extra annex field beside id and
                // name.
                List<object> resultExcLst = exectorNodes.Select(item => new
                {
                    id = item.EmployeeTypeID,
                    name = item.EmployeeName,
                    annex = ViewHelper.GetMyTaskExectorAnnexInfo(item)
                }).ToList<object>();
                // Once serialized, the list's JSON is read with ToString and the writer is closed,
                // so it cannot be reused.
                json.Serialize(writer, resultExcLst);                
                ViewBag.ExectorLst = writer.ToString(); writer.Close();

                // A closed StringWriter throws on further writes, hence a new instance before each
                // serialization.
                writer = new StringWriter();
                List<object> resultRecLst = ReceiverNodes.Select(item => new
                {
                    id = item.EmployeeTypeID,
                    name = item.EmployeeName, 
                    annex = ViewHelper.GetMyTaskReceiverAnnexInfo(item)
                }).ToList<object>();
                json.Serialize(writer, resultRecLst);
                
                ViewBag.ReceiverLst = writer.ToString(); writer.Close();
                
                writer = new StringWriter();
                // Interunits use Name as the display name, while fees and tasks use Subject.
                List<object> resultInterLst = InterunitNodes.Select(item => new
                {
                    id = item.TypeID,
                    name = item.Name
                }).ToList<object>();
                json.Serialize(writer, resultInterLst);
                ViewBag.InterunitLst = writer.ToString(); writer.Close();

                writer = new StringWriter();
                List<object> resultFeeLst = FeeNodes.Select(item => new
                {
                    id = item.TypeID,
                    name = item.Subject
                }).ToList<object>();
                json.Serialize(writer, resultFeeLst);
                ViewBag.FeeLst = writer.ToString(); writer.Close();

                writer = new StringWriter();
                List<object> CoTaskList = CoTaskNodes.Select(item => new
                {
                    id = item.TypeID,
                    name = item.Subject
                }).ToList<object>();
                json.Serialize(writer, CoTaskList);
                ViewBag.CoTaskLst = writer.ToString(); writer.Close();

                writer = new StringWriter();
                json.Serialize(writer, CoSalesTaskNodes.Select(item => new
                {
                    id = item.TypeID,
                    name = item.Subject
                }).ToList<object>());
                ViewBag.CoSalesTaskLst = writer.ToString(); writer.Close();

                // AnnexList is stored as the returned object, not JSON, and it stays unset when
                // taskTypeId is blank.
                ViewBag.AnnexList = new AnnexManager().GetList(new AnnexFilter() { CobjectType = CrmBizObjectType.MyTask, CobjectTypeID = taskTypeId });

            }
            // A Count of zero leaves the "[]" default, so one unfinished task yields a one-element
            // array and none yields an empty one.
            if (sourceViews != null && sourceViews.Count > 0)
            {
                // A new writer is needed here whether or not the id branch ran and closed the
                // earlier one.
                writer = new StringWriter();
                json.Serialize(writer, sourceViews.Select(item => new
                {
                    id = item.TypeID,
                    name = item.Subject
                }).ToList<object>());
                ViewBag.NotFinishedEventTaskLst = writer.ToString(); writer.Close();
            }
        }
    }
}
