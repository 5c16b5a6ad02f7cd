/*
 * Runs the SQL behind the assessment template manager against two tables: CRM_KpiTemplete for
 * template headers and CRM_KpiTempleteItem for KPI items linked by TempleteID. Every command is
 * built from a SQL string with bound parameters through DbInstance and disposed after one
 * execution. Reads return DataTables for the manager to map, and the template list is fetched
 * whole and paged in memory. Insert and update turn the score mode into a maximum score the same
 * way. Each method rethrows CrmCustomException, logs DbException as a data-access error and any
 * other exception as an unknown error, and rethrows both as ProgramException.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// Declares no fields of its own; each method builds, runs and disposes its own command.
    /// </summary>
    public class TaskAssessTemplateManagerDAL:CrmDalBase
    {
        /// <summary>
        /// 员工模板列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectTaskAssessTemplateList(TaskAssessTemplateFilter filter, out int totalCount)
        {
            try
            {
                // The inner join drops templates whose CreatorTypeID has no CRM_Employee row, and
                // the newest templates come first by CreateDate.
                string strSql = @"SELECT a.*,b.Name AS CreatorName 
                                  FROM          CRM_KpiTemplete a 
                                  INNER JOIN    CRM_Employee b ON 
                                        a.CreatorTypeID=b.TypeID WHERE a.Name LIKE @TemplateName order by a.CreateDate desc";

                // The command is disposed when the block ends, also when execution throws.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The keyword is wrapped in % wildcards for a contains match; an empty keyword
                    // gives '%%', which matches every non-null name.
                    DbInstance.AddInParameter(dbCommand, "@TemplateName", System.Data.DbType.String, "%" + filter.Keywords.ReplaceSqlInjectChar() + "%");
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // totalCount is taken before paging, so it counts every match and not just the
                    // returned page.
                    totalCount = dt.Rows.Count;
                    if (dt != null && totalCount > 0)
                    {
                        // Page bounds are zero-based row positions computed from a one-based
                        // PageIndex. Example: PageSize 10 and PageIndex 2 give firstRow 10 and
                        // lastRow 19. If either value is null, .Value throws and the catch below
                        // wraps it in ProgramException.
                        int firstRow = filter.PageSize.Value * (filter.PageIndex.Value - 1);
                        int lastRow = filter.PageSize.Value * (filter.PageIndex.Value) - 1;
                        // Clone copies the columns without rows, so a page past the end still
                        // returns a table with the full schema and no rows.
                        DataTable dtPager = dt.Clone();
                        for (int i = 0; i < totalCount; i++)
                        {
                            if (i >= firstRow && i <= lastRow)
                            {
                                dtPager.ImportRow(dt.Rows[i]);
                            }
                            else if (i > lastRow)
                            {
                                // Rows are in CreateDate order, so once past lastRow no later row
                                // can belong to the page.
                                break;
                            }
                        }
                        return dtPager;
                    }
                    else
                    {
                        // With no matches the empty full result is returned as is.
                        return dt;
                    }
                }   
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                // Custom exceptions pass through unchanged, with no log entry here.
                throw;
            }
            catch (DbException ex)
            {
                // DbException is caught before the general Exception so database failures are
                // logged under DATA_ACCESS_ERROR; C# requires the more specific catch to come
                // first.
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 创建员工评估
        /// </summary>
        /// <returns></returns>
        public int InsertTaskAssessTemplate(string usertypeid, TaskAssessTemplateInfo atl)
        {
            try
            {
                // Maps the score mode to a maximum score: "0" gives 5, "1" gives 10, "2" gives
                // 100, and any other value, including null, leaves 0.
                decimal maxScore = 0;
                switch (atl.ScoreModeTypeName)
                {
                    case "0":
                        maxScore = 5; 
                        break;
                    case "1":
                        maxScore = 10;
                        break;
                    case "2":
                        maxScore = 100;
                        break;
                }

                // One batch inserts the header with an empty DutyTypeID, returns the new identity
                // through @chvReturn, and sets SortOrder to that same id so a new template's sort
                // position equals its id.
                string strSql = @"DECLARE @ID INT
                                INSERT INTO 
                                    CRM_KpiTemplete(
                                            Name,DutyTypeID,MaxScore,CreatorTypeID)
                                VALUES    (@chvName,'',@MaxScore,@CreatorTypeID)  
                                SET @chvReturn = SCOPE_IDENTITY()
                                SET @ID = SCOPE_IDENTITY()
                                
                                UPDATE CRM_KpiTemplete SET SortOrder = @ID WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvName", System.Data.DbType.String, atl.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@MaxScore", System.Data.DbType.Decimal, maxScore);
                    DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", System.Data.DbType.String, usertypeid);
                    // The output parameter carries SCOPE_IDENTITY back; the manager uses the
                    // returned id as TempleteID for the KPI items it inserts next.
                    DbInstance.AddOutParameter(dbCommand, "@chvReturn", DbType.Int32, 32);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    int result = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@chvReturn"));
                    return result;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加员工评估KPI项
        /// </summary>
        /// <returns></returns>
        public void InsertTaskAssessKPI(TaskAssessKPIItemInfo kpiInfo, int templateId)
        {
            try
            {
                // ScoreMan is always written as an empty string, and the item's Percentage is
                // stored in the Pre column.
                string strSql = @"INSERT 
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
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TemplateID", System.Data.DbType.Int32, templateId);
                    // TypeID and ParentID carry the root code or generated child code set by the
                    // manager; TypeID, Name and Description go through ReplaceSqlInjectChar,
                    // ParentID is bound as given.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", System.Data.DbType.String, kpiInfo.TypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@Name", System.Data.DbType.String, kpiInfo.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@KpiOpinion", System.Data.DbType.String, kpiInfo.Description.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@ParentID", System.Data.DbType.String, kpiInfo.ParentID);
                    DbInstance.AddInParameter(dbCommand, "@SonNumber", System.Data.DbType.Int32, kpiInfo.SonNumber);
                    DbInstance.AddInParameter(dbCommand, "@SonCounter", System.Data.DbType.String, kpiInfo.SonCounter);
                    DbInstance.AddInParameter(dbCommand, "@Pre", System.Data.DbType.Decimal, kpiInfo.Percentage);
                    DbInstance.AddInParameter(dbCommand, "@SourceType", System.Data.DbType.Int16, kpiInfo.SourceType);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 修改员工评估
        /// </summary>
        /// <returns></returns>
        public void UpdateTaskAssessTemplate(TaskAssessTemplateInfo atl)
        {
            try
            {
                // Same score mode mapping as on insert; an unknown mode writes a MaxScore of 0
                // over the stored value.
                decimal maxScore = 0;
                switch (atl.ScoreModeTypeName)
                {
                    case "0":
                        maxScore = 5;
                        break;
                    case "1":
                        maxScore = 10;
                        break;
                    case "2":
                        maxScore = 100;
                        break;
                }

                // Only Name and MaxScore change; CreatorTypeID, SortOrder and DutyTypeID keep
                // their stored values.
                string strSql = @"UPDATE CRM_KpiTemplete SET Name = @Name,MaxScore = @MaxScore WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@Name", System.Data.DbType.String, atl.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@MaxScore", System.Data.DbType.Decimal, maxScore);
                    // The manager calls this only when ID has a value.
                    DbInstance.AddInParameter(dbCommand, "@ID", System.Data.DbType.Int32, atl.ID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除评估员工模板
        /// </summary>
        /// <returns></returns>
        public void DeleteTaskAssessTemplate(int id)
        {
            try
            {
                // Deletes only the header row; the manager deletes the items separately through
                // DeleteTaskAssessKPI.
                string strSql = "DELETE FROM CRM_KpiTemplete WHERE ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", System.Data.DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除评估员工KPI项
        /// </summary>
        /// <returns></returns>
        public void DeleteTaskAssessKPI(int templateId)
        {
            try
            {
                // Removes every item of the template at once; the manager relies on this both when
                // deleting a template and before rewriting the items of an edited one.
                string strSql = "DELETE FROM CRM_KpiTempleteItem WHERE TempleteID = @TempleteID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TempleteID", System.Data.DbType.Int32, templateId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取评估模板
        /// </summary>
        /// <param name="id">模板ID</param>
        /// <returns></returns>
        public DataTable GetTaskAssessTemplateInfo(int id)
        {
            try
            {
                // Same inner join as the list query, so a template whose creator has no employee
                // row returns zero rows and the manager reports it as not found.
                string strSql = @"SELECT a.*,b.Name AS CreatorName 
                                    FROM          CRM_KpiTemplete a 
                                  INNER JOIN    CRM_Employee b ON 
                                        a.CreatorTypeID=b.TypeID WHERE a.ID = @ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", System.Data.DbType.Int32, id);
                    // Returns the first table of the result set; the manager reads only its first
                    // row.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取模板KPI项列表
        /// </summary>
        /// <param name="templateId">模板ID</param>
        /// <returns></returns>
        public DataTable SelectTaskAssessKPIList(int templateId)
        {
            try
            {
                // Items come back ordered by ID descending, all periods together; the manager
                // splits them by Type.
                string strSql = "SELECT * FROM CRM_KpiTempleteItem WHERE TempleteID = @TemplateID ORDER BY ID DESC";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TemplateID", System.Data.DbType.Int32, templateId);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
