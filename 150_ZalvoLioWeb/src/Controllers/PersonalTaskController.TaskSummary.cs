/*
 * Serves the personal task pages: JSON actions list unfinished tasks and memos, mark a memo
 * complete, save KPI scores, load an employee's work details, write task summaries and remove
 * comments or tasks, while GET actions fill ViewBag for the summary and comment views. Each JSON
 * action makes one or two manager calls inside try/catch and passes any exception to CrmJson, so
 * the client gets a JSON result instead of an unhandled error. The summary round trip is split:
 * the GET TaskSummary chooses a form id and loads stored content, and the POST TaskSummary takes
 * the posted data back in either form mode or free-text mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.BLL;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 提供 “我(个人)的任务管理页面”的Controller
    /// </summary>
    public partial class PersonalTaskController : MyTaskBaseController
    {
        ///<summary>
        ///查询"该用户的所有未完成的任务活动(任务、日程、问题) 根据优先级"
        ///</summary>
        ///<param name="createor">创建者ID</param>
        ///<returns></returns>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult GetNotFinishedEventTaskViewList(string createor)
        {
            // Any exception from the manager is caught and handed to CrmJson, so it reaches the
            // client as a JSON result; every other JSON action below repeats this pattern.
            try
            {
                return CrmJson(new MyTaskManager().GetNotFinishedEventTaskViewList(createor));
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        /// <summary>
        /// 查询“该用户未完成的备忘录”根据优先级
        /// </summary>
        /// <param name="createor"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult GetNoCompleteNotepads(string createor)
        {
            try
            {
                //当前访问的是系统当前用户的备忘录
                if (createor == CurrentUserInfo.TypeID)
                {
                    return CrmJson(new NotepadManager().GetNotCompletedList(createor));
                }
                else
                {
                    return CrmJson(null);
                }
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        /// <summary>
        /// 动态修改备忘录的状态为完成（不动态更新界面的）
        /// </summary>
        /// <param name="notepadid"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult SetNotepadComplete(int notepadid)
        {
            try
            {
                NotepadManager notepadManager = new NotepadManager();
                notepadManager.SetComplete(notepadid);
                // True is returned once SetComplete finishes without throwing; a failure goes to
                // the catch and reaches the client as an error result instead.
                return CrmJson(true);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        /// <summary>
        /// 保存“工作情况”中的KPI指标
        /// </summary>
        /// <param name="tasktypeId">任务/日程/问题的ID（关联到TASK_EMPLOYEEMADE）</param>
        /// <param name="targetDate">当前要保存的KPI所在的日期</param>
        /// <param name="TaskCreatorTypeId">任务/日程/问题创建人的Id</param>
        /// <param name="tasktype">任务/日程/问题的类型</param>
        /// <param name="scoreXML">KPI指标评分的xml</param>
        /// <param name="comment">KPI考核时，领导评论</param>
        /// <returns></returns>
        [CrmHandleError]
        [ValidateInput(false)]
        [HttpPost]
        public CrmJsonResult SaveKPIScore(string tasktypeId, DateTime targetDate, string TaskCreatorTypeId, TaskType tasktype, string scoreXML, string comment)
        {
            try
            {
                TaskAssessScoreManager manager = new TaskAssessScoreManager();
                // scoreXML and comment may contain markup, which is why request validation is
                // switched off for this action; both are passed on unchanged.
                manager.SaveKPIScore(tasktypeId, targetDate, TaskCreatorTypeId, tasktype, scoreXML, comment);
                return CrmJson(true);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        /// <summary>
        /// 获取一个员工一个时段的工作详情
        /// </summary>
        /// <param name="creator">任务创建者</param>
        /// <param name="objecttype">对象类型</param>
        /// <param name="startDate">开始日期</param>
        /// <param name="endDate">截止日期</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult GetEmployeeWorkDeatil(string creator, string objecttype, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The DataTable from the manager is returned as it stands, with the two dates
                // first passed through ToMorning and ToLateNight.
                System.Data.DataTable result = new MyTaskManager().SelectEmployeeWorkDeatil(creator, objecttype, startDate.ToMorning(), endDate.ToLateNight());
                return CrmJson(result);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        /// <summary>
        /// 我的工作总结
        /// </summary>
        /// <param name="taskTypeId">任务类型ID</param>
        /// <param name="taskType">任务类型</param>
        /// <param name="targetDate">记录时间</param>
        /// <returns></returns>
        [HttpGet]
        public ActionResult TaskSummary(TaskType taskType, string taskTypeId, DateTime? targetDate)
        {
            ViewBag.Flag = taskType;
            ViewBag.TaskTypeID = taskTypeId;
            // Content starts as an empty string so that the check further down treats a task with
            // no stored summary as blank.
            ViewBag.Content = "";
            // An omitted date falls back to today, so ViewBag.targetDate always holds a value.
            targetDate = targetDate ?? DateTime.Today;
            ViewBag.targetDate = targetDate.Value;

            // Zero means no summary form, which the view treats as free text; the id stays zero
            // when taskTypeId is blank or the task has no SummeryForm.
            int summaryFormId = 0;
            if (!string.IsNullOrWhiteSpace(taskTypeId))
            {
                //任务类型存在
                MyTaskSummaryInfo summaryInfo = new MyTaskSummaryManager().GetMyTaskSummary(taskTypeId);
                MyTaskDetailInfo detailInfo = new MyTaskManager().GetMyTask(taskTypeId);
                if (summaryInfo != null)
                {
                    ViewBag.ID = summaryInfo.ID;
                    ViewBag.Content = summaryInfo.Content;
                }
                // A form id stored on the task itself takes precedence over the default chosen
                // below.
                if (detailInfo.SummeryForm.HasValue)
                {
                    summaryFormId = detailInfo.SummeryForm.Value;
                }
            }

            // A default form is looked up only when no form was found and no summary text exists.
            // Issue maps to the Event scheme source and Schedule to the Schedule source, and any
            // other task type keeps zero. For example, a new Schedule gets its scheme's form,
            // while an Issue that already has free-text content stays at zero so the text is
            // shown.
            if (summaryFormId == 0 && string.IsNullOrWhiteSpace(ViewBag.Content))
            {
                if (taskType == TaskType.Issue)
                {
                    //问题
                    summaryFormId = new TaskAssessSchemeManager().GetFormId(KPISchemeSourceType.Event, TaskMemberType.MasterEmployees);
                }
                else if (taskType == TaskType.Schedule)
                {
                    //日程
                    summaryFormId = new TaskAssessSchemeManager().GetFormId(KPISchemeSourceType.Schedule, TaskMemberType.MasterEmployees);
                }
            }
            ViewBag.SummaryForm = summaryFormId;
            return View();
        }

        /// <summary>
        /// Posted summaries take one of two paths decided by SummaryForm: nonzero means form mode,
        /// where Content lists field names, and zero means free-text mode, where Content is the
        /// summary itself.
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult TaskSummary(MyTaskSummaryInfo summary, DateTime targetDate, int SummaryForm = 0, string detailFieldsStr = "", string detailValueXML = "")
        {
            try
            {
                Dictionary<string, object> customerFieldData = null;
                if (SummaryForm != 0)
                {
                    if (!(string.IsNullOrWhiteSpace(summary.Content)))
                    {
                        customerFieldData = new Dictionary<string, object>();
                        // In form mode Content is a comma-separated list of field names, and each
                        // value is read from the request under that name and URL-decoded. For
                        // example, Content "a,b" yields keys a and b with the decoded Request["a"]
                        // and Request["b"]. A repeated name makes Dictionary.Add throw, and the
                        // catch returns that as an error.
                        string[] fieldArray = summary.Content.Split(',');
                        foreach (string item in fieldArray)
                        {
                            customerFieldData.Add(item, Server.UrlDecode(Request[item]));
                        }
                    }

                    if (!(string.IsNullOrWhiteSpace(detailValueXML)))
                    {
                        // The detail XML is URL-decoded only in form mode; in free-text mode it is
                        // passed on exactly as posted.
                        detailValueXML = Server.UrlDecode(detailValueXML);
                    }
                }
                else
                {
                    // In free-text mode the content is URL-decoded and then run through
                    // LocalImageEncode before it is stored.
                    summary.Content = ViewHelper.LocalImageEncode(Server.UrlDecode(summary.Content));
                }

                // A blank string gives an empty array, not the single empty element that Split
                // would return.
                string[] detailFields = string.IsNullOrWhiteSpace(detailFieldsStr) ? new string[0] : detailFieldsStr.Split(',');

                // Schedules are written through the overload that also takes targetDate; every
                // other task type uses the overload without a date.
                if (summary.Flag.Value == TaskType.Schedule)
                {
                    new MyTaskSummaryManager().WriteMyTaskSummary(summary, targetDate, SummaryForm, customerFieldData, detailFields, detailValueXML);
                }
                else
                {
                    new MyTaskSummaryManager().WriteMyTaskSummary(summary, SummaryForm, customerFieldData, detailFields, detailValueXML);
                }
                return CrmJson(true);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        /// <summary>
        /// Comment and SummaryComment render the same view and differ only in IDNAME, IDVALUE and
        /// Action. IDNAME names the id field, IDVALUE holds its value and Action is the URL that
        /// comments are posted to.
        /// </summary>
        [HttpGet]
        public ActionResult Comment(string tsakTypeId)
        {
            ViewBag.IDNAME = "MyTsakTypeID";
            ViewBag.IDVALUE = tsakTypeId;
            ViewBag.Action = ResourceRef.Url("~/ActionManage/Personal/Comment/");
            return View();
        }
        [HttpGet]
        public ActionResult SummaryComment(int summaryId)
        {
            ViewBag.IDNAME = "SummaryID";
            ViewBag.IDVALUE = summaryId;
            ViewBag.Action = ResourceRef.Url("~/ActionManage/Personal/SummaryComment/");
            // The view name is given explicitly because MVC would otherwise look for a view named
            // after this action.
            return View("Comment");
        }

        //评论
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult CommentRemove(int postilId)
        {
            try
            {
                // The comment is removed by its id, and true is returned once the call completes.
                new MyTaskManager().RemoveMyTaskComment(postilId);
                return CrmJson(true);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }

        [CrmHandleError]
        [HttpPost]
        public CrmJsonResult SummaryCommentRemove(int postilId)
        {
            try
            {
                // Summary comments are removed through a separate manager method from task
                // comments, though both take a postil id.
                new MyTaskManager().RemoveMyTaskSummaryComment(postilId);
                return CrmJson(true);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }


        //删除
        [HttpPost]
        [CrmHandleError]
        public CrmJsonResult TaskRemove(string typeids)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(typeids))
                {
                    // The comma-separated ids are filtered by remove permission, and the refused
                    // ids come back through the out list. If at least one id is allowed, only the
                    // allowed ones are removed and the refused ones are skipped without an error.
                    // A CrmRightException naming the refused objects is thrown only when none are
                    // allowed, and the catch turns it into an error result. A blank typeids
                    // removes nothing and still returns true.
                    List<string> typeidsList = typeids.Split(',').ToList();

                    List<string> hasNoRemoveRightIDs;
                    typeidsList = new RightManager().GetHasRemoveRightObjects(CrmBizObjectType.MyTask, typeidsList, out hasNoRemoveRightIDs);
                    if (typeidsList.Count > 0)
                    {
                        new MyTaskManager().RemoveMyTask(typeidsList);
                    }
                    else
                    {
                        throw new CrmRightException(ViewHelper.GetNoRemoveRightObjNameTip(CrmBizObjectType.MyTask, hasNoRemoveRightIDs), null, -1);
                    }
                }
                return CrmJson(true);
            }
            catch (Exception err)
            {
                return CrmJson(err);
            }
        }
    }
}
