/*
 * Reads and writes meeting rooms and their facility links in the database through the base class's
 * DbInstance. Add and Update send a MeetRoomInfo to stored procedures, with the facility IDs
 * flattened into one comma-separated string. The other methods run inline SQL. Both queries that
 * return rooms work out state with dbo.fun_getMeetRoomStatus, and each also returns a second
 * result set of facility rows. Every method handles errors the same way: CrmCustomException passes
 * through unchanged, and any other exception is logged and rethrown as ProgramException carrying
 * the original message and -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;


namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// Has no access modifier, so it is internal to this assembly. All database access goes through
    /// DbInstance, which it inherits from CrmDalBase.
    /// </summary>
    class MeetRoomManagerDAL : CrmDalBase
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
                // Only the ID of each facility item is sent. A null FacilityList throws here
                // inside the try and reaches the caller as a ProgramException.
                List<string> facilityIds = new List<string>();
                foreach (EnumItemInfo<EnumType> item in meetRoom.FacilityList)
                {
                    facilityIds.Add(item.ID);
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MeetRoomAdd"))
                {

                    //设置过程的参数
                    DbInstance.AddInParameter(cmd, "@name", DbType.String, meetRoom.Name);
                    DbInstance.AddInParameter(cmd, "@maxNumber", DbType.Int32, meetRoom.MaxNumber);
                    DbInstance.AddInParameter(cmd, "@location", DbType.String, meetRoom.Location);
                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meetRoom.PrincipalTypeID);
                    DbInstance.AddInParameter(cmd, "@phone", DbType.String, meetRoom.Phone);
                    DbInstance.AddInParameter(cmd, "@Remark", DbType.String, meetRoom.Remark);
                    DbInstance.AddInParameter(cmd, "@state", DbType.Int32, (int)meetRoom.State);
                    DbInstance.AddInParameter(cmd, "@createTypeId", DbType.String, meetRoom.CreateTypeId);
                    // The IDs are joined with commas, so two facilities with IDs 3 and 7 become
                    // "3,7", and an empty list sends an empty string. The parameter name is
                    // spelled "@facitily" to match what this call passes.
                    DbInstance.AddInParameter(cmd, "@facitily", DbType.String, string.Join(",", facilityIds));
                    // Output parameter of size 4 for a 32-bit integer. The procedure decides its
                    // meaning.
                    DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, 4);

                    //执行过程返回结果
                    DbInstance.ExecuteNonQuery(cmd);

                    // Read only after ExecuteNonQuery, because the output value is not filled
                    // until the procedure has run.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown first and unchanged, so the general Exception
                // handler below does not wrap them.
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                // Database errors are logged with the data-access message and then replaced by a
                // ProgramException. Only exc.Message is passed on, and the original exception is
                // not attached.
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询，会议室总数
        /// </summary>
        /// <returns></returns>
        public int SelectMeetRoomTotal()
        {
            try
            {
                // Counts every room row regardless of state. A row with a null ID is not counted.
                string sqlText = @"select count(ID) from CRM_MeetRoom";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改会议室
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="meetRoom"></param>
        /// <returns></returns>
        public int Update(string userTypeId,MeetRoomInfo meetRoom)
        {
            try
            {
                List<string> facilityIds = new List<string>();
                foreach (EnumItemInfo<EnumType> item in meetRoom.FacilityList)
                {
                    facilityIds.Add(item.ID);
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MeetRoomEdit"))
                {

                    //设置过程的参数
                    DbInstance.AddInParameter(cmd, "@Id", DbType.Int32, meetRoom.Id);
                    DbInstance.AddInParameter(cmd, "@name", DbType.String, meetRoom.Name);
                    DbInstance.AddInParameter(cmd, "@maxNumber", DbType.Int32, meetRoom.MaxNumber);
                    DbInstance.AddInParameter(cmd, "@location", DbType.String, meetRoom.Location);
                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meetRoom.PrincipalTypeID);
                    DbInstance.AddInParameter(cmd, "@phone", DbType.String, meetRoom.Phone);
                    DbInstance.AddInParameter(cmd, "@Remark", DbType.String, meetRoom.Remark);
                    DbInstance.AddInParameter(cmd, "@state", DbType.Int32, (int)meetRoom.State);
                    DbInstance.AddInParameter(cmd, "@createTypeId", DbType.String, meetRoom.CreateTypeId);
                    DbInstance.AddInParameter(cmd, "@facitily", DbType.String, string.Join(",", facilityIds));
                    DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, 4);
                    // Unlike Add, this call also sends the ID of the room being edited and the
                    // editing user's type ID. CreateTypeId is still passed from the MeetRoomInfo.
                    DbInstance.AddInParameter(cmd, "@EditorTypeId", DbType.String, userTypeId);

                    //执行过程返回结果
                    DbInstance.ExecuteNonQuery(cmd);

                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }


        /// <summary>
        /// 删除会议室
        /// </summary>
        /// <param name="id"></param>
        public int Delete(int id)
        {
            try
            {
                // The whole batch runs only when no meeting in crm_meet points at this room. If
                // one does, nothing is deleted. Otherwise the room's messages and unread-message
                // records are removed first, then the room row itself. The value returned by
                // ExecuteNonQuery counts rows across these statements, so it can be more than one.
                string sqlText = @"if( not exists(select 1 from  crm_meet where MeetRoomId =@id))
                                    begin
                                        Delete From Crm_Message where sourceTypeID=@Id and Source=@source ;
                                        Delete From CRM_MessageNoRead where sourceTypeID=@Id and Source=@source;
                                        Delete From Crm_MeetRoom where Id =@Id
                                    end
                                    ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {

                    //设置参数
                    DbInstance.AddInParameter(cmd, "@Id", DbType.String, id.ToString());
                    // Limits the message deletes to messages whose source is the meeting-room
                    // type, so other records that share this ID are left alone.
                    DbInstance.AddInParameter(cmd, "@source", DbType.String, MessageSourceType.CRM_MEETROOM_SOURCE_TYPE.ToString());
                    //执行并返回结果
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询会议室
        /// </summary>
        /// <returns></returns>
        public DataSet Select(List<int> lst,string keywords)
        {
            try
            {
                // "1=1" lets each optional filter be appended with a leading "and". With lst {1,2}
                // and keywords "A", the clause becomes " where 1=1 and state in(1,2)  and Name
                // like '%'+@keywords+'%' ".
                string whereString = " where 1=1 ";
                if (lst.Count>0)
                {
                    // Only integers are formatted into the SQL text here. An empty list adds no
                    // state filter, while a null list throws and surfaces as a ProgramException.
                    whereString += string.Format("and state in({0}) ",string.Join<int>(",",lst));
                }
                if (!string.IsNullOrWhiteSpace(keywords))
                {
                    // The keyword goes in through a parameter rather than being spliced into the
                    // string. Blank or whitespace keywords skip the name filter.
                    whereString += " and Name like '%'+@keywords+'%' ";
                }
                // The filters apply to the outer derived table, so "state" means the status
                // computed by fun_getMeetRoomStatus at the current time, not the stored column.
                // The second statement returns facility links for every room with no filter, so
                // callers must match them to rooms by room ID themselves.
                string sqlText =@"select * from(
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
                                " + whereString + @"
                                                

                                select 
                                    a.*,
                                    b.Name 
                                from 
                                    CRM_MeetRoomCoFacility a 
                                    left join CRM_MeetRoomFacility b on a.FacilityID=b.Id
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {

                    // The parameter is always added, even when the keyword filter is absent and
                    // the SQL does not reference it.
                    DbInstance.AddInParameter(cmd, "keywords", DbType.String, keywords);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <returns></returns>
        public DataSet Select(int id)
        {
            try
            {
                // Returns two tables for one room: table 0 is the room with its principal, creator
                // and editor names, and table 1 holds its facility links with each facility's
                // name. Only this query supplies the CreateName, EditorName and ModifyDate columns
                // that the MeetRoomInfo row constructor reads. An unknown ID gives two empty
                // tables.
                string sqlText = @"select 
                                    a.ID,
                                    a.Name,
                                    a.MaxNumber,
                                    a.PrincipalTypeID,
                                    a.phone,
                                    a.remark,
                                    a.Location,
                                    a.CreateDate,a.ModifyDate,
                                    a.EditorTypeID,ed.Name as EditorName,
                                    a.CreateTypeId,d.name as CreateName,
                                    b.name as PrincipalName,
                                    dbo.fun_getMeetRoomStatus(a.Id,getdate(),null) as 'state'
                                from 
                                    Crm_meetRoom a 
                                    left join crm_employee b on a.PrincipalTypeID = b.typeId 
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                    LEFT JOIN CRM_EMPLOYEE AS d ON a.CreateTypeId=d.TypeID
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
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {

                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改会議室狀態
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public int UpdateState(int id, MeetRoomStateType state)
        {
            try
            {
                // Writes the stored state column. The two room queries above report state through
                // fun_getMeetRoomStatus rather than reading this column directly. The returned
                // count is 0 when no room has the ID.
                string sqlText = @"update Crm_meetRoom set state =@state where Id=@id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {

                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    DbInstance.AddInParameter(cmd, "@state", DbType.String, (int)state);
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询日程表
        /// </summary>
        /// <param name="meetroomId"></param>
        /// <param name="date"></param>
        /// <returns></returns>
        public DataTable SelectMeet(int meetroomId,DateTime date,string employeeTypeId)
        {
            try
            {
                // Selects this room's meetings that are not cancelled and whose span covers the
                // given day. Converting @date with style 101 drops the time of day. A start on or
                // before that day gives DATEDIFF(StartTime) <= 0, and an end on or after it gives
                // DATEDIFF(endTime) >= 0. So a meeting running from the previous day into the
                // given day is included, and the results are ordered by start time.
                string sqlText=@"
                             select * from crm_meet
                                      where 
                                           meetroomId=@meetroomId  and IsCancel=0 
                                           and (DATEDIFF(d,convert(varchar(10),@date,101),[StartTime]) <= 0  
                                           and DATEDIFF(d,convert(varchar(10),@date,101),[endTime]) >= 0  ) 
                                       order by starttime Asc
                             ";
                using (DbCommand cmd=DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(cmd, "@meetroomId", DbType.Int32, meetroomId);
                    DbInstance.AddInParameter(cmd, "@date", DbType.DateTime, date);
                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, employeeTypeId);
                    // Only the first result table is returned, since the SQL yields a single
                    // result set.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }

        /// <summary>
        /// 检测会议室在某个时间段的状态
        /// </summary>
        /// <returns></returns>
        public DataTable SelectMeetState(int roomId,DateTime startTime,DateTime endTime)
        {
            try {
                // Asks fun_getMeetRoomStatus for the room's status over the given period. The
                // from/where against crm_meetRoom means an unknown room ID returns an empty table
                // instead of a row.
                string sqlText = @"select  dbo.fun_getMeetRoomStatus(@meetId,@startTime,@endTime) as state from crm_meetRoom where Id=@meetId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, roomId);
                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, startTime);
                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, endTime);
                    // Callers read the single "state" column from the first row, if there is one.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message, null, -1);
            }
        }
    }
}
