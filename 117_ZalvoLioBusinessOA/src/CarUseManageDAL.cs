/*
 * Reads and writes car-use request bills in the CRM_CarUse table through the shared DbInstance. It
 * uses plain SQL text for single-purpose updates and stored procedures for saving and paged
 * listing. InsertOrUpdate saves a bill and hands back its ID, while ReturnBack, Cancel and
 * UpdateCheckState each change only the columns they name. SelectBill returns a row whose column
 * aliases match what the CarUseApplyBill row constructor reads. Exist and CanCheckOrSign are
 * pre-checks: one finds a duplicate subject, the other tells whether the row changed since the
 * caller loaded it. Every method wraps failures the same way, logging database and unknown errors
 * and rethrowing them as ProgramException, while CrmCustomException passes through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// DbInstance and Logger come from CrmDalBase; the class declares no fields of its own, and
    /// each method builds its own command.
    /// </summary>
    public class CarUseManageDAL : CrmDalBase
    {

        /// <summary>
        /// 检查指定主题的用车申请单是否存在
        /// </summary>
        /// <param name="subject"></param>
        /// <param name="billid"></param>
        /// <returns></returns>
        public bool Exist(string subject, int? billid = null)
        {
            try
            {
                // TOP 1 1 returns a single 1 when any match exists and no row otherwise, so
                // ExecuteScalar yields null when the subject is free.
                string SQLStatement = "SELECT TOP 1 1 FROM dbo.CRM_CarUse WHERE Subject=@Subject";
                //编辑时进行字段值的唯一性判断
                if (billid.HasValue && billid.Value > 0)
                {
                    // Excludes the bill being edited, so saving bill 7 with its own unchanged
                    // subject does not count as a duplicate; a null or non-positive billid checks
                    // all rows, as for a new bill.
                    SQLStatement += " AND ID<>@BillID";
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    DbInstance.AddInParameter(cmd, "Subject", DbType.String, subject);
                    // BillID is added whether or not the SQL text refers to it.
                    DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);

                    object ReturnVal = DbInstance.ExecuteScalar(cmd);
                    // True means another bill already uses this subject.
                    return ReturnVal != null && ReturnVal != DBNull.Value;
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as is so business errors keep their type; the
                // same three-way catch appears in every method of this class.
                throw;
            }
            catch (DbException dbExc)
            {
                // Database errors are logged with the full exception and replaced by a
                // ProgramException carrying only the message, so callers lose the original
                // exception type and stack trace.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR,dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                // Any other failure is logged under the unknown-error text and wrapped the same
                // way.
                throw new ProgramException(exc.Message);
            }

        }


        /// <summary>
        /// 创建或者修改用车申请
        /// 当创建时，写入创建者
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <param name="model"></param>
        /// <returns></returns>
        public int InsertOrUpdate(string userTypeId, CarUseApplyBill model)
        {
            try
            {
                // A single stored procedure serves both create and edit; only the fields named
                // here are passed, so actual return data, actual cost, cancellation and car status
                // are not sent by a save.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarUse"))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, model.ID);
                    DbInstance.AddInParameter(cmd, "Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "CarID", DbType.Int32, model.CarID);
                    // Every save, whether create or edit, sends CheckBefore. So editing a request
                    // always hands it back for approval, whatever state the model holds.
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(cmd, "StartUseDate", DbType.DateTime, model.StartUseDate);
                    DbInstance.AddInParameter(cmd, "PredictReturnDate", DbType.DateTime, model.PredictReturnDate);
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, model.ApplicantTypeID);
                    DbInstance.AddInParameter(cmd, "EmployeeDeptTypeID", DbType.String, model.ApplicantDeptTypeID);
                    DbInstance.AddInParameter(cmd, "EmployeePhone", DbType.String, model.ApplicantPhone);
                    DbInstance.AddInParameter(cmd, "DriverTypeID", DbType.String, model.DriverTypeID);
                    DbInstance.AddInParameter(cmd, "DriverPhone", DbType.String, model.DriverPhone);
                    DbInstance.AddInParameter(cmd, "StartLocation", DbType.String, model.StartLocation);
                    DbInstance.AddInParameter(cmd, "EndLocation", DbType.String, model.EndLocation);
                    DbInstance.AddInParameter(cmd, "PredictDistance", DbType.Decimal, model.PredictDistance);
                    DbInstance.AddInParameter(cmd, "PredictCost", DbType.Decimal, model.PredictCost);
                    DbInstance.AddInParameter(cmd, "Remark", DbType.String, model.Remark);
                    // CreatorTypeID comes from the model while the editor comes from the caller's
                    // userTypeId, so a caller creating a bill must set CreatorTypeID on the model
                    // itself.
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "EditorTypeId", DbType.String, userTypeId);
                    // Output parameter sized 4 bytes for an Int32.
                    DbInstance.AddOutParameter(cmd, "BillID", DbType.Int32, 4);

                    // Output values are only readable after this call, which is why BillID is read
                    // below it.
                    DbInstance.ExecuteNonQuery(cmd);

                    //计算出来的新编号
                    if (!model.ID.HasValue)
                    {
                        // Only a model without an ID takes the generated value, and it is written
                        // back into the caller's object, so a later save of the same object sends
                        // that ID.
                        model.ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "BillID"));
                    }
                    // For an edit, the model's own ID is returned and the output value is ignored.
                    return model.ID.Value;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 车辆使用情况统计
        /// </summary>
        /// <returns></returns>
        public int SelectCarUseTotal()
        {
            try
            {
                // Counts every row in CRM_CarUse with no filter, cancelled and unapproved bills
                // included.
                string SQLStatement = @"select count(ID) from CRM_CarUse";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    // COUNT always returns one row, so the conversion gets a number, 0 for an
                    // empty table.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }


        /// <summary>
        /// 删除申请单
        /// </summary>
        /// <param name="billids"></param>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                // IDs are joined into a literal list, e.g. 3, 5 and 8 give DELETE dbo.CRM_CarUse
                // WHERE ID IN(3,5,8); callers must pass at least one ID, since an empty sequence
                // yields IN(), which SQL Server rejects and which surfaces here as a
                // ProgramException.
                string SQLStatement = string.Format("DELETE dbo.CRM_CarUse WHERE ID IN({0})", string.Join(",", billids));

                // Runs outside any transaction; IDs with no matching row are skipped without
                // error.
                DbInstance.ExecuteNonQuery(CommandType.Text, SQLStatement);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 还车
        /// </summary>
        /// <param name="billid"></param>
        /// <param name="ActualReturnDate"></param>
        /// <param name="ActualDistance"></param>
        public void ReturnBack(int billid, DateTime ActualReturnDate, decimal ActualDistance, string employeeTypeID)
        {
            try
            {
                // Setting ActualReturnDate is what makes CarUseApplyBill derive ReturnBack for an
                // approved, uncancelled bill; CarStatus is not changed by this statement.
                string SQLStatement = @"
                            UPDATE  dbo.CRM_CarUse
                            SET     ActualDistance = @ActualDistance ,
                                    ActualReturnDate = @ActualReturnDate,
                                    ReturnEmployeeTypeID =@EmployeeTypeID
                            WHERE ID=@BillID;
                            ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    DbInstance.AddInParameter(cmd, "ActualDistance", DbType.Decimal, ActualDistance);
                    DbInstance.AddInParameter(cmd, "ActualReturnDate", DbType.DateTime, ActualReturnDate);
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);
                    // Rows affected are not checked, so an unknown billid updates nothing and
                    // returns normally.
                    DbInstance.ExecuteNonQuery(cmd);

                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }


        }


        /// <summary>
        /// 选择一条申请单记录
        /// </summary>
        /// <param name="billid"></param>
        /// <returns></returns>
        public DataRow SelectBill(int billid)
        {
            try
            {
                // Aliases such as CarPlateNumber, EmployeeName and EmployeeDeptName are the column
                // names the CarUseApplyBill row constructor reads. The LEFT JOINs keep the bill
                // when its car, an employee or the department is missing, leaving those names
                // null. ISNULL turns a null CheckState into 0.
                string SQLStatement = @"SELECT  a.ID,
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
                                        r.name as ReturnName,
                                        dept.Name AS EmployeeDeptName,
                                        a.CarStatus,a.EditorTypeId,ed.Name as EditorName
                                FROM    dbo.CRM_CarUse AS a
                                LEFT JOIN dbo.CRM_Car AS b ON a.CarID=b.Id
                                LEFT JOIN dbo.CRM_Employee AS c ON a.EmployeeTypeID=c.TypeID
                                LEFT JOIN dbo.CRM_Employee AS d ON a.CreatorTypeID=d.TypeID
                                LEFT JOIN dbo.CRM_Employee AS e ON a.DriverTypeID=e.TypeID
                                LEFT JOIN dbo.CRM_Employee AS r ON a.ReturnEmployeeTypeID=r.TypeID
                                LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                                LEFT JOIN dbo.CRM_Department AS dept ON a.EmployeeDeptTypeID=dept.TypeID
                            WHERE a.ID=@BillID;
                                    ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns null when no bill has that ID; passing that null to CarUseApplyBill
                    // leaves its own fields at their defaults.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR,dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }


        }

        /// <summary>
        /// 检索申请单信息
        /// </summary>
        /// <param name="range"></param>
        /// <param name="filter"></param>
        /// <param name="operatorTypeID"></param>
        /// <returns></returns>
        public DataTable SelectBillList(ListDataRange range, CarUseApplyBillFilter_ForSign filter, string operatorTypeID)
        {

            try
            {
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    // Keywords are cleaned in place, so the caller's filter object comes back
                    // changed.
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarUseBillList"))
                {
                    // The ListDataRange value is sent as its Int32 value.
                    DbInstance.AddInParameter(cmd, "Range", DbType.Int32, range);
                    DbInstance.AddInParameter(cmd, "ViewEmployeeTypeID", DbType.String, operatorTypeID);
                    DbInstance.AddInParameter(cmd, "Keywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, filter.CheckState);
                    DbInstance.AddInParameter(cmd, "SignState", DbType.Int32, filter.SignState);
                    DbInstance.AddInParameter(cmd, "CarID", DbType.Int32, filter.CarID);
                    DbInstance.AddInParameter(cmd, "DepartmentTypeID", DbType.String, filter.DeptTypeID);
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, filter.ApplyTypeID);
                    // The use-date bounds pass through ToMorning and ToLateNight only when set; a
                    // missing bound stays null.
                    DbInstance.AddInParameter(cmd, "UseDateMin", DbType.DateTime, filter.UseTime_Start.HasValue ? filter.UseTime_Start.Value.ToMorning() : filter.UseTime_Start);
                    DbInstance.AddInParameter(cmd, "UseDateMax", DbType.DateTime, filter.UseTime_End.HasValue ? filter.UseTime_End.Value.ToLateNight() : filter.UseTime_End);
                    DbInstance.AddInParameter(cmd, "PredictCostMin", DbType.Decimal, filter.PredictCost_Min);
                    DbInstance.AddInParameter(cmd, "PredictCostMax", DbType.Decimal, filter.PredictCost_Max);
                    DbInstance.AddInParameter(cmd, "PredictDistanceMin", DbType.Decimal, filter.PredictDistance_Min);
                    DbInstance.AddInParameter(cmd, "PredictDistanceMax", DbType.Decimal, filter.PredictDistance_Max);
                    DbInstance.AddInParameter(cmd, "ActualDistanceMin", DbType.Decimal, filter.ActualDistance_Min);
                    DbInstance.AddInParameter(cmd, "ActualDistanceMax", DbType.Decimal, filter.ActualDistance_Max);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "CreateTimeMin", DbType.DateTime, filter.CreateTime_Min);
                    DbInstance.AddInParameter(cmd, "CreateTimeMax", DbType.DateTime, filter.CreateTime_Max);
                    // BillType is fixed to the car-use bill type, whatever the filter holds.
                    DbInstance.AddInParameter(cmd, "BillType", DbType.String, CrmBizObjectType.CarUseApplyBill.ToDBString());
                    DbInstance.AddInParameter(cmd, "ExecState", DbType.String, filter.ExecuteStateType);
                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "RecordCount", DbType.Int32, sizeof(int));

                    DataTable resultTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The output value is only readable after ExecuteDataSet has run, so
                    // filter.TotalCount is set here from RecordCount, changing the filter the
                    // caller passed in.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "RecordCount"));
                    return resultTable;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 修改审核状态
        /// </summary>
        /// <param name="tran"></param>
        /// <param name="billid"></param>
        /// <param name="state"></param>
        public void UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)
        {

            try
            {
                // This statement sets only CheckState and no other column.
                string SQLStatement = "UPDATE dbo.CRM_CarUse SET CheckState=@CheckState WHERE ID=@BillID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, state);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    // A null tran runs the update outside any transaction; a non-null one enlists
                    // it in the caller's transaction, so it commits or rolls back with the
                    // caller's other steps.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 单据取消
        /// </summary>
        /// <param name="billid">单据ID</param>
        /// <param name="remark">取消原因</param>
        public void Cancel(int billid, string remark)
        {
            try
            {
                // IsCancel=1 makes CarUseApplyBill derive Cancel ahead of every other state; the
                // current state is not checked first, so cancelling an already cancelled bill just
                // overwrites its remark.
                string SQLStatement = "UPDATE dbo.CRM_CarUse SET IsCancel=1,CancelRemark=@CancelRemark WHERE ID=@BillID;";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    DbInstance.AddInParameter(cmd, "@CancelRemark", DbType.String, remark);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }


        /// <summary>
        /// 检查是否可以进行审核、签字操作
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="lastModifyDate"></param>
        /// <returns></returns>
        public int CanCheckOrSign(string typeID, DateTime? lastModifyDate)
        {
            try
            {
                // Compares the row's LastModifyTime with the time the caller loaded, to the
                // second. E.g. loaded 10:15:30.400 and stored 10:15:30.900 give DATEDIFF 0 and
                // ErrorCode 0, while stored 10:15:31.100 gives 1. With no loaded time, 0 means the
                // row has never been modified. A missing row gives 1 in both branches.
                string SQLStatement = @"
                   IF ISNULL(@LastModifyDate,'')<>''
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_CarUse WHERE ID = @TypeID AND DATEDIFF(second,LastModifyTime,@LastModifyDate) = 0)
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
	                ELSE
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_CarUse WHERE ID = @TypeID AND ISNULL(LastModifyTime,'') = '')
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(SQLStatement))
                {
                    // The bill is matched against the ID column using the typeID argument.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeID);
                    DbInstance.AddInParameter(cmd, "@LastModifyDate", DbType.DateTime, lastModifyDate);
                    DbInstance.AddOutParameter(cmd, "@ErrorCode", DbType.Int32, sizeof(int));

                    DbInstance.ExecuteNonQuery(cmd);

                    // 0 means the row still matches what the caller loaded; 1 means it changed
                    // since then or does not exist.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ErrorCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbExc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbExc));
                throw new ProgramException(dbExc.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }
    }
}
