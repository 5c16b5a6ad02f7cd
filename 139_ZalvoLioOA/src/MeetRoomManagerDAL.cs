/*
 * Reads and writes meeting-room records through the DbInstance inherited from CrmDalBase. Add and
 * Update call stored procedures that take the room's facility IDs as one comma-joined string and
 * read a result back from an output parameter; the other methods send inline SQL. Both Select
 * overloads return a DataSet whose first table holds rooms and whose second holds room-facility
 * links, with each room's state computed at query time by dbo.fun_getMeetRoomStatus. Every method
 * uses the same error path: CrmCustomException passes through unchanged, and any other failure is
 * logged and rethrown as a ProgramException.
 */
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Linq;
using System.Collections.Generic;


namespace ZalvoLio.OA
{
   
    /// <summary>
    /// Declares no fields. Each method builds and disposes its own command in a using block, so no
    /// command outlives a call.
    /// </summary>
    internal class MeetRoomManagerDAL:CrmDalBase
    {
        /// <summary>
        /// 新建
        /// </summary>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Add(MeetRoomInfo meetRoom)
        {
            // Error handling is the same in every method: CrmCustomException is rethrown as is. A
            // DbException is logged with the data-access message and any other exception with the
            // unknown-error message, and both are rethrown as ProgramException(message, null, -1).
            try
            {
                // Builds the facility ID list before the command. A null FacilityList throws here,
                // and the generic catch below turns that into a ProgramException.
                var lst=new List<string>();
                foreach(var item in meetRoom.FacilityList)
                {
                    lst.Add(item.ID);
                }
                 int rtnVal = 0;
                 using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MeetRoomAdd"))
                    {
                                DbInstance.AddInParameter(cmd, "@name", DbType.String, meetRoom.Name);
                                DbInstance.AddInParameter(cmd, "@maxNumber", DbType.Int32, meetRoom.MaxNumber);
                                DbInstance.AddInParameter(cmd, "@location", DbType.String, meetRoom.Location);
                                DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meetRoom.PrincipalTypeID);
                                DbInstance.AddInParameter(cmd, "@phone", DbType.String, meetRoom.Phone);
                                DbInstance.AddInParameter(cmd, "@Remark", DbType.String, meetRoom.Remark);
                                DbInstance.AddInParameter(cmd, "@state", DbType.Int32, (int)meetRoom.State);
                                DbInstance.AddInParameter(cmd, "@createTypeId", DbType.String, meetRoom.CreateTypeId);
                                // The facility IDs reach the procedure as one string; for IDs "3"
                                // and "7" the value is "3,7". An empty FacilityList sends an empty
                                // string.
                                DbInstance.AddInParameter(cmd, "@facitily", DbType.String,string.Join(",",lst));
                                // The procedure reports its result through this 4-byte Int32
                                // output, which is read only after ExecuteNonQuery has run.
                                DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, 4);
                                DbInstance.ExecuteNonQuery(cmd);
                                // If the procedure leaves the output as DBNull, Convert.ToInt32
                                // throws InvalidCastException, which the generic catch wraps in a
                                // ProgramException.
                                rtnVal = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                        }
                        return rtnVal;
             }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 会议室数量
        /// </summary>
        /// <returns></returns>
        public int SelectMeetRoomTotal()
        {
              try
            {
                // count(ID) counts every room row with a non-null ID, whatever its stored or
                // computed state.
                string sql = @"select count(ID) from CRM_MeetRoom";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(command));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Update(MeetRoomInfo meetRoom)
        {
            try
            {
                  // Same facility-ID flattening as in Add: a null FacilityList ends up as a
                  // ProgramException, and an empty one becomes an empty string.
                  var lst=new List<string>();
                foreach(var item in meetRoom.FacilityList)
                {
                    lst.Add(item.ID);
                }

                 int rtnVal = 0;
                 using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MeetRoomEdit"))
                    {
                                // Matches Add's parameter set, plus @Id to pick the row that
                                // spMCRM_MeetRoomEdit changes; the room's ID must be set on
                                // meetRoom before calling.
                                DbInstance.AddInParameter(cmd, "@Id", DbType.Int32, meetRoom.Id);
                                DbInstance.AddInParameter(cmd, "@name", DbType.String, meetRoom.Name);
                                DbInstance.AddInParameter(cmd, "@maxNumber", DbType.Int32, meetRoom.MaxNumber);
                                DbInstance.AddInParameter(cmd, "@location", DbType.String, meetRoom.Location);
                                DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meetRoom.PrincipalTypeID);
                                DbInstance.AddInParameter(cmd, "@phone", DbType.String, meetRoom.Phone);
                                DbInstance.AddInParameter(cmd, "@Remark", DbType.String, meetRoom.Remark);
                                DbInstance.AddInParameter(cmd, "@state", DbType.Int32, (int)meetRoom.State);
                                DbInstance.AddInParameter(cmd, "@createTypeId", DbType.String, meetRoom.CreateTypeId);
                                DbInstance.AddInParameter(cmd, "@facitily", DbType.String,string.Join(",",lst));
                                DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, 4);
                                DbInstance.ExecuteNonQuery(cmd);
                                rtnVal = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                        }
                        return rtnVal;
             }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int Delete(int id)
        {
              try
            {
                // All three deletes run only when no row in crm_meet still refers to this room. A
                // room with meetings, even cancelled ones, is left untouched along with its
                // messages. Message rows are removed first, matched on the room ID and the
                // meeting-room source type.
                string sql = @"if( not exists(select 1 from  crm_meet where MeetRoomId =@id))
                                    begin
                                        Delete From Crm_Message where sourceTypeID=@id and Source=@source ;
                                        Delete From CRM_MessageNoRead where sourceTypeID=@id and Source=@source;
                                        Delete From Crm_MeetRoom where Id =@id
                                    end
                                    ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@Id", System.Data.DbType.Int32, id);
                    DbInstance.AddInParameter(command, "@objectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.MeetRoom));
                    DbInstance.AddInParameter(command, "@source", DbType.String, MessageSourceType.MeetRoom);
                    // Returns the affected-row count the provider reports for the batch; when the
                    // guard blocks the deletes, no rows are affected.
                    return DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 会议室列表信息查询
        /// </summary>
        /// <param name="lst">会议室状态数据列表</param>
        /// <returns>会议室表数据集/会议设施对应表数据集</returns>
        public DataSet Select(List<int> lst)
        {
              try
            {
                // With an empty list no filter is added and every room is returned. For a list {1,
                // 3} the clause becomes "where state in(1,3);". Its semicolon ends the first query
                // before the facility query. A null list throws and comes back as a
                // ProgramException.
                string where=string.Empty;
                if(lst.Count>0)
                {
                   where=string.Format("where state in({0});",string.Join<int>(",",lst));
                }
                  
                // The room query is wrapped in the derived table tb so that the state filter
                // applies to the computed state column, which the function evaluates at getdate()
                // with a null end time, not to a stored column.
                string sql = @"select * from(
                                   select 
                                    a.ID,
                                    a.Name,
                                    a.MaxNumber,
                                    a.PrincipalTypeID,
                                    a.phone,
                                    a.remark,
                                    a.CreateDate,
                                    a.Location,
                                    a.CreateTypeId,
                                    dbo.fun_getMeetRoomStatus(a.Id,getdate(),null) as 'state',
                                    b.name as PrincipalName 
                                from 
                                    Crm_meetRoom a 
                                    left join crm_employee b on a.PrincipalTypeID = b.typeId  )
                                    as tb
                                " + where + @"
                                                

                                select 
                                    a.*,
                                    b.Name 
                                from 
                                    CRM_MeetRoomCoFacility a 
                                    left join CRM_MeetRoomFacility b on a.FacilityID=b.Id
                ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The second query is not filtered by state, so it returns facility links for
                    // all rooms. Callers must match its rows to rooms in the first table by room
                    // ID.
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 会议室信息查询
        /// </summary>
        /// <param name="id">会议室id</param>
        /// <returns>会议室表数据集/会议设施对应表数据集</returns>
        public DataSet Select(int id)
        {
              try
            {
                // Same two-result-set shape as the list overload, but both queries are limited to
                // the one room through @id. A missing ID gives two empty tables rather than an
                // error.
                string sql = @"select 
                                    a.ID,
                                    a.Name,
                                    a.MaxNumber,
                                    a.PrincipalTypeID,
                                    a.phone,
                                    a.remark,
                                    a.Location,
                                    a.CreateDate,
                                    a.CreateTypeId,
                                    b.name as PrincipalName,
                                    dbo.fun_getMeetRoomStatus(a.Id,getdate(),null) as 'state',
                                    b.name as PrincipalName 
                                from 
                                    Crm_meetRoom a 
                                    left join crm_employee b on a.PrincipalTypeID = b.typeId 
                                where 
                                    a.Id=@id;

                                select 
                                    a.*,
                                    b.name 
                                from 
                                    CRM_MeetRoomCoFacility a 
                                    left join CRM_MeetRoomFacility b on a.FacilityID=b.Id 
                                where 
                                    meetroomId=@id
                ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(command);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 修改状态
        /// </summary>
        /// <param name="id"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public int UpdateState(int id,MeetRoomStateType state)
        {
             try
            {
                // Writes the stored state column directly. The Select methods report the computed
                // state instead, so this value does not show up in their results.
                string sql = @"update Crm_meetRoom set state =@state where Id=@id";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@id", DbType.Int32,id);
                    DbInstance.AddInParameter(command, "@state", DbType.String, (int)state);
                    // Returns the number of rows updated: 1 when the ID exists and 0 otherwise.
                    return DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 会议室会议查询
        /// </summary>
        /// <param name="meetroomId">会议室ID</param>
        /// <param name="date">日期</param>
        /// <param name="employeeTypeId"></param>
        /// <returns>会议数据集</returns>
        public DataTable SelectMeet(int meetroomId, DateTime date,string employeeTypeId)
        {
            try
            {

                // Keeps meetings not cancelled whose span covers the given calendar day. DATEDIFF
                // by day must be ≤ 0 to StartTime and ≥ 0 to endTime. For date the 10th, a meeting
                // from the 9th to the 10th gives -1 and 0 and is included; one starting on the
                // 11th gives 1 and is dropped. Rows come back ordered by start time.
                string sql = @"
                             select * from crm_meet
                                      where 
                                           meetroomId=@meetroomId  and IsCancel=0 
                                           and (DATEDIFF(d,convert(varchar(10),@date,101),[StartTime]) <= 0  
                                           and DATEDIFF(d,convert(varchar(10),@date,101),[endTime]) >= 0  ) 
                                       order by starttime Asc
                             ";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@meetroomId", DbType.Int32, meetroomId);
                    DbInstance.AddInParameter(command, "@date", DbType.DateTime, date);
                    DbInstance.AddInParameter(command, "@employeeTypeId", DbType.String, employeeTypeId);

                    // ExecuteDataSet gives one table for this single query, so only Tables[0] is
                    // returned.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 会议室状态查询
        /// </summary>
        /// <param name="roomId"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public DataTable SelectMeetState(int roomId, DateTime startTime, DateTime endTime)
        {
             try
            {
                // Yields one row holding the function's state for this room and time range when
                // the room exists, and no rows when it does not. Callers must check the row count
                // before reading the first row.
                string sql = @"select  dbo.fun_getMeetRoomStatus(@meetId,@startTime,@endTime) as state from crm_meetRoom where Id=@meetId";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@meetId", DbType.Int32, roomId);
                    DbInstance.AddInParameter(command, "@startTime", DbType.DateTime, startTime);
                    DbInstance.AddInParameter(command, "@endTime", DbType.DateTime, endTime);
                 
                    // The time range is passed through unchanged. Any checks on startTime and
                    // endTime are left to the caller and the database function.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
    }
}
