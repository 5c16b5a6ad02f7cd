/*
 * Server actions for a single task record, each returning a JSON result built by CrmJson. The
 * first replaces the task's executors, receivers and linked objects from comma-separated id lists,
 * then compares old and new people lists to message newly added people and remove task messages
 * for dropped ones. The other two attach uploaded files to the task and change its completion
 * state. Every action catches any exception and returns it through CrmJson instead of letting it
 * propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using ZalvoLio.BLL;
using ZalvoLio.Web.Controllers;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Web.Controllers
{
    public partial class PersonalTaskController : MyTaskBaseController
    {
        /// <summary>
        /// Each list argument is a comma-separated id string; a null or whitespace value becomes an
        /// empty list before it is passed on, for example "7,9" becomes ["7","9"].
        /// </summary>
        [HttpPost, CrmHandleError]
        public CrmJsonResult TaskCoObjectSet(string taskTypeId, string exectorLst, string receiverLst, string interunitLst, string feeLst, string taskLst, string salestaskLst)
        {
            try
            {
                MyTaskManager myTaskMng = new MyTaskManager();
                //exector
                List<ActionCoEmployeeInfo> oldExector = myTaskMng.GetMyTaskCoEmployeeList(ActionCoEmployeeType.Exector, taskTypeId);
                List<ActionCoEmployeeInfo> oldReceiver = myTaskMng.GetMyTaskCoEmployeeList(ActionCoEmployeeType.Receiver, taskTypeId);
                myTaskMng.SetMyTaskCoEmployee(taskTypeId,  ActionCoEmployeeType.Exector, string.IsNullOrWhiteSpace(exectorLst) ? new List<string>() : exectorLst.Split(',').ToList());
                myTaskMng.SetMyTaskCoEmployee(taskTypeId, ActionCoEmployeeType.Receiver, string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList());

                AssociatedObjectManager associatedObjectManager = new AssociatedObjectManager();
                // The fee list is stored under the WorkFlow object type and the sales-task list
                // under Opportunity, all linked to this task id.
                associatedObjectManager.BatchSaveCoObject(CrmBizObjectType.Task, taskTypeId, CrmBizObjectType.WorkFlow,string.IsNullOrWhiteSpace(feeLst) ? new List<string>() : feeLst.Split(',').ToList());
                associatedObjectManager.BatchSaveCoObject(CrmBizObjectType.Task, taskTypeId, CrmBizObjectType.InterUnit, string.IsNullOrWhiteSpace(interunitLst) ? new List<string>() : interunitLst.Split(',').ToList());
                associatedObjectManager.BatchSaveCoObject(CrmBizObjectType.Task, taskTypeId, CrmBizObjectType.Task, string.IsNullOrWhiteSpace(taskLst) ? new List<string>() : taskLst.Split(',').ToList());
                associatedObjectManager.BatchSaveCoObject(CrmBizObjectType.Task, taskTypeId, CrmBizObjectType.Opportunity, string.IsNullOrWhiteSpace(salestaskLst) ? new List<string>() : salestaskLst.Split(',').ToList());

                // The task is loaded only for its Subject, which goes into both message texts.
                MyTaskBaseInfo task = myTaskMng.GetMyTask(taskTypeId);
                // One message object is shared by both notifications; only Content is reassigned
                // before each send.
                CrmImMessageInfo crmImMessageInfo = new CrmImMessageInfo();
                crmImMessageInfo.MsgType = MessageType.Normal;
                crmImMessageInfo.SenderName = "管理员";
                crmImMessageInfo.SenderTypeID = ConstDefined.AdminTypeID;
                crmImMessageInfo.BeginSendTime = DateTime.Now; // SendTime
                crmImMessageInfo.IsRead = false;
                crmImMessageInfo.SourceType = MessageSourceType.TaskEvent;
                crmImMessageInfo.SourceTypeID = taskTypeId;

                MessageManager messageMgr = new MessageManager();

                List<string> oldExectorLst = new List<string>();
                foreach (ActionCoEmployeeInfo employee in oldExector)
                {
                    oldExectorLst.Add(employee.EmployeeTypeID);
                }
                // The id string is split again the same way as in the Set call, so the diff uses
                // exactly the saved ids; Split does not trim, so "7, 9" yields " 9".
                List<string> exectorLst2 = string.IsNullOrWhiteSpace(exectorLst) ? new List<string>() : exectorLst.Split(',').ToList();
                List<string> addExectorToList = messageMgr.GetAddReceiverList(oldExectorLst, exectorLst2);
                List<string> delExectorToList = messageMgr.GetDelReceiverList(oldExectorLst, exectorLst2);

                if (delExectorToList != null && delExectorToList.Count > 0)
                {
                    // Dropped executor ids are joined back into one comma-separated string and
                    // their TaskEvent messages for this task are removed.
                    messageMgr.Remove(MessageSourceType.TaskEvent, string.Join(",", delExectorToList), taskTypeId);
                }

                //负责人通知
                if (addExectorToList.Count > 0)
                {
                    // The text embeds DateTime.Now formatted by string concatenation, plus a
                    // RESLINK token carrying the task id and the integer value of
                    // CrmBizObjectType.Task.
                    crmImMessageInfo.Content = "新增目标通知：" + CurrentUserInfo.Name + "于" + DateTime.Now + "新增了一个目标：【 " + task.Subject + " 】指定给你。"
                        + "『[RESLINK:查看详情|" + taskTypeId + "|" + (int)CrmBizObjectType.Task + "]』";

                    messageMgr.SendWithoutException(crmImMessageInfo, addExectorToList, false, false);
                }

                List<string> oldReceiverLst = new List<string>();
                foreach (ActionCoEmployeeInfo employee in oldReceiver)
                {
                    oldReceiverLst.Add(employee.EmployeeTypeID);
                }
                List<string> receiverLst2 = string.IsNullOrWhiteSpace(receiverLst) ? new List<string>() : receiverLst.Split(',').ToList();
                // Receivers follow the executor pattern, except that messages for dropped
                // receivers are removed before the added list is computed.
                List<string> delReceiverToList = messageMgr.GetDelReceiverList(oldReceiverLst, receiverLst2);
                if (delReceiverToList != null && delReceiverToList.Count > 0)
                {
                    messageMgr.Remove(MessageSourceType.TaskEvent, string.Join(",", delReceiverToList), taskTypeId);
                }

                //抄送人通知
                List<string> addReceiverToList = messageMgr.GetAddReceiverList(oldReceiverLst, receiverLst2);
                if (addReceiverToList.Count > 0)
                {
                    // Same text as the executor notice except for its wording that the task is
                    // copied to the recipient.
                    crmImMessageInfo.Content = "新增目标通知：" + CurrentUserInfo.Name + "于" + DateTime.Now + "新增了一个目标：【 " + task.Subject + " 】抄送给你。"
                        + "『[RESLINK:查看详情|" + taskTypeId + "|" + (int)CrmBizObjectType.Task + "]』";
                    //receivers
                    messageMgr.SendWithoutException(crmImMessageInfo, addReceiverToList, false, false);
                }

                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }

        }

        public ActionResult UploadFile(string annexList, string coTypeID)
        {
            try
            {
                // Attachments are stored against coTypeID under the Task object type.
                UploadAnnex(annexList, coTypeID, CrmBizObjectType.Task);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 改变一个项目的完成状态
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        [HttpPost, CrmHandleError]
        public CrmJsonResult TaskCompleteStateChange(string typeid, TaskCompleteStateType? state)
        {
            try
            {
                // A request that omits state marks the task Completed.
                if (state == null)
                    state = TaskCompleteStateType.Completed;

                MyTaskManager myTaskMng = new MyTaskManager();
                myTaskMng.ChangeTaskCompleteState(typeid, state.Value);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
