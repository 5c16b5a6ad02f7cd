/*
 * Business-layer operations for meeting rooms, each data call going through a fresh
 * MeetRoomManagerDAL. Every method that calls the DAL uses the same error policy:
 * CrmCustomException passes through unchanged, and any other exception is logged with the
 * UNKNOWN_ERROR text and rethrown as ProgramException carrying only its message. Add and Edit
 * validate the name, read a DAL return of -1 as a duplicate name, and then post a system message
 * linking to the room to its principal, when one is set and differs from the creator. The list and
 * detail methods turn the DAL's two-table DataSet into MeetRoomInfo objects with facilities
 * attached. IsAvailable interprets a numeric state returned for a time span.
 */
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ZalvoLio.OA
{
    public class MeetRoomManager : CrmBllBase, IResourceState
    {
        /// <summary>
        /// 添加会议室
        /// </summary>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Add(MeetRoomInfo meetRoom)
        {
            try
            {
                // The name checks run before the trial limit and the insert, so an empty,
                // whitespace-only or over-long name never reaches the database. A 50-character
                // name is accepted and a 51-character one is rejected.
                if (string.IsNullOrWhiteSpace(meetRoom.Name))
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameIsEmpty);
                }

                if (meetRoom.Name.Length > 50)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameLength);
                }
                // In the trial version the room count is checked first. With 99 rooms the insert
                // proceeds; with 100 or more it is refused with the TrialVer_MAXData_INFO text,
                // filled with the label and 100.
                if (Configuration.Instance.isTrialVer)
                {
                    if (new MeetRoomManagerDAL().SelectMeetRoomTotal() >= 100)
                    {
                        throw new BusinessException(string.Format(UILang.Base.TrialVer_MAXData_INFO, "会议室", 100));
                    }
                }
                int meetRoomId = new MeetRoomManagerDAL().Add(meetRoom);

                // The DAL signals a name clash by returning -1 instead of an id; any other value
                // is taken as the new room id.
                if (meetRoomId == -1)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameExists);
                }
                #region 发送消息
                // The message is tied to the room through SourceType MeetRoom with the room id as
                // SourceTypeID. Edit later passes the same pair to MessageManager.Remove.
                CrmImMessageInfo message = new CrmImMessageInfo
                {
                    MsgType = MessageType.System,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.MeetRoom,
                    SourceTypeID = meetRoomId.ToString()
                };
                StringBuilder tempMessageContent;
                // The two ifs nest, so a message is built and sent only when PrincipalTypeID is
                // non-empty and differs from CreateTypeId. A room with no principal, or whose
                // creator is the principal, sends nothing.
                if (!string.IsNullOrEmpty(meetRoom.PrincipalTypeID))
                if (meetRoom.PrincipalTypeID != meetRoom.CreateTypeId)
                {
                    tempMessageContent = new StringBuilder(512);
                    tempMessageContent.Append("系统消息：系统中新建了一个会议室 ：");
                    tempMessageContent.Append(meetRoom.Name);
                    tempMessageContent.Append("指定你为会议室负责人。");
                    // The RESLINK token embeds the room id and the numeric
                    // CrmBizObjectType.MeetRoom code, separated by "|".
                    tempMessageContent.Append("『[RESLINK:查看详情|" + meetRoomId.ToString() + "|" + (int)ZalvoLio.Model.CrmBizObjectType.MeetRoom + "]』");
                    message.Content = tempMessageContent.ToString();
                    // The principal is the only recipient, passed as a one-element list.
                    new ZalvoLio.BLL.MessageManager().SendWithoutException(message, new List<string>() { meetRoom.PrincipalTypeID }, false, false);
                }
                #endregion
                return meetRoomId;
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
        /// 修改会议室
        /// </summary>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Edit(MeetRoomInfo meetRoom)
        {
            try
            {
                // Same name rules as Add. There is no trial-version count check here, because
                // editing does not add a room.
                if (string.IsNullOrWhiteSpace(meetRoom.Name))
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameIsEmpty);
                }

                if (meetRoom.Name.Length > 50)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameLength);
                }

                // The value returned by Update is used as the room id from here on, and -1 is read
                // as a name clash.
                int meetRoomId = new MeetRoomManagerDAL().Update(meetRoom);

                if (meetRoomId == -1)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNameExists);
                }
                #region 发送消息
                ZalvoLio.BLL.MessageManager cmm = new ZalvoLio.BLL.MessageManager();
                // Remove is called with the same source type and room id that Add's message used,
                // and it runs before any new message is built, whether or not one is sent
                // afterwards.
                cmm.Remove(ZalvoLio.Model.MessageSourceType.MeetRoom, meetRoomId.ToString());
                ZalvoLio.Model.CrmImMessageInfo message = new ZalvoLio.Model.CrmImMessageInfo
                {
                    MsgType = MessageType.System,
                    SenderName = "管理员",
                    SenderTypeID = ConstDefined.AdminTypeID,
                    BeginSendTime = DateTime.Now,
                    IsRead = false,
                    SourceType = MessageSourceType.MeetRoom,
                    SourceTypeID = meetRoomId.ToString()
                };
                StringBuilder tempMessageContent;
                // Same nesting as in Add: only a non-empty principal that differs from
                // CreateTypeId receives the message, which is built with the same text as Add's.
                if (!string.IsNullOrEmpty(meetRoom.PrincipalTypeID))
                if (meetRoom.PrincipalTypeID != meetRoom.CreateTypeId)
                {
                    tempMessageContent = new StringBuilder(512);
                    tempMessageContent.Append("系统消息：系统中新建了一个会议室 ：");
                    tempMessageContent.Append(meetRoom.Name);
                    tempMessageContent.Append("指定你为会议室负责人。");
                    tempMessageContent.Append("『[RESLINK:查看详情|" + meetRoomId.ToString() + "|" + (int)ZalvoLio.Model.CrmBizObjectType.MeetRoom + "]』");
                    message.Content = tempMessageContent.ToString();
                    cmm.SendWithoutException(message, new List<string>() { meetRoom.PrincipalTypeID }, false, false);
                }
                #endregion
                return meetRoomId;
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
        /// 删除会议室
        /// </summary>
        /// <param name="id"></param>
        public void Remove(int id)
        {
            try
            {
                // Delete returns a count, and anything below 1, for example 0, is reported as a
                // BusinessException with the Meet_MeetRoomNotDelete text.
                int tempReturnValue = new MeetRoomManagerDAL().Delete(id);

                if (tempReturnValue < 1)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomNotDelete);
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
        /// 获取会议室集合
        /// </summary>
        /// <returns></returns>
        public List<MeetRoomInfo> GetList()
        {
            // An empty state list is passed on unchanged, so the DAL's handling of an empty list
            // decides which rooms come back.
            return this.GetList(new List<MeetRoomStateType>());
        }

        /// <summary>
        /// 获取会议室集合
        /// </summary>
        /// <returns></returns>
        public List<MeetRoomInfo> GetList(List<MeetRoomStateType> statelst)
        {
            try
            {
                // The DAL takes integer codes, so each enum value is cast. A null statelst makes
                // the foreach throw inside the try, and the error surfaces as ProgramException.
                List<int> tempStateLst = new List<int>();
                foreach (var state in statelst)
                {
                    tempStateLst.Add((int)state);
                }

                List<MeetRoomInfo> tempMeetRooms = new List<MeetRoomInfo>();
                // Table 0 holds the rooms and table 1 the facilities; both are indexed directly.
                DataSet tempDataSet = new MeetRoomManagerDAL().Select(tempStateLst);
                DataTable meetroomtable = tempDataSet.Tables[0];
                DataTable meetfacilitytable = tempDataSet.Tables[1];
                if (meetroomtable != null && meetroomtable.Rows.Count > 0)
                {
                    foreach (DataRow dr in meetroomtable.Rows)
                    {
                        MeetRoomInfo tempMeet = new MeetRoomInfo(dr);
                        if (meetfacilitytable != null && meetfacilitytable.Rows.Count > 0)
                        {
                            // Facility rows are matched to the room with a DataTable.Select filter
                            // on meetRoomID; for example, room Id 7 gives "meetRoomID=7". The Id
                            // is inserted as text, so it must be a plain number for the expression
                            // to parse.
                            DataRow[] dr_facility = meetfacilitytable.Select("meetRoomID=" + dr["Id"].ToString());
                            if (dr_facility.Length > 0)
                            {
                                List<EnumItemInfo> templst = new List<EnumItemInfo>();
                                foreach (DataRow facilityRow in dr_facility)
                                {
                                    // Rows with a blank Name are skipped, and ID and Name are
                                    // trimmed. A room with matching rows gets a list, which may be
                                    // empty after skipping, while a room with none keeps a null
                                    // FacilityList.
                                    if (!string.IsNullOrWhiteSpace(facilityRow["Name"].ToString()))
                                    {
                                        templst.Add(new EnumItemInfo { ID = facilityRow["ID"].ToString().Trim(), Name = facilityRow["Name"].ToString().Trim() });
                                    }
                                }
                                tempMeet.FacilityList = templst;
                            }
                        }
                        tempMeetRooms.Add(tempMeet);
                    }
                }
                return tempMeetRooms;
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
        /// 获取会议室信息详情
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public MeetRoomInfo GetDetail(int Id)
        {
            try
            {
                DataSet tempDataSet = new MeetRoomManagerDAL().Select(Id);
                DataTable dt = tempDataSet.Tables[0];
                // A missing room raises a BusinessException before table 1 is touched, so the
                // later null and count checks on dt always pass.
                if (dt.Rows.Count == 0)
                {
                    throw new BusinessException(UILang.OA.Meet_MeetRoomExists);
                }
                DataTable dtf = tempDataSet.Tables[1];
                MeetRoomInfo tempMeetRoom = null;
                List<EnumItemInfo> tempFacilitylst = new List<EnumItemInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    tempMeetRoom = new MeetRoomInfo(dt.Rows[0]);
                    if (dtf != null && dtf.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtf.Rows)
                        {
                            // Unlike GetList, facility IDs here come from the FacilityID column
                            // and are not trimmed, and every row is kept even when its Name is
                            // blank.
                            tempFacilitylst.Add(new EnumItemInfo { ID = dr["FacilityID"].ToString(), Name = dr["Name"].ToString() });
                        }
                    }
                    // FacilityList is always assigned here, as an empty list when the room has no
                    // facilities.
                    tempMeetRoom.FacilityList = tempFacilitylst;
                }

                return tempMeetRoom;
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
        /// 修改会议室状态
        /// </summary>
        /// <param name="state"></param>
        public void EditState(MeetRoomStateType state, int Id)
        {
            try
            {
                // The arguments are passed in the opposite order from this method's parameters, id
                // first and then state, and the DAL's result is not checked.
                new MeetRoomManagerDAL().UpdateState(Id, state);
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
        /// 用途分析
        /// </summary>
        /// <param name="meetroomId">会议室Id</param>
        /// <param name="date">日期</param>
        /// <param name="employeeTypeId">用户</param>
        /// <returns></returns>
        public List<MeetInfo> GetUseAnalysisList(int meetroomId, DateTime date, string employeeTypeId)
        {
            try
            {
                // Each row becomes a MeetInfo through its DataRow constructor. A null or empty
                // table yields an empty list, never null.
                DataTable dt = new MeetRoomManagerDAL().SelectMeet(meetroomId, date, employeeTypeId);
                List<MeetInfo> templst = new List<MeetInfo>();
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        templst.Add(new MeetInfo(dr));
                    }
                }
                return templst;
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
        /// 判断会议室是否可用
        /// </summary>
        /// <param name="id">会议室ID</param>
        /// <param name="time1">开始时间</param>
        /// <param name="time2">结束时间</param>
        /// <returns></returns>
        public bool IsAvailable(int id, DateTime time1, DateTime time2, out string detailErrorMsg)
        {
            try
            {
                var dt = new MeetRoomManagerDAL().SelectMeetState(id, time1, time2);
                int state = 0;
                // Set to empty before any check, so the out parameter is assigned on every normal
                // return.
                detailErrorMsg = "";
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row's state is consulted. Non-numeric text makes
                    // Convert.ToInt32 throw, and the error surfaces as ProgramException.
                    state = System.Convert.ToInt32(dt.Rows[0]["state"].ToString());
                    if (state == 4) detailErrorMsg = "你选择的会议室不可使用，请重新选择会议室。";
                    else if (state == 3 || state == 2) detailErrorMsg = "你选择的会议室,在选择的时间范围存在会议，请重新选择会议室或者会议时间。";
                    // Only state 1 returns true. State 4, and states 2 or 3, each set their own
                    // message and return false. Any other state returns false with an empty
                    // message, as does a null or empty table; for example, state 5 gives false and
                    // "".
                    return state == 1;
                }
                return false;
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

    }
}
