/*
 * Reads and writes the per-date rows of CRM_MyTaskColKpiDate, each holding a date in CurTime and
 * an integer IsAdd flag, and works out a festival's date for a given year from CRM_SolarMonthData.
 * Every method builds one parameterized statement, runs it through the inherited DbInstance and
 * shares one failure handler. CrmCustomException passes through untouched. Database errors and all
 * other errors are logged with a resource message plus the full exception, then rethrown as
 * ProgramException carrying only the original message. InsertExceptionTimeSetting only appends, so
 * replacing a year's dates takes DeleteCurrentKpiDate first and then one insert per date.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    public class ExceptionTimeManagerDAL : CrmDalBase
    {

        #region 显示异常时间列表
        /// <summary>
        /// 显示异常的时间
        /// </summary>
        /// <param name="currentYear"></param>
        /// <returns></returns>
        public DataTable SelectExceptionTime(int currentYear)
        {
            try { 
                    // YEAR(CurTime) matches every row of the requested year whatever its day or
                    // time of day; a year with no rows gives an empty table.
                    string sql = "SELECT * FROM CRM_MyTaskColKpiDate WHERE YEAR(CurTime) = @CurrentYear";
                    using (DbCommand oCmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(oCmd, "@CurrentYear", DbType.Int32, currentYear);
                        // Only the first table of the data set is returned, holding all columns of
                        // the matching rows.
                        return DbInstance.ExecuteDataSet(oCmd).Tables[0];
                    }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                // DbException is caught before the general Exception so that data access failures
                // get their own message in the log. Both branches keep only exp.Message in the
                // thrown ProgramException, so the stack trace survives only in the log entry.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region 显示异常的时间
        /// <summary>
        /// 显示异常的时间
        /// </summary>
        /// <param name="dt">日期</param>
        /// <returns></returns>
        public IDataReader SelectExceptionTime(DateTime dt)
        {
            try
            {
                // CurTime is matched by exact equality, so a dt carrying a time of day only finds
                // a row stored with that same time.
                string sql = "SELECT CurTime,IsAdd FROM CRM_MyTaskColKpiDate WHERE CurTime = @CurTime";

                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(oCmd, "@CurTime", DbType.DateTime, dt);

                    // The reader is handed back open while the command is disposed when the using
                    // block ends; the caller owns the reader and must dispose it.
                    return DbInstance.ExecuteReader(oCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region 异常时间保存
        /// <summary>
        /// 异常时间保存
        /// </summary>
        /// <param name="exceptionTime">异常时间</param>
        /// <param name="isworkday"> true添加,false不添加</param>
        /// <returns></returns>
        public void InsertExceptionTimeSetting(DateTime exceptionTime, bool isworkday)
        {
            try
            {
                // The statement does not look for an existing row with the same date before
                // inserting.
                string sql = "INSERT INTO CRM_MyTaskColKpiDate (CurTime,IsAdd) VALUES (@ExceptionTime,@IsAdd)";

                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(oCmd, "@ExceptionTime", DbType.DateTime, exceptionTime);
                    // The bool is stored as an integer flag: true becomes 1 and false becomes 0.
                    DbInstance.AddInParameter(oCmd, "@IsAdd", DbType.Int32, isworkday ? 1 : 0);
                    DbInstance.ExecuteNonQuery(oCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region 删除当年的记录
        /// <summary>
        /// 删除当年的记录
        /// </summary>
        /// <param name="currentYear"></param>
        /// <returns></returns>
        public void DeleteCurrentKpiDate(string currentYear)
        {
            try
            {
                // Removes every row of the given year, matching the same YEAR(CurTime) filter that
                // SelectExceptionTime(int) reads with.
                string sql = "DELETE FROM CRM_MyTaskColKpiDate WHERE YEAR(CurTime) = @CurrentYear";

                using (DbCommand oCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The year arrives as text, goes through ReplaceSqlInjectChar and is bound as
                    // a string. The server converts it for the comparison with the integer
                    // YEAR(CurTime); text it cannot convert fails the statement, which surfaces as
                    // ProgramException.
                    DbInstance.AddInParameter(oCmd, "@CurrentYear", DbType.String, currentYear.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(oCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion


        #region  获取看板中节日日期
        /// <summary>
        ///  获取看板中节日日期
        /// </summary>
        /// <param name="festival">节日种类</param>
        /// <param name="year">年份</param>
        /// <returns>对应节日日期</returns>
        public DateTime GetChineseFestivalDate(FestivalType festival,Int32 year)
        {
            try
            {
                string dateStr = string.Empty;
                // Chooses a fixed month-and-day string for each of the three festival kinds; any
                // other FestivalType value leaves dateStr empty.
                switch (festival)
                {
                    case FestivalType.Spring://春节
                        dateStr = "2009-12-30";
                        break;
                    case FestivalType.DragonBoat://端午节
                        dateStr = "2009-5-5";
                        break;
                    case FestivalType.MiddleAutumn://中秋节
                        dateStr = "2009-8-15";
                        break;
                }

                //查询
                const string QUERY_SQL =
                    @"SELECT 
                    CurDate=DATEADD(d,Presumdays + DATEPART(d,@ComputeDate),'1900-1-30')
                FROM 
                    dbo.CRM_SolarMonthData
                WHERE
                    YearId = @YearId AND 
                    DATEPART(m,@ComputeDate) = monthid";

                // The query takes the month and day parts of the chosen string and finds the
                // CRM_SolarMonthData row for that year and month. It then adds that row's
                // Presumdays plus the day number to the fixed base date in the SQL. For example,
                // Presumdays 100 and day 5 give the base date plus 105 days.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(QUERY_SQL))
                {
                    DbInstance.AddInParameter(cmd, "@YearId", DbType.Int32, year);
                    // The date is sent as text and parsed by DATEPART on the server. If no row
                    // matches, ExecuteScalar yields null and Convert.ToDateTime returns
                    // DateTime.MinValue. A NULL column value instead makes Convert.ToDateTime
                    // throw InvalidCastException, which is rethrown as ProgramException.
                    DbInstance.AddInParameter(cmd, "@ComputeDate", DbType.String, dateStr);

                    //执行语句并分析返回结果
                    return Convert.ToDateTime(DbInstance.ExecuteScalar(cmd));
                }
                
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion
    }
}
