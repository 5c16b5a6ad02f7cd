/*
 * Reads and writes performance-assessment schemes. A scheme is made of a header row in
 * CRM_KpiTable, its scored items, the entries that name who scores and the entries that name who
 * is examined. Each method builds one command on the inherited DbInstance, either a stored
 * procedure or parameterised SQL text. It binds the inputs, executes, and returns a DataRow, a
 * DataTable, a scalar, or values written back into out parameters or the objects passed in.
 * InsertScheme is the method that hands back a new scheme id, in schemeInfo.TypeID. The child-row
 * methods InsertAssess, InsertExamine and InsertTaskAssessKPI take such an id as their key, and
 * DeleteSchemeKPI clears those three child tables for one id. All methods share one error path:
 * custom exceptions pass through, and any other exception is logged and rethrown as
 * ProgramException carrying only its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using ZalvoLio.Common;
using System.Data.Common;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.MyTask
{
	/// <summary>
	/// Uses DbInstance and Logger from CrmDalBase and declares no fields of its own, so every call
	/// opens, runs and disposes its own command with no shared state between calls.
	/// </summary>
	public class TaskAssessSchemeManagerDAL : CrmDalBase
	{
        /// <summary>
        /// 检查展示单位和姓名是否有重复
        /// </summary>
        /// <param name="kpiTypeID"></param>
        /// <param name="xml"></param>
        /// <param name="employee"></param>
        /// <param name="duty"></param>
        /// <param name="department"></param>
        public void SelectExamineExists(string kpiTypeID, string xml, out string employee, out string duty, out string department)
        {
            try
            {
                // The stored procedure receives the scheme id and the candidate examinees as one
                // XML string. It reports what it finds through three output strings of up to 4000
                // characters each, one for employees, one for duties and one for departments.
                string strSQL = @"spCRM_CheckExamineExists";

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(strSQL))
                {
                    DbInstance.AddInParameter(dbCommand, "kpiTypeID", DbType.String, kpiTypeID);
                    DbInstance.AddInParameter(dbCommand, "examineXML", DbType.String, xml);
                    DbInstance.AddOutParameter(dbCommand, "employee", DbType.String, 4000);
                    DbInstance.AddOutParameter(dbCommand, "department", DbType.String, 4000);
                    DbInstance.AddOutParameter(dbCommand, "duty", DbType.String, 4000);

                    // Output parameters hold their values only after the procedure has run, so the
                    // reads below must stay after ExecuteNonQuery.
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // TrimEnd removes every trailing comma, so a returned "A,B,," becomes "A,B". A
                    // database NULL turns into an empty string, because DBNull.Value.ToString()
                    // returns "".
                    employee = DbInstance.GetParameterValue(dbCommand, "employee").ToString().TrimEnd(new char[] { ',' });
                    duty = DbInstance.GetParameterValue(dbCommand, "duty").ToString().TrimEnd(new char[] { ',' });
                    department = DbInstance.GetParameterValue(dbCommand, "department").ToString().TrimEnd(new char[] { ',' });
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw rethrows the application's own exception type with its stack
                // trace intact, without logging or wrapping it here.
                throw;
            }
            catch (DbException e)
            {
                // Database errors are logged with the full exception text under the data-access
                // message. They are then replaced by a ProgramException that keeps only e.Message,
                // so callers lose the inner exception and its stack.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Every other failure takes the same log-and-wrap path, but under the
                // unknown-error text, so the log tells the two kinds apart.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询考核项目
        /// </summary>
        /// <param name="kpiTypeID"></param>
        /// <param name="itemTypeID"></param>
		public DataRow SelectKPIItem(string kpiTypeID, string itemTypeID)
		{
			try
			{
				// The item is found by the pair of scheme id and item id. When no row matches, the
				// method returns null, so callers must check for null before reading columns.
				string strSql = @"select * from CRM_KpiTableItem where KpiTabTypeID=@KpiTabTypeID and TypeID=@TypeID";
				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
				{
					this.DbInstance.AddInParameter(dbCommand, "KpiTabTypeID", DbType.String, kpiTypeID);
					this.DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, itemTypeID);
					// The query has one SELECT, so Tables[0] of the returned DataSet is its only
					// result. If more than one row matched, the rest are ignored.
					DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
					if (dt.Rows.Count > 0)
						return dt.Rows[0];
					else
						return null;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}


        /// <summary>
		/// 通过方案类型ID查询方案表
		/// </summary>
		/// <param name="typeID"></param>
		public DataRow SelectKPI(string typeID)
		{
			try
			{
                // The INNER JOIN on CRM_Employee means a scheme whose creator id has no employee
                // row is not found at all. The method then returns null rather than a row with an
                // empty CreatorName. This query does not look at IsDelete, so schemes marked
                // deleted by DeleteScheme are still returned.
                string strSql = @"
                        select 
                            a.*,
                            b.Name as CreatorName
                        from CRM_KpiTable a   
                        INNER JOIN CRM_Employee b ON a.CreatorTypeID=b.TypeID 
                        where a.TypeID=@TypeID
                    ";
				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
				{
					this.DbInstance.AddInParameter(dbCommand, "TypeID", DbType.String, typeID);
					DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
					if (dt.Rows.Count > 0)
						return dt.Rows[0];
					else
						return null;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}
        /// <summary>
        /// 通过被考评人类型ID和方案类型（手动考核和自动考核）获取方案
        /// </summary>
        /// <param name="examineeTypeid"></param>
        /// <param name="kpiType"></param>
        /// <param name="targetDate"></param>
        /// <returns></returns>
        public DataRow SelectKPIScheme(string examineeTypeid, TaskType? kpiType, DateTime? targetDate)
        {
            try
            {
                // The choice of scheme for an employee is left to the table-valued function, which
                // receives the employee id, a flag and a target date.
                string strSql = @"SELECT * from fun_getEmployeeKPIStyle(@EmployeeTypeID,@Flag,@TargetDate)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "EmployeeTypeID", DbType.String, examineeTypeid);
                    // A null kpiType is sent as a database null. Otherwise the enum's integer
                    // value is sent, so renumbering TaskType changes what the function receives.
                    DbInstance.AddInParameter(dbCommand, "Flag", DbType.Int32, (kpiType == null ? (int?)null : (int)kpiType));
                    // A null targetDate is bound as a null DateTime parameter, leaving the
                    // function to decide what a missing date means.
                    DbInstance.AddInParameter(dbCommand, "TargetDate", DbType.DateTime, targetDate);
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Only the first row is used; an empty result gives null.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

		/// <summary>
		/// 查询绩效方案列表
		/// </summary>
		/// <param name="usertypeid"></param>
		/// <param name="filter"></param>
		/// <returns></returns>
		public DataTable SelectSchemeList(string usertypeid, TaskAssessSchemeFilter filter)
		{
			try
			{
				// Filtering, paging and counting happen inside the stored procedure. This method
				// only forwards the filter and copies the total back.
				using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_KpiList1"))
				{
					// The name keyword goes through the project's ReplaceSqlInjectChar extension
					// and is then still bound as a parameter.
					this.DbInstance.AddInParameter(dbCommand, "@szKpiTabName", DbType.String, filter.Keywords.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(dbCommand, "@chvEmployeeTypeId", DbType.String, usertypeid);
					this.DbInstance.AddInParameter(dbCommand, "@pageIndex", DbType.Int32, filter.PageIndex);
					this.DbInstance.AddInParameter(dbCommand, "@pageSize", DbType.Int32, filter.PageSize);
					// When IsPage is unset, paging stays on: null becomes true, so only an
					// explicit false asks the procedure for the whole list.
					this.DbInstance.AddInParameter(dbCommand, "@isPage", DbType.Boolean, filter.IsPage.HasValue ? filter.IsPage.Value : true);
					this.DbInstance.AddOutParameter(dbCommand, "@totalCount", DbType.Int32, 4);
					DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
					// The total is written into the filter object the caller passed in, so callers
					// read it from filter.TotalCount after the call. A null output becomes 0. It
					// is read after ExecuteDataSet because the procedure sets it while running.
					filter.TotalCount = this.DbInstance.GetParameterValue(dbCommand, "totalCount") == null ? 0 : (int)this.DbInstance.GetParameterValue(dbCommand, "totalCount");
                    return dt;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
			}
		}
        
        /// <summary>
        /// 查询绩效考评人
        /// </summary>
        /// <param name="schemeTypeId"></param>
        /// <returns></returns>
        public DataTable SelectKPIScorer(string schemeTypeId)
        {
            try
            {
                // Turns the scheme's scorer entries into concrete employees according to
                // RangeType. 0 names an employee directly. 1 names a duty, whose holders come from
                // CRM_DutyCoEmployee. 2 names a department, matched against any of an employee's
                // three department columns. DISTINCT over the union returns each person once; for
                // example, an employee listed directly and also reached through their department
                // appears in one row.
                string strSql = @"
	                    SELECT DISTINCT TypeID,Name FROM
	                    (
		                    SELECT 
			                    a.CoScoreMan AS TypeID,
			                    b.Name
		                    FROM CRM_KpiTableCoScoreMan a
		                    INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.CoScoreMan
		                    WHERE a.CoKpiTableID=@SchemeTypeId AND a.RangeType=0
		                    UNION ALL
		                    SELECT
			                    c.TypeID,
			                    c.Name
		                    FROM CRM_KpiTableCoScoreMan a
		                    INNER JOIN CRM_DutyCoEmployee b ON b.DutyTypeID=a.CoScoreMan
		                    INNER JOIN dbo.CRM_Employee c ON c.TypeID=b.CoEmployeeTypeID
		                    WHERE a.CoKpiTableID=@SchemeTypeId AND a.RangeType=1
		                    UNION ALL
		                    SELECT
			                    b.TypeID,
			                    b.Name
		                    FROM CRM_KpiTableCoScoreMan a
		                    INNER JOIN dbo.CRM_Employee b ON b.Department=a.CoScoreMan OR b.Department2=a.CoScoreMan OR b.Department3=a.CoScoreMan
		                    WHERE a.CoKpiTableID=@SchemeTypeId AND a.RangeType=2
	                    ) a
                    ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The scheme id is passed through ReplaceSqlInjectChar before binding, so an
                    // id that helper alters would not match stored rows.
                    DbInstance.AddInParameter(dbCommand, "@SchemeTypeId", DbType.String, schemeTypeId.ReplaceSqlInjectChar());
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];

                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

		/// <summary>
		/// 添加绩效方案模板
		/// </summary>
		/// <param name="oldTypeID"></param>
		/// <param name="newTypeID"></param>
		public void InsertKPITemplate(string oldTypeID, string newTypeID)
		{
			try
			{
				// The stored procedure decides what is copied from the scheme oldTypeID to
				// newTypeID. This method only passes the two ids and returns nothing, so a failed
				// copy shows up only as an exception.
				using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_CopyKPITemplate"))
				{
					this.DbInstance.AddInParameter(dbCommand, "oldTypeID", DbType.String, oldTypeID);
					this.DbInstance.AddInParameter(dbCommand, "newTypeID", DbType.String, newTypeID);
					this.DbInstance.ExecuteNonQuery(dbCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}
		/// <summary>
		/// 添加绩效方案
		/// </summary>
		/// <param name="usertypeid"></param>
		/// <param name="schemeInfo"></param>
		public void InsertScheme(string usertypeid, TaskAssessSchemeInfo schemeInfo )
		{
			try
			{
                // maxScore starts at 0 and is set from the score-mode code: "0" gives 5, "1" gives
                // 10 and "2" gives 100. Any other code, including null, matches no case and leaves
                // 0, which is then what the procedure receives.
                decimal maxScore = new decimal();
                switch (schemeInfo.ScoreModeTypeName)
                {
                    case "0":
                        maxScore = 5; break;
                    case "1":
                        maxScore = 10; break;
                    case "2":
                        maxScore = 100; break;
                }

				// The creator is the calling user's id. ScorePattern is sent as its enum integer,
				// so renumbering that enum changes stored data.
				using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_KpiAdd1"))
				{
					this.DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, schemeInfo.Name);
					this.DbInstance.AddInParameter(dbCommand, "@chvMaxScore", DbType.Decimal, maxScore);
                    this.DbInstance.AddInParameter(dbCommand, "@chvFinishMan", DbType.String, schemeInfo.FinishMan);
                    this.DbInstance.AddInParameter(dbCommand, "@chvCreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(dbCommand, "@ScorePattern", DbType.Int32, (int)schemeInfo.ScorePattern);
                    // The scheme-level AllowSuperior, AllowPrincipal, CheckScoreDay and
                    // ScoreInDays values are passed exactly as they sit on schemeInfo, with no
                    // checks here.
                    DbInstance.AddInParameter(dbCommand, "AllowSuperior", DbType.Boolean, schemeInfo.AllowSuperior);
                    DbInstance.AddInParameter(dbCommand, "AllowPrincipal", DbType.Boolean, schemeInfo.AllowPrincipal);
                    DbInstance.AddInParameter(dbCommand, "CheckScoreDay", DbType.Boolean, schemeInfo.CheckScoreDay);
                    DbInstance.AddInParameter(dbCommand, "ScoreInDays", DbType.Int32, schemeInfo.ScoreInDays);
					// The procedure generates the new scheme id and returns it through this output
					// parameter, sized for up to 30 characters. schemeInfo is changed in place
					// once the command succeeds.
					this.DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 30);
					this.DbInstance.ExecuteNonQuery(dbCommand);
					//取考核方案的ID，为后续操作提供支持
					schemeInfo.TypeID = this.DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

		/// <summary>
		/// 修改绩效方案
		/// </summary>
		/// <param name="userTypeId"></param>
		/// <param name="schemeInfo"></param>
		public void UpdateScheme(string userTypeId,TaskAssessSchemeInfo schemeInfo)
		{
			try
			{
                // This uses the same score-mode mapping as InsertScheme. The two switches must
                // stay in step, or an edited scheme would get a different maximum than a newly
                // created one with the same mode.
                decimal maxScore = new decimal();
                switch (schemeInfo.ScoreModeTypeName)
                {
                    case "0":
                        maxScore = 5; break;
                    case "1":
                        maxScore = 10; break;
                    case "2":
                        maxScore = 100; break;
                }

				using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_KpiEdit1"))
				{
                    // The row to edit is chosen by schemeInfo.TypeID, so that must already hold an
                    // existing scheme id, such as one set by InsertScheme. The editing user is
                    // sent as EditorTypeId.
                    DbInstance.AddInParameter(dbCommand, "@chvTypeID", DbType.String, schemeInfo.TypeID);
					DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, schemeInfo.Name);
					DbInstance.AddInParameter(dbCommand, "@chvMaxScore", DbType.Decimal, maxScore);
					DbInstance.AddInParameter(dbCommand, "@chvFinishMan", DbType.String, schemeInfo.FinishMan);
                    DbInstance.AddInParameter(dbCommand, "EditorTypeId", DbType.String, userTypeId);
                    // The enum and flag values are sent the same way as in InsertScheme, so both
                    // procedures receive the same encoding.
                    DbInstance.AddInParameter(dbCommand, "@ScorePattern", DbType.Int32,(int)schemeInfo.ScorePattern);
                    DbInstance.AddInParameter(dbCommand, "AllowSuperior", DbType.Boolean, schemeInfo.AllowSuperior);
                    DbInstance.AddInParameter(dbCommand, "AllowPrincipal", DbType.Boolean, schemeInfo.AllowPrincipal);
                    DbInstance.AddInParameter(dbCommand, "CheckScoreDay", DbType.Boolean, schemeInfo.CheckScoreDay);
                    DbInstance.AddInParameter(dbCommand, "ScoreInDays", DbType.Int32, schemeInfo.ScoreInDays);
					// Scorers, examinees and items are not passed to this procedure. They are
					// written by InsertAssess, InsertExamine and InsertTaskAssessKPI, and cleared
					// together by DeleteSchemeKPI.
					this.DbInstance.ExecuteNonQuery(dbCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

		/// <summary>
		/// 添加绩效方案考评人
		/// </summary>
		/// <param name="assessList"></param>
		/// <param name="kpiTypeID"></param>
		public void InsertAssess(List<TaskAssessRangeInfo> assessList, string kpiTypeID)
		{
			try
			{
				if (assessList.Count == 0)
					return;
				StringBuilder sBuilder = new StringBuilder();
				for (int i = 0; i < assessList.Count; i++)
				{
                    // This builds one INSERT statement per range entry, all in a single batch.
                    // Each entry gets its own numbered parameters, so two entries at i=0 and i=1
                    // use @assessTypeId0/@assessRangeType0 and @assessTypeId1/@assessRangeType1.
                    // An empty list returns before any command is built.
                    sBuilder.Append("insert into CRM_KpiTableCoScoreMan(CoKpiTableID,CoScoreMan,RangeType)values(@kpiTypeID,"
                        + string.Format("@assessTypeId{0}", i) + ","
                        + string.Format("@assessRangeType{0}", i) + ");");
				}

				// The whole batch runs as one command in one round trip. The names bound below
				// omit the @ and must match the numbered placeholders built in the loop above, one
				// pair per index.
				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sBuilder.ToString()))
				{
					// The scheme id is bound once and shared by every INSERT in the batch, so all
					// rows of one call belong to the same scheme.
					this.DbInstance.AddInParameter(dbCommand, "kpiTypeID", DbType.String, kpiTypeID);
					for (int i = 0; i < assessList.Count; i++)
					{
						this.DbInstance.AddInParameter(dbCommand, string.Format("assessTypeId{0}", i), DbType.String, assessList[i].TypeID);
						// RangeType is stored as its enum integer. The read queries in this class
						// treat 0, 1 and 2 as an employee, a duty and a department id, so TypeID
						// must be an id of that kind.
						this.DbInstance.AddInParameter(dbCommand, string.Format("assessRangeType{0}", i), DbType.Int32, (int)assessList[i].RangeType);
					}
					this.DbInstance.ExecuteNonQuery(dbCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

		/// <summary>
		/// 添加绩效方案被考核人
		/// </summary>
		/// <param name="examineList"></param>
		/// <param name="kpiTypeID"></param>
		public void InsertExamine(List<TaskAssessRangeInfo> examineList, string kpiTypeID)
		{
			try
			{
				// This batches inserts the same way as InsertAssess, but into
				// CRM_KpiTableCoExaminee. An empty list returns without touching the database.
				if (examineList.Count == 0)
					return;
				StringBuilder sBuilder = new StringBuilder();
				for (int i = 0; i < examineList.Count; i++)
				{
                    // The placeholders reuse the assessTypeId and assessRangeType names. They only
                    // need to match the names bound in the loop below; for example, three
                    // examinees produce @assessTypeId0 through @assessTypeId2.
                    sBuilder.Append("insert into CRM_KpiTableCoExaminee(CoKpiTabTypeID,CoExamineeID,RangeType)values(@kpiTypeID,"
                        + string.Format("@assessTypeId{0}", i) + ","
                        + string.Format("@assessRangeType{0}", i) + ");");
				}

				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sBuilder.ToString()))
				{
					// One shared scheme-id parameter keys every row of the batch.
					this.DbInstance.AddInParameter(dbCommand, "kpiTypeID", DbType.String, kpiTypeID);
					for (int i = 0; i < examineList.Count; i++)
					{
						this.DbInstance.AddInParameter(dbCommand, string.Format("assessTypeId{0}", i), DbType.String, examineList[i].TypeID);
						// The stored RangeType is read back by SelectExaminee, which resolves 0, 1
						// and 2 against the employee, duty and department tables. SelectFormId
						// instead compares CoExamineeID with a person's id as stored.
						this.DbInstance.AddInParameter(dbCommand, string.Format("assessRangeType{0}", i), DbType.Int32, (int)examineList[i].RangeType);
					}
					this.DbInstance.ExecuteNonQuery(dbCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

        /// <summary>
        /// 添加绩效方案项
        /// </summary>
        /// <param name="kpiInfo"></param>
        /// <param name="kpiTabTypeId"></param>
		public void InsertTaskAssessKPI(TaskAssessKPIItemInfo kpiInfo, string kpiTabTypeId)
		{
			try
			{
                // Inserts one item row into a scheme. ParentID, SonNumber and SonCounter are
                // stored exactly as given, with no check against other items of the scheme.
                string strSql = @"INSERT 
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
                                        ScoreMan,
                                        Duty,
                                        Score,
                                        AllowSuperior,
                                        AllowPrincipal
                                    )   VALUES (@KpiTabTypeID,@TypeID,@Name,@KpiOpinion,@ParentID,@SonNumber,@SonCounter,@Pre,@SourceType,@ScoreMan,@Duty,@Score,@AllowSuperior,@AllowPrincipal)";
				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
				{
					this.DbInstance.AddInParameter(dbCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeId);
					// TypeID, Name and Description pass through ReplaceSqlInjectChar, so stored
					// values can differ from the input wherever that helper changes characters.
					// The other strings are stored unchanged. Later lookups by item id, as in
					// SelectKPIItem, must use the stored form.
					this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, kpiInfo.TypeID.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(dbCommand, "@Name", DbType.String, kpiInfo.Name.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(dbCommand, "@KpiOpinion", DbType.String, kpiInfo.Description.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(dbCommand, "@ParentID", DbType.String, kpiInfo.ParentID);
					this.DbInstance.AddInParameter(dbCommand, "@SonNumber", DbType.Int32, kpiInfo.SonNumber);
					this.DbInstance.AddInParameter(dbCommand, "@SonCounter", DbType.String, kpiInfo.SonCounter);
					// Property and column names differ here: Percentage is stored in Pre and
					// Description in KpiOpinion. Pre is sent as Decimal, while Score below goes as
					// Double.
					this.DbInstance.AddInParameter(dbCommand, "@Pre", DbType.Decimal, kpiInfo.Percentage);
					// SourceType is bound as a 16-bit integer. The filtered SelectSchemeKPIList
					// overload compares this column with a TaskAssessType value.
					this.DbInstance.AddInParameter(dbCommand, "@SourceType", DbType.Int16, kpiInfo.SourceType);
                    this.DbInstance.AddInParameter(dbCommand, "@ScoreMan", DbType.String, kpiInfo.ScoreMan);
					this.DbInstance.AddInParameter(dbCommand, "@Duty", DbType.String, kpiInfo.Duty);
					this.DbInstance.AddInParameter(dbCommand, "@Score", DbType.Double, kpiInfo.Score);
                    // The item-level AllowSuperior and AllowPrincipal flags are stored per item,
                    // separately from the scheme-level flags written by InsertScheme.
                    this.DbInstance.AddInParameter(dbCommand, "AllowSuperior", DbType.Boolean, kpiInfo.AllowSuperior);
                    this.DbInstance.AddInParameter(dbCommand, "AllowPrincipal", DbType.Boolean, kpiInfo.AllowPrincipal);
					this.DbInstance.ExecuteNonQuery(dbCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

		/// <summary>
		/// 员工任务绩效项
		/// </summary>
		/// <param name="kpiTabTypeID"></param>
		/// <param name="employeeTypeID"></param>
		/// <param name="examineeTypeID"></param>
		/// <returns></returns>
		public DataTable SelectSchemeKPIList(string kpiTabTypeID, string employeeTypeID, string examineeTypeID)
		{
			try
			{
                // Returns every item of the scheme with the scorer's and duty's names. The LEFT
                // JOINs keep items that have no scorer or duty, with null names. HaveScoreRight is
                // computed per row by dbo.fn_GetScoreRight from the viewing employee, the item's
                // ID, the examinee and the scheme.
                string strSql = "SELECT a.*,b.Name as ScoreManName,c.Name as DutyName,HaveScoreRight=dbo.fn_GetScoreRight(@employeeTypeID,a.ID,@examineeTypeID,@KpiTabTypeID) FROM CRM_KpiTableItem a left join CRM_Employee b on b.TypeID=a.ScoreMan left join CRM_DutyTable c on c.TypeID=a.Duty WHERE a.KpiTabTypeID = @KpiTabTypeID";
				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
				{
					// Only the scheme id passes through ReplaceSqlInjectChar. The two employee ids
					// are bound as given.
					this.DbInstance.AddInParameter(dbCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID.ReplaceSqlInjectChar());
                    this.DbInstance.AddInParameter(dbCommand, "@employeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@examineeTypeID", DbType.String, examineeTypeID);
					DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
					return dt;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

        /// <summary>
        /// 员工任务绩效项
        /// </summary>
        /// <param name="kpiTabTypeID"></param>
        /// <param name="scouceType"></param>
        /// <param name="employeeTypeID"></param>
        /// <param name="examineeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectSchemeKPIList(string kpiTabTypeID, TaskAssessType scouceType, string employeeTypeID, string examineeTypeID)
        {
            try
            {
                // Same result shape as the other overload, narrowed to one SourceType. It also
                // leaves out every item whose ParentID equals '001'.
                string strSql = "SELECT a.*,b.Name as ScoreManName,c.Name as DutyName,HaveScoreRight=dbo.fn_GetScoreRight(@employeeTypeID,a.ID,@examineeTypeID,@KpiTabTypeID) FROM CRM_KpiTableItem a left join CRM_Employee b on b.TypeID=a.ScoreMan left join CRM_DutyTable c on c.TypeID=a.Duty WHERE a.KpiTabTypeID = @KpiTabTypeID AND a.SourceType=@SourceType And a.ParentID<>'001'";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID.ReplaceSqlInjectChar());
                    // The enum is sent as its integer, so it matches only items whose SourceType
                    // was stored with the same number by InsertTaskAssessKPI.
                    this.DbInstance.AddInParameter(dbCommand, "@SourceType", DbType.Int32, (int)scouceType);
                    this.DbInstance.AddInParameter(dbCommand, "@employeeTypeID", DbType.String, employeeTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "@examineeTypeID", DbType.String, examineeTypeID);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 删除KPI项
        /// </summary>
        /// <param name="kpiTabTypeID"></param>
        public void DeleteSchemeKPI(string kpiTabTypeID)
        {
            try
            {
                // Deletes a scheme's items, examinees and scorer entries in one batch but keeps
                // its CRM_KpiTable header row. The same id can then be filled again through
                // InsertTaskAssessKPI, InsertExamine and InsertAssess. An id with no child rows
                // deletes nothing and raises no error.
                string strSql = @"
                    DELETE FROM CRM_KpiTableItem WHERE KpiTabTypeID = @KpiTabTypeID;
                    DELETE FROM CRM_KpiTableCoExaminee WHERE CoKpiTabTypeID = @KpiTabTypeID;
                    DELETE FROM CRM_KpiTableCoScoreMan WHERE CoKpiTableID = @KpiTabTypeID;
                ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 查询考评人信息
        /// </summary>
        /// <param name="kpiTabTypeID"></param>
        /// <returns></returns>
        public DataTable SelectAssess(string kpiTabTypeID)
        {
            try
            {
                // This returns the scorer entries themselves, not the people behind them. Each row
                // carries the stored employee, duty or department id, its name and a literal
                // RangeType, matching the TypeID and RangeType that InsertAssess writes. The INNER
                // JOINs drop any entry whose employee, duty or department row no longer exists.
                string strSql = @"
		                SELECT 
			                a.CoScoreMan AS TypeID,
			                b.Name,
                            RangeType=0
		                FROM CRM_KpiTableCoScoreMan a
		                INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.CoScoreMan
		                WHERE a.CoKpiTableID=@KpiTabTypeID AND a.RangeType=0
		                UNION ALL
		                SELECT
			                b.TypeID,
			                b.Name,
                            RangeType=1
		                FROM CRM_KpiTableCoScoreMan a
		                INNER JOIN dbo.CRM_DutyTable b ON b.TypeID=a.CoScoreMan
		                WHERE a.CoKpiTableID=@KpiTabTypeID AND a.RangeType=1
		                UNION ALL
		                SELECT
			                b.TypeID,
			                b.Name,
                            RangeType=2
		                FROM CRM_KpiTableCoScoreMan a
		                INNER JOIN dbo.CRM_Department b ON b.TypeID=a.CoScoreMan
		                WHERE a.CoKpiTableID=@KpiTabTypeID AND a.RangeType=2
                    ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The scheme id is bound once and referenced by all three branches of the
                    // union.
                    this.DbInstance.AddInParameter(dbCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);

                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }



        /// <summary>
        /// 是否是考评人
        /// </summary>
        public bool IsScorer(string kpiTabTypeID, string scorerTypeID, string examineeTypeID)
        {
            try
            {
                // The stored procedure decides whether the scorer may score the examinee under the
                // scheme. This method only returns its single boolean output.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_CheckKPIScorer"))
                {
                    DbInstance.AddInParameter(dbCommand, "kpiTypeID", DbType.String, kpiTabTypeID);
                    DbInstance.AddInParameter(dbCommand, "scorerTypeID", DbType.String, scorerTypeID);
                    DbInstance.AddInParameter(dbCommand, "examineeTypeID", DbType.String, examineeTypeID);
                    DbInstance.AddOutParameter(dbCommand, "isScorer", DbType.Boolean, 1);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // The output is unboxed straight to bool. If the procedure leaves it NULL, the
                    // cast throws, the generic catch logs it, and it surfaces as a
                    // ProgramException.
                    return (bool)DbInstance.GetParameterValue(dbCommand, "isScorer");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 修改方案时，查询已有的被考核人
        /// </summary>
        public DataTable SelectExaminee(string kpiTabTypeID)
        {
            try
            {
                // Built like SelectAssess but over CRM_KpiTableCoExaminee. Rows come back in the
                // TypeID and RangeType shape that InsertExamine writes, with names resolved per
                // range type. Entries whose target row is gone are dropped by the INNER JOINs.
                string strSql = @"
		                SELECT 
			                a.CoExamineeID AS TypeID,
			                b.Name,
                            RangeType=0
		                FROM CRM_KpiTableCoExaminee a
		                INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.CoExamineeID
		                WHERE a.CoKpiTabTypeID=@KpiTabTypeID AND a.RangeType=0
		                UNION ALL
		                SELECT
			                b.TypeID,
			                b.Name,
                            RangeType=1
		                FROM CRM_KpiTableCoExaminee a
		                INNER JOIN dbo.CRM_DutyTable b ON b.TypeID=a.CoExamineeID
		                WHERE a.CoKpiTabTypeID=@KpiTabTypeID AND a.RangeType=1
		                UNION ALL
		                SELECT
			                b.TypeID,
			                b.Name,
                            RangeType=2
		                FROM CRM_KpiTableCoExaminee a
		                INNER JOIN dbo.CRM_Department b ON b.TypeID=a.CoExamineeID
		                WHERE a.CoKpiTabTypeID=@KpiTabTypeID AND a.RangeType=2
                    ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // The scheme id is bound as given, with no ReplaceSqlInjectChar step.
                    DbInstance.AddInParameter(dbCommand, "@KpiTabTypeID", DbType.String, kpiTabTypeID);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Runs the same employee expansion as SelectKPIScorer, with its three RangeType branches,
        /// over the scorer entries of every scheme at once, since there is no scheme filter.
        /// DISTINCT returns each employee once, however many schemes or entries reach them.
        /// </summary>
        public DataTable SelectJoinExamineeEmployee()
        {
            try
            {
                string strSql = @"
	                    SELECT DISTINCT TypeID,Name FROM
	                    (
		                    SELECT 
			                    a.CoScoreMan AS TypeID,
			                    b.Name
		                    FROM CRM_KpiTableCoScoreMan a
		                    INNER JOIN dbo.CRM_Employee b ON b.TypeID=a.CoScoreMan
		                    WHERE a.RangeType=0
		                    UNION ALL
		                    SELECT
			                    c.TypeID,
			                    c.Name
		                    FROM CRM_KpiTableCoScoreMan a
		                    INNER JOIN CRM_DutyCoEmployee b ON b.DutyTypeID=a.CoScoreMan
		                    INNER JOIN dbo.CRM_Employee c ON c.TypeID=b.CoEmployeeTypeID
		                    WHERE a.RangeType=1
		                    UNION ALL
		                    SELECT
			                    b.TypeID,
			                    b.Name
		                    FROM CRM_KpiTableCoScoreMan a
		                    INNER JOIN dbo.CRM_Employee b ON b.Department=a.CoScoreMan OR b.Department2=a.CoScoreMan OR b.Department3=a.CoScoreMan
		                    WHERE a.RangeType=2
	                    ) a
                    ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    // No parameters are bound, because the query has no placeholders.
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    return dt;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

		public void DeleteScheme(string typeId)
		{
			try
			{
				// Sets IsDelete to 1 on the header row and removes no rows. The scheme's items,
				// scorers and examinees stay in their tables, and the lines starting with -- are
				// SQL comments that never run.
				string strSql = @"
                        --DELETE FROM CRM_KpiTableCoScoreMan WHERE CoKpiTableID=@TypeID;
                        --DELETE FROM CRM_KpiTableCoExaminee WHERE CoKpiTabTypeID=@TypeID;
                        --DELETE FROM CRM_KpiTableItem WHERE KpiTabTypeID=@TypeID;
                        update CRM_KPITable set IsDelete=1 WHERE TypeID=@TypeID;
                    ";
				using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
				{
					// The id goes through ReplaceSqlInjectChar, so an id that helper alters would
					// update no row. A missing id likewise updates nothing and raises no error.
					this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId.ReplaceSqlInjectChar());
					this.DbInstance.ExecuteNonQuery(dbCommand);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
				throw new ProgramException(e.Message);
			}
			catch (Exception e)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
				throw new ProgramException(e.Message);
			}
		}

        public int SelectFormId(string usertypeid, KPISchemeSourceType sourcetype, TaskMemberType membertype)
        {
            try
            {
                // Looks for a form linked to any scheme whose examinee entries contain this exact
                // id. Entries stored as a duty or department id match only if that id is the one
                // passed in. TOP 1 has no ORDER BY, so when several forms match, which one is
                // returned is not fixed.
                string strSql = @"
                                SELECT TOP 1
                                        a.FormID
                                FROM    dbo.CRM_KpiCoForm AS a
                                        INNER JOIN dbo.CRM_KpiTableCoExaminee AS b ON a.KpiTabTypeID = b.CoKpiTabTypeID
                                WHERE   b.CoExamineeID = @CoExamineeID
                                        AND a.SourceType = @SourceType
                                        AND a.UseType = @UseType
                                ";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(strSql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "CoExamineeID", DbType.String, usertypeid);
                    // Both values are passed as enum objects; the provider converts them to the
                    // declared DbTypes when the command runs.
                    this.DbInstance.AddInParameter(dbCommand, "SourceType", DbType.Int32, sourcetype);
                    this.DbInstance.AddInParameter(dbCommand, "UseType", DbType.String, membertype);
                    DataTable dt = this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // A result of 0 means no form was found, so callers must treat 0 as "none"
                    // rather than as a form id.
                    return dt.Rows.Count > 0 ? Convert.ToInt32(dt.Rows[0]["FormID"]) : 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
	}
}
