/*
 * Manages schedule records: it validates them, fills in defaults, writes them through
 * ScheduleManageDAL, and links each one to receivers, units, tasks, sales tasks, contacts and
 * reminders. Each change is then sent out as in-app messages, optional WeChat app messages,
 * operation logs and a queued clean-up background task. Create and edit paths call InitSchedule
 * before the DAL write, so defaults and cleaned text are in place when the row is stored. They
 * call GetLogDescriptionBy only after the write, because it reads the row back. Read paths turn
 * DataTable rows into models and pass most of them through GetAbstractAndMobileDescption, which
 * computes and saves the HTML-free abstract and mobile text when a row has not been cleaned yet.
 */
namespace ZalvoLio.Business.MyTask
{
    using ZalvoLio.BaseClass;
    using ZalvoLio.Business.SystemManage;
    using ZalvoLio.Frame.BehindTask;
    using ZalvoLio.Common;
    using ZalvoLio.Common.Exception;
    using UILang = ZalvoLio.Common.Resources.UILang;
    using ConstDefined = ZalvoLio.Common.Resources.ConstDefined;
    using ZalvoLio.Common.Util;
    using ZalvoLio.Frame.Configuration;
    using ZalvoLio.Model;
    using ZalvoLio.PubBusiness.CoObject;
    using ZalvoLio.PubBusiness.CommonBusiness;
    using ZalvoLio.PubBusiness.LogManage;
    using ZalvoLio.PubBusiness.Message;
    using ZalvoLio.PubBusiness.RightManage;
    using ZalvoLio.PubBusiness.UserFavorite;
    using ZalvoLio.Business.WeiXinManage;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// One instance serves one login user, held by the base class as CurrentUserInfo. Most writes
    /// pass that user's TypeID as the acting user, and the list queries use it to scope what is
    /// returned. Most public methods share one error pattern: custom exceptions pass through, and
    /// anything else is logged and wrapped.
    /// </summary>
    public class ScheduleManager : CrmBllBase, IComment
    {
        /// <summary>
        /// Used only by the four GetScheduleCo...List queries. The write paths create their own
        /// BasicObjectManagerDAL instances instead of using this field.
        /// </summary>
        private BasicObjectManagerDAL coobjectDal;

        #region constructors

        /// <summary>
        /// Schedule-specific data access. It is created once in the constructor and shared by every
        /// method of this instance.
        /// </summary>
        private ScheduleManageDAL DAL { get; set; }

        /// <summary>
        /// The user given here becomes CurrentUserInfo. It decides whose schedules the list queries
        /// return and whose TypeID is recorded on inserts, updates, links, logs and background
        /// tasks.
        /// </summary>
        public ScheduleManager(LoginUserInfo user)
            : base(user)
        {
            this.DAL = new ScheduleManageDAL();
            this.coobjectDal = new BasicObjectManagerDAL();
        }

        #endregion

        #region report

