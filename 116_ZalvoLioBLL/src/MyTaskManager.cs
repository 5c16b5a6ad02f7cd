/*
 * Business logic for task records in the CRM. It covers creating, editing, deleting and reading
 * tasks, plus their co-employees, linked objects, comments and notification messages. Writes
 * follow a fixed path: InitMyTaskInfo fills defaults, VerifyMyTaskInfo checks the subject, the
 * task DAL stores the row, and then the log entry, custom form values, co-employees, linked
 * objects and system messages are written using task.TypeID. Both DAL objects are created once in
 * the constructor and shared by all methods. Most public methods rethrow CrmCustomException
 * unchanged, and log any other exception before wrapping it in ProgramException.
 */
using System;
using System.Linq;
using System.Data;
using System.Text;
using System.Data.SqlClient;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
using System.Collections.Generic;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 我的目标管理
    /// </summary>
    public class MyTaskManager : CrmBllBase
    {
        /// <summary>
        /// Data access for the task table, co-employees, comments and state flags; every task read
        /// and write in this class goes through it.
        /// </summary>
        private MyTaskManageDAL DAL;
        /// <summary>
        /// Linked-object access used only by the read methods that list interunits, sales tasks,
        /// fees and related tasks; the create and edit methods make their own BasicObjectManagerDAL
        /// instead.
        /// </summary>
        private BasicObjectManagerDAL coobjectDal;
        /// <summary>
        /// 构造函数
        /// </summary>
        public MyTaskManager()
        {
            // Both DAL instances live as long as this manager, so one MyTaskManager can serve many
            // calls.
            this.DAL = new MyTaskManageDAL();
            coobjectDal = new BasicObjectManagerDAL();
        }

        /// <summary>
        /// 修改目标状态
        /// </summary>
        /// <param name="taskTypeId"></param>
        /// <param name="state"></param>
        public void ChangeTaskCompleteState(string taskTypeId,TaskCompleteStateType state)
        {
            // Passes straight through to the DAL with no validation, logging or exception
            // wrapping.
            DAL.UpdateTaskCompleteState(taskTypeId, state);
        }

        /// <summary>
        /// 增加目标
        /// </summary>
        /// <param name="task">目标信息</param>
        /// <param name="exectors">指派人</param>
        /// <param name="receivers">抄送人</param>
        /// <param name="interunits"></param>
        /// <param name="fees"></param>
        /// <param name="salestasks"></param>
        /// <param name="targetDate">按不同类型转换TargetDate 比如年份转换是今年1月1号</param>
        /// <param name="detailfields"></param>
        /// <param name="valueXML"></param>
        public void CreateMyTask(MyTaskDetailInfo task, List<string> exectors, List<string> receivers,
            List<string> interunits, List<string> fees, List<string> salestasks, DateTime targetDate,
            Dictionary<string, object> contentForm = null, string[] detailfields = null, string valueXML = "")
        {
            try
            {
                // The trial limit is checked before anything is written. With the trial flag on
                // and more than 100 tasks already stored, nothing is inserted and a
                // BusinessException names the limit of 100.
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer && DAL.SelectMyTaskTotal() > 100)
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "目标", 100));
                }
                // Defaults must be filled before validation and insert. InitMyTaskInfo also forces
                // Status to Completed for any non-Event Flag, so a status supplied by the caller
                // for a periodic task does not survive.
                InitMyTaskInfo(task);
                VerifyMyTaskInfo(task);
                // Flag.Value requires a non-null Flag; a null Flag raises
                // InvalidOperationException, which the general catch wraps into ProgramException.
                // The date is snapped to the start of its period, e.g. a Year task dated any day
                // of year Y is stored as 1 January of Y.
                task.TargetDate = TaskDateTranslate(task.Flag.Value, targetDate);

                // Everything after this line keys its writes on task.TypeID. The insert must come
                // first so the log, form values, co-employees and links refer to the stored task.
                DAL.InsertMyTask(task);

                // The log text is built from the task after defaults were applied, so an empty
                // Content is logged as an empty string.
                var logInfo = GetLogDescription(task);

                LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.许可操作, CrmBizObjectType.MyTask, logInfo);

                //保存自定义值
                int allocFormValueId;
                FormValueManager fm;

                // Custom form values are saved only when the task names a non-zero form. In that
                // case an empty or missing dictionary is rejected even though the task row already
                // exists.
                if (task.ContentForm != null && task.ContentForm != 0)
                {
                    if (contentForm == null || contentForm.Keys.Count <= 0)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                    fm = new FormValueManager();
                    // SetValue returns the id of the stored value set, and SetDetailValues needs
                    // that id to attach the detail XML to it, so the two calls must run in this
                    // order.
                    allocFormValueId = fm.SetValue((int)task.ContentForm, task.TypeID, FormDataType.我的目标, contentForm);
                    fm.SetDetailValues(task.ContentForm.Value, allocFormValueId, task.TypeID, FormDataType.我的目标, valueXML);
                }
                CrmImMessageInfo message = null;
                // exectors and receivers are dereferenced without null checks, so callers must
                // pass lists, which may be empty. The message object is built only when at least
                // one of them has entries.
                if (exectors.Count > 0 || receivers.Count > 0)
                {
                    // One message object is shared by both sends; only Content is rewritten
                    // between them, so all the header fields set here apply to both audiences.
                    message = new CrmImMessageInfo();
                    message.MsgType = MessageType.System;
                    message.SenderName = "管理员";
                    message.SenderTypeID = ConstDefined.AdminTypeID;
                    message.BeginSendTime = DateTime.Now;
                    message.IsRead = false;
                    message.SourceType = MessageSourceType.事件目标;
                    message.SourceTypeID = task.TypeID;
                }

                if (exectors.Count > 0)
                {
                    //添加协同人
                    this.SetMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.指派人, exectors);

                    // The RESLINK token carries the task id and the numeric MyTask object type,
                    // presumably so the receiving message view can link back to this task.
                    message.Content = "新增目标通知：" + base.CurrentUserInfo.Name + "于" + DateTime.Now + "新增了一个目标：【 " + task.Subject + " 】指定给你『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』";
                    // SendWithoutException is used so that a messaging problem does not undo or
                    // abort the task creation at this point.
                    new MessageManager().SendWithoutException(message, exectors);
                }
                if (receivers.Count > 0)
                {
                    //添加协同人
                    this.SetMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.抄送人, receivers);

                    // Content is overwritten here after the assignee send has already used the
                    // previous text, so the cc text never reaches assignees.
                    message.Content = "新增目标通知：" + base.CurrentUserInfo.Name + "于" + DateTime.Now + "新增了一个目标：【 " + task.Subject + " 】抄送给你『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』";
                    new MessageManager().SendWithoutException(message, receivers);
                }
                // The three linked-object lists are optional here: null or empty lists are
                // skipped, so nothing is written for them.
                var coobjDal = new BasicObjectManagerDAL();
                if (interunits != null && interunits.Count > 0)
                {
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Interunit, interunits);
                }
                if (fees != null && fees.Count > 0)
                {
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Fee, fees);
                }
                if (salestasks != null && salestasks.Count > 0)
                {
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.SalesTask, salestasks);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure is logged with its full details and then replaced by a
                // ProgramException that carries only the message text.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 增加事件目标
        /// </summary>
        /// <param name="task"></param>
        /// <param name="exectors"></param>
        /// <param name="receivers"></param>
        /// <param name="interunits"></param>
        /// <param name="fees"></param>
        /// <param name="cotasks"></param>
        public void CreateMyEventTask(MyTaskDetailInfo task, List<string> exectors, List<string> receivers,
            List<string> interunits, List<string> fees, List<string> cotasks,CrmBizObjectType? objectA=null, string objectATypeId="")
        {
            try
            {

                // This limit check uses >=, so event creation is refused once the count reaches
                // 100. The task creation above refuses only above 100.
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer && DAL.SelectMyTaskTotal() >= 100)
                {
                    throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "目标", 100));
                }

                // Flag and TargetDate are fixed here before InitMyTaskInfo runs. Because Flag is
                // Event, InitMyTaskInfo keeps the supplied or default status instead of forcing
                // Completed, and no period translation is applied to the date.
                task.Flag = TaskType.Event;
                task.TargetDate = DateTime.Now;

                InitMyTaskInfo(task);
                VerifyMyTaskInfo(task);

                // Inserted before the co-employee, link and inspect writes below, which all use
                // task.TypeID.
                DAL.InsertMyTask(task);

                CrmImMessageInfo message = null;
                // As in CreateMyTask, exectors and receivers must be non-null, and one shared
                // message object is reused for both sends.
                if (exectors.Count > 0 || receivers.Count > 0)
                {
                    message = new CrmImMessageInfo();
                    message.MsgType = MessageType.System;
                    message.SenderName = "管理员";
                    message.SenderTypeID = ConstDefined.AdminTypeID;
                    message.BeginSendTime = DateTime.Now;
                    message.IsRead = false;
                    message.SourceType = MessageSourceType.事件目标;
                    message.SourceTypeID = task.TypeID;
                }
                if (exectors.Count > 0)
                {

                    //添加协同人
                    this.SetMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.指派人, exectors);

                    // Same notice text as CreateMyTask, built with a StringBuilder and ending the
                    // subject part with a colon before the link token.
                    var content = new StringBuilder();
                    content.Append("新增目标通知：");
                    content.Append(base.CurrentUserInfo.Name);
                    content.Append("于" + DateTime.Now + "新增了一个目标：");
                    content.Append("【 " + task.Subject + " 】指定给你：");
                    content.Append("『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』");
                    message.Content = content.ToString();

                    new MessageManager().SendWithoutException(message, exectors);
                }
                if (receivers.Count > 0)
                {
                    //添加协同人
                    this.SetMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.抄送人, receivers);

                    var content = new StringBuilder();
                    content.Append("新增目标通知：");
                    content.Append(base.CurrentUserInfo.Name);
                    content.Append("于" + DateTime.Now + "新增了一个目标：");
                    content.Append("【 " + task.Subject + " 】抄送给你：");
                    content.Append("『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』");
                    message.Content = content.ToString();

                    new MessageManager().SendWithoutException(message, receivers);
                }
                // Unlike CreateMyTask, these lists are read without null checks, so interunits,
                // fees and cotasks must be non-null; empty lists write nothing.
                var coobjDal = new BasicObjectManagerDAL();
                if (interunits.Count > 0)
                {
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Interunit, interunits);
                }
                if (fees.Count > 0)
                {
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Fee, fees);
                }
                if (cotasks.Count > 0)
                {
                    // For event tasks the fourth list links the task to other MyTask records;
                    // these are read back by GetMyEventTaskCoMyTask.
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.MyTask, cotasks);
                }
                //若是当日事件目标且计划到期时间不为空（或只能查看人不为空则保存询问表）
                if (task.Flag == TaskType.Event && task.Viewpeople != string.Empty)
                {
                    if (task.ViewTime.HasValue)
                    {
                        new InspectManager().IUDInspectInfo(new InspectInfo { 
                            TaskType = CrmBizObjectType.MyTask,
                            TaskTypeID = task.TypeID,
                            ViewPeople = task.Viewpeople,
                            ViewTime = task.ViewTime 
                        });
                    }
                }
                // An optional relation to another business object is added only when both its type
                // and a non-blank id are given. The trailing 0 and empty strings are passed
                // exactly as shown.
                if (objectA.HasValue && !string.IsNullOrWhiteSpace(objectATypeId))
                {
                    new BasicObjectManagerDAL().InsertCoObjectRelation(
                        CoObjectDirection.Mytask为主, objectA.Value, 
                        objectATypeId, 
                        CrmBizObjectType.MyTask, task.TypeID,
                        0, "", ""
                        );

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除目标
        /// </summary>
        /// <param name="typeids"></param>
        public void RemoveMyTask(List<string> typeids)
        {
            try
            {
                // An empty list does nothing at all: no log entries and no delete call.
                if (typeids.Count > 0)
                {
                    foreach (string typeid in typeids)
                    {
                        // Each log entry is written before the delete because GetLogDescriptionBy
                        // reads the task through GetMyTask. After deletion that read would throw
                        // TASK_NOTFIND and abort the loop.
                        LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.DelData, CrmBizObjectType.MyTask, GetLogDescriptionBy(typeid));
                    }
                    // All ids are deleted in one DAL call only after every log entry has been
                    // written. If any id is missing, the exception from its log lookup stops the
                    // delete entirely.
                    DAL.DeleteMyTask(typeids);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 编辑目标
        /// </summary>
        /// <param name="task"></param>
        /// <param name="exectors"></param>
        /// <param name="receivers"></param>
        /// <param name="interunits"></param>
        /// <param name="fees"></param>
        /// <param name="salestasks"></param>
        /// <param name="cotasks"></param>
        /// <param name="contentForm"></param>
        /// <param name="detailfields"></param>
        /// <param name="valueXML"></param>
        public void EditMyTask(MyTaskDetailInfo task, List<string> exectors, List<string> receivers, List<string> interunits,
            List<string> fees, List<string> salestasks, List<string> cotasks = null,Dictionary<string, object> contentForm = null,
            string[] detailfields = null, string valueXML = "")
        {
            try
            {
                // Same default and validation step as creation. A non-Event edit therefore resets
                // Status to Completed as well.
                InitMyTaskInfo(task);
                VerifyMyTaskInfo(task);

                DAL.UpdateMyTask(task);
                var logInfo = GetLogDescription(task);
                LogInfoManager.Singleton.AddLog(ZalvoLio.Model.LogAction.Edit, CrmBizObjectType.MyTask, logInfo);
                var coobjDal = new BasicObjectManagerDAL();
                // Null linked-object lists become empty lists, so the BatchSaveCoObject calls
                // below always run, even with an empty list for a type.
                if (interunits == null)
                {
                    interunits = new List<string>();
                }
                if (fees == null)
                {
                    fees = new List<string>();
                }
                if (salestasks == null)
                {
                    salestasks = new List<string>();
                }
                if (cotasks == null)
                {
                    cotasks = new List<string>();
                }
                coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Interunit, interunits);
                coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Fee, fees);
                coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.SalesTask, salestasks);

                // Links to other tasks are saved only for event tasks; for other flags cotasks is
                // normalised but not passed on.
                if (task.Flag == TaskType.Event)
                {
                    coobjDal.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.MyTask, cotasks);
                }
                //更新协同人员，先删除后新增
                DelMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.指派人);
                DelMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.抄送人);
                SetMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.指派人, exectors);
                SetMyTaskCoEmployee(task.TypeID, ActionCoEmployeeType.抄送人, receivers);
                //保存自定义值
                int allocFormValueId;
                FormValueManager fm;

                // Same rule as creation: a task bound to a non-zero form must arrive with a
                // non-empty value dictionary, or a BusinessException is thrown after the row and
                // links are already updated.
                if (task.ContentForm != null && task.ContentForm != 0)
                {
                    if (contentForm == null || contentForm.Keys.Count <= 0)
                    {
                        throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_FORMFIELD_ISEMPTY);
                    }
                    fm = new FormValueManager();
                    allocFormValueId = fm.SetValue((int)task.ContentForm, task.TypeID, FormDataType.我的目标, contentForm);
                    fm.SetDetailValues(task.ContentForm.Value, allocFormValueId, task.TypeID, FormDataType.我的目标, valueXML);
                }
                // For event tasks the inspect record is always written on edit, even when ViewTime
                // or Viewpeople is empty, unlike creation, which requires both.
                if (task.Flag == TaskType.Event)
                {
                       new InspectManager().IUDInspectInfo(new InspectInfo
                            {
                                TaskType = CrmBizObjectType.MyTask,
                                TaskTypeID = task.TypeID,
                                ViewPeople = task.Viewpeople,
                                ViewTime = task.ViewTime
                            });
                }

                // One MessageManager is reused for the removal and both sends below.
                MessageManager msgMgr = new MessageManager();
                // Messages previously sent for this task under the 事件目标 source are removed before
                // the notices are sent again, so recipients see the fresh set rather than an added
                // copy.
                msgMgr.Remove(MessageSourceType.事件目标, task.TypeID);

                CrmImMessageInfo message = null;
                if (exectors.Count > 0 || receivers.Count > 0)
                {
                    message = new CrmImMessageInfo();
                    message.MsgType = MessageType.System;
                    message.SenderName = "管理员";
                    message.SenderTypeID = ConstDefined.AdminTypeID;
                    message.BeginSendTime = DateTime.Now;
                    message.IsRead = false;
                    message.SourceType = MessageSourceType.事件目标;
                    message.SourceTypeID = task.TypeID;
                }
                if (exectors.Count > 0)
                {
                    // The edit sends the same "new task" text as creation, built the same way.
                    var content = new StringBuilder();
                    content.Append("新增目标通知：");
                    content.Append(base.CurrentUserInfo.Name);
                    content.Append("于" + DateTime.Now + "新增了一个目标：");
                    content.Append("【 " + task.Subject + " 】指定给你：");
                    content.Append("『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』");
                    message.Content = content.ToString();

                    msgMgr.SendWithoutException(message, exectors);
                }
                if (receivers.Count > 0)
                {
                    var content = new StringBuilder();
                    content.Append("新增目标通知：");
                    content.Append(base.CurrentUserInfo.Name);
                    content.Append("于" + DateTime.Now + "新增了一个目标：");
                    content.Append("【 " + task.Subject + " 】抄送给你：");
                    content.Append("『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』");
                    message.Content = content.ToString();

                    msgMgr.SendWithoutException(message, receivers);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取协同目标列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <returns></returns>
        public ListAndTotalCount<MyTaskBaseInfo> GetCoMyTaskList(MyTaskFilter filter, int pageIndex, int pageSize )
        {
            try
            {

                int totalCount;
                // The DAL returns one page of rows and, through the out parameter, the total match
                // count. TotalCount is therefore the full count, not the number of rows in List.
                DataTable dt = DAL.SelectCoMyTaskList(filter, pageIndex, pageSize, out totalCount);
                var listcount = new ZalvoLio.Model.ListAndTotalCount<MyTaskBaseInfo>();
                listcount.List = new List<MyTaskBaseInfo>();
                listcount.TotalCount = totalCount;
                foreach (DataRow row in dt.Rows)
                {
                    listcount.List.Add(new MyTaskBaseInfo(row));
                }
                return listcount;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Paged trace list: same mapping as GetCoMyTaskList, but it also passes sortField through
        /// to the DAL query.
        /// </summary>
        public ListAndTotalCount<MyTaskBaseInfo> GetMyTaskTraceList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField) {

            try
            {

                int totalCount;
                // totalCount again reflects all matches, while dt holds only the requested page.
                DataTable dt = DAL.SelectMyTaskTraceList(filter, pageIndex, pageSize, sortField, out totalCount);
                var listcount = new ZalvoLio.Model.ListAndTotalCount<MyTaskBaseInfo>();
                listcount.List = new List<MyTaskBaseInfo>();
                listcount.TotalCount = totalCount;
                foreach (DataRow row in dt.Rows)
                {
                    listcount.List.Add(new MyTaskBaseInfo(row));
                }
                return listcount;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        
        }



        /// <summary>
        /// 获取单条目标信息
        /// </summary>
        /// <param name="mytaskTypeId"> 目标一一对应 </param>
        /// <returns></returns>
        public MyTaskDetailInfo GetMyTask(string mytaskTypeId)
        {
            try
            {
                var dr = DAL.SelectMyTask(mytaskTypeId);
                // A missing row becomes a BusinessException, so this overload never returns null.
                // Callers such as the log builder and the notice senders rely on that.
                if (dr==null)
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_NOTFIND);
                }
                return new MyTaskDetailInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 按不同目标类型转换TargetDate 比如年份转换是今年1月1号
        /// </summary>
        /// <param name="taskType"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        public static DateTime TaskDateTranslate(TaskType taskType, DateTime targetDate)
        {
            // now keeps the caller's value while targetDate is reassigned, so every case reads
            // from the original input.
            var now = targetDate;
            switch (taskType)
            {
                case TaskType.Year:
                    // Year: any day of year Y maps to 1 January of Y, and the time of day is
                    // dropped.
                    targetDate = new DateTime(now.Year, 1, 1);
                    break;
                case TaskType.Quarter:
                    // Quarter: if CurrentQuarter returns q, the month is (q - 1) * 3 + 1. For
                    // example, q = 3 gives month 7, so the date becomes 1 July of that year.
                    targetDate = new DateTime(now.Year, (now.CurrentQuarter() - 1) * 3 + 1, 1);
                    break;
                case TaskType.Month:
                    // Month: maps to the first day of the same month with the time dropped.
                    targetDate = new DateTime(now.Year, now.Month, 1);
                    break;
                case TaskType.Week:
                    // Week: the result is whatever SundayDate returns for the input.
                    targetDate = now.SundayDate();
                    break;
            }
            // Day, Event and any other value fall through unchanged, keeping the original time of
            // day.
            return targetDate;
        }

        /// <summary>
        /// 根据目标类型获取单条目标
        /// </summary>
        /// <param name="creatorTypeid"></param>
        /// <param name="taskType">目标类型</param>
        /// <param name="targetDate">目标起始适用期</param>
        public MyTaskDetailInfo GetMyTask(string creatorTypeid, TaskType taskType, DateTime targetDate)
        {
            try
            {
                DataRow dr = null;
                // The lookup date is normalised with the same rules used when the task was stored,
                // so a query with any date inside the period finds that period's task.
                targetDate = TaskDateTranslate(taskType, targetDate);
                switch (taskType)
                {
                    case TaskType.Year:
                        dr = DAL.SelectYearTask(creatorTypeid, targetDate);
                        break;
                    case TaskType.Month:
                        dr = DAL.SelectMonthTask(creatorTypeid, targetDate);
                        break;
                    case TaskType.Quarter:
                        dr = DAL.SelectQuarterTask(creatorTypeid, targetDate);
                        break;
                    case TaskType.Week:
                        dr = DAL.SelectWeekTask(creatorTypeid, targetDate);
                        break;
                    case TaskType.Day:
                        dr = DAL.SelectDayTask(creatorTypeid, targetDate);
                        break;
                    case TaskType.Event:
                        // Event tasks have no period key, so this lookup refuses them with a
                        // BusinessException.
                        throw new BusinessException("无法取事件目标");
                    default:
                        // Unknown task types return null without touching the database.
                        return null;
                }
                // Unlike the single-id overload, a missing row yields null here rather than an
                // exception.
                return dr == null?null:new MyTaskDetailInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找所有创建人的未作废事件目标，作废的表示已完成
        /// </summary>
        /// <param name="creatorTypeid">创建人身份代码</param>
        /// <returns>DataRow记录</returns>
        public List<MyTaskBaseInfo> GetNotFinishedEventTaskViewList(string creatorTypeid)
        {
            try
            {
                // Returns every matching row unpaged, mapped one-to-one into MyTaskBaseInfo.
                var dt = DAL.SelectDayNotFinishedEventTaskViewList(creatorTypeid);
                var list = new List<MyTaskBaseInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new MyTaskBaseInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取目标列表
        /// </summary>
        /// <param name="filter">查询条件</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">每页记录数</param>
        /// <param name="sortField">排序字段</param>
        /// <returns></returns>
        public ListAndTotalCount<MyTaskBaseInfo> GetMyTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            try
            {
                var listcount = new ListAndTotalCount<MyTaskBaseInfo>();

                int totalCount; 
                // TotalCount comes from the out parameter and counts all matches, while only the
                // requested page of rows is added to List.
                DataTable dt = DAL.SelectMyTaskList(filter,pageIndex, pageSize, sortField, out totalCount);
                listcount.TotalCount = totalCount;
                foreach (DataRow row in dt.Rows)
                {
                    listcount.List.Add(new MyTaskBaseInfo(row));
                }
                return listcount;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 目标信息验证
        /// </summary>
        /// <param name="task"></param>
        private void VerifyMyTaskInfo(MyTaskBaseInfo task)
        {
            // Subject is the only checked field; null, empty or whitespace-only subjects are
            // rejected before any write.
            if (string.IsNullOrWhiteSpace(task.Subject)) throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.TASK_SUBJECT_NOTEMPTY);
        }
        /// <summary>
        /// 目标初始化
        /// </summary>
        /// <param name="task"></param>
        private void InitMyTaskInfo(MyTaskDetailInfo task)
        {
            // Null or empty optional strings become empty strings, so later code and the DAL
            // receive non-null values.
            task.ExcutorTypeID = string.IsNullOrEmpty(task.ExcutorTypeID) ? string.Empty : task.ExcutorTypeID;
            // An unset department defaults to the current user's department.
            task.Department = string.IsNullOrEmpty(task.Department) ? base.CurrentUserInfo.DepartmentTypeId : task.Department;
            task.Style = task.Style == null ? 0 : task.Style;
            task.Viewpeople = string.IsNullOrEmpty(task.Viewpeople) ? string.Empty : task.Viewpeople;
            // A null status defaults to 未醒目, but the check at the end of this method overrides it
            // for non-Event tasks.
            task.Status = task.Status == null ? TaskCompleteStateType.未醒目 : task.Status;
            // Whitespace-only content is stored as an empty string with length 0, keeping Content
            // and Contentlen consistent.
            if (string.IsNullOrWhiteSpace(task.Content))
            {
                task.Content = "";
                task.Contentlen = 0;
            }
            // Every non-Event task ends up Completed, whatever status was passed or defaulted
            // above.
            if (task.Flag != TaskType.Event) 
            {
                task.Status = TaskCompleteStateType.Completed;
            }
        }

        #region 员工工作清单
        /// <summary>
        /// 取得员工工作清单
        /// </summary>
        /// <param name="creatortypeid"></param>
        /// <param name="objectType"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeWorkDeatil(string creatortypeid ,string objectType,DateTime startDate  ,DateTime endDate)
        {
            try
            {
                // Returns the raw DataTable from the DAL, with no mapping into model objects.
                return DAL.SelectEmployeeWorkDeatil(creatortypeid, objectType, startDate, endDate);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 取得员工的工作清单的评论
        /// </summary>
        /// <param name="creatorTypeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeWorkDeatilComment(string creatorTypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // Raw DataTable of comments for one creator in the date range, passed through
                // unchanged.
                return DAL.SelectEmployeeWorkDeatilComment(creatorTypeId, startDate, endDate);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 协同人

        /// <summary>
        /// Stores the given employee ids as co-employees of one kind for a task. CreateMyTask,
        /// CreateMyEventTask and EditMyTask all use it; EditMyTask calls DelMyTaskCoEmployee first.
        /// </summary>
        public void SetMyTaskCoEmployee(string taskTypeId,ActionCoEmployeeType employeeType,List<string> employeeTypeIds)
        {
            try
            {
                DAL.SetMyTaskCoEmployee(taskTypeId, employeeType, employeeTypeIds);
                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes all co-employees of one kind for a task; EditMyTask calls it before re-adding
        /// the new set.
        /// </summary>
        public void DelMyTaskCoEmployee(string taskTypeId, ActionCoEmployeeType employeeType)
        {
            try
            {
                DAL.DelMyTaskCoEmployee(taskTypeId, employeeType);
                return;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Lists the co-employees of one kind for a task. The notice methods use it to collect
        /// message recipients.
        /// </summary>
        public List<ActionCoEmployeeInfo> GetMyTaskCoEmployeeList(ActionCoEmployeeType employeeType, string myTaskTypeId)
        {
            try
            {
                var CoEmployeeInfoList = new List<ActionCoEmployeeInfo>();

                DataTable dt = DAL.SelectMyTaskCoEmployeeList(myTaskTypeId, employeeType);
                foreach (DataRow row in dt.Rows)
                {
                    CoEmployeeInfoList.Add(new ActionCoEmployeeInfo(row));
                }
                return CoEmployeeInfoList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        #endregion

        #region 特殊对象关联
        /// <summary>
        /// Linked interunits are read through the shared coobjectDal; each row is mapped with a
        /// null second argument to InterunitInfo.
        /// </summary>
        public List<InterunitInfo> GetMyTaskCoInterunitList(string myTaskTypeId)
        {
            try
            {
                var interunits = new List<InterunitInfo>();

                DataTable dt = coobjectDal.SelectCoObjectListByObject(CrmBizObjectType.MyTask, myTaskTypeId, CrmBizObjectType.Interunit);
                foreach (DataRow row in dt.Rows)
                {
                    interunits.Add(new InterunitInfo(row, null));
                }
                return interunits;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Linked sales tasks, as saved by CreateMyTask and EditMyTask.
        /// </summary>
        public List<SalesTaskInfo> GetMyTaskCoSalesTaskList(string myTaskTypeId)
        {
            try
            {
                var list = new List<SalesTaskInfo>();
                DataTable dt = coobjectDal.SelectCoObjectListByObject(CrmBizObjectType.MyTask, myTaskTypeId, CrmBizObjectType.SalesTask);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new SalesTaskInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Linked fee records, as saved by the create and edit methods.
        /// </summary>
        public List<FeeInfo> GetMyTaskCoFeeList(string myTaskTypeId)
        {
            try
            {
                var list = new List<FeeInfo>();
                DataTable dt = coobjectDal.SelectCoObjectListByObject(CrmBizObjectType.MyTask, myTaskTypeId, CrmBizObjectType.Fee);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new FeeInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Tasks linked to this task as MyTask objects, the links that CreateMyEventTask and
        /// EditMyTask write from cotasks.
        /// </summary>
        public List<MyTaskBaseInfo> GetMyEventTaskCoMyTask(string taskTypeId)
        {
            try
            {
                var list = new List<MyTaskBaseInfo>();
                DataTable dt = coobjectDal.SelectCoObjectListByObject(CrmBizObjectType.MyTask, taskTypeId, CrmBizObjectType.MyTask);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new MyTaskBaseInfo(row));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        
        #endregion

        #region 目标状态管理
        /// <summary>
        /// Marks the task read for the current user only; there is no exception wrapping here.
        /// </summary>
        public void SetRead(string mytasktypeid)
        {
            DAL.UpdateReadState(mytasktypeid, base.CurrentUserInfo.TypeID);
        }
        public void SetComplete(string mytasktypeid, TaskCompleteStateType state,string content = "")
        {
            // The state is updated for the current user before the task is read. If the task is
            // missing, GetMyTask throws after this update has already happened.
            DAL.UpdateCompleteState(mytasktypeid, base.CurrentUserInfo.TypeID,state);

            // A second manager instance is used for the reads. It builds its own DAL objects and
            // does the same work this instance could.
            var myTaskManager = new MyTaskManager();
            var mytask = myTaskManager.GetMyTask(mytasktypeid);

            List<string> receivers = new List<string>();
            // Recipients are the creator plus all assignees and cc members, each skipped when it
            // is the current user, so the person who completed the task is not notified.
            if (mytask.CreatorTypeID != base.CurrentUserInfo.TypeID) receivers.Add(mytask.CreatorTypeID);
            foreach (var coexec in myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.指派人, mytasktypeid))
            {
                if (coexec.EmployeeTypeID != base.CurrentUserInfo.TypeID) receivers.Add(coexec.EmployeeTypeID);
            }
            foreach (var coexec in myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.抄送人, mytasktypeid))
            {
                if (coexec.EmployeeTypeID != base.CurrentUserInfo.TypeID) receivers.Add(coexec.EmployeeTypeID);
            }

            // The optional content is appended as the note text. The message uses the 工作总结目标意见
            // source keyed by the task id.
            new MessageManager().SendWithoutException(new CrmImMessageInfo
            {
                MsgType = MessageType.System,
                Content = "由【" + mytask.CreatorName + "】创建的目标：【 " + mytask.Subject + " 】协同人" + base.CurrentUserInfo.Name + "设置了完成,批注如下："+content+"『[RESLINK:查看详情|" + mytask.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』",
                SenderName = "管理员",
                SenderTypeID = ConstDefined.AdminTypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.工作总结目标意见,
                SourceTypeID = mytasktypeid
            }, receivers);
        }


        public void ChangeTopMark(string typeid, bool istop)
        {
            // Sets or clears the top mark directly, with no validation or logging.
            DAL.UpdateTopMark(typeid, istop);
        }
        #endregion

        #region 目标-工作总结绑定 评论

        /// <summary>
        /// 增加目标批注
        /// </summary>
        /// <param name="postil"></param>
        /// <returns></returns>
        public void AddMyTaskComment(CommentInfo postil,bool IsSendMessage=true)
        {
            try
            {
                // Blank comment text is rejected before the insert, so nothing is stored and no
                // message is sent.
                if (string.IsNullOrWhiteSpace(postil.Content))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.POSTIL_NOTEMPTY);
                }
                DAL.InsertMyTaskComment(postil);

                // Callers can pass false to store the comment silently; the recipient rules are
                // the same as in SetComplete.
                if (IsSendMessage)
                {
                    var myTaskManager = new MyTaskManager();
                    // postil.TypeID is used as the task id here, and GetMyTask throws if that task
                    // does not exist, after the comment is already inserted.
                    var mytask = myTaskManager.GetMyTask(postil.TypeID);

                    List<string> receivers = new List<string>();
                    if (mytask.CreatorTypeID != base.CurrentUserInfo.TypeID) receivers.Add(mytask.CreatorTypeID);
                    foreach (var coexec in myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.指派人, postil.TypeID))
                    {
                        if (coexec.EmployeeTypeID != base.CurrentUserInfo.TypeID) receivers.Add(coexec.EmployeeTypeID);
                    }
                    foreach (var coexec in myTaskManager.GetMyTaskCoEmployeeList(ActionCoEmployeeType.抄送人, postil.TypeID))
                    {
                        if (coexec.EmployeeTypeID != base.CurrentUserInfo.TypeID) receivers.Add(coexec.EmployeeTypeID);
                    }

                    new MessageManager().SendWithoutException(new CrmImMessageInfo
                    {
                        MsgType = MessageType.System,
                        Content = "由 【" + mytask.CreatorName + "】创建的目标：【 " + mytask.Subject + " 】有了新的批注：" + postil.Content+"『[RESLINK:查看详情|"+mytask.TypeID+"|"+(int)CrmBizObjectType.MyTask+"]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.工作总结目标意见,
                        SourceTypeID = postil.TypeID
                    }, receivers);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 增加目标总结批注
        /// </summary>
        /// <param name="postil"></param>
        /// <returns></returns>
        public void AddMyTaskSummaryComment(CommentInfo postil)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(postil.Content))
                {
                    throw new BusinessException(ZalvoLio.Common.Resources.UILang.ActionManage.POSTIL_NOTEMPTY);
                }
                // A null FormID is treated as 0, which sends the comment down the summary-lookup
                // branch below.
                if (postil.FormID == null)
                {
                     postil.FormID = 0;
                }

                string tasktypeid;

                // With a custom form, postil.TypeID comes in as the task id and is replaced by the
                // stored form value's ID, or by "0" when no such value exists. tasktypeid keeps
                // the original task id for the notice.
                if (postil.FormID.HasValue && postil.FormID.Value > 0)
                {
                    tasktypeid = postil.TypeID;
                    var custValues = new FormValueManager().GetCustomerValue(postil.FormID.Value, tasktypeid, FormDataType.目标批注, false);
                    if (custValues != null && custValues.ContainsKey("ID"))
                    {
                        postil.TypeID = custValues["ID"].ToString();
                    }
                    else
                    { 
                        postil.TypeID = "0";
                    }
                }
                else
                {
                    // Without a form, postil.TypeID is a summary id, and the owning task id is
                    // looked up from it.
                    tasktypeid = new MyTaskSummaryManageDAL().SelectMyTaskTypeID(postil.TypeID);
                }

                // The comment is inserted with the possibly rewritten TypeID, after the branch
                // above has settled both ids.
                DAL.InsertMyTaskSummaryComment(postil);

                // GetMyTask throws for an unknown id, so a failed lookup surfaces as an exception
                // after the comment is stored.
                var mytask = this.GetMyTask(tasktypeid);

                if (mytask!=null)
                {
                    List<string> receivers = new List<string>();
                    if (mytask.CreatorTypeID != base.CurrentUserInfo.TypeID) receivers.Add(mytask.CreatorTypeID);
                    foreach (var coexec in this.GetMyTaskCoEmployeeList(ActionCoEmployeeType.指派人, tasktypeid))
                    {
                        if (coexec.EmployeeTypeID != base.CurrentUserInfo.TypeID) receivers.Add(coexec.EmployeeTypeID);
                    }
                    foreach (var coexec in this.GetMyTaskCoEmployeeList(ActionCoEmployeeType.抄送人, tasktypeid))
                    {
                        if (coexec.EmployeeTypeID != base.CurrentUserInfo.TypeID) receivers.Add(coexec.EmployeeTypeID);
                    }

                    // Unlike the other notices, this one uses the 工作总结意见 source with the task id
                    // as its key.
                    new MessageManager().SendWithoutException(new CrmImMessageInfo
                    {
                        MsgType = MessageType.System,
                        Content = "由：" + mytask.CreatorName + "创建的目标：【 " + mytask.Subject + " 】有了新的总结批注：" + postil.Content + "『[RESLINK:查看详情|" + mytask.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.工作总结意见,
                        SourceTypeID = mytask.TypeID
                    }, receivers);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除目标批注
        /// </summary>
        /// <param name="postilId"></param>
        /// <returns></returns>
        public void RemoveMyTaskComment(int postilId)
        {
            // Deletes by comment id with no existence check, logging or exception wrapping.
            DAL.DeleteMyTaskComment(postilId);
        }

        /// <summary>
        /// 删除目标总结批注
        /// </summary>
        /// <param name="postilId"></param>
        /// <returns></returns>
        public void RemoveMyTaskSummaryComment(int postilId)
        {
            // Same as RemoveMyTaskComment but for summary comments.
            DAL.DeleteMyTaskSummaryComment(postilId);
        }

        /// <summary>
        /// 取得目标批注列表
        /// </summary>
        /// <param name="myTaskTypeId"></param>
        /// <param name="targetCreator"></param>
        /// <param name="tartgetDate"></param>
        /// <param name="taskType"></param>
        /// <returns></returns>
        public List<CommentInfo> GetMyTaskCommentList(string myTaskTypeId, string targetCreator, DateTime tartgetDate, TaskType taskType)
        {
            try
            {
                // The start date is snapped to its period first. The range end starts equal to it
                // and is widened only for weeks.
                tartgetDate = TaskDateTranslate(taskType, tartgetDate);
                DateTime endDateTime = tartgetDate;
                if (taskType == TaskType.Day)
                {
                    endDateTime = tartgetDate;
                }
                else if (taskType == TaskType.Week)
                {
                    // Week ranges cover the start plus six more days, seven days in all. Day,
                    // Month, Quarter and Year ranges keep start equal to end.
                    endDateTime = tartgetDate.AddDays(6);
                }
                DataTable dt = DAL.SelectMyTaskPostilComment(myTaskTypeId, targetCreator, tartgetDate, endDateTime, taskType);

                List<CommentInfo> comments = new List<CommentInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    // false selects the plain comment shape in CommentEntityBuilder, while the
                    // summary list passes true.
                    comments.Add(CommentEntityBuilder.Create(false,row));
                }
                return comments;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取目标总结批注列表
        /// </summary>
        /// <param name="summaryId"></param>
        /// <param name="tasktypeid"></param>
        /// <param name="formid"></param>
        /// <param name="targetCreator"></param>
        /// <param name="tartgetDate"></param>
        /// <param name="taskType"></param>
        /// <returns></returns>
        public List<CommentInfo> GetMyTaskSummaryCommentList(int summaryId, string tasktypeid, int formid, string targetCreator, DateTime tartgetDate, TaskType taskType)
        {
            try
            {
                // Same period normalisation and week range rule as GetMyTaskCommentList.
                tartgetDate = TaskDateTranslate(taskType, tartgetDate);
                DateTime endDateTime = tartgetDate;
                if (taskType == TaskType.Day)
                {
                    endDateTime = tartgetDate;
                }
                else if (taskType == TaskType.Week)
                {
                    endDateTime = tartgetDate.AddDays(6);
                }

                // With a custom form, summaryId is replaced by the form value's ID when it exists;
                // otherwise the caller's summaryId is kept. Convert.ToInt32 throws on a
                // non-numeric ID, and that error ends up as a ProgramException.
                if (formid > 0)
                {
                    var custValues = new FormValueManager().GetCustomerValue(formid, tasktypeid, FormDataType.目标批注, false);
                    if (custValues != null && custValues.ContainsKey("ID"))
                    {
                        summaryId = Convert.ToInt32(custValues["ID"]);
                    }
                }

                DataTable dt = DAL.SelectMyTaskSummaryCommentList(summaryId, targetCreator, tartgetDate, endDateTime, taskType, formid);

                List<CommentInfo> comments = new List<CommentInfo>();
                foreach (DataRow row in dt.Rows)
                {
                    comments.Add(CommentEntityBuilder.Create(true, row));
                }
                return comments;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 保存日志

        private string GetLogDescription(MyTaskDetailInfo newInfo)
        {
            StringBuilder sb = new StringBuilder();
            // Each field is followed by the log separator, including the last one, so the text
            // always ends with Seg.
            sb.Append("TypeID:" + newInfo.TypeID + LogInfoManager.Singleton.Seg);
            sb.Append("主题:" + newInfo.Subject + LogInfoManager.Singleton.Seg);
            sb.Append("内容:" + newInfo.Content + LogInfoManager.Singleton.Seg);
            return sb.ToString();
        }
        private string GetLogDescriptionBy(string typeId)
        {
            // Reads the stored task to build the same description as GetLogDescription; it throws
            // through GetMyTask when the id does not exist.
            return GetLogDescription(this.GetMyTask(typeId));
        }
        #endregion
    }
}
