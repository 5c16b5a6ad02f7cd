/*
 * Reads, deletes and saves per-employee column widths kept in the CRM_DataViewColumnWidth table,
 * where each row is keyed by employee, template, page, grid (DataViewID) and column bind name.
 * Page names and grid IDs are lowercased before they reach the database in every method that takes
 * them. The selects add a TemplateId filter only for a non-blank template ID, while the deletes
 * and the single-row upsert always compare template IDs, with null matching null. The two list
 * upserts build one batch of if-exists update/else insert blocks, with a numeric suffix per entry,
 * and send it as a single command. Every method handles failures the same way: custom CRM
 * exceptions pass through, and anything else is logged and rethrown as ProgramException carrying
 * only the message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;



namespace ZalvoLio.DAL
{
    /// <summary>
    /// 保存用户自定义的列宽
    /// </summary>
    public class DataViewColWidthManagerDAL : CrmDalBase
    {

        /// <summary>
        /// 根据员工ID和列表ID获取该员工操作的列表列宽
        /// </summary>
        /// <returns>列宽</returns>
        public int SelectList1(string employeeId, string templateID, string pageName, string gvID,string bindName)
        {
            try
            {
                // Returns the stored width of one column. The template filter is appended only for
                // a non-blank template ID, so a blank or whitespace one lets a row from any
                // template match.
                string sql = @"
                    select 
                        top 1 Width 
                    from 
                        CRM_DataViewColumnWidth 
                    where 
                        EmployeeId=@EmployeeId 
                        and DataViewID=@DataViewID 
                        and PageName=@PageName 
                        and BindName=@BindName";
                if (!string.IsNullOrWhiteSpace(templateID))
                {
                    sql += " and TemplateId=@TemplateId";
                }


                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    // gvID, pageName and bindName are lowercased before comparison. A null in any
                    // of them throws here and is reported through the general catch below as a
                    // ProgramException.
                    DbInstance.AddInParameter(dbCommand, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    DbInstance.AddInParameter(dbCommand, "BindName", DbType.String, bindName.ToLower());
                    // This test must stay identical to the one that appended the filter, or the
                    // SQL and the parameter list fall out of step and @TemplateId is referenced
                    // without being declared.
                    if (!string.IsNullOrWhiteSpace(templateID))
                    {
                        DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);

                    }
                    object width = DbInstance.ExecuteScalar(dbCommand);
                    // If no row matches and the scalar comes back null, Convert.ToInt32 gives 0,
                    // so callers see 0 when no width is saved. A DBNull Width would fail the
                    // conversion and surface as a ProgramException.
                    return Convert.ToInt32(width);
                }
            }
            catch (CrmCustomException)
            {
                // This is caught first so domain exceptions pass through unchanged, with their
                // stack, instead of being logged and wrapped by the general handler below.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception text, but the
                // ProgramException thrown keeps only the message and not the inner exception.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null argument or a failed conversion, is logged
                // under the unknown-error text and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 根据员工ID和列表ID获取该员工操作的列表列宽
        /// </summary>
        /// <returns>列宽集合</returns>
        public DataTable SelectList2(string employeeId, string templateID, string pageName, string gvID)
        {
            try
            {
                // Returns every stored row for one grid on the page for the employee, with all
                // table columns, so the caller can restore all of its widths at once. An empty
                // table means nothing is saved.
                string sql = @"
                    select 
	                    *
                    from 
	                    CRM_DataViewColumnWidth 
                    where 
	                    EmployeeId=@EmployeeId 
	                    and DataViewID=@DataViewID 	                    
	                    and PageName=@PageName 
                    ";
                // This is the same optional template filter as in SelectList1: a blank or
                // whitespace template ID returns rows for every template.
                if (!string.IsNullOrWhiteSpace(templateID))
                {
                    sql += " and TemplateId=@TemplateId";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    if (!string.IsNullOrWhiteSpace(templateID))
                    {
                        DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);

                    }
                    // Only the first result table of the data set is returned, and this single
                    // select produces exactly one.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // The error mapping matches SelectList1: the log keeps the details and the caller
                // gets only the message.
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
        /// 根据员工ID和列表ID获取该员工操作的列表列宽
        /// </summary>
        /// <returns>列宽集合</returns>
        public DataTable SelectList2(string employeeId, string templateID, string pageName)
        {
            try
            {
                // There is no DataViewID filter here, so rows for every grid on the page come back
                // mixed in one table and are told apart by their DataViewID column.
                string sql = @"
                    select 
	                    * 
                    from 
	                    CRM_DataViewColumnWidth 
                    where 
	                    EmployeeId=@EmployeeId 
	                    and PageName=@PageName 
                    ";
                if (!string.IsNullOrWhiteSpace(templateID))
                {
                    sql += " and TemplateId=@TemplateId";
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    // Only pageName is lowercased; employeeId and templateID are compared as
                    // given.
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    if (!string.IsNullOrWhiteSpace(templateID))
                    {
                        DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    }
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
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
        /// 根据员工ID删除该员工操作的列表设置
        /// </summary>
        public void Delete(string employeeId, string templateID, string pageName)
        {
            try
            {
                // Unlike the selects, the template ID here is always part of the filter; a null
                // template ID matches only rows saved with a null TemplateId. This removes every
                // grid's settings on the page for that template.
                string sql = @"
                    delete CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName";
                // The template parameter is always bound, even when null or blank, because the SQL
                // references it twice.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    // The affected-row count is discarded, and deleting nothing raises no error.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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
        /// 根据员工ID删除该员工操作的列表设置
        /// </summary>
        public void Delete(string employeeId, string templateID, string pageName, string gvID)
        {
            try
            {
                // This narrows the page-level delete to one grid, so other grids on the same page
                // keep their widths. A blank but non-null template ID is compared literally here,
                // unlike the selects, where it turns the filter off.
                string sql = @"
                    delete CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(dbCommand, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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
        /// 根据员工ID删除该员工操作的列表设置
        /// </summary>
        public void Delete(string employeeId, string templateID, string pageName, string gvID,string bindName)
        {
            try
            {
                // This is the narrowest delete: it removes one column's width, identified as well
                // by the lowercased BindName.
                string sql = @"
                    delete CRM_DataViewColumnWidth 
                    where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName and BindName=@BindName";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(dbCommand, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    // bindName is lowercased as in SelectList1, so a call with the same arguments
                    // as that select targets the same row.
                    DbInstance.AddInParameter(dbCommand, "BindName", DbType.String, bindName.ToLower());
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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
        /// 更新员工操作的列表设置
        /// </summary>
        public void InsertOrUpdate(string employeeId,string templateID,string pageName, string gvID, string bindName, int width)
        {
            try
            {
                // This upserts in one round trip. The exists test and the update use the same key
                // with the null-aware template comparison, so a null template updates the
                // null-template row instead of adding a second one. Example: width 120 for an
                // existing key overwrites the old width, while for a new key one row with Width
                // 120 is inserted.
                string sql = @"
                    if exists(select 1 from CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName and BindName=@BindName) begin
	                    update CRM_DataViewColumnWidth set Width=@Width 
	                    where EmployeeId=@EmployeeId and DataViewID=@DataViewID and (TemplateId=@TemplateId or (@TemplateId is null and TemplateId is null)) and PageName=@PageName and BindName=@BindName
                    end else begin
	                    INSERT INTO [CRM_DataViewColumnWidth]
                            ([EmployeeId] ,[TemplateId] ,[PageName] ,[DataViewID] ,[BindName] ,[Width])
                         VALUES
                            (@EmployeeId ,@TemplateId ,@PageName ,@DataViewID ,@BindName ,@Width)
                    end
                ";


                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(dbCommand, "DataViewID", DbType.String, gvID.ToLower());
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName.ToLower());
                    // Unlike gvID and pageName, bindName is stored as passed, without lowercasing.
                    DbInstance.AddInParameter(dbCommand, "BindName", DbType.String, bindName);
                    // Width is the only value written by the update branch; every other column
                    // takes part only in the match.
                    DbInstance.AddInParameter(dbCommand, "Width", DbType.Int32, width);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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
        /// 更新员工操作的列表设置
        /// </summary>
        public void InsertOrUpdateList(string employeeId, string templateID, string pageName, string gvID, Dictionary<string, int> saveList)
        {
            try
            {
                // The shared key values go through ReplaceSqlInjectChar before binding. pageName
                // and gvID are lowercased first, and a null in either throws here and becomes a
                // ProgramException.
                employeeId = employeeId.ReplaceSqlInjectChar();
                templateID = templateID.ReplaceSqlInjectChar();
                pageName = pageName.ToLower().ReplaceSqlInjectChar();
                gvID = gvID.ToLower().ReplaceSqlInjectChar();


                // Builds one SQL batch with an if-exists update/else insert block for each
                // dictionary entry, so all widths of the grid are written by a single
                // ExecuteNonQuery. An empty dictionary leaves the batch empty.
                StringBuilder sb = new StringBuilder(512);
                List<string> bindNames = new List<string>();
                foreach (string bindName in saveList.Keys)
                {
                    // {0} is the entry's index, read from bindNames.Count before the key is added,
                    // so suffixes run 0, 1, 2 and each block refers to its own @BindNameN and
                    // @WidthN. Example: {"Name":120,"Phone":80} gives blocks using
                    // @BindName0/@Width0 and @BindName1/@Width1.
                    sb.AppendFormat(@"

                        if exists(select 1 from CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@DataViewID and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName{0}) begin
	                        update CRM_DataViewColumnWidth set Width=@Width{0} 
	                        where EmployeeId=@EmployeeId and DataViewID=@DataViewID and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName{0}
                        end else begin
	                        INSERT INTO [CRM_DataViewColumnWidth]
                                ([EmployeeId] ,[TemplateId] ,[PageName] ,[DataViewID] ,[BindName] ,[Width])
                             VALUES
                                (@EmployeeId ,@TemplateId ,@PageName ,@DataViewID ,@BindName{0} ,@Width{0})
                        end

                    ", bindNames.Count);
                    // bindNames records the keys in the same order as the suffixes, so the binding
                    // loop below pairs each suffix with the right key and width.
                    bindNames.Add(bindName);
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // The four shared parameters are bound once and reused by every block, so n
                    // entries bind 2n + 4 parameters in total.
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName);
                    DbInstance.AddInParameter(dbCommand, "DataViewID", DbType.String, gvID);
                    for (int i = 0; i < bindNames.Count; i++)
                    {
                        // Bind names are stored without lowercasing, and each width is looked up
                        // in the dictionary under the same key.
                        DbInstance.AddInParameter(dbCommand, "BindName" + i, DbType.String, bindNames[i]);
                        DbInstance.AddInParameter(dbCommand, "Width" + i, DbType.Int32, saveList[bindNames[i]]);
                    }
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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
        /// Saves the widths of several grids on one page in a single batch. The outer key is the
        /// grid ID, and the inner dictionary maps each bind name to its width.
        /// </summary>
        public void InsertOrUpdateList(string employeeId, string templateID, string pageName, Dictionary<string,Dictionary<string, int>> saveList)
        {
            try
            {
                // Only employeeId, templateID and pageName go through ReplaceSqlInjectChar; grid
                // IDs and bind names reach the SQL only as parameters.
                employeeId = employeeId.ReplaceSqlInjectChar();
                templateID = templateID.ReplaceSqlInjectChar();
                pageName = pageName.ToLower().ReplaceSqlInjectChar();


                StringBuilder sb = new StringBuilder(512);
                // Each row is {grid ID, bind name, width}. Its position in this list is the suffix
                // its block uses, so numbering runs across all grids rather than restarting for
                // each grid.
                List<object[]> rows = new List<object[]>();
                foreach (string gvId in saveList.Keys)
                {
                    Dictionary<string, int> dic = saveList[gvId];
                    foreach (string bindName in dic.Keys)
                    {
                        // Example: {"gvA":{"Name":120},"gvB":{"Name":90,"Age":40}}, enumerated in
                        // that order, yields blocks 0, 1 and 2, with @DataViewID0 'gva' and
                        // @DataViewID1 and @DataViewID2 'gvb'. Equal bind names in different grids
                        // therefore never share a parameter.
                        sb.AppendFormat(@"

                            if exists(select 1 from CRM_DataViewColumnWidth where EmployeeId=@EmployeeId and DataViewID=@DataViewID{0} and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName{0}) begin
	                            update CRM_DataViewColumnWidth set Width=@Width{0} 
	                            where EmployeeId=@EmployeeId and DataViewID=@DataViewID{0} and TemplateId=@TemplateId and PageName=@PageName and BindName=@BindName{0}
                            end else begin
	                            INSERT INTO [CRM_DataViewColumnWidth]
                                    ([EmployeeId] ,[TemplateId] ,[PageName] ,[DataViewID] ,[BindName] ,[Width])
                                 VALUES
                                    (@EmployeeId ,@TemplateId ,@PageName ,@DataViewID{0} ,@BindName{0} ,@Width{0})
                            end

                        ", rows.Count);
                        rows.Add(new object[] { gvId, bindName, dic[bindName] });
                    }
                }

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // Three shared parameters plus three per row are bound, so n rows bind 3n + 3
                    // parameters.
                    DbInstance.AddInParameter(dbCommand, "EmployeeId", DbType.String, employeeId);
                    DbInstance.AddInParameter(dbCommand, "TemplateId", DbType.String, templateID);
                    DbInstance.AddInParameter(dbCommand, "PageName", DbType.String, pageName);
                    for (int i = 0; i < rows.Count; i++)
                    {
                        // Each grid ID from the dictionary key is lowercased here, the same way
                        // the other methods store it.
                        DbInstance.AddInParameter(dbCommand, "DataViewID" + i, DbType.String, rows[i][0].ToString().ToLower());
                        DbInstance.AddInParameter(dbCommand, "BindName" + i, DbType.String, rows[i][1]);
                        // The width is boxed in the row array and bound as Int32.
                        DbInstance.AddInParameter(dbCommand, "Width" + i, DbType.Int32, rows[i][2]);
                    }
                    // The blocks for all grids run as one command.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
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
