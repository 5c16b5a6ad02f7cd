/*
 * Stores employee points in two tables: a running total per employee in CRM_EmployeeIntegral, and
 * a log of individual awards in CRM_EmployeeIntegralRecord keyed by employee, action,
 * business-object type and object id. Insert and Delete raise or lower the total. IsExistRecord
 * checks the log for a matching entry, InsertIntegralRecord appends one, and SelectIntegralRecord
 * and SelectRateAverage read the entries for one object. SelectEmployeeIntegralRankList passes
 * filtering and paging to a stored procedure. Every method handles errors the same way:
 * CrmCustomException passes through unchanged, and database or other exceptions are logged and
 * rethrown as ProgramException carrying only the original message.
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
    /// <summary>
    /// 积分管理类
    /// </summary>
    public class IntegralManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 增加员工积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="num"></param>
        public void Insert(string employeeId, float num)
        {
            try
            {
                // Upsert in one batch: if the employee already has a row, num is added to it; if
                // not, a row is created with num as the opening total. Example: a total of 10 with
                // num 2.5 becomes 12.5, and an employee with no row gets a new row holding 2.5.
                string sql = @"IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeIntegral WHERE EmployeeId = @EmployeeId)
	                                UPDATE CRM_EmployeeIntegral SET Integral = Integral + @Integral WHERE EmployeeId = @EmployeeId
                                ELSE
	                                INSERT CRM_EmployeeIntegral (EmployeeId,Integral) VALUES(@EmployeeId,@Integral)";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeId);
                    // The float num is sent as DbType.Double, so it is widened before it reaches
                    // the server; the same parameter feeds both the UPDATE and the INSERT branch.
                    this.DbInstance.AddInParameter(dbCommand, "@Integral", DbType.Double , num);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the full exception text under the data-access
                // prefix, then replaced by a ProgramException holding only the message, so callers
                // deal with one exception type.
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error prefix and converted the
                // same way; the original exception object is not passed on as an inner exception.
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 扣除积分
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="num"></param>
        public void Delete(string employeeId, float num)
        {
            try
            {
                // Subtracts num only when the employee already has a row; with no row the batch
                // writes nothing and raises no error. No lower bound is applied, so a total of 3
                // minus num 5 is stored as -2.
                string sql = @"IF EXISTS(SELECT 1 FROM dbo.CRM_EmployeeIntegral WHERE EmployeeId = @EmployeeId)
	                                UPDATE CRM_EmployeeIntegral SET Integral = Integral - @Integral WHERE EmployeeId = @EmployeeId";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeId);
                    // Sent as Double to match Insert, so adding and then removing the same amount
                    // works on the column with the same parameter type.
                    this.DbInstance.AddInParameter(dbCommand, "@Integral", DbType.Double, num);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 判断记录是否存在
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>
        public bool IsExistRecord(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // @ERR serves as an output flag: it is set to 0 first and changed to 1 only if at
                // least one log row matches all four keys, so the caller always reads back a
                // defined value.
                string sql = @" 
                                SET @ERR = 0;
                                IF EXISTS(SELECT 1 
                                    FROM 
                                dbo.CRM_EmployeeIntegralRecord 
                                    WHERE 
                                EmployeeId = @EmployeeId AND Action = @Action AND CobjectType = @CobjectType AND CobjectTypeId = @CobjectTypeId)
                                SET @ERR = 1";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeId);
                    // Enums are stored as their integer values, so the Action and CobjectType
                    // columns hold enum numbers; renumbering either enum would stop existing rows
                    // from matching.
                    this.DbInstance.AddInParameter(dbCommand, "@Action", DbType.Int32, Convert.ToInt32(action));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectTypeId", DbType.String, cobjectId);
                    this.DbInstance.AddOutParameter(dbCommand, "@ERR", DbType.Int32, 14);
                    this.DbInstance.ExecuteNonQuery(dbCommand);

                    // The output value is only available after ExecuteNonQuery has run the batch;
                    // 1 means an entry already exists for this employee, action and object.
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@ERR")) == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 插入积分记录
        /// </summary>
        /// <param name="employeeId"></param>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <param name="Rate"></param>
        /// <param name="Integral"></param>
        public void InsertIntegralRecord(string employeeId, IntegralAction action, CrmBizObjectType cobjectType, string cobjectId, float Rate, float Integral)
        {
            try
            {
                // Appends one log row. There is no duplicate check here; IsExistRecord performs
                // that test as a separate call, so a caller that wants one entry per key
                // combination must call it first.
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
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeId", DbType.String, employeeId);
                    this.DbInstance.AddInParameter(dbCommand, "@Action", DbType.Int32, Convert.ToInt32(action));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectTypeId", DbType.String, cobjectId);
                    // Rate and Integral are sent as DbType.Single, while Insert and Delete send
                    // the running total as Double.
                    this.DbInstance.AddInParameter(dbCommand, "@Rate", DbType.Single, Rate);
                    this.DbInstance.AddInParameter(dbCommand, "@Integral", DbType.Single, Integral);
                    // The timestamp comes from the local clock of the machine running this code
                    // (DateTime.Now), not from the database server.
                    this.DbInstance.AddInParameter(dbCommand, "@Time", DbType.DateTime, DateTime.Now);

                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询积分记录
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>
        public DataTable SelectIntegralRecord(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Returns every log row for one action and business object across all employees;
                // no employee filter is applied.
                string sql = "SELECT * FROM CRM_EmployeeIntegralRecord WHERE Action = @Action AND CobjectType=@CobjectType AND CobjectTypeId = @CobjectTypeId";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Action", DbType.Int32, Convert.ToInt32(action));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectTypeId", DbType.String, cobjectId);

                    // The query's result set is the first table of the returned DataSet; an object
                    // with no log entries gives an empty table rather than null.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 查询积分记录平均系数
        /// </summary>
        /// <param name="action"></param>
        /// <param name="cobjectType"></param>
        /// <param name="cobjectId"></param>
        /// <returns></returns>
        public float SelectRateAverage(IntegralAction action, CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // AVG over the Rate of the matching log rows; when no rows match, SQL returns a
                // single NULL instead of an empty result.
                string sql = "SELECT avg(Rate) as AverageRate FROM CRM_EmployeeIntegralRecord WHERE Action = @Action AND CobjectType=@CobjectType AND CobjectTypeId = @CobjectTypeId";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Action", DbType.Int32, Convert.ToInt32(action));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectType", DbType.Int32, Convert.ToInt32(cobjectType));
                    this.DbInstance.AddInParameter(dbCommand, "@CobjectTypeId", DbType.String, cobjectId);

                    object averageRate = this.DbInstance.ExecuteScalar(dbCommand);
                    // That NULL arrives as DBNull.Value and a missing result as null; both map to
                    // 0, so a caller cannot tell "no entries" apart from an average of exactly 0.
                    if (averageRate != null && averageRate != DBNull.Value)
                    {
                        return Convert.ToSingle(averageRate);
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
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 用员工积分进行排序
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public DataTable SelectEmployeeIntegralRankList(EmployeeIntegralRankFilter filter, out int totalCount)
        {
            try
            {
                // The stored procedure does the filtering, ordering and paging; this method only
                // maps the filter object onto its parameters.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_EmployeeIntegralRankList"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeID", DbType.String, filter.EmployeeID);
                    this.DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, filter.Department);
                    // The point bounds are sent as Decimal, unlike the Double and Single types
                    // used when points are written.
                    this.DbInstance.AddInParameter(dbCommand, "@StartIntegral", DbType.Decimal, filter.StartIntegral);
                    this.DbInstance.AddInParameter(dbCommand, "@EndIntegral", DbType.Decimal, filter.EndIntegral);
                    this.DbInstance.AddInParameter(dbCommand, "@PageIndex", DbType.Int32, filter.PageIndex);
                    this.DbInstance.AddInParameter(dbCommand, "@PageSize", DbType.Int32, filter.PageSize);
                    this.DbInstance.AddOutParameter(dbCommand, "@RowCount", DbType.Int32, 14);

                    // Only the first result set is returned; any further result sets the procedure
                    // produces are ignored.
                    DataTable tableFromDataSet = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // @RowCount is read after ExecuteDataSet has run the procedure, because output
                    // parameter values are only set once execution has finished; it is returned
                    // through totalCount separately from the rows in the table.
                    totalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@RowCount"));

                    return tableFromDataSet;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
