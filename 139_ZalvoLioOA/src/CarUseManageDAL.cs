/*
 * Reads and writes car-use requests in dbo.CRM_CarUse through the DbInstance database object,
 * using inline SQL for small lookups and updates and the stored procedures spCRM_CarUse and
 * spCRM_CarUseBillList for saving and paged listing. Two methods write results back onto their
 * arguments: InsertOrUpdate sets a new bill's ID on the model, and SelectBillList sets TotalCount
 * and sanitised Keywords on the filter. Every method uses the same error handling.
 * CrmCustomException passes through unchanged, while database and other errors are logged and
 * rethrown as ProgramException with code -1. UpdateCheckState is the only method that can run
 * inside a caller's transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.OA
{
    /// <summary>
    /// Each public method opens and disposes its own command, and the class keeps no state of its
    /// own between calls.
    /// </summary>
    public class CarUseManageDAL : CrmDalBase
    {
        /// <summary>
        /// 是否存在
        /// </summary>
        public bool Exist(string subject, int? billid = null)
        {
            try
            {
                // TOP 1 1 returns a single constant row when any bill matches, and no row at all
                // when none does, so the scalar result only shows presence.
                string sql = @"SELECT TOP 1 1 FROM dbo.CRM_CarUse WHERE Subject=@Subject";
                // A positive billid leaves out the bill being edited, so it is not counted as a
                // duplicate of itself. A null, zero or negative billid checks every row. For
                // example, if subject "A" is held only by bill 5, Exist("A", 5) is false and
                // Exist("A") is true.
                if (billid.HasValue && billid.Value > 0)
                    sql += " AND ID<>@BillID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "Subject", DbType.String, subject);
                    // BillID is added on both paths, and the plain query without the ID clause
                    // simply does not refer to it.
                    DbInstance.AddInParameter(command, "BillID", DbType.Int32, billid);
                    object result = DbInstance.ExecuteScalar(command);
                    // An empty result makes ExecuteScalar return null, which maps to false. A
                    // DBNull is also treated as no match.
                    return result != null && result != DBNull.Value;
                }
            }
            catch (CrmCustomException)
            {
                // This catch sits before the general Exception catch so custom exceptions reach
                // the caller as they are instead of being logged and wrapped again.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                // Only the message of the DbException goes into the ProgramException. The full
                // exception with its stack is kept in the log line written just above.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 新加或修改
        /// </summary>
        public int InsertOrUpdate(CarUseApplyBill model)
        {
            try
            {
                // One procedure call serves both new and existing bills, and the model's ID, which
                // may be null, is passed so the procedure can tell them apart.
                using (var command = DbInstance.GetStoredProcCommand("spCRM_CarUse"))
                {
                    DbInstance.AddInParameter(command, "ID", DbType.Int32, model.ID);
                    DbInstance.AddInParameter(command, "Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(command, "CarID", DbType.Int32, model.CarID);
                    // CheckState is always sent as CheckStateType.CheckBefore, whatever state the model
                    // carries, so saving a request through this method resets its approval state
                    // to that value on both insert and edit.
                    DbInstance.AddInParameter(command, "CheckState", DbType.Int32, CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(command, "StartUseDate", DbType.DateTime, model.StartUseDate);
                    DbInstance.AddInParameter(command, "PredictReturnDate", DbType.DateTime, model.PredictReturnDate);
                    // The model's Applicant properties map onto the procedure's Employee
                    // parameters, and the same names come back as Employee columns in SelectBill.
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, model.ApplicantTypeID);
                    DbInstance.AddInParameter(command, "EmployeeDeptTypeID", DbType.String, model.ApplicantDeptTypeID);
                    DbInstance.AddInParameter(command, "EmployeePhone", DbType.String, model.ApplicantPhone);
                    DbInstance.AddInParameter(command, "DriverTypeID", DbType.String, model.DriverTypeID);
                    DbInstance.AddInParameter(command, "DriverPhone", DbType.String, model.DriverPhone);
                    DbInstance.AddInParameter(command, "StartLocation", DbType.String, model.StartLocation);
                    DbInstance.AddInParameter(command, "EndLocation", DbType.String, model.EndLocation);
                    DbInstance.AddInParameter(command, "PredictDistance", DbType.Decimal, model.PredictDistance);
                    DbInstance.AddInParameter(command, "PredictCost", DbType.Decimal, model.PredictCost);
                    DbInstance.AddInParameter(command, "Remark", DbType.String, model.Remark);
                    DbInstance.AddInParameter(command, "CreatorTypeID", DbType.String, model.CreatorTypeID);
                    // The output BillID is declared as a 4-byte integer and is read only after the
                    // command has run.
                    DbInstance.AddOutParameter(command, "BillID", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(command);

                    // The output value is used only when the model had no ID. An existing ID is
                    // returned unchanged, and the model is updated in place so the caller's object
                    // carries the new key.
                    if (!model.ID.HasValue)
                        model.ID = Convert.ToInt32(DbInstance.GetParameterValue(command, "BillID"));

                    return model.ID.Value;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询用车申请单总数
        /// </summary>
        public int SelectCarUseTotal()
        {
            try
            {
                // This counts every row in the table, with no filter on IsCancel, CheckState or
                // the viewing operator.
                string sql = @"select count(ID) from CRM_CarUse";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // COUNT always yields exactly one row, so the scalar is never null here, and
                    // an empty table returns 0.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(command));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除用车申请单
        /// </summary>
        /// <param name="billids">用车申请单ID</param>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                // The IDs are formatted straight into an IN list. For example, {3, 7, 9} becomes
                // "DELETE dbo.CRM_CarUse WHERE ID IN(3,7,9)". An empty sequence produces "IN()",
                // which the server rejects, so it surfaces as a ProgramException. A null sequence
                // makes String.Join throw, and that is wrapped the same way.
                DbInstance.ExecuteNonQuery(CommandType.Text, String.Format("DELETE dbo.CRM_CarUse WHERE ID IN({0})", String.Join<int>(",", billids)));
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 用车归还
        /// </summary>
        /// <param name="billid">用车申请单ID</param>
        /// <param name="ActualReturnDate">实际归还时间</param>
        /// <param name="ActualDistance">实际里程</param>
        public void ReturnBack(int billid, DateTime ActualReturnDate, decimal ActualDistance)
        {
            try
            {
                // Only the actual distance and return date are written. ActuaCost, CarStatus and
                // the check state are left as they were, and an unknown ID updates no rows without
                // raising an error.
                var sql = @"
                            UPDATE  dbo.CRM_CarUse
                            SET     ActualDistance = @ActualDistance ,
                                    ActualReturnDate = @ActualReturnDate
                            WHERE ID=@BillID;
                            ";
                using (var command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "ActualDistance", DbType.Decimal, ActualDistance);
                    DbInstance.AddInParameter(command, "ActualReturnDate", DbType.DateTime, ActualReturnDate);
                    DbInstance.AddInParameter(command, "BillID", DbType.Int32, billid);

                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取指定用车申请单明细
        /// </summary>
        public DataRow SelectBill(int billid)
        {
            try
            {
                // ISNULL turns a missing CheckState into 0. Every join is a LEFT JOIN, so the bill
                // is still returned when its car, employee, creator, driver or department row is
                // missing, and the joined name columns are then null.
                var sql = @"SELECT  a.ID,
		                                a.Subject ,
                                        a.CarID ,
                                        ISNULL(a.CheckState,0) AS CheckState ,
                                        a.StartUseDate ,
                                        a.PredictReturnDate ,
                                        a.ActualReturnDate ,
                                        a.EmployeeTypeID ,
                                        a.EmployeeDeptTypeID ,
                                        a.EmployeePhone ,
                                        a.DriverTypeID ,
                                        a.DriverPhone ,
                                        a.StartLocation ,
                                        a.EndLocation ,
                                        a.PredictDistance ,
                                        a.ActualDistance ,
                                        a.PredictCost ,
                                        a.ActuaCost ,
                                        a.Remark ,
                                        a.CreatorTypeID ,
                                        a.CreateTime ,
                                        a.LastModifyTime,
                                        a.IsCancel,
                                        a.CancelRemark,
                                        b.PlateNumber AS CarPlateNumber,
                                        c.Name AS EmployeeName,
                                        d.Name AS CreatorName,
                                        e.Name AS DriverName,
                                        dept.Name AS EmployeeDeptName,
                                        a.CarStatus
                                FROM    dbo.CRM_CarUse AS a
                                LEFT JOIN dbo.CRM_Car AS b ON a.CarID=b.Id
                                LEFT JOIN dbo.CRM_Employee AS c ON a.EmployeeTypeID=c.TypeID
                                LEFT JOIN dbo.CRM_Employee AS d ON a.CreatorTypeID=d.TypeID
                                LEFT JOIN dbo.CRM_Employee AS e ON a.DriverTypeID=e.TypeID
                                LEFT JOIN dbo.CRM_Department AS dept ON a.EmployeeDeptTypeID=dept.TypeID
                            WHERE a.ID=@BillID;
                                    ";
                using (var command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "BillID", DbType.Int32, billid);
                    DataTable table = DbInstance.ExecuteDataSet(command).Tables[0];
                    // Callers get null rather than an exception when no bill has the given ID, so
                    // they must check for null before reading columns.
                    return table.Rows.Count > 0 ? table.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取分页数据
        /// </summary>
        /// <param name="range">审批、审核、访问</param>
        /// <param name="filter">业务单据过滤业务类</param>
        /// <param name="operatorTypeID">操作员TypeID</param>
        public DataTable SelectBillList(ListDataRange range, CarUseApplyBillFilter_ForSign filter, string operatorTypeID)
        {
            try
            {
                // The keywords are rewritten on the caller's filter object itself, so after the
                // call the filter holds the processed text rather than what the user typed.
                if (!String.IsNullOrWhiteSpace(filter.Keywords))
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();

                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_CarUseBillList"))
                {
                    // The range enum is sent as its integer value, and the operator's TypeID goes
                    // with it, so the procedure can limit rows to what that operator may see for
                    // the chosen range.
                    DbInstance.AddInParameter(command, "Range", DbType.Int32, (int)range);
                    DbInstance.AddInParameter(command, "ViewEmployeeTypeID", DbType.String, operatorTypeID);
                    DbInstance.AddInParameter(command, "Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(command, "CheckState", DbType.Int32, filter.CheckState);
                    DbInstance.AddInParameter(command, "SignState", DbType.Int32, filter.SignState);
                    DbInstance.AddInParameter(command, "CarID", DbType.Int32, filter.CarID);

                    DbInstance.AddInParameter(command, "DepartmentTypeID", DbType.String, filter.DeptTypeID);
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, filter.ApplyTypeID);
                    // Only the use-date bounds pass through ToMorning and ToLateNight before being
                    // sent. A null bound stays null, and the create-time bounds below are sent
                    // exactly as given.
                    DbInstance.AddInParameter(command, "UseDateMin", DbType.DateTime, filter.UseTime_Start.HasValue ? filter.UseTime_Start.Value.ToMorning() : filter.UseTime_Start);
                    DbInstance.AddInParameter(command, "UseDateMax", DbType.DateTime, filter.UseTime_End.HasValue ? filter.UseTime_End.Value.ToLateNight() : filter.UseTime_End);
                    DbInstance.AddInParameter(command, "PredictCostMin", DbType.Decimal, filter.PredictCost_Min);
                    DbInstance.AddInParameter(command, "PredictCostMax", DbType.Decimal, filter.PredictCost_Max);
                    DbInstance.AddInParameter(command, "PredictDistanceMin", DbType.Decimal, filter.PredictDistance_Min);
                    DbInstance.AddInParameter(command, "PredictDistanceMax", DbType.Decimal, filter.PredictDistance_Max);
                    DbInstance.AddInParameter(command, "CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(command, "CreateTimeMin", DbType.DateTime, filter.CreateTime_Min);
                    DbInstance.AddInParameter(command, "CreateTimeMax", DbType.DateTime, filter.CreateTime_Max);

                    // The bill type is fixed to the car-use request's database string, whatever
                    // the filter holds, so this list never returns other business object types.
                    DbInstance.AddInParameter(command, "BillType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CarUseApplyBill));
                    DbInstance.AddInParameter(command, "ExecState", DbType.String, filter.ExecuteStateType);
                    DbInstance.AddInParameter(command, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "PageSize", DbType.Int32, filter.PageSize);

                    // RecordCount holds the total number of matching rows across all pages, as
                    // opposed to the number of rows in the returned page.
                    DbInstance.AddOutParameter(command, "RecordCount", DbType.Int32, 4);

                    DataTable table = DbInstance.ExecuteDataSet(command).Tables[0];
                    // The output parameter is read only after ExecuteDataSet has loaded and closed
                    // the result set, because a stored procedure's output values are not available
                    // while its rows are still being read. The total is stored on the filter for
                    // the caller's paging.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "RecordCount"));

                    return table;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Sets only the approval state of one bill. It is the one method here that can join a
        /// caller's transaction, so the change can commit or roll back together with other work.
        /// </summary>
        public void UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)
        {
            try
            {
                var sql = @"UPDATE dbo.CRM_CarUse SET CheckState=@CheckState WHERE ID=@BillID;";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The enum is passed as an Int32 parameter, so the column stores its numeric
                    // value.
                    DbInstance.AddInParameter(command, "@CheckState", DbType.Int32, state);
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, billid);

                    // With a null transaction the update runs and commits on its own. Otherwise it
                    // runs on the given transaction, whose connection and commit stay under the
                    // caller's control.
                    if (tran == null)
                        DbInstance.ExecuteNonQuery(command);
                    else
                        DbInstance.ExecuteNonQuery(command, tran);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Marks a bill as cancelled and records the reason. The row is kept, CheckState is not
        /// changed, and calling this again on the same bill overwrites the earlier remark.
        /// </summary>
        public void Cancel(int billid, string remark)
        {
            try
            {
                var sql = @"UPDATE dbo.CRM_CarUse SET IsCancel=1,CancelRemark=@CancelRemark WHERE ID=@BillID;";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@CancelRemark", DbType.String, remark);
                    DbInstance.AddInParameter(command, "@BillID", DbType.Int32, billid);

                    // An ID that matches no bill updates zero rows and returns without any error,
                    // just as in ReturnBack.
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
