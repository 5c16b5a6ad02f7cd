/*
 * Reads and writes KPI and task-assessment scoring data in SQL Server through the Enterprise
 * Library database object DbInstance, and returns DataSets, DataTables, lists or summed scores.
 * Each method builds its own command, binds parameters, runs it once and disposes it, so no state
 * is kept between calls apart from the inherited DbInstance, CurrentUserInfo and Logger. The
 * per-owner examinee list in CRM_MySelectCreator is replaced wholesale by SaveExaminee, trimmed by
 * DeleteExaminee, grown one row at a time by ExamineeIsExists and read back by
 * SelectExamineeByOwnerList. SelectEmployeeByGroup depends on SelectReceiverList to turn a stored
 * comma-separated receiver string into query parameters. Every method shares the same error
 * policy: CrmCustomException passes through untouched, and any other exception is logged and
 * rethrown as ProgramException carrying only the message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

using Microsoft.Practices.EnterpriseLibrary.Data;

using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Inherits DbInstance, CurrentUserInfo and the Logger usage from CrmDalBase; the class itself
    /// declares no fields, so its instances hold no state of their own between calls.
    /// </summary>
    public class TaskAssessScoreManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Hands the whole score save to the stored procedure spCRM_KpiScoreForTask, which receives
        /// the score details as one XML string. The scorer is always the current user, never a
        /// caller-supplied value.
        /// </summary>
        public void SaveKPIScore(string tasktypeId, DateTime targetDateStart, DateTime targetDateEnd, string TaskCreatorTypeId, TaskType tasktype, string scoreXML, string Postil)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_KpiScoreForTask"))
                {
                    DbInstance.AddInParameter(cmd, "@TaskTypeId", DbType.String, tasktypeId);
                    DbInstance.AddInParameter(cmd, "@targetDateStart", DbType.DateTime, targetDateStart);
                    DbInstance.AddInParameter(cmd, "@targetDateEnd", DbType.DateTime, targetDateEnd);
                    DbInstance.AddInParameter(cmd, "@TaskCreatorTypeId", DbType.String, TaskCreatorTypeId);
                    // The enum is passed as its underlying integer, so reordering or renumbering
                    // TaskType members changes what the procedure receives.
                    DbInstance.AddInParameter(cmd, "@TaskType", DbType.Int32, (int)tasktype);
                    DbInstance.AddInParameter(cmd, "@ScoreInfoXML", DbType.String, scoreXML);
                    DbInstance.AddInParameter(cmd, "@Postil", DbType.String, Postil);
                    // Records who scored; this is taken from CurrentUserInfo, so the method must
                    // run in a context where a current user is set.
                    DbInstance.AddInParameter(cmd, "@ScoreMan", DbType.String, CurrentUserInfo.TypeID);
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
                // Only the message survives in the ProgramException; the full exception, stack
                // trace included, is kept only in the log entry written just above.
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Returns a DataSet holding two tables from one batch: Tables[0] has Score rows from
        /// CRM_KpiScore for the creator and flag, and Tables[1] has distinct KpiTypeID and Score
        /// pairs from CRM_KpiMain for the scheme, creator and source type, both limited to the same
        /// inclusive date range.
        /// </summary>
        public DataSet SelectKpiScore(DateTime targetDateStart, DateTime tartgetDateEnd, string targetCreator, string schemetypeid, TaskType taskType, TaskAssessType type)
        {
            try
            {
                // convert(varchar(10), curDate, 120) keeps only the yyyy-mm-dd part, so the time
                // of day is ignored and a row stamped late on the end date still falls inside the
                // range.
                string sqlCmd = @"
                    SELECT Score FROM dbo.CRM_KpiScore WHERE EmployeeTypeID=@TaskCreatorTypeID and Flag=@TaskType and convert(varchar(10),curDate,120)>=@targetDateStart and convert(varchar(10),curDate,120)<=@tartgetDateEnd
                    SELECT DISTINCT KpiTypeID,Score FROM dbo.CRM_KpiMain WHERE  KpiTableID=@KPISchemeId AND EmployeeTypeID=@TaskCreatorTypeID And SourceType=@SourceType AND convert(varchar(10),curDate,120)>=@targetDateStart and convert(varchar(10),curDate,120)<=@tartgetDateEnd
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@TaskCreatorTypeID", DbType.String, targetCreator);
                    DbInstance.AddInParameter(cmd, "@TaskType", DbType.Int32, (int)taskType);
                    // The start date is bound as its short date string, formatted under the
                    // current culture, while the end date below is bound as the DateTime value
                    // itself.
                    DbInstance.AddInParameter(cmd, "@targetDateStart", DbType.DateTime, targetDateStart.ToShortDateString());
                    DbInstance.AddInParameter(cmd, "@tartgetDateEnd", DbType.DateTime, tartgetDateEnd);
                    DbInstance.AddInParameter(cmd, "@KPISchemeId", DbType.String, schemetypeid);
                    // SourceType receives the TaskAssessType enum as its integer value.
                    DbInstance.AddInParameter(cmd, "@SourceType", DbType.Int32, (int)type);
                    return DbInstance.ExecuteDataSet(cmd);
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
        /// 查询任务评估的比例
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public double SelectPercentage(string examineeID, TaskAssessType type)
        {
            // Returns the Pre value of the first matching CRM_KpiTableItem row as a double, or 0
            // when there is no row or the value is NULL. Only items whose table type is linked to
            // the examinee in CRM_KpiTableCoExaminee are considered.
            try
            {
                var taskAssessID = string.Empty;
                // Maps the assessment type to a fixed item TypeID; any other TaskAssessType value
                // leaves the initial value unchanged.
                switch (type)
                {
                    case TaskAssessType.出勤:
                        taskAssessID = "001001";
                        break;
                    case TaskAssessType.任务:
                        taskAssessID = "001002";
                        break;                   
                    default:
                        break;
                }
                const string sqlCmd = @"SELECT 
                                    Pre FROM 
                                CRM_KpiTableItem WHERE KpiTabTypeID IN (
                                    SELECT CoKpiTabTypeID 
                                FROM CRM_KpiTableCoExaminee WHERE CoExamineeID= @ExamineeID) AND TypeID=@TypeID";
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    // The examinee ID goes through ReplaceSqlInjectChar before binding, unlike
                    // most other ID parameters in this class.
                    DbInstance.AddInParameter(cmd, "@ExamineeID", System.Data.DbType.String, examineeID.ReplaceSqlInjectChar());
                    DbInstance.AddInParameter(cmd, "@TypeID", System.Data.DbType.String, taskAssessID);
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // When several items match, only the first row returned is read; the query has
                    // no ORDER BY, so which one comes first is up to SQL Server.
                    if(dt != null && dt.Rows.Count > 0 && dt.Rows[0]["Pre"] != DBNull.Value)
                    {
                        return Convert.ToDouble(dt.Rows[0]["Pre"]);
                    }
                    return 0;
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
        /// 查询指定日期的得分
        /// </summary>
        /// <param name="examineeeID"></param>
        /// <param name="days"></param>
        /// <returns></returns>
        public DataTable SelectDayScores(string examineeeID, List<DateTime> days)
        {
            try
            {
                // Each requested day becomes a quoted yyyy-MM-dd literal in the IN list, which
                // matches style 121 cut to ten characters; for example, two days give
                // IN('2020-03-01','2020-03-02'). The datestr column uses style 112, so that same
                // row reports 20200301. Only Flag=5 rows are read.
                string sqlCmd = string.Format(@"select a.*,b.CoKpiTabTypeID,Convert(varchar(10),a.CurDate,112) AS datestr from CRM_KpiScore AS a 
                                LEFT JOIN CRM_KpiTableCoExaminee AS b ON a.EmployeeTypeID=b.CoExamineeID
                                where a.EmployeeTypeID=@EmployeeTypeID AND a.Flag=5 AND Convert(varchar(10),a.CurDate,121) IN({0});"
                                , string.Join(",", days.Select(dt => string.Format("'{0}'", dt.ToString("yyyy-MM-dd")))));
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, examineeeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 查询被考核人在指定日期的总得分
        /// </summary>
        /// <param name="examineeeID"></param>
        /// <param name="lstDate"></param>
        /// <returns></returns>
        public double SelectExamineeTotalScore(string examineeeID, List<DateTime> lstDate)
        {
            // Issues one query per date in lstDate and adds up the results, so an empty list
            // returns 0 without touching the database. Days with no Flag=5 rows sum to NULL and
            // count as 0; for example, daily sums of 3.5, NULL and 2 give 5.5.
            try
            {
                using (var cmd = DbInstance.GetSqlStringCommand(@"
                                    select sum(a.score) from  CRM_KpiScore a  where a.Flag=5 and a.EmployeeTypeID=@ExamineeeID and convert(varchar(10),a.curDate,120)=@date"))
                {
                    DbInstance.AddInParameter(cmd, "@ExamineeeID", DbType.String, examineeeID);
                    // The date parameter is created once without a value, and the loop sets its
                    // value before each run, so the same command object is reused for every day.
                    DbInstance.AddInParameter(cmd, "@date", DbType.DateTime);
                    double total = 0;
                    foreach (var date in lstDate)
                    {
                        // The day is bound as its culture-formatted short date string and compared
                        // with the yyyy-mm-dd form of curDate, so only the calendar day is
                        // matched.
                        DbInstance.SetParameterValue(cmd, "@date", date.ToShortDateString());
                        var score = DbInstance.ExecuteScalar(cmd);
                        total += score != null && score != DBNull.Value ? Convert.ToDouble(score) : 0;
                    }
                    return total;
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
        /// This overload sums Flag=4 rows over a continuous range instead of Flag=5 rows on listed
        /// days. BETWEEN includes both ends, and since curDate is cut to its date part, all of
        /// endDate counts; a NULL sum when nothing matches is returned as 0.
        /// </summary>
        public double SelectExamineeTotalScore(string examineeeID, DateTime startDate, DateTime endDate)
        {
            try
            {
                string sqlCmd = @"
                                    select sum(a.score) from  CRM_KpiScore a  where a.Flag=4 and a.EmployeeTypeID=@ExamineeeID and convert(varchar(10),a.curDate,120)
                                    BETWEEN @StartDate AND @EndDate";
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@ExamineeeID", DbType.String, examineeeID);
                    DbInstance.AddInParameter(cmd, "@StartDate", System.Data.DbType.DateTime, startDate);
                    DbInstance.AddInParameter(cmd, "@EndDate", System.Data.DbType.DateTime, endDate);
                    var score = DbInstance.ExecuteScalar(cmd);
                    return score != null && score != DBNull.Value ? Convert.ToDouble(score) : 0;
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
        /// 查询指定周的得分
        /// </summary>
        /// <param name="examineeeID"></param>
        /// <param name="lstDate"></param>
        /// <returns></returns>
        public DataTable SelectWeekScores(string examineeeID, List<DateTime> lstDate)
        {
            try
            {
                // Builds a single batch that fills the table variable @RES with one INSERT per
                // requested date and then selects everything from it, so all weeks come back in
                // one round trip and one DataTable. An empty list yields only the declaration and
                // the final SELECT, which returns an empty table.
                var sb = new StringBuilder();
                // The table variable's column types fix the result shape: Score is stored as
                // DECIMAL(8,4), so values wider than that are rounded or rejected during the
                // INSERT.
                sb.Append(@"DECLARE @RES TABLE(EmployeeTypeID VARCHAR(30),Score DECIMAL(8,4),CurDate DATETIME,DateString VARCHAR(10));");
                foreach (var dt in lstDate)
                {
                    // The week window starts at the date SundayDate returns and runs to six days
                    // later, both ends included. The range limits are formatted as yyyy-MM-dd to
                    // match the style-120 text of CurDate.
                    var weekStart = dt.SundayDate();
                    // DateString is set to the requested date in yyyyMMdd form rather than the
                    // row's own date, so callers can group rows back to the date they asked for.
                    // Two requested dates in the same week therefore return that week's rows
                    // twice, each copy tagged with a different DateString.
                    sb.AppendFormat(@"INSERT @RES
                                            ( EmployeeTypeID ,
                                              Score ,
                                              CurDate ,
                                              DateString
                                            )
                                    SELECT EmployeeTypeID,Score,CurDate,'{0}' FROM CRM_KpiScore WHERE Flag=4 AND EmployeeTypeID=@EmployeeTypeID AND CONVERT(VARCHAR(10),CurDate,120) BETWEEN '{1}' AND '{2}';"
                    , dt.ToString("yyyyMMdd"), weekStart.ToString("yyyy-MM-dd"), weekStart.AddDays(6).ToString("yyyy-MM-dd"));
                }
                sb.Append("SELECT * FROM @RES;");
                using (var cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, examineeeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 根据负责人查询符合创建者和负责人的被考核人
        /// </summary>
        /// <param name="employeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectExamineeByOwnerList(string employeeTypeID)
        {
            try
            {
                // Lists the examinees the given owner has selected, joined to CRM_Employee for the
                // current name. Inactive employees drop out even though their selection rows stay,
                // and the newest selection (highest ID) comes first.
                const string sqlCmd = @"SELECT 
                                    s.ID, l.Name, s.SelectedTypeID as TypeID 
                                FROM 
                                    dbo.CRM_MySelectCreator s 
                                INNER JOIN  dbo.CRM_Employee l ON s.SelectedTypeID = l.TypeID 
                                    WHERE s.OwnerTypeID = @EmployeeTypeID AND l.IsActive=1 ORDER BY s.ID DESC";
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    // The owner ID is passed through ReplaceSqlInjectChar before binding.
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, employeeTypeID.ReplaceSqlInjectChar());
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        public void SaveExaminee(params string[] employees)
        {
            try
            {
                // Replaces the current user's whole selection in one batch: the DELETE removes
                // every existing row for the owner, then the INSERT adds a row for each listed ID
                // that exists in CRM_Employee, copying its current Name. IDs not found there are
                // skipped without error, and no duplicate rows are created for the same ID.
                var sqlCmd = string.Format(@"DELETE  dbo.CRM_MySelectCreator WHERE OwnerTypeID=@OwnerTypeID
                    INSERT INTO dbo.CRM_MySelectCreator
                            ( OwnerTypeID ,
                              SelectedTypeID ,
                              SelectedName ,
                              SelectType
                            )
                    SELECT @OwnerTypeID,TypeID,Name,0 FROM dbo.CRM_Employee WHERE TypeID IN({0});", employees.Length > 0 ? string.Join(",", employees.Select((str, i) => "@Employee" + i)) : "NULL");
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@OwnerTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // The parameter names added here must match, index for index, the placeholders
                    // generated in the SQL text above.
                    for (int i = 0; i < employees.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@Employee" + i, DbType.String, employees[i]);
                    }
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
        public void DeleteExaminee(string employeeid)
        {
            try
            {
                // Removes one examinee from the current user's selection; deleting an ID that is
                // not in the selection affects no rows and raises no error.
                const string sqlCmd = @"DELETE  dbo.CRM_MySelectCreator WHERE OwnerTypeID=@OwnerTypeID AND SelectedTypeID=@SelectedTypeID";
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@OwnerTypeID", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@SelectedTypeID", DbType.String, employeeid);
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
        /// Despite its name, this inserts the creator and examinee pair into CRM_MySelectCreator
        /// when it is absent and returns true only in that case. It returns false, leaving the
        /// table unchanged, when the pair is already there. The stored name is the caller's
        /// examineeeName, not a value looked up from CRM_Employee.
        /// </summary>
        public bool ExamineeIsExists(string examineeeID, string examineeeName, string creatorTypeID)
        {
            try
            {
                const string sqlCmd = @"IF NOT EXISTS(SELECT 1 FROM CRM_MySelectCreator WHERE OwnerTypeID = @CreatorTypeID AND SelectedTypeID = @ExamineeeID)
                                    BEGIN
	                                    INSERT INTo CRM_MySelectCreator(
		                                    OwnerTypeID,
		                                    SelectedTypeID,
		                                    SelectedName,
		                                    SelectType)
                                                VALUES(
		                                    @CreatorTypeID,
                                            @ExamineeeID,
                                            @ExamineeeName,
		                                    0)

	                                    SET @Error = 1
                                    END
                                    ELSE
                                    BEGIN
	                                    SET @Error = 0
                                    END";
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, creatorTypeID);
                    DbInstance.AddInParameter(cmd, "@ExamineeeID", DbType.String, examineeeID);
                    DbInstance.AddInParameter(cmd, "@ExamineeeName", DbType.String, examineeeName);
                    // @Error is an output parameter set by the batch to 1 after an insert or to 0
                    // otherwise, and it is read back once ExecuteNonQuery has finished.
                    DbInstance.AddOutParameter(cmd, "@Error", DbType.Int32, 10);
                    DbInstance.ExecuteNonQuery(cmd);
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@Error")) == 1;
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
        public DataTable SelectEmployeeByDepartment(string departmentID)
        {
            try
            {
                // Returns TypeID and Name of active employees in one department; an unknown
                // department gives an empty table.
                const string sqlCmd = @"SELECT TypeID,Name FROM  CRM_Employee WHERE IsActive=1 and Department=@Department";
                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@Department", DbType.String, departmentID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// Reads the receiver string of one task-assessment group owned by the current user and
        /// splits it on commas, dropping empty or whitespace entries; for example, "E1,,E2" gives
        /// [E1, E2]. A group that is missing, owned by someone else, NULL or blank yields an empty
        /// list, never null.
        /// </summary>
        public List<string> SelectReceiverList(int groupId)
        {
            try
            {
                string sqlCmd = @"SELECT ReceiverTypeID FROM CRM_MsgReceiverGroup WHERE ID = @GroupID AND OwnerTypeID=@EmployeeTypeID AND GroupType=@GroupType";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    DbInstance.AddInParameter(cmd, "@GroupID", DbType.Int32, groupId);
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, CurrentUserInfo.TypeID);
                    // GroupType is compared against the database string that CrmBizObjectTypeDBMap
                    // maps for 任务评估, so only groups of that type match.
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.任务评估));
                    DataTable groupDataTable = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    List<string> lstResult = new List<string>();
                    if (groupDataTable != null && groupDataTable.Rows.Count > 0 && (groupDataTable.Rows[0]["ReceiverTypeID"]) != DBNull.Value && !string.IsNullOrWhiteSpace(groupDataTable.Rows[0]["ReceiverTypeID"].ToString()))
                    {
                        // Only the first row is read; entries are not trimmed, so a value such as
                        // " E2" keeps its leading space.
                        string[] strReceiverTypeIDArray = groupDataTable.Rows[0]["ReceiverTypeID"].ToString().Split(',');
                        foreach (string strReceiverTypeID in strReceiverTypeIDArray)
                        {
                            if (!string.IsNullOrWhiteSpace(strReceiverTypeID))
                            {
                                lstResult.Add(strReceiverTypeID);
                            }
                        }
                    }
                    return lstResult;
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
        /// Resolves a receiver group to employee rows by first calling SelectReceiverList, so the
        /// same ownership and group-type filters apply. Unlike the department lookup, inactive
        /// employees are not filtered out here.
        /// </summary>
        public DataTable SelectEmployeeByGroup(int groupId)
        {
            try
            {
                List<string> lstReceiverTypeID = SelectReceiverList(groupId);
                // Each receiver gets a numbered parameter, for example IN (@Receiver0,@Receiver1);
                // an empty receiver list becomes IN (NULL), which returns an empty table with the
                // TypeID and Name columns.
                string sqlCmd = string.Format(@"SELECT TypeID,Name 
                                    FROM  CRM_Employee 
                                WHERE TypeID IN ({0})", lstReceiverTypeID.Count > 0 ? string.Join(",", lstReceiverTypeID.Select((s, i) => "@Receiver" + i)) : "NULL");

                using (var cmd = DbInstance.GetSqlStringCommand(sqlCmd))
                {
                    for (int i = 0; i < lstReceiverTypeID.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@Receiver" + i, DbType.String, lstReceiverTypeID[i]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
