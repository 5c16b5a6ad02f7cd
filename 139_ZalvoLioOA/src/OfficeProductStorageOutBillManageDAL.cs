/*
 * Reads and writes storage-out bill headers and their product lines for the OA module. Each public
 * method builds a command from DbInstance, either a stored procedure or SQL text with parameters,
 * and runs it. Every method handles errors the same way: a CrmCustomException is rethrown as it
 * is, and any other exception is logged with a localized prefix and rethrown as a ProgramException
 * that carries only its message. Insert writes the new id back into the model, and SelectBillList
 * writes the total row count back into the filter. UpdateCheckState can join a transaction the
 * caller supplies, so a check-state change can commit or roll back together with other work.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.OA
{
    /// <summary>
    /// Internal, so only code in the same assembly can reach this data access class.
    /// </summary>
    internal class OfficeProductStorageOutBillManageDAL : CrmDalBase
    {
        public OfficeProductStorageOutBillManageDAL()
            : base()
        {

        }

        #region 公共方法
        /// <summary>
        /// Checks whether a subject is already in use, returning true when at least one bill has
        /// it. When editing, pass the bill's own id so that bill is skipped. For example,
        /// Exist("A", 5) returns false when bill 5 is the only one with subject "A", but Exist("A")
        /// returns true.
        /// </summary>
        public bool Exist(string subject, int? billid = null)
        {
            try
            {
                string cmdText = "SELECT TOP 1 1 FROM dbo.CRM_OfficeProductStorageOutBill WHERE Subject=@Subject";
                // A null, zero or negative id means a new bill, so every row is checked.
                if (billid.HasValue && billid.Value > 0)
                {
                    cmdText += " AND ID<>@BillID";
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@Subject", DbType.String, subject);
                    // @BillID is added in both branches, even though the subject-only query never
                    // uses it; a null id goes in as a null value.
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    object scalar = DbInstance.ExecuteScalar(cmd);
                    // TOP 1 1 returns the constant 1 on a match and no row otherwise, so
                    // ExecuteScalar returns null for "not found". The DBNull check covers a
                    // provider that reports the missing row as DBNull instead.
                    return scalar != null && scalar != DBNull.Value;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                // The log entry keeps the full exception text, while the ProgramException passed
                // to callers keeps only the message, not the original exception object.
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                // Non-database failures, such as a cast error while reading a result, end up here
                // and get the unknown-error prefix instead.
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #endregion

        #region 出库申请管理增、删、改、查SQL语句

        /*
         * 出库申请管理增、删、改、查SQL语句 
         *
         * 1 增 Insert
         * 2 查询最后添加的客户出库申请管理的总数 SelectStorageOutBilltotal
         * 3 删 Delete
         * 4 改 Update
         * 5 单个记录查询 SelectSingle
         * 6 出库申请管理产品列表 SelectProductList
         * 7 出库申请列表 SelectBillList
         * 8 修改审核状态 UpdateCheckState
         */

        #region 添加一个出库申请信息Insert(OfficeProductStorageOutBillInfo model, string productxml)
        /// <summary>
        /// 添加一个出库申请信息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public void Insert(OfficeProductStorageOutBillInfo model, string productxml)
        {
            try
            {
                // A single stored procedure call saves both the header fields and the product
                // lines, which are passed together as one XML string.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageOutBillAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@ApplicantTime", DbType.DateTime, model.ApplicantTime);
                    DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, model.ApplicantTypeID);
                    DbInstance.AddInParameter(cmd, "@ApplicantDepartmentTypeID", DbType.String, model.ApplicantDepartmentTypeID);

                    // CreatorTypeID is sent only on insert; Update has no creator parameter, so
                    // the creator cannot be changed later through this class.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, model.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "@Remark", DbType.String, model.Remark);
                    // The XML is passed on unchanged and unvalidated, so its shape must match what
                    // the procedure parses.
                    DbInstance.AddInParameter(cmd, "@ProductXML", DbType.String, productxml);                    

                    // Size 4 matches the four bytes of an Int32, and the procedure reports the new
                    // bill id through this output.
                    DbInstance.AddOutParameter(cmd, "@BillID", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(cmd);

                    // The new id is written into the caller's model, so the same object can be
                    // used for later Update or UpdateCheckState calls. If the procedure leaves the
                    // output as DBNull, Convert.ToInt32 throws InvalidCastException, which the
                    // general catch wraps as a ProgramException.
                    model.ID = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@BillID"));
                }               

            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region  查询最后添加的客户出库申请管理的总数 SelectStorageOutBilltotal()

        /// <summary>
        /// 查询最后添加的客户出库申请管理的总数 
        /// </summary>
        /// <returns></returns>
        public int SelectStorageOutBilltotal()
        {
            try
            {
                // Counts every row in the bill table with no filter; the result does not depend on
                // which bill was added last.
                string command = "select count(ID) from CRM_OfficeProductStorageOutBill";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(command))
                {
                    // COUNT always returns one value, 0 for an empty table, so the conversion
                    // never sees null.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #endregion        

        #region 更新客户出库申请管理Update(OfficeProductStorageOutBillInfo model, string productxml)
        /// <summary>
        /// 更新客户出库申请管理
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public void Update(OfficeProductStorageOutBillInfo model, string productxml)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageOutBillUpdate"))
                {
                    // The bill is found by model.ID, so the model must carry the stored id, for
                    // example one set by Insert or read back through SelectSingle.
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, model.ID);                  
                    DbInstance.AddInParameter(cmd, "@Subject", DbType.String, model.Subject);
                    DbInstance.AddInParameter(cmd, "@ApplicantTime", DbType.DateTime, model.ApplicantTime);
                    DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, model.ApplicantTypeID);
                    DbInstance.AddInParameter(cmd, "@ApplicantDepartmentTypeID", DbType.String, model.ApplicantDepartmentTypeID);
                    DbInstance.AddInParameter(cmd, "@Remark", DbType.String, model.Remark);
                    // The product XML goes to the procedure together with the header fields, so
                    // the lines and the header are saved in the same call.
                    DbInstance.AddInParameter(cmd, "@ProductXML", DbType.String, productxml);                    

                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion       

        #region 删除出库申请管理Delete(IEnumerable<int> billids)
        /// <summary>
        /// 删除出库申请管理
        /// </summary>
        /// <param name="billids"></param>
        /// <returns></returns>
        public void Delete(IEnumerable<int> billids)
        {
            try
            {
                // The ids are joined into a literal list, so {3, 7} becomes "3,7" and then
                // IN(3,7). An empty sequence gives IN(), which the server rejects; the resulting
                // DbException comes out as a ProgramException.
                string strId = String.Join(",", billids);              
                // Product lines are deleted before their headers, in the same batch, so no line is
                // left pointing at a deleted bill id. Ids with no matching row are simply skipped.
                string cmdText = string.Format(@"
                        DELETE dbo.CRM_OfficeProductStorageOutBill_Products WHERE BillID IN({0});
                        DELETE dbo.CRM_OfficeProductStorageOutBill WHERE ID IN({0});
                        ", strId);

                DbInstance.ExecuteNonQuery(CommandType.Text, cmdText);

            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #endregion

        #region 单个出库申请查询 SelectSingle(int billid)
        /// <summary>
        /// 单个出库申请查询
        /// </summary>
        /// <param name="billid"></param>
        /// <returns></returns>
        public DataRow SelectSingle(int billid)
        {
            try
            {
                // LEFT JOINs keep the bill even when the applicant, department or creator row is
                // missing, in which case those name columns are NULL. ISNULL reports a CheckState
                // that was never set as 0.
                string cmdText = @"SELECT a.ID,
                                        a.Subject ,
                                        a.ApplicantTypeID,
                                        a.ApplicantDepartmentTypeID,
                                        a.ApplicantTime,
                                        a.Remark ,
                                        a.CreatorTypeID ,
                                        a.CreateTime ,
                                        a.LastModifyTime,
                                        Applicant.Name AS ApplicantName,
                                        dept.Name AS ApplicantDepartmentName,
                                        CreatorTypeId.Name AS CreatorName,
                                        ISNULL(a.CheckState,0) AS CheckState
                                FROM    dbo.CRM_OfficeProductStorageOutBill AS a
                                LEFT JOIN dbo.CRM_Employee AS Applicant  ON a.ApplicantTypeID=Applicant.TypeID
                                LEFT JOIN dbo.CRM_Department AS dept ON a.ApplicantDepartmentTypeID=dept.TypeID
                                LEFT JOIN dbo.CRM_Employee AS CreatorTypeId ON a.CreatorTypeID=CreatorTypeId.TypeID
                                WHERE   a.ID =@BillID;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    DataTable dtResult = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns null when no bill has this id, so callers must check for null before
                    // reading the row.
                    return dtResult.Rows.Count > 0 ? dtResult.Rows[0] : null;
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #region 产品列表 SelectProductList(int billid)
        /// <summary>
        /// 产品列表
        /// </summary>
        /// <param name="billid"></param>
        /// <returns></returns>
        public DataTable SelectProductList(int billid)
        {
            try
            {
                // ProductTypeID is aliased as CommodityTypeID and Remark as Summary, so consumers
                // read those names. The LEFT JOIN keeps lines whose commodity is missing, with
                // SerialNumber, Name and Unit NULL.
                string cmdText = @"
                SELECT  a.ID ,
                        a.BillID ,
                        a.ProductTypeID AS CommodityTypeID ,
                        a.Amount ,
                        a.Remark AS Summary,
                        b.SerialNumber,
                        b.Name,
                        b.Unit
                FROM    dbo.CRM_OfficeProductStorageOutBill_Products AS a
                        LEFT JOIN dbo.CRM_Commodity AS b ON a.ProductTypeID = b.TypeID
                WHERE a.BillID=@BillID;
";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    DataTable dtResult = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // A bill with no product lines returns an empty table, not null.
                    return dtResult;
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion


        #region  出库申请列表 SelectBillList(ListDataRange range, OfficeProductStorageOutBillFilter filter)

        /// <summary>
        /// 出库申请列表
        /// </summary>
        /// <param name="range"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectBillList(ListDataRange range, OfficeProductStorageOutBillFilter filter)
        {
            try
            {
                // The keywords are cleaned in place on the caller's filter object, so the caller
                // sees the changed text afterwards. Blank or whitespace-only keywords are left as
                // they are.
                if (!string.IsNullOrWhiteSpace(filter.Keywords))
                {
                    filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_OfficeProductStorageOutBillList"))
                {
                    // The range enum is passed as its integer value.
                    DbInstance.AddInParameter(cmd, "@Range", DbType.Int32, range);
                    // The bill type is always the storage-out type, mapped to its database string,
                    // so this procedure lists only these bills.
                    DbInstance.AddInParameter(cmd, "@BillType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.OfficeProductStorageOutBill));
                    DbInstance.AddInParameter(cmd, "@ViewEmployeeTypeID", DbType.String, filter.CurrentUserTypeID);
                    DbInstance.AddInParameter(cmd, "@Keywords", DbType.String, filter.Keywords);
                    DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, filter.CheckState);
                    DbInstance.AddInParameter(cmd, "@SignState", DbType.Int32, filter.SignState);

                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, filter.CreatorTypeID);
                    // Start dates move to the beginning of their day and end dates to the end of
                    // theirs, so a date-only range covers both whole boundary days. A missing date
                    // goes in as null.
                    DbInstance.AddInParameter(cmd, "StartCreateTime", DbType.DateTime, filter.StartCreateTime.HasValue ? filter.StartCreateTime.Value.ToMorning() : filter.StartCreateTime);
                    DbInstance.AddInParameter(cmd, "EndCreateTime", DbType.DateTime, filter.EndCreateTime.HasValue ? filter.EndCreateTime.Value.ToLateNight() : filter.EndCreateTime);

                    DbInstance.AddInParameter(cmd, "@ProductTypeID", DbType.String, filter.ProductTypeID);
                    DbInstance.AddInParameter(cmd, "@DepartmentTypeID", DbType.String, filter.DepartmentTypeID);
                    DbInstance.AddInParameter(cmd, "@ApplicantTypeID", DbType.String, filter.ApplicantTypeID);
                    DbInstance.AddInParameter(cmd, "StartApplicantTime", DbType.DateTime, filter.StartApplicantTime.HasValue ? filter.StartApplicantTime.Value.ToMorning() : filter.StartApplicantTime);
                    DbInstance.AddInParameter(cmd, "EndApplicantTime", DbType.DateTime, filter.EndApplicantTime.HasValue ? filter.EndApplicantTime.Value.ToLateNight() : filter.EndApplicantTime);

                    // Paging is done inside the procedure, which receives the page number and size
                    // as given.
                    DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    // The procedure reports the total number of matching rows through this output,
                    // separate from the one page it returns.
                    DbInstance.AddOutParameter(cmd, "@RecordCount", DbType.Int32, 4);

                    // The first result table holds the rows for the requested page only.
                    DataTable dtResult = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // Output parameters can only be read after the command has run, so this must
                    // follow ExecuteDataSet. An output left as DBNull fails the conversion and
                    // comes out as a ProgramException.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@RecordCount"));
                    return dtResult;
                }

            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }

        #endregion

        #region 修改审核状态 UpdateCheckState(DbTransaction tran, int billid, CheckStateType state)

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
                // Updates only the check state column and leaves every other header field
                // unchanged.
                string cmdText = @"UPDATE dbo.CRM_OfficeProductStorageOutBill SET CheckState=@CheckState WHERE ID=@BillID;";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The CheckStateType enum is stored as its integer value, matching the integer
                    // CheckState that SelectSingle reads back.
                    DbInstance.AddInParameter(cmd, "@CheckState", DbType.Int32, state);
                    DbInstance.AddInParameter(cmd, "@BillID", DbType.Int32, billid);

                    // With no transaction, the update runs and commits on its own. With one, it
                    // joins the caller's transaction, so the caller's commit or rollback decides
                    // the result.
                    if (tran == null)
                    {
                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    else
                    {
                        // The number of affected rows is not checked, so an unknown bill id
                        // changes nothing and raises no error.
                        DbInstance.ExecuteNonQuery(cmd, tran);
                    }
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
            catch (Exception exp)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message);
            }
        }
        #endregion

        #endregion
    }
}
