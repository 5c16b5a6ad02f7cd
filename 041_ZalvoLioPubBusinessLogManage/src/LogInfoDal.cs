/*
 * Moves log data between the application and the database: it writes one log entry, reads a paged
 * statistics view, reads one entry with its user's login name, reads a paged operator-state report
 * and deletes entries that match a filter. Each method builds a DbCommand from the inherited
 * DbInstance, binds typed input parameters and runs the command inside a using block so it is
 * disposed. All five methods share one error pattern. CrmCustomException passes through unchanged.
 * DbException and any other exception are written to the inherited Logger under a category prefix
 * and then rethrown as ProgramException built from the message alone.
 */
using System;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System.Data.Common;

namespace ZalvoLio.PubBusiness.LogManage
{
    /// <summary>
    /// DbInstance and Logger come from CrmDalBase; the class declares no fields of its own.
    /// </summary>
    public class LogInfoDal : CrmDalBase
    {
        #region 添加记录
        /// <summary>
        /// 记录日志
        /// </summary>
        /// <param name="info"></param>
        public void InsertLog(LogInfo info)
        {
            try
            {
                // All six values are bound as parameters rather than concatenated into the text,
                // so quotes in Description are stored as written.
                string sql = "insert CRM_LogInfo(EmployeeTypeID,LogAction,CoObject,Description,IP,CreateDate) values                                                                 (@EmployeeTypeID,@LogAction,@CoObject,@Description,@IP,@CreateDate)";

                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCmd, "EmployeeTypeID", DbType.String, info.EmployeeTypeID);

                    // The enum is stored by its member name, e.g. a member named Login is written
                    // as "Login", so renaming a member changes the text that new rows hold.
                    this.DbInstance.AddInParameter(dbCmd, "LogAction", DbType.String, info.LogAction.ToString());

                    // CoObject goes through CrmBizObjectTypeDBMap rather than ToString, and
                    // LogInfoAnalysis and DeleteLog use the same map, so their filter text has the
                    // same form as the stored rows.
                    this.DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(info.CoObject));

                    this.DbInstance.AddInParameter(dbCmd, "Description", DbType.String, info.Description);

                    this.DbInstance.AddInParameter(dbCmd, "IP", DbType.String, info.IP);

                    this.DbInstance.AddInParameter(dbCmd, "CreateDate", DbType.DateTime, info.CreateDate);

