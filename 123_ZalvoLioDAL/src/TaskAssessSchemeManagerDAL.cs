/*
 * Reads and writes KPI assessment schemes: the scheme rows, their KPI items and their links to
 * scorers, examinees and forms. Reads use inline parameterised SQL. Creating, editing and listing
 * schemes go through stored procedures. Every method uses the inherited DbInstance for database
 * access. Several methods also scope their work by CurrentUserInfo.TypeID, the signed-in employee.
 * Each method repeats the same three-way catch, so callers only ever see the project's custom
 * exceptions, whatever ADO.NET or the data layer throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.Const;
using System.Data.SqlClient;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Data-access class for assessment schemes, built on CrmDalBase, whose DbInstance,
    /// CurrentUserInfo and Logger members every method here relies on. It holds no fields of its
    /// own, so each call is independent and opens its own command.
    /// </summary>
    public class TaskAssessSchemeManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns the first scheme row linked to the given examinee through
        /// CRM_KpiTableCoExaminee, or null when the examinee belongs to no scheme.
        /// </summary>
        public DataRow SelectKPIScheme(TaskAssessType schemeType, string examineeTypeid)
        {
            try
            {
               
                // TOP 1 has no ORDER BY, so if an examinee is linked to several schemes, the query
                // does not fix which one comes back.
                string selectCommandText = @"SELECT TOP 1 a.*
                                FROM    CRM_KpiTable a
                                        INNER JOIN CRM_KpiTableCoExaminee c ON a.TypeID = c.CoKpiTabTypeID
                                WHERE c.CoExamineeID=@CoExamineeID;--被考评人";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    DbInstance.AddInParameter(selectCommand, "@CoExamineeID", DbType.String, examineeTypeid);
                    DbInstance.AddInParameter(selectCommand, "@CoScoreMan", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(selectCommand, "@SchemeType", DbType.Int32, schemeType);
                    DataTable dtScheme = this.DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                    // An empty result gives null rather than an exception, so callers must
                    // null-check before reading columns.
                    return dtScheme.Rows.Count > 0 ? dtScheme.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                // Custom CRM exceptions are rethrown as they are, so that the general catch below
                // does not rewrap them.
                throw;
            }
            catch (DbException dbex)
            {
                // Database failures are logged with the data-access message and the full exception
                // text, then surfaced as a ProgramException carrying only the original message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a null argument, is logged under the unknown-error
                // message and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one page of the schemes visible to the current user, each row extended with a
        /// comma-joined list of scorer names, and reports the unpaged row count through totalCount.
        /// Paging happens in memory after the procedure returns every matching row.
        /// </summary>
        public DataTable SelectSchemeList(TaskAssessSchemeFilter filter, out int totalCount)
        {
            try
            {
                // The procedure receives the keyword filter and the current employee's TypeID, so
                // what a user sees depends on who is signed in.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_KpiList1"))
                {
                    // The keywords pass through ReplaceSqlInjectChar before binding, so the
                    // procedure sees the helper's output, not the raw text.
                    DbInstance.AddInParameter(dbCommand, "@szKpiTabName", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeId", DbType.String, CurrentUserInfo.TypeID);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // totalCount holds the full result size before paging, which is what a pager
                    // needs to compute its page count.
                    totalCount = dt.Rows.Count;
                    if (dt != null && totalCount > 0)
                    {
                        // PageIndex is 1-based. With PageSize 10 and PageIndex 3, startIndex is 20
                        // and endIndex is 29, so rows 20 to 29 are copied. If either value is
                        // null, .Value throws and the general catch wraps it.
                        int startIndex = filter.PageSize.Value * (filter.PageIndex.Value - 1);
                        int endIndex = filter.PageSize.Value * filter.PageIndex.Value - 1;
                        // Clone copies only the columns, giving an empty table with the same
                        // schema to import the page into.
                        DataTable dtResult = dt.Clone();
                        for (int i = 0; i < totalCount; i++)
                        {
                            // Rows before startIndex are skipped, rows inside the window are
                            // imported, and the loop stops at the first row past the window.
                            if (i >= startIndex && i <= endIndex)
                            {
                                dtResult.ImportRow(dt.Rows[i]);
                            }
                            else if (i > endIndex)
                            {
                                // Stops early, so a later page does not scan the rest of a long
                                // result.
                                break;
                            }
                        }
                        // The column is added only to the paged copy, after importing, so it is
                        // filled solely for rows on the current page.
                        dtResult.Columns.Add("AssessPersonal", typeof(object));
                        foreach (DataRow row in dtResult.Rows)
                        {
                            List<string> list = new List<string>();
                            // One extra query runs per row on the page, looking up that scheme's
                            // scorers by its TypeID.
                            DataTable dtScorer = SelectKPIScorer(row["TypeID"].ToString());
                            foreach (DataRow item in dtScorer.Rows)
                            {
                                list.Add(item["Name"].ToString());
                            }
                            // Names are joined with commas in query order. A scheme with no
                            // scorers gets an empty string.
                            row["AssessPersonal"] = string.Join(",", list);
                        }
                        return dtResult;
                    }
                    else
                    {
                        // When nothing matches, the raw procedure result comes back unchanged,
                        // without the AssessPersonal column.
                        return dt;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one Name column, holding the employee names of every scorer linked to the scheme
        /// with the given TypeID. SelectSchemeList uses it to build each row's AssessPersonal text.
        /// </summary>
        public DataTable SelectKPIScorer(string schemeTypeId)
        {
            try
            {
                string selectCommandText = @"SELECT
                                    b.Name 
                                FROM CRM_KpiTableCoScoreMan a INNER JOIN CRM_Employee b ON a.CoScoreMan=b.TypeID 
                                    WHERE a.CoKpiTableID=@SchemeTypeId";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    // The id is filtered by ReplaceSqlInjectChar before binding. A null id makes
                    // the extension call fail inside the try, which reaches the general catch.
                    DbInstance.AddInParameter(selectCommand, "@SchemeTypeId", DbType.String, schemeTypeId.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Creates a scheme through a stored procedure, turning the score-mode code into a maximum
        /// score. The new scheme's TypeID, assigned by the procedure, is written back into
        /// schemeInfo.
        /// </summary>
        public void InsertScheme(TaskAssessSchemeInfo schemeInfo)
        {
            try
            {
                decimal scoreModeScore = 0;
                // Maps the score-mode code to a maximum score: "0" gives 5, "1" gives 10, "2"
                // gives 100. Any other value, including null, leaves the maximum at 0.
                switch (schemeInfo.ScoreModeTypeName)
                {
                    case "0":
                        scoreModeScore = 5;
                        break;
                    case "1":
                        scoreModeScore = 10;
                        break;
                    case "2":
                        scoreModeScore = 100;
                        break;
                }

                using (DbCommand insertCommand = DbInstance.GetStoredProcCommand("spCRM_KpiAdd1"))
                {
                    DbInstance.AddInParameter(insertCommand, "@chvName", DbType.String, schemeInfo.Name);
                    DbInstance.AddInParameter(insertCommand, "@chvMaxScore", DbType.Decimal, scoreModeScore);
                    DbInstance.AddInParameter(insertCommand, "@chvFinishMan", DbType.String, schemeInfo.FinishMan);
                    // The creator is always the signed-in employee, never a value taken from
                    // schemeInfo.
                    DbInstance.AddInParameter(insertCommand, "@chvCreatorTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // Scorers and examinees are each sent as a single string, so turning them into
                    // link rows is left to the procedure.
                    DbInstance.AddInParameter(insertCommand, "@chvScoreManList", DbType.String, schemeInfo.AssessPersonal);
                    DbInstance.AddInParameter(insertCommand, "@chvExamineeList", DbType.String, schemeInfo.Examinee);
                    DbInstance.AddInParameter(insertCommand, "@dailyFormID", DbType.String, schemeInfo.DaySummaryTemplateId);
                    DbInstance.AddInParameter(insertCommand, "@weekConFormID", DbType.String, schemeInfo.WeekPlanTemplateId);
                    DbInstance.AddInParameter(insertCommand, "@weekSumFromID", DbType.String, schemeInfo.WeekSummaryTemplateId);
                    // Declares a 30-character output parameter that the procedure fills with the
                    // new scheme's TypeID.
                    DbInstance.AddOutParameter(insertCommand, "@chvTypeID", DbType.String, 30);
                    DbInstance.ExecuteNonQuery(insertCommand);
                    // Output values are only available after the command has run, so this read
                    // must come after ExecuteNonQuery.
                    schemeInfo.TypeID = DbInstance.GetParameterValue(insertCommand, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Updates an existing scheme through a stored procedure, using the same score-mode mapping
        /// and fields as InsertScheme. The scheme is identified by schemeInfo.TypeID.
        /// </summary>
        public void UpdateScheme(TaskAssessSchemeInfo schemeInfo)
        {
            try
            {
                decimal scoreModeScore = 0;
                // Same mapping as in InsertScheme: "0" gives 5, "1" gives 10, "2" gives 100, and
                // anything else gives 0. Both switches must change together to keep create and
                // edit consistent.
                switch (schemeInfo.ScoreModeTypeName)
                {
                    case "0":
                        scoreModeScore = 5;
                        break;
                    case "1":
                        scoreModeScore = 10;
                        break;
                    case "2":
                        scoreModeScore = 100;
                        break;
                }

                using (DbCommand updateCommand = DbInstance.GetStoredProcCommand("spCRM_KpiEdit1"))
                {
                    // TypeID is an input here, not an output, and no creator parameter is sent, so
                    // the editing user is not recorded by this call.
                    DbInstance.AddInParameter(updateCommand, "@chvTypeID", DbType.String, schemeInfo.TypeID);
                    DbInstance.AddInParameter(updateCommand, "@chvName", DbType.String, schemeInfo.Name);
                    DbInstance.AddInParameter(updateCommand, "@chvMaxScore", DbType.Decimal, scoreModeScore);
                    DbInstance.AddInParameter(updateCommand, "@chvFinishMan", DbType.String, schemeInfo.FinishMan);
                    DbInstance.AddInParameter(updateCommand, "@chvScoreManList", DbType.String, schemeInfo.AssessPersonal);
                    DbInstance.AddInParameter(updateCommand, "@chvExamineeList", DbType.String, schemeInfo.Examinee);
                    DbInstance.AddInParameter(updateCommand, "@dailyFormID", DbType.String, schemeInfo.DaySummaryTemplateId);
                    DbInstance.AddInParameter(updateCommand, "@weekConFormID", DbType.String, schemeInfo.WeekPlanTemplateId);
                    DbInstance.AddInParameter(updateCommand, "@weekSumFromID", DbType.String, schemeInfo.WeekSummaryTemplateId);
                    DbInstance.ExecuteNonQuery(updateCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Inserts one KPI item row under the scheme whose TypeID is kpiTabTypeId. The item's
        /// parent and child-count fields come from kpiInfo as given.
        /// </summary>
        public void InsertTaskAssessKPI(TaskAssessKPIItemInfo kpiInfo, string kpiTabTypeId)
        {
            try
            {
                // ScoreMan is written as a fixed SQL literal, so no per-item scorer is stored by
                // this insert.
                string insertCommandText = @"INSERT 
                                    CRM_KpiTableItem(
                                        KpiTabTypeID,
                                        TypeID,
                                        [Name],
                                        KpiOpinion,
                                        ParentID,
                                        SonNumber,
                                        SonCounter,
                                        Pre,
                                        SourceType,
                                        ScoreMan)   VALUES (@KpiTabTypeID,@TypeID,@Name,@KpiOpinion,@ParentID,@SonNumber,@SonCounter,@Pre,@SourceType,'')";

                using (DbCommand insertCommand = DbInstance.GetSqlStringCommand(insertCommandText))
                {
                    DbInstance.AddInParameter(insertCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeId);
                    // TypeID, Name and Description are filtered by ReplaceSqlInjectChar, so the
                    // stored text is the helper's output. ParentID and kpiTabTypeId are bound
                    // unfiltered.
                    DbInstance.AddInParameter(insertCommand, "@TypeID", DbType.String, kpiInfo.TypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(insertCommand, "@Name", DbType.String, kpiInfo.Name.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(insertCommand, "@KpiOpinion", DbType.String, kpiInfo.Description.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(insertCommand, "@ParentID", DbType.String, kpiInfo.ParentID);
                    DbInstance.AddInParameter(insertCommand, "@SonNumber", DbType.Int32, kpiInfo.SonNumber);
                    DbInstance.AddInParameter(insertCommand, "@SonCounter", DbType.String , kpiInfo.SonCounter);
                    // The item's Percentage is stored in the Pre column as a decimal.
                    DbInstance.AddInParameter(insertCommand, "@Pre", DbType.Decimal, kpiInfo.Percentage);
                    DbInstance.AddInParameter(insertCommand, "@SourceType", DbType.Int16, kpiInfo.SourceType);
                    DbInstance.ExecuteNonQuery(insertCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns every item row of one scheme, in whatever order the database yields, since there
        /// is no ORDER BY.
        /// </summary>
        public DataTable SelectSchemeKPIList(string kpiTabTypeID)
        {
            try
            {
                string selectCommandText = @"SELECT * FROM CRM_KpiTableItem WHERE KpiTabTypeID = @KpiTabTypeID";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    DbInstance.AddInParameter(selectCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns a scheme's items of a single source type, excluding rows whose ParentID equals
        /// the literal '001'. The enum is bound as its Int32 value.
        /// </summary>
        public DataTable SelectSchemeKPIList(string kpiTabTypeID,TaskAssessType scouceType)
        {
            try
            {
                string selectCommandText = @"SELECT * FROM CRM_KpiTableItem WHERE KpiTabTypeID = @KpiTabTypeID AND SourceType=@SourceType And ParentID<>'001'";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    DbInstance.AddInParameter(selectCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(selectCommand, "@SourceType", DbType.Int32, scouceType);
                    return DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Deletes every item row of one scheme in a single statement. The scheme row and its
        /// scorer and examinee links stay in place.
        /// </summary>
        public void DeleteSchemeKPI(string kpiTabTypeID)
        {
            try
            {
                string deleteCommandText = @"DELETE FROM CRM_KpiTableItem WHERE KpiTabTypeID = @KpiTabTypeID";

                using (DbCommand deleteCommand = DbInstance.GetSqlStringCommand(deleteCommandText))
                {
                    DbInstance.AddInParameter(deleteCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);
                    DbInstance.ExecuteNonQuery(deleteCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns full employee rows for everyone linked as a scorer to the scheme, ordered by
        /// employee TypeID so repeated calls list them the same way.
        /// </summary>
        public DataTable SelectAssessPersonal(string kpiTabTypeID)
        {
            try
            {
                string selectCommandText = @"SELECT a.* 
                                    FROM CRM_Employee a 
                                INNER JOIN CRM_KpiTableCoScoreMan b ON a.TypeID=b.CoScoreMan 
                                    WHERE b.CoKpiTableID=@KpiTabTypeID ORDER BY a.TypeID";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    DbInstance.AddInParameter(selectCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);
                    return DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Tells whether the given employee is linked as a scorer to the given scheme.
        /// </summary>
        public bool IsScorer(string kpiTabTypeID, string employeetypeid)
        {
            try
            {
                string selectCommandText = @"SELECT 1 
                                    FROM CRM_Employee a 
                                INNER JOIN CRM_KpiTableCoScoreMan b ON a.TypeID=b.CoScoreMan 
                                    WHERE b.CoKpiTableID=@KpiTabTypeID AND a.TypeID=@EmployeeID";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    DbInstance.AddInParameter(selectCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);
                    DbInstance.AddInParameter(selectCommand, "@EmployeeID", DbType.String, employeetypeid);
                    // ExecuteScalar returns the 1 from the first matching row, or null when
                    // nothing matches. Any match, duplicates included, therefore gives true.
                    return DbInstance.ExecuteScalar(selectCommand) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns full employee rows for everyone linked as an examinee to the scheme, ordered by
        /// employee TypeID.
        /// </summary>
        public DataTable SelectExaminee(string kpiTabTypeID)
        {
            try
            {
                string selectCommandText = @"SELECT a.* 
                                    FROM CRM_Employee a 
                                INNER JOIN CRM_KpiTableCoExaminee b on a.TypeID=b.CoExamineeID 
                                    WHERE b.CoKpiTabTypeID=@KpiTabTypeID ORDER BY a.TypeID";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    DbInstance.AddInParameter(selectCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);
                    return DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns the examinee id from every scheme-examinee link across all schemes, with no
        /// filter. An employee linked to several schemes appears once per link.
        /// </summary>
        public DataTable SelectJoinExamineeEmployee()
        {
            try
            {
                string selectCommandText = @"SELECT CoExamineeID FROM CRM_KpiTableCoExaminee";

                using (DbCommand selectCommand = DbInstance.GetSqlStringCommand(selectCommandText))
                {
                    return DbInstance.ExecuteDataSet(selectCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Removes a scheme and everything linked to it, running five DELETE statements as one
        /// command text.
        /// </summary>
        public void DeleteScheme(string typeId)
        {
            try
            {
                // Scorer links, examinee links and items are deleted before the scheme row itself,
                // and the form links last. All five statements share the one @TypeID parameter.
                string deleteCommandText = @"DELETE FROM CRM_KpiTableCoScoreMan WHERE CoKpiTableID=@TypeID;
                                DELETE FROM CRM_KpiTableCoExaminee WHERE CoKpiTabTypeID=@TypeID;
                                DELETE FROM CRM_KpiTableItem WHERE KpiTabTypeID=@TypeID;
                                DELETE FROM CRM_KPITable WHERE TypeID=@TypeID;
                                DELETE FROM CRM_KpiCoForm WHERE KpiTabTypeID=@TypeID";
                using (DbCommand deleteCommand = DbInstance.GetSqlStringCommand(deleteCommandText))
                {
                    // The id is filtered by ReplaceSqlInjectChar, unlike DeleteSchemeKPI, which
                    // binds its id as given.
                    DbInstance.AddInParameter(deleteCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
                    DbInstance.ExecuteNonQuery(deleteCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Finds the FormID of the form attached, for the given source and member types, to a
        /// scheme in which the signed-in employee is an examinee. Returns 0 when there is none.
        /// </summary>
        public int SelectFormId(KPISchemeSourceType sourcetype,TaskMemberType membertype)
        {
            try
            {
                string sql = @"
                                SELECT TOP 1
                                        a.FormID
                                FROM    dbo.CRM_KpiCoForm AS a
                                        INNER JOIN dbo.CRM_KpiTableCoExaminee AS b ON a.KpiTabTypeID = b.CoKpiTabTypeID
                                WHERE   b.CoExamineeID = @CoExamineeID
                                        AND a.SourceType = @SourceType
                                        AND a.UseType = @UseType
                                ";

                using (var dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // The examinee is always the current user. No employee id can be passed in.
                    DbInstance.AddInParameter(dbCommand, "CoExamineeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(dbCommand, "SourceType", DbType.Int32, sourcetype);
                    // The member-type enum is bound with DbType.String, while the source type is
                    // bound as Int32.
                    DbInstance.AddInParameter(dbCommand, "UseType", DbType.String, membertype);
                    var res = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // With no row the method returns 0, so callers must treat 0 as "no form". TOP
                    // 1 has no ORDER BY, so if several schemes match, which FormID comes back is
                    // not fixed.
                    return res.Rows.Count > 0 ? Convert.ToInt32(res.Rows[0]["FormID"]) : 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
