/*
 * Runs the interunit analysis queries. Each public method turns a filter object and paging
 * arguments into named parameters on a stored procedure, fills a DataSet through the inherited
 * DbInstance and returns the first table. The two update and delete methods build SQL text
 * instead. Paged methods add an Int32 output parameter and, after the rows are read, copy the
 * total row count into either the filter's TotalCount or an out argument. Two methods build extra
 * " AND ..." condition text from user-chosen fields, gated by IsColumnName and
 * IsComparisonOperator; a third gets that text from the filter's BuildAdvancedString. Every method
 * lets CrmCustomException through unchanged and logs any other failure before rethrowing it as
 * ProgramException with the original message and code -1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Business.InterunitManage
{
	/// <summary>
	/// 互联单位分析数据库操作类
	/// </summary>
	public class InterunitAnalyzeManageDAL : CrmDalBase
	{
		#region 互联单位结构分析

		/// <summary>
		/// 互联单位结构分析
		/// </summary>
		/// <param name="filter">过滤条件</param>
		/// <returns></returns>
		public DataTable SelectDataList(InterunitStructureSearchFilter filter)
		{
			// Structure report: thirteen filter values go to the procedure unchanged and the first
			// result table is returned as is. No output parameter is added and no count is read
			// back, so this method does no paging of its own; whatever rows the procedure selects
			// come back in one table.
			try
			{
				string spName = "spCRM_InterunitComposeReport2_2";

				// The using block disposes the command once the DataSet is filled. A filled
				// DataSet is disconnected from its command, so returning one of its tables after
				// disposal is fine.
				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					// Names here have no "@" prefix, unlike most later methods. ReversionDataList
					// adds its output parameter as "TotalCount" and reads it back as
					// "@TotalCount", so this class relies on DbInstance treating both spellings as
					// the same parameter.
					this.DbInstance.AddInParameter(cmd, "chvStyle", DbType.String, filter.StyleTypeId);
					this.DbInstance.AddInParameter(cmd, "chvTemplet", DbType.String, filter.TempletId);
					// The creation-date bounds are bound exactly as the filter holds them. Unlike
					// the fee and schedule analyses, nothing here moves them to the start or end
					// of a day.
					this.DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
					this.DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
					this.DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "chvCreatorTypeId", DbType.String, filter.CreatorTypeID);
					this.DbInstance.AddInParameter(cmd, "ManagerTypeID", DbType.String, filter.ManagerTypeID);
					this.DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
					// Two separate filter properties feed the procedure: StyleTypeId goes to
					// chvStyle above, and StyleType goes to AnalyzeFieldName here. Keep them
					// distinct when editing.
					this.DbInstance.AddInParameter(cmd, "AnalyzeFieldName", DbType.String, filter.StyleType);
					this.DbInstance.AddInParameter(cmd, "typeValue", DbType.String, filter.StyleValue);
					this.DbInstance.AddInParameter(cmd, "level", DbType.Int32, filter.Level);
                    // otherTableId and otherTableValue come from the filter's lower-case tabID and
                    // tabValue members and are sent as Int32 and string respectively.
                    this.DbInstance.AddInParameter(cmd, "otherTableId", DbType.Int32, filter.tabID);
                    this.DbInstance.AddInParameter(cmd, "otherTableValue", DbType.String, filter.tabValue);

					// Only the first table of the result set is returned; any further tables the
					// procedure produces are dropped. If the procedure returns no table at all,
					// Tables[0] throws and the general handler below wraps the error.
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}

			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				// The log entry is the localized data-access message, a CR/LF, then the
				// exception's full ToString text, including type, message and stack.
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				// Only ex.Message is carried into the new exception, and the exception object
				// itself is not handed to ProgramException. The stack trace therefore survives
				// only in the log line written just above.
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				// This catches everything the earlier clauses did not. For example, a null filter
				// makes the first parameter line throw NullReferenceException, and it ends up
				// here: logged with the unknown-error prefix and rethrown as ProgramException.
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 互联单位构成比例分析反导
		/// <summary>
		/// 互联单位结构分析
		/// </summary>
		/// <param name="filter">过滤条件</param>
		/// <returns></returns>
		public DataTable ReversionDataList(InterunitStructureSearchFilter filter)
		{
			// Drill-down for the composition report. It takes the same thirteen inputs as
			// SelectDataList plus ConstituentTypeID and paging values from the filter. It returns
			// one page of rows and stores the total row count back into filter.TotalCount, so
			// callers read the count from the same filter object after the call.
			try
			{
				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitComposeReportReversion"))
				{
					this.DbInstance.AddInParameter(cmd, "chvStyle", DbType.String, filter.StyleTypeId);
					this.DbInstance.AddInParameter(cmd, "chvTemplet", DbType.String, filter.TempletId);
					this.DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
					this.DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
					this.DbInstance.AddInParameter(cmd, "chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "chvCreatorTypeId", DbType.String, filter.CreatorTypeID);
					this.DbInstance.AddInParameter(cmd, "ManagerTypeID", DbType.String, filter.ManagerTypeID);
					this.DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, filter.CurrUserTypeID);
					this.DbInstance.AddInParameter(cmd, "AnalyzeFieldName", DbType.String, filter.StyleType);
					this.DbInstance.AddInParameter(cmd, "typeValue", DbType.String, filter.StyleValue);
					this.DbInstance.AddInParameter(cmd, "level", DbType.Int32, filter.Level);
                    this.DbInstance.AddInParameter(cmd, "otherTableId", DbType.Int32, filter.tabID);
                    this.DbInstance.AddInParameter(cmd, "otherTableValue", DbType.String, filter.tabValue);
					// ConstituentTypeID picks which constituent of the composition the rows are
					// drilled into. It is the only selection input this method adds to the
					// SelectDataList set; the rest are paging values.
					this.DbInstance.AddInParameter(cmd, "ConstituentTypeID", DbType.String, filter.ConstituentTypeID);
					this.DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
					this.DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
					// The size 4 is the byte width of an Int32. The value exists only after
					// execution.
					this.DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 4);
					// The rows are fully read into the DataSet before the output parameter is
					// touched. Output values are only filled in once the result set has been
					// consumed, so this ordering is required.
					DataTable result = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// Convert.ToInt32 accepts any numeric type the provider hands back. If the
					// procedure never assigns the output, the value is DBNull, Convert.ToInt32
					// throws InvalidCastException, and the caller sees a ProgramException instead
					// of a count.
					filter.TotalCount = Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@TotalCount"));
					return result;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 未联系过的联络人分析

		/// <summary>
		/// 查询来电管理列表
		/// </summary>
		/// <param name="usertypeid">操作员</param>
		/// <param name="filter">查询参数</param>
		/// <param name="rowCount">总记录数</param>
		/// <returns>来电管理列表信息列表</returns>
		public DataTable SelectCallerList(string usertypeid, InterunitCallerFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Caller lookup, paged by the explicit pageIndex and pageSize arguments rather than by
			// filter fields. The total comes back through the out argument; the filter object is
			// left unchanged.
			try
			{
				string spName = "spCRM_SearchTel_2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					// A null, empty or whitespace-only phone becomes an empty string. Any other
					// value is passed through ReplaceSqlInjectChar before binding; for example "
					// " is sent as "".
					this.DbInstance.AddInParameter(cmd, "@chvTelNum", DbType.String, string.IsNullOrWhiteSpace(filter.Telphone) ?
						string.Empty : filter.Telphone.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.CallMinTime);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.CallMaxTime);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.Receiver);
					// The operator id given by the caller is bound separately from
					// filter.Receiver, so the procedure receives both who answered the call and
					// who is running the query.
					this.DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, usertypeid);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					// Output parameter for the total row count; it is read after execution, as in
					// ReversionDataList.
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The (int) cast is an unboxing conversion, so it works only when the provider
					// returns a boxed Int32; DBNull or another numeric type throws
					// InvalidCastException, which is wrapped below. The out argument only needs
					// assigning on a normal return, so the exception paths leave it unset.
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

		/// <summary>
		/// 查询已经关联的来电管理信息
		/// </summary>
		/// <param name="usertypeid">操作员</param>
		/// <param name="interunitid">互联单位编号</param>
		/// <returns></returns>
		public DataTable SelectCoCallerList(string usertypeid, string interunitid,InterunitCallerFilter filter)
		{
			// Lists the call-log entries linked to one interunit. Missing date bounds are filled
			// in on the caller's filter object itself, so after the call that filter shows the
			// defaults. The total is written to filter.TotalCount.
			try
			{
				// With no upper bound, the current moment is used.
				if (!filter.CallMaxTime.HasValue)
				{
					filter.CallMaxTime = DateTime.Now;
				}
				// With no lower bound, the start is ten years before now, not ten years before a
				// supplied upper bound. For example, if only CallMaxTime is set, the window runs
				// from ten years before the current moment up to that value.
				if (!filter.CallMinTime.HasValue)
				{
					filter.CallMinTime =DateTime.Now.AddYears(-10);
				}
				string spName = "spCRM_CallLogList_2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					// Unlike SelectCallerList, the phone text is bound as the filter holds it,
					// null included, with no blank check or ReplaceSqlInjectChar call.
					this.DbInstance.AddInParameter(cmd, "chvTelNum", DbType.String, filter.Telphone);
					this.DbInstance.AddInParameter(cmd, "dtmDateLowerLimit", DbType.DateTime, filter.CallMinTime);
					this.DbInstance.AddInParameter(cmd, "dtmDateUpperLimit", DbType.DateTime, filter.CallMaxTime);
					this.DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, filter.Receiver);
					this.DbInstance.AddInParameter(cmd, "EmployeeId", DbType.String, usertypeid);
					// The interunit id limits the rows to logs linked to that unit. Paging here
					// comes from the filter's PageIndex and PageSize, not from method arguments.
					this.DbInstance.AddInParameter(cmd, "InterunitID", DbType.String, interunitid);
					this.DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
					this.DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
					this.DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 0);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The total is stored on the filter rather than returned through an out
					// argument, which matches ReversionDataList's convention.
					filter.TotalCount =  Convert.ToInt32(this.DbInstance.GetParameterValue(cmd, "@TotalCount"));
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

		/// <summary>
		/// 查询未关联的来电管理信息
		/// </summary>
		/// <param name="usertypeid">操作员</param>
		/// <param name="filter">查询参数</param>
		/// <param name="rowCount">总记录数</param>
		/// <returns>来电管理列表信息列表</returns>
		public DataTable SelectNoCoCallerList(string usertypeid, InterunitCallerFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Lists call-log entries not linked to any interunit. The shape matches
			// SelectCallerList: explicit paging arguments and an out count. The only difference is
			// the procedure and that the phone goes in unchanged.
			try
			{
				string spName = "spCRM_CallLogList2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvTelNum", DbType.String, filter.Telphone);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.CallMinTime);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.CallMaxTime);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.Receiver);
					this.DbInstance.AddInParameter(cmd, "@EmployeeId", DbType.String, usertypeid);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The count is read with the same unboxing cast as in SelectCallerList, so a
					// non-Int32 or DBNull output surfaces as ProgramException.
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

		/// <summary>
		///  删除来电管理信息列表
		/// </summary>
		/// <param name="logIds">来电管理编号列表</param>
		public void DeleteCallLogList(List<string> logIds)
		{
			// Deletes call-log rows by id with a text statement. Entries that do not parse as int
			// are dropped silently, so the statement text contains only integer literals. For
			// example, {"5", "x", "12"} yields "DELETE CRM_InterunitTelLog WHERE Id IN(5,12)".
			try
			{
				List<int> idList = new List<int>();
				// The same variable receives every TryParse result. On a failed parse TryParse
				// sets it to 0, but that value is never added because the Add only runs when
				// parsing succeeds.
				int id = 0;
				// A null or empty list skips the loop, and so does a list with no numeric entry.
				// The statement then ends in "IN()", which the database does not accept, so
				// execution fails and the error reaches the caller as ProgramException.
				if (logIds != null && logIds.Count > 0)
				{
					foreach (var item in logIds)
					{
						if (int.TryParse(item, out id))
						{
							idList.Add(id);
						}
					}
				}
				string sqlStr = string.Format("DELETE CRM_InterunitTelLog WHERE Id IN({0})", string.Join(",", idList));
				// The number of affected rows that ExecuteNonQuery returns is discarded, so ids
				// that match no row produce no signal.
				this.DbInstance.ExecuteNonQuery(CommandType.Text, sqlStr);
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

		/// <summary>
		///  修改来电管理的相关互联单位
		/// </summary>
		/// <param name="interunitid">互连单位编号</param>
		/// <param name="logIds">来电管理编号列表</param>
		public void UpdateCallogCoInterunit(string interunitid, int[] logIds)
		{
			// Links the given call-log rows to one interunit. The interunit id is bound as a
			// parameter, while the log ids are joined into the statement text; because they are
			// ints, only digits, minus signs and commas can appear there. For example, [3, 7]
			// yields "WHERE Id IN(3,7)".
			try
			{
				// A null array makes string.Join throw ArgumentNullException, which is wrapped as
				// ProgramException. An empty array leaves "IN()" in the text, and execution fails
				// the same way as in DeleteCallLogList.
				string sqlStr = string.Format("UPDATE CRM_InterunitTelLog SET InterunitTypeID=@InterunitTypeID WHERE Id IN({0})", string.Join(",", logIds));
				using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sqlStr))
				{
					// The name is given without "@" although the SQL text refers to
					// @InterunitTypeID; the binding relies on DbInstance mapping the two forms to
					// the same name.
					this.DbInstance.AddInParameter(cmd, "InterunitTypeID", DbType.String, interunitid);
					this.DbInstance.ExecuteNonQuery(cmd);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 单位信息有变动分析

		/// <summary>
		/// 查询互联单位列表
		/// </summary>
		/// <param name="usertypeid">操作员 </param>
		/// <param name="filter">查询参数 </param>
		/// <returns>互联单位列表信息列表 </returns>
		public DataTable SelectHasChangeLogInterunitList(string usertypeid, InterunitSearchFilter filter)
		{
			// Paged list of interunits for the change-log report. Each accepted advanced condition
			// is written to querySQL as its own line starting with " AND ", and the collected text
			// is passed as @chvCustormCondition for the procedure to append. Blank keywords are
			// replaced with an empty string on the filter itself, and the row count is stored in
			// filter.TotalCount.
			try
			{
				// The StringWriter gathers the condition lines. Nothing in this method disposes
				// it, so it simply goes out of scope when the method returns.
				StringWriter querySQL = new StringWriter();
				if (string.IsNullOrWhiteSpace(filter.Keywords))
				{
					filter.Keywords = string.Empty;
				}
				#region 过滤查询参数
				// A null condition list skips this whole block, leaving querySQL empty and sending
				// an empty custom condition.
				if (filter.AdvancedConditionList != null)
				{
					foreach (AdvancedQueryConditionInfo item in filter.AdvancedConditionList)
					{
						// A field name containing anything other than letters, digits or
						// underscores is skipped entirely. For example, "Name;x" or "a.Name" is
						// skipped, so the default case below only ever interpolates names of that
						// restricted form.
						if (!IsColumnName(item.FieldName))
						{
							continue;
						}
						string condition = string.Empty;
						// The "in" test is case-insensitive. The value is split on commas and each
						// piece is escaped and single-quoted, so "1,2" becomes "IN ('1','2')".
						// Pieces are not trimmed, so "1, 2" yields '1',' 2'. A null Value throws
						// NullReferenceException here.
						if (item.Condition.ToLower() == "in")
						{
							List<string> inlist = item.Value.Split(',').Select(str => "'" + str.ReplaceSqlInjectChar() + "'").ToList();
							condition = string.Format("IN ({0})", string.Join(",", inlist));

						}
						else
						{
							// Any other operator must appear in ComparisonOperators after trimming
							// and lower-casing, or the condition is dropped. The operator text
							// written into the condition is the original item.Condition, with its
							// own case and spacing.
							if (!IsComparisonOperator(item.Condition))
							{
								continue;
							}
							// The value is always quoted as a string literal. For example,
							// Condition ">=" with Value "5" gives ">= '5' ".
							condition = string.Format("{0} '{1}' ", item.Condition, StringExt.ReplaceSqlInjectChar(item.Value));
						}

						// The match is case-sensitive. Display names for the classification and
						// style columns map to their id columns on alias a; every other accepted
						// name is used verbatim as a column of a.
						switch (item.FieldName)
						{
							case "Classification1Name":
								querySQL.WriteLine(string.Format(" AND a.c1TypeID {0}", condition));
								break;
							case "Classification2Name":
								querySQL.WriteLine(string.Format(" AND a.c2TypeID {0}", condition));
								break;
							case "Classification3Name":
								querySQL.WriteLine(string.Format(" AND a.c3TypeID {0}", condition));
								break;
							case "Classification4Name":
								querySQL.WriteLine(string.Format(" AND a.c4TypeID {0}", condition));
								break;
							case "Classification6Name":
								querySQL.WriteLine(string.Format(" AND a.c6TypeID {0}", condition));
								break;
							case "Classification7Name":
								querySQL.WriteLine(string.Format(" AND a.c7TypeID {0}", condition));
								break;
							case "Classification8Name":
								querySQL.WriteLine(string.Format(" AND a.c8TypeID {0}", condition));
								break;
							case "StyleName":
								querySQL.WriteLine(string.Format(" AND a.Style {0}", condition));
								break;
							default:
								// Fallback. The field name itself becomes the column, so a name
								// such as Classification5Name is sent as "a.Classification5Name".
								querySQL.WriteLine(string.Format(" AND a.{0} {1}", item.FieldName, condition));
								break;
						}

					}

				}
				#endregion

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitListForReport"))
				{
					// Keywords was already set to an empty string above when blank, so the
					// ternary's empty branch only restates that; a non-blank value is escaped
					// before binding.
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ?
						string.Empty : filter.Keywords.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerModify", DbType.DateTime, filter.StartModifyDate);
					// Parameters are matched by name against the procedure, so the spelling here
					// has to stay in step with the procedure's own declaration.
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperrModify", DbType.DateTime, filter.EndModifyDate);
					this.DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
					this.DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
					this.DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
					this.DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
					// These two are fixed here: an empty class value and -1 for the signed flag.
					// The second list method sends KeywordsColumnName in place of the empty
					// string.
					this.DbInstance.AddInParameter(cmd, "@intClass", DbType.String, string.Empty);
					this.DbInstance.AddInParameter(cmd, "@intIsSigned", DbType.Int32, -1);
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
					// The flag goes through Convert.ToInt32 and then ToString, so it reaches the
					// procedure as a numeric string; for example, true becomes "1".
					this.DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, Convert.ToInt32(filter.IsDeleted).ToString());
					this.DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, filter.Classification6);
					this.DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, filter.Classification7);
					this.DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, filter.Classification8);
					// All accepted condition lines travel as one string. An empty string means no
					// extra condition.
					this.DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, querySQL.ToString());
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
					this.DbInstance.AddInParameter(cmd, "@sortColumn", DbType.String, filter.SortColumn);
					this.DbInstance.AddInParameter(cmd, "@sortOrder", DbType.String, filter.SortOrder);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The total is stored on the filter using the same unboxing cast as the other
					// direct reads.
					filter.TotalCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// 查询互联单位列表(使用关联表中的自定义查询)
		/// </summary>
		/// <param name="usertypeid">操作员 </param>
		/// <param name="filter">查询参数 </param>
		/// <returns>互联单位列表信息列表 </returns>
		public DataTable SelectHasChangeLogInterunitList2(string usertypeid, InterunitSearchFilter filter)
		{
			// Variant of the change-log interunit list. The filter builds its own advanced text
			// through BuildAdvancedString instead of the column checks used above. The procedure
			// also receives ManagerTypeID, the contact and change task flags, four region levels
			// and KeywordsColumnName.
			try
			{
				if (string.IsNullOrWhiteSpace(filter.Keywords))
				{
					filter.Keywords = string.Empty;
				}
				// Element 0 is sent as the custom condition and element 1 as the dynamic-field
				// condition. An array with fewer than two elements makes the indexing below throw
				// IndexOutOfRangeException, which surfaces as ProgramException.
				string[] customFilter = filter.BuildAdvancedString();
			

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_InterunitListForReport_2"))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ?
						string.Empty : filter.Keywords.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.StyleTypeId);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.StartCreateDate);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndCreateDate);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerModify", DbType.DateTime, filter.StartModifyDate);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperrModify", DbType.DateTime, filter.EndModifyDate);
					this.DbInstance.AddInParameter(cmd, "@intClassification1", DbType.String, filter.Classification1);
					this.DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
					this.DbInstance.AddInParameter(cmd, "@intClassification3", DbType.String, filter.Classification3);
					this.DbInstance.AddInParameter(cmd, "@intClassification4", DbType.String, filter.Classification4);
					// Here @intClass carries the column the keywords should be matched against,
					// instead of the fixed empty string used by the first list method.
					this.DbInstance.AddInParameter(cmd, "@intClass", DbType.String, filter.KeywordsColumnName);
					this.DbInstance.AddInParameter(cmd, "@intIsSigned", DbType.Int32, -1);
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
					// Adds a manager filter that the first list method does not send.
					this.DbInstance.AddInParameter(cmd, "@ManagerTypeID", DbType.String, filter.ManagerTypeID);
					this.DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, Convert.ToInt32(filter.IsDeleted).ToString());
					this.DbInstance.AddInParameter(cmd, "@strClassification6", DbType.String, filter.Classification6);
					this.DbInstance.AddInParameter(cmd, "@strClassification7", DbType.String, filter.Classification7);
					this.DbInstance.AddInParameter(cmd, "@strClassification8", DbType.String, filter.Classification8);
					this.DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, customFilter[0]);
					this.DbInstance.AddInParameter(cmd, "@DynamicFields", DbType.String, customFilter[1]);
					//特殊互联单位任务的多选查询
					//新建任务的查询条件
					this.DbInstance.AddInParameter(cmd, "@nocontact", DbType.Int32, filter.nocontact);
					this.DbInstance.AddInParameter(cmd, "@contact", DbType.Int32, filter.contact);
					//变化查询任务的查询条件
					this.DbInstance.AddInParameter(cmd, "@nochange", DbType.Int32, filter.nochange);
					this.DbInstance.AddInParameter(cmd, "@change", DbType.Int32, filter.change);
					//地区
					this.DbInstance.AddInParameter(cmd, "@Region1", DbType.String, filter.Region1);
					this.DbInstance.AddInParameter(cmd, "@Region2", DbType.String, filter.Region2);
					this.DbInstance.AddInParameter(cmd, "@Region3", DbType.String, filter.Region3);
					this.DbInstance.AddInParameter(cmd, "@Region4", DbType.String, filter.Region4);
					
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, filter.PageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
					this.DbInstance.AddInParameter(cmd, "@sortColumn", DbType.String, filter.SortColumn);
					this.DbInstance.AddInParameter(cmd, "@sortOrder", DbType.String, filter.SortOrder);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The row count is stored on the filter, so callers page through this list the
					// same way as the first variant.
					filter.TotalCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// 查询互联单位变化日志
		/// </summary>
		/// <param name="usertypeid">操作员</param>
		/// <param name="interunitTypeId">互联单位ID</param>
		/// <param name="startChangeDate">查询变更开始时间</param>
		/// <param name="endChangeDate">查询变更结束时间</param>
		/// <returns>互联单位变化日志列表</returns>
		public DataTable SelectInterunitChangeDetail(string usertypeid, string interunitTypeId, DateTime? startChangeDate, DateTime? endChangeDate)
		{
			// Returns the change log of one interunit within a date window. Missing ends are
			// filled so that the window spans ten years. The date arguments are nullable values
			// passed by value, so the caller's variables are not changed, unlike the filter
			// defaults in SelectCoCallerList.
			try
			{
				// Both ends missing: the window runs from ten years before now to now.
				if (!startChangeDate.HasValue && !endChangeDate.HasValue)
				{
					startChangeDate = DateTime.Now.AddYears(-10);
					endChangeDate = DateTime.Now;
				}
				else if (!startChangeDate.HasValue)
				{
					startChangeDate = endChangeDate.Value.AddYears(-10);
				}
				else if (!endChangeDate.HasValue)
				{
					endChangeDate = startChangeDate.Value.AddYears(10);
				}
				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand("spCRM_SearchModifyForInitunit"))
				{
					this.DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, usertypeid);
					// The procedure's parameter names spell the unit as "Initunit", while this
					// class uses "Interunit"; names must match the procedure exactly.
					this.DbInstance.AddInParameter(cmd, "@InitunitTypeID", DbType.String, interunitTypeId);
					this.DbInstance.AddInParameter(cmd, "@ModifyStarDate", DbType.DateTime, startChangeDate);
					this.DbInstance.AddInParameter(cmd, "@ModifyStarEnd", DbType.DateTime, endChangeDate);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 销售任务分析
		/// <summary>
		/// 查询销售任务分析数据
		/// </summary>
		/// <param name="usertypeid"></param>
		/// <param name="filter"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="sortStr"></param>
		/// <param name="returnAll"></param>
		/// <returns></returns>
		public DataTable SelectCoSaleTaskAnalyzeData(string usertypeid, InterCoSaleTaskAnalyzeFilter filter, int pageIndex, int pageSize, string sortStr, int returnAll)
		{
			// Sales-task analysis with three condition channels. Plain fields go into writer as "
			// AND a.Field ..." lines. Fields flagged IsDynamic go into dynamicfield. Fields whose
			// names start with commodity_ are joined into sCommodityWhere, which is wrapped at the
			// end into one subquery on a.typeid. No output count is read, so the caller gets only
			// the returned table.
			try
			{
				StringWriter writer = new StringWriter();
				StringWriter dynamicfield = new StringWriter();
				if (string.IsNullOrWhiteSpace(filter.Keywords))
				{
					filter.Keywords = string.Empty;
				}
				// Records whether sCommodityWhere already holds a term. The first commodity term
				// is written without a leading AND and every later one with it, so the subquery's
				// WHERE never starts with AND.
				bool classificationexists = false;
				string sCommodityWhere = string.Empty;
				if (filter.CustormCondition != null)
				{
					foreach (var item in filter.CustormCondition)
					{
						// An item is used only when the field name and the operator are non-blank
						// and at least one of Value or MaxValue is non-blank; anything else is
						// skipped without notice.
						if (!string.IsNullOrWhiteSpace(item.FieldName) && !string.IsNullOrWhiteSpace(item.Condition))
						{
							if (!string.IsNullOrWhiteSpace(item.Value) || !string.IsNullOrWhiteSpace(item.MaxValue))
							{
								if (!IsColumnName(item.FieldName))
								{
									continue;
								}
								string condition = string.Empty;
								// Value is trimmed here and written back into the item; MaxValue
								// is left untouched at this point.
								item.Value = item.Value == null ? null : item.Value.Trim();
								if (item.Condition.ToLower() == "in")
								{
									// Same splitting rule as the "in" case in
									// SelectHasChangeLogInterunitList: comma-separated, each piece
									// escaped and single-quoted, pieces not trimmed.
									List<string> inlist = item.Value.Split(',').Select(str => "'" + str.ReplaceSqlInjectChar() + "'").ToList();
									condition = string.Format("IN ({0})", string.Join(",", inlist));
								}
								else if (item.Condition.ToLower() == "notin")
								{
									// "notin" gives the negated list; for example, "a,b" becomes
									// "NOT IN ('a','b')".
									condition = string.Format("NOT IN ({0})", string.Join(",", item.Value.Split(',').Select(str => "'" + str.ReplaceSqlInjectChar() + "'").ToList()));
								}
								else if (item.Condition.ToLower() == "like")
								{
									// The escaped value is wrapped in % wildcards and single
									// quotes, so it matches anywhere in the column.
									condition = string.Format("LIKE '%{0}%'", string.Join(",", item.Value.ReplaceSqlInjectChar()));
								}
								else if (item.Condition.ToLower() == "between")
								{
									if (item.DataType == FieldAbstractDataType.Number)
									{
										if (!string.IsNullOrWhiteSpace(item.Value) && !string.IsNullOrWhiteSpace(item.MaxValue))
										{
											item.MaxValue = Math.Ceiling(Convert.ToDouble(item.MaxValue)).ToString();
											condition = string.Format("  BETWEEN {0} AND {1}", Convert.ToDouble(item.Value).ToString(), item.MaxValue);
										}
										else if (!string.IsNullOrWhiteSpace(item.Value))
										{
											condition = string.Format("  >= '{0}'", item.Value.ReplaceSqlInjectChar());
										}
										else if (!string.IsNullOrWhiteSpace(item.MaxValue))
										{
											condition = string.Format("  <= {0}", Convert.ToDouble(item.MaxValue).ToString());
										}
									}
									else if (item.DataType == FieldAbstractDataType.DateTime)
									{
										// Date range. A given lower end passes through ToMorning
										// and a given upper end through ToLateNight. Each is
										// formatted with ToCommonFormat and written back into the
										// item, so the item keeps the adjusted text after the
										// call.
										if (!string.IsNullOrWhiteSpace(item.Value))
										{
											item.Value = Convert.ToDateTime(item.Value).ToMorning().ToCommonFormat();
										}
										if (!string.IsNullOrWhiteSpace(item.MaxValue))
										{
											item.MaxValue = Convert.ToDateTime(item.MaxValue).ToLateNight().ToCommonFormat();
										}

										// With both ends present, the lower end is parsed again,
										// passed through ToMorning again and formatted explicitly
										// as yyyy-MM-dd HH:mm:ss; the upper end is used in its
										// ToCommonFormat form. One-sided ranges produce a quoted
										// >= or <= comparison.
										if (!string.IsNullOrWhiteSpace(item.Value) && !string.IsNullOrWhiteSpace(item.MaxValue))
										{
											condition = string.Format(" BETWEEN '{0}' AND '{1}'", Convert.ToDateTime(item.Value).ToMorning().ToString("yyyy-MM-dd HH:mm:ss"), item.MaxValue);
										}
										else if (!string.IsNullOrWhiteSpace(item.Value))
										{
											condition = string.Format("  >= '{0}'", item.Value);
										}
										else if (!string.IsNullOrWhiteSpace(item.MaxValue))
										{
											condition = string.Format("  <= '{0}'", item.MaxValue);
										}
									}

								}

								else
								{
									// Operators other than in, notin, like and between must be on
									// the ComparisonOperators list, as in
									// SelectHasChangeLogInterunitList; otherwise the item is
									// dropped.
									if (!IsComparisonOperator(item.Condition))
									{
										continue;
									}
									condition = string.Format("{0} '{1}' ", item.Condition, StringExt.ReplaceSqlInjectChar(item.Value));
								}
								// Non-dynamic fields are routed by the switch below. Dynamic
								// fields skip it and go straight into the separate dynamic-field
								// text.
								if (!item.IsDynamic)
								{
									// This switch lower-cases the name, so "StyleName" and
									// "stylename" both match here. The switch in
									// SelectHasChangeLogInterunitList is case-sensitive. The
									// default case still writes the name in its original case.
									switch (item.FieldName.ToLower())
									{
										case "stylename":
											writer.WriteLine(string.Format(" AND a.Style {0}", condition));
											break;
										case "classification1name":
											writer.WriteLine(string.Format(" AND a.Classification1 {0}", condition));
											break;
										//下方为一些关键字萧条所对应的查询条件设置，由主键萧条的查询设置不变
										case "commodity_serialnumber":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND bb.SerialNumber {0}", condition);
											}
											else
											{
												sCommodityWhere += string.Format(" bb.SerialNumber {0}" , condition) ;
											}
											classificationexists =true;
											break;
										case "commodity_name":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND bb.Name {0}", condition);
											}
											else
											{
												sCommodityWhere += string.Format(" bb.Name {0}", condition);
											}
											classificationexists = true;
											break;
										case "commodity_qty":
											if (classificationexists)
											{
												sCommodityWhere += string.Format( " AND aa.Qty {0}", condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Qty {0}", condition);
											}
											classificationexists = true;
											break;
										case "commodity_price":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Price {0}", condition);
											}
											else
											{
												sCommodityWhere += string.Format(" aa.Price {0}", condition);
											}
											classificationexists = true;
											break;
										case "commodity_sum":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format( " AND aa.[Sum] {0}", condition);
											}
											else
											{
												sCommodityWhere += string.Format(" aa.[Sum] {0}",  condition) ;
											}
											classificationexists =true;
											break;
										case "commodity_field1":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format(" AND bb.Field1 {0}",  condition);
											}
											else
											{
												sCommodityWhere += string.Format(" bb.Field1 {0}",  condition);
											}
											classificationexists = true;
											break;
										// Commodity classification is matched by the
										// classification's Name through the left-joined cc table,
										// not by an id.
										case "commodity_classification1":
										if (classificationexists)
										{
											sCommodityWhere += string.Format(" AND cc.Name {0}",  condition); 
										}
										else
										{
											sCommodityWhere += string.Format(" cc.Name {0}",  condition);
										}
										classificationexists =true;
											break;
										case "commodity_unit":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND bb.Unit {0}",  condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " bb.Unit {0}",  condition) ;
											}
											classificationexists = true;
											break;
										case "commodity_note":
												if (classificationexists)
												{
													sCommodityWhere += string.Format(" AND aa.Note {0}",  condition) ;
												}
												else
												{
													sCommodityWhere += string.Format(" aa.Note {0}",  condition);
												}
												classificationexists = true;
												break;
										case "commodity_discountprice":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.DiscountPrice {0}",  condition) ;
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.DiscountPrice {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_discount":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Discount {0}",  condition) ;
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Discount {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_discountsum":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.DiscountSum {0}",  condition) ;
											}
											else
											{
												sCommodityWhere += string.Format(" aa.DiscountSum {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_taxrate":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format( " AND aa.TaxRate {0}",  condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.TaxRate {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_taxprice":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format( " AND aa.TaxPrice {0}",  condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.TaxPrice {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_taxsum":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.TaxSum {0}",  condition) ;
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.TaxSum {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_tax":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format( " AND aa.Tax {0}",  condition);
											}
											else
											{
												sCommodityWhere += string.Format(" aa.Tax {0}", condition) ;
											}
											classificationexists = true;
											break;
										case "commodity_num1":
											if (classificationexists)
											{
												sCommodityWhere +=  string.Format(" AND aa.Num1 {0}",  condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Num1 {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_num2":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format(" AND aa.Num2 {0}",  condition) ;
											}
											else
											{
												sCommodityWhere +=  string.Format(" aa.Num2 {0}"  , condition);
											}
											classificationexists = true;
											break;
										case "commodity_num3":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Num3 {0}", condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Num3 {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_date1":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Date1 {0}", condition);
											}
											else
											{
												sCommodityWhere += string.Format(" aa.Date1 {0}", condition);
											}
											classificationexists = true;
											break;
										case "commodity_date2":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Date2 {0}",  condition);
											}
											else
											{
												sCommodityWhere += string.Format(" aa.Date2 {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_text1":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format(" AND aa.Text1 {0}",  condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Text1 {0}",  condition) ;
											}
											classificationexists = true;
											break;
										case "commodity_text2":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Text2 {0}",  condition) ;
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Text2 {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_text3":
											if (classificationexists)
											{
												sCommodityWhere += string.Format(" AND aa.Text3 {0}", condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Text3 {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_text4":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format(" AND aa.Text4 {0}",  condition);
											}
											else
											{
												sCommodityWhere +=string.Format( " aa.Text4 {0}",  condition);
											}
											classificationexists = true;
											break;
										case "commodity_text5":
											if (classificationexists)
											{
												sCommodityWhere +=string.Format(" AND aa.Text5 {0}",  condition);
											}
											else
											{
												sCommodityWhere += string.Format(" aa.Text5 {0}",  condition);
											}
											classificationexists = true;
											break;
										// Any other accepted name becomes a column of alias a, as
										// in the other condition builder.
										default:
											writer.WriteLine(string.Format(" AND a.{0} {1}", item.FieldName, condition));
											break;
									}
								}
								else
								{
									//存储过程中认为什么都不写的话就是一个空查询，也就是不进行任何查询
									dynamicfield.WriteLine(string.Format(" AND a.{0} {1}", item.FieldName, condition));
								}
							}
						}
					}

					// If any commodity term was collected, one line is added that keeps only tasks
					// whose typeid appears as CoSalesTypeID in the commodity join. All commodity
					// terms must hold on the same commodity row, because they share one WHERE.
					if (classificationexists == true)
					{
						writer.WriteLine(string.Format(" AND a.typeid in ( SELECT aa.CoSalesTypeID FROM CRM_SalesCoCommodity aa INNER JOIN dbo.CRM_Commodity bb ON aa.CommodityTypeID = bb.TypeID \r\n" +
	                                                @" LEFT JOIN dbo.CRM_CommodityClassification1 cc ON bb.Classification1 = cc.ID  WHERE {0} ) ", sCommodityWhere));
					}
				}
				// The procedure call happens outside the condition block above. A null
				// CustormCondition therefore still runs the query, with empty condition and
				// dynamic-field strings.
				string spName = "spCRM_SalesTaskCoQuryList_2";
				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.TaskBeginCreateDate);
					this.DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.TaskEndCreateDate);
					this.DbInstance.AddInParameter(cmd, "@dtmStageBegin", DbType.DateTime, filter.StageBeginDate);
					this.DbInstance.AddInParameter(cmd, "@dtmStageEnd", DbType.DateTime, filter.StageEndDate);
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords)?string.Empty:filter.Keywords.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.TaskStyle);
					this.DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.TaskState);
					this.DbInstance.AddInParameter(cmd, "@chvCommodityTypeID", DbType.String, filter.ProductTypeId);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
					this.DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.ExcutorName);
					this.DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.AssistorName);
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.TaskDepartment);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
					this.DbInstance.AddInParameter(cmd, "@IntStartBonus", DbType.Int32, filter.StartBonus);
					this.DbInstance.AddInParameter(cmd, "@IntEndBonus", DbType.Int32, filter.EndBonus);
					this.DbInstance.AddInParameter(cmd, "@szInterunitTypeID", DbType.String, filter.InterunitTypeID);
					this.DbInstance.AddInParameter(cmd, "@szLinkManTypeID", DbType.String, filter.LinkManTypeID);
					// The sort text is forwarded exactly as received; nothing in this method
					// validates it.
					this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, sortStr);
					this.DbInstance.AddInParameter(cmd, "@intInterunitClassification1", DbType.Int32, filter.InterunitClassification1);
					this.DbInstance.AddInParameter(cmd, "@intInterunitClassification2", DbType.Int32, filter.InterunitClassification2);
					this.DbInstance.AddInParameter(cmd, "@intInterunitClassification3", DbType.Int32, filter.InterunitClassification3);
					this.DbInstance.AddInParameter(cmd, "@intInterunitClassification4", DbType.Int32, filter.InterunitClassification4);
					this.DbInstance.AddInParameter(cmd, "@InterunitExpField1", DbType.String, filter.InterunitExpField1);
					this.DbInstance.AddInParameter(cmd, "@InterunitExpField2", DbType.String, filter.InterunitExpField2);
					this.DbInstance.AddInParameter(cmd, "@InterunitExpField3", DbType.String, filter.InterunitExpField3);
					this.DbInstance.AddInParameter(cmd, "@InterunitStyle", DbType.String, filter.InterunitStyle);
					this.DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
					this.DbInstance.AddInParameter(cmd, "@chvCustormCondition", DbType.String, writer.ToString());
					this.DbInstance.AddInParameter(cmd, "@DynamicFields ", DbType.String, dynamicfield.ToString());
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Boolean, filter.HasCoInterunit);
					// returnAll is forwarded as an integer. Together with pageIndex and pageSize,
					// the procedure decides how many rows come back.
					this.DbInstance.AddInParameter(cmd, "@returnAll", DbType.Int32, returnAll);
					return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 交往工作日志分析
		/// <summary>
		/// 查询交往工作日志分析数据
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public DataTable SelectCoActivityAnalyzeData(InterCoActivityAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Activity-log analysis. Non-blank keywords are escaped and written back onto the
			// filter before binding; blank ones are bound as they are, null included. Paging
			// arrives as arguments, and the count is returned through the out argument.
			try
			{
				if (!string.IsNullOrWhiteSpace(filter.ChvKeywords))
				{
					filter.ChvKeywords = filter.ChvKeywords.ReplaceSqlInjectChar();
				}
				string spName = "spCRM_ActivityListCoQuryList_2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.ChvKeywords);
					this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.ChvStyle);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DtmDateLowerLimit);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DtmDateUpperLimit);
					this.DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.IntClassification1);
					this.DbInstance.AddInParameter(cmd, "@intClassification2", DbType.Int32, filter.IntClassification2);
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.ChvDepartment);
					// A nullable status is mapped to its database string by CheckStateTypeDBMap
					// only when set; otherwise null is bound.
					this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.ChvStatus.HasValue ? CheckStateTypeDBMap.ToDBString(filter.ChvStatus.Value) : null);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
					this.DbInstance.AddInParameter(cmd, "@chvCreator", DbType.String, filter.CreatorName);
					this.DbInstance.AddInParameter(cmd, "@chvDelFlag", DbType.String, filter.ChvDelFlag);
					this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.ChvSortField);
					// The page number and page size are sent under this procedure's own names,
					// @intPageNo and @intCount.
					this.DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@chvInterunitTypeID", DbType.String, filter.ChvInterunitTypeID);
					this.DbInstance.AddInParameter(cmd, "@intCount", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					this.DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Int32, filter.IsHasCoInter);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The count is read with the same unboxing cast used elsewhere, so only a
					// boxed Int32 output succeeds.
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 合同分析
		/// <summary>
		/// 合同分析
		/// </summary>
		/// <param name="usertypeid"></param>
		/// <param name="filter"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public DataTable SelectCoContractAnalyzeData(string usertypeid, CoContractAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Contract analysis. Keywords are escaped on the filter as in the activity analysis.
			// The caller's user id is sent as @chvCreatorTypeID, while the filter's CreatorTypeID1
			// goes to a second creator parameter further down.
			try
			{
				if (!string.IsNullOrWhiteSpace(filter.Keywords))
				{
					filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
				}
				string spName = "spCRM_ContractCoQuryList_2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
					this.DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, filter.TypeID);
					this.DbInstance.AddInParameter(cmd, "@chvSubject", DbType.String, filter.Subject);
					this.DbInstance.AddInParameter(cmd, "@intContractClassID", DbType.String, filter.ContractClassID);
					this.DbInstance.AddInParameter(cmd, "@intContractStatus", DbType.Int32, filter.ContractStatus);
					this.DbInstance.AddInParameter(cmd, "@chvcoInterunitTypeID", DbType.String, filter.CointerunitTypeID);
					this.DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, filter.ProductID);
					// Contract amount bounds are sent as Currency; the upper bound comes first in
					// the binding order.
					this.DbInstance.AddInParameter(cmd, "@dblUpperContractMoney", DbType.Currency, filter.UpperContractMoney);
					this.DbInstance.AddInParameter(cmd, "@dblLowerContractMoney ", DbType.Currency, filter.LowerContractMoney);
					this.DbInstance.AddInParameter(cmd, "@chvSignEmpoyeeID ", DbType.String, filter.SignEmpoyeeID);
					this.DbInstance.AddInParameter(cmd, "@dtUpperSignDate", DbType.DateTime, filter.UpperSignDate);
					this.DbInstance.AddInParameter(cmd, "@dtLowerSignDate", DbType.DateTime, filter.LowerSignDate);
					this.DbInstance.AddInParameter(cmd, "@dtUpperNullityDate", DbType.DateTime, filter.UpperNullityDate);
					this.DbInstance.AddInParameter(cmd, "@dtLowerNullityDate", DbType.DateTime, filter.LowerNullityDate);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorTypeID", DbType.String, usertypeid);
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorTypeID1", DbType.String, filter.CreatorTypeID1);
					// The filter's CheckStatus is sent under the procedure's signed-flag name.
					this.DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, filter.CheckStatus);
					this.DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Int32, filter.IsHasInter);
					this.DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 费用分析

		/// <summary>
		/// 费用分析
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public DataTable SelectCoFeeAnalyzeData(CoFeeAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Fee analysis. Keywords are escaped only when non-empty; this check uses
			// IsNullOrEmpty, so whitespace-only text is escaped too. The four date bounds are
			// adjusted on the filter itself, so a second call with the same filter adjusts values
			// that were already adjusted.
			try
			{
				if (!string.IsNullOrEmpty(filter.Keywords))
				{
					filter.Keywords = filter.Keywords.ReplaceSqlInjectChar();
				}

				// Lower bounds pass through ToMorning and upper bounds through ToLateNight, each
				// only when a value is present; missing bounds stay null.
				if (filter.DateLowerLimit.HasValue)
				{
					filter.DateLowerLimit = filter.DateLowerLimit.Value.ToMorning();
				}

				if (filter.DateUpperLimit.HasValue)
				{
					filter.DateUpperLimit = filter.DateUpperLimit.Value.ToLateNight();
				}
				if (filter.RealDateLowerLimit.HasValue)
				{
					filter.RealDateLowerLimit = filter.RealDateLowerLimit.Value.ToMorning();
				}
				if (filter.RealDateUpperLimit.HasValue)
				{
					filter.RealDateUpperLimit = filter.RealDateUpperLimit.Value.ToLateNight();
				}
				string spName = "spCRM_FeeListCoQuryList_2";
				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Keywords);
					// The amount limits are bound as strings, not numeric types, so conversion is
					// left to the provider and the procedure.
					this.DbInstance.AddInParameter(cmd, "@numLowerSum", DbType.String, filter.MinAmount);
					this.DbInstance.AddInParameter(cmd, "@numUpperSum", DbType.String, filter.MaxAmount);
					// Status mapping follows the same rule as the activity analysis: mapped when
					// set, null otherwise.
					this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.String, filter.Status.HasValue ? CheckStateTypeDBMap.ToDBString(filter.Status.Value) : null);
					this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
					// The two classification values use different types: Int32 for the first and
					// String for the second.
					this.DbInstance.AddInParameter(cmd, "@intClassification1", DbType.Int32, filter.Classification1);
					this.DbInstance.AddInParameter(cmd, "@intClassification2", DbType.String, filter.Classification2);
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit ", DbType.DateTime, filter.DateLowerLimit);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit ", DbType.DateTime, filter.DateUpperLimit);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
					this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.SortField);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
					this.DbInstance.AddInParameter(cmd, "@dtmRealDateLowerLimit", DbType.DateTime, filter.RealDateLowerLimit);
					this.DbInstance.AddInParameter(cmd, "@dtmRealDateUpperLimit", DbType.DateTime, filter.RealDateUpperLimit);
					this.DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.InterunitName);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					this.DbInstance.AddInParameter(cmd, "@chvIsCo ", DbType.Int32, filter.IshasCoInter);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}

		#endregion

		#region 价格政策分析
		/// <summary>
		/// 价格政策分类
		/// </summary>
		/// <param name="usertypeid"></param>
		/// <param name="filter"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public DataTable SelectCoPriceAnalyzeData(string usertypeid, CoPriceAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Price-policy analysis, with the same keyword handling as the activity and contract
			// analyses. The caller's user id goes to @chvEmployeeTypeID and the filter's creator
			// id goes to its own parameter.
			try
			{
				if (!string.IsNullOrWhiteSpace(filter.ChvKeywords))
				{
					filter.ChvKeywords = filter.ChvKeywords.ReplaceSqlInjectChar();
				}
				string spName = "spCRM_ProvidePriceCoQuryList_2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.ChvKeywords);
					this.DbInstance.AddInParameter(cmd, "@chvTypeID", DbType.String, filter.ChvTypeID);
					this.DbInstance.AddInParameter(cmd, "@chvProductID", DbType.String, filter.ChvProductID);
					this.DbInstance.AddInParameter(cmd, "@ProductStyle", DbType.String, filter.ProductStyle);
					this.DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DtmDateLowerLimit);
					this.DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DtmDateUpperLimit);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
					this.DbInstance.AddInParameter(cmd, "@intStatus", DbType.Int32, filter.IntStatus);
					this.DbInstance.AddInParameter(cmd, "@chvSortField", DbType.String, filter.ChvSortField);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorTypeId", DbType.String, filter.ChvCreatorTypeID);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					// The signed-state integer from the filter goes to @intisSigned, the same
					// procedure-side name the contract analysis uses.
					this.DbInstance.AddInParameter(cmd, "@intisSigned", DbType.Int32, filter.IntIsSigned);
					this.DbInstance.AddInParameter(cmd, "@chvIsCo ", DbType.Int32, filter.IsHasCoInter);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");
					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 日程日历分析
		/// <summary>
		/// 日程日历分析
		/// </summary>
		/// <param name="filter"></param>
		/// <param name="pageIndex"></param>
		/// <param name="pageSize"></param>
		/// <param name="rowCount"></param>
		/// <returns></returns>
		public DataTable SelectCoScheduleAnalyzeData(CoScheduleAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Schedule analysis. Only the end date is adjusted, through ToLateNight, and it is
			// written back onto the filter; the begin date is sent unchanged. Keywords are escaped
			// inline at binding and are not written back to the filter.
			try
			{
				if (filter.EndDate.HasValue)
				{
					filter.EndDate = filter.EndDate.Value.ToLateNight();
				}

				string spName = "spCRM_ScheduleCoQuryList_2";
				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
					this.DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.Department);
					this.DbInstance.AddInParameter(cmd, "@dtmStartDate", DbType.DateTime, filter.BeginDate);
					this.DbInstance.AddInParameter(cmd, "@dtmEndDate", DbType.DateTime, filter.EndDate);
					this.DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.CoInterunitName);
					this.DbInstance.AddInParameter(cmd, "@chvCreatorName", DbType.String, filter.CreatorName);
					// The completion state goes in as Int32 even though the parameter name starts
					// with chv.
					this.DbInstance.AddInParameter(cmd, "@chvStatus", DbType.Int32, filter.CompleteState);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, filter.EmployeeTypeID);
					this.DbInstance.AddInParameter(cmd, "@chvSort", DbType.String, filter.SortField);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					// The has-co-interunit flag is sent as a Boolean here. The activity analysis
					// sends its own co-interunit flag as Int32.
					this.DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Boolean, filter.IsHasCoInter);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount");

					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		#region 服务管理分析
		/// <summary>
		/// 服务管理分析
		/// </summary>
		/// <param name="filter">查询条件</param>
		/// <param name="pageIndex">页码</param>
		/// <param name="pageSize">每页记录数</param>
		/// <param name="rowCount">记录总数</param>
		/// <returns></returns>

		public DataTable SelectCoServiceAnalyzeData(CoServiceAnalyzeFilter filter, int pageIndex, int pageSize, out int rowCount)
		{
			// Service analysis. Filter values are bound without any preprocessing. pageIndex and
			// pageSize are each sent twice, under @nPageNo/@nPageSize and under
			// @PageIndex/@PageSize, so the procedure receives paging under both names.
			try
			{
				string spName = "spCRM_ServiceManageCoQuryList_2";

				using (DbCommand cmd = this.DbInstance.GetStoredProcCommand(spName))
				{
					this.DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, filter.Key);
					this.DbInstance.AddInParameter(cmd, "@chvStyle", DbType.String, filter.Style);
					this.DbInstance.AddInParameter(cmd, "@chvInterunitName", DbType.String, filter.Interunit);
					this.DbInstance.AddInParameter(cmd, "@chvExcutorName", DbType.String, filter.OperateEmployee);
					this.DbInstance.AddInParameter(cmd, "@chvAssistorName", DbType.String, filter.CoEmployee);
					this.DbInstance.AddInParameter(cmd, "@dtCreateDateLowerLimit", DbType.DateTime, filter.StartCreateTime);
					this.DbInstance.AddInParameter(cmd, "@dtCreateDateUpperLimit", DbType.DateTime, filter.EndCreateTime);
					this.DbInstance.AddInParameter(cmd, "@dtRequestDateLowerLimit", DbType.DateTime, filter.StartRequestTime);
					this.DbInstance.AddInParameter(cmd, "@dtRequestDateUpperLimit", DbType.DateTime, filter.EndRequestTime);
					this.DbInstance.AddInParameter(cmd, "@nPageNo ", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@nPageSize ", DbType.Int32, pageSize);
					this.DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID ", DbType.String, filter.EmployeeTypeID);
					// The processing state is sent as a string under @nStatus.
					this.DbInstance.AddInParameter(cmd, "@nStatus ", DbType.String, filter.ProcessState);
					this.DbInstance.AddInParameter(cmd, "@chvCommodityName ", DbType.String, filter.ServiceProduct);
					this.DbInstance.AddInParameter(cmd, "@ProductStyle ", DbType.String, filter.ProductStyle);
					this.DbInstance.AddInParameter(cmd, "@PageIndex", DbType.Int32, pageIndex);
					this.DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, pageSize);
					this.DbInstance.AddOutParameter(cmd, "@RowCount", DbType.Int32, 4);
					this.DbInstance.AddInParameter(cmd, "@chvIsCo", DbType.Boolean, filter.IsHasCoInterunit);
					DataTable table = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
					// The total row count is read with the same unboxing cast as the other paged
					// methods and returned through the out argument.
					rowCount = (int)this.DbInstance.GetParameterValue(cmd, "@RowCount"); ;

					return table;
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
			catch (Exception ex)
			{
				this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		#endregion

		/// <summary>
		/// Allowed operators other than the specially handled in, notin, like and between forms.
		/// They are compared after trimming and lower-casing, so "LIKE" and " &gt;= " are accepted,
		/// while "in" and "between" are not on this list.
		/// </summary>
		private static readonly string[] ComparisonOperators = { "=", "<>", "!=", ">", "<", ">=", "<=", "like", "not like" };

		/// <summary>
		/// True only for a non-empty name made entirely of letters, digits and underscores.
		/// char.IsLetterOrDigit also accepts non-Latin letters and digits. For example, "c1TypeID"
		/// passes, while "a.Name", "x y" and "" fail.
		/// </summary>
		private static bool IsColumnName(string name)
		{
			return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_');
		}

		/// <summary>
		/// Null returns false. Otherwise the operator is trimmed, lower-cased and looked up in
		/// ComparisonOperators; for example, " NOT LIKE " returns true and "notin" returns false.
		/// </summary>
		private static bool IsComparisonOperator(string op)
		{
			return op != null && ComparisonOperators.Contains(op.Trim().ToLower());
		}
	}
}
