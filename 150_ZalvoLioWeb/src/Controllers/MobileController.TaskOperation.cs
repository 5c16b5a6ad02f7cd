/*
 * Serves the mobile pages for writing a task summary and for creating or editing a task. Each page
 * has a GET action and a POST action. The GET actions fill ViewBag or a new MyTaskDetailInfo with
 * defaults, such as a target date of today and a form id taken from a task assessment scheme, then
 * render the view. The POST actions split comma-separated id lists, URL-decode and image-encode
 * the content, and hand the result to MyTaskSummaryManager or MyTaskManager. GET errors redirect
 * to an error page with the exception message, while POST errors come back as JSON through
 * CrmJson.
 */
using System;
using System.Web.Mvc;
using System.Linq.Expressions;
using ZalvoLio.Model;
using System.Collections.Generic;
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

using ZalvoLio.Frame.Const;
using ZalvoLio.Frame;
using System.Linq;
using System.Web;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    public partial class MobileController : MobileBaseController
    {
        /// <summary>
        /// 任务总结
        /// </summary>
        [HttpGet]
        public ActionResult TaskSummaryOperation(TaskType taskType,string taskTypeId,DateTime? targetDate)
        {
            try
            {
                ViewBag.Flag = taskType;
                ViewBag.TaskTypeID = taskTypeId;
                // Content starts as an empty string so the blank check below is true when no saved
                // summary exists.
                ViewBag.Content = "";
                if(!targetDate.HasValue)
                {
                    targetDate = DateTime.Today;
                }
                ViewBag.targetDate = targetDate.Value;
                int summaryForm = 0;
                if (!string.IsNullOrWhiteSpace(taskTypeId))
                {
                    MyTaskSummaryInfo summaryInfo = new MyTaskSummaryManager().GetMyTaskSummary(taskTypeId);

                    MyTaskDetailInfo myTaskDetailInfo = new MyTaskManager().GetMyTask(taskTypeId);

                    if (summaryInfo != null)
                    {
                        ViewBag.ID = summaryInfo.ID;
                        ViewBag.Content = summaryInfo.Content;
                    }
                    // The summary form comes from the task's SummeryForm and stays 0 when the task
                    // has none.
                    if (myTaskDetailInfo.SummeryForm.HasValue)
                        summaryForm = myTaskDetailInfo.SummeryForm.Value;
                }

                // A scheme form is chosen only when the task gave no form and there is no saved
                // summary text. If summary text already exists, the form stays 0.
                if (summaryForm == 0 && string.IsNullOrWhiteSpace(ViewBag.Content))
                {
                    if (taskType == TaskType.OutSideAlert) //可能是外出补交，因为写作外出任务的时候，由于没有结束时间，总结表单无法确定。
                    {
                        //设置外出任务的表单为工作外出考核表。
                        summaryForm = new TaskAssessSchemeManager().GetFormId(KPISchemeSourceType.OutSide, TaskMemberType.Executor);
                    }
                    else if (taskType == TaskType.PersonalTask) //可能是日常工作补交，因为写作外出任务的时候，由于没有结束时间，总结表单无法确定。
                    {
                        //设置日常任务的表单为日常工作考核表。
                        summaryForm = new TaskAssessSchemeManager().GetFormId(KPISchemeSourceType.DayTask, TaskMemberType.Executor);
                    }

                }

                // Task types other than the two handled above keep form 0 here.
                ViewBag.SummaryForm = summaryForm;

            }
            catch (Exception ex)
            {
                // The exception message is passed on to the error page instead of rendering the
                // view.
                return RedirectToErrorPage(ex.Message);
            }
            return View();
        }

        /// <summary>
        /// 任务总结(与PC端相同的新的表单系统)
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult TaskSummaryOperation(MyTaskSummaryInfo summary, DateTime targetDate, int SummaryForm = 0, string detailFieldsStr = "", string detailValueXML = "")
        {
            try
            {
                Dictionary<string, object> summaryDict = new Dictionary<string, object>();
                summary.Content = ViewHelper.LocalImageEncode(summary.Content);

                // For example, "a,b" gives ["a","b"], and a blank string gives an empty array.
                string[] detailFields = string.IsNullOrWhiteSpace(detailFieldsStr) ? new string[0] : detailFieldsStr.Split(",".ToCharArray());
                // Only personal (daily) tasks pass targetDate to the manager; the other types use
                // the overload without a date. summaryDict is passed in empty.
                if (summary.Flag.Value == TaskType.PersonalTask)
                {
                    //需要传入targetDate。
                    new MyTaskSummaryManager().WriteMyTaskSummary(summary, targetDate, SummaryForm, summaryDict, detailFields, detailValueXML);
                }
                else
                {
                    new MyTaskSummaryManager().WriteMyTaskSummary(summary, SummaryForm, summaryDict, detailFields, detailValueXML);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                // The exception is serialized as the JSON result, so the client gets the error
                // instead of a page.
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 生成另存的日常工作
        /// </summary>
        [HttpGet]
        public ActionResult TaskOperation(TaskType taskType, DateTime? targetDate)
        {
            try
            {
                RightManager rmg = new RightManager();

                MyTaskDetailInfo myTask = new MyTaskDetailInfo();
                // Add permission on the Task_MyTask module is checked before the model is built.
                rmg.HasOperationRight(RightModuleOpType.Task_MyTask, OperationRightType.Add);

                if (!targetDate.HasValue)
                {
                    targetDate = DateTime.Today;
                }
                // The date is adjusted for the task type before it is used in the subject and the
                // view.
                targetDate = MyTaskManager.TaskDateTranslate(taskType, targetDate.Value);
                myTask.Flag = taskType;
                myTask.Status = TaskCompleteStateType.NotCompleted;
                if (taskType == TaskType.OutSideAlert)  //这里是外出存档，就增加了getform方法
                {
                    myTask.ContentForm = new TaskAssessSchemeManager().GetFormId(KPISchemeSourceType.OutSide, TaskMemberType.Leader);
                }
                // The subject is built from the year, the month and the CurrentWeek number. For
                // example, month 3 and week 2 give "…年3月第2周目标".
                myTask.Subject = string.Format("{0}年{1}月第{2}周目标", targetDate.Value.Year, targetDate.Value.Month, targetDate.Value.CurrentWeek());
                //设定考核表的默认值为0,以免后面判断时触发异常
                if (!myTask.ContentForm.HasValue)
                {
                    // ContentForm is never null when it leaves this action.
                    myTask.ContentForm = 0;
                }

                ViewBag.targetDate = targetDate;
                return View(myTask);
            }
            catch (Exception ex)
            {
                return RedirectToErrorPage(ex.Message);
            }
        }

        /// <summary>
        /// 手机端创建任务(与PC端相同的新的表单系统)
        /// </summary>
        [CrmHandleError]
        [HttpPost]
        public ActionResult TaskOperation(MyTaskDetailInfo model, DateTime targetDate, string exectorLst = "", string receiverLst = "", string interunitLst = "", string feeLst = "", string salestaskLst = "", string addAnnexLst = "", string deletedAnnexLst = "", string detailFieldsStr = "", string detailValueXML = "")
        {
            try
            {
                // Each list is empty when its string is blank and is otherwise split on commas, so
                // "u1,u2" gives two ids.
                List<string> executors = string.IsNullOrWhiteSpace(exectorLst) ? new List<string>() : exectorLst.Split(',').ToList();
                List<string> receivers = string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList();
                List<string> fees = string.IsNullOrWhiteSpace(feeLst) ? new List<string>() : feeLst.Split(',').ToList();
                List<string> interunitReceivers = string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList();
                List<string> salestasks = string.IsNullOrWhiteSpace(salestaskLst) ? new List<string>() : salestaskLst.Split(',').ToList();
                MyTaskManager myTaskBll = new MyTaskManager();

                // The content is URL-decoded first and then passed through LocalImageEncode.
                model.Content = ViewHelper.LocalImageEncode(base.Server.UrlDecode(model.Content));

                //获取扩展表单属性列表
                Dictionary<string, object> contentDict = null;
                // With a nonzero content form, Content holds comma-separated field names rather
                // than text. Each name is read from the request, URL-decoded and stored in
                // contentDict, and then Content is cleared so only the dictionary carries the
                // values. A repeated name makes Dictionary.Add throw, which the catch returns as
                // JSON.
                if (model.ContentForm.HasValue && model.ContentForm != 0 && !string.IsNullOrWhiteSpace(model.Content))
                {
                    contentDict = new Dictionary<string, object>();
                    string[] contentTableList = model.Content.Split(',');
                    foreach (string contentTable in contentTableList)
                    {
                        contentDict.Add(contentTable, Server.UrlDecode(Request[contentTable]));
                    }
                    model.Content = string.Empty;
                }

                string[] detailFields = string.IsNullOrWhiteSpace(detailFieldsStr) ? new string[0] : detailFieldsStr.Split(',');
                if (!string.IsNullOrWhiteSpace(detailValueXML))
                {
                    // The detail XML is decoded only when it is present; a blank value is passed
                    // on unchanged.
                    detailValueXML = Server.UrlDecode(detailValueXML);
                }
                
                // A non-empty TypeID marks an existing task, so it is edited, with null where the
                // create call passes targetDate; otherwise a new task is created.
                if (!string.IsNullOrWhiteSpace(model.TypeID))
                {
                    myTaskBll.EditMyTask(model, executors, receivers, interunitReceivers, fees, salestasks,null, contentDict, detailFields, detailValueXML);
                }
                else
                {
                    myTaskBll.CreateMyTask(model, executors, receivers, interunitReceivers, fees, salestasks, targetDate, contentDict, detailFields, detailValueXML);
                }

                // Annexes are attached using model.TypeID as it stands after the save call, so
                // they run only when the save did not throw.
                UploadAnnex(addAnnexLst, model.TypeID, CrmBizObjectType.Task);
                // The listed annexes are removed from the task business object type.
                DeleteAnnex(deletedAnnexLst, CrmBizObjectType.Task);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        
    }
}
