/*
 * Wraps a set of named stored procedures for communications, their progress entries and the
 * employees taking part in them, with one public method per procedure, each issued through
 * DbInstance as CommandType.StoredProcedure. Reads return a single mapped row or null, an int
 * scalar, or a sequence of mapped rows. The paged list query also hands a total count back by
 * writing it into the filter object it was given. Writes take their values from the passed
 * arguments, and the inserts add a timestamp from the server clock at call time. All methods share
 * one error path: CrmCustomException passes through unchanged, and any other failure is logged
 * with a localized prefix and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Dapper;
using ZalvoLio.BaseClass;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Frame.DapperDB;
using ZalvoLio.Plugin.LorleVik;

namespace ZalvoLio.Plugin.QYHInterunitCircleCommunicate
{
    /// <summary>
    /// Data-access class whose methods each call one stored procedure; Dapper binds the
    /// anonymous-object property names and DynamicParameters names to procedure parameters by name,
    /// so renaming a property here changes which procedure parameter receives the value. The class
    /// keeps no fields of its own between calls.
    /// </summary>
    public class CommunicateManageDAL : CrmDapperDalBase
    {
        /// <summary>
        /// 查询沟通进度信息
        /// </summary>
        /// <param name="progressId"></param>
        /// <returns></returns>
        public CommunicateProgressInfo SelectCommunicateProgressInfo(int progressId)
        {
            // The catch clauses run from most to least specific: CrmCustomException is rethrown
            // with a bare throw so its type and stack trace reach the caller, DbException is
            // logged as a data-access error, and anything else as an unknown error; moving the
            // general clause earlier would wrap application exceptions too.
            try
            {
                IEnumerable<CommunicateProgressInfo> result = DbInstance.Query<CommunicateProgressInfo>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateProgressInfo",
                    new
                    {
                        progressId = progressId
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);

                // Zero rows give null and exactly one row is returned; two or more rows make
                // Single throw InvalidOperationException, which the general catch below logs and
                // turns into ProgramException, so duplicate ids surface as an error rather than a
                // silent first match.
                return result != null && result.Count() > 0 ?
                    result.Single() : null;
            }
            catch (CrmCustomException ex)
            {
                // Application exceptions are not logged here, only passed up as they are.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception text, including its stack trace, goes to the log here because
                // the ProgramException thrown next keeps only the message and does not carry the
                // original as an inner exception.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Failures that are not database errors, such as Single finding more than one row,
                // end up here under the unknown-error text.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询沟通信息
        /// </summary>
        /// <param name="communicateId"></param>
        /// <returns></returns>
        public CommunicateInfo SelectCommunicateInfo(int communicateId)
        {
            try
            {
                // Same lookup pattern as the progress query, keyed by communicateId and mapped
                // onto CommunicateInfo instead.
                IEnumerable<CommunicateInfo> result = DbInstance.Query<CommunicateInfo>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateInfo",
                    new
                    {
                        communicateId = communicateId
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);

                // Null when no communication matches the id; more than one matching row is treated
                // as an error by Single and reaches the caller as ProgramException.
                return result != null && result.Count() > 0 ?
                    result.Single() : null;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        
        /// <summary>
        /// 查询沟通消息数量
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public int SelectCommunicateMessageCount(CommunicateMessageFilter filter)
        {
            try
            {
                // Returns the first value the procedure yields, typed as int; CommunicateId and
                // Receiver are sent as-is, so a null Receiver reaches the procedure as a null
                // parameter. This takes the same two filter fields as the message list, so a count
                // and its list can be driven by one filter instance.
                return DbInstance.ExecuteScalar<int>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateMessageCount",
                    new
                    {
                        communicateId = filter.CommunicateId,
                        receiver = filter.Receiver
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询沟通消息列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IEnumerable<CommunicateProgressInfo> SelectCommunicateMessageList(CommunicateMessageFilter filter)
        {
            try
            {
                // DynamicParameters gives each value an explicit DbType, CommunicateId as Int32
                // and Receiver as String, instead of letting Dapper infer types from the property
                // values.
                DynamicParameters param = new DynamicParameters();
                param.Add("@CommunicateId", filter.CommunicateId, System.Data.DbType.Int32);
                param.Add("@Receiver", filter.Receiver, System.Data.DbType.String);

                // Message rows are mapped onto CommunicateProgressInfo by column name, the same
                // type used for progress rows, so both procedures must return columns that match
                // that type's properties.
                return DbInstance.Query<CommunicateProgressInfo>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateMessageList",
                    param, null,
                    true, System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询沟通列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IEnumerable<CommunicateInfo> SelectCommunicateList(CommunicateFilter filter)
        {
            try
            {
                // Parameters are built explicitly here because the call needs an output parameter
                // that can be read back after the query.
                DynamicParameters param = new DynamicParameters();
                param.Add("@StartDate", filter.StartDate, System.Data.DbType.DateTime);
                param.Add("@EndDate", filter.EndDate, System.Data.DbType.DateTime);
                // The cast sends the status as its integer value; a null status, if the filter
                // allows one, stays null and reaches the procedure as a null parameter.
                param.Add("@Status", (int?)filter.Status, System.Data.DbType.Int32);
                // Paging is done inside the procedure: PageIndex and PageSize are passed through
                // unchanged, with no check here for zero or negative values.
                param.Add("@PageIndex", filter.PageIndex, System.Data.DbType.Int32);
                param.Add("@PageSize", filter.PageSize, System.Data.DbType.Int32);
                param.Add("@CreaterTypeId", filter.CreaterTypeId, System.Data.DbType.String);
                param.Add("@CommunicatorTypeID", filter.CommunicatorTypeID, System.Data.DbType.String);
                // @TotalCount carries no input value; the procedure is expected to set it, and its
                // value is read back below.
                param.Add("@TotalCount", dbType: System.Data.DbType.Int32, direction: System.Data.ParameterDirection.Output);

                // Dates, status, paging and both type ids are all sent in one call; the returned
                // sequence is whatever rows the procedure selects for the requested page.
                IEnumerable<CommunicateInfo> communicate = DbInstance.Query<CommunicateInfo>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateList",
                    param, null,
                    true, System.Data.CommandType.StoredProcedure);

                // Read only after Query has returned, because an ADO.NET output parameter is
                // filled in once the result set has been consumed; the total is handed to the
                // caller by writing it into the filter, so this call mutates the filter instance
                // it was given.
                filter.TotalCount = param.Get<int>("@TotalCount");

                return communicate;
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询沟通进度列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public IEnumerable<CommunicateProgressInfo> SelectCommunicateProgressList(CommunicateProgressFilter filter)
        {
            try
            {
                // All three filter values go in as named parameters and any null values are sent
                // as nulls, so whether a missing date means "no bound" is decided by the
                // procedure.
                return DbInstance.Query<CommunicateProgressInfo>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateProgressList",
                    new
                    {
                        startDate = filter.StartDate,
                        endDate = filter.EndDate,
                        communicateId = filter.CommunicateId
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询沟通人员列表
        /// </summary>
        /// <param name="communicateId"></param>
        /// <param name="keyword"></param>
        /// <returns></returns>
        public IEnumerable<CommunicateEmployeeInfo> SelectCommunicateEmployeeList(int communicateId, string keyword)
        {
            try
            {
                // The keyword is wrapped in percent signs, the SQL LIKE wildcard, so "ab" becomes
                // "%ab%"; a null keyword formats as an empty string and yields "%%", which a LIKE
                // match treats as matching any non-null value.
                return DbInstance.Query<CommunicateEmployeeInfo>(
                    "P_ZalvoLioPlugin_InterunitCircle_SelectCommunicateEmployeeList",
                    new
                    {
                        communicateId = communicateId,
                        keyword = String.Format("%{0}%", keyword)
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增沟通
        /// </summary>
        /// <param name="communicate"></param>
        /// <returns></returns>
        public int InsertCommunicate(CommunicateInfo communicate)
        {
            try
            {
                // Returns the single value the insert procedure selects, converted to int. Only
                // Subject, Content and CreaterTypeId are read from the passed object; createTime
                // always comes from the server's local clock at call time, whatever the object
                // holds.
                return DbInstance.ExecuteScalar<int>(
                    "P_ZalvoLioPlugin_InterunitCircle_InsertCommunicate",
                    new
                    {
                        subject = communicate.Subject,
                        content = communicate.Content,
                        createTime = DateTime.Now,
                        createrTypeId = communicate.CreaterTypeId,
                        creatorTypeId = 1,
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新增沟通进度信息
        /// </summary>
        /// <param name="progress"></param>
        /// <returns></returns>
        public int InsertCommunicateProgress(CommunicateProgressInfo progress)
        {
            try
            {
                // The object's fields are copied into parameters unchanged, with ObjectType cast
                // to a nullable int and createTime taken from the server clock; note that the
                // creatorTypeId parameter is filled from the CreaterTypeId property, so the two
                // spellings must each stay as they are.
                return DbInstance.ExecuteScalar<int>(
                    "P_ZalvoLioPlugin_InterunitCircle_InsertCommunicateProgress",
                    new
                    {
                        communicateId = progress.CommunicateId,
                        content = progress.Content,
                        address = progress.Address,
                        longitude = progress.Longitude,
                        latitude = progress.Latitude,
                        gpsLatitude = progress.GpsLatitude,
                        gpsLongitude = progress.GpsLongitude,
                        objectType = (int?)progress.ObjectType,
                        objectTypeId = progress.ObjectTypeId,
                        createTime = DateTime.Now,
                        creatorTypeId = progress.CreaterTypeId,
                        objectSubject = progress.ObjectSubject
                    },
                    commandType: System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除沟通进度信息
        /// </summary>
        /// <param name="progressId"></param>
        public void DeleteCommunicateProgress(int progressId)
        {
            try
            {
                // The value Execute returns is discarded, so the caller gets no indication of how
                // many rows were removed; an id that matches nothing completes without an
                // exception unless the procedure raises one.
                DbInstance.Execute(
                    "P_ZalvoLioPlugin_InterunitCircle_DeleteCommunicateProgress",
                    new { progressId = progressId },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 新建沟通人员
        /// </summary>
        /// <param name="communicateId"></param>
        /// <param name="communicator"></param>
        /// <param name="creatorTypeID"></param>
        public void InsertCommunicateEmployee(int communicateId, string communicator, string creatorTypeID)
        {
            try
            {
                // Adds one communicator to a communication; this method makes no duplicate check,
                // so how an employee already in the communication is handled is up to the
                // procedure.
                DbInstance.Execute(
                    "P_ZalvoLioPlugin_InterunitCircle_InsertCommunicateEmployee",
                    new
                    {
                        communicateId = communicateId,
                        communicator = communicator,
                        creatorTypeID = creatorTypeID
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除沟通人员
        /// </summary>
        /// <param name="communicateId"></param>
        /// <param name="communicator"></param>
        public void DeleteCommunicateEmployee(int communicateId, string communicator)
        {
            try
            {
                // The communicator is matched by both communicateId and communicator; as with the
                // other deletes, the affected-row count is not returned.
                DbInstance.Execute(
                    "P_ZalvoLioPlugin_InterunitCircle_DeleteCommunicateEmployee",
                    new
                    {
                        communicateId = communicateId,
                        communicator = communicator
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除沟通
        /// </summary>
        /// <param name="communicateId"></param>
        public void DeleteCommunicate(int communicateId)
        {
            try
            {
                // Only the communication id is sent; whether related progress entries and
                // employees are removed as well depends on the procedure, since no other call is
                // made here.
                DbInstance.Execute(
                    "P_ZalvoLioPlugin_InterunitCircle_DeleteCommunicate",
                    new { communicateId = communicateId },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新沟通状态
        /// </summary>
        /// <param name="status"></param>
        /// <param name="communicateId"></param>
        public void UpdateCommunicateStaus(CommunicateStatusType status, int communicateId)
        {
            try
            {
                // The enum is cast to int, so the procedure stores its numeric value; changing the
                // enum's underlying numbers would change what is written and how existing rows are
                // read back.
                DbInstance.Execute(
                    "P_ZalvoLioPlugin_InterunitCircle_UpdateCommunicateStaus",
                    new
                    {
                        status = (int)status,
                        communicateId = communicateId
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新沟通组ID
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="communicateId"></param>
        public void UpdateCommunicateGroupId(string groupId, int communicateId)
        {
            try
            {
                // The group id is passed as a string next to the communication id; a null groupId
                // is sent as a null parameter and overwrites nothing here beyond what the
                // procedure itself does with it.
                DbInstance.Execute(
                    "P_ZalvoLioPlugin_InterunitCircle_UpdateCommunicateGroupId",
                    new
                    {
                        groupId = groupId,
                        communicateId = communicateId
                    },
                    null,
                    true,
                    System.Data.CommandType.StoredProcedure);
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
