/*
 * Runs the SQL behind employee points against three tables. CRM_EmployeeIntegral holds each
 * employee's running total, CRM_EmployeeDayIntegral holds one row per employee per day, and
 * CRM_EmployeeIntegralRecord holds scoring records keyed by employee, action, object type and
 * object ID. Insert and both Delete overloads change the total and daily rows together in one
 * batch. IsExistRecord, InsertIntegralRecord, SelectIntegralRecord and SelectRateAverage work on
 * the record table, and SelectEmployeeIntegralRankList calls a stored procedure for one page of
 * rankings. Enums are bound as their integer values. Database errors are logged as data access
 * errors and other errors as unknown ones, and both are rethrown as ProgramException.
 */
using System;
using System.Linq;
using ZalvoLio.Common;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.PubBusiness.Integral
{
    public class IntegralManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 插入员工积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="num"></param>
        public void Insert(string employeeId, float num)
        {
            try
            {
                // Only the date part is kept, so every call on the same calendar day adds to the
                // same daily row. The string is bound as a DateTime parameter below.
                string day = DateTime.Now.ToShortDateString();
                // Two upserts run in one batch. The first adds @Integral to the employee's total,
                // or creates the total with that value. The second does the same for today's row.
                // For example, a total of 10 with num 5 becomes 15, and the day's row grows by 5
                // as well.
                string sql = @"
                                IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeIntegral WHERE EmployeeId = @EmployeeId)
	                                UPDATE CRM_EmployeeIntegral SET Integral = Integral + @Integral WHERE EmployeeId = @EmployeeId
                                ELSE
	                                INSERT CRM_EmployeeIntegral (EmployeeId,Integral) VALUES(@EmployeeId,@Integral)

                                IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeDayIntegral WHERE EmployeeID=@EmployeeId AND [Day]=@Day)
	                                UPDATE dbo.CRM_EmployeeDayIntegral SET Integral=Integral+@Integral WHERE EmployeeID=@EmployeeId  AND [Day]=@Day
                                ELSE
	                                INSERT INTO dbo.CRM_EmployeeDayIntegral
	                                        ( EmployeeID, Integral, Day )
	                                VALUES  ( @EmployeeId,@Integral,@Day)
                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // One binding of @EmployeeId serves both upserts, so the total row and the
                    // daily row always refer to the same employee.
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(cmd, "@Integral", DbType.Double, num);
                    DbInstance.AddInParameter(cmd, "@Day", DbType.DateTime, day);
                    DbInstance.ExecuteNonQuery(cmd);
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
        /// 减少员工积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="num"></param>
        public void Delete(string employeeId, float num)
        {
            // Built the same way as in Insert, so a reduction lands on the same daily row that
            // today's increases went to.
            string day = DateTime.Now.ToShortDateString();
            try
            {
                // Subtracts @Integral from the total and from today's row, then sets either one to
                // 0 if it went negative. For example, a total of 3 minus 5 gives -2, which is
                // reset to 0. Each negative check sits outside its IF EXISTS. When no row exists,
                // the subquery yields NULL, the comparison is not true, and nothing is changed or
                // created, so a reduction never inserts a row.
                string sql = @"IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeIntegral WHERE EmployeeId = @EmployeeId)
	                                UPDATE CRM_EmployeeIntegral SET Integral = Integral - @Integral WHERE EmployeeId = @EmployeeId
                                    if(select Integral from CRM_EmployeeIntegral where EmployeeId = @EmployeeId)<0
                                        UPDATE CRM_EmployeeIntegral SET Integral = 0 WHERE EmployeeId = @EmployeeId

                                IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeDayIntegral WHERE EmployeeID=@EmployeeId AND [Day]=@Day)
	                                UPDATE dbo.CRM_EmployeeDayIntegral SET Integral=Integral-@Integral WHERE EmployeeID=@EmployeeId  AND [Day]=@Day
                                    if(select Integral from dbo.CRM_EmployeeDayIntegral where EmployeeId = @EmployeeId AND [Day]=@Day)<0
                                        UPDATE dbo.CRM_EmployeeDayIntegral SET Integral = 0 WHERE EmployeeId = @EmployeeId AND [Day]=@Day
                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(cmd, "@Integral", DbType.Double, num);
                    // Same date-only value as in Insert, bound as DateTime, so it matches the
                    // [Day] stored by earlier increases on the same day.
                    DbInstance.AddInParameter(cmd, "@Day", DbType.DateTime, day);
                    DbInstance.ExecuteNonQuery(cmd);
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
        /// 清除积分
        /// </summary>
        /// <param name="employeeId"></param>
        public void Delete(string employeeId)
        {
            try
            {
                // Keeps the total row but sets it to 0. Deletes every daily row of the employee
                // for all days, so per-day history is gone after this call.
                string sql = @"IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeIntegral WHERE EmployeeId = @EmployeeId)
	                                UPDATE CRM_EmployeeIntegral SET Integral = 0 WHERE EmployeeId = @EmployeeId
                                delete from dbo.CRM_EmployeeDayIntegral where EmployeeId = @EmployeeId
                                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeId);
                    DbInstance.ExecuteNonQuery(cmd);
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
        /// 添加积分之前判断是否添加过
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        public bool IsExistRecord(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // @ERR starts at 0 and becomes 1 only when a record matches all four keys. The
                // answer comes back through the output parameter rather than a result set.
                string sql = @" 
                                SET @ERR = 0;
                                IF EXISTS(SELECT 1 
                                    FROM 
                                dbo.CRM_EmployeeIntegralRecord 
                                    WHERE 
                                EmployeeId = @EmployeeId AND Action = @Action AND CobjectType = @CobjectType AND CobjectTypeId = @CobjectTypeId)
                                SET @ERR = 1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // These are the same four keys, bound the same way, that InsertIntegralRecord
                    // writes, so a row inserted there is found here.
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(cmd, "@Action", DbType.Int32, Convert.ToInt32(action));
                    DbInstance.AddInParameter(cmd, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    DbInstance.AddInParameter(cmd, "@CobjectTypeId", DbType.String, cobjectId);
                    // Output parameter that carries the 0/1 flag back to this method once the
                    // command has run.
                    DbInstance.AddOutParameter(cmd, "@ERR", DbType.Int32, 14);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Any value other than 1 counts as no record.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ERR")) == 1;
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
        /// 添加积分记录表
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        public void InsertIntegralRecord(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId, float Rate, float Integral)
        {
            try
            {
                // Writes one record row without looking for an existing one; IsExistRecord is the
                // separate check for the same four keys.
                string sql = @"INSERT INTO dbo.CRM_EmployeeIntegralRecord
	                                    (EmployeeId,
	                                    Action,
	                                    CobjectType,
	                                    CobjectTypeId,
	                                    Rate,
	                                    Integral,
	                                    Time) 
		                                    VALUES(
	                                    @EmployeeId,
	                                    @Action,
	                                    @CobjectType,
	                                    @CobjectTypeId,
	                                    @Rate,
	                                    @Integral,
	                                    @Time)";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(cmd, "@Action", DbType.Int32, Convert.ToInt32(action));
                    DbInstance.AddInParameter(cmd, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    DbInstance.AddInParameter(cmd, "@CobjectTypeId", DbType.String, cobjectId);
                    // Rate and Integral are bound as Single, matching their float arguments.
                    DbInstance.AddInParameter(cmd, "@Rate", DbType.Single, Rate);
                    DbInstance.AddInParameter(cmd, "@Integral", DbType.Single, Integral);
                    // Full date and time of the call, unlike the date-only @Day used for the daily
                    // totals.
                    DbInstance.AddInParameter(cmd, "@Time", DbType.DateTime, DateTime.Now);
                    DbInstance.ExecuteNonQuery(cmd);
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
        /// 根据action和公司或客户ID查出积分记录表
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectId"></param>
        public DataTable SelectIntegralRecord(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Filters by action and object only, not by employee, so rows from every employee
                // come back; GetIntegralRecord in IntegralManager narrows them in memory.
                string sql = "SELECT * FROM CRM_EmployeeIntegralRecord WHERE Action = @Action AND CobjectType=@CobjectType AND CobjectTypeId = @CobjectTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Action", DbType.Int32, Convert.ToInt32(action));
                    DbInstance.AddInParameter(cmd, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    DbInstance.AddInParameter(cmd, "@CobjectTypeId", DbType.String, cobjectId);
                    // The first table of the DataSet holds the query result, and it is an empty
                    // table when nothing matches.
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return result;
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
        /// 获得公司或者客户评分的平均值
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>

        public float SelectRateAverage(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Averages Rate over all employees' records for this action and object. When no
                // row matches, AVG yields NULL.
                string sql = "SELECT avg(Rate) as AverageRate FROM CRM_EmployeeIntegralRecord WHERE Action = @Action AND CobjectType=@CobjectType AND CobjectTypeId = @CobjectTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Action", DbType.Int32, Convert.ToInt32(action));
                    DbInstance.AddInParameter(cmd, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    DbInstance.AddInParameter(cmd, "@CobjectTypeId", DbType.String, cobjectId);
                    object average = DbInstance.ExecuteScalar(cmd);
                    // Null or DBNull means no rows matched and maps to 0; otherwise the scalar is
                    // converted, so rates 3, 4 and 5 give 4.
                    if (average != null && average != DBNull.Value)
                    {
                        return Convert.ToSingle(average);
                    }
                    return 0;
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
        /// 获得某个时间段的积分排行
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeIntegralRankList(EmployeeIntegralRankFilter filter, out int totalCount)
        {
            try
            {
                // This method only binds filter fields; the procedure applies the employee,
                // department, points range, date range, active flag and paging.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_EmployeeIntegralRankList"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeID", DbType.String, filter.EmployeeID);
                    DbInstance.AddInParameter(cmd, "@Department", DbType.String, filter.Department);
                    DbInstance.AddInParameter(cmd, "@StartIntegral", DbType.Decimal, filter.StartIntegral);
                    DbInstance.AddInParameter(cmd, "@EndIntegral", DbType.Decimal, filter.EndIntegral);
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddInParameter(cmd, "@BeginDate", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@EndDate", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@HasActive", DbType.Boolean, filter.hasActive);
                    // Output parameter read back as totalCount for the caller's pager.
                    DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 14);
                    DataTable dtResult = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Read only after ExecuteDataSet has run the procedure, because output
                    // parameter values are not set before execution.
                    totalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RowCount"));
                    return dtResult;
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
