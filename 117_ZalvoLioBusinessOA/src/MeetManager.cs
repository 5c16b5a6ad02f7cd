/*
 * Business layer for meetings: it checks meeting input, reads and writes meeting rows through
 * MeetManagerDAL, and notifies the people involved when a meeting is edited, cancelled or
 * commented on. Edit runs ValidateModel, then the DAL update, then SenRemindMsg to replace the
 * scheduled reminder, then in-app and optional WeChat messages to the principal and members, and
 * finally queues a MeetWaitEdit background task. Cancel and AfterAddComnentSendMsg reload the
 * meeting through GetDetail to build their recipient lists, so both rely on GetDetail filling
 * Members. Edit, Remove, both GetList overloads, GetDetail, HasRight, HasRightNoThrow, Cancel and
 * AfterAddComnentSendMsg share one error pattern: CrmCustomException passes through unchanged, and
 * anything else is logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 会议管理
    /// </summary>
    public class MeetManager : Common.CrmBllBase,IComment
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="user">当前登录用户</param>
        public MeetManager(LoginUserInfo user)
            : base(user) { }

        /// <summary>
        /// 验证
        /// </summary>
        private MeetInfo ValidateModel(MeetInfo meet)
        {
            // Checks run in order and stop at the first failure, so a caller sees only one message
            // even when several fields are invalid.
            if (meet == null) throw new ArgumentNullException("meet");

            if (string.IsNullOrWhiteSpace(meet.Subject))
            {
                throw new BusinessException(UILang.OA.Meet_MeetSubjectIsEmpty);
            }

            // Length counts UTF-16 characters, so a subject of 50 Chinese characters passes and
            // one of 51 characters fails.
            if (meet.Subject.Length > 50)
            {
                throw new BusinessException(UILang.OA.Meet_MeetSubjectLength);
            }

            if (meet.StartTime == null)
            {
                throw new BusinessException(UILang.OA.Meet_MeetEndTimeIsEmpty);
            }

            if (meet.EndTime == null)
            {
                throw new BusinessException(UILang.OA.Meet_MeetEndTimeIsEmpty);
            }

            // Equal times are rejected as well, so a meeting running from 10:00 to 10:00 fails
            // here.
            if (meet.EndTime <= meet.StartTime)
            {
                throw new BusinessException(UILang.OA.Meet_MeetStartTimeGreaterThanEndTime);
            }

            // Compared with the server's local clock, so once a meeting's start time has passed,
            // saving it again fails even if the meeting is still running.
            if (meet.StartTime < DateTime.Now)
            {
                throw new BusinessException(UILang.OA.Meet_MeetNowTimeGreaterThanStarTime);
            }

            if (meet.EndTime < DateTime.Now)
            {
                throw new BusinessException(UILang.OA.Meet_MeetNowTimeGreaterThanEndTime);
            }

            // Returns the same instance it was given, so a call can be nested directly in the DAL
            // update, as Edit does.
            return meet;
        }

        /// <summary>
        /// 发送提醒消息 
        /// </summary>
        /// <param name="meet">会议信息</param>
        public void SenRemindMsg(MeetInfo meet)
        {
            //删除旧的值
            RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.Meet, meet.Id.ToString());
            
            // The old reminder for this meeting has already been removed above. So if reminders
            // are switched off or the member list is emptied, the meeting ends up with no reminder
            // at all.
            if (meet.RemindEnable && meet.Members != null && meet.Members.Count > 0)
            {
                List<string> toMembers = new List<string>();
                foreach (ListItem value in meet.Members)
                {
                    toMembers.Add(value.Value.ToString());
                }
                // StartTime is cast without a null check, so it must already hold a value;
                // ValidateModel guarantees this when it runs first, as it does in Edit.
                DateTime remindDate = (DateTime)meet.StartTime;
                // RemindInterval must have a value whenever RemindEnable is true, because .Value
                // is read directly. Example: a start of 14:00 with an interval of 15 gives a
                // reminder time of 13:45.
                remindDate = remindDate.AddMinutes(-meet.RemindInterval.Value);
                // The principal's Name is shown as the inviter in the reminder text below, even
                // though the field is named createName.
                string createName = new UtilityManagerDAL().SelectEmployeeAttr(meet.PrincipalTypeID, "Name") as string;
                var meetRoomManager = new MeetRoomManager(CurrentUserInfo);
                // MeetRoomId must be set, because its .Value is read directly; the room's detail
                // supplies only the name used in the text.
                string meetRoomName = meetRoomManager.GetDetail(meet.MeetRoomId.Value).Name;

                // Builds a one-shot reminder whose window runs from the computed reminder time up
                // to the meeting start. The receivers are the member IDs joined with commas, for
                // example "e1,e2", and the SMS flag follows OfflineSendSms.
                ObjectRemindMessageInfo messageModel = new ObjectRemindMessageInfo
                {
                    RemindDate = DateTime.Now,
                    UseRemindType = 2,//1：普通类型；2：显示提醒次数；3：永久提醒
                    CreatDate = DateTime.Now,
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    RemindType = RemindType.OnlyOne,
                    LastRemindDate = remindDate,
                    BeginRemindDate = remindDate,
                    EndRemindDate = (DateTime)meet.StartTime,
                    RemindYear = 0,
                    RemindMonth = 0,
                    RemindWeek = 0,
                    RemindWeekSpace = 0,
                    RemindDay = 0,
                    IsFinished = false,
                    IsOverRemind = false,
                    RemindMail = string.Empty,
                    IsRemindToMobile = meet.OfflineSendSms,
                    MainCoObject = CrmBizObjectType.Meet,
                    MainCoObjectTypeID = meet.Id.ToString(),
                    ObjectType = RemindMessageType.Business,
                    RemindReceiverLst = string.Join(",", toMembers),
                    RemindSubject = "会议提醒",
                    RemindDescription = string.Format("会议提醒：{0}邀请您于“{1}”在“{2}”会议室参加主题为“{3}”的会议,请准时参加。",//提醒描述
                        createName, ((DateTime)meet.StartTime).ToCommonFormat(), meetRoomName, meet.Subject),
                    RemindCreatorTypeID = CurrentUserInfo.TypeID,
                    RemindCreateDate = DateTime.Now,
                    IsSystem = 1//系统提醒
                };

                // Stored under the current user and keyed by the Meet object type and meeting id,
                // which is how the removal at the top of this method finds it on the next edit.
                PubBusiness.Message.RemindManager.Instance.AppendRemindMessage(CurrentUserInfo, messageModel);
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        public void Edit(MeetInfo meet, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            // Exceptions of type CrmCustomException are rethrown as they are; any other exception
            // is logged with its full text and replaced by a ProgramException that carries only
            // its message.
            try
            {
                MeetManagerDAL mgrMeetDal = new MeetManagerDAL();
                // Validation runs before the write, so invalid input never reaches the database.
                int meetId = mgrMeetDal.Update(CurrentUserInfo.TypeID, ValidateModel(meet));

                // The DAL uses -2 to report a start-time conflict. The update result is then used
                // as the meeting id for the messages below.
                if (meetId == -2)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetStartTimeLimit);
                }
                // The reminder is rebuilt only after the update succeeds, so a rejected edit keeps
                // the previous reminder.
                SenRemindMsg(meet);

                // Clears earlier in-app messages for this meeting before new ones are sent, so
                // recipients are not left with outdated notices.
                MessageManager.Instance.Remove(MessageSourceType.Meet, meetId.ToString());

                // wxmessageinfo is passed by ref, so the null checks below test whatever
                // AppMessageInit leaves in it.
                AppMessageInit(meet.Id.ToString(), ref wxmessageinfo);

                // One message object is shared by the principal notice and the member notice; only
                // Content is replaced between the two sends.
                CrmImMessageInfo message = new CrmImMessageInfo()
                {
                     MsgType = MessageType.Tip,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.Meet,
                    SourceTypeID = meetId.ToString(),
                    Subject = meet.Subject
                };

                // The principal is told only when one is set and is not the creator, so a creator
                // who is also the principal gets no principal notice.
                if (!string.IsNullOrEmpty(meet.PrincipalTypeID) && meet.PrincipalTypeID != meet.CreateTypeID)
                {
                    StringBuilder builder = new StringBuilder(512);
                    builder.Append("系统修改了会议 ：");
                    builder.Append(meet.Subject);
                    builder.Append("指定你为会议负责人。");
                    // The RESLINK token carries the meeting id and the numeric Meet object type,
                    // for example "|42|" followed by that number for meeting 42, so the message
                    // can link back to the record.
                    builder.Append("『[RESLINK:查看详情|" + meetId.ToString() + "|" + (int)CrmBizObjectType.Meet + "]』");
                    message.Content = builder.ToString();

                    List<string> PrincipalType = new List<string>();
                    PrincipalType.Add(meet.PrincipalTypeID);

                    // SendWithoutException is used here, and its name indicates that a failed
                    // notice should not undo the edit that has already been saved.
                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, message, null,
                                                              new List<string> { meet.PrincipalTypeID });
                    // The WeChat notice is sent only when a message object is available after
                    // AppMessageInit.
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("系统修改了会议“{0}”并指定您为负责人", meet.Subject);
                        wxmessageinfo.Title = "会议通知";
                        wxmessageinfo.toUser = PrincipalType;
                        Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }

                // The creator is left out of the member notice; each other member, including the
                // principal if listed, receives it.
                if (meet.Members != null && meet.Members.Count > 0)
                {
                    List<string> toMembers = new List<string>();
                    foreach (ListItem value in meet.Members)
                    {
                        if (value.Value.ToString() != meet.CreateTypeID)
                        {
                            toMembers.Add(value.Value.ToString());
                        }
                    }
                    StringBuilder builder = new StringBuilder();
                    builder.Append("系统修改了会议 ：");
                    builder.Append(meet.Subject);
                    builder.Append("邀请你参加，请准时参加。");
                    builder.Append("『[RESLINK:查看详情|" + meetId.ToString() + "|" + (int)CrmBizObjectType.Meet + "]』");
                    message.Content = builder.ToString();

                    // Sends to toMembers even when the creator was the only member, in which case
                    // the list is empty.
                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, message, null, toMembers);
                    if (wxmessageinfo != null)
                    {
                        wxmessageinfo.messagecontent = string.Format("系统修改了会议 ：“{0}” 邀请你参加，请准时参加。", meet.Subject);
                        wxmessageinfo.Title = "会议通知";
                        // toUser is overwritten with the member list, so the shared WeChat object
                        // now targets members rather than the principal set above.
                        wxmessageinfo.toUser = toMembers;
                        Business.WeiXinManage.CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo);
                    }
                }

                // Queues a background task of type MeetWaitEdit in the waiting state with zero
                // errors, keyed by meet.Id, as the last step of the edit.
                BehindTaskManager taskBusiness = new BehindTaskManager(CurrentUserInfo);
                taskBusiness.Add(new BehindTaskInfo
                {
                    CreatorTypeID = CurrentUserInfo.TypeID,
                    TaskType = BehindTaskType.MeetWaitEdit,
                    TaskState = BehindTaskStateType.Wait,
                    CobjectTypeId = meet.Id.Value.ToString(),
                    ErrorCount = 0
                });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // The full exception, including its stack, goes only to the log; callers receive
                // just the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Remove(int id)
        {
            try
            {

                MeetManagerDAL meetdal = new MeetManagerDAL();
                // The meeting row is deleted first; if this throws, the reminder and the
                // attachments are left untouched.
                meetdal.Delete(id);

                // Drops any scheduled reminder for the deleted meeting, using the same key that
                // SenRemindMsg writes.
                RemindManager.Instance.RemoveRemindMessageByObject(CrmBizObjectType.Meet, id.ToString());

                List<int> list = new List<int> { id };
                var annexManager = new AnnexManager(CurrentUserInfo);
                // Attachments are removed through AnnexManager, which takes a list of ids even for
                // a single meeting.
                annexManager.Remove(list, CrmBizObjectType.Meet);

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
        /// 获取列表
        /// </summary>
        public ListAndTotalCount<MeetInfo> GetList(MeetFilter filter)
        {
            try
            {
                MeetManagerDAL meetdal = new MeetManagerDAL();
                DataTable dt = meetdal.Select(filter);
                var list = new List<MeetInfo>();
                // A null or empty table gives an empty list rather than null.
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new MeetInfo(dr));
                    }
                }
                // TotalCount is read from the filter after Select has run, so whatever count the
                // DAL stores on the filter during the query is what is returned next to this page
                // of rows.
                return new ListAndTotalCount<MeetInfo>
                {
                    List = list,
                    TotalCount = filter.TotalCount
                };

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
        /// 查询会议列表
        /// </summary>
        public List<MeetInfo> GetList(DateTime startTime, DateTime endTime, int roomId, string employeeTypeId)
        {
            try
            {
                var list = new List<MeetInfo>();
                MeetManagerDAL meetdal = new MeetManagerDAL();
                // Same row mapping as the filtered overload, but with no total count; this form
                // queries by time range, room and employee.
                DataTable dt = meetdal.Select(startTime, endTime, roomId, employeeTypeId);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        list.Add(new MeetInfo(dr));
                    }
                }
                return list;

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
        /// 获取会议详细
        /// </summary>
        public MeetInfo GetDetail(int Id)
        {
            try
            {
                MeetManagerDAL mgrMeetDal = new MeetManagerDAL();
                DataTable dt = mgrMeetDal.SelectMeetById(Id);

                MeetInfo meetInfo = null;
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is used if the query returns more than one.
                    meetInfo = new MeetInfo(dt.Rows[0]);

                    // Members are loaded in a second query and mapped with Name as the text and
                    // employeeTypeID as the value; Cancel and AfterAddComnentSendMsg rely on this
                    // list.
                    DataTable Members = mgrMeetDal.SelectMeetMember(Id);
                    List<ListItem> listMember = new List<ListItem>();
                    foreach (DataRow dr in Members.Rows)
                    {
                        listMember.Add(new ListItem()
                        {
                            Text = dr["Name"].ToString(),
                            Value = dr["employeeTypeID"].ToString()
                        });
                    }
                    meetInfo.Members = listMember;
                }
                else
                {
                    // A missing meeting is reported as a BusinessException rather than by
                    // returning null, so callers always receive a populated MeetInfo or an
                    // exception.
                    throw new BusinessException(UILang.OA.Meet_MeetExists);
                }
                return meetInfo;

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
        /// 查询是否有权限取消
        /// </summary>
        public bool HasRight(string employeeTypeId, int meetId)
        {
            try
            {
                MeetManagerDAL mgrMeetDal = new MeetManagerDAL();
                DataTable dt = mgrMeetDal.SelectRight(employeeTypeId, meetId);

                // Never returns false: a missing permission row raises Meet_NotMeetRight instead.
                // Use HasRightNoThrow when a plain boolean is wanted.
                if (dt == null || dt.Rows.Count < 1)
                {
                    throw new BusinessException(UILang.OA.Meet_NotMeetRight);
                }

                return true;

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
        /// 查询是否有权限取消，不抛出异常
        /// </summary>
        public bool HasRightNoThrow(string employeeTypeId, int meetId)
        {
            try
            {
                MeetManagerDAL mgrMeetDal = new MeetManagerDAL();
                DataTable dt = mgrMeetDal.SelectRight(employeeTypeId, meetId);

                // Same query as HasRight, but a missing row gives false; DAL failures still
                // surface as ProgramException.
                if (dt == null || dt.Rows.Count < 1)
                {
                    return false;
                }

                return true;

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
        /// 取消会议
        /// </summary>
        /// <param name="meetId">会议ID</param>
        /// <param name="remark">取消原因</param>
        /// <param name="employeeName">取消人</param>
        public void Cancel(int meetId, string remark, string employeeTypeId, string employeeName)
        {
            try
            {
                MeetManagerDAL mgrMeetDal = new MeetManagerDAL();
                // Notices go out only when the DAL reports that a cancellation took place.
                bool cancelled = mgrMeetDal.UpdateIsCancel(meetId, remark);

                if (cancelled)
                {
                    CrmImMessageInfo message = new CrmImMessageInfo()
                    {
                         MsgType = MessageType.Tip,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Meet,
                        SourceTypeID = meetId.ToString(),

                    };
                    // The meeting is reloaded after being marked cancelled, so GetDetail must
                    // still find cancelled meetings or this call throws.
                    MeetInfo meetInfo = GetDetail(meetId);
                    message.Subject = meetInfo.Subject;

                    List<string> toMembers = new List<string>();
                    // The person cancelling is not notified as principal. Example: if the
                    // principal cancels, the list starts empty.
                    if (meetInfo.PrincipalTypeID != employeeTypeId)
                    {
                        toMembers.Add(meetInfo.PrincipalTypeID);
                    }

                    // The creator is added unless they are the one cancelling or are already in
                    // the list as principal.
                    if (meetInfo.CreateTypeID != employeeTypeId && !toMembers.Contains(meetInfo.CreateTypeID))
                    {
                        toMembers.Add(meetInfo.CreateTypeID);
                    }

                    if (meetInfo.Members != null && meetInfo.Members.Count > 0)
                    {
                        foreach (ListItem value in meetInfo.Members)
                        {
                            // Members are added without duplicates, and the creator is always
                            // skipped at this step because the creator was handled above.
                            if (value.Value.ToString() != meetInfo.CreateTypeID && !toMembers.Contains(value.Value.ToString()))
                            {
                                toMembers.Add(value.Value.ToString());
                            }
                        }
                    }

                    if (toMembers != null && toMembers.Count > 0)
                    {
                        StringBuilder builder = new StringBuilder();
                        builder.Append(employeeName + "取消了会议 ：");
                        builder.Append(meetInfo.Subject);
                        // The reason is cut to its first 20 characters plus "..."; a 25-character
                        // reason shows 20 characters and the ellipsis.
                        builder.Append("。原因：" + (remark.Length > 20 ? remark.Substring(0, 20) + "..." : remark));
                        builder.Append("『[RESLINK:查看详情|" + meetId.ToString() + "|" + (int)CrmBizObjectType.Meet + "]』");
                        message.Content = builder.ToString();

                        MessageManager.Instance.SendWithoutException(CurrentUserInfo, message, null, toMembers);
                    }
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
        /// 批注添加之后发送消息通知
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                int id;
                // A CoObjectTypeId that is not numeric makes the method do nothing, without any
                // error.
                if (int.TryParse(model.CoObjectTypeId, out id))
                {
                    var bill = GetDetail(id);
                    // The commenter's name has the literal characters backslash-r-backslash-n
                    // replaced with <br/> before it is placed in the text.
                    var message = new CrmImMessageInfo
                    {
                         MsgType = MessageType.Tip,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Meet,
                        SourceTypeID = model.CoObjectTypeId,
                        Content = string.Format("{0} 对会议【{1}】有了新的批注：{2}。『[RESLINK:查看详情|{3}|{4}]』", CurrentUserInfo.Name.Replace("\\r\\n", "<br/>"), bill.Subject, model.Content, bill.Id, (int)CrmBizObjectType.Meet),
                        Subject = bill.Subject
                    };

                    // The creator is always notified, even when the creator wrote the comment.
                    List<string> toMembers = new List<string> { bill.CreateTypeID };
                    if (!string.IsNullOrWhiteSpace(bill.PrincipalTypeID) && bill.CreateTypeID != bill.PrincipalTypeID)
                    {
                        toMembers.Add(bill.PrincipalTypeID);
                    }

                    if (bill.Members != null && bill.Members.Count > 0)
                    {
                        // Adds members other than the creator, the commenter and the principal, so
                        // no one already in the list is added twice from Members.
                        toMembers.AddRange(bill.Members
                                                .Where(item => item.Value.ToString() != bill.CreateTypeID
                                                    && item.Value.ToString() != CurrentUserInfo.TypeID && item.Value.ToString() != bill.PrincipalTypeID).Select(item => item.Value.ToString()).ToList());
                    }
                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, message, null, toMembers);

                    // AppMessageInit runs after the in-app send, so the WeChat branch below
                    // depends on what it leaves in wxmessageinfo.
                    AppMessageInit(model.CoObjectTypeId, ref wxmessageinfo);
                    if (wxmessageinfo != null)
                    {
                        // This notice uses the "WeiXinApp_Message" AppKey and goes to the same
                        // recipient list as the in-app message.
                        wxmessageinfo.AppKey = "WeiXinApp_Message";
                        wxmessageinfo.messagecontent = CurrentUserInfo.Name + " 对会议：【 " + bill.Subject + " 】有了新的批注：" + model.Content;
                        wxmessageinfo.Title = "会议批注";
                        wxmessageinfo.toUser = toMembers;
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
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
