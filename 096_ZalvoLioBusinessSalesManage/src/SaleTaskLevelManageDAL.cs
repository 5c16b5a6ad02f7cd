/*
 * Reads and writes sales stage rows in CRM_SalesStatus and the employee ranges attached to each
 * stage in CRM_SalesStatusEmployeeRange, scoping every query or row by a sales style type ID as
 * well as the stage ID. Each method builds a parameterized SQL text command or stored procedure
 * call through DbInstance, runs it, and returns a DataTable, a single DataRow, a scalar result or
 * nothing. Batch writes put one statement per list item into a single command and tell the items'
 * parameters apart by an index suffix. Failures are logged with a data-access or unknown-error
 * header and rethrown as ProgramException carrying only the original message, while most methods
 * let CrmCustomException pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.SalesManage
{
    public class SaleTaskLevelManageDAL : CrmDalBase
    {

        /// <summary>
        /// 获取阶段关联审核签单员工
        /// </summary>
        public DataTable SelectCheckAndSignEmployee(int statusID, string salesStyleTypeID, string currentUser)
        {

            try
            {
                // The stored procedure receives the stage, the style and the current user's ID,
                // and which employees come back is decided inside the procedure; only the first
                // table of its result set is returned.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SelectCheckAndSignEmployee"))
                {
                    DbInstance.AddInParameter(dbCommand, "salesStatusID", DbType.Int32, statusID);
                    DbInstance.AddInParameter(dbCommand, "currentUser", DbType.String, currentUser);
                    DbInstance.AddInParameter(dbCommand, "salesStyleTypeID", DbType.String, salesStyleTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (DbException e)
            {
                // Database errors are logged with the data-access header followed by the full
                // exception text, then replaced by a ProgramException that keeps only the message,
                // so callers no longer see the original exception type or stack.
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure is logged under the unknown-error header and wrapped the same
                // way.
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新跟单阶段实体属性
        /// </summary>
        /// <param name="setting"></param>
        public void UpdateStatusAdvancedSetting(SaleTaskLevelInfo setting)
        {
            try
            {
                // Only FormID, CheckAndSign and the four superior/principal check and sign flags
                // are written; bonus, description and the other stage columns keep their values.
                // The WHERE clause needs both ID and style to match, so a setting whose stage
                // belongs to another style changes no row, and the affected-row count is not read.
                string query =
                    @"update CRM_SalesStatus set FormID=@FormID,CheckAndSign=@CheckAndSign,SuperiorCheck=@SuperiorCheck,PrincipalCheck=@PrincipalCheck,SuperiorSign=@SuperiorSign,PrincipalSign=@PrincipalSign where ID=@ID and CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(dbCommand, "FormID", DbType.Int32, setting.FormID);
                    DbInstance.AddInParameter(dbCommand, "CheckAndSign", DbType.Boolean, setting.CheckAndSign);
                    DbInstance.AddInParameter(dbCommand, "SuperiorCheck", DbType.Boolean, setting.SuperiorCheck);
                    DbInstance.AddInParameter(dbCommand, "PrincipalCheck", DbType.Boolean, setting.PrincipalCheck);
                    DbInstance.AddInParameter(dbCommand, "SuperiorSign", DbType.Boolean, setting.SuperiorSign);
                    DbInstance.AddInParameter(dbCommand, "PrincipalSign", DbType.Boolean, setting.PrincipalSign);
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, setting.ID);
                    DbInstance.AddInParameter(dbCommand, "CoSalesTaskStyleTypeID", DbType.String, setting.CoSalesTaskStyleTypeID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除销售状态的员工范围
        /// </summary>
        /// <param name="statusID"></param>
        public void DeleteStatusEmployeeRange(int statusID, string salesStyleTypeID)
        {
            try
            {
                // Removes every range row of the stage within that style; a stage with no range
                // rows deletes nothing and raises no error.
                string query =
                    @"delete from CRM_SalesStatusEmployeeRange where SalesStatusID=@SalesStatusID and SalesStyleTypeID=@SalesStyleTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(dbCommand, "SalesStatusID", DbType.Int32, statusID);
                    DbInstance.AddInParameter(dbCommand, "SalesStyleTypeID", DbType.String, salesStyleTypeID);

                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售阶段员工延伸范围
        /// </summary>
        /// <param name="statusID">销售阶段ID</param>
        /// <returns></returns>
        public DataTable SelectStatusEmployeeRange(int statusID, string salesStyleTypeID)
        {
            try
            {
                // RangeType picks the table that supplies the display Name: 0 joins employees, 1
                // the duty table and 2 departments, each matched on TypeID. The three results are
                // stacked with UNION ALL; a range row with any other RangeType, or whose TypeID
                // has no match in its table, is left out because the joins are inner joins.
                string query = @"
	                SELECT 
                        a.ID,
                        a.SalesStatusID,
                        a.Style,
                        a.RangeType,
                        a.SalesStyleTypeID,
		                a.TypeID,
		                b.Name
	                FROM CRM_SalesStatusEmployeeRange a
	                INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.TypeID
	                WHERE a.SalesStatusID=@salesStatusID AND a.RangeType=0 and a.SalesStyleTypeID=@salesStyleTypeID
	                UNION ALL
	                SELECT
                        a.ID,
                        a.SalesStatusID,
                        a.Style,
                        a.RangeType,
                        a.SalesStyleTypeID,
		                a.TypeID,
		                b.Name
	                FROM CRM_SalesStatusEmployeeRange a
	                INNER JOIN CRM_DutyTable b ON b.TypeID=a.TypeID
	                WHERE a.SalesStatusID=@salesStatusID AND a.RangeType=1 and a.SalesStyleTypeID=@salesStyleTypeID
	                UNION ALL
	                SELECT
                        a.ID,
                        a.SalesStatusID,
                        a.Style,
                        a.RangeType,
                        a.SalesStyleTypeID,
		                a.TypeID,
		                b.Name
	                FROM CRM_SalesStatusEmployeeRange a
	                INNER JOIN dbo.CRM_Department b ON b.TypeID=a.TypeID
	                WHERE a.SalesStatusID=@salesStatusID AND a.RangeType=2 and a.SalesStyleTypeID=@salesStyleTypeID
                ";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(query))
                {
                    // The same two named parameters serve all three branches of the union.
                    DbInstance.AddInParameter(dbCommand, "salesStatusID", DbType.Int32, statusID);
                    DbInstance.AddInParameter(dbCommand, "salesStyleTypeID", DbType.String, salesStyleTypeID);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }


            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are, so they are neither logged nor
                // wrapped at this level.
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        public void InsertStatusEmployeeRange(List<SalesStatusEmployeeRangeInfo> rangeList)
        {
            try
            {
                StringBuilder query = new StringBuilder();
                // A null or empty list issues no command and returns without touching the
                // database.
                if (rangeList != null && rangeList.Count > 0)
                {
                    for (int i = 0; i < rangeList.Count; i++)
                    {
                        // One INSERT is appended per item, with parameter names suffixed by the
                        // item index; for two items the text uses @SalesStatusID0, @Style0 and the
                        // rest, then @SalesStatusID1, @Style1 and the rest, and all statements run
                        // in a single ExecuteNonQuery.
                        query.AppendFormat("INSERT INTO dbo.CRM_SalesStatusEmployeeRange( SalesStatusID ,Style ,TypeID ,RangeType,SalesStyleTypeID)"
                                         + "VALUES  ( @SalesStatusID{0} ,"
                                         + "@Style{0} , @TypeID{0} ,@RangeType{0},@SalesStyleTypeID{0})", i);
                    }
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(query.ToString()))
                    {
                        // 声明参数
                        for (int i = 0; i < rangeList.Count; i++)
                        {
                            // Parameters are bound with the same index suffixes used in the text,
                            // and Style and RangeType are cast to int. Every row takes its stage
                            // and style from the item itself, so the list alone decides where the
                            // ranges land.
                            DbInstance.AddInParameter(dbCommand, string.Format("SalesStatusID{0}", i), DbType.Int32, rangeList[i].SalesStatusID);
                            DbInstance.AddInParameter(dbCommand, string.Format("Style{0}", i), DbType.Int32, (int)rangeList[i].Style);
                            DbInstance.AddInParameter(dbCommand, string.Format("TypeID{0}", i), DbType.String, rangeList[i].TypeID);
                            DbInstance.AddInParameter(dbCommand, string.Format("SalesStyleTypeID{0}", i), DbType.String, rangeList[i].SalesStyleTypeID);
                            DbInstance.AddInParameter(dbCommand, string.Format("RangeType{0}", i), DbType.Int32, (int)rangeList[i].RangeType);
                        }
                        // 执行  
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售阶段信息
        /// </summary>
        /// <param name="statusID"></param>
        /// <param name="salesStyleTypeID"></param>
        public DataRow SelectSalesStatusInfo(int statusID, string salesStyleTypeID)
        {
            try
            {
                // Returns the first matching row, or null when the stage ID and style pair has no
                // row.
                string query = "select * from CRM_SalesStatus where ID=@ID and CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, statusID);
                    DbInstance.AddInParameter(dbCommand, "CoSalesTaskStyleTypeID", DbType.String, salesStyleTypeID);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return dt.Rows[0];
                    }
                    return null;
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取阶段列表
        /// </summary>
        /// <param name="isDeleted">是否删除 null为全部</param>
        public DataTable SelectSaleTaskLevelList(string salesTaskStyleTypeID, bool? isDeleted)
        {
            try
            {
                // The IsDeleted filter is inserted into the text only when isDeleted has a value.
                // With null, deleted and active stages are returned together. Rows come back
                // ordered by Bonus rather than by ID.
                string query = string.Format(
                              @"SELECT ID ,
                              Bonus ,
                              Description ,
                              Coef ,
                              IsDeleted ,
                              CoSalesTaskStyleTypeID ,
                              AlertDate ,
                              IsAlert ,
                              IsShowInReport,
                              FormID,
                              CheckAndSign,
                              SuperiorCheck,
                              PrincipalCheck,
                              SuperiorSign,
                              PrincipalSign
                              FROM dbo.CRM_SalesStatus
                              WHERE CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID {0}  order by bonus",
                              (isDeleted == null ? "" : " AND IsDeleted=@isDeleted")
                              );

                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(dbComm, "@CoSalesTaskStyleTypeID", DbType.String, salesTaskStyleTypeID);
                    DbInstance.AddInParameter(dbComm, "@isDeleted", DbType.Boolean, isDeleted);
                    return DbInstance.ExecuteDataSet(dbComm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Writes a batch of stage edits for one style in a single command. Rows whose ID equals
        /// the smallest or largest ID in the list get a shorter UPDATE that leaves AlertDate and
        /// IsDeleted unchanged, while every other row also writes those two columns. For IDs 3, 5
        /// and 9, stages 3 and 9 keep their stored AlertDate and IsDeleted and stage 5 takes the
        /// new values. A blank style ID or a null or empty list writes nothing.
        /// </summary>
        public void Update(string salesTaskStyleTypeID, List<SaleTaskLevelInfo> lst)
        {
            // Divisor applied to each incoming Coef before binding, so the stored coefficient is
            // one hundredth of the value held in the list.
            int coef = 100;
            try
            {
                if (!string.IsNullOrWhiteSpace(salesTaskStyleTypeID) && lst != null && lst.Count > 0)
                {
                    // Min and Max over nullable IDs ignore nulls; if every ID is null, Value
                    // throws and the failure surfaces as a ProgramException through the general
                    // catch.
                    int min = lst.Min(p => p.ID).Value;
                    int max = lst.Max(p => p.ID).Value;

                    StringBuilder query = new StringBuilder();
                    for (int i = 0; i < lst.Count; i++)
                    {
                        if (lst[i].ID == min || lst[i].ID == max)
                        {
                            // First or last stage by ID: only bonus, description, coefficient and
                            // the alert and report flags change.
                            query.AppendFormat(@"UPDATE 
                                                CRM_SalesStatus SET 
                                                    Bonus = @Bonus{0},
                                                    Description=@Description{0},
                                                    Coef=@Coef{0},
                                                    IsAlert=@IsAlert{0},
                                                    IsShowInReport=@IsShowInReport{0} 
                                                WHERE ID =@ID{0} AND CoSalesTaskStyleTypeID=@SalesTaskStyle;", i);
                        }
                        else
                        {
                            // Inner stages also get their alert date and deleted flag overwritten.
                            query.AppendFormat(@"UPDATE 
                                                CRM_SalesStatus SET 
                                                    Bonus = @Bonus{0},
                                                    Description=@Description{0},
                                                    Coef=@Coef{0},
                                                    IsAlert=@IsAlert{0},
                                                    IsShowInReport=@IsShowInReport{0},
                                                    AlertDate=@AlertDate{0},
                                                    IsDeleted=@IsDeleted{0} 
                                                WHERE ID = @ID{0} AND CoSalesTaskStyleTypeID=@SalesTaskStyle;", i);
                        }
                    }

                    using (DbCommand dbComm = DbInstance.GetSqlStringCommand(query.ToString()))
                    {
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(dbComm, string.Format("Bonus{0}", i), DbType.Decimal, lst[i].Bonus);
                            DbInstance.AddInParameter(dbComm, string.Format("Description{0}", i), DbType.String, lst[i].Description);
                            DbInstance.AddInParameter(dbComm, string.Format("Coef{0}", i), DbType.Decimal, lst[i].Coef / coef);
                            DbInstance.AddInParameter(dbComm, string.Format("IsAlert{0}", i), DbType.Boolean, lst[i].IsAlert);
                            DbInstance.AddInParameter(dbComm, string.Format("IsShowInReport{0}", i), DbType.Boolean, lst[i].IsShowInReport);
                            // AlertDate is bound as a string and IsDeleted as a boolean for every
                            // row, including rows whose statement never refers to them.
                            DbInstance.AddInParameter(dbComm, string.Format("AlertDate{0}", i), DbType.String, lst[i].AlertDate);
                            DbInstance.AddInParameter(dbComm, string.Format("IsDeleted{0}", i), DbType.Boolean, lst[i].IsDeleted);
                            DbInstance.AddInParameter(dbComm, string.Format("ID{0}", i), DbType.Int32, lst[i].ID);
                        }
                        // One style parameter is shared by every statement in the batch, and its
                        // value is passed through ReplaceSqlInjectChar before it is bound.
                        DbInstance.AddInParameter(dbComm, "@SalesTaskStyle", DbType.String, salesTaskStyleTypeID.ReplaceSqlInjectChar());
                        // 执行
                        DbInstance.ExecuteNonQuery(dbComm);
                    }
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取销售状态中被标记为提示阶段的最高阶段，若没有返回0
        /// </summary>
        /// <returns></returns>
        public int SelectSaleTaskLevelOfAlert(string salesTaskStyleTypeID)
        {
            try
            {
                // Here "highest" means largest ID, not largest Bonus, and only non-deleted rows
                // flagged IsAlert for the given style are considered.
                string query = "SELECT  ID  FROM [CRM_SalesStatus] WHERE [IsDeleted] = 0 and IsAlert=1 AND CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID order by id desc";
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(dbComm, "@CoSalesTaskStyleTypeID", DbType.String, salesTaskStyleTypeID);
                    DataTable dt = DbInstance.ExecuteDataSet(dbComm).Tables[0];
                    // An empty result falls through to the return of 0 after the command is
                    // disposed.
                    if (dt.Rows.Count > 0)
                    {
                        return Convert.ToInt32(dt.Rows[0]["ID"]);
                    }
                }
                return 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }


        /// <summary>
        /// 校验跟单是否为最高阶段
        /// </summary>
        /// <param name="salesTaskStyleTypeID">销售类别</param>
        /// <param name="statusid">跟单阶段ID</param>
        /// <returns>true为最大阶段false不是</returns>
        public bool isMaxTaskLeve(string salesTaskStyleTypeID, int statusid)
        {
            try
            {
                // The comparison runs on the server and yields 1 or 0. When the style has no
                // non-deleted stages, the subquery gives NULL, the comparison is not true and the
                // result is 0. A deleted stage therefore never counts as the highest, and
                // "highest" means largest ID rather than largest Bonus.
                string query = @"if @statusid=(SELECT  max(ID)  FROM [CRM_SalesStatus] WHERE [IsDeleted] = 0 AND CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID)
                                select 1
                               else
                                select 0
                            ";
                using (DbCommand dbComm = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(dbComm, "@CoSalesTaskStyleTypeID", DbType.String, salesTaskStyleTypeID);
                    DbInstance.AddInParameter(dbComm, "@statusid", DbType.Int32, statusid);
                    // ExecuteScalar reads that single 1 or 0, and only 1 maps to true.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(dbComm)) == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(
                    string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

    }
}
