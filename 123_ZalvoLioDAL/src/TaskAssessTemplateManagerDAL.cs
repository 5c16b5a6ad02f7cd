/*
 * Reads and writes task assessment templates in CRM_KpiTemplete and their KPI items in
 * CRM_KpiTempleteItem through the shared DbInstance of CrmDalBase. InsertTaskAssessTemplate
 * returns the new template ID, and the caller passes that ID as templateId to InsertTaskAssessKPI
 * once per item, because items are linked to their template only by the TempleteID column.
 * Template rows and item rows are deleted by separate calls. To remove a template fully, call both
 * DeleteTaskAssessTemplate and DeleteTaskAssessKPI with the same ID. Every method lets
 * CrmCustomException pass through unchanged; database and other exceptions are logged with a
 * localized prefix and rethrown as ProgramException carrying only the message.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Uses DbInstance, Logger and CurrentUserInfo inherited from CrmDalBase and keeps no fields of
    /// its own, so each method builds and runs its own command.
    /// </summary>
    public class TaskAssessTemplateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 选择模板列表(任务考核模创建)
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public DataTable SelectTaskAssessTemplateList(TaskAssessTemplateFilter filter, out int totalCount)
        {
            // The inner join drops any template whose CreatorTypeID matches no
            // CRM_Employee.TypeID, so such templates never appear in the list or in totalCount.
            const string tmpSelSql = @"SELECT a.*,b.Name AS CreatorName 
                                  FROM          CRM_KpiTemplete a 
                                  INNER JOIN    CRM_Employee b ON 
                                        a.CreatorTypeID=b.TypeID WHERE a.Name LIKE @TemplateName";
            try
            {
                // The using block disposes the command on every exit path, including the early
                // return of the paged table.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpSelSql))
                {
                    // Keywords passes through ReplaceSqlInjectChar and is wrapped in % on both
                    // sides, so any name containing the keyword matches, not just names starting
                    // with it.
                    DbInstance.AddInParameter(cmd, "@TemplateName", DbType.String, "%" + StringExt.ReplaceSqlInjectChar(filter.Keywords) + "%");
                    DataTable sourceDt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // totalCount is the number of matches before paging, so callers can work out
                    // the page count even though they get back only one page of rows.
                    totalCount = sourceDt.Rows.Count;

                    if (sourceDt != null && totalCount > 0)
                    {
                        // Paging is done in memory over the whole result, with PageIndex
                        // one-based. For example, PageSize 10 and PageIndex 3 give start 20 and
                        // end 29, so zero-based rows 20 through 29 are copied. Both PageSize and
                        // PageIndex must have values, because .Value is read.
                        int start = filter.PageSize.Value * (filter.PageIndex.Value - 1);
                        int end = filter.PageSize.Value * filter.PageIndex.Value - 1;

                        // Clone copies only the schema, giving an empty table with the same
                        // columns to receive the page's rows.
                        DataTable targetDt = sourceDt.Clone();
                        for (int i = 0; i < totalCount; i++)
                        {
                            if (i >= start && i <= end)
                            {
                                targetDt.ImportRow(sourceDt.Rows[i]);
                            }
                            else if (i > end)
                            {
                                // Rows are walked in the order the query returned them, and the
                                // loop stops as soon as it passes end, so rows after the page are
                                // never visited.
                                break;
                            }
                        }
                        // A page beyond the last match returns an empty table with the columns,
                        // not the unpaged result.
                        return targetDt;
                    }
                    // Reached when nothing matched; the empty result table is returned as it is.
                    return sourceDt;
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown with their stack intact, so the broader catches
                // below do not wrap them.
                throw;
            }
            catch (DbException e)
            {
                // The full exception, including its stack trace, goes to the log; the
                // ProgramException thrown next carries only the message text.
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 插入一条任务考核模板记录(任务考核模板创建)
        /// </summary>
        /// <param name="atl"></param>
        public int InsertTaskAssessTemplate(TaskAssessTemplateInfo atl)
        {
            try
            {
                //确定最终分值
                decimal ultimateScore = new decimal(0);
                // Maps the score mode code to the template's maximum score: "0" gives 5, "1" gives
                // 10 and "2" gives 100. Any other value, including null, leaves MaxScore at 0.
                switch (atl.ScoreModeTypeName)
                {
                    case "0":
                        ultimateScore = new decimal(5);
                        break;
                    case "1":
                        ultimateScore = new decimal(10);
                        break;
                    case "2":
                        ultimateScore = new decimal(100);
                        break;

                }

                // SCOPE_IDENTITY yields the ID generated by this INSERT within this batch. It is
                // returned through @chvReturn and also copied into SortOrder, so a new template's
                // SortOrder starts out equal to its own ID. DutyTypeID is written as an empty
                // string.
                const string tmpInsertSql = @"DECLARE @ID INT
                                INSERT INTO 
                                    CRM_KpiTemplete(
                                            Name,DutyTypeID,MaxScore,CreatorTypeID)
                                VALUES    (@chvName,'',@MaxScore,@CreatorTypeID)  
                                SET @chvReturn = SCOPE_IDENTITY()
                                SET @ID = SCOPE_IDENTITY()
                                
                                UPDATE CRM_KpiTemplete SET SortOrder = @ID WHERE ID = @ID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpInsertSql))
                {
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, StringExt.ReplaceSqlInjectChar(atl.Name));
                    DbInstance.AddInParameter(cmd, "@MaxScore", DbType.Decimal, ultimateScore);
                    // CreatorTypeID comes from the logged-in user, not from atl. It must match a
                    // CRM_Employee.TypeID for the template to show up in the joined selects of
                    // this class.
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
                    // The Int32 output parameter is read back after execution and becomes the
                    // method's result, which is the templateId that InsertTaskAssessKPI expects.
                    DbInstance.AddOutParameter(cmd, "@chvReturn", DbType.Int32, 32);
                    DbInstance.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@chvReturn"));
                }          
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary> 
        /// 插入一条KPI考核内容列表记录(任务考核模板创建)(单个指标项的插入)
        /// </summary>
        /// <param name="kpiInfo"></param>
        public void InsertTaskAssessKPI(TaskAssessKPIItemInfo kpiInfo, int templateId)
        {
            try
            {
                // ScoreMan is always inserted as an empty string; every other column comes from
                // kpiInfo or from templateId.
                const string tmpInsertSql = @"INSERT 
                                    CRM_KpiTempleteItem(
                                        TempleteID,
                                        TypeID,
                                        [Name],
                                        KpiOpinion,
                                        ParentID,
                                        SonNumber,
                                        SonCounter,
                                        Pre,
                                        SourceType,
                                        ScoreMan)   VALUES (@TemplateID,@TypeID,@Name,@KpiOpinion,@ParentID,@SonNumber,@SonCounter,@Pre,@SourceType,'')";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpInsertSql))
                {
                    DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, templateId);
                    // TypeID, Name and Description pass through ReplaceSqlInjectChar, while
                    // ParentID and SonCounter are stored exactly as given.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, StringExt.ReplaceSqlInjectChar(kpiInfo.TypeID));
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, StringExt.ReplaceSqlInjectChar(kpiInfo.Name));
                    // The item's Description is stored in the KpiOpinion column.
                    DbInstance.AddInParameter(cmd, "@KpiOpinion", DbType.String, StringExt.ReplaceSqlInjectChar(kpiInfo.Description));
                    DbInstance.AddInParameter(cmd, "@ParentID", DbType.String, kpiInfo.ParentID);
                    DbInstance.AddInParameter(cmd, "@SonNumber", DbType.Int32, kpiInfo.SonNumber);
                    DbInstance.AddInParameter(cmd, "@SonCounter", DbType.String, kpiInfo.SonCounter);
                    // Percentage is stored in the Pre column as a decimal.
                    DbInstance.AddInParameter(cmd, "@Pre", DbType.Decimal, kpiInfo.Percentage);
                    DbInstance.AddInParameter(cmd, "@SourceType", DbType.Int16, kpiInfo.SourceType);
                    // Inserts one row per call, so a template with several items needs one call
                    // per item.
                    DbInstance.ExecuteNonQuery(cmd);
                }           
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        ///更新一条任务考核模板记录(任务考核模板创建)
        /// </summary>
        /// <param name="atl"></param>
        public void UpdateTaskAssessTemplate(TaskAssessTemplateInfo atl)
        {
            try
            {
                //确定最终分值
                decimal ultimateScore = new decimal(0);
                // Uses the same score mapping as InsertTaskAssessTemplate. A mode outside "0" to
                // "2" sets MaxScore to 0 on update.
                switch (atl.ScoreModeTypeName)
                {
                    case "0":
                        ultimateScore = new decimal(5);
                        break;
                    case "1":
                        ultimateScore = new decimal(10);
                        break;
                    case "2":
                        ultimateScore = new decimal(100);
                        break;
                }

                // Only Name and MaxScore change; CreatorTypeID, SortOrder and DutyTypeID keep
                // their stored values. An ID that matches no row updates nothing and raises no
                // error.
                const string tmpUpdateSql = @"UPDATE CRM_KpiTemplete SET Name = @Name,MaxScore = @MaxScore WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpUpdateSql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, StringExt.ReplaceSqlInjectChar(atl.Name));
                    DbInstance.AddInParameter(cmd, "@MaxScore", DbType.Decimal, ultimateScore);
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, atl.ID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新一条KPI考核内容列表记录(任务考核模板创建)
        /// </summary>
        /// <param name="kpiInfo"></param>
        public void UpdateTaskAssessKPI(TaskAssessKPIItemInfo kpiInfo, int templateId)
        {
        }

        /// <summary>
        /// 删除一条任务考核模板记录(任务考核模板创建)
        /// </summary>
        /// <param name="id"></param>
        public void DeleteTaskAssessTemplate(int id)
        {
            try
            {
                // Removes only the template row. Its items in CRM_KpiTempleteItem are deleted by
                // DeleteTaskAssessKPI.
                const string tmpDeleteSql = @"DELETE FROM CRM_KpiTemplete WHERE ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpDeleteSql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除一条KPI考核内容列表记录(任务考核模板创建)
        /// </summary>
        /// <param name="templateId"></param>
        public void DeleteTaskAssessKPI(int templateId)
        {
            try
            {
                // Deletes every item of the given template in one statement. The parameter is a
                // template ID, not an item ID.
                const string tmpDeleteSql = @"DELETE FROM CRM_KpiTempleteItem WHERE TempleteID = @TempleteID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpDeleteSql))
                {
                    DbInstance.AddInParameter(cmd, "@TempleteID", DbType.Int32, templateId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取任务考核模板记录的指定列(任务考核模板创建)
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetTaskAssessTemplateInfo(int id)
        {
            try
            {
                // Uses the same join as the list query, so a template whose creator has no
                // CRM_Employee row comes back as an empty table here.
                const string tmpSelSql = @"SELECT a.*,b.Name AS CreatorName 
                                    FROM          CRM_KpiTemplete a 
                                  INNER JOIN    CRM_Employee b ON 
                                        a.CreatorTypeID=b.TypeID WHERE a.ID = @ID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpSelSql))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, id);
                    // The table is returned even when it is empty; callers check its row count to
                    // detect an ID that does not exist.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 获取任务考核模板中的KPI列表(任务考核模板创建)
        /// </summary>
        /// <param name="templateId">任务考核的模板ID</param>
        /// <returns></returns>
        public DataTable SelectTaskAssessKPIList(int templateId)
        {
            try
            {
                // Items are returned highest ID first.
                const string tmpSelSql = "SELECT * FROM CRM_KpiTempleteItem WHERE TempleteID = @TemplateID ORDER BY ID DESC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(tmpSelSql))
                {
                    DbInstance.AddInParameter(cmd, "@TemplateID", DbType.Int32, templateId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                base.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
