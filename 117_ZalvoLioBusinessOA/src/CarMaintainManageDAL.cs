/*
 * Reads and writes car maintenance bills in CRM_CarMaintain through the shared DbInstance.
 * InsertOrUpdate saves a bill through a stored procedure, and SelectBill and SelectBillList read
 * one bill or a filtered page. The other methods change single columns, such as the check state,
 * completion date or cancel flag, or they change the linked car's state. UpdateCheckState and
 * UpdateCarState accept an optional transaction, so a caller can apply them with other work as one
 * unit; the other writes run on their own. Every method handles errors the same way:
 * CrmCustomException passes through, while database and other errors are logged and rethrown as
 * ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 汽车保养单
    /// </summary>
    public class CarMaintainManageDAL : CrmDalBase
    {
        /// <summary>
        /// 新建或更新保养单
        /// </summary>
        /// <returns>保养单的ID</returns>
        public int InsertOrUpdate(string userTypeId, CarMaintainBill model)
        {
            // The catch order matters: CrmCustomException is caught first and rethrown unchanged,
            // so business exceptions keep their type instead of falling into the general Exception
            // clause and being wrapped.
            try
            {
                // The procedure receives every column of the bill plus the editor. CreatorTypeID
                // comes from the model while EditorTypeId comes from userTypeId, so the creator
                // has to be set on the model by the caller.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarMaintain"))
                {
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, model.ID);
                    DbInstance.AddInParameter(cmd, "CarID", DbType.Int32, model.CarID);
                    // Every save passes CheckStateType.CheckBefore, so updating an existing bill also
                    // puts it back into the draft check state.
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, CheckStateType.CheckBefore);
                    DbInstance.AddInParameter(cmd, "MaintainType", DbType.Int32, model.MaintainType);
                    DbInstance.AddInParameter(cmd, "MaintainStartDate", DbType.DateTime, model.MaintainStartDate);
                    DbInstance.AddInParameter(cmd, "MaintainEndDate", DbType.DateTime, model.MaintainEndDate);
                    DbInstance.AddInParameter(cmd, "HandPersonTypeID", DbType.String, model.HandPersonTypeID);
                    DbInstance.AddInParameter(cmd, "HandPersonDeptTypeID", DbType.String, model.HandPersonDeptTypeID);
                    DbInstance.AddInParameter(cmd, "HandPersonPhone", DbType.String, model.HandPersonPhone);
                    DbInstance.AddInParameter(cmd, "DriverTypeID", DbType.String, model.DriverTypeID);
                    DbInstance.AddInParameter(cmd, "DriverPhone", DbType.String, model.DriverPhone);
                    DbInstance.AddInParameter(cmd, "PredictCost", DbType.Decimal, model.PredictCost);
                    DbInstance.AddInParameter(cmd, "Remark", DbType.String, model.Remark);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, model.CreatorTypeID);
                    // BillID is declared as a 4-byte Int32 output, from which the key of a new
                    // bill is read after execution.
                    DbInstance.AddOutParameter(cmd, "BillID", DbType.Int32, 4);
                    DbInstance.AddInParameter(cmd, "EditorTypeId", DbType.String, userTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                    // Only a null model.ID takes the output value, and the value is written into
                    // the model, so the caller's object holds the new key afterwards. For example,
                    // a new bill with ID null and output 57 returns 57 and leaves model.ID at 57.
                    // For an existing ID such as 12, the output is ignored and 12 is returned.
                    if (model.ID == null)
                    {
                        model.ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "BillID"));
                    }
                    return model.ID.Value;
                }
            }
            catch (CrmCustomException ex)
            {
                throw;
            }
            catch (DbException ex)
            {
                // A DbException is logged with the data-access message and the full exception
                // text, then replaced by a ProgramException that carries only ex.Message, so the
                // stack trace survives only in the log.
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
        /// 取保养单总记录数
        /// </summary>
        /// <returns>保养单总数量</returns>
        public int SelectCarMaintainTotal()
        {
            try
            {
                // Counts every row with no filter on IsCancel or CheckState, so cancelled bills
                // and bills in any check state are included; an empty table gives 0.
                string strCommand = "select count(ID) from CRM_CarMaintain";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strCommand))
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
            }

            catch (CrmCustomException ex)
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
        /// 删除保养单
        /// </summary>
        /// <param name="billids">The billids.</param>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                // The ID list is built by joining the integers with commas; for example, {3, 8,
                // 15} gives IN(3,8,15). Because each item is an int, only digits and minus signs
                // reach the SQL text. An empty sequence gives IN(), which the database rejects, so
                // the call ends in a ProgramException.
                string sql = string.Format("DELETE CRM_CarMaintain WHERE ID IN({0})", string.Join<int>(",", billids));
                // Rows are removed outright and no transaction can be supplied, unlike Cancel,
                // which only flags a bill.
                DbInstance.ExecuteNonQuery(CommandType.Text, sql);
            }
            catch (CrmCustomException ex)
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
        /// 查询保养单
        /// </summary>
        public DataRow SelectBill(int billid)
        {
            try
            {
                // The LEFT JOINs keep the bill even when its car, handler, driver, editor,
                // department or creator row is missing; the matching name columns then come back
                // as DBNull. CheckState is read through ISNULL, so a bill with no stored state
                // reads as 0.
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
                                    a.CarStatus,a.EditorTypeId,ed.Name as EditorName
                            FROM dbo.CRM_CarMaintain AS a
                            LEFT JOIN dbo.CRM_Car AS car ON a.CarID=car.ID
                            LEFT JOIN dbo.CRM_Employee AS HandPerson ON a.HandPersonTypeID=HandPerson.TypeID
                            LEFT JOIN dbo.CRM_Employee AS Driver ON a.DriverTypeID=Driver.TypeID
                            LEFT JOIN CRM_EMPLOYEE AS ed ON a.EditorTypeID=ed.TypeID
                            LEFT JOIN dbo.CRM_Department AS dept ON a.HandPersonDeptTypeID=dept.TypeID
                            LEFT JOIN dbo.CRM_Employee AS creator ON a.CreatorTypeID=creator.TypeID
                            WHERE a.ID=@BillID;
                                    ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns the first row, or null when no bill has this ID, so callers must
                    // check for null before reading columns.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException ex)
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
        /// 取保养单列表
        /// </summary>
        /// <param name="range">取得范围</param>
        /// <param name="filter">过滤条件</param>
        /// <returns>保养单列表</returns>
        public DataTable SelectBillList(
            ListDataRange range,
            CarMaintainBillFilter_ForSign filter,
            string operatorTypeID)
        {
            try
            {
                // A non-blank keyword string is passed through ReplaceSqlInjectChar and written
                // back into filter.Keywords, so the caller's filter object changes as a side
                // effect.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    //过滤SQL注入字符
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CarMaintainList"))
                {

                    DbInstance.AddInParameter(cmd, "Range", DbType.Int32, range);
                    DbInstance.AddInParameter(cmd, "ViewEmployeeTypeID", DbType.String, operatorTypeID);
                    // Blank or null keywords are sent as an empty string rather than as DBNull.
                    DbInstance.AddInParameter(cmd, "Keywords", DbType.String,
                        string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "CheckState", DbType.Int32, filter.CheckState);
                    DbInstance.AddInParameter(cmd, "SignState", DbType.Int32, filter.SignState);
                    DbInstance.AddInParameter(cmd, "CarID", DbType.Int32, filter.CarID);
                    // Only a present start or end date goes through ToMorning or ToLateNight; a
                    // null bound is sent unchanged as null.
                    DbInstance.AddInParameter(cmd, "MaintainDateStart", DbType.DateTime, filter.MaintainDate_Start.HasValue ? filter.MaintainDate_Start.Value.ToMorning() : filter.MaintainDate_Start);
                    DbInstance.AddInParameter(cmd, "MaintainDateEnd", DbType.DateTime, filter.MaintainDate_End.HasValue ? filter.MaintainDate_End.Value.ToLateNight() : filter.MaintainDate_End);
                    DbInstance.AddInParameter(cmd, "@PredictCostMin", DbType.Decimal, filter.PredictCost_Min);
                    DbInstance.AddInParameter(cmd, "@PredictCostMax", DbType.Decimal, filter.PredictCost_Max);
                    DbInstance.AddInParameter(cmd, "@MaintainType", DbType.Int32, filter.MaintainType);
                    DbInstance.AddInParameter(cmd, "@HandPersonTypeID", DbType.String, filter.HandPersonTypeID);
                    DbInstance.AddInParameter(cmd, "@DeptTypeID", DbType.String, filter.DeptTypeID);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "CreateTimeMin", DbType.DateTime, filter.CreateTimeMin);
                    DbInstance.AddInParameter(cmd, "CreateTimeMax", DbType.DateTime, filter.CreateTimeMax);
                    // BillType is always the database string of CrmBizObjectType.CarMaintain,
                    // whatever the filter holds.
                    DbInstance.AddInParameter(cmd, "BillType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.CarMaintain));
                    DbInstance.AddInParameter(cmd, "ExecState", DbType.String, filter.ExecuteStateType);
                    // Paging is handed to the procedure as PageIndex and PageSize. RecordCount is
                    // a 4-byte output that the procedure fills, and its value is read below.
                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    DbInstance.AddOutParameter(cmd, "RecordCount", DbType.Int32, 4);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // The output parameter is read only after ExecuteDataSet has run. The count is
                    // stored on filter.TotalCount rather than returned, so callers read it from
                    // the filter they passed in.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "RecordCount"));

                    return dt;
                }
            }
            catch (CrmCustomException ex)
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
        /// 更新单据状态
        /// </summary>
        /// <param name="tran">数据库事务.如果为Null表示不启用事务</param>
        /// <param name="billid">单据ID</param>
        /// <param name="state">单据状态</param>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException">数据访问错误或未知异常</exception>
        public void UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)
        {
            try
            {
                string sql = @"
                    UPDATE dbo.CRM_CarMaintain SET CheckState=@CheckState WHERE ID=@BillID;
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, state);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // With a null tran the update runs on its own. With a transaction it joins the
                    // caller's unit of work, so it commits or rolls back together with the
                    // caller's other steps. An ID that matches no row updates nothing and raises
                    // no error.
                    if (tran == null)
                        DbInstance.ExecuteNonQuery(cmd);
                    else
                        DbInstance.ExecuteNonQuery(cmd, tran);
                }
            }
            catch (CrmCustomException ex)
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
        /// 更新车辆状态
        /// </summary>
        /// <param name="tran">数据库事务.如果为Null表示不启用事务</param>
        /// <param name="billid">单据ID</param>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException">数据访问错误或未知异常</exception>
        public void UpdateCarState(DbTransaction tran, int billid)
        {
            try
            {
                // The batch first reads the bill's MaintainType and CarID into variables, then
                // sets the car's State. MaintainType 0 gives CarStateType.YearDetection, and any
                // other value gives CarStateType.Maintain. For example, a bill with MaintainType 2
                // and CarID 9 sets car 9 to Maintain. If the bill does not exist, both variables
                // stay NULL, so the comparison is not true and the ELSE branch runs; its WHERE
                // ID=NULL then matches no car.
                string sql = @"
                    
                        DECLARE @MaintainType INT,@CarID INT; 
                        SELECT @MaintainType=MaintainType,@CarID=CarID FROM dbo.CRM_CarMaintain WHERE ID=@BillID;

                        IF @MaintainType=0--年检
	                        UPDATE dbo.CRM_Car SET State=@YearDetection WHERE ID=@CarID;
                        ELSE
	                        UPDATE dbo.CRM_Car SET State=@Maintain WHERE ID=@CarID;
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    // The two car states are bound as parameters, so the values written follow the
                    // CarStateType enum rather than numbers fixed in the SQL.
                    DbInstance.AddInParameter(cmd, "@YearDetection", DbType.Int32, CarStateType.YearDetection);
                    DbInstance.AddInParameter(cmd, "@Maintain", DbType.Int32, CarStateType.Maintain);
                    // As in UpdateCheckState, a null tran runs the batch on its own, and a
                    // transaction ties the car update to the caller's other steps.
                    if (tran == null)
                        DbInstance.ExecuteNonQuery(cmd);
                    else
                        DbInstance.ExecuteNonQuery(cmd, tran);
                }
            }
            catch (CrmCustomException ex)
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
        /// 设置实际完成日期
        /// </summary>
        /// <param name="billid">单据ID</param>
        /// <param name="completeDate">实际完成日期</param>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException">数据访问错误或未知异常</exception>
        public void SetComplete(int billid, DateTime completeDate)
        {
            try
            {
                // Only ActualCompleteDate is written; CheckState, IsCancel and the car's State are
                // left as they are, and no transaction can be supplied. Calling this again
                // overwrites the earlier date.
                string sql = @"
                            UPDATE  dbo.CRM_CarMaintain
                            SET    ActualCompleteDate = @ActualCompleteDate
                            WHERE ID=@BillID;
                            ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "ActualCompleteDate", DbType.DateTime, completeDate);
                    DbInstance.AddInParameter(cmd, "BillID", DbType.Int32, billid);
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException ex)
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
        /// 取消保养单
        /// </summary>
        /// <param name="billid">单据ID</param>
        /// <param name="remark">取消原因</param>
        /// <exception cref="ZalvoLio.Common.Exception.ProgramException">数据访问错误或未知异常</exception>
        public void Cancel(int billid, string remark)
        {
            try
            {
                // Cancelling flags the row with IsCancel=1 and stores the reason instead of
                // deleting it, so SelectBill still returns the bill. Calling this again replaces
                // the earlier remark.
                string sql = "UPDATE dbo.CRM_CarMaintain SET IsCancel=1,CancelRemark=@CancelRemark WHERE ID=@BillID;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CancelRemark", DbType.String, remark);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException ex)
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
        /// 最终修改日期的验证
        /// </summary>
        public int CanCheckOrSign(string typeID, DateTime? lastModifyDate)
        {
            try
            {
                // Returns 0 when the caller's lastModifyDate still matches the stored
                // LastModifyTime, and 1 otherwise, including when no bill has this ID. With a date
                // given, the two times match when DATEDIFF counts no second boundary between them.
                // For example, stored 10:00:00.700 against 10:00:00.200 gives 0 and passes, while
                // 10:00:00.900 against 10:00:01.100 gives 1 and fails. A null date takes the
                // second branch, which passes only for a bill whose LastModifyTime is still null.
                string sql = @"
                   IF ISNULL(@LastModifyDate,'')<>''
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_CarMaintain WHERE ID = @TypeID AND DATEDIFF(second,LastModifyTime,@LastModifyDate) = 0)
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
	                ELSE
	                BEGIN
		                IF EXISTS(SELECT 1 FROM dbo.CRM_CarMaintain WHERE ID = @TypeID AND ISNULL(LastModifyTime,'') = '')
			                SET @ErrorCode = 0
		                ELSE
			                SET @ErrorCode = 1
	                END
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", System.Data.DbType.String, typeID);
                    DbInstance.AddInParameter(cmd, "@LastModifyDate", DbType.DateTime, lastModifyDate);
                    // ErrorCode is a 4-byte output set by the batch and read back once
                    // ExecuteNonQuery has run.
                    DbInstance.AddOutParameter(cmd, "@ErrorCode", System.Data.DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);

                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@ErrorCode"));
                }
            }
            catch (CrmCustomException ex)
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
