/*
 * Handles the meeting workflow: it validates a MeetInfo, stores it through MeetManagerDAL,
 * schedules reminder messages with RemindMessageManager and sends in-site notices through
 * MessageManager to the principal and the members. Add and Edit follow the same order: write the
 * row first so the meeting id exists, then rebuild reminders, then send notices whose links carry
 * that id. The read methods turn DataTable rows into MeetInfo objects, and Cancel and the comment
 * hook reload the meeting with GetDetail to choose who is notified. Every public method uses the
 * same error shape: CrmCustomException passes through unchanged, and any other exception is logged
 * and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Configuration;
using System.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Model;

namespace ZalvoLio.OA
{
   /// <summary>
   /// Declares no fields; each method creates its own DAL and manager objects, so an instance keeps
   /// no state between calls and calls can come in any order.
   /// </summary>
   public class MeetManager:CrmBllBase,ZalvoLio.Comment.IComment
    {
        /// <summary>
        /// 验证BLL
        /// </summary>
        private MeetInfo ValidateModel(MeetInfo meet)
        {
            if (meet == null)
            {
                throw new ArgumentNullException("meet");
            }
            if (string.IsNullOrWhiteSpace(meet.Subject))
            {
                throw new BusinessException(UILang.OA.Meet_MeetSubjectIsEmpty);
            }
            if (meet.Subject.Length > 50)
            {
                throw new BusinessException(UILang.OA.Meet_MeetSubjectLength);
            }
            
            if (meet.StartTime ==null)
            {
                throw new BusinessException(UILang.OA.Meet_MeetEndTimeIsEmpty);
            }
            if (meet.EndTime == null )
            {
                throw new BusinessException(UILang.OA.Meet_MeetEndTimeIsEmpty);
            }
            // EndTime has a value here, so this comparison is meaningful. The next check
            // compares EndTime with the current time.
            if (meet.EndTime <= meet.StartTime)
            {
                throw new BusinessException(UILang.OA.Meet_MeetStartTimeGreaterThanEndTime);
            }

            // Rejects a start in the past, and Edit runs the same check, so a meeting whose start
            // has passed cannot be saved again here. Example: at 14:00 a start of 13:59 is
            // refused.
            if (meet.StartTime < DateTime.Now)
            {
                throw new BusinessException(UILang.OA.Meet_MeetNowTimeGreaterThanStarTime);
            }
            //当前时间不能大于会议结束时间
            if (meet.EndTime < DateTime.Now)
            {
                throw new BusinessException(UILang.OA.Meet_MeetNowTimeGreaterThanEndTime);
            }

            return meet;
        }
        /// <summary>
        /// Deletes every Business reminder keyed by this meeting's id before writing any, so a call
        /// from Edit replaces the old reminders, and a meeting with RemindEnable off or no members
        /// ends up with none.
        /// </summary>
        public void SenRemindMsg(MeetInfo meet)
        {
            RemindMessageManager remindManager = new RemindMessageManager();//提醒消息管理器
            // meet.Id must already have a value, which is why Add assigns the new id to the
            // meeting before it calls this method.
            remindManager.RemoveRemindMessage(RemindMessageType.Business, meet.Id.Value.ToString());
            if (meet.RemindEnable && meet.Members != null && meet.Members.Count > 0)
            {
                // Computed only when reminders are on; StartTime and RemindInterval must both have
                // values here or this throws. Example: a start of 10:00 with RemindInterval 15 gives
                // 09:45.
                DateTime lastRemindTime = meet.StartTime.Value.AddMinutes(-meet.RemindInterval.Value);
                // Looks up the room and the principal only to put their names into the reminder
                // text, so MeetRoomId must have a value whenever reminders are enabled.
                string roomName = new MeetRoomManager().GetDetail(meet.MeetRoomId.Value).Name;
                string employeeName = new EmployeeManager().GetEmployeeInfoByTypeId(meet.PrincipalTypeID).Name;
                // A single reminder fires at lastRemindTime: the begin and last dates are both set
                // to it and the end is the meeting start. ReciveTypeID starts empty and is filled
                // in per member below.
                RemindMessageInfo remindMsg = new RemindMessageInfo()
                {
                    ObjectType = RemindMessageType.Business,
                    ObjectTypeID = meet.Id.ToString(),
                    RemindType = RemindType.OnlyOne,
                    LastRemindDate = lastRemindTime,
                    BeginRemindDate = lastRemindTime,
                    EndRemindDate = meet.StartTime.Value,
                    IsFinished = false,
                    IsOverRemind = false,
                    RemindMail = "",
                    IsRemindToMobile = meet.OfflineSendSms,
                    ReciveTypeID = "",
                    RemindDay = 0,
                    RemindWeek = 0,
                    RemindMonth = 0,
                    RemindYear = 0,
                    RemindWeekSpace = 0,
                    MsgContent = string.Format("会议提醒：{0}邀请您于“{1}”在“{2}”会议室参加主题为“{3}”的会议请准时参加。",
                                               employeeName,meet.StartTime.Value.ToString("yyyy-MM-dd HH:mm:ss"),roomName,meet.Subject)
                };
                // The same RemindMessageInfo object is reused for every member, and only
                // ReciveTypeID changes before each write, so each member gets a reminder with the
                // same text and times.
                foreach (var member in meet.Members)
                {
                    remindMsg.ReciveTypeID = member.Value.ToString();
                    remindManager.WriteRemindMessage(remindMsg, false);
                }
            }
        }
        /// <summary>
        /// Checks the room is free, applies the trial cap, validates and inserts the meeting, then
        /// writes reminders and sends in-site notices. It returns the new id. If an in-site send
        /// fails, the meeting row stays in place, because SendWithoutException is the sending call.
        /// </summary>
        public int Add(MeetInfo meet)
        {
            try
            {
                string errorMsg = "";
                // IsAvailable returns the reason for a refusal in errorMsg, and that text becomes the
                // business error shown to the user.
                if (new MeetRoomManager().IsAvailable(meet.MeetRoomId.Value, meet.StartTime.Value, meet.EndTime.Value, out errorMsg) == false)
                {
                    throw new BusinessException(errorMsg);
                }

                // Under the trial build, once 100 meetings exist the next one is refused, and this
                // count is checked before the model is validated.
                if (Configuration.Instance.isTrialVer)
                {
                    if (new MeetManagerDAL().SelectMeetTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "会议", 100));
                    }

                }
                int meetId = new MeetManagerDAL().Add(ValidateModel(meet));
                // Stores the new id on the model so that SenRemindMsg can key and remove reminders
                // by it.
                meet.Id = meetId;

                #region 会议提醒消息
                SenRemindMsg(meet);
                #endregion

                #region 站内消息
                var msgBll = new ZalvoLio.BLL.MessageManager();
                // One message object serves both sends; its Content is overwritten between the
                // principal notice and the member notice, and SourceTypeID ties both notices to
                // the meeting so Edit can remove them later.
                var imChatMsg = new CrmImMessageInfo
                                    {
                                        MsgType = MessageType.Text,
                                        SenderName = "管理员",
                                        SenderTypeID = ConstDefined.AdminTypeID,
                                        BeginSendTime = DateTime.Now,
                                        IsRead = false,
                                        SourceType = MessageSourceType.Meet,

                                        SourceTypeID = meetId.ToString()
                                    };
                // The principal is told only when one is set and is someone other than the
                // creator.
                if (!string.IsNullOrEmpty(meet.PrincipalTypeID)
                    && meet.PrincipalTypeID != meet.CreateTypeID)
                {
                    var principalMessage = new StringBuilder(512);
                    principalMessage.Append("会议通知：系统中新建了一个会议 ：");
                    principalMessage.Append(meet.Subject);
                    principalMessage.Append("指定你为会议负责人。");
                    principalMessage.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』", meetId.ToString(), (int)CrmBizObjectType.Meet));
                    imChatMsg.Content = principalMessage.ToString();
                    msgBll.SendWithoutException(imChatMsg, new List<string>() { meet.PrincipalTypeID });
                }
                // Members are matched against the creator by the string form of ListItem.Value, so
                // the creator never receives the invitation. If the creator is the only member,
                // the send still happens with an empty list.
                if (meet.Members != null && meet.Members.Count > 0)
                {
                    var users = new List<string>();
                    foreach (var item in meet.Members)
                    {
                        if (item.Value.ToString() != meet.CreateTypeID)
                        {
                            users.Add(item.Value.ToString());

                        }
                    }
                    var sb = new StringBuilder();
                    sb.Append("会议通知：系统中新建了一个会议 ：");
                    sb.Append(meet.Subject);
                    sb.Append("邀请你参加，请准时参加。");
                    sb.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』",meetId.ToString(), (int)CrmBizObjectType.Meet));
                    imChatMsg.Content = sb.ToString();
                    msgBll.SendWithoutException(imChatMsg, users);

                }
                #endregion
                return meetId;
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
        /// Validates and updates the meeting, then rebuilds its reminders and in-site notices, so
        /// the notices always match the edited data.
        /// </summary>
        public void Edit(MeetInfo meet)
        {
            try
            {

                // The DAL reports a meeting that has already started by returning -2. Any other
                // return value is then used as the meeting id for removing and sending notices.
                int meetId = new MeetManagerDAL().Update(ValidateModel(meet));
                if (meetId == -2)//当前时间已经大于开始时间，不能修改会议
                {
                    throw new BusinessException(UILang.OA.Meet_MeetStartTimeLimit);
                }

                #region 会议提醒消息
                // Reminders are keyed by meet.Id from the model and not by the value Update
                // returned.
                SenRemindMsg(meet);
                #endregion
               
                #region 站内消息
                var msgBll = new ZalvoLio.BLL.MessageManager();
                // Removes the in-site messages attached to this meeting before sending fresh ones,
                // so the earlier notices from Add or a previous Edit are deleted.
                msgBll.Remove(MessageSourceType.Meet, meetId.ToString());
                var imChatMsg = new CrmImMessageInfo
                {
                    MsgType = MessageType.Text,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.Meet,
                    SourceTypeID = meetId.ToString()
                };
                if (!string.IsNullOrEmpty(meet.PrincipalTypeID)
                    && meet.PrincipalTypeID != meet.CreateTypeID)
                {
                    var principalMessage = new StringBuilder(512);
                    principalMessage.Append("会议通知：系统中新建了一个会议 ：");
                    principalMessage.Append(meet.Subject);
                    principalMessage.Append("指定你为会议负责人。");
                    principalMessage.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』", meetId.ToString(), (int)CrmBizObjectType.Meet));
                    imChatMsg.Content = principalMessage.ToString();
                    msgBll.SendWithoutException(imChatMsg, new List<string>() { meet.PrincipalTypeID });
                }
                if (meet.Members != null && meet.Members.Count > 0)
                {
                    var users = new List<string>();
                    foreach (var item in meet.Members)
                    {
                        if (item.Value.ToString() != meet.CreateTypeID)
                        {
                            users.Add(item.Value.ToString());

                        }
                    }
                    var sb = new StringBuilder();
                    sb.Append("会议通知：系统中新建了一个会议 ：");
                    sb.Append(meet.Subject);
                    sb.Append("邀请你参加，请准时参加。");
                    sb.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』",meetId.ToString(), (int)CrmBizObjectType.Meet));
                    imChatMsg.Content = sb.ToString();
                    msgBll.SendWithoutException(imChatMsg, users);

                }
                #endregion

                return;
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
        /// Deletes through the DAL only; this method itself does not call RemindMessageManager or
        /// MessageManager.
        /// </summary>
        public void Remove(int id)
        {
            try
            {
                new MeetManagerDAL().Delete(id);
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
        /// TotalCount is read from the filter after Select has run, so the total the caller gets is
        /// whatever value the filter holds once the DAL returns.
        /// </summary>
        public ListAndTotalCount<MeetInfo> GetList(MeetFilter filter)
        {
            try
            {
                #region BLL
                System.Data.DataTable dtMeets = new MeetManagerDAL().Select(filter);

                List<MeetInfo> loadedMeets = new List<MeetInfo>();

                // A null or empty table gives an empty list rather than null.
                if (dtMeets != null && dtMeets.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow meet in dtMeets.Rows)
                    {
                        loadedMeets.Add(new MeetInfo(meet));
                    }
                }
                ListAndTotalCount<MeetInfo> ret = new ListAndTotalCount<MeetInfo>
                {
                    List = loadedMeets,
                    TotalCount = filter.TotalCount
                };

                #endregion
                return ret;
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
        /// Returns the meetings the DAL selects for this time range, room and employee. With no
        /// rows, or a null table, the result is an empty list, never null.
        /// </summary>
        public List<MeetInfo> GetList(DateTime startTime, DateTime endTime, int roomId, string employeeTypeId)
        {
            try
            {
                #region BLL
                List<MeetInfo> retMeets = new List<MeetInfo>();
                System.Data.DataTable dtMeets = new MeetManagerDAL().Select(startTime, endTime, roomId, employeeTypeId);

                if (dtMeets != null && dtMeets.Rows.Count > 0)
                {
                    foreach (System.Data.DataRow meet in dtMeets.Rows)
                    {
                        retMeets.Add(new MeetInfo(meet));
                    }
                }
                #endregion
                return retMeets;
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
        /// Loads the meeting row and then its members from a second query. Members becomes a list
        /// of ListItem with the Name column as Text and the employeeTypeID column as Value,
        /// replacing whatever the row constructor set. A missing meeting throws a BusinessException
        /// instead of returning null.
        /// </summary>
        public MeetInfo GetDetail(int Id)
        {
            try
            {
                #region BLL

                MeetManagerDAL dal = new MeetManagerDAL();
                System.Data.DataTable dMeet = dal.SelectMeetById(Id);
                MeetInfo meetInfo = null;
                if (dMeet != null && dMeet.Rows.Count > 0)
                {
                    // Only the first row is used if the query returns more than one.
                    meetInfo = new MeetInfo(dMeet.Rows[0]);
                    System.Data.DataTable dMember = dal.SelectMeetMember(Id);
                    List<ListItem> member = new List<ListItem>();
                    foreach (DataRow row in dMember.Rows)
                    {
                        member.Add(new ListItem
                        {
                            Text = row["Name"].ToString(),
                            Value = row["employeeTypeID"].ToString()
                        });
                    }
                    meetInfo.Members = member;
                }
                else
                {
                    throw new BusinessException(UILang.OA.Meet_MeetExists);
                }
                #endregion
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
        /// Never returns false: an employee without a matching rights row gets a BusinessException,
        /// so callers must treat the exception as the refusal.
        /// </summary>
        public bool HasRight(string employeeTypeId, int meetId)
        {
            try
            {
                DataTable dt = new MeetManagerDAL().SelectRight(employeeTypeId, meetId);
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
        /// Marks the meeting as cancelled and, only if the DAL reports success, notifies everyone
        /// involved except the person cancelling.
        /// </summary>
        public void Cancel(int meetId, string remark, string employeeTypeId, string employeeName)
        {
            try
            {
                bool cancelled = new MeetManagerDAL().UpdateIsCancel(meetId, remark);
                if (cancelled)
                {
                    var imChatMsg = new CrmImMessageInfo
                    {
                        MsgType = MessageType.Text,
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Meet,
                        SourceTypeID = meetId.ToString()
                    };
                    // The meeting is reloaded after it is marked cancelled, and GetDetail throws
                    // if the row can no longer be found.
                    var meet = GetDetail(meetId);
                    List<string> receivers = new List<string>();
                    // The canceller is left out when they are the principal or the creator, and
                    // the Contains check stops a creator who is also the principal from being
                    // added twice.
                    if (meet.PrincipalTypeID != employeeTypeId)
                    {
                        receivers.Add(meet.PrincipalTypeID);
                    }
                    if (meet.CreateTypeID != employeeTypeId && !receivers.Contains(meet.CreateTypeID))
                    {
                        receivers.Add(meet.CreateTypeID);
                    }
                    if (meet.Members != null && meet.Members.Count > 0)
                    {
                        foreach (var member in meet.Members)
                        {
                            // Members are skipped when they are the creator or are already in the
                            // list; the canceller is compared only against the principal and the
                            // creator.
                            if (member.Value.ToString() != meet.CreateTypeID 
                                && !receivers.Contains(member.Value.ToString()))
                            {
                                receivers.Add(member.Value.ToString());
                            }
                        }
                    }
                    if (receivers != null && receivers.Count > 0)
                    {
                        var sb = new StringBuilder();
                        sb.Append("会议通知："+employeeName+"取消了会议 ：");
                        sb.Append(meet.Subject);
                        // The reason is cut to 20 characters plus "..." when it is longer.
                        // Example: a 25-character remark shows its first 20 characters followed by
                        // "...", and a 20-character remark is shown whole.
                        sb.Append("。原因：" + (remark.Length>20?remark.Substring(0,20)+"...":remark));
                        sb.Append(string.Format("『[RESLINK:查看详情|{0}|{1}]』", meetId.ToString(), (int)CrmBizObjectType.Meet));
                        imChatMsg.Content = sb.ToString();
                        new ZalvoLio.BLL.MessageManager().SendWithoutException(imChatMsg, receivers);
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
        /// 会议中添加批注发站内消息
        /// </summary>
        /// <param name="creatorName">批注添加人</param>
        /// <param name="commentContent">批注内容</param>
        /// <param name="creatorTypeID">批注人ID</param>
        /// <param name="cobjectId">批注关联ID</param>
        public void AfterAddComnentSendMsg(string cobjectId, string commentContent,string creatorTypeID, string creatorName)
        {
            try
            {
                int meetId = 0;
                if (int.TryParse(cobjectId, out meetId))
                {
                    var bill = GetDetail(meetId);
                    var message = new CrmImMessageInfo
                    {
                        MsgType = MessageType.Text,
                        SenderName = creatorName,
                        SenderTypeID = creatorTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.Meet,
                        SourceTypeID = cobjectId,
                        Content = string.Format("{0}为主题为【{1}】的会议添加了新的批注【{2}】。『[RESLINK:查看详情|{3}|{4}]』", 
                            creatorName.Replace("\\r\\n", "<br/>"), bill.Subject, commentContent,bill.Id,(int)CrmBizObjectType.Meet)
                    };
                    // The creator always receives the notice, and the principal is added when set
                    // and different from the creator. Members equal to either are dropped.
                    // Example: creator A, principal B and members A, B, C give receivers A, B, C.
                    var receivers = new List<string>();
                    receivers.Add(bill.CreateTypeID);
                    if (!string.IsNullOrWhiteSpace(bill.PrincipalTypeID) && bill.CreateTypeID != bill.PrincipalTypeID)
                    {
                        receivers.Add(bill.PrincipalTypeID);
                    }
                    if (bill.Members != null && bill.Members.Count > 0)
                    {
                        receivers.AddRange(
                            bill.Members.Where(member => member.Value.ToString() != bill.CreateTypeID && member.Value.ToString() != bill.PrincipalTypeID)
                                .Select(member => member.Value.ToString())
                                .ToList());
                    }
                    new ZalvoLio.BLL.MessageManager().SendWithoutException(message, receivers);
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
