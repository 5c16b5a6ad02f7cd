/*
 * Holds one meeting booking as read from a database row, plus a paged filter used when listing
 * meetings. The row constructor copies each column through a field reader. It then derives the
 * meeting's execution state from the cancel flag and from the start and end times compared with
 * the current clock, and looks up a display name for that state. MeetFilter only carries criteria;
 * nothing in this file applies them.
 */
using System.Collections.Generic;
using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 会议信息
    /// </summary>
    public class MeetInfo
    {
        public int? Id { get; set; }

        /// <summary>
        /// 会议主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 会议室Id
        /// </summary>
        public int? MeetRoomId { get; set; }

        /// <summary>
        /// 会议室名称
        /// </summary>
        public string MeetRoomName { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 会议主持人
        /// </summary>
        public string PrincipalTypeID { get; set; }
        /// <summary>
        /// 会议主持人名称
        /// </summary>
        public string PrincipalName { get; set; }

        /// <summary>
        /// 会议主持人联系方式
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// 申请人
        /// </summary>
        public string CreateName { get; set; }

        public string CreateTypeID { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 是否取消了
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        public string CancelRemark { get; set; }

        /// <summary>
        /// Not filled by the row constructor, so it stays null unless a caller sets it.
        /// </summary>
        public List<ListItem> Members { get; set; }

        /// <summary>
        /// 备注(包括申请原因跟备注)
        /// </summary>
        public string Remark { get; set; }

        /// <summary>
        /// 提醒开关
        /// </summary>
        public bool RemindEnable { get; set; }
        /// <summary>
        /// 离线发送短信
        /// </summary>
        public bool OfflineSendSms { get; set; }
        /// <summary>
        /// 提醒间隔(分钟)
        /// </summary>
        public int? RemindInterval { get; set; }

        /// <summary>
        /// 会议的执行状态
        /// </summary>
        public MeetExecuteStateType MeetExecuteState { get; set; }

        /// <summary>
        /// 会议的执行状态名称
        /// </summary>
        public string MeetExecuteStateName { get; set; }


        /// <summary>
        /// 无参数构造
        /// </summary>
        public MeetInfo() { }

        /// <summary>
        /// 构造器
        /// </summary>
        /// <param name="row"></param>
        public MeetInfo(DataRow row)
        {
            // A null row leaves every property at its default: null values, false flags, and
            // MeetExecuteState at the enum's default value with no display name.
            if(row !=null)
            {
                // The typed reads return nullable ints, dates and bools; the bool reads are folded
                // to false further down.
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.Id = reader.ReadInt("Id");
                 Subject = reader.ReadString("Subject");
                  MeetRoomId = reader.ReadInt("MeetRoomId");
                  MeetRoomName = reader.ReadString("MeetRoomName");
                  StartTime = reader.ReadDateTime("StartTime");
                  EndTime = reader.ReadDateTime("EndTime");
                  PrincipalTypeID = reader.ReadString("PrincipalTypeID");
                  PrincipalName = reader.ReadString("PrincipalName");
                  Phone = reader.ReadString("Phone");
                  CreateName = reader.ReadString("CreateName");
                  CreateTypeID = reader.ReadString("CreateTypeID");
                  CreateDate = reader.ReadDateTime("CreateDate");
                  Remark = reader.ReadString("Remark");
                  // A null IsCancel counts as not cancelled, which sends the row into the
                  // time-based branch below.
                  IsCancel = reader.ReadBool("IsCancel") ?? false;
                  CancelRemark = reader.ReadString("CancelRemark");

                  // Cancellation takes precedence over the times: a cancelled meeting reports
                  // Cancel even when its time window is current.
                  if (IsCancel)
                  {
                      MeetExecuteState = MeetExecuteStateType.Cancel;
                  }
                  else if (this.StartTime != null && this.EndTime != null)
                  {
                      // The state is a snapshot of the local clock at construction and is not
                      // refreshed later. Example with StartTime 09:00 and EndTime 10:00: at 08:59
                      // it is NotStart; at 09:30, and also at exactly 10:00, it is Runing because
                      // both bounds are inclusive; at 10:01 it is Finish.
                      var now = DateTime.Now;
                      if (now < this.StartTime.Value)                      
                          MeetExecuteState = MeetExecuteStateType.NotStart;
                      else if (now >= this.StartTime.Value && now <= this.EndTime.Value)
                          MeetExecuteState = MeetExecuteStateType.Runing;
                      else
                          MeetExecuteState = MeetExecuteStateType.Finish;
                  }
                  else
                  {
                      // If either time is missing, the window cannot be judged, so the state is
                      // Unknow.
                      MeetExecuteState = MeetExecuteStateType.Unknow;
                  }

                  // The name is looked up only after the state is fixed, so it matches whichever
                  // branch was taken above.
                  MeetExecuteStateName = EnumNameConvert.GetNamedEnumItemDisplayName(MeetExecuteState);

                  RemindEnable = reader.ReadBool("RemindEnable") ?? false;
                  OfflineSendSms = reader.ReadBool("OfflineSendSms") ?? false;
                  RemindInterval = reader.ReadInt("RemindInterval");

            }
        }
    }

    /// <summary>
    /// 会议过滤条件
    /// </summary>
    public class MeetFilter : Model.FilterBaseWithPager
    {
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public string PrincipalTypeID { get; set; }
        /// <summary>
        /// Non-nullable, so an unset room criterion is 0 rather than null.
        /// </summary>
        public int MeetRoomId { get; set; }
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// Nullable, so a filter can carry no state criterion at all.
        /// </summary>
        public MeetExecuteStateType? MeetExecuteState { get; set; }
    }
}
