/*
 * Holds the meeting data model and its database access. MeetFilter carries search and paging
 * criteria into MeetManagerDAL.Select, which also writes the total row count back into the filter.
 * MeetInfo is built from a DataRow such as the one SelectMeetById returns, and derives an
 * execution state from the cancel flag, the start and end times and the current clock.
 * MeetManagerDAL uses stored procedures for add, edit, list and statistics, and inline
 * parameterized SQL for count, delete, member lookup, permission check and cancellation. Every DAL
 * method shares one error path: CrmCustomException passes through unchanged, and any other
 * exception is logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.PubBusiness.LogManage;
using ZalvoLio.PubBusiness.Message;
using Microsoft.Practices.EnterpriseLibrary.Data;


namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 会议过滤器，作为加载会议分页数据的筛选对象
    /// <remarks>
    /// 注：带分页功能的 Filter 类应该继承 FilterBaseWithPager 类
    /// </remarks>
    /// </summary>
    public class MeetFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 开始时间
        /// </summary>
        public DateTime? StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// 会议室责任人
        /// </summary>
        public string PrincipalTypeID { get; set; }

        /// <summary>
        /// 会议室Id
        /// </summary>
        public int MeetRoomId { get; set; }

        /// <summary>
        /// 当前用户ID
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 会议执行状态
        /// </summary>
        public MeetExecuteStateType? MeetExecuteState { get; set; }
      
    }

    #region 会议新增信息

    /// <summary>
    /// 会议新增信息
    /// </summary>
    public class MeetInfo
    {

        /// <summary>
        /// 会议ID
        /// </summary>
        public int? Id { get; set; }


        public string Subject { get; set; }


        /// <summary>
        /// Nullable, so an unset room reaches the stored procedures as a null parameter value
        /// rather than zero.
        /// </summary>
        public int? MeetRoomId { get; set; }



        /// <summary>
        /// Filled only by the DataRow constructor from the joined meeting room name; Add and Update
        /// never send it.
        /// </summary>
        public string MeetRoomName { get; set; }



        /// <summary>
        /// Together with EndTime this decides MeetExecuteState; if either is null the state is
        /// Unknow.
        /// </summary>
        public DateTime? StartTime { get; set; }

 

        public DateTime? EndTime { get; set; }


        /// <summary>
        /// Type id of the responsible employee, compared against the current user in SelectRight.
        /// </summary>
        public string PrincipalTypeID { get; set; }


        public string PrincipalName { get; set; }

        /// <summary>
        /// 创建人电话
        /// </summary>

        public string Phone { get; set; }



        /// <summary>
        /// Display name read from the row; the creator is written through CreateTypeID instead.
        /// </summary>
        public string CreateName { get; set; }


        public string CreateTypeID { get; set; }


        public DateTime? CreateDate { get; set; }


        /// <summary>
        /// When true, MeetExecuteState is Cancel whatever the times are; UpdateIsCancel is what
        /// sets it in the database.
        /// </summary>
        public bool IsCancel { get; set; }


        public string CancelRemark { get; set; }


        /// <summary>
        /// Never filled by the DataRow constructor, so callers must assign it before Add or Update,
        /// which loop over it and fail on null.
        /// </summary>
        public List<ListItem> Members { get; set; }


        public string Remark { get; set; }


        public bool RemindEnable { get; set; }


        public bool OfflineSendSms { get; set; }


        /// <summary>
        /// Nullable interval passed straight to the stored procedures; its unit is defined there.
        /// </summary>
        public int? RemindInterval { get; set; }


         /// <summary>
         /// Assigned only by the DataRow constructor, so an instance built with the parameterless
         /// constructor keeps the enum's default value.
         /// </summary>
         public MeetExecuteStateType MeetExecuteState { get; set; }


        /// <summary>
        /// Display text for MeetExecuteState, looked up once at construction and not refreshed if
        /// the state is changed later.
        /// </summary>
        public string MeetExecuteStateName { get; set; }

        /// <summary>
        /// 最后编辑人姓名
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// 最后编辑人TypeID
        /// </summary>
        public string EditorTypeID { get; set; }

        /// <summary>
        /// 最后编辑时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// Leaves every property at its default; used when a caller fills the fields itself, for
        /// example before Add.
        /// </summary>
        public MeetInfo()
        {
        }

        /// <summary>
        /// Maps one meeting row onto the properties and then works out the execution state from the
        /// values just read.
        /// </summary>
        public MeetInfo(DataRow row)
        {
            // A null row gives an object with all defaults, including a null Members list and the
            // default execution state.
            if (row == null) return;
            // All columns are read through the field reader, which returns nullable values for the
            // typed reads used below.
            ISqlDbFieldReader fieldReader = DbFieldReaderFactory.CreateReader(row);

            this.Id = fieldReader.ReadInt("Id");
            this.Subject = fieldReader.ReadString("Subject");
            this.MeetRoomId = fieldReader.ReadInt("MeetRoomId");
            this.MeetRoomName = fieldReader.ReadString("MeetRoomName");
            this.StartTime = fieldReader.ReadDateTime("StartTime");
            this.EndTime = fieldReader.ReadDateTime("EndTime");
            this.PrincipalTypeID = fieldReader.ReadString("PrincipalTypeID");
            this.PrincipalName = fieldReader.ReadString("PrincipalName");
            this.Phone = fieldReader.ReadString("Phone");
            this.CreateName = fieldReader.ReadString("CreateName");
            this.CreateTypeID = fieldReader.ReadString("CreateTypeID");
            this.CreateDate = fieldReader.ReadDateTime("CreateDate");
            this.Remark = fieldReader.ReadString("Remark");
            // A null IsCancel column is treated as not cancelled.
            this.IsCancel = fieldReader.ReadBool("IsCancel") ?? false; ;
            this.CancelRemark = fieldReader.ReadString("CancelRemark");
            this.EditorTypeID = fieldReader.ReadString("EditorTypeID");
            this.EditorName = fieldReader.ReadString("EditorName");
            this.ModifyDate = fieldReader.ReadDateTime("ModifyDate");
            // The state must be computed after IsCancel, StartTime and EndTime are read, because
            // it depends on all three.
            if (this.IsCancel)
            {
                this.MeetExecuteState = MeetExecuteStateType.Cancel;
            }
            else if (this.StartTime == null || this.EndTime == null)
            {
                // A meeting with a missing start or end time cannot be placed on the clock, so it
                // gets Unknow instead of a time-based state.
                this.MeetExecuteState = MeetExecuteStateType.Unknow;
            }
            else
            {
                // The clock is read once, so both comparisons below use the same instant; the
                // result is fixed at construction and goes stale as time passes.
                DateTime now = DateTime.Now;

                // Both bounds count as running: with start 09:00 and end 10:00, 08:59 gives
                // NotStart, both 09:00 and 10:00 give Runing, and 10:01 gives Finish.
                if (now < this.StartTime.Value)
                    this.MeetExecuteState = MeetExecuteStateType.NotStart;
                else if (now >= this.StartTime.Value && now <= this.EndTime.Value)
                    this.MeetExecuteState = MeetExecuteStateType.Runing;
                else
                    this.MeetExecuteState = MeetExecuteStateType.Finish;
            }
            // The display name is taken from the enum item so that it always matches the state
            // chosen above.
            this.MeetExecuteStateName = ZalvoLio.Common.Util.EnumNameConvert.GetNamedEnumItemDisplayName(this.MeetExecuteState);
            
            // Reminder flags default to false when their columns are null.
            this.RemindEnable = fieldReader.ReadBool("RemindEnable") ?? false;

            this.OfflineSendSms = fieldReader.ReadBool("OfflineSendSms") ?? false;

            this.RemindInterval = fieldReader.ReadInt("RemindInterval");
        }
    }
    #endregion


    #region 会议管理数据库操作
    /// <summary>
    ///会议管理数据库操作
    /// </summary>
    internal class MeetManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="meet"></param>
        /// <returns></returns>
        public int Add(MeetInfo meet)
        {
            try
            {
                // Collects member values as strings so they can be sent as a single comma-joined
                // parameter.
                List<string> members = new List<string>();

                // A null Members list throws here; the exception lands in the general catch and
                // comes back as a ProgramException.
                foreach (var item in meet.Members)
                {
                    members.Add(item.Value.ToString ());
                }

                // The stored procedure inserts the meeting and handles its members; the command is
                // disposed when the block ends.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_AddMeet"))
                {

                    DbInstance.AddInParameter(cmd, "@meetRoomId", DbType.Int32, meet.MeetRoomId);

                    DbInstance.AddInParameter(cmd, "@subject", DbType.String, meet.Subject);

                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, meet.StartTime);

                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, meet.EndTime);

                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meet.PrincipalTypeID);

                    DbInstance.AddInParameter(cmd, "@phone", DbType.String, meet.Phone);

                    DbInstance.AddInParameter(cmd, "@createTypeId", DbType.String, meet.CreateTypeID);

                    // Members such as "A01" and "B02" become "A01,B02"; an empty list sends an
                    // empty string.
                    DbInstance.AddInParameter(cmd, "@member", DbType.String, string.Join(",", members));

                    DbInstance.AddInParameter(cmd, "@remindEnable", DbType.Int32, meet.RemindEnable);

                    DbInstance.AddInParameter(cmd, "@RemindInterval", DbType.Int32, meet.RemindInterval);

                    DbInstance.AddInParameter(cmd, "@OfflineSendSms", DbType.Boolean, meet.OfflineSendSms);

                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, meet.Remark);

                    // The output parameter is filled by the stored procedure and can only be read
                    // after the command has run.
                    DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, sizeof(int));

                    this.DbInstance.ExecuteNonQuery(cmd);

                    // The method returns whatever integer the procedure placed in @returnvalue;
                    // its meaning is defined by the procedure.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown unchanged so their type and message reach the
                // caller without wrapping; this catch has to come before the general one.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception text, but the thrown
                // ProgramException carries only the message.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, including a null Members list, is logged as an unknown error
                // and wrapped the same way.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 查询记录数
        /// </summary>
        /// <returns></returns>
        public int SelectMeetTotal()
        {
            try
            {
                // Counts every meeting row with no filter, so cancelled and finished meetings are
                // included.
                string sqlString = "select count(ID) from CRM_Meet";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlString))
                {

                    // ExecuteScalar returns the single count value, which is converted to int.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 修改
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="meet"></param>
        /// <returns></returns>
        public int Update(string userTypeId,MeetInfo meet)
        {
            try
            {
                // Members are flattened exactly as in Add, and the procedure receives the whole
                // list again as one string.
                List<string> members = new List<string>();

                foreach (var item in meet.Members)
                {
                    members.Add(item.Value.ToString());
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EditMeet"))
                {
                    // Identifies the row to edit; a null Id is passed through as null.
                    DbInstance.AddInParameter(cmd, "@Id", DbType.Int32, meet.Id);
                    DbInstance.AddInParameter(cmd, "@meetRoomId", DbType.Int32, meet.MeetRoomId);
                    DbInstance.AddInParameter(cmd, "@subject", DbType.String, meet.Subject);

                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, meet.StartTime);

                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, meet.EndTime);

                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meet.PrincipalTypeID);

                    DbInstance.AddInParameter(cmd, "@phone", DbType.String, meet.Phone);

                    // Sends the full comma-joined member list, the same format Add uses.
                    DbInstance.AddInParameter(cmd, "@member", DbType.String, string.Join(",", members));

                    DbInstance.AddInParameter(cmd, "@remindEnable", DbType.Int32, meet.RemindEnable);

                    // The editor is taken from the userTypeId argument, not from the MeetInfo;
                    // CreateTypeID is not sent, so this call does not pass a creator.
                    DbInstance.AddInParameter(cmd, "@EditorTypeId", DbType.String, userTypeId);

                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, meet.Remark);

                    DbInstance.AddInParameter(cmd, "@RemindInterval", DbType.Int32, meet.RemindInterval);

                    DbInstance.AddInParameter(cmd, "@OfflineSendSms", DbType.Boolean, meet.OfflineSendSms);
                
                    DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, sizeof(int));

                    this.DbInstance.ExecuteNonQuery(cmd);

                    // Returns the procedure's output value in the same way as Add.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        } 

        #endregion

        #region 删除
        /// <summary>
        ///  删除
        /// </summary>
        /// <param name="id"></param>
        public void Delete(int id)
        {
            try
            {
                // One batch removes the meeting's messages, unread-message rows, the meeting row,
                // its members and its full-text index entry, in that order.
                string strSql = @"
                                Delete From Crm_Message where sourceTypeID=@CoObjectTypeID and Source=@source ;
                                Delete From CRM_MessageNoRead where sourceTypeID=@CoObjectTypeID and Source=@source;
                                Delete From Crm_Meet where id=@id;
                                Delete From CRM_MeetMember where MeetID=@id;
                                DELETE FROM dbo.CRM_FullIndexTables WHERE CobjectType=@CoObjectType AND CobjectId=@CoObjectTypeID
                            ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    // Messages are matched by the Meet source name together with the meeting id as
                    // a string.
                    DbInstance.AddInParameter(cmd, "@source", DbType.String, MessageSourceType.Meet.ToString());
                    // The index row is matched by the database string for the Meet object type.
                    DbInstance.AddInParameter(cmd, "@CoObjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Meet));
                    // The same string id serves both as the message sourceTypeID and as the index
                    // CobjectId.
                    DbInstance.AddInParameter(cmd, "@CoObjectTypeID", DbType.String, id.ToString());
                    // An id with no matching rows simply deletes nothing and raises no error.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        } 
        #endregion

        #region 查询
        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable Select(MeetFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MeetList"))
                {
                    // Blank or whitespace keywords are sent as an empty string; any other input
                    // first goes through StringExt.ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords));

                    // MeetRoomId is a non-nullable int, so an unset filter sends 0.
                    DbInstance.AddInParameter(cmd, "@meetRoomID", DbType.Int32, filter.MeetRoomId);

                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, filter.PrincipalTypeID);

                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, filter.StartTime);

                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, filter.EndTime);

                    DbInstance.AddInParameter(cmd, "@currentTypeId", DbType.String, filter.EmployeeTypeID);

                    DbInstance.AddInParameter(cmd, "@pageindex", DbType.Int32, filter.PageIndex);

                    DbInstance.AddInParameter(cmd, "@pagesize", DbType.Int32, filter.PageSize);

                    // Receives the total number of matching rows across all pages, not just the
                    // current page.
                    DbInstance.AddOutParameter(cmd, "@recordcount", DbType.Int32, sizeof(int));

                    // The state is sent as the lowercased enum name, so NotStart becomes
                    // "notstart"; a null state sends null.
                    DbInstance.AddInParameter(cmd, "@meetState", DbType.String, filter.MeetExecuteState.HasValue ? filter.MeetExecuteState.Value.ToString().ToLower() : null);

                    // Only the first result set is returned.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The record count is read after execution and written into the filter as a
                    // side effect, so callers read paging totals from the filter they passed in.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@recordcount"));
                      return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 会议统计列表

        /// <summary>
        /// 会议统计列表
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endtime"></param>
        /// <param name="meetRoomId"></param>
        /// <param name="employeeTypeId"></param>
        /// <returns></returns>
        public DataTable Select(DateTime startTime, DateTime endtime, int meetRoomId, string employeeTypeId)
        {
            try
            {
                // Statistics use fixed start and end times rather than a filter, and there is no
                // paging or count output.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_Meetstatistics"))
                {

                    DbInstance.AddInParameter(cmd, "@meetRoomID", DbType.Int32, meetRoomId);

                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, startTime);

                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, endtime);

                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, employeeTypeId);

                    // Returns the first result set of the statistics procedure unchanged.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 查询会议成员
        /// <summary>
        /// 查询会议成员
        /// </summary>
        /// <param name="meetId"></param>
        /// <returns></returns>
        public DataTable SelectMeetMember(int meetId)
        {
            try
            {
                // A left join keeps member rows whose employee record is missing; their Name comes
                // back null.
                string strSql = @"
                    select 
                        a.employeeTypeID,
                        b.Name 
                    from 
                        CRM_MeetMember a 
                        left join crm_employee b on a.employeeTypeId=b.typeId 
                    where 
                        a.MeetId=@meetId";

                // Returns one row per member row of the meeting, or an empty table when there are
                // none.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询会议
        /// <summary>
        /// 查询会议
        /// </summary>
        /// <param name="meetId"></param>
        /// <returns></returns>
        public DataTable SelectMeetById(int meetId)
        {
            try
            {
                // The aliases supply PrincipalName, the room name, createName and EditorName next
                // to every meeting column, which gives the DataRow constructor its name fields.
                string strSql = @"select 
                            a.*,
                            b.Name as PrincipalName ,
                            c.Name as meetroomName ,
                            e.Name as createName
                            ,ed.Name as EditorName
                        from 
                            CRM_Meet a 
                            left join crm_employee b on a.PrincipalTypeID=b.typeId  
                            left join crm_meetroom c on c.id=a.meetroomId  
                            left join crm_employee e on a.createtypeId=e.typeId
                            LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                        where 
                            a.Id=@meetId";

                // An unknown id returns an empty table rather than throwing, so callers must check
                // the row count before building a MeetInfo.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询登录人是否具有该会议的操作权限
        /// <summary>
        /// 查询登录人是否具有该会议的操作权限
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="meetId"></param>
        /// <returns></returns>
        public DataTable SelectRight(string employeeTypeId, int meetId)
        {
            try
            {
                // Matches when the user is the principal or creator, when the id equals the
                // literal '0000000000', or when the user is a member; UNION merges duplicates, so
                // the result has at most one row.
                string strSql = @"select 1 from crm_meet where (PrincipalTypeID=@employeeTypeId or @employeeTypeId='0000000000' or createtypeId=@employeeTypeId) and Id=@meetId
                                  union
                                  select 1 from CRM_MeetMember where EmployeeTypeID=@employeeTypeId and meetId=@meetId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);

                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, employeeTypeId);

                    // Access is expressed by rows, not a flag: an empty table means none of the
                    // conditions matched.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 会议取消修改Iscance状态

        /// <summary>
        /// 会议取消修改Iscance状态
        /// </summary>
        /// <param name="meetId"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public bool UpdateIsCancel(int meetId, string remark)
        {
            try
            {
                // Sets only the cancel flag and remark; times and members stay as they are, and
                // MeetInfo reports Cancel from then on.
                string strSql = @"update CRM_Meet Set IsCancel=1,CancelRemark=@remark where id=@meetId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);

                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, remark);

                    // Returns true when at least one row was updated, so an unknown id gives
                    // false, while cancelling an already cancelled meeting still gives true.
                    return DbInstance.ExecuteNonQuery(cmd) > 0;
                  }
            }
            catch (CrmCustomException)
            {
                // Error handling matches the other DAL methods: custom exceptions pass through,
                // and others are logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);

            }
            catch (Exception ex)
            {

                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion
    }
    #endregion
}
