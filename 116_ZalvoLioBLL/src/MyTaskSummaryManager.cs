/*
 * Records a summary for a task and then notifies the other people on that task. A summary is
 * either free text stored through MyTaskSummaryManageDAL, or a custom form whose values go through
 * FormValueManager before the task is linked to the form. The second overload can also find or
 * create the current user's schedule task for a date when no task ID is given. After saving, both
 * overloads gather the main creator and coworkers other than the current user and send them a
 * system message that links to the task. GetMyTaskSummary reads a stored summary back. Every
 * method rethrows CrmCustomException and wraps any other exception in ProgramException after
 * logging it.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.BLL
{
    public class MyTaskSummaryManager : CrmBllBase
    {
        /// <summary>
        /// Set in the constructor and shared by all methods of the instance.
        /// </summary>
        private MyTaskSummaryManageDAL DAL { get; set; }

        public MyTaskSummaryManager()
        {
            DAL = new MyTaskSummaryManageDAL();
        }

        /// <summary>
        /// 添加总结
        /// </summary>
        /// <param name="summary"></param>
        public void WriteMyTaskSummary(MyTaskSummaryInfo summary, int summaryForm = 0, Dictionary<string, object> formContent = null, string[] detailfields = null, string valueXML = null)
        {
            try
            {
                // A summaryForm of 0 selects the text path. Any other value is a form ID, and then
                // the Content check is skipped.
                if (summaryForm == 0)
                {
                    if (string.IsNullOrWhiteSpace(summary.Content))
                    {
                        throw new BusinessException(ActionManage.TASK_SUMMARY_NOTEMPTY);
                    }

                    // Only the text path inserts a summary row. The form path stores form values
                    // instead.
                    DAL.InsertMyTaskSummary(summary);
                }
                else
                {
                    if (formContent != null)
                    {
                        FormValueManager mgr = new FormValueManager();

                        // SetValue returns the parent record ID. Detail values from valueXML are
                        // only written when that ID is positive.
                        int parentid = mgr.SetValue(summaryForm, summary.TaskTypeID, FormDataType.Task, formContent, true);
                        if (parentid > 0)
                        {
                            //设置表单子模块的属性值
                            mgr.SetDetailValues(summaryForm, parentid, summary.TaskTypeID, FormDataType.Task, valueXML);
                        }
                        // Records which form holds this task's summary. This runs even if SetValue
                        // returned 0 or less.
                        DAL.UpdateSummaryForm(summary.TaskTypeID, summaryForm);

                    }
                    else
                    {
                        // Having a form ID but no form content is rejected before anything is
                        // written.
                        throw new BusinessException(ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                }

                //插入一个总结提醒
                MyTaskManager mtmgr = new MyTaskManager();
                // The notification runs only after the summary has been saved. A validation error
                // above prevents any message from being sent.
                var notifyUsers = new List<string>();
                var taskInfo = mtmgr.GetMyTask(summary.TaskTypeID);
                // Main creators and coworkers are collected separately. The current user is
                // skipped in both lists, and an employee listed in both roles is added once per
                // role.
                foreach (var item in mtmgr.GetMyTaskCoEmployeeList(ActionCoEmployeeType.MainCreator, summary.TaskTypeID))
                {
                    if (item.EmployeeTypeID != CurrentUserInfo.TypeID)
                        notifyUsers.Add(item.EmployeeTypeID);
                }
                foreach (var item in mtmgr.GetMyTaskCoEmployeeList(ActionCoEmployeeType.CoWorker, summary.TaskTypeID))
                {
                    if (item.EmployeeTypeID != CurrentUserInfo.TypeID)
                        notifyUsers.Add(item.EmployeeTypeID);
                }

                // If the only people on the task are the current user, no message is sent.
                if (notifyUsers != null && notifyUsers.Count > 0)
                {
                    CrmImMessageInfo message = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        Content = "目标总结通知：" + CurrentUserInfo.Name + "于" + System.DateTime.Now.ToShortDateString() + "新增了对目标【 " + taskInfo.Subject + " 】的总结，现通知你。 『[RESLINK:查看详情|" + taskInfo.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.MyTaskSummary,
                        SourceTypeID = summary.TaskTypeID,
                    };
                    // The message is built with a system sender, a link token holding the task ID
                    // and the MyTask object type, and the task ID as its source.
                    new MessageManager().SendWithoutException(message, notifyUsers);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Date-based variant. When summary.TaskTypeID is blank, the task is the current user's
        /// schedule task for targetDate, and one is created if it does not exist yet.
        /// </summary>
        public void WriteMyTaskSummary(MyTaskSummaryInfo summary, DateTime targetDate, int summaryForm = 0, Dictionary<string, object> formContent = null, string[] detailfields = null, string valueXML = null)
        {
            try
            {
                // Unlike the first overload, this one requires text content even when a form is
                // used.
                if (string.IsNullOrWhiteSpace(summary.Content))
                {
                    throw new BusinessException(ActionManage.TASK_SUMMARY_NOTEMPTY);
                }

                // Form content is checked here, before any task is created. This keeps a rejected
                // call from leaving a new empty task behind.
                if (summaryForm != 0)
                {
                    if (formContent == null)
                    {
                        throw new BusinessException(ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                }
                if (string.IsNullOrWhiteSpace(summary.TaskTypeID))
                {
                    var mgr = new MyTaskManager();
                    // Looks up the current user's schedule task for targetDate.
                    var info = mgr.GetMyTask(CurrentUserInfo.TypeID, TaskType.Schedule, targetDate);
                    if (info == null)
                    {
                        // The title is year, month and day followed by 目标, with no zero padding.
                        // The same text becomes both subject and content of the new task.
                        var title = string.Format("{0}年{1}月{2}日目标", targetDate.Year, targetDate.Month, targetDate.Day);
                        info = new MyTaskDetailInfo
                        {
                            Subject = title,
                            Content = title,
                            Flag = summary.Flag,
                            TargetDate = targetDate
                        };
                        // The new task is created with five empty related-user lists.
                        mgr.CreateMyTask(info, new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), targetDate);
                    }

                    // summary now points at the found task, or at whatever TypeID CreateMyTask
                    // leaves on info. The saves and the notification below all use this ID.
                    summary.TaskTypeID = info.TypeID;
                }
                // With a form, only the form values and the form link are stored. Without one, the
                // text summary row is inserted.
                if (summaryForm != 0)
                {
                    FormValueManager mgr = new FormValueManager();

                    int parentid = mgr.SetValue(summaryForm, summary.TaskTypeID, FormDataType.Task, formContent, true);
                    if (parentid > 0)
                    {
                        //设置表单子模块的属性值
                        mgr.SetDetailValues(summaryForm, parentid, summary.TaskTypeID, FormDataType.Task, valueXML);
                    }

                    DAL.UpdateSummaryForm(summary.TaskTypeID, summaryForm);
                }
                else
                {
                    //插入一条总结记录
                    DAL.InsertMyTaskSummary(summary);
                }
                // Same recipient rules as the first overload. Only the message wording differs,
                // referring to a schedule instead of a target.
                MyTaskManager mtmgr = new MyTaskManager();
                var notifyUsers = new List<string>();
                var taskInfo = mtmgr.GetMyTask(summary.TaskTypeID);
                foreach (var item in mtmgr.GetMyTaskCoEmployeeList(ActionCoEmployeeType.MainCreator, summary.TaskTypeID))
                {
                    if (item.EmployeeTypeID != CurrentUserInfo.TypeID)
                        notifyUsers.Add(item.EmployeeTypeID);
                }
                foreach (var item in mtmgr.GetMyTaskCoEmployeeList(ActionCoEmployeeType.CoWorker, summary.TaskTypeID))
                {
                    if (item.EmployeeTypeID != CurrentUserInfo.TypeID)
                        notifyUsers.Add(item.EmployeeTypeID);
                }

                if (notifyUsers != null && notifyUsers.Count > 0)
                {
                    CrmImMessageInfo message = new CrmImMessageInfo()
                    {
                        MsgType = MessageType.System,
                        Content = "日程总结通知：" + CurrentUserInfo.Name + "于" + System.DateTime.Now.ToShortDateString() + "新增了对日程【 " + taskInfo.Subject + " 】的总结，现通知你。 『[RESLINK:查看详情|" + taskInfo.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.MyTaskSummary,
                        SourceTypeID = summary.TaskTypeID,
                    };
                    new MessageManager().SendWithoutException(message, notifyUsers);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取目标总结
        /// </summary>
        /// <param name="taskTypeId"></param>
        /// <returns></returns>
        public MyTaskSummaryInfo GetMyTaskSummary(string taskTypeId)
        {
            try
            {
                // A null row from the DAL means no summary exists, and the method returns null
                // instead of throwing.
                var dr = DAL.SelectMyTaskSummary(taskTypeId);
                if (dr == null)
                    return null;

                return new MyTaskSummaryInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
