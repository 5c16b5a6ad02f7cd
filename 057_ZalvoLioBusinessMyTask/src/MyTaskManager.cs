/*
 * Business logic for the current user's tasks (goals), built on one MyTaskManageDAL and on
 * CurrentUserInfo from the base class. Period lookups move a date to the start of its period, then
 * SelectPeriodTasks picks the DAL query for the task type, and the first row is taken.
 * CreateMyTask fills defaults, checks the subject and inserts the task. It then stores executors
 * and receivers with a system message to each group, and saves linked interunits, fees and sales
 * tasks through AssociatedObjectManager. Some methods wrap unexpected errors in ProgramException;
 * the list, item and co-employee reads and the state updates let DAL errors through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CoObject;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 我的任务(目标)管理：按登录用户读写任务、任务明细和协同人
    /// </summary>
    public class MyTaskManager : CrmBllBase
    {
        private MyTaskManageDAL DAL;

        public MyTaskManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new MyTaskManageDAL();
        }

        /// <summary>
        /// 按任务类型把日期换成该期的起始日(年→1月1日，季→季首月1日，月→1日，周→周首日)
        /// </summary>
        public static DateTime TaskDateTranslate(TaskType taskType, DateTime targetDate)
        {
            return ZalvoLio.BLL.MyTaskManager.TaskDateTranslate(taskType, targetDate);
        }

        /// <summary>
        /// 按任务类型取该期的最后一天(年、季、月、周之末)；其余类型即当天
        /// </summary>
        public static DateTime TaskEndDateTranslate(TaskType taskType, DateTime targetDate)
        {
            // The start is cut to midnight, and each end is the day before the next period starts,
            // so a Quarter start of 1 April gives 30 June.
            DateTime begin = TaskDateTranslate(taskType, targetDate).Date;
            switch (taskType)
            {
                case TaskType.Year: return begin.AddYears(1).AddDays(-1);
                case TaskType.Quarter: return begin.AddMonths(3).AddDays(-1);
                case TaskType.Month: return begin.AddMonths(1).AddDays(-1);
                // A week ends six days after its first day, seven days in all.
                case TaskType.Week: return begin.AddDays(6);
                // Day, Event and any other type end on the start day itself.
                default: return begin;
            }
        }

        /// <summary>
        /// 获取单条任务，找不到时报业务错误
        /// </summary>
        public MyTaskDetailInfo GetMyTask(string mytaskTypeId)
        {
            try
            {
                // The current user's TypeID goes with the lookup, and no row from the DAL becomes
                // the not-found business error.
                DataRow dr = DAL.SelectSingleMyTask(CurrentUserInfo.TypeID, mytaskTypeId);
                if (dr == null)
                {
                    throw new BusinessException(UILang.ActionManage.TASK_NOTFIND);
                }
                return new MyTaskDetailInfo(dr);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                // CrmCustomException and its subtypes pass through unchanged. Anything else is
                // logged with its full text and replaced by a ProgramException that keeps only the
                // message, with code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 按类型和期间取创建人的任务(同期多条取最新的)；isNew 表示该期还没有任务
        /// </summary>
        public MyTaskDetailInfo GetMyTask(string creatorTypeid, TaskType taskType, DateTime targetDate, out bool isNew)
        {
            try
            {
                // The date is first moved to the start of its period, so any date in the same
                // month finds the same Month task.
                DataTable dt = SelectPeriodTasks(creatorTypeid, taskType, TaskDateTranslate(taskType, targetDate));
                isNew = dt == null || dt.Rows.Count == 0;
                // Only the first row is used; isNew is true for a null table as well as for an
                // empty one.
                return isNew ? null : new MyTaskDetailInfo(dt.Rows[0]);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        private DataTable SelectPeriodTasks(string creatorTypeid, TaskType taskType, DateTime targetDate)
        {
            switch (taskType)
            {
                case TaskType.Year: return DAL.SelectYearTask(creatorTypeid, targetDate);
                case TaskType.Quarter: return DAL.SelectQuarterTask(creatorTypeid, targetDate);
                case TaskType.Month: return DAL.SelectMonthTask(creatorTypeid, targetDate);
                case TaskType.Week: return DAL.SelectWeekTask(creatorTypeid, targetDate);
                case TaskType.Day: return DAL.SelectDayTask(creatorTypeid, targetDate);
                // Event has no period query and throws a business error; an unlisted type returns
                // null, which callers treat as no task.
                case TaskType.Event: throw new BusinessException("无法取事件目标");
                default: return null;
            }
        }

        /// <summary>
        /// 取任务行：有 typeId 时按它取，否则按创建人、类型和期间取；allowModifyField 表示该任务按报告方案限定可改字段
        /// </summary>
        public DataRow GetMyTaskDataRow(DateTime? targetDate, out bool allowModifyField, string typeId, string creatorTypeId, TaskType taskType)
        {
            DataRow dr;
            if (!string.IsNullOrWhiteSpace(typeId))
            {
                dr = DAL.SelectSingleMyTask(CurrentUserInfo.TypeID, typeId);
            }
            else
            {
                // A blank creator falls back to the current user, and a missing date falls back to
                // today.
                DataTable dt = SelectPeriodTasks(string.IsNullOrWhiteSpace(creatorTypeId) ? CurrentUserInfo.TypeID : creatorTypeId,
                    taskType, TaskDateTranslate(taskType, targetDate ?? DateTime.Today));
                dr = dt == null || dt.Rows.Count == 0 ? null : dt.Rows[0];
            }
            if (dr == null)
            {
                throw new BusinessException(UILang.ActionManage.TASK_NOTFIND);
            }
            // False when the result has no TaskSetSchemeID column or the value is DBNull.
            allowModifyField = dr.Table.Columns.Contains("TaskSetSchemeID") && dr["TaskSetSchemeID"] != DBNull.Value;
            return dr;
        }

        /// <summary>
        /// 新增任务：补默认值、校验主题、按类型换算目标日期后写入，再设协同人、发通知、存关联对象
        /// </summary>
        public void CreateMyTask(MyTaskDetailInfo task, List<string> exectors, List<string> receivers,
            List<string> interunits, List<string> fees, List<string> salestasks, DateTime targetDate)
        {
            // Only in a trial build: with 101 or more stored tasks creation is refused, while 100
            // still allows one more.
            if (Configuration.Instance.isTrialVer && DAL.SelectMyTaskTotal() > 100)
            {
                throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "目标", 100));
            }
            // A null executor, null viewers and blank content become empty strings, and a null
            // Style becomes 0, before the insert.
            task.ExcutorTypeID = string.IsNullOrEmpty(task.ExcutorTypeID) ? string.Empty : task.ExcutorTypeID;
            task.Style = task.Style ?? 0;
            task.Viewpeople = string.IsNullOrEmpty(task.Viewpeople) ? string.Empty : task.Viewpeople;
            task.Status = task.Flag != TaskType.Event ? TaskCompleteStateType.Completed : (task.Status ?? TaskCompleteStateType.未醒目);
            if (string.IsNullOrWhiteSpace(task.Content)) task.Content = string.Empty;
            if (string.IsNullOrWhiteSpace(task.Subject))
            {
                throw new BusinessException(UILang.ActionManage.TASK_SUBJECT_NOTEMPTY);
            }
            // Flag must have a value, or .Value throws; TargetDate is replaced by the start of
            // targetDate's period.
            task.TargetDate = TaskDateTranslate(task.Flag.Value, targetDate);

            // Co-employees, notices and linked objects are all written after the insert, and all
            // are keyed by task.TypeID.
            DAL.InsertMyTask(CurrentUserInfo.TypeID, CurrentUserInfo.DepartmentTypeId, task);

            // Executors and receivers are stored and notified separately; their messages differ
            // only in the closing phrase.
            SetCoEmployeeAndNotify(task, ActionCoEmployeeType.Exector, exectors, "指定给你");
            SetCoEmployeeAndNotify(task, ActionCoEmployeeType.Receiver, receivers, "抄送给你");

            var coMgr = new AssociatedObjectManager(CurrentUserInfo);
            // Each kind of linked object is saved only when its list is non-empty.
            if (interunits != null && interunits.Count > 0) coMgr.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.InterUnit, interunits);
            if (fees != null && fees.Count > 0) coMgr.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.Fee, fees);
            if (salestasks != null && salestasks.Count > 0) coMgr.BatchSaveCoObject(CrmBizObjectType.MyTask, task.TypeID, CrmBizObjectType.SalesTask, salestasks);
        }

        private void SetCoEmployeeAndNotify(MyTaskDetailInfo task, ActionCoEmployeeType type, List<string> employees, string verb)
        {
            // A null or empty list stores nothing and sends no message.
            if (employees == null || employees.Count == 0) return;
            DAL.SetMyTaskCoEmployee(CurrentUserInfo.TypeID, task.TypeID, type, employees);
            // A system message from the admin account with the task as its source. Its text ends
            // in a RESLINK token carrying the task TypeID and the MyTask object type number.
            var message = new CrmImMessageInfo
            {
                MsgType = MessageType.System,
                SenderName = "管理员",
                SenderTypeID = ConstDefined.AdminTypeID,
                BeginSendTime = DateTime.Now,
                IsRead = false,
                SourceType = MessageSourceType.事件目标,
                SourceTypeID = task.TypeID,
                Content = "新增目标通知：" + CurrentUserInfo.Name + "于" + DateTime.Now + "新增了一个目标：【 " + task.Subject + " 】" + verb + "『[RESLINK:查看详情|" + task.TypeID + "|" + (int)CrmBizObjectType.MyTask + "]』"
            };
            // Goes to exactly the employees just stored for this role.
            MessageManager.Instance.SendWithoutException(CurrentUserInfo, message, null, employees, false);
        }

        /// <summary>
        /// 修改任务完成状态
        /// </summary>
        public void ChangeTaskCompleteState(string taskTypeId, TaskCompleteStateType state)
        {
            // The state is changed by task id alone; the current user is not passed.
            DAL.UpdateTaskCompleteState(taskTypeId, state);
        }

        /// <summary>
        /// 获取任务列表
        /// </summary>
        public ListAndTotalCount<MyTaskBaseInfo> GetMyTaskList(MyTaskFilter filter, int pageIndex, int pageSize, string sortField)
        {
            var result = new ListAndTotalCount<MyTaskBaseInfo>();
            int totalCount;
            // Paging and sorting are left to the DAL, which also reports the total count through
            // the out parameter; each row becomes one MyTaskBaseInfo.
            DataTable dt = DAL.SelectMyTaskList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, sortField, out totalCount);
            result.TotalCount = totalCount;
            foreach (DataRow row in dt.Rows)
            {
                result.List.Add(new MyTaskBaseInfo(row));
            }
            return result;
        }

        /// <summary>
        /// 获取任务明细项
        /// </summary>
        public List<MyTaskItemInfo> GetMyTaskItemList(string myTaskTypeID)
        {
            var list = new List<MyTaskItemInfo>();
            // Rows become items in the order the DAL returns them.
            foreach (DataRow row in DAL.SelectMyTaskItemList(myTaskTypeID).Rows)
            {
                list.Add(new MyTaskItemInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 获取任务的协同人(指派人/抄送人)
        /// </summary>
        public List<ActionCoEmployeeInfo> GetMyTaskCoEmployeeList(ActionCoEmployeeType employeeType, string myTaskTypeId)
        {
            var list = new List<ActionCoEmployeeInfo>();
            // The role filter goes to the DAL along with the task id.
            foreach (DataRow row in DAL.SelectMyTaskCoEmployeeList(myTaskTypeId, employeeType).Rows)
            {
                list.Add(new ActionCoEmployeeInfo(row));
            }
            return list;
        }

        /// <summary>
        /// 当前用户已读
        /// </summary>
        public void SetRead(string mytasktypeid)
        {
            // Marks the task as read for the current user only.
            DAL.UpdateReadState(mytasktypeid, CurrentUserInfo.TypeID);
        }
        /// <summary>
        /// 当前用户可见的、关联到某业务对象的任务（分页）
        /// </summary>
        public ListAndTotalCount<MyTaskBaseInfo> GetCoMyTaskList(MyTaskFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                int totalCount;
                DataTable dt = DAL.SelectCoMyTaskList(CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out totalCount);
                // Unlike GetMyTaskList, this read wraps unexpected errors in ProgramException.
                var result = new ListAndTotalCount<MyTaskBaseInfo> { List = new List<MyTaskBaseInfo>(), TotalCount = totalCount };
                foreach (DataRow row in dt.Rows)
                {
                    result.List.Add(new MyTaskBaseInfo(row));
                }
                return result;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 取员工在期间内各类工作的条数（目标反馈用）
        /// </summary>
        public DataTable SelectEmployeeWorkDeatilComment(string creatorTypeId, DateTime startDate, DateTime endDate)
        {
            try
            {
                // The DAL's table is returned as is, with the same error wrapping.
                return DAL.SelectEmployeeWorkDeatilComment(creatorTypeId, startDate, endDate);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
