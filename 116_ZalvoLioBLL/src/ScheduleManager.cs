/*
 * Business-logic layer for CRM schedule entries. It validates and defaults incoming schedule
 * models, persists them through ScheduleManageDAL, and links each schedule to copied-in employees,
 * customers, sales tasks, daily targets and other business objects. It also sends system notices
 * and writes reminders. Writes follow a fixed path: check the subject, fill defaults in
 * InitSchedule, insert or update the row, then rebuild links, messages and reminders. The two DAL
 * instances created in the constructor are shared by all methods of an instance. Most public
 * methods pass CrmCustomException on unchanged and log any other exception before rethrowing it as
 * ProgramException with only the original message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Configuration;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 日程管理的业务逻辑层
    /// </summary>
    public class ScheduleManager : CrmBllBase
    {
        /// <summary>
        /// Read-only link store used by the three GetScheduleCo* list readers; EditSchedule and
        /// ChangeScheduleCoObjects declare a local variable with the same name and use their own
        /// fresh instance instead of this field.
        /// </summary>
        private ZalvoLio.DAL.BasicObjectManagerDAL coobjectDal;//相关对象操作类
        /// <summary>
        /// Schedule data access object; every schedule, co-employee and comment read or write in
        /// this class goes through it.
        /// </summary>
        private ScheduleManageDAL DAL { get; set; }

        /// <summary>
        /// 构造方法
        /// </summary>
        public ScheduleManager()
        {
            // Both data access objects are created once per manager, so each ScheduleManager
            // instance carries its own pair.
            this.DAL = new ScheduleManageDAL();
            coobjectDal = new ZalvoLio.DAL.BasicObjectManagerDAL();//相关对象操作类
        }


        #region 日程以及批注相关
        /// <summary>
        /// 增加日程
        /// </summary>
        /// <param name="newInfo">日程类</param>
        /// <param name="receiverLst">抄送人LIST</param>
        /// <param name="interunitLst">相关客户LIST</param>
        /// <param name="salesTaskLst">相关销售任务LIST</param>
        /// <param name="eventTaskLst">相关事件LIST</param>
        /// <param name="remindMessage">提醒类</param>
        /// <param name="coObjectTypeID">相关业务ID</param>
        /// <param name="coObjectType">相关业务类型</param>
        /// <param name="coObjectOP">相关业务操作类型</param>
        public void CreateSchedule(ZalvoLio.Model.ScheduleDetailInfo newInfo, List<string> receiverLst,
          List<string> interunitLst, List<string> salesTaskLst, List<string> eventTaskLst, ZalvoLio.Model.RemindMessageInfo remindMessage, string coObjectTypeID, ZalvoLio.Model.CrmBizObjectType coObjectType, string coObjectOP)
        {
            // Runs the whole creation sequence inside one try block, so a failure part way through
            // leaves the earlier steps (for example the inserted schedule row) in place.
            try
            {

                // In trial mode a schedule count at or above 100 blocks creation: with 99 stored
                // schedules the 100th is still allowed, and with 100 stored the call throws before
                // anything is written. The count query only runs when isTrialVer is true, because
                // && short-circuits.
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer && DAL.SelectScheduleTotal() >= 100)
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(string.Format(ZalvoLio.Common.Resources.UILang.Base.TrialVer_MAXData_INFO, "日程", 100));
                }

                // Whitespace-only subjects count as empty, so a subject of "   " is rejected the
                // same way as null.
                if (string.IsNullOrWhiteSpace(newInfo.Subject))
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(UILang.ActionManage.SCHEDULE_SUBJECT_NOTEMPTY);
                }

                // Must run before the insert and before the target logic below, because it
                // guarantees BeginDate has a value; the target block reads BeginDate.Value without
                // a null check.
                InitSchedule(newInfo); //初始化日程的附属的重要信息

                // From here on newInfo.TypeID is used as the key for every link, message and
                // reminder that points back to this schedule.
                DAL.InsertSchedule(newInfo); //将日程数据层进行插入日程信息


                //如果允许日程生成目标，则创建目标并关联日程
                ZalvoLio.Model.MyTaskDetailInfo myTask = null;
                // The right is looked up for the CrmSchedule module with an empty second argument,
                // and the result only decides whether the schedule gets linked to a daily target
                // task.
                RightManager rightManager = new RightManager();
                //是否允许在日程中创建目标
                ZalvoLio.Model.OperationRightType right = rightManager.GetOperationRight(ZalvoLio.Model.RightModuleOpType.CrmSchedule, "");

                // This is a bitwise flag test. Other rights bits in the mask do not matter; only
                // the Add bit decides whether the appointment is tied to a daily
                // target.
                if ((right & ZalvoLio.Model.OperationRightType.Add) == ZalvoLio.Model.OperationRightType.Add)
                {
                    // Keeps the full BeginDate including its time of day. When InitSchedule
                    // supplied the default, this is midnight of the current day.
                    DateTime targetDate = newInfo.BeginDate.Value; //用日程的
                    MyTaskManager taskMan = new MyTaskManager();
                    //根据用户、目标标志、目标时间获取目标
                    myTask = taskMan.GetMyTask(CurrentUserInfo.TypeID, ZalvoLio.Model.TaskType.Sales, targetDate);
                    // When the user has no sales target for that date, a new one is created on the
                    // spot, so the link step below always has a task object to point at.
                    if (myTask == null)
                    {
                        // Year, month and day are inserted as plain integers, so a date in month 3
                        // on day 5 yields "…年3月5日目标" with no zero padding. The same text serves as
                        // both subject and content of the new target.
                        string content = string.Format("{0}年{1}月{2}日目标", targetDate.Year, targetDate.Month, targetDate.Day);
                        myTask = new ZalvoLio.Model.MyTaskDetailInfo
                        {
                            Subject = content,
                            Content = content,
                            Flag = ZalvoLio.Model.TaskType.Sales,
                            TargetDate = targetDate,
                        };
                        // The new target is created with five empty related-object lists, the
                        // schedule's date, two nulls and an empty string, so it starts with no
                        // receivers or related objects of its own.
                        taskMan.CreateMyTask(myTask, new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), targetDate, null, null, "");
                    }
                    // Links the schedule, as the source object, to the target task. The relation
                    // is written in the Positive direction with 0 and two empty strings for the
                    // remaining arguments.
                    new ZalvoLio.DAL.BasicObjectManagerDAL().InsertCoObjectRelation(ZalvoLio.Model.CoObjectDirection.Positive, ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.MyTask, myTask.TypeID, 0, "", "");
                }
                // Stores the receivers before any message goes out. Passing a null receiverLst
                // reaches the Count check further down and fails there with a
                // NullReferenceException, which the general catch turns into a ProgramException.
                SetScheduleCoEmployee(newInfo.TypeID, ZalvoLio.Model.ActionCoEmployeeType.Receiver, receiverLst); //插入抄送人信息

                // Creation stores related customers, events and sales tasks through
                // AssociatedObjectManager. EditSchedule and ChangeScheduleCoObjects call
                // BasicObjectManagerDAL.BatchSaveCoObject directly for the same three object
                // types.
                AssociatedObjectManager objectManager = new AssociatedObjectManager();
                objectManager.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.Interunit, interunitLst);  //插入相关客户信息
                objectManager.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.MyTask, eventTaskLst);     //插入相关事件信息
                objectManager.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.SalesTask, salesTaskLst); //插入相关销售任务信息

                #region send message
                //新建自动发送System写作消息 寄给抄送人
                if (receiverLst.Count > 0)
                {
                    // A notice is sent only when there is at least one receiver. The sender is
                    // shown as the administrator account rather than the current user, whose name
                    // appears only inside the message text.
                    MessageManager messageManager = new MessageManager();
                    // The [RESLINK:查看详情|id|type] token carries the schedule TypeID and the integer
                    // value of CrmBizObjectType.Schedule, joined with | characters. SourceType and
                    // SourceTypeID tag the message so EditSchedule can later find and remove it by
                    // schedule.
                    messageManager.SendWithoutException(new ZalvoLio.Model.CrmImMessageInfo
                    {
                        MsgType = ZalvoLio.Model.MessageType.System,
                        Content = "新日程通知：" + CurrentUserInfo.Name + "于" + DateTime.Now + "新增了一个日程：【 " + newInfo.Subject + " 】指定抄送给你『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)ZalvoLio.Model.CrmBizObjectType.Schedule + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = ZalvoLio.Model.MessageSourceType.Schedule,
                        SourceTypeID = newInfo.TypeID
                    }, receiverLst, false, false);
                }
                #endregion

                #region 先插入相关业务数据
                // Optional back-link from a calling business object to the new schedule. Here the
                // schedule is the target, unlike the target-task link above where it is the
                // source. coObjectOP is passed through as the last argument, and a blank
                // coObjectTypeID skips the step entirely.
                if (!string.IsNullOrWhiteSpace(coObjectTypeID))
                {
                    new ZalvoLio.DAL.BasicObjectManagerDAL().InsertCoObjectRelation(ZalvoLio.Model.CoObjectDirection.Positive, coObjectType, coObjectTypeID, ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, 0, "", coObjectOP);
                }
                #endregion

                #region 插入提醒信息
                //插入提醒信息
                if (newInfo.IsRemind == true && newInfo.IsRemind != null)
                {
                    // The reminder text is stamped with the moment of saving, not with the
                    // schedule's BeginDate or EndDate.
                    DateTime date = DateTime.Now;
                    remindMessage.ObjectType = ZalvoLio.Model.RemindMessageType.Schedule;
                    remindMessage.ObjectTypeID = newInfo.TypeID;
                    remindMessage.ReciveTypeID = CurrentUserInfo.TypeID;
                    // newInfo.TypeID and the type number are concatenated into the format string
                    // itself, and only {0}, {1} and {2} are filled by arguments. {0} is the save
                    // date as yyyy-MM-dd, and {2} uses the culture's general short date/time
                    // pattern "g", which differs from the fixed pattern EditSchedule uses.
                    remindMessage.MsgContent = string.Format("日程提醒：【日期】{0} 【主题】{1}  【提醒日期】{2}  『[RESLINK:查看详情|" + newInfo.TypeID + "|" + ((int)ZalvoLio.Model.CrmBizObjectType.Schedule).ToString() + "]』", date.ToString("yyyy-MM-dd"), newInfo.Subject, String.Format("{0:g}", date));
                    RemindMessageManager RemindMessageMan = new RemindMessageManager();
                    // remindMessage comes from the caller and must be non-null when IsRemind is
                    // true. Its object type, object ID, receiver and text are overwritten here, so
                    // the reminder always goes to the current user.
                    RemindMessageMan.WriteRemindMessage(remindMessage, true);
                }
                #endregion

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // Custom CRM exceptions are rethrown unchanged so their user-facing messages reach
                // the caller as they were raised.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged in full, with its stack trace, under the generic
                // unknown-error text. The exception thrown next keeps only ex.Message, so callers
                // see only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改日程以及抄送人信息
        /// </summary>
        /// <param name="newInfo">日程类</param>
        /// <param name="receiverLst">抄送人LIST</param>
        /// <param name="interunitLst">相关客户LIST</param>
        /// <param name="salesTaskLst">相关销售任务LIST</param>
        /// <param name="eventTaskLst">相关事件LIST</param>
        /// <param name="remindMessage">提醒类</param>
        public void EditSchedule(ZalvoLio.Model.ScheduleDetailInfo newInfo, List<string> receiverLst,
            List<string> interunitLst, List<string> salesTaskLst, List<string> eventTaskLst, ZalvoLio.Model.RemindMessageInfo remindMessage)
        {
            // Editing replaces the schedule's receivers, related objects, notices and reminder
            // rather than merging them. Unlike CreateSchedule, there is no trial-limit check, no
            // target-task link and no caller back-link.
            try
            {
                // The same subject rule as creation, checked before anything is written.
                if (string.IsNullOrWhiteSpace(newInfo.Subject))
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(UILang.ActionManage.SCHEDULE_SUBJECT_NOTEMPTY);
                }

                //为模型缺少的数据赋初始值，防止修改时，模型中缺少数据。把数据库中相应字段的值变成NULL。
                InitSchedule(newInfo);

                // Because InitSchedule has just filled every nullable field, the update writes
                // defaults into fields the caller left unset, rather than the values already
                // stored.
                DAL.UpdateSchedule(newInfo);

                // Deleting the receivers before setting them means the stored set ends up equal to
                // receiverLst. An empty list leaves the schedule with no receivers.
                DelScheduleCoEmployee(newInfo.TypeID, ZalvoLio.Model.ActionCoEmployeeType.Receiver);
                SetScheduleCoEmployee(newInfo.TypeID, ZalvoLio.Model.ActionCoEmployeeType.Receiver, receiverLst);

                //相关的对象经营
                ZalvoLio.DAL.BasicObjectManagerDAL coobjectDal = new ZalvoLio.DAL.BasicObjectManagerDAL();//相关对象操作类

                // The three related-object lists are saved through this method-local DAL instance
                // rather than the class field.
                coobjectDal.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.Interunit, interunitLst);
                coobjectDal.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.MyTask, eventTaskLst);
                coobjectDal.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, newInfo.TypeID, ZalvoLio.Model.CrmBizObjectType.SalesTask, salesTaskLst);

                #region send message
                // Earlier notices sourced from this schedule are removed first, so receivers
                // dropped in this edit no longer keep the old notice. Remaining receivers then get
                // one fresh notice.
                MessageManager messageManager = new MessageManager();
                //修改自动发送System写作消息 发送给抄送人
                messageManager.Remove(ZalvoLio.Model.MessageSourceType.Schedule, newInfo.TypeID);
                // When the edit removes every receiver, the old notices are gone and no new one is
                // sent.
                if (receiverLst.Count > 0)
                {
                    ZalvoLio.Model.CrmImMessageInfo imMessageInfo = new ZalvoLio.Model.CrmImMessageInfo
                    {
                        MsgType = ZalvoLio.Model.MessageType.System,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = ZalvoLio.Model.MessageSourceType.Schedule,
                        SourceTypeID = newInfo.TypeID
                    };
                    // The text is built piece by piece but has the same shape as the creation
                    // notice, including the RESLINK token with the schedule ID and type number.
                    System.Text.StringBuilder content = new System.Text.StringBuilder();
                    content.Append("新日程通知：");
                    content.Append(CurrentUserInfo.Name);
                    content.Append("于" + DateTime.Now + "新增了一个日程：");
                    content.Append("【 " + newInfo.Subject + " 】指定给你：");
                    content.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)ZalvoLio.Model.CrmBizObjectType.Schedule + "]』");
                    imMessageInfo.Content = content.ToString();
                    // Sends to the new receiver list with the same flags that CreateSchedule uses.
                    messageManager.SendWithoutException(imMessageInfo, receiverLst, false, false);
                }
                #endregion

                #region 插入提醒信息
                //修改提醒信息
                RemindMessageManager RemindMessageMan = new RemindMessageManager();
                // The existing reminder is always removed first, so switching IsRemind off removes
                // the reminder, and switching it on replaces it rather than adding a second one.
                RemindMessageMan.RemoveRemindMessage(ZalvoLio.Model.RemindMessageType.Schedule, newInfo.TypeID);
                // InitSchedule has already set a null IsRemind to false, so only an explicit true
                // writes a new reminder.
                if (newInfo.IsRemind.HasValue && newInfo.IsRemind.Value == true)
                {
                    DateTime remindalertdate = DateTime.Now;
                    remindMessage.ObjectType = ZalvoLio.Model.RemindMessageType.Schedule;
                    remindMessage.ObjectTypeID = newInfo.TypeID;
                    remindMessage.ReciveTypeID = CurrentUserInfo.TypeID;
                    // Both the date field and the reminder-time field come from the current time,
                    // the latter in the fixed pattern yyyy-MM-dd HH:mm:ss.
                    remindMessage.MsgContent = string.Format("日程提醒：【日期】{0} 【主题】{1}  【提醒日期】{2} 『[RESLINK:查看详情|" + newInfo.TypeID + "|" + ((int)ZalvoLio.Model.CrmBizObjectType.Schedule).ToString() + "]』", remindalertdate.ToString("yyyy-MM-dd"), newInfo.Subject, remindalertdate.ToString("yyyy-MM-dd HH:mm:ss"));
                    RemindMessageMan.WriteRemindMessage(remindMessage, true);
                }

                #endregion

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改抄送人、相关客户、相关销售、相关事件。
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="receiverLst"></param>
        /// <param name="interunitLst"></param>
        /// <param name="salesTaskLst"></param>
        /// <param name="eventTaskLst"></param>
        public void ChangeScheduleCoObjects(String typeid, List<string> receiverLst,
            List<string> interunitLst, List<string> salesTaskLst, List<string> eventTaskLst)
        {
            // Rewrites only the links of an existing schedule: receivers are deleted and set
            // again, and the three related-object lists are saved. The schedule row, notices and
            // reminders are not touched.
            try
            {
                DelScheduleCoEmployee(typeid, ZalvoLio.Model.ActionCoEmployeeType.Receiver);
                SetScheduleCoEmployee(typeid, ZalvoLio.Model.ActionCoEmployeeType.Receiver, receiverLst);

                //相关的对象经营
                ZalvoLio.DAL.BasicObjectManagerDAL coobjectDal = new ZalvoLio.DAL.BasicObjectManagerDAL();//相关对象操作类
                coobjectDal.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, typeid, ZalvoLio.Model.CrmBizObjectType.Interunit, interunitLst);
                coobjectDal.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, typeid, ZalvoLio.Model.CrmBizObjectType.MyTask, eventTaskLst);
                coobjectDal.BatchSaveCoObject(ZalvoLio.Model.CrmBizObjectType.Schedule, typeid, ZalvoLio.Model.CrmBizObjectType.SalesTask, salesTaskLst);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 将日程标记为完成
        /// </summary>
        /// <param name="typeid">日程ID</param>
        public void SetCompleted(string typeid)
        {
            // Has no try/catch, so DAL exceptions reach the caller unwrapped and unlogged, unlike
            // most methods here. RemoveScheduleComment behaves the same way.
            DAL.SetCompleted(typeid);
        }

        /// <summary>
        /// 删除多个日程
        /// </summary>
        /// <param name="typeIds">删除日程ID</param>
        public void RemoveSchedules(List<string> typeIds)
        {
            try
            {
                // An empty list returns without calling the DAL. A null list throws on Count and
                // comes back as a ProgramException.
                if (typeIds.Count == 0)
                {
                    return;
                }

                DAL.DeleteSchedules(typeIds);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据ID获取日程详细信息
        /// </summary>
        /// <param name="typeId">日程ID</param>
        /// <returns></returns>
        public ZalvoLio.Model.ScheduleDetailInfo GetSchedule(string typeId)
        {
            try
            {
                // A missing row is reported as a business error with the "schedule not found"
                // text, not as a null return.
                DataRow row = DAL.SelectSchedule(typeId);
                if (row == null)
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(UILang.ActionManage.SCHEDULE_NOTFIND);
                }
                return new ZalvoLio.Model.ScheduleDetailInfo(row);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取权限下的个人的日程LIST
        /// </summary>
        /// <param name="filter">过滤类</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="sortstring">排序字符</param>
        /// <returns></returns>
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo> GetMyScheduleList(ZalvoLio.Model.ScheduleFilter filter, int pageIndex, string sortstring = null)
        {
            try
            {
                int total = 0;
                List<ZalvoLio.Model.ScheduleBaseInfo> list = new List<ZalvoLio.Model.ScheduleBaseInfo>();
                // Paged query: the DAL returns one page of rows and the full match count through
                // the out parameter, and that count becomes TotalCount.
                DataTable dt = DAL.SelectMyScheduleList(filter, pageIndex, out total, sortstring);

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ZalvoLio.Model.ScheduleBaseInfo(row));
                }
                return new ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo>
                {
                    TotalCount = total,
                    List = list
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取权限下的个人的日程LIST
        /// </summary>
        /// <param name="filter">过滤类</param>
        /// <param name="sortstring">排序字符</param>
        /// <returns></returns>
        public List<ZalvoLio.Model.ScheduleBaseInfo> GetMyScheduleList(ZalvoLio.Model.ScheduleFilter filter, string sortstring = null)
        {
            try
            {
                List<ZalvoLio.Model.ScheduleBaseInfo> list = new List<ZalvoLio.Model.ScheduleBaseInfo>();
                // Unpaged variant of the same filter. It returns every matching row and no total
                // count.
                DataTable dt = DAL.SelectMyScheduleList(filter, sortstring);

                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ZalvoLio.Model.ScheduleBaseInfo(row));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取权限下的提醒LIST
        /// </summary>
        /// <param name="filter">过滤类</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">条数</param>
        /// <returns></returns>
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo> GetRemindSchedlueList(ZalvoLio.Model.ScheduleFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo> result = new ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo>();
                int count;
                // The total comes back through an out parameter, while the rows in dt are only the
                // requested page of pageSize items.
                DataTable dt = DAL.SelectRemindSchedlueList(filter, pageIndex, pageSize, out count);
                result.TotalCount = count;

                foreach (DataRow row in dt.Rows)
                {
                    // Rows are appended to result.List, so this relies on ListAndTotalCount
                    // providing a non-null List after construction.
                    result.List.Add(new ZalvoLio.Model.ScheduleBaseInfo(row));
                }
                return result;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 初始化日程的附属信息
        /// </summary>
        /// <param name="newInfo">日程类</param>
        private void InitSchedule(ZalvoLio.Model.ScheduleDetailInfo newInfo)
        {
            // A single "now" value feeds both date defaults, so BeginDate and EndDate are computed
            // from the same instant.
            DateTime dateTime = DateTime.Now;
            if (!newInfo.BeginDate.HasValue)
            {
                //开始时间为当天凌晨
                newInfo.BeginDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            }
            // With no EndDate, the end becomes now plus one day minus one second: a schedule saved
            // at 14:30:00 ends at 14:29:59 the next day. It is not aligned to midnight the way the
            // BeginDate default is.
            if (!newInfo.EndDate.HasValue)
            {
                //结束时间为当前时间加一天减1秒
                newInfo.EndDate = dateTime.AddDays(1.0).AddSeconds(-1.0);
            }
            if (!newInfo.IsRemind.HasValue)
            {
                newInfo.IsRemind = false;
            }
            if (!newInfo.HaveSendAlert.HasValue)
            {
                newInfo.HaveSendAlert = false;
            }
            if (!newInfo.IsCycleRemind.HasValue)
            {
                newInfo.IsCycleRemind = false;
            }
            if (!newInfo.CycleDay.HasValue)
            {
                newInfo.CycleDay = 0;
            }
            // Placed after the BeginDate step so a missing CycleTime copies a BeginDate that is
            // already filled in.
            if (!newInfo.CycleTime.HasValue)
            {
                newInfo.CycleTime = newInfo.BeginDate;
            }
            if (!newInfo.Status.HasValue)
            {
                newInfo.Status = ZalvoLio.Model.TaskCompleteStateType.Doing;
            }
            // Both end-time fields copy EndDate, which the earlier step has already defaulted, so
            // neither can end up null.
            if (!newInfo.PlanEndTime.HasValue)
            {
                newInfo.PlanEndTime = newInfo.EndDate;
            }
            if (!newInfo.ActualEndTime.HasValue)
            {
                newInfo.ActualEndTime = newInfo.EndDate;
            }
            // A blank CruciformStatus is set to "00". A whitespace-only value is replaced as well.
            if (string.IsNullOrWhiteSpace(newInfo.CruciformStatus))
            {
                newInfo.CruciformStatus = "00";
            }
            if (!newInfo.IsRemindToMobile.HasValue)
            {
                newInfo.IsRemindToMobile = false;
            }
            if (string.IsNullOrWhiteSpace(newInfo.Result))
            {
                newInfo.Result = string.Empty;
            }
            // New or edited schedules with no IsOpen value are open by default, while the other
            // boolean flags default to false.
            if (!newInfo.IsOpen.HasValue)
            {
                newInfo.IsOpen = true;
            }
            if (string.IsNullOrWhiteSpace(newInfo.Content))
            {
                newInfo.Content = string.Empty;
            }
        }

        /// <summary>
        /// 获取权限下的相关日程LIST
        /// </summary>
        /// <param name="filter">过滤类</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">条数</param>
        /// <returns>相关日程LIST</returns>
        public ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo> GetCoScheduleList(ZalvoLio.Model.ScheduleFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                List<ZalvoLio.Model.ScheduleBaseInfo> list = new List<ZalvoLio.Model.ScheduleBaseInfo>();
                // The DAL query is paged by pageIndex and pageSize, and no separate count is
                // returned.
                DataTable table = DAL.SelectCoScheduleList(filter,pageIndex,pageSize);

                foreach (DataRow row in table.Rows)
                {
                    list.Add(new ZalvoLio.Model.ScheduleBaseInfo(row));
                }
                // The total is read from a RecordCount column in the first row. An empty result,
                // or a table without that column, gives 0.
                return new ZalvoLio.Model.ListAndTotalCount<ZalvoLio.Model.ScheduleBaseInfo>
                {
                    TotalCount = (table != null && table.Rows.Count > 0 && table.Columns.Contains("RecordCount") ? Convert.ToInt32(table.Rows[0]["RecordCount"]) : 0),
                    List = list
                };
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据销售任务获取日程LIST
        /// </summary>
        /// <param name="taskTypeId">销售任务ID</param>
        /// <returns>日程LIST</returns>
        public List<ZalvoLio.Model.ScheduleBaseInfo> GetTaskScheduleList(string taskTypeId)
        {
            try
            {
                List<ZalvoLio.Model.ScheduleBaseInfo> list = new List<ZalvoLio.Model.ScheduleBaseInfo>();
                // Lists schedules for one sales task ID in whatever order the DAL returns them,
                // with no paging or total count.
                DataTable dt = DAL.SelectTaskScheduleList(taskTypeId);
                foreach (DataRow row in dt.Rows)
                {
                    list.Add(new ZalvoLio.Model.ScheduleBaseInfo(row));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改结果
        /// </summary>
        /// <param name="typeid">日程ID</param>
        /// <param name="result">修改的结果</param>
        public void ModifyResult(string typeid, string result)
        {
            try
            {
                // Overwrites only the stored result text of one schedule.
                DAL.UpdateResult(typeid, result);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 为日程添加一个抄送人(先删再增)
        /// </summary>
        /// <param name="scheduleTypeId">日程ID</param>
        /// <param name="employeeType">员工类型(抄送人)</param>
        /// <param name="employeeTypeIds">员工类型ID</param>
        public void SetScheduleCoEmployee(string scheduleTypeId, ZalvoLio.Model.ActionCoEmployeeType employeeType, List<string> employeeTypeIds)
        {
            try
            {
                // Passes the whole employee list to the DAL in one call for the given link type.
                // Callers that need a clean replacement call DelScheduleCoEmployee first.
                DAL.SetScheduleCoEmployee(scheduleTypeId, employeeType, employeeTypeIds);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除日程相关员工信息
        /// </summary>
        /// <param name="scheduleTypeId">日程ID</param>
        /// <param name="employeeType">员工类型</param>
        public void DelScheduleCoEmployee(string scheduleTypeId, ZalvoLio.Model.ActionCoEmployeeType employeeType)
        {
            try
            {
                // Removes only links of the given employee type for this schedule.
                DAL.DelScheduleCoEmployee(scheduleTypeId, employeeType);
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程相关员工信息
        /// </summary>
        /// <param name="scheduleTypeId">日程ID</param>
        /// <param name="employeeType">员工类型</param>
        /// <returns></returns>
        public List<ZalvoLio.Model.EmployeeInfo> GetScheduleCoEmployeeList(string scheduleTypeId, ZalvoLio.Model.ActionCoEmployeeType employeeType)
        {
            try
            {
                List<ZalvoLio.Model.EmployeeInfo> list = new List<ZalvoLio.Model.EmployeeInfo>();
                // Each returned row becomes one EmployeeInfo. An empty table yields an empty list,
                // not null.
                DataTable table = DAL.SelectScheduleCoEmployeeList(scheduleTypeId, employeeType);
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new ZalvoLio.Model.EmployeeInfo(row));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程相关客户LIST
        /// </summary>
        /// <param name="scheduleTypeId">日程ID</param>
        /// <returns>相关客户LIST</returns>
        public List<ZalvoLio.Model.InterunitInfo> GetScheduleCoInterunitList(string scheduleTypeId)
        {
            try
            {
                List<ZalvoLio.Model.InterunitInfo> list = new List<ZalvoLio.Model.InterunitInfo>();
                // Reads links from this schedule to customers. Each row is built into
                // InterunitInfo with a null second argument.
                DataTable table = coobjectDal.SelectCoObjectListByObject(ZalvoLio.Model.CrmBizObjectType.Schedule,
                    scheduleTypeId, ZalvoLio.Model.CrmBizObjectType.Interunit, 0);
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new ZalvoLio.Model.InterunitInfo(row, null));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程相关销售任务LIST
        /// </summary>
        /// <param name="scheduleTypeId">日程ID</param>
        /// <returns>相关销售任务LIST</returns>
        public List<ZalvoLio.Model.SalesTaskInfo> GetScheduleCoSalesTaskList(string scheduleTypeId)
        {
            try
            {
                List<ZalvoLio.Model.SalesTaskInfo> list = new List<ZalvoLio.Model.SalesTaskInfo>();
                // Same lookup as the customer list, with SalesTask as the target type.
                DataTable table = coobjectDal.SelectCoObjectListByObject(ZalvoLio.Model.CrmBizObjectType.Schedule,
                    scheduleTypeId, ZalvoLio.Model.CrmBizObjectType.SalesTask, 0);
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new ZalvoLio.Model.SalesTaskInfo(row));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取日程相关事件LIST
        /// </summary>
        /// <param name="scheduleTypeId">日程ID</param>
        /// <returns>相关事件LIST</returns>
        public List<ZalvoLio.Model.MyTaskBaseInfo> GetScheduleCoMyTaskList(string scheduleTypeId)
        {
            try
            {
                List<ZalvoLio.Model.MyTaskBaseInfo> list = new List<ZalvoLio.Model.MyTaskBaseInfo>();
                // Same lookup with MyTask as the target type. This also returns daily target tasks
                // linked by CreateSchedule, since they are stored under the same type.
                DataTable table = coobjectDal.SelectCoObjectListByObject(ZalvoLio.Model.CrmBizObjectType.Schedule,
                    scheduleTypeId, ZalvoLio.Model.CrmBizObjectType.MyTask, 0);
                foreach (DataRow row in table.Rows)
                {
                    list.Add(new ZalvoLio.Model.MyTaskBaseInfo(row));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the schedule's content in Text and its result in Value, or null when no row
        /// matches typeid. A DBNull column becomes an empty string through ToString.
        /// </summary>
        public ZalvoLio.Common.Model.ListItem GetContentAndResult(string typeid)
        {
            try
            {
                DataRow row = DAL.SelectContentAndResult(typeid);
                if (row != null)
                {
                    return new ZalvoLio.Common.Model.ListItem
                    {
                        Text = row["Content"].ToString(),
                        Value = row["Result"].ToString()
                    };
                }
                else
                {
                    return null;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加一个日程的批注
        /// </summary>
        /// <param name="postil">批注类</param>
        public void AddScheduleComment(ZalvoLio.Model.CommentInfo postil)
        {
            try
            {
                // Whitespace-only comments are rejected before anything is stored.
                if (string.IsNullOrWhiteSpace(postil.Content))
                {
                    throw new ZalvoLio.Common.Exception.BusinessException(UILang.ActionManage.POSTIL_NOTEMPTY);
                }

                // The comment is inserted before the schedule is looked up, so if postil.TypeID
                // matches no schedule, GetSchedule throws after the comment is already stored.
                DAL.InsertScheduleComment(postil);

                // A second manager instance is used for the lookups, so they run on its own DAL
                // objects rather than on this instance's.
                ScheduleManager man = new ScheduleManager();
                ZalvoLio.Model.ScheduleBaseInfo info = man.GetSchedule(postil.TypeID);

                List<string> receiverLst = new List<string>();
                // The schedule creator is notified unless the creator is the one commenting.
                if (info.CreatorTypeID != CurrentUserInfo.TypeID)
                {
                    receiverLst.Add(info.CreatorTypeID);
                }
                // Every receiver except the commenter is added as well. The list is not
                // de-duplicated, so a creator who is also a receiver appears twice.
                List<ZalvoLio.Model.EmployeeInfo> people = man.GetScheduleCoEmployeeList(info.TypeID, ZalvoLio.Model.ActionCoEmployeeType.Receiver);
                foreach (ZalvoLio.Model.EmployeeInfo user in people)
                {
                    if (user.TypeID != CurrentUserInfo.TypeID)
                    {
                        receiverLst.Add(user.TypeID);
                    }
                }

                MessageManager msgMan = new MessageManager();
                // The notice is sent even when receiverLst is empty. It is tagged as
                // ScheduleComment with the schedule ID, not the comment ID, so EditSchedule's
                // removal of Schedule-sourced notices does not affect it.
                msgMan.SendWithoutException(new ZalvoLio.Model.CrmImMessageInfo
                {
                    MsgType = ZalvoLio.Model.MessageType.System,
                    Content = "由：" + info.CreatorName + "创建的日程：【 " + info.Subject + " 】有了新的批注："
                                + postil.Content + " 『[RESLINK:查看详情|" + info.TypeID + "|" + (int)ZalvoLio.Model.CrmBizObjectType.Schedule + "]』",
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = ZalvoLio.Model.MessageSourceType.ScheduleComment,
                    SourceTypeID = postil.TypeID
                }, receiverLst, false, false);


            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除日程批注
        /// </summary>
        /// <param name="postilId"></param>
        public void RemoveScheduleComment(int postilId)
        {
            // Deletes by comment ID only, without checking which schedule the comment belongs to.
            DAL.DeleteScheduleComment(postilId);
        }

        /// <summary>
        /// 列出一个日程的批注
        /// </summary>
        /// <param name="typeid">日程ID</param>
        /// <returns>日程批注LIST</returns>
        public List<ZalvoLio.Model.CommentInfo> GetScheduleCommentList(string typeid)
        {
            try
            {
                List<ZalvoLio.Model.CommentInfo> list = new List<ZalvoLio.Model.CommentInfo>();
                DataTable dt = DAL.SelectScheduleCommentList(typeid);
                foreach (DataRow row in dt.Rows)
                {
                    // Each row is turned into a CommentInfo by CommentEntityBuilder for the
                    // Schedule object type.
                    list.Add(ZalvoLio.Model.CommentEntityBuilder.Create(ZalvoLio.Model.CrmBizObjectType.Schedule, row));
                }
                return list;
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
