/*
 * Reads and writes car maintenance bills in the CRM_CarMaintain table through the database
 * instance from CrmDalBase. Saves go through a stored procedure that hands back the bill id, and
 * the paged list goes through another that reports its total row count in an output parameter. The
 * other methods run inline SQL for single-bill reads, deletes and state changes. UpdateCheckState
 * and UpdateCarState accept an optional transaction so a caller can group them with other writes;
 * SetComplete and Cancel always run on their own. In every method CrmCustomException is rethrown
 * unchanged, and any other failure is logged and rethrown as ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.OA
{
    public class CarMaintainManageDAL:CrmDalBase
    {
        /// <summary>
        /// Sends the bill's editable fields to spCRM_CarMaintain and returns the bill id. The id
        /// comes from the BillID output parameter when the model had no ID; otherwise it is the ID
        /// the model already carried. A new bill's ID is written back into the model, so after this
        /// call model.ID is always set.
        /// </summary>
        public int InsertOrUpdate(CarMaintainBill model)
        {
            try
            {
                using (DbCommand cmd = base.DbInstance.GetStoredProcCommand("spCRM_CarMaintain"))
                {
                    // ID is passed as the model holds it, including null for a bill not yet saved.
                    base.DbInstance.AddInParameter(cmd, "ID", DbType.Int32, model.ID);
                    base.DbInstance.AddInParameter(cmd, "CarID", DbType.Int32, model.CarID);
                    // Every save sends CheckState as CheckBefore, whatever the model holds, so a saved
                    // bill returns to the not-yet-checked state.
                    base.DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, CheckStateType.CheckBefore);
                    base.DbInstance.AddInParameter(cmd, "MaintainType", DbType.Int32, model.MaintainType);
                    base.DbInstance.AddInParameter(cmd, "MaintainStartDate", DbType.DateTime, model.MaintainStartDate);
                    base.DbInstance.AddInParameter(cmd, "MaintainEndDate", DbType.DateTime, model.MaintainEndDate);
                    base.DbInstance.AddInParameter(cmd, "HandPersonTypeID", DbType.String, model.HandPersonTypeID);
                    base.DbInstance.AddInParameter(cmd, "HandPersonDeptTypeID", DbType.String, model.HandPersonDeptTypeID);
                    base.DbInstance.AddInParameter(cmd, "HandPersonPhone", DbType.String, model.HandPersonPhone);
                    base.DbInstance.AddInParameter(cmd, "DriverTypeID", DbType.String, model.DriverTypeID);
                    base.DbInstance.AddInParameter(cmd, "DriverPhone", DbType.String, model.DriverPhone);
                    base.DbInstance.AddInParameter(cmd, "PredictCost", DbType.Decimal, model.PredictCost);
                    base.DbInstance.AddInParameter(cmd, "Remark", DbType.String, model.Remark);
                    base.DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, model.CreatorTypeID);

                    // Output values can only be read after ExecuteNonQuery, so the read of BillID
                    // below must stay after the execute call.
                    base.DbInstance.AddOutParameter(cmd, "BillID", DbType.Int32, 4);
                    base.DbInstance.ExecuteNonQuery(cmd);
                    if (!model.ID.HasValue)
                    {
                        model.ID = Convert.ToInt32(base.DbInstance.GetParameterValue(cmd, "BillID")); 
                    }
                    return model.ID.Value;
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions already in the application's own type pass through unwrapped, without
                // a second log entry.
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the data-access message and the full exception
                // text. Only the message goes into the ProgramException thrown to the caller.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        /// <summary>
        /// Counts every row in CRM_CarMaintain with a non-null ID, with no filter on cancellation
        /// or check state.
        /// </summary>
        public int SelectCarMaintainTotal()
        {
            try
            {
                string sql = "select count(ID) from CRM_CarMaintain";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }

        /// <summary>
        /// The ids are joined into the IN list as integers, for example {3, 7} becomes "IN(3,7)".
        /// An empty sequence gives "IN()", which SQL Server rejects, so it reaches the caller as a
        /// ProgramException; callers need at least one id.
        /// </summary>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                DbInstance.ExecuteNonQuery(CommandType.Text, string.Format("DELETE CRM_CarMaintain WHERE ID IN({0})", string.Join(",", billids)));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        /// <summary>
        /// Returns the single row for the bill, or null when no row matches. Its column aliases are
        /// the names CarMaintainBill(DataRow) reads, so both must change together.
        /// </summary>
        public DataRow SelectBill(int billid)
        {
            try
            {
                string sql = @"
                            SELECT  a.ID ,
                                    a.CarID ,
                                    ISNULL(a.CheckState,0) AS CheckState,
                                    a.MaintainType ,
                                    a.MaintainStartDate ,
                                    a.MaintainEndDate ,
                                    a.HandPersonTypeID ,
                                    a.HandPersonDeptTypeID ,
                                    a.HandPersonPhone ,
                                    a.DriverTypeID ,
                                    a.DriverPhone ,
                                    a.PredictCost ,
                                    a.ActuaCost ,
                                    a.Remark ,
                                    a.CreatorTypeID ,
                                    a.CreateTime ,
                                    a.LastModifyTime,
                                    a.IsCancel,
                                    a.CancelRemark,
                                    a.ActualCompleteDate,
                                    car.PlateNumber AS CarPlateNumber,
                                    HandPerson.Name AS HandPersonName,
                                    Driver.Name AS DriverName,
                                    dept.Name AS HandPersonDeptName,
                                    creator.Name AS CreatorName,
                                    a.CarStatus
                            FROM dbo.CRM_CarMaintain AS a
                            LEFT JOIN dbo.CRM_Car AS car ON a.CarID=car.ID
                            LEFT JOIN dbo.CRM_Employee AS HandPerson ON a.HandPersonTypeID=HandPerson.TypeID
                            LEFT JOIN dbo.CRM_Employee AS Driver ON a.DriverTypeID=Driver.TypeID
                            LEFT JOIN dbo.CRM_Department AS dept ON a.HandPersonDeptTypeID=dept.TypeID
                            LEFT JOIN dbo.CRM_Employee AS creator ON a.CreatorTypeID=creator.TypeID
                            WHERE a.ID=@BillID;
                                    ";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);
                    DataTable dt = base.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        /// <summary>
        /// Runs the paged list procedure for the given range and filter. It returns the current
        /// page as a DataTable and writes the total match count into filter.TotalCount as a side
        /// effect.
        /// </summary>
        public DataTable SelectBillList(ListDataRange range, CarMaintainBillFilter_ForSign filter, string operatorTypeID)
        {
            try
            {
                // Keywords is sanitised in place, so the caller's filter object keeps the altered
                // text after the call.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }

                using (DbCommand cmd = base.DbInstance.GetStoredProcCommand("spCRM_CarMaintainList"))
                {
                    base.DbInstance.AddInParameter(cmd, "Range", DbType.Int32, range);
                    base.DbInstance.AddInParameter(cmd, "ViewEmployeeTypeID", DbType.String, operatorTypeID);
                    base.DbInstance.AddInParameter(cmd, "Keywords", DbType.String, filter.Keywords);
                    base.DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, filter.CheckState);
                    base.DbInstance.AddInParameter(cmd, "SignState", DbType.Int32, filter.SignState);
                    base.DbInstance.AddInParameter(cmd, "CarID", DbType.Int32, filter.CarID);            
                    // Date bounds go through ToMorning and ToLateNight when present; a missing
                    // bound is sent as null.
                    base.DbInstance.AddInParameter(cmd, "MaintainDateStart", DbType.DateTime,
                        filter.MaintainDate_Start.HasValue ? filter.MaintainDate_Start.Value.ToMorning() : filter.MaintainDate_Start);
                    base.DbInstance.AddInParameter(cmd, "MaintainDateEnd", DbType.DateTime,
                        filter.MaintainDate_End.HasValue ? filter.MaintainDate_End.Value.ToLateNight() : filter.MaintainDate_End);
                    base.DbInstance.AddInParameter(cmd, "@PredictCostMin", DbType.Decimal, filter.PredictCost_Min);
                    base.DbInstance.AddInParameter(cmd, "@PredictCostMax", DbType.Decimal, filter.PredictCost_Max);

                    base.DbInstance.AddInParameter(cmd, "@MaintainType", DbType.Int32, filter.MaintainType);
                    base.DbInstance.AddInParameter(cmd, "@HandPersonTypeID", DbType.String, filter.HandPersonTypeID);
                    base.DbInstance.AddInParameter(cmd, "@DeptTypeID", DbType.String, filter.DeptTypeID);
                    base.DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    base.DbInstance.AddInParameter(cmd, "CreateTimeMin", DbType.DateTime, filter.CreateTimeMin);
                    base.DbInstance.AddInParameter(cmd, "CreateTimeMax", DbType.DateTime, filter.CreateTimeMax);

                    // BillType is fixed to the database string for the Car business object type,
                    // whatever the filter holds.
                    base.DbInstance.AddInParameter(cmd, "BillType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.Car));
                    base.DbInstance.AddInParameter(cmd, "ExecState", DbType.String, filter.ExecuteStateType);
                    base.DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    base.DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);

                    DbInstance.AddOutParameter(cmd, "RecordCount", DbType.Int32, 4);
                    DataTable dt = base.DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // RecordCount is read after ExecuteDataSet, once the procedure has finished
                    // and its output values are available.
                    filter.TotalCount = Convert.ToInt32(base.DbInstance.GetParameterValue(cmd, "RecordCount"));
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        /// <summary>
        /// Sets only the CheckState column of one bill. When tran is given the update joins that
        /// transaction and commits or rolls back with the caller's other work; with null it runs on
        /// its own.
        /// </summary>
        public void UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)
        {
            try
            {
                string sql = @"
                    UPDATE dbo.CRM_CarMaintain SET CheckState=@CheckState WHERE ID=@BillID;
                ";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, state);
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    if (tran == null)
                    {
                        base.DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        base.DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        public void UpdateCarState(DbTransaction tran, int billid)
        {
            try
            {
                string sql = @"
                    
                        DECLARE @MaintainType INT,@CarID INT; 
                        SELECT @MaintainType=MaintainType,@CarID=CarID FROM dbo.CRM_CarMaintain WHERE ID=@BillID;

                        IF @MaintainType=0--年检
	                        UPDATE dbo.CRM_Car SET State=@YearDetection WHERE ID=@CarID;
                        ELSE
	                        UPDATE dbo.CRM_Car SET State=@Maintain WHERE ID=@CarID;
                ";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // Both car states are sent every time; the SQL picks one according to the
                    // bill's MaintainType.
                    base.DbInstance.AddInParameter(cmd, "@YearDetection", DbType.Int32, CarStateType.YearDetection);
                    base.DbInstance.AddInParameter(cmd, "@Maintain", DbType.Int32, CarStateType.Maintain);

                    // Same transaction rule as UpdateCheckState: a non-null tran makes this write
                    // part of the caller's transaction.
                    if (tran == null)
                    {
                        base.DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        base.DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        /// <summary>
        /// Writes the actual completion date. CarMaintainBill then reports the bill as Completed,
        /// as long as it is not cancelled and has passed its check.
        /// </summary>
        public void SetComplete(int billid, DateTime completeDate)
        {
            try
            {
                string sql = @"
                            UPDATE  dbo.CRM_CarMaintain
                            SET    ActualCompleteDate = @ActualCompleteDate
                            WHERE ID=@BillID;
                            ";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "ActualCompleteDate", DbType.DateTime, completeDate);
                    base.DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);

                    base.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
        /// <summary>
        /// Marks the bill cancelled and stores the reason. The row stays in the table, and
        /// CarMaintainBill treats a cancelled bill as Cancel before looking at any other field.
        /// </summary>
        public void Cancel(int billid, string remark)
        {
            try
            {
                string sql = @"UPDATE dbo.CRM_CarMaintain SET IsCancel=1,CancelRemark=@CancelRemark WHERE ID=@BillID;";

                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    base.DbInstance.AddInParameter(cmd, "@CancelRemark", DbType.String, remark);
                    base.DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    base.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, (string)null, -1);
            }
        }
    }
}
