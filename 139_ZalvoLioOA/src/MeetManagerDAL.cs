/*
 * Data access for meeting bookings. Each method builds one command on the shared DbInstance,
 * either a stored procedure or inline parameterised SQL, runs it, and returns a scalar, a flag or
 * the first DataTable of the result. Add and Update turn the meeting's member list into one
 * comma-separated string for the procedure and read the outcome from the @returnvalue output
 * parameter. Select(MeetFilter) also writes the procedure's @recordcount output into the filter's
 * TotalCount, so callers get the page and the total from one call. Every method handles errors the
 * same way: CrmCustomException passes through untouched, while database and other exceptions are
 * logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;

using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using ZalvoLio.DAL;
using ZalvoLio.BLL;

namespace ZalvoLio.OA
{
    /// <summary>
    /// Derives from CrmDalBase, which supplies DbInstance; being internal, it is reachable only
    /// from within its assembly.
    /// </summary>
    internal class MeetManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 增加会议
        /// </summary>
        /// <param name="meet"></param>
        /// <returns></returns>
        public Int32 Add(MeetInfo meet)
        {
            int retVal = -1;
            try
            {
                // Collects each member's Value as text. For example, members with values 3 and 7
                // become "3,7" in @member below, and an empty list sends an empty string. A null
                // Members list makes the foreach throw, and the general catch turns that into a
                // ProgramException.
                List<string> lstMember = new List<string>();
                foreach (ListItem member in meet.Members)
                {
                    lstMember.Add(member.Value.ToString());
                }

                // The using block disposes the command even when an exception leaves the block.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(@"spCRM_AddMeet"))
                {
                    DbInstance.AddInParameter(cmd, "@meetRoomId", DbType.Int32, meet.MeetRoomId);
                    DbInstance.AddInParameter(cmd, "@subject", DbType.String, meet.Subject);
                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, meet.StartTime);
                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, meet.EndTime);
                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meet.PrincipalTypeID);
                    DbInstance.AddInParameter(cmd, "@phone", DbType.String, meet.Phone);
                    DbInstance.AddInParameter(cmd, "@createTypeId", DbType.String, meet.CreateTypeID);
                    DbInstance.AddInParameter(cmd, "@member", DbType.String, string.Join(",", lstMember));
                    DbInstance.AddInParameter(cmd, "@remindEnable", DbType.Int32, meet.RemindEnable);
                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, meet.Remark);
                    // The procedure reports its outcome through this 4-byte integer output, which
                    // can only be read after ExecuteNonQuery has finished.
                    DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);

                    retVal = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                // The bare throw keeps the original stack trace. This catch must stay ahead of the
                // Exception catch, or custom exceptions would be wrapped into ProgramException
                // too.
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                // Logs the localized data-access text together with the full exception. It then
                // throws a new ProgramException built from the message text, null and -1, so
                // callers see the message rather than the DbException type.
                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                // Any other failure, including a null reference from bad input, is logged under
                // the unknown-error text and converted in the same way.
                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
            return retVal;
        }

        /// <summary>
        /// 获取总的会议室预定的记录数
        /// </summary>
        public int SelectMeetTotal()
        {
            try
            {
                // Counts every CRM_Meet row with a non-null ID. Cancelled meetings are included
                // because IsCancel is not filtered.
                string sql = "select count(ID) from CRM_Meet";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }
        /// <summary>
        /// 更新会议
        /// </summary>
        /// <param name="meet"></param>
        /// <returns></returns>
        public int Update(MeetInfo meet)
        {
            int retVal = -1;
            try
            {
                List<string> lstMember = new List<string>();
                // Members are flattened exactly as in Add.
                foreach (ListItem member in meet.Members)
                {
                    lstMember.Add(member.Value.ToString());
                }

                // Unlike Add, the edit procedure takes @Id and no @createTypeId, so this call
                // sends no creator value.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(@"spCRM_EditMeet"))
                {
                    DbInstance.AddInParameter(cmd, "@Id", DbType.Int32, meet.Id);
                    DbInstance.AddInParameter(cmd, "@meetRoomId", DbType.Int32, meet.MeetRoomId);
                    DbInstance.AddInParameter(cmd, "@subject", DbType.String, meet.Subject);
                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, meet.StartTime);
                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, meet.EndTime);
                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, meet.PrincipalTypeID);
                    DbInstance.AddInParameter(cmd, "@phone", DbType.String, meet.Phone);
                    DbInstance.AddInParameter(cmd, "@member", DbType.String, string.Join(",", lstMember));
                    DbInstance.AddInParameter(cmd, "@remindEnable", DbType.Int32, meet.RemindEnable);
                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, meet.Remark);
                    
                    DbInstance.AddOutParameter(cmd, "@returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);

                    retVal = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
            return retVal;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        public void Delete(int id)
        {
            try
            {
                // The four statements run as one batch in this order: messages and unread markers
                // whose source is this meeting, then the meeting row, then its member rows. The
                // first two match on both the id and the source, so messages from other sources
                // that share the same numeric id stay.
                string sql = @"
                                Delete From Crm_Message where sourceTypeID=@id and Source=@source ;
                                Delete From CRM_MessageNoRead where sourceTypeID=@id and Source=@source;
                                Delete From Crm_Meet where id=@id;
                                Delete From CRM_MeetMember where MeetID=@id;
                            ";
                
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);

                    // MessageSourceType.Meet is sent as a string to match the Source column in the
                    // two message deletes.
                    DbInstance.AddInParameter(cmd, "@source", DbType.String, MessageSourceType.Meet);
                    
                    DbInstance.AddInParameter(cmd, "@CoObjectType", DbType.String, ZalvoLio.Model.CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Meet));

                    DbInstance.AddInParameter(cmd, "@CoObjectTypeID", DbType.String, id);
                    
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }

        /// <summary>
        /// 列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable Select(MeetFilter filter)
        {
            try
            {
                // The paging procedure takes the filter's criteria plus the page index and size,
                // and reports the full match count through @recordcount.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(@"spCRM_MeetList"))
                {
                    DbInstance.AddInParameter(cmd, "@keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@meetRoomID", DbType.Int32, filter.MeetRoomId);
                    DbInstance.AddInParameter(cmd, "@principalTypeID", DbType.String, filter.PrincipalTypeID);
                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, filter.StartTime);
                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, filter.EndTime);
                    DbInstance.AddInParameter(cmd, "@currentTypeId", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "@pageindex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@pagesize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "@recordcount", DbType.Int32, 4);
                    // A null state sends a database null. Otherwise the value's ToString text is
                    // sent in lower case.
                    DbInstance.AddInParameter(cmd, "@meetState", DbType.String, (filter.MeetExecuteState.HasValue ? filter.MeetExecuteState.Value.ToString().ToLower() : null));

                    // Only the first result table is returned; any further tables the procedure
                    // produces are dropped.
                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    DataTable retTable = ds.Tables[0];

                    // The total is read only after the data set has been filled, and it is stored
                    // on the caller's filter object. This side effect is how the method reports
                    // the total row count for paging.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@recordcount"));

                    return retTable;
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }

        /// <summary>
        /// Statistics for one room, one employee and one time window; the first table of the
        /// procedure's result is returned as it is.
        /// </summary>
        public DataTable Select(DateTime startTime, DateTime endtime, int meetRoomId, string employeeTypeId)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(@"spCRM_Meetstatistics"))
                {
                    DbInstance.AddInParameter(cmd, "@meetRoomID", DbType.Int32, meetRoomId);
                    DbInstance.AddInParameter(cmd, "@startTime", DbType.DateTime, startTime);
                    DbInstance.AddInParameter(cmd, "@endTime", DbType.DateTime, endtime);
                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, employeeTypeId);
                    

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    DataTable retTable = ds.Tables[0];

                    return retTable;
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }

        public DataTable SelectMeetMember(int meetId)
        {
            try
            {
                // The left join keeps a member row even when no employee matches its type id, in
                // which case Name is null. A meeting with no members yields an empty table.
                string sql = @"
                    select 
                        a.employeeTypeID,
                        b.Name 
                    from 
                        CRM_MeetMember a 
                        left join crm_employee b on a.employeeTypeId=b.typeId 
                    where 
                        a.MeetId=@meetId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    DataTable retTable = ds.Tables[0];
                    return retTable;
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------

        }

        public DataTable SelectMeetById(int meetId)
        {
            try
            {
                // Returns the meeting's own columns plus three looked-up names. The left joins
                // keep the row when the room, principal or creator is missing, with those names
                // null. An unknown id gives an empty table.
                string sql = @"select 
                            a.*,
                            b.Name as PrincipalName ,
                            c.Name as meetroomName ,
                            e.Name as createName
                        from 
                            CRM_Meet a 
                            left join crm_employee b on a.PrincipalTypeID=b.typeId  
                            left join crm_meetroom c on c.id=a.meetroomId  
                            left join crm_employee e on a.createtypeId=e.typeId
                        where 
                            a.Id=@meetId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    DataTable retTable = ds.Tables[0];
                    return retTable;
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }
        /// <summary>
        /// 通过当前员工及会议ID获取负责人和会议参与人信息
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="meetId"></param>
        /// <returns></returns>
        public DataTable SelectRight(string employeeTypeId, int meetId)
        {
            try
            {
                // The first branch matches when the caller is the principal or the creator, or
                // when employeeTypeId equals the literal '0000000000', which matches any meeting
                // with this Id. The second branch matches a listed member. UNION removes
                // duplicates, so the result is one row if any branch matches and no rows
                // otherwise; a principal who is also a member still yields one row.
                string sql = @"select 1 from crm_meet where (PrincipalTypeID=@employeeTypeId or @employeeTypeId='0000000000' or createtypeId=@employeeTypeId) and Id=@meetId
                                  union
                                  select 1 from CRM_MeetMember where EmployeeTypeID=@employeeTypeId and meetId=@meetId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);
                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, employeeTypeId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    DataTable retTable = ds.Tables[0];
                    return retTable;
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }
        /// <summary>
        /// 取消会议
        /// </summary>
        /// <param name="meetId"></param>
        /// <param name="remark"></param>
        /// <returns></returns>
        public bool UpdateIsCancel(int meetId, string remark)
        {
            try
            {
                // Marks the meeting cancelled and stores the reason. The row stays in CRM_Meet,
                // and members and messages are not touched.
                string sql = @"update CRM_Meet Set IsCancel=1,CancelRemark=@remark where id=@meetId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@meetId", DbType.Int32, meetId);
                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, remark);
                    // True when at least one row was updated; false for an id that matches no
                    // meeting.
                    return  (DbInstance.ExecuteNonQuery(cmd) > 0);
                }
            }//------------------------------------
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex)
                    );

                throw new ProgramException(dbex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(
                    String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex)
                    );

                throw new ProgramException(ex.Message, null, -1);
            }//------------------------------------
        }

    }
}
