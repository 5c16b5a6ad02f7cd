/*
 * Writes and queries the CRM_LogInfo audit log through the inherited DbInstance. InsertLog adds
 * one row from a LogInfo. SelectOneLogInfo reads a row back with the login name of its employee.
 * LogInfoAnalysis and GetOperatorStateList run paging stored procedures and return their first
 * result table. All four methods share one error policy. A CrmCustomException passes through
 * unchanged. A DbException or any other exception is logged with a data-access or unknown-error
 * message and replaced by a ProgramException that carries only the original message.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    public class LogInfoDal : CrmDalBase
    {
        /// <summary>
        /// 插入日志
        /// </summary>
        /// <param name="info"></param>
        public void InsertLog(LogInfo info)
        {
            try
            {
                // Every column value is passed as a parameter rather than concatenated into the
                // statement text.
                string sql = "insert CRM_LogInfo" +
                                                          "(" +
                                                                "EmployeeTypeID," +
                                                                "LogAction," +
                                                                "CoObject," +
                                                                "Description," +
                                                                "IP," +
                                                                "CreateDate" +
                                                          ") values" +
                                                          "(" +
                                                                "@EmployeeTypeID," +
                                                                "@LogAction," +
                                                                "@CoObject," +
                                                                "@Description," +
                                                                "@IP," +
                                                                "@CreateDate" +
                                                          ")";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", System.Data.DbType.String, info.EmployeeTypeID);
                    // LogAction is stored as its ToString() text, the same form LogInfoAnalysis
                    // sends as a filter.
                    DbInstance.AddInParameter(cmd, "LogAction", System.Data.DbType.String, info.LogAction.ToString());
                    // CoObject goes through CrmBizObjectTypeDBMap.ToDBString here and in
                    // LogInfoAnalysis. Stored values and filter values therefore use the same
                    // encoding and can match.
                    DbInstance.AddInParameter(cmd, "CoObject", System.Data.DbType.String, CrmBizObjectTypeDBMap.ToDBString(info.CoObject));
                    DbInstance.AddInParameter(cmd, "Description", System.Data.DbType.String, info.Description);
                    DbInstance.AddInParameter(cmd, "IP", System.Data.DbType.String, info.IP);
                    // The timestamp comes from the caller's LogInfo, not from the database clock.
                    DbInstance.AddInParameter(cmd, "CreateDate", System.Data.DbType.DateTime, info.CreateDate);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // This clause must stay ahead of the general Exception clause. Otherwise custom
                // exceptions would be logged and wrapped. The bare throw keeps the original stack
                // trace.
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                // Only the message is carried over and the original exception is not attached. Its
                // full details survive only in the log entry written above.
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                // This catches anything else, such as a failure in ToDBString or a null info,
                // which surfaces here as a ProgramException.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 日志文件分析
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <returns></returns>
        public DataTable LogInfoAnalysis(LogInfoAnalysis info, int pagesize, int pageindex)
        {

            try
            {
                const string proc = "spCRM_LogInfoAnalysis";
                using (DbCommand cmd = DbInstance.GetStoredProcCommand(proc))
                {
                    DbInstance.AddInParameter(cmd, "ReportFlag", System.Data.DbType.String, info.ReportFlag);
                    DbInstance.AddInParameter(cmd, "szEmployeeTypeID", System.Data.DbType.String, info.szEmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "chvKeywords", System.Data.DbType.String, info.chvKeywords);
                    DbInstance.AddInParameter(cmd, "chvDepartment", System.Data.DbType.String, info.chvDepartment);
                    DbInstance.AddInParameter(cmd, "nStyle", System.Data.DbType.String, info.nStyle);
                    DbInstance.AddInParameter(cmd, "StartDate", System.Data.DbType.DateTime, info.StartDate);
                    DbInstance.AddInParameter(cmd, "EndDate", System.Data.DbType.DateTime, info.EndDate);
                    DbInstance.AddInParameter(cmd, "dLowerSum", System.Data.DbType.Int32, info.dLowerSum);
                    DbInstance.AddInParameter(cmd, "dUpperSum", System.Data.DbType.Int32, info.dUpperSum);
                    // When no action filter is set, an empty string is sent instead of DBNull.
                    DbInstance.AddInParameter(cmd, "LogAction", System.Data.DbType.String,
                                              info.LogAction.HasValue ? info.LogAction.Value.ToString() : string.Empty);
                    // An unset object-type filter is likewise sent as an empty string.
                    DbInstance.AddInParameter(cmd, "CoObject", System.Data.DbType.String,
                                              info.CoObject.HasValue ? CrmBizObjectTypeDBMap.ToDBString(info.CoObject.Value) : string.Empty);
                    DbInstance.AddInParameter(cmd, "DataSort", System.Data.DbType.String, info.DataSort);
                    // The method signature takes pagesize before pageindex, the reverse of
                    // GetOperatorStateList. Callers must pass the arguments in the right order for
                    // each method.
                    DbInstance.AddInParameter(cmd, "PageSize", System.Data.DbType.Int32, pagesize);
                    DbInstance.AddInParameter(cmd, "PageIndex", System.Data.DbType.Int32, pageindex);

                    // Only the first table the procedure returns is kept. Any further result sets
                    // are discarded.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询单条日志
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectOneLogInfo(int id)
        {
            try
            {
                // The left join keeps a log row even when no login user matches its
                // employeeTypeID. In that case EmployeeName is null.
                const string sql =
                    "select a.*,b.LoginName As EmployeeName from CRM_LogInfo a left join crm_loginUser b on a.employeeTypeID = b.innerObjectTypeID where a.id=@id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "id", System.Data.DbType.Int32, id);
                    // An id with no row gives an empty table, not an exception.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 员工状态分析表 
        /// </summary>
        /// <returns></returns>
        public DataTable GetOperatorStateList(OperatorStateAnalyzerSearchFilter search, int pageIndex, int pageSize)
        {
            try
            {
                // The filter is forwarded field by field to the procedure, which applies it. No
                // value is checked or defaulted here.
                const string proc = "spCRM_LoginAnalysisList";

                using (DbCommand cmd = DbInstance.GetStoredProcCommand(proc))
                {
                    DbInstance.AddInParameter(cmd, "chvKeywords", DbType.String, search.ChvKeywords);
                    DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit);
                    DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit);
                    // The three pairs of lower and upper limits are sent as Decimal, unlike the
                    // Int32 sums in LogInfoAnalysis.
                    DbInstance.AddInParameter(cmd, "numLowerSum", DbType.Decimal, search.NumLowerSum);
                    DbInstance.AddInParameter(cmd, "numUpperSum", DbType.Decimal, search.NumUpperSum);
                    DbInstance.AddInParameter(cmd, "numLowerSum1", DbType.Decimal, search.NumLowerSum1);
                    DbInstance.AddInParameter(cmd, "numUpperSum1", DbType.Decimal, search.NumUpperSum1);
                    DbInstance.AddInParameter(cmd, "numLowerSum2", DbType.Decimal, search.NumLowerSum2);
                    DbInstance.AddInParameter(cmd, "numUpperSum2", DbType.Decimal, search.NumUpperSum2);
                    DbInstance.AddInParameter(cmd, "intTotalOnlineTime", DbType.Int32, search.IntTotalOnlineTime);
                    DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, search.ChvDepartment);
                    DbInstance.AddInParameter(cmd, "chvSortField", DbType.String, search.ChvSortField);
                    DbInstance.AddInParameter(cmd, "szEmployeeTypeID", DbType.String, search.SzEmployeeTypeID);
                    // Paging here is pageIndex then pageSize, mapped to intPageNo and intPageSize.
                    DbInstance.AddInParameter(cmd, "intPageNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "intPageSize", DbType.Int32, pageSize);
                    // As in LogInfoAnalysis, only the first result table is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Same error policy as the other methods: custom exceptions are rethrown as they
                // are, and everything else is logged and wrapped.
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