        /// <summary>
        /// Returns only the first row of the team report query. It returns null when the DAL gives
        /// no table or an empty one, so callers must handle null.
        /// </summary>
        public DataRow GetTeamScheduleReport(OperateChartFilter filter)
        {
            try
            {
                //查询日程报表数据
                DataTable dt = this.DAL.SelectTeamScheduleReport(filter);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return dt.Rows[0];
                }
                return null;
            }
            catch (CrmCustomException)
            {
                // Exceptions derived from CrmCustomException are rethrown with a bare throw, so
                // their type and stack are kept for the caller.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged with its full text, including the stack trace, and
                // rethrown as ProgramException carrying only the message. The log therefore holds
                // the detail the caller does not see.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Passes the DAL table through unchanged. A null or empty table reaches the caller as is.
        /// </summary>
        public DataTable GetTeamScheduleChart(OperateChartFilter filter)
        {
            try
            {
                //查询日程报表统计数据
                return this.DAL.SelectTeamScheduleChart(filter);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 私有方法

        /// <summary>
        /// Cleans the text of a full schedule model on demand. When DataCleaningOk is null or
        /// false, it builds the abstract and mobile description from model.Content, or from the
        /// stored row's Content if the model has none. It then sets the flag and writes the result
        /// back, so a later read takes the cheaper branch. When the row is already cleaned but the
        /// model arrived without an abstract, it copies the three text fields from the stored row
        /// instead. GetSchedule and GetScheduleForTask call it, so a plain read can cause a
        /// database update.
        /// </summary>
        public void GetAbstractAndMobileDescption(ScheduleDetailInfo model)
        {
            if (model == null)
            {
                return;
            }

            if (model.DataCleaningOk == null || model.DataCleaningOk == false)
            {
                string content = model.Content;
                if (string.IsNullOrEmpty(content))
                {
                    // Empty content on the model means the caller's row did not carry it, so the
                    // stored row is read by TypeID. If no row exists, the method stops without
                    // marking or saving anything.
                    DataRow dr = this.DAL.SelectSchedule(model.TypeID);
                    if (dr == null)
                    {
                        return;
                    }

                    content = Convert.ToString(dr["Content"]);
                }

                // Even when content is still empty after the reload, the flag is set to true and
                // saved below. The abstract and mobile fields then keep whatever values the model
                // already had.
                if (!string.IsNullOrEmpty(content))
                {
                    model.ClearHtmlAbstract = content.ClearHtml();
                    model.MobileDescription = content.HtmlDataClearingForMobile();
                    model.Content = content;
                }

                // The flag is set before the update, so the saved row is marked as cleaned and the
                // next read does not repeat the work.
                model.DataCleaningOk = true;
                this.DAL.UpdateAbstractAndMobileDescption(model);
            }
            else if (model.ClearHtmlAbstract == null)
            {
                // Already cleaned, but the abstract is missing in memory: the stored values are
                // read rather than computed again. Nothing is written in this branch.
                DataRow dr = this.DAL.SelectSchedule(model.TypeID);
                if (dr == null)
                {
                    return;
                }

                model.ClearHtmlAbstract = Convert.ToString(dr["ClearHtmlAbstract"]);
                model.MobileDescription = Convert.ToString(dr["MobileDescription"]);
                model.Content = Convert.ToString(dr["Content"]);
            }
        }

        /// <summary>
        /// Variant for base models, used by the list methods. In the uncleaned case it always reads
        /// Content from the stored row, cleans it into a separate ScheduleDetailInfo, saves that,
        /// and copies back only DataCleaningOk and ClearHtmlAbstract. A model that is already
        /// cleaned is left untouched. There is no reload branch here for a missing abstract.
        /// </summary>
        public void GetAbstractAndMobileDescption(ScheduleBaseInfo model)
        {
            if (model == null)
            {
                return;
            }

            if (model.DataCleaningOk == null || model.DataCleaningOk == false)
            {
                DataRow dr = this.DAL.SelectSchedule(model.TypeID);
                if (dr == null)
                {
                    return;
                }

                string content = Convert.ToString(dr["Content"]);
                // A separate update model limits the write to TypeID, the cleaned text and the
                // flag, so no other base-model fields reach UpdateAbstractAndMobileDescption.
                ScheduleDetailInfo updateModel = new ScheduleDetailInfo();
                updateModel.TypeID = model.TypeID;
                if (!string.IsNullOrEmpty(content))
                {
                    updateModel.ClearHtmlAbstract = content.ClearHtml();
                    updateModel.MobileDescription = content.HtmlDataClearingForMobile();
                    updateModel.Content = content;
                }

                updateModel.DataCleaningOk = true;
                this.DAL.UpdateAbstractAndMobileDescption(updateModel);
                model.DataCleaningOk = true;
                model.ClearHtmlAbstract = updateModel.ClearHtmlAbstract;
            }
        }

        #endregion

        #region 日程

        /// <summary>
        /// Builds one ScheduleDetailInfo for each row linked to the given task, then cleans each
        /// one. A null or empty table gives an empty list, never null.
        /// </summary>
        public List<ScheduleDetailInfo> GetScheduleForTask(string myTaskTypeID)
        {
            try
            {
                List<ScheduleDetailInfo> result = new List<ScheduleDetailInfo>();
                DataTable dt = this.DAL.SelectScheduleForTask(myTaskTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        result.Add(new ScheduleDetailInfo(dr));
                    }
                }

                // Runs after the list is complete. Each uncleaned item may trigger its own select
                // and update, so a long list can mean many round trips.
                result.ForEach(item => this.GetAbstractAndMobileDescption(item));

                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 创建新的日程
        /// </summary>
        public void CreateSchedule(ScheduleDetailInfo newInfo, List<string> receiverLst, List<string> interunitLst, List<string> salesTaskLst, List<string> eventTaskLst, ObjectRemindMessageInfo remindMessage, string coObjectTypeID, CrmBizObjectType coObjectType, string coObjectOP, List<string> linkmanLst = null, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // In trial or expired mode the total number of schedules is capped at 100. With
                // 100 rows already stored, the create is refused before anything is written; with
                // 99, one more is still allowed.
                if (Configuration.Instance.isTrialVer || Configuration.Instance.Expired)
                {
                    int scheduleTotal = this.DAL.SelectScheduleTotal();
                    if (scheduleTotal >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "日程", 100));
                    }
                }

                // InitSchedule must run first. It fills the null dates, flags and cleaned text
                // that the insert stores. It also guarantees BeginDate has a value, which the
                // day-target lookup below reads with .Value.
                this.InitSchedule(newInfo);
                // Every later step uses newInfo.TypeID, as it stands after this insert, as the key
                // for receivers, links, messages, reminders, the log and the background task.
                this.DAL.InsertSchedule(this.CurrentUserInfo.TypeID, newInfo);

                MyTaskDetailInfo myTask = null;
                // The day target is handled only when the user's MyTask rights include the Add
                // bit. The AND keeps just that bit: rights of Add plus Edit pass, while Edit alone
                // does not.
                if ((new RightManager(this.CurrentUserInfo).GetOperationRight(RightModuleOpType.MyTask, "") & OperationRightType.Add) == OperationRightType.Add)
                {
                    DateTime targetDate = newInfo.BeginDate.Value;
                    MyTaskManager myTaskMgr = new MyTaskManager(this.CurrentUserInfo);
                    bool isNew;
                    // Looks up the current user's day task for the schedule's begin date. When
                    // none is found, the block below creates one with empty related lists and the
                    // same target date.
                    myTask = myTaskMgr.GetMyTask(this.CurrentUserInfo.TypeID, TaskType.Day, targetDate, out isNew);
                    if (myTask == null)
                    {
                        // The subject and content are the year, month and day of BeginDate without
                        // zero padding, followed by the target suffix. Both fields get the same
                        // text.
                        string subject = string.Format("{0}年{1}月{2}日目标", targetDate.Year, targetDate.Month, targetDate.Day);
                        myTask = new MyTaskDetailInfo
                        {
                            Subject = subject,
                            Content = subject,
                            Flag = TaskType.Day,
                            TargetDate = targetDate
                        };

                        myTaskMgr.CreateMyTask(myTask, new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>(), targetDate);
                    }
                }

                // Receivers are written as co-employees of the new schedule. Nothing is deleted
                // first, because the schedule has just been inserted.
                this.SetScheduleCoEmployee(newInfo.TypeID, ActionCoEmployeeType.Receiver, receiverLst);

                AssociatedObjectManager assMgr = new AssociatedObjectManager(this.CurrentUserInfo);
                // The units that the chosen contacts belong to are merged into interunitLst before
                // saving, so linking a contact also links its unit.
                interunitLst = GetInterunitByLinkman(interunitLst, linkmanLst);
                assMgr.BatchSaveCoObject(CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.InterUnit, interunitLst);
                assMgr.BatchSaveCoObject(CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.MyTask, eventTaskLst);
                assMgr.BatchSaveCoObject(CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.SalesTask, salesTaskLst);
                // A null contact list is replaced by an empty one here. The other three lists are
                // passed on as given.
                assMgr.BatchSaveCoObject(CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.LinkMan, (linkmanLst == null ? new List<string>() : linkmanLst));

                // The WeChat message is passed by reference to the base helper and may come back
                // null. Setting the app key here, and the WeChat send further down, only happen
                // when it is not null.
                base.AppMessageInit(newInfo.TypeID, ref wxmessageinfo);
                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_MyTask";
                }

                // With receivers, their IDs are saved as this user's favorite receiver set for
                // schedules, and each receiver gets an in-app message and, optionally, a WeChat
                // message. Without receivers, the saved favorite receivers are cleared instead.
                if (receiverLst != null && receiverLst.Count > 0)
                {
                    new UserExperienceManager(this.CurrentUserInfo).UpdateUserFavoriteData(CrmBizObjectType.Schedule, "", FavoriteDataType.Receiver, receiverLst);

                    // The message content embeds a RESLINK marker made of a label, the schedule
                    // TypeID and the integer value of CrmBizObjectType.Schedule, separated by
                    // vertical bars. The admin ID is the sender.
                    MessageManager.Instance.SendWithoutException(
                                this.CurrentUserInfo,
                                new CrmImMessageInfo
                                {
                                    MsgType = MessageType.CRMSendMessage,
                                    Content = this.CurrentUserInfo.Name + "于" + DateTime.Now + "新增日程：【 " + newInfo.Subject + " 】抄送给你『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Schedule + "]』",
                                    SenderName = "管理员",
                                    SenderTypeID = ConstDefined.AdminTypeID,
                                    BeginSendTime = DateTime.Now,
                                    IsRead = false,
                                    SourceType = MessageSourceType.Schedule,
                                    SourceTypeID = newInfo.TypeID,
                                    Subject = newInfo.Subject
                                },
                                null,
                                receiverLst,
                                false);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + "于" + DateTime.Now + "新增日程：【 " + newInfo.Subject + " 】抄送给你";
                        wxmessageinfo.Title = "日程新增";
                        wxmessageinfo.toUser = receiverLst;
                        ZalvoLio.Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
                else
                {
                    new UserExperienceManager(this.CurrentUserInfo).RemoveUserFavoriteData(CrmBizObjectType.Schedule, "", FavoriteDataType.Receiver);
                }

                // When the schedule is created from another object, one relation is recorded from
                // that object (A) to the schedule (B), carrying the given operation text.
                if (!string.IsNullOrWhiteSpace(coObjectTypeID))
                {
                    BasicObjectManagerDAL coObjDal = new BasicObjectManagerDAL();
                    coObjDal.InsertCoObjectRelation(this.CurrentUserInfo.TypeID, CoObjectDirection.AToB, coObjectType, coObjectTypeID, CrmBizObjectType.Schedule, newInfo.TypeID, 0, "", coObjectOP);
                }

                //如果是安排提醒日程，更新“提醒业务事件”位置，以及对象信息
                if (remindMessage != null)
                {
                    // The caller's reminder is rewritten as a system reminder created by, and sent
                    // only to, the current user. The schedule subject becomes its description.
                    remindMessage.MainCoObject = CrmBizObjectType.Schedule;
                    remindMessage.MainCoObjectTypeID = newInfo.TypeID;
                    remindMessage.ObjectType = RemindMessageType.SystemRemind;
                    remindMessage.RemindReceiverLst = this.CurrentUserInfo.TypeID;
                    remindMessage.RemindSubject = "日程提醒";
                    remindMessage.RemindDescription = newInfo.Subject;
                    remindMessage.RemindCreatorTypeID = this.CurrentUserInfo.TypeID;
                    remindMessage.RemindCreateDate = DateTime.Now;
                    remindMessage.IsSystem = 1;

                    // The relation below reads RemindTypeID after this append has run, so the two
                    // steps must stay in this order.
                    RemindManager.Instance.AppendRemindMessage(this.CurrentUserInfo, remindMessage);

                    BasicObjectManagerDAL coObjDal = new BasicObjectManagerDAL();
                    coObjDal.InsertCoObjectRelations(this.CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.ObjectRemindMessage, new string[] { remindMessage.RemindTypeID });
                }

                // GetLogDescriptionBy reads the stored schedule back, so the log entry has to come
                // after the insert.
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Create, CrmBizObjectType.Schedule, this.GetLogDescriptionBy(newInfo.TypeID));
                // A SchedualClean background task is queued in the Wait state with zero errors
                // for every create and edit.
                new BehindTaskManager(this.CurrentUserInfo).Add(new BehindTaskInfo() { CreatorTypeID = this.CurrentUserInfo.TypeID, TaskType = BehindTaskType.SchedualClean, TaskState = BehindTaskStateType.Wait, CobjectTypeId = newInfo.TypeID, ErrorCount = 0 });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Builds an HTML log text with TypeID, subject and content, using GetSchedule. That call
        /// throws BusinessException when the row is missing and may itself write the cleaned text
        /// back.
        /// </summary>
        public string GetLogDescriptionBy(string typeID)
        {
            try
            {
                ScheduleDetailInfo newInfo = this.GetSchedule(typeID);
                var sbLog = new StringBuilder();
                sbLog.AppendFormat("TypeID:{0}<br />", newInfo.TypeID);
                sbLog.AppendFormat("主题:{0}<br />", newInfo.Subject);
                sbLog.AppendFormat("内容：<br /><p>{0}</p>", newInfo.Content);
                return sbLog.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改简单日程
        /// </summary>
        public void UpdateSimpleSchedule(ScheduleDetailInfo newInfo, List<string> receiverLst, List<string> interunitLst)
        {
            try
            {
                // The subject may be blank only when ScheduleStyle is set. With both missing, the
                // update is refused before anything is written.
                if (string.IsNullOrWhiteSpace(newInfo.Subject) && newInfo.ScheduleStyle == null)
                {
                    throw new BusinessException(UILang.ActionManage.SCHEDULE_SUBJECT_NOTEMPTY);
                }

                // Defaults and cleaned text are refreshed on every update, not only on create, so
                // the stored abstract always matches the new content.
                this.InitSchedule(newInfo);
                this.DAL.UpdateSimpleSchedule(this.CurrentUserInfo.TypeID, newInfo);

                BasicObjectManagerDAL coObjDal = new BasicObjectManagerDAL();
                // Unit links are saved only for a non-empty list. With a null or empty list, the
                // save call is skipped entirely.
                if (interunitLst != null && interunitLst.Count > 0)
                {
                    coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.InterUnit, interunitLst);
                }

                // Receivers are replaced, not merged. The old set is deleted first, so a null or
                // empty list leaves the schedule with no receivers.
                this.DelScheduleCoEmployee(newInfo.TypeID, ActionCoEmployeeType.Receiver);
                if (receiverLst != null && receiverLst.Count > 0)
                {
                    this.SetScheduleCoEmployee(newInfo.TypeID, ActionCoEmployeeType.Receiver, receiverLst);
                }

                // Earlier Schedule-source messages for this schedule are withdrawn even when no new
                // message is sent.
                MessageManager.Instance.Remove(MessageSourceType.Schedule, newInfo.TypeID);
                if (receiverLst != null && receiverLst.Count > 0)
                {
                    CrmImMessageInfo imMessage = new CrmImMessageInfo
                    {
                        MsgType = MessageType.CRMSendMessage,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Schedule,
                        SourceTypeID = newInfo.TypeID,
                        Subject = newInfo.Subject
                    };
                    StringBuilder stbContent = new StringBuilder();
                    stbContent.Append(this.CurrentUserInfo.Name);
                    stbContent.Append("于" + DateTime.Now + "修改了日程：");
                    stbContent.Append("【 " + newInfo.Subject + " 】");
                    stbContent.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Schedule + "]』");
                    imMessage.Content = stbContent.ToString();

                    // Only an in-app message is sent here. This path takes no WeChat message and
                    // does not touch the favorite receiver data.
                    MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, imMessage, null, receiverLst, false);
                }

                // Logged after the update, because the log text is read back from the stored row.
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Modify, CrmBizObjectType.Schedule, this.GetLogDescriptionBy(newInfo.TypeID));
                new BehindTaskManager(this.CurrentUserInfo).Add(new BehindTaskInfo() { CreatorTypeID = this.CurrentUserInfo.TypeID, TaskType = BehindTaskType.SchedualClean, TaskState = BehindTaskStateType.Wait, CobjectTypeId = newInfo.TypeID, ErrorCount = 0 });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Full edit. It checks the subject rule, refreshes defaults and updates the row. It then
        /// replaces receivers, saves every link type again, withdraws old messages and reminders,
        /// sends new notifications, logs the change and queues clean-up.
        /// </summary>
        public void EditSchedule(ScheduleDetailInfo newInfo, List<string> receiverLst, List<string> interunitLst, List<string> salesTaskLst, List<string> eventTaskLst, ObjectRemindMessageInfo remindMessage, List<string> linkmanLst = null, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(newInfo.Subject) && newInfo.ScheduleStyle == null)
                {
                    throw new BusinessException(UILang.ActionManage.SCHEDULE_SUBJECT_NOTEMPTY);
                }

                this.InitSchedule(newInfo);
                this.DAL.UpdateSchedule(this.CurrentUserInfo.TypeID, newInfo);

                this.DelScheduleCoEmployee(newInfo.TypeID, ActionCoEmployeeType.Receiver);
                // Deleting and then setting keeps exactly the given receivers, with no leftovers
                // from before the edit.
                this.SetScheduleCoEmployee(newInfo.TypeID, ActionCoEmployeeType.Receiver, receiverLst);

                //选择了联系人后，一并关联联系对象单位
                GetInterunitByLinkman(interunitLst, linkmanLst);

                // The return value of the contact-to-unit merge above is not kept. The merge adds
                // the contacts' units to interunitLst in place, and that same list is saved here.
                BasicObjectManagerDAL coObjDal = new BasicObjectManagerDAL();
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.InterUnit, interunitLst);
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.MyTask, eventTaskLst);
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.SalesTask, salesTaskLst);
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.LinkMan, linkmanLst);

                // Earlier Schedule-source messages for this schedule are withdrawn before new ones
                // are sent. Receivers removed by this edit therefore lose the old message as well.
                MessageManager.Instance.Remove(MessageSourceType.Schedule, newInfo.TypeID);

                base.AppMessageInit(newInfo.TypeID, ref wxmessageinfo);

                if (wxmessageinfo != null)
                {
                    wxmessageinfo.AppKey = "WeiXinApp_MyTask";
                }

                if (receiverLst != null && receiverLst.Count > 0)
                {
                    new UserExperienceManager(this.CurrentUserInfo).UpdateUserFavoriteData(CrmBizObjectType.Schedule, "", FavoriteDataType.Receiver, receiverLst);

                    CrmImMessageInfo imMessage = new CrmImMessageInfo
                    {
                        MsgType = MessageType.CRMSendMessage,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Schedule,
                        SourceTypeID = newInfo.TypeID,
                        Subject = newInfo.Subject
                    };
                    StringBuilder stbContent = new StringBuilder();
                    stbContent.Append(this.CurrentUserInfo.Name);
                    stbContent.Append("于" + DateTime.Now + "修改了日程：");
                    stbContent.Append("【 " + newInfo.Subject + " 】抄送给你");
                    stbContent.Append("『[RESLINK:查看详情|" + newInfo.TypeID + "|" + (int)CrmBizObjectType.Schedule + "]』");
                    imMessage.Content = stbContent.ToString();

                    MessageManager.Instance.SendWithoutException(
                        this.CurrentUserInfo,
                        imMessage,
                        null,
                        receiverLst,
                        false);

                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + "于" + DateTime.Now + "修改了日程：【 " + newInfo.Subject + " 】抄送给你";
                        wxmessageinfo.Title = "日程修改";
                        wxmessageinfo.toUser = receiverLst;
                        ZalvoLio.Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
                else
                {
                    new UserExperienceManager(this.CurrentUserInfo).RemoveUserFavoriteData(CrmBizObjectType.Schedule, "", FavoriteDataType.Receiver);
                }

                // This is called before the optional new reminder is appended, so the reminder
                // added below is not affected by it.
                RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.Schedule, newInfo.TypeID);

                //如果是安排提醒日程，更新“提醒业务事件”位置，以及对象信息
                if (remindMessage != null)
                {
                    remindMessage.MainCoObject = CrmBizObjectType.Schedule;
                    remindMessage.MainCoObjectTypeID = newInfo.TypeID;
                    remindMessage.ObjectType = RemindMessageType.SystemRemind;
                    remindMessage.RemindReceiverLst = this.CurrentUserInfo.TypeID;
                    remindMessage.RemindSubject = "日程提醒";
                    remindMessage.RemindDescription = newInfo.Subject;
                    remindMessage.RemindCreatorTypeID = this.CurrentUserInfo.TypeID;
                    remindMessage.RemindCreateDate = DateTime.Now;
                    remindMessage.IsSystem = 1;

                    RemindManager.Instance.AppendRemindMessage(this.CurrentUserInfo, remindMessage);

                    // Links the schedule to the new reminder in the A-to-B direction, the same way
                    // as on create.
                    BasicObjectManagerDAL remindLinkDal = new BasicObjectManagerDAL();
                    remindLinkDal.InsertCoObjectRelations(this.CurrentUserInfo.TypeID, CoObjectDirection.AToB, CrmBizObjectType.Schedule, newInfo.TypeID, CrmBizObjectType.ObjectRemindMessage, new string[] { remindMessage.RemindTypeID });
                }

                // The log and clean-up task come last, after all links and notifications, so the
                // logged text shows the updated row.
                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Modify, CrmBizObjectType.Schedule, this.GetLogDescriptionBy(newInfo.TypeID));
                new BehindTaskManager(this.CurrentUserInfo).Add(new BehindTaskInfo() { CreatorTypeID = this.CurrentUserInfo.TypeID, TaskType = BehindTaskType.SchedualClean, TaskState = BehindTaskStateType.Wait, CobjectTypeId = newInfo.TypeID, ErrorCount = 0 });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Edits content only. It stores the content both as given and with line breaks turned into
        /// br tags, and recomputes the abstract and mobile text from the raw content. It then
        /// notifies the stored receivers again and logs the change.
        /// </summary>
        public void EditSchedule(string typeid, string content)
        {
            try
            {
                // An empty or whitespace id is reported as schedule not found, and nothing is
                // written.
                if (string.IsNullOrWhiteSpace(typeid))
                {
                    throw new BusinessException(UILang.ActionManage.SCHEDULE_NOTFIND);
                }

                this.DAL.UpdateSchedule(this.CurrentUserInfo.TypeID, typeid, content, content.LineToBR());
                this.DAL.UpdateAbstractAndMobileDescption(new ScheduleDetailInfo
                {
                    TypeID = typeid,
                    ClearHtmlAbstract = content.ClearHtml(),
                    MobileDescription = content.HtmlDataClearingForMobile()
                });
                // Old messages are withdrawn first. New ones are sent only if the schedule still
                // has receivers, read back from the database rather than passed in.
                ZalvoLio.PubBusiness.Message.MessageManager.Instance.Remove(MessageSourceType.Schedule, typeid);

                List<EmployeeInfo> scheduleEmployeeList = this.GetScheduleCoEmployeeList(typeid, ActionCoEmployeeType.Receiver);
                if (scheduleEmployeeList.Count > 0)
                {
                    List<string> receiverLst = scheduleEmployeeList.Select(item => item.TypeID).ToList();
                    // The stored schedule supplies the subject and TypeID for the message text,
                    // since this method is given only the id and content.
                    ScheduleDetailInfo schedule = this.GetSchedule(typeid);
                    ZalvoLio.PubBusiness.Message.MessageManager.Instance.SendWithoutException(
                        this.CurrentUserInfo,
                        new CrmImMessageInfo
                        {
                            MsgType = MessageType.CRMSendMessage,
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.Schedule,
                            SourceTypeID = schedule.TypeID,
                            Subject = schedule.Subject,
                            Content = this.CurrentUserInfo.Name + "于" + DateTime.Now + "修改了日程：" + "【 " + schedule.Subject + " 】抄送给你" + "『[RESLINK:查看详情|" + schedule.TypeID + "|" + (int)CrmBizObjectType.Schedule + "]』"
                        },
                        null,
                        receiverLst,
                        false);
                }

                LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Modify, CrmBizObjectType.Schedule, this.GetLogDescriptionBy(typeid));
                new BehindTaskManager(this.CurrentUserInfo).Add(new BehindTaskInfo() { CreatorTypeID = this.CurrentUserInfo.TypeID, TaskType = BehindTaskType.SchedualClean, TaskState = BehindTaskStateType.Wait, CobjectTypeId = typeid, ErrorCount = 0 });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改日程关联对象
        /// </summary>
        /// <param name="typeid"></param>
        /// <param name="receiverLst"></param>
        /// <param name="interunitLst"></param>
        /// <param name="salesTaskLst"></param>
        /// <param name="eventTaskLst"></param>
        /// <param name="linkmanLst"></param>
        public void ChangeScheduleCoObjects(string typeid, List<string> receiverLst, List<string> interunitLst, List<string> salesTaskLst, List<string> eventTaskLst, List<string> linkmanLst)
        {
            try
            {
                // Replaces receivers and saves the unit, task, sales-task and contact links again.
                // It sends no messages, writes no log and queues no clean-up.
                this.DelScheduleCoEmployee(typeid, ActionCoEmployeeType.Receiver);
                this.SetScheduleCoEmployee(typeid, ActionCoEmployeeType.Receiver, receiverLst);
                BasicObjectManagerDAL coObjDal = new BasicObjectManagerDAL();

                // Adds the contacts' units to interunitLst in place before that list is saved.
                GetInterunitByLinkman(interunitLst, linkmanLst);

                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, typeid, CrmBizObjectType.InterUnit, interunitLst);
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, typeid, CrmBizObjectType.MyTask, eventTaskLst);
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, typeid, CrmBizObjectType.SalesTask, salesTaskLst);
                coObjDal.BatchSaveCoObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, typeid, CrmBizObjectType.LinkMan, linkmanLst);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards to the DAL without the logging wrapper used elsewhere, so any exception reaches
        /// the caller as raised.
        /// </summary>
        public void SetCompleted(string typeid)
        {
            this.DAL.SetCompleted(typeid);
        }

        public void RemoveSchedules(List<string> typeIds)
        {
            try
            {
                // An empty list returns at once. A null list throws on this Count check and is
                // wrapped like any other error.
                if (typeIds.Count == 0)
                {
                    return;
                }

                // The log text and attachments are handled for each schedule before the batch
                // delete, because GetLogDescriptionBy needs the row to still exist.
                foreach (var scheduleId in typeIds)
                {
                    LogInfoManager.Singleton.AddLog(this.CurrentUserInfo, LogAction.Delete, CrmBizObjectType.Schedule, this.GetLogDescriptionBy(scheduleId));
                    new AnnexManager(this.CurrentUserInfo).DelAll(CrmBizObjectType.Schedule, scheduleId);
                }

                // One DAL call removes all listed schedules after the loop. If any log or
                // attachment step throws first, no schedule is deleted.
                this.DAL.DeleteSchedules(typeIds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查看日程
        /// </summary>
        public ScheduleDetailInfo GetSchedule(string typeId)
        {
            try
            {
                // A missing row throws BusinessException here. GetContentAndResult returns null in
                // the same case.
                DataRow dr = this.DAL.SelectSchedule(typeId);
                if (dr == null)
                {
                    throw new BusinessException(UILang.ActionManage.SCHEDULE_NOTFIND);
                }

                ScheduleDetailInfo result = new ScheduleDetailInfo(dr);
                // Reading a schedule may write its cleaned text back to the row as a side effect.
                GetAbstractAndMobileDescption(result);
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查看所有日程
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<ScheduleBaseInfo> GetMyScheduleList(ScheduleFilter filter, int pageIndex, string sortstring = null, int pageSize = 10)
        {
            try
            {
                int totalCount = 0;
                List<ScheduleBaseInfo> list = new List<ScheduleBaseInfo>();
                // The total comes back through the out parameter and is returned together with the
                // rows of the requested page. pageSize defaults to 10.
                DataTable dt = this.DAL.SelectMyScheduleList(this.CurrentUserInfo.TypeID, filter, pageIndex, out totalCount, sortstring, pageSize);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ScheduleBaseInfo(dr));
                }

                // Each base model may trigger its own read and cleaning update while the list is
                // built.
                list.ForEach(item => this.GetAbstractAndMobileDescption(item));

                return new ListAndTotalCount<ScheduleBaseInfo>
                {
                    TotalCount = totalCount,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查看所有日程
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="sortstring"></param>
        /// <returns></returns>
        public List<ScheduleBaseInfo> GetMyScheduleList(ScheduleFilter filter, string sortstring = null)
        {
            try
            {
                List<ScheduleBaseInfo> list = new List<ScheduleBaseInfo>();
                // Unpaged variant with the same filter and sort. It returns a plain list and no
                // total count.
                DataTable dt = this.DAL.SelectMyScheduleList(this.CurrentUserInfo.TypeID, filter, sortstring);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ScheduleBaseInfo(dr));
                }

                list.ForEach(item => this.GetAbstractAndMobileDescption(item));
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取所有提醒的日程，主要用于手机
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<ScheduleBaseInfo> GetRemindSchedlueList(ScheduleFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                ListAndTotalCount<ScheduleBaseInfo> itemInfo = new ListAndTotalCount<ScheduleBaseInfo>();
                int totalCount;
                // The total count comes from the DAL's out parameter, separate from the rows in
                // the table.
                var dt = this.DAL.SelectRemindSchedlueList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize, out totalCount);
                itemInfo.TotalCount = totalCount;

                foreach (DataRow dr in dt.Rows)
                {
                    ScheduleBaseInfo scheduleInfo = new ScheduleBaseInfo(dr);
                    // When UseRemindType is 1, the row's RemindDate replaces BeginRemindDate. An
                    // empty value or any other number keeps the value the constructor read. A
                    // non-numeric value makes Convert.ToInt32 throw.
                    string useRemindType = dr["UseRemindType"].ToString();
                    if (!string.IsNullOrWhiteSpace(useRemindType) && Convert.ToInt32(useRemindType) == 1)
                    {
                        scheduleInfo.BeginRemindDate = Convert.ToDateTime(dr["RemindDate"].ToString());
                    }

                    itemInfo.List.Add(scheduleInfo);
                }

                return itemInfo;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 初始化日程信息，确保所有属性的值有效
        /// </summary>
        /// <param name="newInfo"></param>
        private void InitSchedule(ScheduleDetailInfo newInfo)
        {
            // now is read once, so every default below is based on the same instant.
            DateTime now = DateTime.Now;
            if (newInfo.BeginDate == null)
            {
                // BeginDate defaults to midnight at the start of today.
                newInfo.BeginDate = new DateTime(now.Year, now.Month, now.Day);
            }

            if (newInfo.EndDate == null)
            {
                // EndDate defaults to one second before the same clock time tomorrow. A call at
                // 14:30:00, for example, gives 14:29:59 on the following day, not the end of
                // today.
                newInfo.EndDate = now.AddDays(1).AddSeconds(-1);
            }

            if (newInfo.IsRemind == null)
            {
                newInfo.IsRemind = false;
            }

            if (newInfo.HaveSendAlert == null)
            {
                newInfo.HaveSendAlert = false;
            }

            if (newInfo.IsCycleRemind == null)
            {
                newInfo.IsCycleRemind = false;
            }

            if (newInfo.CycleDay == null)
            {
                newInfo.CycleDay = 0;
            }

            if (newInfo.CycleTime == null)
            {
                // A null CycleTime copies BeginDate, which has already been filled above, so the
                // order of these checks matters.
                newInfo.CycleTime = newInfo.BeginDate;
            }

            if (newInfo.Status == null)
            {
                newInfo.Status = TaskCompleteStateType.NotCompleted;
            }

            if (newInfo.PlanEndTime == null)
            {
                // PlanEndTime, and ActualEndTime below it, fall back to EndDate, which has already
                // been filled above.
                newInfo.PlanEndTime = newInfo.EndDate;
            }

            if (newInfo.ActualEndTime == null)
            {
                newInfo.ActualEndTime = newInfo.EndDate;
            }

            if (string.IsNullOrWhiteSpace(newInfo.CruciformStatus))
            {
                // A blank CruciformStatus is stored as "00".
                newInfo.CruciformStatus = "00";
            }

            if (newInfo.IsRemindToMobile == null)
            {
                newInfo.IsRemindToMobile = false;
            }

            if (string.IsNullOrWhiteSpace(newInfo.Result))
            {
                // Whitespace-only results are normalized to an empty string, the same as null.
                newInfo.Result = string.Empty;
            }

            if (newInfo.IsOpen == null)
            {
                newInfo.IsOpen = true;
            }

            if (string.IsNullOrWhiteSpace(newInfo.Content))
            {
                // Content becomes empty rather than null, so the regex match, LineToBR and the
                // cleaning calls below never get a null input.
                newInfo.Content = string.Empty;
            }

            // MobileCanEdit starts false on every call. It can only become true for a schedule
            // with FormID 0 whose IsSimpleModel is set.
            newInfo.MobileCanEdit = false;
            if (newInfo.FormID == 0)
            {
                //新建的日程且是自定义样式创建的，检查内容。
                if (newInfo.IsSimpleModel != null)
                {
                    // A simple-model schedule is always mobile-editable. A custom one stays
                    // editable only if each tag name the regex captures is in MobileCanEditTag (br
                    // or p), compared in lower case.
                    newInfo.MobileCanEdit = true;
                    if (!newInfo.IsSimpleModel.Value)
                    {
                        //自定义的日程。
                        foreach (Match match in Regex.Matches(newInfo.Content, @"(<(?<tag>[^\s>]+)[^>]*>(.|\n)*?</\k<tag>>)|(<(?<tag>[^\s>]+)[^>]*[/]*>)"))
                        {
                            // Each match is either a paired element, matched lazily up to the
                            // first closing tag of the same name, or a lone opening or
                            // self-closing tag. Only the captured tag name is checked, so tags
                            // nested inside a matched pair are not looked at. For example,
                            // "<p>hi</p>" captures p and passes, while "<div>x</div>" captures div
                            // and clears the flag.
                            if (MobileCanEditTag.IndexOf(match.Groups["tag"].ToString().ToLower()) < 0)
                            {
                                //如果不在这个MobileCanEditTag集合中，那就退出检查。
                                newInfo.MobileCanEdit = false;
                                break;
                            }
                        }
                    }
                }
            }

            // The tag check above runs on the content before line breaks are converted, and only
            // simple-model content gets the conversion.
            if (newInfo.IsSimpleModel != null)
            {
                if (newInfo.IsSimpleModel.Value)
                {
                    //将\n替换为<br/>
                    newInfo.Content = newInfo.Content.LineToBR();
                }
            }
            // The abstract and mobile text are always recomputed from the final content, and the
            // row is marked as cleaned. Reads of a freshly saved schedule therefore skip the
            // on-demand cleaning.
            newInfo.ClearHtmlAbstract = newInfo.Content.ClearHtml();
            newInfo.MobileDescription = newInfo.Content.HtmlDataClearingForMobile();
            newInfo.DataCleaningOk = true;

            //非模板新建的日程都要显示日程内容和日程结果
            if (newInfo.TemplateID == null || newInfo.TemplateID.Value <= 0)
            {
                // Without a template (a null TemplateID, or one of zero or less), both content and
                // result are shown. With a template, the incoming flags are kept.
                newInfo.IsShowContent = true;
                newInfo.IsShowResult = true;
            }
        }

        /// <summary>
        /// 查看协同日程列表
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public ListAndTotalCount<ScheduleBaseInfo> GetCoScheduleList(ScheduleFilter filter, int pageIndex, int pageSize)
        {
            try
            {
                List<ScheduleBaseInfo> list = new List<ScheduleBaseInfo>();
                DataTable dt = this.DAL.SelectCoScheduleList(this.CurrentUserInfo.TypeID, filter, pageIndex, pageSize);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ScheduleBaseInfo(dr));
                }

                // The count is not an out parameter here. It is read from the RecordCount column
                // of the first row, and is 0 when the table is empty or has no such column.
                return new ListAndTotalCount<ScheduleBaseInfo>
                {
                    TotalCount = dt != null && dt.Rows.Count > 0 && dt.Columns.Contains("RecordCount") ? Convert.ToInt32(dt.Rows[0]["RecordCount"]) : 0,
                    List = list
                };
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查看自己的任务下的所有日程
        /// </summary>
        /// <param name="taskTypeId"></param>
        /// <returns></returns>
        public List<ScheduleBaseInfo> GetTaskScheduleList(string taskTypeId)
        {
            try
            {
                List<ScheduleBaseInfo> list = new List<ScheduleBaseInfo>();
                // Task-scoped query for the current user. Each row is cleaned on demand, as in the
                // other lists.
                DataTable dt = this.DAL.SelectTaskScheduleList(this.CurrentUserInfo.TypeID, taskTypeId);
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new ScheduleBaseInfo(dr));
                }

                list.ForEach(item => this.GetAbstractAndMobileDescption(item));

                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void ModifyResult(string typeid, string result)
        {
            try
            {
                // Writes the result text as given. Unlike SaveScheduleResult, there is no length
                // check, message or log.
                this.DAL.UpdateResult(typeid, result);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 日程与人员

        /// <summary>
        /// 创建日程与人员关系
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <param name="employeeType"></param>
        /// <param name="employeeTypeIds"></param>
        public void SetScheduleCoEmployee(string scheduleTypeId, ActionCoEmployeeType employeeType, List<string> employeeTypeIds)
        {
            try
            {
                // Adds the given employees under the given role. Callers that replace receivers
                // call DelScheduleCoEmployee first.
                this.DAL.SetScheduleCoEmployee(scheduleTypeId, employeeType, employeeTypeIds);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除日程协同者
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <param name="employeeType"></param>
        public void DelScheduleCoEmployee(string scheduleTypeId, ActionCoEmployeeType employeeType)
        {
            try
            {
                // Removes this schedule's links for the given role only. Other roles are left in
                // place.
                this.DAL.DelScheduleCoEmployee(scheduleTypeId, employeeType);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日程的协同者
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <param name="employeeType"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetScheduleCoEmployeeList(string scheduleTypeId, ActionCoEmployeeType employeeType)
        {
            try
            {
                List<EmployeeInfo> result = new List<EmployeeInfo>();
                // Each row becomes an EmployeeInfo. The content-edit, comment and result paths use
                // this list to decide who to notify.
                DataTable dt = this.DAL.SelectScheduleCoEmployeeList(scheduleTypeId, employeeType);
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new EmployeeInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 协同对象

        /// <summary>
        /// 查询日程的协同联系对象单位
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <returns></returns>
        public List<InterunitInfo> GetScheduleCoInterunitList(string scheduleTypeId)
        {
            try
            {
                List<InterunitInfo> result = new List<InterunitInfo>();
                //获的与某个业务对象相关联的协同对象集
                DataTable dt = this.coobjectDal.SelectCoObjectListByObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, scheduleTypeId, CrmBizObjectType.InterUnit);
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new InterunitInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日程的协同销售任务
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <returns></returns>
        public List<SalesTaskInfo> GetScheduleCoSalesTaskList(string scheduleTypeId)
        {
            try
            {
                List<SalesTaskInfo> result = new List<SalesTaskInfo>();
                //获的与某个业务对象相关联的协同对象集
                DataTable dt = this.coobjectDal.SelectCoObjectListByObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, scheduleTypeId, CrmBizObjectType.SalesTask);
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new SalesTaskInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日程的协同联系人
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <returns></returns>
        public List<LinkManInfo> GetScheduleCoLinkmanList(string scheduleTypeId)
        {
            try
            {
                List<LinkManInfo> result = new List<LinkManInfo>();
                //获的与某个业务对象相关联的协同对象集
                DataTable dt = this.coobjectDal.SelectCoObjectListByObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, scheduleTypeId, CrmBizObjectType.LinkMan);
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new LinkManInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日程的协同我的任务
        /// </summary>
        /// <param name="scheduleTypeId"></param>
        /// <returns></returns>
        public List<MyTaskBaseInfo> GetScheduleCoMyTaskList(string scheduleTypeId)
        {
            try
            {
                List<MyTaskBaseInfo> result = new List<MyTaskBaseInfo>();
                //获的与某个业务对象相关联的协同对象集
                DataTable dt = this.coobjectDal.SelectCoObjectListByObject(this.CurrentUserInfo.TypeID, CrmBizObjectType.Schedule, scheduleTypeId, CrmBizObjectType.MyTask);
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new MyTaskBaseInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 日程与日程结果

        public ScheduleDetailInfo GetContentAndResult(string typeid)
        {
            try
            {
                // Returns only content, result and FormID, reading a DBNull FormID as 0. A missing
                // row yields null rather than an exception.
                var dr = this.DAL.SelectContentAndResult(typeid);
                if (dr != null)
                {
                    ScheduleDetailInfo Schedule = new ScheduleDetailInfo
                    {
                        Content = dr["Content"].ToString(),
                        Result = dr["Result"].ToString()
                    };
                    Schedule.FormID = dr["FormID"] == DBNull.Value ? 0 : Convert.ToInt32(dr["FormID"]);
                    return Schedule;
                }
                return null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Sends the notifications that follow a new comment on a schedule. The comment's
        /// CoObjectTypeId is used as the schedule TypeID.
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo)
        {
            try
            {
                // A missing schedule throws through GetSchedule before any message is built.
                ScheduleDetailInfo schedule = this.GetSchedule(model.CoObjectTypeId);
                List<string> receiverLst = new List<string>();
                //日程Managers自动会收到，业务持有人和创建者。我就不提示自己了
                if (schedule.CreatorTypeID != CurrentUserInfo.TypeID)
                {
                    // The creator and every receiver are notified, except the user who wrote the
                    // comment. If the creator comments on a schedule with two receivers, for
                    // example, only those two get the message.
                    receiverLst.Add(schedule.CreatorTypeID);
                }
                foreach (var employ in GetScheduleCoEmployeeList(schedule.TypeID, ActionCoEmployeeType.Receiver))
                {
                    if (employ.TypeID != CurrentUserInfo.TypeID)
                    {
                        receiverLst.Add(employ.TypeID);
                    }
                }
                // When the commenter is the only person involved, nothing is sent and no WeChat
                // message is prepared.
                if (receiverLst.Count > 0)
                {
                    // The message is tagged with the ScheduleComment source type and the schedule
                    // TypeID, and its body carries the comment text itself.
                    ZalvoLio.PubBusiness.Message.MessageManager.Instance.SendWithoutException(
                        this.CurrentUserInfo,
                        new CrmImMessageInfo
                        {
                            MsgType = MessageType.CRMSendMessage,
                            Content = CurrentUserInfo.Name + " 对日程：【 " + schedule.Subject + " 】有了新的批注：" + model.Content + " 『[RESLINK:查看详情|" + schedule.TypeID + "|" + (int)CrmBizObjectType.Schedule + "]』",
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.ScheduleComment,
                            SourceTypeID = model.CoObjectTypeId,
                            Subject = schedule.Subject
                        },
                        null,
                        receiverLst,
                        false);

                    base.AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_MyTask";
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + " 对日程：【 " + schedule.Subject + " 】有了新的批注：" + model.Content;
                        wxmessageinfo.Title = "日程批注";
                        wxmessageinfo.toUser = receiverLst;
                        Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
        #endregion

        #region scheduleColumn

        public void SaveScheduleColumnSort(List<string> lst)
        {
            try
            {
                // Hands the list to the DAL unchanged.
                this.DAL.UpdateScheduleColumnSort(lst);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void SaveScheduleColumn(List<int> showlst, List<int> notShowlst)
        {
            try
            {
                // The DAL is called only when at least one of the two lists has items. Two null or
                // empty lists do nothing.
                if ((showlst != null && showlst.Count > 0) || (notShowlst != null && notShowlst.Count > 0))
                {
                    this.DAL.UpdateScheduleColumn(showlst, notShowlst);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日程列信息集合
        /// </summary>
        /// <param name="isShow">是否显示的集合</param>
        public List<ScheduleColumnInfo> GetScheduleColumnList(bool isShow)
        {
            try
            {
                List<ScheduleColumnInfo> result = new List<ScheduleColumnInfo>();
                // isShow selects either the set of shown columns or the set of hidden ones.
                DataTable dt = this.DAL.SelectScheduleColumn(isShow);
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(new ScheduleColumnInfo(dr));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 日程结果

        /// <summary>
        /// 保存日程结果
        /// </summary>
        /// <param name="obj"></param>
        public int SaveScheduleResult(ScheduleResultInfo obj, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            int newid = 0;
            try
            {
                // Content must be non-empty and at most 2000 characters: 2000 passes, 2001 is
                // rejected. Both checks run before any write.
                if (string.IsNullOrEmpty(obj.Content))
                {
                    throw new BusinessException("日程结果不能够为空。");
                }
                if (obj.Content.Length > 2000)
                {
                    throw new BusinessException("日程结果的长度不能够超过2000个字符。");
                }

                string sendtype = "新增";
                // A null ID means a new result, and the insert's return value is passed back to
                // the caller. With an ID the row is updated instead, and the method returns 0.
                if (obj.ID == null)
                {
                    //新增日程结果
                    newid = this.DAL.InsertScheduleResult(obj);
                }
                else
                {
                    //指定ID更新日程结果
                    this.DAL.UpdateScheduleResult(obj);
                    // The verb used in both messages switches from the added form to the modified
                    // form.
                    sendtype = "修改";
                }

                // Only receivers are notified, not the creator. With no receivers, neither the
                // in-app message nor the WeChat message is sent.
                List<EmployeeInfo> scheduleEmployeeList = this.GetScheduleCoEmployeeList(obj.TypeID, ActionCoEmployeeType.Receiver);
                if (scheduleEmployeeList.Count > 0)
                {
                    List<string> receiverLst = scheduleEmployeeList.Select(item => item.TypeID).ToList();
                    ScheduleDetailInfo schedule = this.GetSchedule(obj.TypeID);
                    ZalvoLio.PubBusiness.Message.MessageManager.Instance.SendWithoutException(
                        this.CurrentUserInfo,
                        new CrmImMessageInfo
                        {
                            MsgType = MessageType.CRMSendMessage,
                            SenderName = "管理员",
                            SenderTypeID = ConstDefined.AdminTypeID,
                            BeginSendTime = DateTime.Now,
                            IsRead = false,
                            SourceType = MessageSourceType.Schedule,
                            SourceTypeID = schedule.TypeID,
                            Subject = schedule.Subject,
                            Content = this.CurrentUserInfo.Name + "于" + DateTime.Now + sendtype + "了日程【 " + schedule.Subject + " 】的结果" + "『[RESLINK:查看详情|" + schedule.TypeID + "|" + (int)CrmBizObjectType.Schedule + "]』"
                        },
                        null,
                        receiverLst, false);

                    // Prepared only when there are receivers. The WeChat title combines the result
                    // label with the same verb.
                    base.AppMessageInit(obj.TypeID, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.AppKey = "WeiXinApp_MyTask";
                        wxmessageinfo.messagecontent = this.CurrentUserInfo.Name + "于" + DateTime.Now + sendtype + "了日程：" + "【 " + schedule.Subject + " 】结果";
                        wxmessageinfo.Title = "日程结果" + sendtype;
                        wxmessageinfo.toUser = receiverLst;
                        ZalvoLio.Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

            return newid;
        }

        /// <summary>
        /// 批量保存日程结果(用于调度程序自动转换老版数据)
        /// </summary>
        /// <param name="lst"></param>
        public void SaveScheduleResultBacth(List<ScheduleResultInfo> lst)
        {
            try
            {
                // Forwards the whole list in one DAL call, with no validation or messages.
                this.DAL.InsertScheduleResult(lst);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询单个日程结果（一个ID只能对应一个日程结果）
        /// </summary>
        /// <param name="id">ID</param>
        public string GetScheduleResult(int id)
        {
            try
            {
                // Returns the Result column of the first row, or an empty string when nothing
                // matches.
                DataTable dt = this.DAL.SelectScheduleResult(id);
                string Result = "";
                if (dt != null && dt.Rows.Count > 0)
                {
                    Result = dt.Rows[0]["Result"].ToString();
                }
                return Result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除指定ID的日程结果
        /// </summary>
        /// <param name="Id">ID</param>
        /// <param name="typeId">所属日程</param>
        public void DeleteScheduleResult(int Id, string typeId)
        {
            try
            {
                // Both the result ID and the owning schedule's TypeID are passed to the DAL.
                this.DAL.DeleteScheduleResult(Id, typeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询日程的日程结果集
        /// </summary>
        /// <param name="typeId">日程的TypeID</param>
        public List<ScheduleResultInfo> GetScheduleResultList(string typeId)
        {
            try
            {
                // One filter object is reused. Its CobjectTypeID is reset before each attachment
                // lookup: to the schedule TypeID for the main result, and to the result ID for
                // each separate result.
                AnnexManager annexMgr = new AnnexManager(this.CurrentUserInfo);
                AnnexFilter annexFilter = new AnnexFilter();
                annexFilter.CobjectType = CrmBizObjectType.ScheduleResult;

                List<ScheduleResultInfo> list = new List<ScheduleResultInfo>();
                DataTable dt = this.DAL.SelectScheduleResult(this.CurrentUserInfo.TypeID, typeId);
                // Two sources are merged: the result stored on the schedule row itself and the
                // rows of the separate result table.
                DataTable resultDt = this.DAL.SelectScheduleTableResult(typeId);
                if (resultDt != null && resultDt.Rows.Count > 0)
                {
                    // The main result's date is resultCreateDate, or the schedule's CreateDate
                    // when that is empty.
                    DateTime resultCreateDate = string.IsNullOrEmpty(resultDt.Rows[0]["resultCreateDate"].ToString()) ? Convert.ToDateTime(resultDt.Rows[0]["CreateDate"].ToString()) : Convert.ToDateTime(resultDt.Rows[0]["resultCreateDate"].ToString());
                    annexFilter.CobjectTypeID = typeId;

                    // The main result gets ID 0 and resultType "result", so it can be told apart
                    // from the table rows. Its GPS values read as 0 when a column is DBNull.
                    list.Add(new ScheduleResultInfo
                    {
                        ID = 0,
                        Content = resultDt.Rows[0]["result"].ToString(),
                        CreateDate = resultCreateDate,
                        CreateCRMDate = CRMBusinessUtil.ToCRMDateTime(resultCreateDate, false),
                        CreateName = resultDt.Rows[0]["Createname"].ToString(),
                        resultType = "result",
                        TypeID = typeId,
                        CreatorTypeId = resultDt.Rows[0]["creatortypeid"].ToString(),
                        HeadPhoto = resultDt.Rows[0]["HeadPhoto"].ToString(),
                        ResultGps = new GpsInfo
                        {
                            Longitude = Convert.ToDouble(resultDt.Rows[0]["ResultLongitude"] == DBNull.Value ? "0" : resultDt.Rows[0]["ResultLongitude"].ToString()),
                            Latitude = Convert.ToDouble(resultDt.Rows[0]["ResultLatitude"] == DBNull.Value ? "0" : resultDt.Rows[0]["ResultLatitude"].ToString()),
                            GpsLongitude = Convert.ToDouble(resultDt.Rows[0]["ResultGpsLongitude"] == DBNull.Value ? "0" : resultDt.Rows[0]["ResultGpsLongitude"].ToString()),
                            GpsLatitude = Convert.ToDouble(resultDt.Rows[0]["ResultGpsLatitude"] == DBNull.Value ? "0" : resultDt.Rows[0]["ResultGpsLatitude"].ToString()),
                            Address = resultDt.Rows[0]["ResultAdressName"].ToString()
                        },
                        AnnexList = annexMgr.GetList(annexFilter)
                    });
                }
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        ScheduleResultInfo sch = new ScheduleResultInfo(dr);
                        // Rows without an ID get no attachment list.
                        if (sch.ID != null)
                        {
                            annexFilter.CobjectTypeID = sch.ID.Value.ToString();
                            sch.AnnexList = annexMgr.GetList(annexFilter);
                        }
                        list.Add(sch);
                    }
                }
                // Sorted newest first, because the arguments are swapped in the comparison. A null
                // CreateDate is replaced with the current time inside the comparer, which writes
                // into the item, so undated results sort as the newest and keep that date
                // afterwards.
                list.Sort((o1, o2) =>
                {
                    if (o1.CreateDate == null)
                    {
                        o1.CreateDate = DateTime.Now;
                    }
                    if (o2.CreateDate == null)
                    {
                        o2.CreateDate = DateTime.Now;
                    }
                    return Comparer<DateTime>.Default.Compare(o2.CreateDate.Value, o1.CreateDate.Value);
                });
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 删除日程结果
        /// </summary>
        /// <param name="idList"></param>
        public void Remove(string idList)
        {
            try
            {
                // Passes the id-list string to the DAL as is.
                this.DAL.Delete(idList);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Adds each unit found for the contacts to interunitLst, if it is not already there, and
        /// returns the same list object. Units A with contacts in units A and B, for example, ends
        /// as A, B. With no contacts the list is returned untouched, even if it is null.
        /// </summary>
        public List<string> GetInterunitByLinkman(List<string> interunitLst, List<string> linkmanLst)
        {
            if (linkmanLst != null && linkmanLst.Count > 0)
            {
                var newlst = GetInterunitByLinkman(linkmanLst);
                foreach (var item in newlst)
                {
                    if (!interunitLst.Contains(item))
                    {
                        interunitLst.Add(item);
                    }
                }
            }

            return interunitLst;
        }

        public List<string> GetInterunitByLinkman(List<string> linkmanLst)
        {
            List<string> result = new List<string>();
            UtilityManagerDAL utilityDAL = new UtilityManagerDAL();

            // One ID is collected per returned row, in row order. Duplicates are kept here, and
            // the overload above filters them against the existing list.
            DataTable dt = utilityDAL.selectInterunitByLinkman(linkmanLst);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    result.Add(dr["interunitTypeId"].ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// 修改日程主题
        /// </summary>
        /// <param name="id"></param>
        public void EditScheduleSubject(int id)
        {
            // Forwards the numeric id to the DAL. No subject text is passed.
            this.DAL.UpdateScheduleSubject(id);
        }

        public int GetScheduleTypeFormID(string id)
        {
            // Returns the template's UseFormID, or 0 when no template is found for the id.
            CRMSystemTemplateInfo model = new ScheduleTemplateManager(this.CurrentUserInfo).GetTemplate(id);
            if (model == null)
            {
                return 0;
            }

            return model.UseFormID;
        }

        /// <summary>
        /// 根据日程类型的名称获取日程类型
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public int GetScheduleTypeIDByName(string name)
        {
            // Returns the DAL's result for the given name as is.
            return this.DAL.SelectScheduleTypeIDByName(name);
        }

        /// <summary>
        /// 根据主题更新该日程的活动开始时间和活动结束时间
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        public void ChangeScheduleMoveDate(string typeId, DateTime startDate, DateTime endDate)
        {
            // Passes both times straight to the DAL.
            this.DAL.UpdateScheduleMoveDate(typeId, startDate, endDate);
        }

        /// <summary>
        /// 查询日程 - 用于手机端
        /// </summary>
        public bool CheckScheduleMobileCanEdit(string TypeID)
        {
            // Returns the DAL's answer directly, without the error wrapper.
            return this.DAL.CheckScheduleMobileCanEdit(TypeID);
        }

        public void GetScheduleTypeDefaultFieldId(out string idStr, out string isShowInAddStr)
        {
            try
            {
                // Both out values are set to empty first, so they are assigned even when no rows
                // come back.
                idStr = "";
                isShowInAddStr = "";
                List<string> idList = new List<string>();
                List<string> isShowInAddList = new List<string>();

                DataTable dt = this.DAL.SelectScheduleTypeDefaultFieldId();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        idList.Add(dr["ID"].ToString());
                        isShowInAddList.Add(dr["isShowInAdd"].ToString());
                    }
                    // Both strings are joined in the same row order, so the nth ID pairs with the
                    // nth isShowInAdd value. IDs 3 and 7, for example, give "3,7".
                    idStr = string.Join(",", idList);
                    isShowInAddStr = string.Join(",", isShowInAddList);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 手机端可编辑的HTML标签
        /// </summary>
        private static List<string> MobileCanEditTag = new List<string>() { "br", "p" };
    }
}
