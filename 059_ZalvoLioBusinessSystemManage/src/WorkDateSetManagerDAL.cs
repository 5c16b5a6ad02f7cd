/*
 * Three SQL text commands work on one table: one inserts a single exception date with a 1 or 0
 * flag, one deletes all of a year's rows for an AttendanceID, and one selects them back. The
 * insert does not look for existing rows, so a caller that wants to replace a year must run the
 * delete first, as WorkDateSetManager.Save does. The delete and the select both filter on
 * YEAR(CurTime) together with AttendanceID, so rows of other years and other IDs are left alone.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Resources;
using System;
using System.Data;
using System.Data.Common;


namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// Reads and writes the per-year exception dates in T_ZalvoLioPliugin_AttendanceCoWorkDate,
    /// keyed by AttendanceID.
    /// </summary>
    public class WorkDateSetManagerDAL : CrmDalBase
    {
        #region 部署异常考勤时间

        /// <summary>
        /// 部署异常考勤时间SQL
        /// </summary>
        private const string KPI_INSERT_EXCEPITONTIME_SQL = "INSERT INTO T_ZalvoLioPliugin_AttendanceCoWorkDate" +
        " (CurTime,IsAdd,AttendanceID) VALUES (@ExceptionTime,@IsAdd,@AttendanceID)";

        /// <summary>
        /// 部署异常考勤时间
        /// </summary>
        /// <param name="exceptionTime">异常时间</param>
        /// <param name="isworkday">是否工作日1-工作日0-休假日</param>
        /// <param name="kpiTypeID">部署规则ID</param>      
        public void InsertExceptionTimeSetting(DateTime exceptionTime, bool isworkday, string kpiTypeID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(KPI_INSERT_EXCEPITONTIME_SQL))
                {
                    DbInstance.AddInParameter(cmd, "@ExceptionTime", DbType.DateTime, exceptionTime);
                    // IsAdd is written as the integer 1 or 0; WorkDateSetManager.GetExceptionTime
                    // turns it back into true or false with Convert.ToBoolean.
                    DbInstance.AddInParameter(cmd, "@IsAdd", DbType.Int32, isworkday ? 1 : 0);
                    DbInstance.AddInParameter(cmd, "@AttendanceID", DbType.String, kpiTypeID);
                    // No check is made for an existing row with the same date and ID, so inserting
                    // a date twice stores it twice.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                // CrmCustomException is rethrown unchanged. DbException is logged as a data access
                // error and anything else as an unknown error; both are then rethrown as
                // ProgramException with only the message.
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 删除部署


        /// <summary>
        /// 删除当前部署SQL
        /// </summary>
        private const string KPI_DELETE_CURRENTKPI_SQL = "DELETE FROM T_ZalvoLioPliugin_AttendanceCoWorkDate WHERE YEAR(CurTime) = @CurrentYear and AttendanceID=@AttendanceID";

        /// <summary>
        /// 删除当前系统部署
        /// </summary>     
        /// <returns></returns>
        public void DeleteCurrentKpiDate(string currentYear, string kpiTypeID)
        {
            try
            {
                string sta = KPI_DELETE_CURRENTKPI_SQL;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sta))
                {
                    // The year arrives as text, passes through StringExt.ReplaceSqlInjectChar, and
                    // is compared with the integer YEAR(CurTime). It must therefore convert to a
                    // number, such as "2024"; otherwise the database raises an error that is
                    // logged as a data access error.
                    DbInstance.AddInParameter(cmd, "@CurrentYear", DbType.String, Common.Util.StringExt.ReplaceSqlInjectChar(currentYear));
                    // Only rows of this AttendanceID are removed; other IDs keep their dates for
                    // the same year.
                    DbInstance.AddInParameter(cmd, "@AttendanceID", DbType.String, kpiTypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion

        #region 查询异常时间

        /// <summary>
        /// 查询异常时间 SQL
        /// </summary>
        private const string KPI_SELECT_EXCEPTIONTIME_SQL = "SELECT * FROM T_ZalvoLioPliugin_AttendanceCoWorkDate WHERE YEAR(CurTime) = @CurrentYear and AttendanceID=@AttendanceID";

        /// <summary>
        /// 查询异常时间
        /// </summary>
        /// <param name="currentYear">当前年</param>        
        /// <returns></returns>
        public DataTable SelectExceptionTime(int currentYear, string AttendanceID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(KPI_SELECT_EXCEPTIONTIME_SQL))
                {
                    // Here the year is bound as Int32, unlike the text year used by
                    // DeleteCurrentKpiDate.
                    DbInstance.AddInParameter(cmd, "@CurrentYear", DbType.Int32, currentYear);
                    DbInstance.AddInParameter(cmd, "@AttendanceID", DbType.String, AttendanceID);
                    // GetExceptionTime reads CurTime and IsAdd from each row. A year with no dates
                    // for this ID gives an empty table, which GetExceptionTime turns into "{}".
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new Common.Exception.ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
