/*
 * Data access for the CRM_MyTaskColKpiDate table, where each row holds a date (CurTime), an IsAdd
 * flag and a scheme key (KpiTypeID), plus one lookup against CRM_SolarMonthData. Each method
 * builds a parameterized SQL command on the base class's DbInstance, runs it, and returns a
 * DataTable, a reader, a flag, a date or nothing; where the scheme ID is used, it is sent as a
 * string parameter. Queries filter on IsAdd 0, IsAdd 1 or both, and the delete and insert methods
 * are the write side that ExceptionTimeManager.Save calls in delete-then-insert order. Errors are
 * logged with a data-access label for DbException and a generic label otherwise, then wrapped into
 * ProgramException.
 */
using System;
using System.Data;
using ZalvoLio.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 考核异常时间设置数据访问类
    /// </summary>
    public class ExceptionTimeManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 检测时间是否工作
        /// </summary>
        /// <param name="date"></param>
        /// <param name="taskSetSchemeID"></param>
        /// <returns></returns>
        public bool CheckWorkday(DateTime date, int taskSetSchemeID)
        {
            try
            {
                // Only IsAdd 0 rows count, and the match on CurTime is exact, time of day
                // included.
                string comStr = "select 1 from CRM_MyTaskColKpiDate where CurTime=@CurTime and IsAdd=0 and KpiTypeID=@taskSetSchemeID";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "CurTime", DbType.DateTime, date);
                    // The integer scheme ID is sent as text to be compared with KpiTypeID.
                    DbInstance.AddInParameter(comm, "taskSetSchemeID", DbType.String, taskSetSchemeID.ToString());

                    DataSet ds = DbInstance.ExecuteDataSet(comm);
                    // Only the row count is read: any matching row means the date is not a working
                    // day, and an empty result means it is.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        return false;
                    }
                    return true;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // A DbException from the provider is logged under the data-access label; any other
                // exception falls through to the generic label below.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
      
        /// <summary>
        ///获取节假日工作的时间
        /// </summary>
        /// <param name="dt1">开始日期</param>
        /// <param name="dt2">结束日期</param>
        /// <param name="taskSetSchemeID"></param>
        /// <returns></returns>
        public DataTable SelectWorkDayList(DateTime dt1, DateTime dt2, int taskSetSchemeID)
        {
            try
            {
                // This is an inclusive range on both ends, limited to IsAdd 1 rows of one scheme,
                // and it selects only CurTime, the one column the manager reads.
                string comStr = "select CurTime from CRM_MyTaskColKpiDate where CurTime>=@StartDate and CurTime<=@EndDate and IsAdd=1 and KpiTypeID=@taskSetSchemeID";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "@StartDate", DbType.DateTime, dt1);
                    DbInstance.AddInParameter(comm, "@EndDate", DbType.DateTime, dt2);
                    DbInstance.AddInParameter(comm, "@taskSetSchemeID", DbType.String, taskSetSchemeID.ToString());

                    DataSet ds = DbInstance.ExecuteDataSet(comm);
                    // The first table of the DataSet is returned; when nothing matches it is an
                    // empty table rather than null.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///获取异常时间列表（Date型）
        /// </summary>
        /// <param name="dt1">开始日期</param>
        /// <param name="dt2">结束日期</param>
        /// <param name="taskSetSchemeID"></param>
        /// <returns></returns>
        public DataTable SelectExceptionList(DateTime dt1, DateTime dt2, int taskSetSchemeID)
        {
            try
            {
                // Same range query as SelectWorkDayList, but with IsAdd 0.
                string comStr = "select CurTime from CRM_MyTaskColKpiDate where CurTime>=@StartDate and CurTime<=@EndDate and IsAdd=0 and KpiTypeID=@taskSetSchemeID";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "@StartDate", DbType.DateTime, dt1);
                    DbInstance.AddInParameter(comm, "@EndDate", DbType.DateTime, dt2);
                    DbInstance.AddInParameter(comm, "@taskSetSchemeID", DbType.String, taskSetSchemeID.ToString());

                    DataSet ds = DbInstance.ExecuteDataSet(comm);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据年份获取异常时间
        /// </summary>
        /// <param name="currentYear"></param>
        /// <param name="taskSetSchemeID"></param>
        /// <returns></returns>
        public DataTable SelectExceptionTime(int currentYear, int taskSetSchemeID)
        {
            try
            {
                // YEAR(CurTime) picks every row of the calendar year whatever its flag; SELECT *
                // returns all columns, of which the manager reads CurTime and IsAdd.
                string comStr = "SELECT * FROM CRM_MyTaskColKpiDate WHERE YEAR(CurTime) = @CurrentYear and KpiTypeID=@taskSetSchemeID";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    // The year is sent as Int32 here, whereas DeleteCurrentKpiDate sends it as a
                    // string.
                    DbInstance.AddInParameter(comm, "@CurrentYear", DbType.Int32, currentYear);
                    DbInstance.AddInParameter(comm, "@taskSetSchemeID", DbType.String, taskSetSchemeID.ToString());

                    DataSet ds = DbInstance.ExecuteDataSet(comm);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取对应日期的异常时间
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public IDataReader SelectExceptionTime(DateTime dt)
        {
            try
            {
                // There is no scheme filter, so rows of every scheme with exactly this CurTime
                // come back together.
                string comStr = "SELECT CurTime,IsAdd FROM CRM_MyTaskColKpiDate WHERE CurTime = @CurTime";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "@CurTime", DbType.DateTime, dt);

                    // The open reader is handed to the caller, who must close it.
                    return DbInstance.ExecuteReader(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入异常时间设置
        /// </summary>
        /// <param name="exceptionTime"></param>
        /// <param name="isworkday"></param>
        /// <param name="taskSetSchemeID"></param>
        public void InsertExceptionTimeSetting(DateTime exceptionTime,Boolean isworkday, int taskSetSchemeID)
        {
            try
            {
                // This is a plain insert with no existence check, so the same date, flag and
                // scheme inserted twice give two rows; Save avoids this by deleting the year
                // first.
                string comStr = "INSERT INTO CRM_MyTaskColKpiDate (CurTime,IsAdd,KpiTypeID) VALUES (@ExceptionTime,@IsAdd,@taskSetSchemeID)";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "@ExceptionTime", DbType.DateTime, exceptionTime);
                    // The flag is stored as 1 for a workday and 0 for a non-working exception
                    // date, the two values the select queries filter on.
                    DbInstance.AddInParameter(comm, "@IsAdd", DbType.Int32, isworkday ? 1 : 0);
                    DbInstance.AddInParameter(comm, "@taskSetSchemeID", DbType.String, taskSetSchemeID.ToString());

                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除异常设置时间
        /// </summary>
        /// <param name="currentYear"></param>
        /// <param name="taskSetSchemeID"></param>
        public void DeleteCurrentKpiDate(string currentYear, int taskSetSchemeID)
        {
            try
            {
                // Removes rows of both flags for the given year and scheme.
                string comStr = "DELETE FROM CRM_MyTaskColKpiDate WHERE YEAR(CurTime) = @CurrentYear and KpiTypeID=@taskSetSchemeID";

                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "@CurrentYear", DbType.String,currentYear.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(comm, "@taskSetSchemeID", DbType.String, taskSetSchemeID.ToString());
                    DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据年份,中国节假日类型转换为对应的阳历日期
        /// </summary>
        /// <param name="festival">中国节假日类型</param>
        /// <param name="year">年份</param>
        /// <returns></returns>
        public DateTime GetChineseFestivalDate(FestivalType festival,int year)
        {
            try
            {
                // Stays empty for any festival value outside the three cases, and that empty
                // string is then sent as @ComputeDate.
                string strHolidayDate=string.Empty;
                
                // Each case picks a fixed date string, but the query below uses only its month and
                // day; the year comes from the year parameter instead.
                switch (festival)
                {
                    case FestivalType.Spring:      //春节
                        strHolidayDate = "2009-12-30";
                        break;
                    case FestivalType.DragonBoat:
                        strHolidayDate = "2009-5-5";
                        break;
                    case FestivalType.MiddleAutumn:
                        strHolidayDate = "2009-8-15";    
                        break;
                }

                // The month of @ComputeDate selects the CRM_SolarMonthData row for that YearId.
                // The result is the fixed base date plus that row's Presumdays plus the day of
                // @ComputeDate; for example, DragonBoat uses month 5 and day 5, so a row with
                // Presumdays P gives base + P + 5 days.
                string comStr = @"SELECT 
                                    CurDate=DATEADD(d,Presumdays + DATEPART(d,@ComputeDate),'1900-1-30')
                                FROM 
                                    dbo.CRM_SolarMonthData
                                WHERE
                                    YearId = @YearId AND 
                                    DATEPART(m,@ComputeDate) = monthid";

                using (DbCommand comm = DbInstance.GetSqlStringCommand(comStr))
                {
                    DbInstance.AddInParameter(comm, "@YearId", DbType.Int32, year);
                    // The date is sent as a string, and the database converts it inside DATEPART.
                    DbInstance.AddInParameter(comm, "@ComputeDate", DbType.String, strHolidayDate);

                    // ExecuteScalar returns the first column of the first row. When no row matches
                    // it returns null, and Convert.ToDateTime(null) gives DateTime.MinValue
                    // instead of throwing.
                    return Convert.ToDateTime(DbInstance.ExecuteScalar(comm));
                }
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

    }
}
