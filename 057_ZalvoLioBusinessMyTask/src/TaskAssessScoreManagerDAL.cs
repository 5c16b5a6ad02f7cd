/*
 * Reads and writes task-scoring data in SQL Server through the Enterprise Library database object
 * inherited from CrmDalBase. It covers scorer permission checks, KPI score details and logs, score
 * saving, item percentages, per-day, per-week and per-month score series and totals, and each
 * owner's list of examinees in CRM_MySelectCreator. Each method builds one command, either a
 * stored procedure or inline T-SQL, binds its arguments as parameters, runs it and maps the result
 * to a bool, double, DataTable, DataSet or list. The methods share no state beyond DbInstance, so
 * they can be called in any order; only SelectEmployeeByGroup calls another method, loading
 * receiver IDs through SelectReceiverList first. Every method handles errors the same way:
 * CrmCustomException passes through, and database or other errors are logged and rethrown as
 * ProgramException with code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Business.MyTask
{
    /// <summary>
    /// 任务评分
    /// </summary>
    public class TaskAssessScoreManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns true when currentUser holds the score right on at least one item of KPI table
        /// kpiTypeID whose ParentID is not '001', for the item source type derived from kpiType.
        /// The T-SQL batch makes the whole decision; the method only binds the inputs and reads the
        /// haveRight output.
        /// </summary>
        public bool CheckIsScorer(string kpiTypeID, TaskType kpiType, string employeeTypeID, string currentUser)
        {
            try
            {
                // The batch maps @Flag to the item SourceType: 3 gives 1, 4 gives 3 and 5 gives 2.
                // Any other flag leaves @sourceType NULL. SourceType=NULL is never true, so EXISTS
                // fails and haveRight becomes 0. dbo.fn_GetScoreRight is evaluated per candidate
                // row to decide the right on each item.
                string strSql = @"
	                DECLARE @sourceType INT
	                IF @Flag=3
		                SET @sourceType=1
	                ELSE IF @Flag=4
		                SET @sourceType=3
	                ELSE IF @Flag=5
		                SET @sourceType=2  

	                IF EXISTS(SELECT 1 FROM dbo.CRM_KpiTableItem WHERE KpiTabTypeID=@Kpitypeid AND SourceType=@sourceType AND dbo.fn_GetScoreRight(@currentUser,ID,@EmployeeTypeID,@kpiTypeid)=1 and ParentID<>'001') 
		                SET @haveRight=1
                    else
                        SET @haveRight=0
                ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "kpiTypeid", DbType.String, kpiTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "currentUser", DbType.String, currentUser);
                    // The enum goes in as its integer value; a kind whose value is 4, for example,
                    // makes the batch search items with SourceType 3.
                    this.DbInstance.AddInParameter(dbCommand, "Flag", DbType.Int32, (int)kpiType);
                    // Output of size 1. Both branches of the IF set it, so the cast below finds 0
                    // or 1 rather than DBNull.
                    this.DbInstance.AddOutParameter(dbCommand, "haveRight", DbType.Boolean, 1);
                    this.DbInstance.ExecuteNonQuery(dbCommand);

                    return (bool)this.DbInstance.GetParameterValue(dbCommand, "haveRight");
                }
            }
            catch (CrmCustomException)
            {
                // Domain exceptions are rethrown untouched so their type and stack reach the
                // caller; the two handlers below apply only to other failures.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception text under the data-access
                // message before being converted.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                // Only the message and code -1 travel in the ProgramException; the original
                // exception object is not attached, so its stack trace is kept only in the log
                // entry written just above.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure, such as an invalid cast of the output value, is logged under
                // the unknown-error message and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Loads KPI score detail rows for one employee through the stored procedure
        /// spCRM_getEmployeeKpiScoreInfo and returns its first result set; the procedure does all
        /// filtering and shaping.
        /// </summary>
        public DataTable SelectKPIScoreDetail(string employeeTypeID, TaskType kpiType, DateTime targetDate, DateTime endDate, string currentUser)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_getEmployeeKpiScoreInfo"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "Flag", DbType.Int32, kpiType);
                    // DbType.Date sends only the calendar day, so no time of day in targetDate or
                    // endDate reaches the procedure.
                    this.DbInstance.AddInParameter(dbCommand, "StartDate", DbType.Date, targetDate);
                    this.DbInstance.AddInParameter(dbCommand, "EndDate", DbType.Date, endDate);
                    this.DbInstance.AddInParameter(dbCommand, "currentUser", DbType.String, currentUser);
                    // If the procedure returns no result set, Tables[0] throws and the general
                    // handler turns that into a ProgramException.
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the first result set of spCRM_SelectScoreLog for one task creator, task kind,
        /// KPI table and day, with the current user passed as a fifth input.
        /// </summary>
        public DataTable SelectScoreLog(string kpiTypeID, DateTime targetDate, TaskType taskType, string taskCreatorTypeID, string currentUser)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_SelectScoreLog"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@TaskCreatorTypeID", DbType.String, taskCreatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@TaskType", DbType.Int32, (int)taskType);
                    this.DbInstance.AddInParameter(dbCommand, "@KPITypeID", DbType.String, kpiTypeID);
                    // Sent as DbType.Date, so only the day of targetDate is used.
                    this.DbInstance.AddInParameter(dbCommand, "@TargetDate", DbType.Date, targetDate);
                    this.DbInstance.AddInParameter(dbCommand, "@CurrentUser", DbType.String, currentUser);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void SaveKPIScore(string usertypeid, string tasktypeId, DateTime targetDateStart, DateTime targetDateEnd, string TaskCreatorTypeId, TaskType tasktype, string scoreXML, string Postil, ScorePatternType ScorePattern, string kpiTypeID)
        {
            try
            {
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_KpiScoreForTask"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@TaskTypeId", DbType.String, tasktypeId);
                    // Unlike the read methods, the range bounds go as DbType.DateTime, so their
                    // time parts reach the procedure as given.
                    this.DbInstance.AddInParameter(dbCommand, "@targetDateStart", DbType.DateTime, targetDateStart);
                    this.DbInstance.AddInParameter(dbCommand, "@targetDateEnd", DbType.DateTime, targetDateEnd);
                    this.DbInstance.AddInParameter(dbCommand, "@TaskCreatorTypeId", DbType.String, TaskCreatorTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@TaskType", DbType.Int32, (int)tasktype);
                    this.DbInstance.AddInParameter(dbCommand, "@ScoreInfoXML", DbType.String, scoreXML);
                    this.DbInstance.AddInParameter(dbCommand, "@Postil", DbType.String, Postil);
                    this.DbInstance.AddInParameter(dbCommand, "@ScoreMan", DbType.String, usertypeid);
                    // Both enums are converted to their integer values before binding.
                    this.DbInstance.AddInParameter(dbCommand, "ScorePattern", DbType.Int32, (int)ScorePattern);
                    this.DbInstance.AddInParameter(dbCommand, "KpiTypeID", DbType.String, kpiTypeID);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns a DataSet with two tables, which callers must read by position. Table 0 holds
        /// the Score rows from CRM_KpiScore for the creator and task kind in the range. Table 1
        /// holds per-item scores from CRM_KpiMain for the scheme and source type.
        /// </summary>
        public DataSet SelectKpiScore(DateTime targetDateStart, DateTime tartgetDateEnd, string targetCreator, string schemetypeid, TaskType taskType, TaskAssessType type, ScorePatternType scorePattern)
        {
            try
            {
                // Each curDate is cut to its yyyy-mm-dd text (style 120) and compared with the
                // datetime parameters. A row therefore counts by its day alone, and a row on the
                // end day is included whatever its time. When @scorePattern is 3, table 1 has one
                // row per KpiTypeID with the average Score of all matching rows. Otherwise it
                // lists rows flagged IsLast=1, with the scorer's name joined from CRM_Employee and
                // duplicates removed by DISTINCT.
                string strSql = @"
                    SELECT Score FROM dbo.CRM_KpiScore WHERE EmployeeTypeID=@TaskCreatorTypeID and Flag=@TaskType and convert(varchar(10),curDate,120)>=@targetDateStart and convert(varchar(10),curDate,120)<=@tartgetDateEnd
                    
                    if @scorePattern=3
                    begin
                        SELECT a.KpiTypeID,avg(a.Score) as Score
                        FROM dbo.CRM_KpiMain a
                        left join CRM_Employee b on b.TypeID=a.CreatorTypeID
                        WHERE  a.KpiTableID=@KPISchemeId AND a.EmployeeTypeID=@TaskCreatorTypeID And a.SourceType=@SourceType AND convert(varchar(10),a.curDate,120)>=@targetDateStart and convert(varchar(10),a.curDate,120)<=@tartgetDateEnd group by a.KpiTypeID
                    end
                    else
                    begin
                        SELECT DISTINCT a.KpiTypeID,a.Score,b.Name 
                        FROM dbo.CRM_KpiMain a
                        left join CRM_Employee b on b.TypeID=a.CreatorTypeID
                        WHERE  a.KpiTableID=@KPISchemeId AND a.EmployeeTypeID=@TaskCreatorTypeID And a.SourceType=@SourceType AND convert(varchar(10),a.curDate,120)>=@targetDateStart and convert(varchar(10),a.curDate,120)<=@tartgetDateEnd and a.IsLast=1
                    end

                ";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@TaskCreatorTypeID", DbType.String, targetCreator);
                    this.DbInstance.AddInParameter(dbCommand, "@TaskType", DbType.Int32, (int)taskType);
                    // The start bound is sent as its short date text, which drops any time of day,
                    // so rows on the start day are not shut out by an hour component.
                    this.DbInstance.AddInParameter(dbCommand, "@targetDateStart", DbType.DateTime, targetDateStart.ToShortDateString());
                    this.DbInstance.AddInParameter(dbCommand, "@tartgetDateEnd", DbType.DateTime, tartgetDateEnd);
                    this.DbInstance.AddInParameter(dbCommand, "@KPISchemeId", DbType.String, schemetypeid);
                    // @SourceType comes from the TaskAssessType argument and filters only table 1;
                    // table 0 is filtered by @TaskType instead.
                    this.DbInstance.AddInParameter(dbCommand, "@SourceType", DbType.Int32, (int)type);
                    this.DbInstance.AddInParameter(dbCommand, "scorePattern", DbType.Int32, (int)scorePattern);
                  
                    return this.DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Reads the Pre value of the CRM_KpiTableItem row in KPI table kpiTypeID whose TypeID is
        /// the code for the given assessment type, and returns 0 when there is none.
        /// </summary>
        public double SelectPercentage(TaskAssessType type, string kpiTypeID)
        {
            try
            {
                string typeString = string.Empty;
                // Only the three listed assessment types have a code; for any other value
                // typeString stays empty and is bound as it is.
                switch (type)
                {
                    case TaskAssessType.NormalTask0:
                        typeString = "001001";
                        break;
                    case TaskAssessType.AppraisalTask:
                        typeString = "001002";
                        break;
                    case TaskAssessType.WorkingTask:
                        typeString = "001003";
                        break;
                }
                string strSql = @"SELECT 
                                    Pre FROM 
                                CRM_KpiTableItem WHERE KpiTabTypeID=@kpiTypeID and TypeID=@TypeID";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@kpiTypeID", DbType.String, kpiTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeString);
                    DataTable table = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // The first row's Pre is converted to double, so a stored 30 returns 30.0. No
                    // row, a null table or a NULL Pre all give 0, so callers cannot tell a missing
                    // item from a zero percentage.
                    if (table != null && table.Rows.Count > 0 && table.Rows[0]["Pre"] != DBNull.Value)
                    {
                        return Convert.ToDouble(table.Rows[0]["Pre"]);
                    }
                    else
                    {
                        return 0;
                    }

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Same lookup as the overload above, except that the KPI tables are not given directly.
        /// They are found through CRM_KpiTableCoExaminee rows that link examineeID with RangeType
        /// 0.
        /// </summary>
        public double SelectPercentage(string examineeID, TaskAssessType type)
        {
            try
            {
                string typeString = string.Empty;
                switch (type)
                {
                    case TaskAssessType.NormalTask0:
                        typeString = "001001";
                        break;
                    case TaskAssessType.AppraisalTask:
                        typeString = "001002";
                        break;
                    case TaskAssessType.WorkingTask:
                        typeString = "001003";
                        break;
                }
                // The IN subquery can yield several KPI tables. The query has no ORDER BY, so when
                // more than one item matches, the server decides which Pre is read below.
                string strSql = @"SELECT 
                                    Pre FROM 
                                CRM_KpiTableItem WHERE KpiTabTypeID IN (
                                    SELECT CoKpiTabTypeID 
                                FROM CRM_KpiTableCoExaminee WHERE CoExamineeID= @ExamineeID and RangeType=0) AND TypeID=@TypeID";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The examinee ID passes through ReplaceSqlInjectChar before binding, while
                    // the type code goes in unchanged.
                    this.DbInstance.AddInParameter(dbCommand, "@ExamineeID", DbType.String, examineeID.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeString);
                    DataTable table = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    // As in the other overload, missing rows or a NULL Pre produce 0.
                    if (table != null && table.Rows.Count > 0 && table.Rows[0]["Pre"] != DBNull.Value)
                    {
                        return Convert.ToDouble(table.Rows[0]["Pre"]);
                    }
                    else
                    {
                        return 0;
                    }

                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据日期数组查询每天的分数
        /// </summary>
        /// <param name="examineeeID">被分数人员</param>
        /// <param name="days">月份数组</param>
        /// <returns>[EmployeeTypeID],[Score],[CurDate],[datestr]</returns>
        public DataTable SelectDayScores(string examineeeID, List<DateTime> days)
        {
            try
            {
                // Each requested day becomes a quoted yyyy-MM-dd literal, so three days give an IN
                // list of three comma-separated literals. Style 121 yields the same leading
                // yyyy-mm-dd text, so rows match by day. Only Flag 5 rows are read, and datestr
                // adds the day as yyyymmdd (style 112). days must hold at least one date, because
                // an empty list produces IN(), which SQL Server does not accept.
                string strSql = string.Format(@"select a.*,Convert(varchar(10),a.CurDate,112) AS datestr from CRM_KpiScore AS a 
                                where a.EmployeeTypeID=@EmployeeTypeID AND a.Flag=5 AND Convert(varchar(10),a.CurDate,121) IN({0});", string.Join(",", days.Select(dt => string.Format("'{0}'", dt.ToString("yyyy-MM-dd")))));

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // Only the employee ID is a parameter; the day list is written into the SQL
                    // text.
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, examineeeID);

                    DataSet ds = this.DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询某时间范围内被分数人员的总分数
        /// </summary>
        /// <param name="examineeeID">被分数人员</param>
        /// <param name="lstDate">月份数组</param>
        /// <returns>某时间范围内被分数人员的总分数</returns>
        public double SelectExamineeTotalScore(string examineeeID, List<DateTime> lstDate)
        {
            try
            {
                // A null or empty list returns 0 at once, so no query with an empty IN() is ever
                // built.
                if (lstDate != null && lstDate.Count > 0)
                {
                    // Sums Score over the Flag 5 rows of the listed days, using the same
                    // day-literal IN list as SelectDayScores.
                    string strSql = string.Format(@"select sum(a.score) from CRM_KpiScore AS a where a.EmployeeTypeID=@EmployeeTypeID AND a.Flag=5 AND Convert(varchar(10),a.CurDate,121) IN({0});", string.Join(",", lstDate.Select(dt => string.Format("'{0}'", dt.ToString("yyyy-MM-dd")))));

                    using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                    {
                        this.DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, examineeeID);
                        object result = this.DbInstance.ExecuteScalar(dbCommand);
                        // SUM over no rows returns NULL, which is mapped here to 0; scores of 3.5
                        // and 4 on two listed days give 7.5.
                        return result != null && result != DBNull.Value ? Convert.ToDouble(result) : 0;
                    }
                }

                return 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 某时间范围内被分数人员的总分数
        /// </summary>
        /// <param name="examineeeID"></param>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <returns>某时间范围内被分数人员的总分数</returns>
        public double SelectExamineeTotalScore(string examineeeID, DateTime startDate, DateTime endDate, TaskType taskType = TaskType.Week)
        {
            try
            {
                // Sums Score for the given flag between the two bounds. The stored date is reduced
                // to its day text and compared with the datetime parameters. Rows on the end day
                // are always included, but rows on the start day only when startDate is at
                // midnight.
                string strSql = @"
                                    select sum(a.score) from  CRM_KpiScore a  where a.Flag=@TaskType and a.EmployeeTypeID=@ExamineeeID and convert(varchar(10),a.curDate,120)
                                    BETWEEN @StartDate AND @EndDate";

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@ExamineeeID", DbType.String, examineeeID);
                    this.DbInstance.AddInParameter(dbCommand, "@StartDate", DbType.DateTime, startDate);
                    this.DbInstance.AddInParameter(dbCommand, "@EndDate", DbType.DateTime, endDate);
                    // Without an explicit taskType, the default TaskType.Week is used as the flag.
                    this.DbInstance.AddInParameter(dbCommand, "@TaskType", DbType.Int32, (int)taskType);
                    object result = this.DbInstance.ExecuteScalar(dbCommand);
                    // A NULL sum, which occurs when no row matches, is returned as 0.
                    return result != DBNull.Value && result != null ? Convert.ToDouble(result) : 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据周次查询每天的分数
        /// </summary>
        /// <param name="examineeeID">被分数人员</param>
        /// <param name="lstDate">月份数组</param>
        /// <returns>[EmployeeTypeID],[Score],[CurDate],[DateString]</returns>
        public DataTable SelectWeekScores(string examineeeID, List<DateTime> lstDate)
        {
            try
            {
                // Builds one T-SQL batch: a table variable, one INSERT...SELECT per requested
                // date, and a final SELECT of the collected rows, so all weeks come back in a
                // single table.
                StringBuilder strSql = new StringBuilder();
                // Score is held as DECIMAL(8,4), which accepts values up to 9999.9999; a larger
                // stored score fails the insert with an overflow error.
                strSql.Append("DECLARE @RES TABLE(EmployeeTypeID VARCHAR(30),Score DECIMAL(8,4),CurDate DATETIME,DateString VARCHAR(10));");
                foreach (DateTime dt in lstDate)
                {
                    // Each date's window starts at dt.SundayDate() and runs six days further, with
                    // both ends inclusive because BETWEEN compares the yyyy-MM-dd text.
                    var dateMin = dt.SundayDate();
                    // DateString tags each row with the requested date as yyyyMMdd, so callers can
                    // group results by request. If two requested dates share a window, that week's
                    // rows appear once per tag. Only Flag 4 rows are read.
                    strSql.AppendFormat(@"INSERT @RES
                                            ( EmployeeTypeID ,
                                              Score ,
                                              CurDate ,
                                              DateString
                                            )
                                    SELECT EmployeeTypeID,Score,CurDate,'{0}' FROM CRM_KpiScore WHERE Flag=4 AND EmployeeTypeID=@EmployeeTypeID AND CONVERT(VARCHAR(10),CurDate,120) BETWEEN '{1}' AND '{2}';", dt.ToString("yyyyMMdd"), dateMin.ToString("yyyy-MM-dd"), dateMin.AddDays(6).ToString("yyyy-MM-dd"));
                }

                // With an empty list, only the DECLARE and this SELECT run, returning an empty
                // table that still has the four columns.
                strSql.Append("SELECT * FROM @RES;");

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql.ToString()))
                {
                    this.DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, examineeeID);

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据月份查询每月的分数
        /// </summary>
        /// <param name="examineeeID">被分数人员</param>
        /// <param name="lstMonth">月份数组</param>
        /// <returns>[EmployeeTypeID],[Score],[CurDate],[MonthString]</returns>
        public DataTable SelectMonthScores(string examineeeID, List<int> lstMonth)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("DECLARE @RES TABLE(EmployeeTypeID VARCHAR(30),Score DECIMAL(8,4),CurDate DATETIME,MonthString VARCHAR(10));");
                foreach (int dt in lstMonth)
                {
                    // Each month number is placed in the current year, parsed as that month's
                    // first day and passed through ToMorning. A number outside 1 to 12 makes
                    // DateTime.Parse throw, which ends in a ProgramException.
                    var dateMin = (DateTime.Parse(string.Format("{0}-{1}-1", DateTime.Today.Year, dt))).ToMorning();
                    // Adding a month and stepping back one day gives the month's last day, such as
                    // 28 or 29 for month 2 depending on the year. ToLateNight is then applied, but
                    // only the date parts are written into the SQL.
                    var dateMax = dateMin.AddMonths(1).AddDays(-1).ToLateNight();
                    // MonthString holds the month number as given, so month 3 is tagged '3' rather
                    // than '03'; the flag is the integer value of TaskType.KpiScore.
                    strSql.AppendFormat(@"INSERT @RES
                                            ( EmployeeTypeID ,
                                              Score ,
                                              CurDate ,
                                              MonthString
                                            )
                                    SELECT EmployeeTypeID,Score,CurDate,'{0}' FROM CRM_KpiScore WHERE Flag={3} AND EmployeeTypeID=@EmployeeTypeID AND CONVERT(VARCHAR(10),CurDate,120) BETWEEN '{1}' AND '{2}';", dt, dateMin.ToString("yyyy-MM-dd"), dateMax.ToString("yyyy-MM-dd"), (int)TaskType.KpiScore);
                }

                strSql.Append("SELECT * FROM @RES;");

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql.ToString()))
                {
                    this.DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, examineeeID);

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询属于我的被评分人员
        /// </summary>
        /// <param name="employeeTypeID">被分配的用户的TypeID</param>
        /// <param name="hasLeaveOffice">是否包含离职人员</param>
        /// <returns>[ID] ,[OwnerTypeID] ,[SelectedTypeID] ,[SelectedName] ,[SelectType]</returns>
        public DataTable SelectExamineeByOwnerList(string employeeTypeID, bool hasLeaveOffice = false, string keywords = "", string excludeids = "")
        {
            // Returns the employees in the owner's selection list joined with their employee and
            // department records, highest selection ID first. Each row also carries a head-picture
            // path and a SolarBirthday.
            try
            {
                // HeadIcon1 is the FilePath of one CRM_UploadFile row tagged HeadPicture for the
                // employee, chosen by TOP 1 without ordering; HeadIcon2 is always NULL.
                // SolarBirthday is computed only when IsSL is 1 and Birthday differs from the
                // default tested in the query. It adds presumdays plus the birthday's day of month
                // to a fixed base date, using the CRM_SolarMonthData row for the birthday's month
                // and @ISSLYear. Otherwise the plain Birthday is returned.
                string strSql = @"SELECT 
                                    s.ID, l.*, s.SelectedTypeID as TypeID ,d.TypeID AS Department,d.Name AS DepartmentName,
                                    (select top 1 FilePath from CRM_UploadFile where CoObject='HeadPicture' and CoObjectTypeID=l.TypeID) AS HeadIcon1,
	                                HeadIcon2=null,
                                    case when l.IsSL=1 and isnull(l.Birthday,'1900-1-1')<>'1900-1-1' then (select top 1 DATEADD(d,presumdays + DATEPART(d, l.Birthday), '1900-1-30') from dbo.CRM_SolarMonthData where DATEPART(m, l.Birthday) = monthid AND yearid =@ISSLYear ) else l.Birthday end as SolarBirthday
                                FROM 
                                    dbo.CRM_MySelectCreator s 
                                INNER JOIN  dbo.CRM_Employee l ON s.SelectedTypeID = l.TypeID 
                                INNER JOIN dbo.CRM_Department AS d ON d.TypeID = l.Department
                                WHERE s.OwnerTypeID = @EmployeeTypeID " + (hasLeaveOffice ? "" : " AND l.IsActive=1 ") + " and (l.Name like @Keywords or l.pinyin like @Keywords) and s.SelectedTypeID not in(select a from dbo.f_split1(@excludeids,','))  ORDER BY s.ID DESC";

                // @ISSLYear is the Year of a ChinaDateTime built from the current time; it selects
                // the CRM_SolarMonthData rows used for SolarBirthday.
                ChinaDateTime chinaDateTime = new ChinaDateTime(DateTime.Now);


                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The owner ID passes through ReplaceSqlInjectChar before binding.
                    // hasLeaveOffice is the only input that changes the SQL text, adding
                    // IsActive=1 when it is false.
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, employeeTypeID.ReplaceSqlInjectChar());
                    // Keywords are wrapped as %keywords%, so Name or pinyin need only contain
                    // them.
                    this.DbInstance.AddInParameter(dbCommand, "@Keywords", DbType.String, string.Format("%{0}%", keywords));
                    // Null or blank excludeids are bound as an empty string. Otherwise the query
                    // splits them on commas with f_split1 and leaves out matching SelectedTypeIDs.
                    this.DbInstance.AddInParameter(dbCommand, "@excludeids", DbType.String, string.IsNullOrWhiteSpace(excludeids) ? "" : excludeids);
                    this.DbInstance.AddInParameter(dbCommand, "@ISSLYear", DbType.Int32, chinaDateTime.Year);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询最近日程
        /// </summary>
        /// <param name="scheduleDate">日程日期</param>
        /// <param name="employees">员工</param>
        /// <param name="currentUser">当前登陆用户</param>
        public DataTable SelectRecentlySchedule(DateTime? scheduleDate, string employees, string currentUser)
        {
            // Returns the first result set of spCRM_SelectRecentlySchedule for the given employees
            // and current user; the nullable scheduleDate is handed to the parameter as it is.
            try
            {
                ChinaDateTime dt = new ChinaDateTime(DateTime.Now);
                string strSql = @"spCRM_SelectRecentlySchedule";
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "employees", DbType.String, employees);
                    // Only currentUser goes through ReplaceSqlInjectChar; the employees string is
                    // bound unchanged.
                    this.DbInstance.AddInParameter(dbCommand, "currentUser", DbType.String, currentUser.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "scheduleDate", DbType.DateTime, scheduleDate);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 保存被评分人员
        /// </summary>
        /// <param name="usertypeid">评分人员</param>
        /// <param name="employees">被评分人员</param>
        public void SaveExaminee(string usertypeid, params string[] employees)
        {
            // Replaces the owner's whole selection. The batch deletes every CRM_MySelectCreator
            // row of usertypeid, then inserts one row per listed employee found in CRM_Employee,
            // copying its Name and setting SelectType 0.
            try
            {
                // Builds one placeholder per employee, @employee0 up to @employee(n-1), so three
                // IDs produce @employee0,@employee1,@employee2 inside IN.
                List<string> lstReplaceMark = new List<string>();
                for (int i = 0; i < employees.Length; i++)
                {
                    lstReplaceMark.Add(string.Format("@employee{0}", i));
                }
                // With no employees the list becomes IN(NULL), which matches nothing, so the call
                // only clears the selection. IDs with no CRM_Employee row are skipped silently. An
                // ID given twice still yields one row, since IN tests each employee once.
                string strSql = @"DELETE  dbo.CRM_MySelectCreator WHERE OwnerTypeID=@usertypeid
                    INSERT INTO dbo.CRM_MySelectCreator
                            ( OwnerTypeID ,
                              SelectedTypeID ,
                              SelectedName ,
                              SelectType
                            )
                    SELECT @usertypeid,TypeID,Name,0 FROM dbo.CRM_Employee WHERE TypeID IN(" + (lstReplaceMark.Count > 0 ? string.Join(",", lstReplaceMark) : "NULL") + ");";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@usertypeid", DbType.String, usertypeid);
                    for (int i = 0; i < employees.Length; i++)
                    {
                        // Values are bound in the same index order as the placeholders, so
                        // employees[i] fills employee{i}.
                        this.DbInstance.AddInParameter(dbCommand, string.Format("employee{0}", i), DbType.String, employees[i]);
                    }
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Adds a single employee to the owner's selection unless that pairing already exists,
        /// copying the name from CRM_Employee. An ID with no employee row adds nothing, and no
        /// result is reported.
        /// </summary>
        public void SaveExaminee(string usertypeid, string employeeTypeID)
        {
            try
            {
                // The existence check and the insert run in one batch, so repeated calls leave one
                // row per owner and employee.
                string strSql = string.Format(@"
                IF NOT EXISTS(SELECT 1 FROM CRM_MySelectCreator WHERE OwnerTypeID=@usertypeid AND [SelectedTypeID] = @employeeTypeID)                    
                BEGIN
                    INSERT INTO dbo.CRM_MySelectCreator
                            ( OwnerTypeID ,
                              SelectedTypeID ,
                              SelectedName ,
                              SelectType
                            )
                    SELECT @usertypeid,TypeID,Name,0 FROM dbo.CRM_Employee WHERE TypeID=@employeeTypeID;
                END
                ", usertypeid, employeeTypeID);
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "usertypeid", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(dbCommand, "employeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除被评分人员
        /// </summary>
        /// <param name="usertypeid"></param>
        /// <param name="employeeid"></param>
        public void DeleteExaminee(string usertypeid, string employeeid)
        {
            // Removes one owner-employee pairing; if none exists, the DELETE affects no rows and
            // no error is raised.
            try
            {
                string strSql = "DELETE  dbo.CRM_MySelectCreator WHERE OwnerTypeID=@usertypeid AND SelectedTypeID=@employeeid";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "usertypeid", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(dbCommand, "employeeid", DbType.String, employeeid);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 判断是否已添加过该员工
        /// </summary>
        /// <param name="examineeeID">被评分人员TypeID</param>
        /// <param name="creatorTypeID">当前登陆用户TypeID</param>
        /// <returns>true:不存在</returns>
        public bool ExamineeIsExists(string examineeeID, string examineeeName, string creatorTypeID)
        {
            // Inserts the pairing when it is missing and reports whether it did. True means a new
            // row was added with the given examineeeName; false means the employee was already in
            // the owner's list and nothing changed.
            try
            {
                // Unlike SaveExaminee, the stored name comes from the caller rather than from
                // CRM_Employee, and no check is made that the employee exists.
                string strSql = @"IF NOT EXISTS(SELECT 1 FROM CRM_MySelectCreator WHERE OwnerTypeID = @CreatorTypeID AND SelectedTypeID = @ExamineeeID)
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
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@CreatorTypeID", DbType.String, creatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@ExamineeeID", DbType.String, examineeeID);
                    this.DbInstance.AddInParameter(dbCommand, "@ExamineeeName", DbType.String, examineeeName);
                    // @Error is an Int32 output that both branches set, so the comparison with 1
                    // never sees DBNull.
                    this.DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 10);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                    return Convert.ToInt32(this.DbInstance.GetParameterValue(dbCommand, "@Error")) == 1;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过部门ID查询该部门下的员工
        /// </summary>
        /// <param name="departmentID">部门ID</param>
        /// <returns>[TypeID] ,[Name]</returns>
        public DataTable SelectEmployeeByDepartment(string departmentID)
        {
            try
            {
                // Only active employees (IsActive=1) of the department are returned, as TypeID and
                // Name.
                string strSql = @"SELECT TypeID,Name FROM  CRM_Employee WHERE IsActive=1 and Department=@Department";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, departmentID);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询群组列表
        /// </summary>
        /// <param name="usertypeid">登陆用户ID</param>
        /// <param name="groupId">分组ID</param>
        /// <returns>[TypeID],[Name]</returns>
        public List<string> SelectReceiverList(string usertypeid, int groupId)
        {
            // Reads the ReceiverTypeID text of the CRM_MsgReceiverGroup row with the given ID and
            // splits it on commas into a list of IDs. A missing row, a NULL or a blank value all
            // give an empty list.
            try
            {
                string strSql = @"SELECT ReceiverTypeID FROM CRM_MsgReceiverGroup WHERE ID = @GroupID";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@GroupID", DbType.Int32, groupId);
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(CrmBizObjectType.MyAppraisalGroup));
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    List<string> lstReceiverIDs = new List<string>();
                    if (dt != null && dt.Rows.Count > 0 && dt.Rows[0]["ReceiverTypeID"] != DBNull.Value && !string.IsNullOrWhiteSpace(dt.Rows[0]["ReceiverTypeID"].ToString()))
                    {
                        // Blank pieces are dropped, but the others are kept untrimmed: 'a,,b,'
                        // gives 'a' and 'b', while 'a, b' gives 'a' and ' b'.
                        foreach (string receiverId in dt.Rows[0]["ReceiverTypeID"].ToString().Split(','))
                        {
                            if (!string.IsNullOrWhiteSpace(receiverId))
                            {
                                lstReceiverIDs.Add(receiverId);
                            }
                        }
                    }
                    return lstReceiverIDs;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns TypeID and Name of every employee listed among the group's receivers, first
        /// loading the IDs with SelectReceiverList.
        /// </summary>
        public DataTable SelectEmployeeByGroup(string usertypeid, int groupId)
        {
            try
            {
                List<string> lstReceiverIDs = this.SelectReceiverList(usertypeid, groupId);
                // One placeholder per receiver, so three IDs give IN(@typeId0,@typeId1,@typeId2);
                // no IDs give IN(NULL) and an empty table that keeps the TypeID and Name columns.
                List<string> lstReplaceMark = new List<string>();
                for (int i = 0; i < lstReceiverIDs.Count; i++)
                {
                    lstReplaceMark.Add(string.Format("@typeId{0}", i));
                }
                // No IsActive filter is applied here, so inactive employees in the group are
                // returned too.
                string strSql = @"SELECT TypeID,Name 
                                    FROM  CRM_Employee 
                                WHERE TypeID IN (" + (lstReplaceMark.Count > 0 ? string.Join(",", lstReplaceMark) : "NULL") + ")";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {

                    for (int i = 0; i < lstReceiverIDs.Count; i++)
                    {
                        this.DbInstance.AddInParameter(dbCommand, string.Format("typeId{0}", i), DbType.String, lstReceiverIDs[i]);
                    }
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