                    this.DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                // Caught first so application exceptions are not logged and wrapped a second time
                // by the general catch below.
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                // The full exception, stack included, goes to the log, while the new
                // ProgramException receives only the message, so the log entry is where the stack
                // trace is kept.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                // Any other failure, such as a null info argument reaching info.EmployeeTypeID, is
                // logged under the unknown-error prefix and wrapped the same way.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 统计日志
        /// <summary>
        /// 日志统计
        /// </summary>
        /// <param name="info"></param>
        /// <param name="pagesize"></param>
        /// <param name="pageindex"></param>
        /// <returns></returns>
        public DataTable LogInfoAnalysis(LogInfoAnalysis info, int pagesize, int pageindex)
        {
            try
            {
                // Filtering and paging happen in the stored procedure; this method only maps
                // LogInfoAnalysis fields onto its parameters, so the names must match the
                // procedure's exactly.
                using (DbCommand dbCmd = this.DbInstance.GetStoredProcCommand("spCRM_LogInfoAnalysis"))
                {
                    this.DbInstance.AddInParameter(dbCmd, "ReportFlag", DbType.String, info.ReportFlag);

                    this.DbInstance.AddInParameter(dbCmd, "szEmployeeTypeID", DbType.String, info.szEmployeeTypeID);

                    this.DbInstance.AddInParameter(dbCmd, "chvKeywords", DbType.String,
                        string.IsNullOrWhiteSpace(info.chvKeywords) ? string.Empty : info.chvKeywords.ReplaceSqlInjectChar());

                    this.DbInstance.AddInParameter(dbCmd, "chvDepartment", DbType.String, info.chvDepartment);

                    this.DbInstance.AddInParameter(dbCmd, "nStyle", DbType.String, info.nStyle);

                    this.DbInstance.AddInParameter(dbCmd, "StartDate", DbType.DateTime, info.StartDate);

                    this.DbInstance.AddInParameter(dbCmd, "EndDate", DbType.DateTime, info.EndDate);

                    this.DbInstance.AddInParameter(dbCmd, "dLowerSum", DbType.Int32, info.dLowerSum);

                    this.DbInstance.AddInParameter(dbCmd, "dUpperSum", DbType.Int32, info.dUpperSum);

                    // A null LogAction or CoObject is sent as an empty string, not DBNull; a
                    // present value uses the same conversion as InsertLog.
                    this.DbInstance.AddInParameter(dbCmd, "LogAction", DbType.String, info.LogAction.HasValue ? info.LogAction.Value.ToString() : string.Empty);

                    this.DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, info.CoObject.HasValue ? CrmBizObjectTypeDBMap.ToDBString(info.CoObject.Value) : string.Empty);

                    this.DbInstance.AddInParameter(dbCmd, "DataSort", DbType.String, info.DataSort);
                    
                    // The order here is (pagesize, pageindex); the manager's LogInfoAnalysis takes
                    // (pageindex, pagesize) and reorders them when calling.
                    this.DbInstance.AddInParameter(dbCmd, "PageSize", DbType.Int32, pagesize);

                    this.DbInstance.AddInParameter(dbCmd, "PageIndex", DbType.Int32, pageindex);

                    // Only the first result set is returned; if the procedure yields no table,
                    // indexing Tables[0] throws and the general catch wraps it. The manager reads
                    // RecordCount from this table's first row.
                    return this.DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 日志详情
        /// <summary>
        /// 日志详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectOneLogInfo(int id)
        {
            try
            {
                // The left join keeps the log row when no crm_loginUser matches, leaving
                // EmployeeName as DBNull; several users sharing one innerObjectTypeID give several
                // rows.
                string sql = "select a.*,b.LoginName As EmployeeName from CRM_LogInfo a left join crm_loginUser b on a.employeeTypeID = b.innerObjectTypeID where a.id=@id";

                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCmd, "id", DbType.Int32, id);

                    return this.DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 坐席状态统计
        /// <summary>
        /// Unlike LogInfoAnalysis, pageIndex comes before pageSize in both this signature and the
        /// manager's.
        /// </summary>
        public DataTable GetOperatorStateList(OperatorStateAnalyzerSearchFilter search, int pageIndex, int pageSize)
        {
            try
            {
                using (DbCommand dbCmd = this.DbInstance.GetStoredProcCommand("spCRM_LoginAnalysisList"))
                {
                    this.DbInstance.AddInParameter(dbCmd, "chvKeywords", DbType.String,
                        string.IsNullOrWhiteSpace(search.ChvKeywords) ? string.Empty : search.ChvKeywords.ReplaceSqlInjectChar());

                    // The lower date goes through ToMorning and the upper through ToLateNight
                    // before binding, so the procedure receives those results rather than the raw
                    // filter values.
                    this.DbInstance.AddInParameter(dbCmd, "dtmDateLowerLimit", DbType.DateTime, search.DtmDateLowerLimit.ToMorning());

                    this.DbInstance.AddInParameter(dbCmd, "dtmDateUpperLimit", DbType.DateTime, search.DtmDateUpperLimit.ToLateNight());

                    // Three Lower/Upper pairs follow, bound as Decimal; each name must stay paired
                    // with its own property, or the range the procedure applies changes without
                    // error.
                    this.DbInstance.AddInParameter(dbCmd, "numLowerSum", DbType.Decimal, search.NumLowerSum);

                    this.DbInstance.AddInParameter(dbCmd, "numUpperSum", DbType.Decimal, search.NumUpperSum);

                    this.DbInstance.AddInParameter(dbCmd, "numLowerSum1", DbType.Decimal, search.NumLowerSum1);

                    this.DbInstance.AddInParameter(dbCmd, "numUpperSum1", DbType.Decimal, search.NumUpperSum1);

                    this.DbInstance.AddInParameter(dbCmd, "numLowerSum2", DbType.Decimal, search.NumLowerSum2);

                    this.DbInstance.AddInParameter(dbCmd, "numUpperSum2", DbType.Decimal, search.NumUpperSum2);

                    this.DbInstance.AddInParameter(dbCmd, "intTotalOnlineTime", DbType.Int32, search.IntTotalOnlineTime);

                    this.DbInstance.AddInParameter(dbCmd, "chvDepartment", DbType.String, search.ChvDepartment);

                    this.DbInstance.AddInParameter(dbCmd, "chvSortField", DbType.String, search.ChvSortField);

                    this.DbInstance.AddInParameter(dbCmd, "szEmployeeTypeID", DbType.String, search.SzEmployeeTypeID);

                    this.DbInstance.AddInParameter(dbCmd, "intPageNo", DbType.Int32, pageIndex);

                    this.DbInstance.AddInParameter(dbCmd, "intPageSize", DbType.Int32, pageSize);

                    return this.DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除日志
        /// <summary>
        /// 删除日志
        /// </summary>
        /// <param name="info"></param>
        public void DeleteLog(LogInfoAnalysis info)
        {
            try
            {
                // Uses the same filter object as LogInfoAnalysis, but only the filter fields are
                // sent. ReportFlag, DataSort, the dLowerSum/dUpperSum range and paging are left
                // out, so the delete is not limited to one page.
                using (DbCommand dbCmd = this.DbInstance.GetStoredProcCommand("spCRM_DeleteLog"))
                {
                    this.DbInstance.AddInParameter(dbCmd, "szEmployeeTypeID", DbType.String, info.szEmployeeTypeID);

                    this.DbInstance.AddInParameter(dbCmd, "chvKeywords", DbType.String,
                        string.IsNullOrWhiteSpace(info.chvKeywords) ? string.Empty : info.chvKeywords.ReplaceSqlInjectChar());

                    this.DbInstance.AddInParameter(dbCmd, "chvDepartment", DbType.String, info.chvDepartment);

                    this.DbInstance.AddInParameter(dbCmd, "nStyle", DbType.String, info.nStyle);

                    this.DbInstance.AddInParameter(dbCmd, "StartDate", DbType.DateTime, info.StartDate);

                    this.DbInstance.AddInParameter(dbCmd, "EndDate", DbType.DateTime, info.EndDate);

                    this.DbInstance.AddInParameter(dbCmd, "LogAction", DbType.String, info.LogAction.HasValue ? info.LogAction.Value.ToString() : string.Empty);

                    this.DbInstance.AddInParameter(dbCmd, "CoObject", DbType.String, info.CoObject.HasValue ? CrmBizObjectTypeDBMap.ToDBString(info.CoObject.Value) : string.Empty);

                    // The affected row count from ExecuteNonQuery is discarded, so callers cannot
                    // tell how many rows were removed.
                    this.DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
