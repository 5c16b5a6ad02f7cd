/*
 * Reads and writes task inspection records. Pending and finished inspection lists come from stored
 * procedures and inline SQL. The code also records inspection entries and results, clears the
 * assigned viewer, and reads or deletes follow-up detail rows. Each method builds a DbCommand from
 * the base class's DbInstance, binds its parameters (several use CurrentUserInfo.TypeID, the
 * signed-in employee), and runs it inside a using block. Every method wraps errors the same way:
 * CrmCustomException passes through unchanged, while DbException and any other exception are
 * logged with a prefix message and rethrown as ProgramException with code -1. The class declares
 * no fields of its own, so its methods need no particular call order.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Frame.Configuration;
using ZalvoLio.Frame.Const;
using ZalvoLio.Frame.Db;
namespace ZalvoLio.DAL
{
	/// <summary>
	/// Relies on CrmDalBase for DbInstance, CurrentUserInfo, Logger and ChkDataTableHasRow.
	/// </summary>
	public class InspectManagerDAL : CrmDalBase
	{
		/// <summary>
		/// Fetches the current user's waiting list and then pages it in memory. totalCount receives
		/// the full row count before paging, so callers can compute the page count.
		/// </summary>
		public DataTable SelectInspectNoticeList(InspectNoticeFilter filter, out int totalCount)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_MyTaskViewResultWaiteList"))
				{
					base.DbInstance.AddInParameter(command, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
					// The result filter is fixed to "0", and the viewer filter on the line after
					// next is an empty string, so only the two dates come from the filter.
					base.DbInstance.AddInParameter(command, "@chvReasult", DbType.String, "0");
					base.DbInstance.AddInParameter(command, "@dtmDateLowerLimit", DbType.DateTime, filter.Inspect1_StartTime);
					base.DbInstance.AddInParameter(command, "@dtmDateUpperLimit", DbType.DateTime, filter.Inspect1_EndTime);
					base.DbInstance.AddInParameter(command, "@chvViewPelople", DbType.String, "");
					DataTable dt = base.DbInstance.ExecuteDataSet(command).Tables[0];
					// Assigned before the row check so the out parameter has a value even when
					// nothing comes back.
					totalCount = 0;
					if (ChkDataTableHasRow(dt))
					{
						int ret = totalCount = dt.Rows.Count;
						// Worked example: PageSize 10 and PageIndex 3 give startIndex 20 and
						// endIndex 29, so rows 20 to 29 are copied. With PageIndex 0, endIndex is
						// -1, the loop breaks at i = 0, and the page is empty.
						int startIndex = filter.PageSize * (filter.PageIndex - 1);
						int endIndex = filter.PageSize * filter.PageIndex - 1;
						// Clone copies the schema only. ImportRow then copies each selected row
						// into the new table, because a DataRow cannot be added directly to a
						// second table.
						DataTable dt_temp = dt.Clone();
						for (int i = 0; i < ret; i++)
						{
							if (i >= startIndex && i <= endIndex)
							{
								dt_temp.ImportRow(dt.Rows[i]);
							}
							else if (i > endIndex)
							{
								// Rows come in order, so once i passes endIndex no later row can
								// fall on the page.
								break;
							}
						}
						return dt_temp;
					}
					// When the row check fails, the unpaged table from the procedure is returned
					// as is, with totalCount left at 0.
					return dt;
				}
			}
			catch (CrmCustomException)
			{
				// A bare throw keeps the original stack trace and leaves the application's own
				// exception unwrapped.
				throw;
			}
			catch (DbException dbex)
			{
				// The full exception text goes to the log, but only its message is carried into
				// the ProgramException.
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				// Catches any other failure, including one raised while paging, and handles it the
				// same way under the unknown-error prefix.
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Unlike SelectInspectNoticeList, paging is done by the procedure from PageIndex and
		/// PageSize. Only the first result table is returned, and no total count is reported.
		/// </summary>
		public DataTable SelectInspectResultList(InspectResultFilter filter)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_MyTaskViewResultList"))
				{
					base.DbInstance.AddInParameter(command, "@chvEmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
					base.DbInstance.AddInParameter(command, "@chvReasult", DbType.String, filter.Reasult);
					base.DbInstance.AddInParameter(command, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
					base.DbInstance.AddInParameter(command, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
					base.DbInstance.AddInParameter(command, "@chvViewPelople", DbType.String, filter.ViewPelople);
					base.DbInstance.AddInParameter(command, "@chvCreatorTypeid", DbType.String, filter.CreatorTypeid);
					base.DbInstance.AddInParameter(command, "@intPageNo", DbType.Int32, filter.PageIndex);
					// Flag is always sent as 0 from here.
					base.DbInstance.AddInParameter(command, "@Flag", DbType.Int32, 0);
					base.DbInstance.AddInParameter(command, "@PageSize", DbType.Int32, filter.PageSize);
					return base.DbInstance.ExecuteDataSet(command).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Sends one inspection entry for a task to spCRM_InspectInfo, tagged with the current
		/// user. TaskType is sent as its ToString text, and ViewTime is bound as a string rather
		/// than a DateTime.
		/// </summary>
		public void IUDInspectInfo(InspectInfo InspectInfo)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_InspectInfo"))
				{
					base.DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
					base.DbInstance.AddInParameter(command, "@CoObjtect", DbType.String, InspectInfo.TaskType.ToString());
					base.DbInstance.AddInParameter(command, "@CoObjtectTypeID", DbType.String, InspectInfo.TaskTypeID);
					base.DbInstance.AddInParameter(command, "@ViewPepole", DbType.String, InspectInfo.ViewPeople);
					base.DbInstance.AddInParameter(command, "@ViewTime", DbType.String, InspectInfo.ViewTime);
					base.DbInstance.ExecuteNonQuery(command);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Records a viewer's opinion, result and viewed flag for a task. Here IsView is bound as a
		/// String, whereas ExecInspect binds the same property as a Boolean.
		/// </summary>
		public void CheckInspectInfo(InspectInfo InspectInfo)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_InspectInfoCheck"))
				{
					base.DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, base.CurrentUserInfo.TypeID);
					base.DbInstance.AddInParameter(command, "@CoObjtect", DbType.String, InspectInfo.TaskType.ToString());
					base.DbInstance.AddInParameter(command, "@CoObjtectTypeID", DbType.String, InspectInfo.TaskTypeID);
					base.DbInstance.AddInParameter(command, "@ViewPepole", DbType.String, InspectInfo.ViewPeople);
					base.DbInstance.AddInParameter(command, "@Views", DbType.String, InspectInfo.Views);
					base.DbInstance.AddInParameter(command, "@ViewResult", DbType.Int32, InspectInfo.ViewResult);
					base.DbInstance.AddInParameter(command, "@isView", DbType.String, InspectInfo.IsView);
					base.DbInstance.ExecuteNonQuery(command);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Lists the inspection rows of one task, adding the task subject, viewer name and result
		/// name. The INNER JOINs drop rows whose task or viewer has no match, while the LEFT JOIN
		/// keeps rows that have no result yet, with ViewResultName null.
		/// </summary>
		public DataTable SelectInspectInfo(CrmBizObjectType objecttype, string objecttypeid)
		{
			try
			{
				string strSql = "SELECT  a.* ,\r\n                                        b.Subject ,\r\n                                        c.Name As ViewPeopleName,\r\n                                        d.Name AS ViewResultName\r\n                                FROM    CRM_MyTaskView a\r\n                                        INNER JOIN CRM_MyTask b ON a.TaskTypeID = b.TypeID\r\n                                        INNER JOIN CRM_Employee c ON a.ViewPeople = c.TypeID\r\n                                        LEFT JOIN CRM_MyTaskResualt d ON a.ViewResult = d.ID\r\n                                WHERE   a.TaskTypeID = @CoObjtectTypeID AND a.TaskType=@CoObjtect;\r\n                            ";
				using (DbCommand command = base.DbInstance.GetSqlStringCommand(strSql))
				{
					// The enum is sent as its ToString text, the same form IUDInspectInfo and
					// CheckInspectInfo send for TaskType, so this filter matches the rows they
					// pass in.
					base.DbInstance.AddInParameter(command, "@CoObjtect", DbType.String, objecttype.ToString());
					base.DbInstance.AddInParameter(command, "@CoObjtectTypeID", DbType.String, objecttypeid);
					return base.DbInstance.ExecuteDataSet(command).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Returns the still-unviewed items (IsView = 0) assigned to one viewer, oldest ViewTime
		/// first. CreatorName holds the creator's name, while ViewName holds the viewer's raw ID,
		/// not a name.
		/// </summary>
		public DataTable SelectInspectList(string viewPeopleID)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetSqlStringCommand("SELECT a.TaskTypeID as TypeID, b.Subject,a.TaskType,e.name as CreatorName,a.ViewTime as ViewTimes,a.ViewPeople as ViewName FROM CRM_MyTaskView a INNER JOIN CRM_MyTask b ON a.TaskTypeID = b.TypeID inner join crm_employee e on b.creatortypeid=e.typeid where a.ViewPeople=@ViewPeopleID and a.IsView=0 order by a.ViewTime "))
				{
					base.DbInstance.AddInParameter(command, "ViewPeopleID", DbType.String, viewPeopleID);
					return base.DbInstance.ExecuteDataSet(command).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Creator-side counterpart of SelectInspectList: unviewed items on tasks created by the
		/// given employee. Here the roles of the columns flip: CreatorName holds the creator's ID
		/// and ViewName the viewer's name.
		/// </summary>
		public DataTable SelectInspectedList(string creatorID)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetSqlStringCommand("SELECT a.TaskTypeID as TypeID, b.Subject,b.CreatorTypeID as CreatorName,a.TaskType,c.name as ViewName,a.ViewTime as ViewTimes FROM CRM_MyTaskView a INNER JOIN CRM_MyTask b ON a.TaskTypeID = b.TypeID INNER JOIN crm_employee c on c.typeid=a.ViewPeople where b.CreatorTypeID=@CreatorID and a.IsView=0 order by a.ViewTime"))
				{
					base.DbInstance.AddInParameter(command, "CreatorID", DbType.String, creatorID);
					return base.DbInstance.ExecuteDataSet(command).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Clears the assigned viewer on both the view rows and the task itself for one task ID.
		/// </summary>
		public void UpdateInspectStatus(string taskTypeID)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetSqlStringCommand("Update CRM_MyTaskView Set ViewPeople = '' WHERE TaskTypeID =@TaskTypeID"))
				{
					base.DbInstance.AddInParameter(command, "TaskTypeID", DbType.String, taskTypeID);
					base.DbInstance.ExecuteNonQuery(command);
				}
				// Runs as a separate command after the first update; if this one fails, the view
				// rows have already been cleared.
				using (DbCommand command = base.DbInstance.GetSqlStringCommand("UPDATE CRM_MyTask SET Viewpeople = '' WHERE TypeID=@TaskTypeID"))
				{
					base.DbInstance.AddInParameter(command, "TaskTypeID", DbType.String, taskTypeID);
					base.DbInstance.ExecuteNonQuery(command);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// One procedure handles several inspection operations, chosen by optype. The current user
		/// is sent as the creator of the change.
		/// </summary>
		public void ExecInspect(InspectOperationType optype, InspectInfo info)
		{
			try
			{
				using (DbCommand command = base.DbInstance.GetStoredProcCommand("spCRM_TaskViewCheckEdit"))
				{
					base.DbInstance.AddInParameter(command, "@ViewCheckId", DbType.Int32, info.ID);
					base.DbInstance.AddInParameter(command, "@TaskType", DbType.String, info.TaskType);
					base.DbInstance.AddInParameter(command, "@TaskTypeID", DbType.String, info.TaskTypeID);
					base.DbInstance.AddInParameter(command, "@ResultId", DbType.Int32, info.ViewResult);
					base.DbInstance.AddInParameter(command, "@Views", DbType.String, info.Views);
					// ViewsLen is always sent as 0 from here.
					base.DbInstance.AddInParameter(command, "@ViewsLen", DbType.Int32, 0);
					// The enum is passed as the value for an Int32 parameter, so its numeric value
					// must match what the procedure expects for each operation.
					base.DbInstance.AddInParameter(command, "@Type", DbType.Int32, optype);
					base.DbInstance.AddInParameter(command, "@CreatorTypeID", DbType.String, base.CurrentUserInfo.TypeID);
					base.DbInstance.AddInParameter(command, "@IsView", DbType.Boolean, info.IsView);
					base.DbInstance.ExecuteNonQuery(command);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Returns every follow-up detail row whose ParentID equals the given inspection ID, with
		/// the creator's name. The LEFT JOIN keeps rows whose creator is not found, leaving
		/// CreatorName null.
		/// </summary>
		public DataTable SelectReverts(int inspectid)
		{
			try
			{
				string sql = "SELECT  a.*,\r\n\t\t                            b.Name AS CreatorName\r\n                            FROM    CRM_TaskCheckViewDetial AS a\r\n                            LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID\r\n                            WHERE a.ParentID=@ParentID";
				using (DbCommand command = base.DbInstance.GetSqlStringCommand(sql))
				{
					base.DbInstance.AddInParameter(command, "@ParentID", DbType.Int32, inspectid);
					return base.DbInstance.ExecuteDataSet(command).Tables[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Loads one follow-up detail row by its ID, using the same join as SelectReverts.
		/// </summary>
		public DataRow SelectRevert(int revertid)
		{
			try
			{
				string sql = "SELECT  a.*,\r\n\t\t                            b.Name AS CreatorName\r\n                            FROM    CRM_TaskCheckViewDetial AS a\r\n                            LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID\r\n                            WHERE a.ID=@Revertid";
				using (DbCommand command = base.DbInstance.GetSqlStringCommand(sql))
				{
					base.DbInstance.AddInParameter(command, "@Revertid", DbType.Int32, revertid);
					DataTable dt = base.DbInstance.ExecuteDataSet(command).Tables[0];
					// Returns null when no row has that ID, so callers must check for null before
					// reading columns.
					return (dt.Rows.Count <= 0) ? null : dt.Rows[0];
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
		/// <summary>
		/// Deletes one follow-up detail row by ID. The affected-row count is ignored, so an ID that
		/// matches nothing raises no error.
		/// </summary>
		public void DeleteRevert(int revertid)
		{
			try
			{
				string sql = "DELETE CRM_TaskCheckViewDetial WHERE ID=@Revertid";
				using (DbCommand command = base.DbInstance.GetSqlStringCommand(sql))
				{
					base.DbInstance.AddInParameter(command, "@Revertid", DbType.Int32, revertid);
					base.DbInstance.ExecuteNonQuery(command);
				}
			}
			catch (CrmCustomException)
			{
				throw;
			}
			catch (DbException dbex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
				throw new ProgramException(dbex.Message, null, -1);
			}
			catch (Exception ex)
			{
				base.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
				throw new ProgramException(ex.Message, null, -1);
			}
		}
	}
}
