/*
 * Reads and writes car records, car use and maintenance bookings, and car fee lists in the
 * database, with all queries going through DbInstance. Each public method builds one DbCommand,
 * either a stored procedure or inline SQL, binds typed parameters, runs it once and returns a
 * DataTable, a scalar or an output parameter value; UpdateCarState returns nothing. The methods
 * keep no state between calls, except that SelectList writes the total row count back into the
 * filter it was given. All methods share one error path: CrmCustomException passes through
 * unchanged, while database and other exceptions are logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// Car data access derived from CrmDalBase; callers get raw DataTables whose column names come
    /// from the SQL or the stored procedures, so renaming a column in a query changes what every
    /// caller reads.
    /// </summary>
    public class CarManagerDAL : CrmDalBase
    {
        #region 汽车使用情况
        /// <summary>
        /// 获取汽车列表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectList(CarFilter filter)
        {
            // Catch order matters here and below: CrmCustomException is handled first so it is
            // rethrown as is, before the broader handlers could log and wrap it.
            try
            {
                // Paging happens inside spCRM_CarList; this method only passes the page position
                // and size and reads back the total.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CarList"))
                {
                    // PageIndex and PageSize are passed unchanged, so whether the first page is 0
                    // or 1 is decided by the procedure, not here.
                    DbInstance.AddInParameter(dbCommand, "pageindex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(dbCommand, "pagesize", DbType.Int32, filter.PageSize);
                    // The state filter is sent as a string named StateStr, exactly as the caller
                    // built it; nothing here parses or validates it.
                    DbInstance.AddInParameter(dbCommand, "StateStr", DbType.String, filter.State);
                    // The integer value of CheckStateType.CheckPass is always sent; callers cannot
                    // supply another check state.
                    DbInstance.AddInParameter(dbCommand, "CheckPass", DbType.Int32, (int)CheckStateType.CheckPass);
                    // Output parameter sized 4 bytes for one Int32, whose value is copied into
                    // filter.TotalCount after the call.
                    DbInstance.AddOutParameter(dbCommand, "TotalCount", DbType.Int32, 4);

                    // ExecuteDataSet has to finish before the output parameter is read, because
                    // output values are set only once the command has completed; only the first
                    // result table is returned.
                    var result = DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // Added as TotalCount and read back as @TotalCount. The caller learns the
                    // total through this write into its filter object. If the procedure leaves it
                    // unset the value is DBNull, Convert.ToInt32 throws InvalidCastException, and
                    // the general handler below turns that into a ProgramException.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@TotalCount"));

                    return result;
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace of application exceptions.
                throw;
            }
            catch (DbException dbEx)
            {
                // The log entry puts the localized data access message and the full exception text
                // on separate lines.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                // Only the message text crosses into ProgramException; the stack trace and inner
                // details survive only in the log entry written just before.
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // Anything else, including conversion errors from reading parameters, is logged
                // under the unknown error text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 用车统计
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <param name="keywords"></param>
        /// <returns></returns>
        public DataTable UseAnalysisList(DateTime dt1, DateTime dt2, string keywords)
        {
            // Returns one row per car whose plate number contains the keywords, with a State
            // computed per car by fun_CarIsAvailable for the dt1 to dt2 window rather than read
            // from the stored state column.
            try
            {
                // The keywords are a bound parameter concatenated inside SQL, so they cannot alter
                // the statement, but any % or _ they contain still acts as a LIKE wildcard. A null
                // keywords makes the pattern NULL under SQL Server's default null concatenation,
                // and then no rows match. GETDATE() is the database server's clock, not the
                // application's.
                string sql = @"select Id,PlateNumber,dbo.fun_CarIsAvailable(id,@State,@dt1,@dt2,GetDATE()) as State from crm_car where PlateNumber like '%'+@keywords+'%'";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Bound as State, this CheckPass value is the second argument of
                    // fun_CarIsAvailable.
                    DbInstance.AddInParameter(dbCommand, "State", DbType.Int32, (int)CheckStateType.CheckPass);
                    // dt1 and dt2 are sent with their time parts; no day rounding is applied here,
                    // unlike the range methods that call ToMorning and ToLateNight.
                    DbInstance.AddInParameter(dbCommand, "dt1", DbType.DateTime, dt1);
                    DbInstance.AddInParameter(dbCommand, "dt2", DbType.DateTime, dt2);

                    DbInstance.AddInParameter(dbCommand, "keywords", DbType.String, keywords);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 用车统计
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailCarUseApplyList(int carId, DateTime currDate)
        {
            // Lists the use bookings of one car that cover the single day currDate, each with a
            // SignOrCheckState value computed by fun_CarUseSignOrCheckStateCount.
            try
            {
                // convert(varchar(10), x, 101) renders a date as mm/dd/yyyy and drops the time, so
                // DATEDIFF in days compares calendar days. The first branch keeps bookings
                // starting on or before that day and predicted back on or after it: a booking from
                // day D-1 to day D+1 matches currDate on day D, as does one that starts and ends
                // on D. The second branch keeps late returns: ActualReturnDate after
                // PredictReturnDate, started no later than @useTimeEnd, and actually returned on
                // or after that day.
                string sql = @"
                            select 
                                * ,
                                dbo.fun_CarUseSignOrCheckStateCount(@cobjectType,crm_caruse.id,@State1,@State2) AS SignOrCheckState
                            from 
                                CRM_CarUse 
                            where 
                                carid=@id  
                                AND 
                                    (
                                    (DATEDIFF(d,convert(varchar(10),@useTimeStart,101),startusedate) <= 0 and DATEDIFF(d,convert(varchar(10),@useTimeEnd,101),PredictReturnDate) >= 0 ) 
                                    OR
                                    (ActualReturnDate IS NOT NULL AND ActualReturnDate > PredictReturnDate AND @useTimeEnd>=startusedate AND DATEDIFF(d, CONVERT(VARCHAR(10), @useTimeEnd, 101), ActualReturnDate) >= 0)
                                    )
                                AND CheckState <> 3 and iscancel <> 1
                            order by 
                                StartUseDate";
                // The CheckState <> 3 and iscancel <> 1 tests also drop rows where either column
                // is NULL, since a comparison with NULL is never true; results are ordered by
                // StartUseDate.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, carId);
                    // Start and end get the same value, so the window is one day. The second
                    // branch compares @useTimeEnd with startusedate including the time, so a
                    // currDate at midnight fails that branch for a booking that starts later the
                    // same day.
                    DbInstance.AddInParameter(dbCommand, "useTimeStart", DbType.DateTime, currDate);
                    DbInstance.AddInParameter(dbCommand, "useTimeEnd", DbType.DateTime, currDate);
                    // The object type and both state arguments go to
                    // fun_CarUseSignOrCheckStateCount. Both states are set to CheckBefore.
                    DbInstance.AddInParameter(dbCommand, "cobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CarUseApplyBill));
                    DbInstance.AddInParameter(dbCommand, "State1", DbType.Int32, (int)CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(dbCommand, "State2", DbType.Int32, (int)CheckStateType.CheckBefore);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 用车统计明细
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailMaintainList(int carId, DateTime currDate)
        {
            // Same single-day coverage query as UseAnalysisDataDetailCarUseApplyList, run on
            // maintenance records, with MaintainStartDate, MaintainEndDate and ActualCompleteDate
            // in the roles of start, predicted return and actual return; every MaintainType is
            // included.
            try
            {
                // An overrun counts when ActualCompleteDate is later than MaintainEndDate; the
                // record then stays listed for each day up to its completion day, provided it
                // started no later than @useTimeEnd.
                string sql = @"
                            select 
                                * ,
                                dbo.fun_CarUseSignOrCheckStateCount(@cobjectType,CRM_CarMaintain.id,@State1,@State2) AS SignOrCheckState
                            from 
                                CRM_CarMaintain 
                            where 
                                carid=@id  
                                AND 
                                    (
                                    (DATEDIFF(d,convert(varchar(10),@useTimeStart,101),MaintainStartDate) <= 0 and DATEDIFF(d,convert(varchar(10),@useTimeEnd,101),MaintainEndDate) >= 0 ) 
                                    OR
                                    (ActualCompleteDate IS NOT NULL AND ActualCompleteDate > MaintainEndDate AND @useTimeEnd>=MaintainStartDate AND DATEDIFF(d, CONVERT(VARCHAR(10), @useTimeEnd, 101), ActualCompleteDate) >= 0)
                                    )
                                AND CheckState <> 3 and iscancel <> 1
                            order by 
                                MaintainStartDate";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, carId);
                    DbInstance.AddInParameter(dbCommand, "useTimeStart", DbType.DateTime, currDate);
                    DbInstance.AddInParameter(dbCommand, "useTimeEnd", DbType.DateTime, currDate);
                    // CarMaintainBill is the object type here, so fun_CarUseSignOrCheckStateCount
                    // receives it together with the maintenance row's id instead of a use
                    // application's.
                    DbInstance.AddInParameter(dbCommand, "cobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CarMaintainBill));
                    DbInstance.AddInParameter(dbCommand, "State1", DbType.Int32, (int)CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(dbCommand, "State2", DbType.Int32, (int)CheckStateType.CheckBefore);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据时间统计汽车使用情况
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDateStart"></param>
        /// <param name="currDateEnd"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailTimeByCarUseApplyList(int carId, DateTime currDateStart, DateTime currDateEnd)
        {
            // Finds use bookings of one car whose CheckState equals CheckPass and whose planned
            // span overlaps the given range.
            try
            {
                // The four BETWEEN tests together catch any overlap of the span StartUseDate to
                // PredictReturnDate with the range: a booking starting or ending inside the range
                // meets one of the first two tests, and a booking that encloses the range meets
                // the last two. BETWEEN is inclusive, so a booking ending exactly at
                // @currDateStart still counts. A NULL PredictReturnDate leaves only the first test
                // able to match, and actual return dates are not considered.
                string sql = @"
                            SELECT * FROM dbo.CRM_CarUse
                                    WHERE carid = @carId and 
                                    (
                                             ( StartUseDate BETWEEN @currDateStart AND @currDateEnd )
                                          OR ( PredictReturnDate BETWEEN @currDateStart AND @currDateEnd )
                                          OR ( @currDateStart BETWEEN StartUseDate AND  PredictReturnDate )
                                          OR ( @currDateEnd BETWEEN StartUseDate AND PredictReturnDate )
                                    )
                                    and CheckState = @CheckState and IsCancel <> 1
                            order by 
                                StartUseDate";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "carId", DbType.Int32, carId);
                    // The bounds go through ToMorning and ToLateNight before binding, so the SQL
                    // compares against the adjusted values rather than the exact times the caller
                    // passed.
                    DbInstance.AddInParameter(dbCommand, "currDateStart", DbType.DateTime, currDateStart.ToMorning());
                    DbInstance.AddInParameter(dbCommand, "currDateEnd", DbType.DateTime, currDateEnd.ToLateNight());
                    // An equality test against CheckPass, unlike the CheckState <> 3 exclusion in
                    // the single-day queries.
                    DbInstance.AddInParameter(dbCommand, "CheckState", DbType.Int32, (int)ZalvoLio.Model.CheckStateType.CheckPass);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }
        /// <summary>
        /// 根据时间统计汽车使用情况
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDateStart"></param>
        /// <param name="currDateEnd"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailTimeByMaintainList(int carId, DateTime currDateStart, DateTime currDateEnd, CarMaintainType type)
        {
            // Maintenance counterpart of the use booking range query: the same four-way overlap
            // test on MaintainStartDate and MaintainEndDate, limited to one MaintainType.
            try
            {
                string sql = @"
                            SELECT * FROM dbo.CRM_CarMaintain
                                    WHERE carid = @carId and 
                                    (
                                             ( MaintainStartDate BETWEEN @currDateStart AND @currDateEnd )
                                          OR ( MaintainEndDate BETWEEN @currDateStart AND @currDateEnd )
                                          OR ( @currDateStart BETWEEN MaintainStartDate AND  MaintainEndDate )
                                          OR ( @currDateEnd BETWEEN MaintainStartDate AND MaintainEndDate )
                                    )
                                    and CheckState = @CheckState and MaintainType = @MaintainType and iscancel <> 1
                            order by 
                                MaintainStartDate";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "carId", DbType.Int32, carId);
                    DbInstance.AddInParameter(dbCommand, "currDateStart", DbType.DateTime, currDateStart.ToMorning());
                    DbInstance.AddInParameter(dbCommand, "currDateEnd", DbType.DateTime, currDateEnd.ToLateNight());
                    DbInstance.AddInParameter(dbCommand, "CheckState", DbType.Int32, (int)CheckStateType.CheckPass);
                    // The enum is bound as its integer value; ActualCompleteDate is not
                    // considered, so an overrun past MaintainEndDate does not widen the match.
                    DbInstance.AddInParameter(dbCommand, "MaintainType", DbType.Int32, (int)type);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
        #region 汽车档案管理 使用

        /// <summary>
        /// 新增
        /// </summary>
        /// <param name="car"></param>
        /// <returns></returns>
        public int InsertCar(Car car)
        {
            // Creates a car through spCRM_CarAdd; the int returned is whatever the procedure
            // writes into its returnvalue output parameter, so its meaning is set there.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CarAdd"))
                {
                    // Each property maps to a procedure parameter by name, and the names must
                    // match the procedure's declarations; a new Car field needs a parameter here
                    // and in UpdateCar.
                    DbInstance.AddInParameter(dbCommand, "PlateNumber", DbType.String, car.PlateNumber);
                    DbInstance.AddInParameter(dbCommand, "PlateMode", DbType.String, car.PlateMode);
                    DbInstance.AddInParameter(dbCommand, "EngineNumber", DbType.String, car.EngineNumber);
                    DbInstance.AddInParameter(dbCommand, "BuyDate", DbType.DateTime, car.BuyDate);
                    DbInstance.AddInParameter(dbCommand, "BuyPrice", DbType.Decimal, car.BuyPrice);
                    DbInstance.AddInParameter(dbCommand, "PerKMFee", DbType.Decimal, car.PerKMFee);
                    DbInstance.AddInParameter(dbCommand, "YearDetectionMonth", DbType.Int32, car.YearDetectionMonth);
                    DbInstance.AddInParameter(dbCommand, "YearDetectionDay", DbType.Int32, car.YearDetectionDay);
                    DbInstance.AddInParameter(dbCommand, "RemindEnable", DbType.Boolean, car.RemindEnable);
                    DbInstance.AddInParameter(dbCommand, "OfflineSendSms", DbType.Boolean, car.OfflineSendSms);
                    DbInstance.AddInParameter(dbCommand, "RemindInterval", DbType.Int32, car.RemindInterval);
                    DbInstance.AddInParameter(dbCommand, "PassengerNumber", DbType.Int32, car.PassengerNumber);
                    // car.State is sent as given, while SelectState and SelectCarById return a
                    // State computed by fun_CarIsAvailable rather than a stored value.
                    DbInstance.AddInParameter(dbCommand, "state", DbType.Int32, car.State);
                    DbInstance.AddInParameter(dbCommand, "DriverTypeId", DbType.String, car.DriverTypeId);
                    DbInstance.AddInParameter(dbCommand, "Phone", DbType.String, car.Phone);
                    DbInstance.AddInParameter(dbCommand, "remark", DbType.String, car.Remark);
                    // Insert records the creator; UpdateCar sends EditorTypeId instead and leaves
                    // creator data out.
                    DbInstance.AddInParameter(dbCommand, "CreatorTypeId", DbType.String, car.CreatorTypeId);
                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Read only after ExecuteNonQuery has run; a DBNull value fails the conversion
                    // and ends up as a ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查找汽车总数
        /// </summary>
        /// <returns></returns>
        public int SelectCarTotal()
        {
            // count(ID) counts every car row with a non-null ID, whatever its state; ExecuteScalar
            // returns that single count, which is 0 for an empty table.
            try
            {
                string sql = "select count(ID) from CRM_Car";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbCommand));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 编辑汽车
        /// </summary>
        /// <param name="userTypeId">当前操作人TypeId</param>
        /// <param name="car"></param>
        /// <returns></returns>
        public int UpdateCar(string userTypeId, Car car)
        {
            // Every listed field is sent on each call through spCRM_CarEdit; this method has no
            // path for updating only changed fields.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CarEdit"))
                {
                    // car.Id selects the row to edit, while userTypeId, not any property of car,
                    // identifies who made the change.
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, car.Id);
                    DbInstance.AddInParameter(dbCommand, "PlateNumber", DbType.String, car.PlateNumber);
                    DbInstance.AddInParameter(dbCommand, "PlateMode", DbType.String, car.PlateMode);
                    DbInstance.AddInParameter(dbCommand, "EngineNumber", DbType.String, car.EngineNumber);
                    DbInstance.AddInParameter(dbCommand, "BuyDate", DbType.DateTime, car.BuyDate);
                    DbInstance.AddInParameter(dbCommand, "BuyPrice", DbType.Decimal, car.BuyPrice);
                    DbInstance.AddInParameter(dbCommand, "PerKMFee", DbType.Decimal, car.PerKMFee);
                    DbInstance.AddInParameter(dbCommand, "YearDetectionMonth", DbType.Int32, car.YearDetectionMonth);
                    DbInstance.AddInParameter(dbCommand, "YearDetectionDay", DbType.Int32, car.YearDetectionDay);
                    DbInstance.AddInParameter(dbCommand, "RemindEnable", DbType.Boolean, car.RemindEnable);
                    DbInstance.AddInParameter(dbCommand, "OfflineSendSms", DbType.Boolean, car.OfflineSendSms);
                    DbInstance.AddInParameter(dbCommand, "RemindInterval", DbType.Int32, car.RemindInterval);
                    DbInstance.AddInParameter(dbCommand, "PassengerNumber", DbType.Int32, car.PassengerNumber);
                    DbInstance.AddInParameter(dbCommand, "state", DbType.Int32, car.State);
                    DbInstance.AddInParameter(dbCommand, "DriverTypeId", DbType.String, car.DriverTypeId);
                    DbInstance.AddInParameter(dbCommand, "Phone", DbType.String, car.Phone);
                    DbInstance.AddInParameter(dbCommand, "remark", DbType.String, car.Remark);
                    DbInstance.AddInParameter(dbCommand, "EditorTypeId", DbType.String, userTypeId);
                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);

                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除汽车
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteCar(int id)
        {
            // The removal and any checks before it happen in spCRM_CarRemove; the int returned is
            // its returnvalue output.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CarRemove"))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    DbInstance.AddOutParameter(dbCommand, "returnvalue", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取汽车详细信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectCarById(int id)
        {
            try
            {
                // LEFT JOINs keep the car when the driver, creator or editor has no matching
                // employee, leaving DriverName, CreateName or EditorName NULL; if several
                // employees shared a TypeID the car row would repeat. State is computed by
                // fun_CarIsAvailable, with getdate() as every time argument, so it is evaluated at
                // the server's current time and is not the state column that UpdateCarState
                // writes.
                string sql = @"select 
                                    a.ID, 
                                    a.PlateNumber, 
                                    a.PlateMode, 
                                    a.EngineNumber, 
                                    a.BuyDate, 
                                    a.BuyPrice, 
                                    a.PerKMFee, 
                                    a.YearDetectionMonth, 
                                    a.YearDetectionDay, 
		                            a.RemindEnable, 
		                            a.RemindInterval, 
		                            a.OfflineSendSms, 		
                                    a.PassengerNumber, 
                                    dbo.fun_CarIsAvailable(a.id,@CheckPass,getdate(),getdate(),GETDATE()) as State, 
                                    a.DriverTypeId, 
                                    a.Phone, 
                                    a.Remark, 
                                    a.CreatorTypeID, 
                                    a.CreateTime,
                                    b.name as DriverName,
                                    a.EditorTypeId,ed.Name as EditorName,c.name as CreateName,a.ModifyDate
                                from 
                                    crm_car as a 
                                    LEFT JOIN CRM_Employee as b ON a.DriverTypeID=b.TypeID 
                                    LEFT JOIN CRM_EMPLOYEE AS c ON a.CreatorTypeID=c.TypeID
                                    LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                where 
                                    a.id=@id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "Id", DbType.Int32, id);
                    // CheckPass feeds only the State computation in the select list.
                    DbInstance.AddInParameter(dbCommand, "CheckPass", DbType.Int32, (int)CheckStateType.CheckPass);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 更改车辆状态
        /// </summary>
        public void UpdateCarState(int id, int state)
        {
            // Writes the state column directly, without a stored procedure; the affected row count
            // is ignored, so an unknown id changes nothing and raises no error.
            try
            {
                string sql = "update crm_car set state = @State where id=@Id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "Id", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "State", DbType.Int32, state);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 获取汽车状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int SelectState(int id)
        {
            try
            {
                // The server clock is used for all three time arguments, so the result is
                // availability at this moment.
                string sql = "select dbo.fun_CarIsAvailable(id,@CheckPass,GETDATE(),GETDATE(),GETDATE()) as State from CRM_Car where id=@id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "Id", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "CheckPass", DbType.Int32, (int)CheckStateType.CheckPass);
                    object obj = DbInstance.ExecuteScalar(dbCommand);
                    // ExecuteScalar returns null only when no car row matches, which is reported
                    // as -1. A NULL from the function arrives as DBNull instead; Convert.ToInt32
                    // rejects it, so it ends as a ProgramException.
                    if (obj == null)
                        return -1;
                    return Convert.ToInt32(obj);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取汽车状态
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int IsAvailable(int id, DateTime? time1, DateTime? time2)
        {
            // Asks spCRM_CarIsAvailable about the car for the time1 to time2 window and returns
            // the procedure's outState output.
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CarIsAvailable"))
                {
                    DbInstance.AddInParameter(dbCommand, "carid", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "carusestate", DbType.Int32, (int)CheckStateType.CheckPass);
                    // time1 and time2 are nullable but must both have values: .Value on a null
                    // throws InvalidOperationException, which the general handler logs and wraps
                    // as a ProgramException.
                    DbInstance.AddInParameter(dbCommand, "startdate", DbType.DateTime, time1.Value);
                    DbInstance.AddInParameter(dbCommand, "enddate", DbType.DateTime, time2.Value);
                    DbInstance.AddOutParameter(dbCommand, "outState", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@outState"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 尝试用车时间
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable TryUseTime(int id, DateTime? time1, DateTime? time2)
        {
            // SELECT without FROM always yields one row, so the table holds one row with one
            // unnamed column containing the fun_CarTryUseTime result.
            try
            {
                string sql = @"SELECT dbo.fun_CarTryUseTime(@id,@checkstate,@startdate,@enddate,getdate())";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    DbInstance.AddInParameter(dbCommand, "checkstate", DbType.Int32, (int)CheckStateType.CheckPass);
                    // The nullable times are bound directly here, whereas IsAvailable dereferences
                    // them first.
                    DbInstance.AddInParameter(dbCommand, "startdate", DbType.DateTime, time1);
                    DbInstance.AddInParameter(dbCommand, "enddate", DbType.DateTime, time2);
                    DbInstance.AddInParameter(dbCommand, "Now", DbType.DateTime, DateTime.Now);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region 车辆费用列表

        /// <summary>
        /// Lists car fees through spCRM_CarDetectionFeeList, filtering by keywords, viewer,
        /// employee, car, fee type, predicted and actual cost ranges and a date range; every filter
        /// field is sent even when unset, leaving null handling to the procedure.
        /// </summary>
        public DataTable GetFeeList(CarFeeListFilter filter)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_CarDetectionFeeList"))
                {
                    // Null or whitespace keywords are sent as an empty string; any other keywords
                    // go through ReplaceSqlInjectChar first.
                    DbInstance.AddInParameter(dbCommand, "keyWords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    // CurrentUserTypeID identifies the viewing user and is separate from the
                    // EmployeeTypeID filter below.
                    DbInstance.AddInParameter(dbCommand, "ViewEmployeeTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(dbCommand, "PredictCostStart", DbType.Decimal, filter.PredictCost_Start);
                    DbInstance.AddInParameter(dbCommand, "PredictCostEnd", DbType.Decimal, filter.PredictCost_End);

                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(dbCommand, "carid", DbType.Int32, filter.CarID);
                    // FeeType is a nullable enum: when it has a value it is cast to its integer,
                    // otherwise the null itself is bound.
                    if (filter.FeeType == null)
                        DbInstance.AddInParameter(dbCommand, "FeeType", DbType.Int32, filter.FeeType);
                    else
                        DbInstance.AddInParameter(dbCommand, "FeeType", DbType.Int32, (int)filter.FeeType.Value);
                    DbInstance.AddInParameter(dbCommand, "ActuaCostStart", DbType.Decimal, filter.ActuaCost_Start);
                    DbInstance.AddInParameter(dbCommand, "ActuaCostEnd", DbType.Decimal, filter.ActuaCost_End);

                    // Each date bound is adjusted only when present, with ToMorning for the start
                    // and ToLateNight for the end; a missing bound is sent as null.
                    DbInstance.AddInParameter(dbCommand, "startTime", DbType.DateTime, filter.StartTime == null ? (DateTime?)null : filter.StartTime.Value.ToMorning());
                    DbInstance.AddInParameter(dbCommand, "endTime", DbType.DateTime, filter.EndTime == null ? (DateTime?)null : filter.EndTime.Value.ToLateNight());
                    // CheckPass is always passed as the state value; callers cannot choose
                    // another.
                    DbInstance.AddInParameter(dbCommand, "checkStateVal", DbType.Int32, (int)CheckStateType.CheckPass);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
