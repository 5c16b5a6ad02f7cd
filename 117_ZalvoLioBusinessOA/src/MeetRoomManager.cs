/*
 * Meeting-room business logic that wraps MeetRoomManagerDAL calls, turns the returned rows into
 * MeetRoomInfo or MeetInfo, and notifies and indexes after writes. Add and Edit validate the name
 * and treat a DAL result of -1 as a duplicate name. They message the room's principal when that
 * person is not the creator, then queue a LuceneIndex task for the room id. GetList and GetDetail
 * attach facility rows from the DataSet's second table, and IsAvailable maps a state code to a
 * yes/no answer. Each try block rethrows CrmCustomException untouched and logs anything else
 * before wrapping its message in ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 会议室类型BLL
    /// </summary>
    public class MeetRoomManager : CrmBllBase,IResourceState
    {        
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="m_loginuserinfo"></param>
        public MeetRoomManager(LoginUserInfo m_loginuserinfo)
            : base(m_loginuserinfo)
        {

        }
        #endregion
        
        #region 添加新会议室
        /// <summary>
        /// 添加新会议室
        /// </summary>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Add(MeetRoomInfo meetRoom)
        {
            try
            {
                #region 入参校验

                // The name must contain a non-whitespace character and be at most 50 characters
                // long; both checks run before any database access.
                if (string.IsNullOrWhiteSpace(meetRoom.Name))
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameIsEmpty);
                }

                // Length counts UTF-16 code units, so a 50-character Chinese name passes and a
                // 51-character one is rejected.
                if (meetRoom.Name.Length > 50)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameLength);
                }

                // In a trial or expired installation the room count is capped. When the DAL
                // already reports 100 rooms, adding another throws; at 99 the add proceeds.
                if (ZalvoLio.Frame.Configuration.Configuration.Instance.isTrialVer || ZalvoLio.Frame.Configuration.Configuration.Instance.Expired)
                {
                    if (new MeetRoomManagerDAL().SelectMeetRoomTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "会议室", 100));
                    }
                }


                #endregion

                //加入到数据中
                int meetRoomId = new MeetRoomManagerDAL().Add(meetRoom);

                // The DAL signals a name clash with -1. Any other value is taken as the new room's
                // id and is used for the message link, the message source and the index task.
                if (meetRoomId == -1)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameExists);
                }

                #region 通知会议室负责人 呢称：暂定管理员

                #region 消息内容

                // The message object is built every time, but it gets content and is sent only
                // inside the principal check below, so a room whose principal is its creator
                // produces no message.
                CrmImMessageInfo crmImMessageInfo = new CrmImMessageInfo()
                {
                    MsgType = MessageType.CommonMsg,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = System.DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.MeetRoom,
                    SourceTypeID = meetRoomId.ToString(),
                    Subject = meetRoom.Name
                };


                // A notification goes out only when a principal is set and differs from
                // CreateTypeId; an empty or null principal sends nothing.
                if (!string.IsNullOrEmpty(meetRoom.PrincipalTypeID)
                    && meetRoom.PrincipalTypeID != meetRoom.CreateTypeId)
                {
                    StringBuilder sbContent = new StringBuilder(512);
                    sbContent.Append("系统中新增了会议室 ：");
                    sbContent.Append(meetRoom.Name);
                    sbContent.Append("指定你为会议室负责人。");
                    // The link token joins a label, the new room id and the integer value of
                    // CrmBizObjectType.MeetRoom with '|' inside the RESLINK brackets, so the
                    // receiver can open this room.
                    sbContent.Append("『[RESLINK:查看详情|" + meetRoomId.ToString() + "|" + (int)CrmBizObjectType.MeetRoom + "]』");
                    crmImMessageInfo.Content = sbContent.ToString();


                    #region 用户是否启用启用Email

                    // The flag is fixed to false here, so no email is requested with this message.
                    bool isSendEmail = false;

                    #endregion

                    // The recipient list holds exactly one entry, the principal.
                    List<string> recipients = new List<string>();
                    recipients.Add(meetRoom.PrincipalTypeID);

                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, crmImMessageInfo, null, recipients, isSendEmail, false);
                }

                #endregion

                #endregion
                //加入索引队列
                new BehindTaskManager(CurrentUserInfo).Add(
                    new BehindTaskInfo() { CreatorTypeID = CurrentUserInfo.TypeID, TaskType = BehindTaskType.LuceneIndex, TaskState = BehindTaskStateType.Wait, CobjectTypeId = meetRoomId.ToString(), ErrorCount = 0 });

                // The id is returned only after the LuceneIndex task, created in the Wait state
                // with ErrorCount 0, has been queued for this room.
                return meetRoomId;
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions, including the validation errors above if they derive from
                // it, pass through with their message intact.
                throw;
            }
            catch (Exception ex)
            {
                // Other exceptions are logged with their full text, including the stack trace. The
                // caller receives a ProgramException that carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 编辑会议室信息
        /// <summary>
        /// 编辑会议室信息
        /// </summary>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Edit(MeetRoomInfo meetRoom)
        {
            try
            {
                #region 入参较验

                // Same name rules as Add. There is no trial-version cap here, because an edit does
                // not add a room.
                if (string.IsNullOrWhiteSpace(meetRoom.Name))
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameIsEmpty);
                }

                if (meetRoom.Name.Length > 50)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameLength);
                }

                #endregion

                // Update receives the current user's TypeID along with the room. Its result is
                // taken as the room id, and -1 again means the name already exists.
                int meetRoomId = new MeetRoomManagerDAL().Update(CurrentUserInfo.TypeID, meetRoom);

                if (meetRoomId == -1)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameExists);
                }

                // Existing messages whose source is this room are removed before a new one may be
                // sent. Each edit therefore replaces the room's earlier notification, and if the
                // principal now equals the creator, none remains.
                MessageManager.Instance.Remove(MessageSourceType.MeetRoom, meetRoomId.ToString());

                #region 通知会议室负责人 呢称：暂定管理员

                #region 消息内容

                CrmImMessageInfo crmImMessageInfo = new CrmImMessageInfo()
                {
                    MsgType = MessageType.CommonMsg,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = System.DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.MeetRoom,
                    SourceTypeID = meetRoomId.ToString(),
                    Subject = meetRoom.Name
                };

                // The same principal-versus-creator rule as Add decides whether a message is sent.
                if (!string.IsNullOrEmpty(meetRoom.PrincipalTypeID)
                    && meetRoom.PrincipalTypeID != meetRoom.CreateTypeId)
                {
                    StringBuilder sbContent = new StringBuilder(512);
                    sbContent.Append("系统修改了会议室 ：");
                    sbContent.Append(meetRoom.Name);
                    sbContent.Append("指定你为会议室负责人。");
                    sbContent.Append("『[RESLINK:查看详情|" + meetRoomId.ToString() + "|" + (int)CrmBizObjectType.MeetRoom + "]』");

                    crmImMessageInfo.Content = sbContent.ToString();

                    #region 用户是否启用启用Email

                    bool isSendEmail = false;

                    #endregion
                    List<string> recipients = new List<string>();
                    recipients.Add(meetRoom.PrincipalTypeID);

                    MessageManager.Instance.SendWithoutException(CurrentUserInfo, crmImMessageInfo, null, recipients, isSendEmail, false);
                }

                #endregion

                #endregion
                //加入索引队列
                new BehindTaskManager(CurrentUserInfo).Add(
                    new BehindTaskInfo() { CreatorTypeID = CurrentUserInfo.TypeID, TaskType = BehindTaskType.LuceneIndex, TaskState = BehindTaskStateType.Wait, CobjectTypeId = meetRoomId.ToString(), ErrorCount = 0 });

                // As in Add, the room is re-queued for LuceneIndex before its id is returned.
                return meetRoomId;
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
        #endregion

        #region 删除会议室
        /// <summary>
        /// 删除会议室
        /// </summary>
        /// <param name="id">会议室id</param>
        public void Remove(int id)
        {
            // The room row is deleted before its attachments. If attachment removal fails
            // afterwards, the room is already gone and the failure reaches the caller through the
            // catch blocks below.
            try
            {
                //删除会议室信息
                if (new MeetRoomManagerDAL().Delete(id) < 1)
                {
                    // A delete count below 1 means no room row was removed, and the attachment
                    // step is then skipped.
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNotDelete);
                }
                //删除附件
                new AnnexManager(CurrentUserInfo).Remove(
                   new List<int>() { id }, CrmBizObjectType.MeetRoom);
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
        #endregion

        #region 获取会议室列表
        /// <summary>
        /// 获取会议室列表
        /// </summary>
        /// <param name="keywords"></param>
        /// <returns>所有会议室</returns>
        public List<MeetRoomInfo> GetList(string keywords)
        {
            // The state filter is passed as an empty list; what an empty list selects is decided
            // by the DAL.
            return GetList(new List<MeetRoomStateType>(), keywords);
        }

        /// <summary>
        /// 获取会议室列表
        /// </summary>
        /// <param name="statelst"></param>
        /// <param name="keywords"></param>
        /// <returns>符合查询条件的会议室</returns>
        public List<MeetRoomInfo> GetList(List<MeetRoomStateType> statelst, string keywords)
        {
            try
            {
                // The enum states are converted to their integer values in the same order for the
                // DAL query.
                List<int> stateIntlst = new List<int>();

                foreach (MeetRoomStateType state in statelst)
                {
                    stateIntlst.Add((int)state);
                }

                List<MeetRoomInfo> list = new List<MeetRoomInfo>();

                // The DataSet must hold the rooms in table 0 and the facility rows in table 1.
                // With fewer tables, Tables[1] throws, and the general catch turns that into a
                // ProgramException.
                DataSet ds = new MeetRoomManagerDAL().Select(stateIntlst, keywords);

                DataTable table = ds.Tables[0];
                DataTable tableFacility = ds.Tables[1];

                if (table != null && table.Rows.Count > 0)
                {
                    foreach (DataRow row in table.Rows)
                    {
                        MeetRoomInfo info = new MeetRoomInfo(row);

                        if (tableFacility != null && tableFacility.Rows.Count > 0)
                        {
                            // Facilities are matched per room with a DataTable.Select filter built
                            // from the room's Id: Id 5 gives the expression "meetRoomID=5". The
                            // facility table is scanned once for each room.
                            DataRow[] rows = tableFacility.Select("meetRoomID=" + row["Id"].ToString());
                            if (rows.Length > 0)
                            {
                                List<EnumItemInfo<ZalvoLio.Common.Util.EnumType>> enumItemList = new List<EnumItemInfo<ZalvoLio.Common.Util.EnumType>>();
                                foreach (DataRow facilityRow in rows)
                                {
                                    // Rows with a blank facility name are skipped, and the kept ID
                                    // and Name values are trimmed.
                                    if (!string.IsNullOrWhiteSpace(facilityRow["Name"].ToString()))
                                    {
                                        enumItemList.Add(new EnumItemInfo<ZalvoLio.Common.Util.EnumType>() { ID = facilityRow["ID"].ToString().Trim(), Name = facilityRow["Name"].ToString().Trim() });
                                    }
                                }
                                // FacilityList is replaced only when at least one row matched: if
                                // every matched row had a blank name it becomes an empty list, and
                                // with no match it keeps whatever MeetRoomInfo(row) set.
                                info.FacilityList = enumItemList;
                            }
                        }

                        list.Add(info);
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
        #endregion

        #region 获取会议室详细信息
        /// <summary>
        /// 获取会议室详细
        /// </summary>
        /// <param name="Id">会议室id</param>
        /// <returns>基本会议室对象</returns>
        public MeetRoomInfo GetDetail(int Id)
        {
            try
            {
                DataSet ds = new MeetRoomManagerDAL().Select(Id);

                DataTable table = ds.Tables[0];

                // An empty room table throws BusinessException. By the time of the null and count
                // check below, the table always has at least one row, and info is set.
                if (table.Rows.Count == 0)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomExists);
                }

                // Unlike GetList, every row of table 1 is used without matching on a room id. The
                // ID comes from FacilityID, and names are neither trimmed nor checked for blanks.
                DataTable tableFacility = ds.Tables[1];

                MeetRoomInfo info = null;

                List<EnumItemInfo<ZalvoLio.Common.Util.EnumType>> enumItemList = new List<EnumItemInfo<ZalvoLio.Common.Util.EnumType>>();

                if (table != null && table.Rows.Count > 0)
                {
                    // Only the first room row is turned into the result.
                    info = new MeetRoomInfo(table.Rows[0]);

                    if (tableFacility != null && tableFacility.Rows.Count > 0)
                    {
                        foreach (DataRow row in tableFacility.Rows)
                        {
                            enumItemList.Add(new EnumItemInfo<ZalvoLio.Common.Util.EnumType>() { ID = row["FacilityID"].ToString(), Name = row["Name"].ToString() });
                        }
                    }
                    // FacilityList is always assigned here, as an empty list when table 1 has no
                    // rows.
                    info.FacilityList = enumItemList;
                }

                return info;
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
        #endregion

        #region 更改会议室使用状态
        /// <summary>
        /// 更改会议室使用状态
        /// </summary>
        /// <param name="state">会议室状态</param>
        /// <param name="Id">会议室id</param>
        public void EditState(MeetRoomStateType state,int Id)
        {
            try
            {
                // The DAL takes the id first and the state second, the reverse of this method's
                // parameter order.
                new MeetRoomManagerDAL().UpdateState(Id,state);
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
        #endregion

        #region 使用情况分析表
        /// <summary>
        /// 使用情况分析表
        /// </summary>
        /// <param name="meetroomId"></param>
        /// <param name="date"></param>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public List<MeetInfo> GetUseAnalysisList(int meetroomId, DateTime date,string employeeTypeId)
        {
            try
            {
                // Each row of the DAL result for the room, date and employee becomes one MeetInfo.
                // A null or empty table gives an empty list, never null.
                DataTable dt = new MeetRoomManagerDAL().SelectMeet(meetroomId, date,employeeTypeId);

                List<MeetInfo> list = new List<MeetInfo>();

                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow row in dt.Rows)
                    {
                        list.Add(new MeetInfo(row));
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
        #endregion
        #region 会议安排时判断时间段，会议室是否可以使用
        /// <summary>
        /// 会议安排时判断时间段，会议室是否可以使用
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <param name="detailErrorMsg"></param>
        /// <returns></returns>
        public bool IsAvailable(int id, DateTime time1, DateTime time2,out string detailErrorMsg)
        {
            try
            {
                // The room id and both times go to the DAL as given, with no check here that time1
                // comes before time2.
                DataTable table = new MeetRoomManagerDAL().SelectMeetState(id, time1, time2);

                int state = 0;

                // The out message is assigned before any path can return. It stays empty for state
                // 1 and for any code other than 2, 3 or 4.
                detailErrorMsg = "";

                if (table != null && table.Rows.Count > 0) {
                    // Only the first row's state column is read, through its text form. A DBNull
                    // gives an empty string, which Convert.ToInt32 rejects with FormatException,
                    // and that is reported as ProgramException.
                    state = Convert.ToInt32(table.Rows[0]["state"].ToString());

                    // Code 4 gets the "room cannot be used" message, and codes 2 or 3 get the "a
                    // meeting exists in this time range" message.
                    if (state == 4)
                    {
                        detailErrorMsg = "你选择的会议室不可使用，请重新选择会议室。";
                    }
                    else if (state == 3 || state == 2)
                    {
                        detailErrorMsg = "你选择的会议室,在选择的时间范围存在会议，请重新选择会议室或者会议时间。";
                    }

                    // Only state 1 counts as available. State 3 returns false with the overlap
                    // message, while an unlisted code such as 5 returns false with an empty
                    // message.
                    return state == 1;
                }
                else
                {
                    // No row from the DAL means not available, with an empty message.
                    return false;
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

        #endregion
    }
}
