/*
 * Wraps every car query and update in the OA module behind one data-access class: paged car lists,
 * per-day and per-window usage analysis, car create/edit/delete, state reads and writes,
 * availability checks and the car fee list. Each method builds a stored-procedure or parameterised
 * SQL command through DbInstance, binds its values, executes it, and returns a DataTable, a
 * scalar, or an output parameter converted to int. Several queries pass CheckStateType.CheckPass
 * into the database so that only approved bills count toward a car's state or schedule. Every
 * method uses the same three-step catch chain: CrmCustomException passes through untouched, while
 * database and other failures are logged and rethrown as ProgramException. No state is kept
 * between calls, so the methods can be called in any order.
 */
using System;
using System.Linq;
using ZalvoLio.DAL;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.OA
{
    /// <summary>
    /// Gets DbInstance and Logger from CrmDalBase; nothing in this class holds fields of its own,
    /// so each call opens and disposes its own command.
    /// </summary>
    internal class CarManagerDAL:CrmDalBase
    {
        /// <summary>
        /// 车辆一览表
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectList(CarFilter filter)
        {
            // Paged list: the filter carries page and state input in and gets the total row count
            // back out.
            try
            {
                // The command is disposed when the block exits, including when an exception leaves
                // it, so nothing leaks on the failure paths below.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarList"))
                {
                    DbInstance.AddInParameter(cmd, "pageindex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "pagesize", DbType.Int32, filter.PageSize);
                    // State is sent as a string, so the procedure receives whatever list or code
                    // format the filter holds, unchanged.
                    DbInstance.AddInParameter(cmd, "StateStr", DbType.String, filter.State);
                    // The procedure is told which check-state value means "approved", so it does
                    // not depend on the enum's number itself.
                    DbInstance.AddInParameter(cmd, "CheckPass", DbType.Int32, (int)CheckStateType.CheckPass);
                    // Output parameter of size 4 (an Int32) that the procedure fills with the
                    // unpaged row count.
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 4);

                    // Only the first result set is returned; an output parameter can be read only
                    // after the command has run, so the result is read before the count.
                    DataTable result = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Writes the total back into the caller's filter as a side effect, so the
                    // caller can work out page counts. If the procedure leaves the output as
                    // DBNull, Convert.ToInt32 throws and the general catch below wraps it.
                    filter.TotalCount= Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));
                    return result;
                }
            }
            catch (CrmCustomException)
            {
                // Listed first so custom business exceptions are rethrown unchanged with their
                // stack, rather than being caught and wrapped by the general clause below.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception text, stack included, goes only to the log, prefixed by the
                // localised data-access message.
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                // Callers receive only the message string in a ProgramException with code -1, not
                // the DbException type.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any non-database failure, such as a null filter or a failed conversion, is
                // logged under the unknown-error message.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                // Wrapped the same way as database errors, so callers catch one exception type for
                // every failure in this class.
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 车辆使用分析
        /// </summary>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        public DataTable UseAnalysisList(DateTime dt1, DateTime dt2)
        {
            // Returns one row per car for the window dt1 to dt2, with a computed State column
            // instead of the stored one.
            try
            {
                // Every car row comes back with no WHERE clause; fun_CarIsAvailable gets the
                // approved check state, both window ends and the server's current time, so the
                // State column can change between two calls with the same dates.
                string sql = "select Id,PlateNumber,dbo.fun_CarIsAvailable(id,@State,@dt1,@dt2,GetDATE()) as State from crm_car";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The approved check-state value is bound as @State and is used by the
                    // function, not as a filter on crm_car.
                    DbInstance.AddInParameter(cmd, "State", DbType.Int32, (int)CheckStateType.CheckPass);
                    DbInstance.AddInParameter(cmd, "dt1", DbType.DateTime, dt1);
                    DbInstance.AddInParameter(cmd, "dt2", DbType.DateTime, dt2);
                    // The window is passed as full DateTime values; nothing here trims them to
                    // whole days.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 车辆使用分析详细-派车单列表
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailCarUseApplyList(int carId, DateTime currDate)
        {
            // Lists the car's dispatch bills that touch the single day currDate, each with a
            // signing/check count from fun_CarUseSignOrCheckStateCount.
            try
            {
                // convert(..., 101) formats the date as mm/dd/yyyy and drops the time, so
                // DATEDIFF(d, ...) compares calendar days only. The first branch keeps bills that
                // start on or before that day and are predicted back on or after it. The second
                // branch keeps bills that were returned later than predicted, that started no
                // later than @useTimeEnd (a full timestamp compare), and whose actual return falls
                // on or after the day. Example: a bill predicted back the day before currDate but
                // actually returned on currDate fails the first branch and matches the second.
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

                // The statement runs as text, so changes to the filter are made in this string and
                // not in a stored procedure.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // carid is bound from the caller; a car with no matching bills yields an empty
                    // table, not an error.
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, carId);
                    // useTimeStart and useTimeEnd are both bound to currDate, so the SQL range
                    // collapses to that one day.
                    DbInstance.AddInParameter(cmd, "useTimeStart", DbType.DateTime, currDate);
                    DbInstance.AddInParameter(cmd, "useTimeEnd", DbType.DateTime, currDate);
                    // The business-object type string selects which signing records the function
                    // counts; here they are dispatch-bill records.
                    DbInstance.AddInParameter(cmd, "cobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CarUseApplyBill));
                    //审核或签字前的状态：主要用于签字函数：fun_CarUseSignOrCheckStateCount
                    DbInstance.AddInParameter(cmd, "State1", DbType.Int32, (int)CheckStateType.CheckBefore);
                    // Both state arguments carry CheckBefore, so the signing function counts a single
                    // state.
                    DbInstance.AddInParameter(cmd, "State2", DbType.Int32, (int)CheckStateType.CheckBefore);
                    // Rows come back ordered by StartUseDate, earliest use first.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through; the two clauses below log and wrap the rest.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 车辆使用分析详细-车辆维修计划列表
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDate"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailMaintainList(int carId, DateTime currDate)
        {
            // Same single-day window test as the dispatch-bill list, applied to maintenance plans
            // using MaintainStartDate, MaintainEndDate and ActualCompleteDate.
            try
            {
                // A maintenance plan that overran (ActualCompleteDate later than MaintainEndDate)
                // still appears on each day up to its actual completion, as long as @useTimeEnd is
                // not before its start.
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

                // A new command per call, so the bindings below never carry over from an earlier
                // query.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Both date parameters below get the same currDate, so the query covers
                    // exactly one calendar day.
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, carId);
                    DbInstance.AddInParameter(cmd, "useTimeStart", DbType.DateTime, currDate);
                    DbInstance.AddInParameter(cmd, "useTimeEnd", DbType.DateTime, currDate);
                    // Maintenance bills keep their signing records under CarMaintainBill.
                    DbInstance.AddInParameter(cmd, "cobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CarMaintainBill));
                    //审核或签字前的状态：主要用于签字函数：fun_CarUseSignOrCheckStateCount
                    DbInstance.AddInParameter(cmd, "State1", DbType.Int32, (int)CheckStateType.CheckBefore);
                    // State2 repeats CheckBefore, the same value as State1.
                    DbInstance.AddInParameter(cmd, "State2", DbType.Int32, (int)CheckStateType.CheckBefore);
                    // Ordered by MaintainStartDate, so the earliest plan comes first for timeline
                    // display.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Same catch chain as the other methods: custom exceptions rethrown, the rest
                // logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 用车时刻表-派车单列表
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDateStart"></param>
        /// <param name="currDateEnd"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailTimeByCarUseApplyList(int carId,DateTime currDateStart,DateTime currDateEnd)
        {
            // Returns approved, non-cancelled dispatch bills of one car whose planned span
            // overlaps the time window.
            try
            {
                // BETWEEN is inclusive at both ends, and the four clauses together match any
                // overlap. Example: a bill from 08:00 to 18:00 and a window from 10:00 to 12:00
                // matches through the third clause, because neither end of the bill lies inside
                // the window but the window start lies inside the bill. Only PredictReturnDate is
                // used, so an overrun past the predicted return does not widen the match here.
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

                // Unlike the day-analysis queries, this one keeps only CheckPass bills, so pending
                // bills do not appear on the timetable.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "carId", DbType.Int32, carId);
                    // The window ends are passed through ToMorning and ToLateNight before binding,
                    // so the SQL compares the adjusted timestamps and not the raw caller values.
                    DbInstance.AddInParameter(cmd, "currDateStart", DbType.DateTime, currDateStart.ToMorning());
                    DbInstance.AddInParameter(cmd, "currDateEnd", DbType.DateTime, currDateEnd.ToLateNight());
                    // CheckState must equal the approved value exactly.
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, (int)CheckStateType.CheckPass);
                    // Ordered by StartUseDate for the timetable.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 用车时刻表-维修计划列表
        /// </summary>
        /// <param name="carId"></param>
        /// <param name="currDateStart"></param>
        /// <param name="currDateEnd"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public DataTable UseAnalysisDataDetailTimeByMaintainList(int carId, DateTime currDateStart, DateTime currDateEnd,CarMaintainType type)
        {
            // Same overlap test as the dispatch-bill timetable, over maintenance plans, narrowed
            // further to one maintenance type.
            try
            {
                // Overlap is tested against the planned MaintainStartDate to MaintainEndDate span
                // only; ActualCompleteDate plays no part here.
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

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "carId", DbType.Int32, carId);
                    // Window ends are adjusted the same way as in the dispatch-bill timetable, so
                    // both lists line up on the same range.
                    DbInstance.AddInParameter(cmd, "currDateStart", DbType.DateTime, currDateStart.ToMorning());
                    DbInstance.AddInParameter(cmd, "currDateEnd", DbType.DateTime, currDateEnd.ToLateNight());
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, (int)CheckStateType.CheckPass);
                    // The enum is sent as its int value, so the stored MaintainType numbers must
                    // match CarMaintainType's numbering.
                    DbInstance.AddInParameter(cmd, "MaintainType", DbType.Int32, (int)type);
                    // A car with no approved plans of this type in the window gives an empty
                    // table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through; the other failures are logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }

        }

        /// <summary>
        /// 增加车辆
        /// </summary>
        /// <param name="car"></param>
        /// <returns></returns>
        public int InsertCar(Car car)
        {
            // Every Car property goes to spCRM_CarAdd, and the procedure's int output is returned
            // as is; this class gives that value no meaning of its own.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarAdd"))
                {
                    // Parameter names must match the procedure's parameter list; a renamed or
                    // missing one fails at execution and comes back as a wrapped DbException.
                    DbInstance.AddInParameter(cmd, "PlateNumber", DbType.String, car.PlateNumber);
                    DbInstance.AddInParameter(cmd, "PlateMode", DbType.String, car.PlateMode);
                    DbInstance.AddInParameter(cmd, "EngineNumber", DbType.String, car.EngineNumber);
                    DbInstance.AddInParameter(cmd, "BuyDate", DbType.DateTime, car.BuyDate);
                    DbInstance.AddInParameter(cmd, "BuyPrice", DbType.Decimal, car.BuyPrice);
                    DbInstance.AddInParameter(cmd, "PerKMFee", DbType.Decimal, car.PerKMFee);
                    DbInstance.AddInParameter(cmd, "YearDetectionMonth", DbType.Int32, car.YearDetectionMonth);
                    DbInstance.AddInParameter(cmd, "YearDetectionDay", DbType.Int32, car.YearDetectionDay);
                    // Booleans are bound as DbType.Boolean for the reminder and offline-SMS
                    // switches.
                    DbInstance.AddInParameter(cmd, "RemindEnable", DbType.Boolean, car.RemindEnable);
                    DbInstance.AddInParameter(cmd, "OfflineSendSms", DbType.Boolean, car.OfflineSendSms);
                    DbInstance.AddInParameter(cmd, "RemindInterval", DbType.Int32, car.RemindInterval);
                    DbInstance.AddInParameter(cmd, "PassengerNumber", DbType.Int32, car.PassengerNumber);
                    // The caller-supplied State is stored on insert; reads through SelectCarById
                    // and SelectState compute a state instead of returning this value.
                    DbInstance.AddInParameter(cmd, "state", DbType.Int32, car.State);
                    DbInstance.AddInParameter(cmd, "DriverTypeId", DbType.String, car.DriverTypeId);
                    DbInstance.AddInParameter(cmd, "Phone", DbType.String, car.Phone);
                    DbInstance.AddInParameter(cmd, "remark", DbType.String, car.Remark);
                    // CreatorTypeId is sent only on insert; UpdateCar leaves it out, so an edit
                    // never changes the creator.
                    DbInstance.AddInParameter(cmd, "CreatorTypeId", DbType.String, car.CreatorTypeId);
                    // Size-4 Int32 output holding the procedure's result code.
                    DbInstance.AddOutParameter(cmd, "returnvalue", DbType.Int32, 4);

                    // ExecuteNonQuery is used because the result arrives through the output
                    // parameter, not a result set.
                    DbInstance.ExecuteNonQuery(cmd);
                    // Read after execution; a DBNull output makes Convert.ToInt32 throw, which the
                    // general catch wraps.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 车辆总数
        /// </summary>
        /// <returns></returns>
        public int SelectCarTotal()
        {
            // Counts every car row with no filter on state or cancellation.
            try
            {
                // count(ID) always returns exactly one row, so ExecuteScalar never yields null
                // here; an empty table gives 0.
                string sql = "select count(ID) from CRM_Car";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                // Same catch chain as the rest of the class.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新车辆
        /// </summary>
        /// <param name="car"></param>
        /// <returns></returns>
        public int UpdateCar(Car car)
        {
            // Sends the full Car record to spCRM_CarEdit keyed by car.Id, so every listed column
            // is overwritten, including with null or default values left in the object.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarEdit"))
                {
                    // The id picks the row; what an unknown id does is decided by the procedure
                    // and shows up only through returnvalue.
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, car.Id);
                    DbInstance.AddInParameter(cmd, "PlateNumber", DbType.String, car.PlateNumber);
                    DbInstance.AddInParameter(cmd, "PlateMode", DbType.String, car.PlateMode);
                    DbInstance.AddInParameter(cmd, "EngineNumber", DbType.String, car.EngineNumber);
                    DbInstance.AddInParameter(cmd, "BuyDate", DbType.DateTime, car.BuyDate);
                    DbInstance.AddInParameter(cmd, "BuyPrice", DbType.Decimal, car.BuyPrice);
                    DbInstance.AddInParameter(cmd, "PerKMFee", DbType.Decimal, car.PerKMFee);
                    DbInstance.AddInParameter(cmd, "YearDetectionMonth", DbType.Int32, car.YearDetectionMonth);
                    DbInstance.AddInParameter(cmd, "YearDetectionDay", DbType.Int32, car.YearDetectionDay);
                    DbInstance.AddInParameter(cmd, "RemindEnable", DbType.Boolean, car.RemindEnable);
                    DbInstance.AddInParameter(cmd, "OfflineSendSms", DbType.Boolean, car.OfflineSendSms);
                    DbInstance.AddInParameter(cmd, "RemindInterval", DbType.Int32, car.RemindInterval);
                    DbInstance.AddInParameter(cmd, "PassengerNumber", DbType.Int32, car.PassengerNumber);
                    DbInstance.AddInParameter(cmd, "state", DbType.Int32, car.State);
                    DbInstance.AddInParameter(cmd, "DriverTypeId", DbType.String, car.DriverTypeId);
                    DbInstance.AddInParameter(cmd, "Phone", DbType.String, car.Phone);
                    DbInstance.AddInParameter(cmd, "remark", DbType.String, car.Remark);
                    // The result code is read back after execution, the same way as in InsertCar.
                    DbInstance.AddOutParameter(cmd, "returnvalue", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through; other failures are logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除车辆
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public int DeleteCar(int id)
        {
            // Deletes through spCRM_CarRemove and returns its int output unchanged; whether a car
            // with bills can be removed is up to the procedure.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarRemove"))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    // The output is read only after ExecuteNonQuery has run.
                    DbInstance.AddOutParameter(cmd, "returnvalue", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnvalue"));
                }
            }
            catch (CrmCustomException)
            {
                // Same catch chain as the rest of the class.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取单条车辆信息。
        /// </summary>
        /// <param name="id">车辆记录标示。</param>
        /// <returns></returns>
        public DataTable SelectCarById(int id)
        {
            // Returns at most one row for the car id, joined to the employee named as its driver.
            try
            {
                // State here is computed by fun_CarIsAvailable with the current server time as
                // both window ends and as "now", not read from the stored state column, so it
                // reflects approved bills in force at the moment of the call. The LEFT JOIN keeps
                // a car whose DriverTypeID has no matching employee, with DriverName left null.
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
                                    b.name as DriverName
                                from 
                                    crm_car as a 
                                    LEFT JOIN CRM_Employee as b ON a.DriverTypeID=b.TypeID 
                                where 
                                    a.id=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // An id with no row gives an empty table, not an exception.
                    DbInstance.AddInParameter(cmd, "Id", DbType.Int32, id);
                    // The approved check-state value that the availability function compares
                    // against.
                    DbInstance.AddInParameter(cmd, "CheckPass", DbType.Int32, (int)CheckStateType.CheckPass);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新车辆状态。
        /// </summary>
        /// <param name="id">车辆ID。</param>
        /// <param name="state">当前状态。</param>
        public void UpdateCarState(int id, int state)
        {
            // Writes the stored state column directly, with no procedure and no check of the
            // value.
            try
            {
                // An id with no matching row updates nothing, and no error or count is returned.
                string sql = @"update crm_car set state = @State where id=@Id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Id", DbType.Int32, id);
                    DbInstance.AddInParameter(cmd, "State", DbType.Int32, state);


                    // The affected-row count from ExecuteNonQuery is discarded, so callers cannot
                    // tell whether a row changed.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through; the other failures are logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取车辆当前状态。
        /// </summary>
        /// <param name="id">车辆记录ID。</param>
        /// <returns></returns>
        public int SelectState(int id)
        {
            // Returns the computed state for the current moment, the same value SelectCarById puts
            // in its State column.
            try
            {
                //当车辆状态为正常时，判断车辆是否有审批通过且用车时间有交集的派车单
                string sql = @"select dbo.fun_CarIsAvailable(id,@CheckPass,GETDATE(),GETDATE(),GETDATE()) as State from CRM_Car where id=@id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Id", DbType.Int32, id);
                    DbInstance.AddInParameter(cmd, "CheckPass", DbType.Int32, (int)CheckStateType.CheckPass);

                    // ExecuteScalar gives null when no CRM_Car row matches the id.
                    object obj = DbInstance.ExecuteScalar(cmd);
                    // -1 means no such car. A row whose function result is SQL NULL comes back as
                    // DBNull instead, which Convert.ToInt32 rejects, so it leaves as a wrapped
                    // ProgramException.
                    if (obj == null) return -1;
                    return Convert.ToInt32(obj);
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取指定时段的车辆可用性。
        /// </summary>
        /// <param name="id">车辆标示。</param>
        /// <param name="time1">开始时间。</param>
        /// <param name="time2">结束时间。</param>
        /// <returns>返回可用性</returns>
        public int IsAvailable(int id, Nullable<DateTime> time1, Nullable<DateTime> time2)
        {
            // Asks spCRM_CarIsAvailable for the car's state over a caller-chosen window, counting
            // only approved dispatch bills.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarIsAvailable"))
                {
                    DbInstance.AddInParameter(cmd, "carid", DbType.Int32, id);
                    DbInstance.AddInParameter(cmd, "carusestate", DbType.Int32, (int)CheckStateType.CheckPass);//审核通过的派车单
                    // Both times must have values: .Value on an empty Nullable throws
                    // InvalidOperationException, which the general catch logs and wraps.
                    DbInstance.AddInParameter(cmd, "startdate", DbType.DateTime, time1.Value);
                    DbInstance.AddInParameter(cmd, "enddate", DbType.DateTime, time2.Value);
                    // The procedure's answer comes only through this size-4 output parameter.
                    DbInstance.AddOutParameter(cmd, "outState", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(cmd);
                    // Read after execution and converted; DBNull here would also end in a wrapped
                    // ProgramException.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@outState"));
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through; the other failures are logged and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取车辆用车时间数绎
        /// </summary>
        /// <param name="id"></param>
        /// <param name="time1"></param>
        /// <param name="time2"></param>
        /// <returns></returns>
        public DataTable TryUseTime(int id, Nullable<DateTime> time1, Nullable<DateTime> time2)
        {
            // Returns a one-row, one-column table holding fun_CarTryUseTime's result for the car
            // and window.
            try
            {
                // The function takes the server's getdate() as its current time.
                string sql = "SELECT dbo.fun_CarTryUseTime(@id,@checkstate,@startdate,@enddate,getdate())";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    DbInstance.AddInParameter(cmd, "checkstate", DbType.Int32, (int)CheckStateType.CheckPass);//审核通过的派车单
                    // Unlike IsAvailable, the Nullable values are bound as they are, so an empty
                    // start or end reaches the function as NULL instead of throwing here.
                    DbInstance.AddInParameter(cmd, "startdate", DbType.DateTime, time1);
                    DbInstance.AddInParameter(cmd, "enddate", DbType.DateTime, time2);
                    DbInstance.AddInParameter(cmd, "Now", DbType.DateTime, DateTime.Now);


                    // The single unnamed column is read by position by whoever uses the table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        #region 车辆费用
        /// <summary>
        /// Fee list for cars: every filter field becomes a procedure parameter, and null fields are
        /// sent as NULL for the procedure to treat as "no constraint" or otherwise.
        /// </summary>
        public DataTable GetFeeList(CarFeeListFilter filter)
        {
            try
            {
                

                // The command is disposed on both the success and the failure paths.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarDetectionFeeList"))
                {
                    DbInstance.AddInParameter(cmd, "keyWords", DbType.String, filter.Keywords);
                    // The current user's type id goes in separately from EmployeeTypeID, so the
                    // procedure can tell the viewer apart from the employee being filtered on.
                    DbInstance.AddInParameter(cmd, "ViewEmployeeTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(cmd, "PredictCostStart", DbType.Decimal, filter.PredictCost_Start);
                    DbInstance.AddInParameter(cmd, "PredictCostEnd", DbType.Decimal, filter.PredictCost_End);
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, filter.EmployeeTypeID);
                    DbInstance.AddInParameter(cmd, "carid", DbType.Int32, filter.CarID);
                    // With no FeeType the empty Nullable is bound directly, which reaches the
                    // database as NULL.
                    if (!filter.FeeType.HasValue)
                    {
                        DbInstance.AddInParameter(cmd, "FeeType", DbType.Int32, filter.FeeType);
                    }
                    else
                    {
                        // With a FeeType the enum is sent as its int value, so the stored fee-type
                        // numbers must match the enum's numbering.
                        DbInstance.AddInParameter(cmd, "FeeType", DbType.Int32, (int)filter.FeeType.Value);
                    }

                    DbInstance.AddInParameter(cmd, "ActuaCostStart", DbType.Decimal, filter.ActuaCost_Start);
                    DbInstance.AddInParameter(cmd, "ActuaCostEnd", DbType.Decimal, filter.ActuaCost_End);
                    // The start bound is adjusted by ToMorning only when present; otherwise the
                    // null is passed through as is.
                    DbInstance.AddInParameter(cmd, "startTime", DbType.DateTime, filter.StartTime.HasValue?filter.StartTime.Value.ToMorning():filter.StartTime);
                    // The end bound is adjusted by ToLateNight only when present, mirroring the
                    // start bound.
                    DbInstance.AddInParameter(cmd, "endTime", DbType.DateTime, filter.EndTime.HasValue?filter.EndTime.Value.ToLateNight():filter.EndTime);
                    // Only fees whose overall check state is CheckPass are counted as checked by the
                    // procedure.
                    DbInstance.AddInParameter(cmd, "checkStateVal", DbType.Int32, (int)CheckStateType.CheckPass);
                    

                    // Only the procedure's first result set is returned.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions pass through unchanged.
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the data-access prefix before wrapping.
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null filter, is logged as unknown and wrapped the
                // same way.
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
