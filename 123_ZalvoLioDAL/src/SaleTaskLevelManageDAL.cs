/*
 * Reads and writes the sales task levels held in CRM_SalesStatus for one sales task style, through
 * the DbInstance inherited from CrmDalBase. SelectSaleTaskLevelList returns a style's levels
 * ordered by Bonus. Update turns a list of edited levels into one batch of UPDATE statements and
 * runs them as a single command. SelectSaleTaskLevelOfAlert returns the highest ID among a style's
 * alerting, non-deleted levels. Every method lets CrmCustomException pass unchanged; it logs
 * database and other errors and rethrows them as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Text;
namespace ZalvoLio.DAL
{
    /// <summary>
    /// 描述:销售任务等级DAL
    /// </summary>
    public class SaleTaskLevelManageDAL : CrmDalBase
    {

        #region 获取销售任务等级信息
        /// <summary>
        /// 获取销售任务等级信息
        /// </summary>
        /// <returns></returns>
        /// <param name="isDeleted">是否删除：NULL查所有</param>
        /// <returns></returns>
        public DataTable SelectSaleTaskLevelList(string salesTaskStyleTypeID/*销售任务风格*/, bool? isDeleted/*是否删除：NULL查所有*/)
        {
            try
            {
                // The IsDeleted condition is added to the SQL only when isDeleted has a value, so
                // null returns deleted and live rows alike. Rows come back ascending by Bonus.
                string strSQL = string.Format(@"SELECT ID ,
                              Bonus ,
                              Description ,
                              Coef ,
                              IsDeleted ,
                              CoSalesTaskStyleTypeID ,
                              AlertDate ,
                              IsAlert ,
                              IsShowInReport FROM dbo.CRM_SalesStatus
                              WHERE CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID {0}  order by bonus", isDeleted.HasValue ? " AND IsDeleted=@isDeleted" : "");

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSQL))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@CoSalesTaskStyleTypeID", DbType.String, salesTaskStyleTypeID);
                    // The parameter is added in both cases; when isDeleted is null the SQL has no
                    // @isDeleted placeholder to use it.
                    this.DbInstance.AddInParameter(dbCommand, "@isDeleted", DbType.Boolean, isDeleted);
                    // Only the first result table is returned.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the custom exception and its stack trace for callers that
                // handle it themselves.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, ex));
                // The full exception goes to the log, but the new ProgramException carries only
                // its message, not the original exception.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region 更新销售任务等级

        #region 更新销售任务等级
        /// <summary>
        /// 更新销售任务等级
        /// </summary>
        /// <param name="lst"></param>
        public void Update(String salesTaskStyleTypeID/*销售任务风格*/, List<SaleTaskLevelInfo> lst)
        {
            try
            {
                // A blank style ID or a null or empty list makes the method return without running
                // any SQL or raising an error.
                if (!string.IsNullOrWhiteSpace(salesTaskStyleTypeID)
                    && lst != null
                    && lst.Count > 0
                )
                {
                    // Min and Max skip null IDs, but if every ID is null, .Value throws and the
                    // error surfaces as ProgramException. For rows with IDs 3 to 8, rows 3 and 8
                    // take the first branch below.
                    int minID = lst.Min(p => p.ID).Value;
                    int maxID = lst.Max(p => p.ID).Value;

                    StringBuilder stringBuilder = new StringBuilder();
                    List<string> descriptions = new List<string>();

                    foreach (SaleTaskLevelInfo editModel in lst)
                    {
                        // For the lowest and highest ID the statement leaves AlertDate and
                        // IsDeleted untouched. It still writes Bonus, Description, Coef, IsAlert
                        // and IsShowInReport.
                        if (editModel.ID == minID || editModel.ID == maxID)//成交和失败只允许修改等级名称
                        {
                            // Numbers and flags are written into the SQL text, while Description
                            // uses a numbered parameter. descriptions.Count is read before the Add
                            // below, so the third row in the list gets @Description2.
                            stringBuilder.AppendFormat(@"UPDATE 
                                                CRM_SalesStatus SET 
                                                    Bonus = {0},
                                                    Description=@Description{1},
                                                    Coef={2},IsAlert={3},
                                                    IsShowInReport={4} 
                                                WHERE ID = {5} AND CoSalesTaskStyleTypeID=@SalesTaskStyle;",
                                                    editModel.Bonus,
                                                    descriptions.Count,
                                                    editModel.Coef / 100,
                                                    editModel.IsAlert ? 1 : 0,
                                                    editModel.IsShowInReport ? 1 : 0,
                                                    editModel.ID);
                        }
                        else
                        {
                            // Middle rows also set AlertDate, written into the SQL as the value's
                            // string form, and IsDeleted. A null IsDeleted makes .Value throw,
                            // which ends as ProgramException before any statement runs.
                            stringBuilder.AppendFormat(@"UPDATE 
                                                CRM_SalesStatus SET 
                                                    Bonus = {0},
                                                    Description=@Description{1},
                                                    Coef={2},
                                                    IsAlert={3},
                                                    IsShowInReport={4},
                                                    AlertDate={5},
                                                    IsDeleted={6} 
                                                WHERE ID = {7} AND CoSalesTaskStyleTypeID=@SalesTaskStyle;",
                                                 editModel.Bonus,
                                                 descriptions.Count,
                                                 editModel.Coef / 100,
                                                 editModel.IsAlert ? 1 : 0,
                                                 editModel.IsShowInReport ? 1 : 0,
                                                 editModel.AlertDate,
                                                 editModel.IsDeleted.Value ? 1 : 0,
                                                 editModel.ID);
                        }
                        // Adding after the statement is built keeps each list index equal to its
                        // placeholder number. A null description is stored as an empty string.
                        descriptions.Add(editModel.Description ?? string.Empty);
                    }
                    // All statements, each ending in a semicolon, are sent together in one
                    // command.
                    using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(stringBuilder.ToString()))
                    {
                        // One @SalesTaskStyle parameter is shared by every statement, so each
                        // UPDATE only touches rows of the given style. The value passes through
                        // ReplaceSqlInjectChar before it is bound.
                        DbInstance.AddInParameter(dbCommand, "@SalesTaskStyle", DbType.String, salesTaskStyleTypeID.ReplaceSqlInjectChar());
                        for (int i = 0; i < descriptions.Count; i++)
                        {
                            // This binds one value per row, named @Description0 up to
                            // @Description(n-1), matching the placeholders built above.
                            DbInstance.AddInParameter(dbCommand, "@Description" + i, DbType.String, descriptions[i]);
                        }
                        DbInstance.ExecuteNonQuery(dbCommand);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #endregion

        #region 管理页根据销售任务风格查询销售任务等级信息(/*销售任务风格*/)
        /// <summary>
        /// 管理页根据销售任务风格查询销售任务等级信息
        /// </summary>
        /// <param name="salesTaskStyleTypeID">销售任务风格</param>
        /// <returns></returns>
        public int SelectSaleTaskLevelOfAlert(String salesTaskStyleTypeID/*销售任务风格*/)
        {
            try
            {
                // Sorting by id descending puts the largest matching ID in the first row.
                string strSQL = @"SELECT  ID  FROM [CRM_SalesStatus] WHERE [IsDeleted] = 0 and IsAlert=1 AND CoSalesTaskStyleTypeID=@CoSalesTaskStyleTypeID order by id desc";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSQL))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@CoSalesTaskStyleTypeID", DbType.String, salesTaskStyleTypeID);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        // Only the first row is read, so with IDs 4 and 9 both alerting, 9 is
                        // returned.
                        return Convert.ToInt32(dt.Rows[0]["ID"]);
                    }
                    // Returns 0 when the style has no alerting, non-deleted level.
                    return 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}{1}{2}", UILang.Base.DATA_ACCESS_ERROR, Environment.NewLine, ex));
                // As in the other methods, the caller receives only the message; the full
                // exception is kept in the log.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}{1}{2}", UILang.Base.UNKNOWN_ERROR, Environment.NewLine, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

    }
}
