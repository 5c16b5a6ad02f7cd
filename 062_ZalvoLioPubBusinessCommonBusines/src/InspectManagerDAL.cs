/*
 * Data access for task inspection ("view") records. Each method builds either a stored-procedure
 * command or a parameterised SQL string on DbInstance, binds its inputs, and returns a DataTable,
 * a single DataRow or nothing. The Select methods read pending and finished inspections and their
 * detail rows. IUDInspectInfo, CheckInspectInfo and ExecInspect hand inspection data to stored
 * procedures, and UpdateInspectStatus clears the assigned viewer on both the view rows and the
 * task. Every method catches errors the same way: CrmCustomException passes through unchanged,
 * while database and other failures are logged with a localised prefix and rethrown as
 * ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// Uses DbInstance and Logger from CrmDalBase and declares no fields, so each call works only
    /// with its own command and arguments.
    /// </summary>
    public class InspectManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Runs spCRM_MyTaskViewResultWaiteList with the result fixed to "0" and an empty viewer,
        /// then pages in memory. totalCount receives the full row count, and only the rows of page
        /// PageIndex (counted from 1) are copied into the returned table. For example, PageSize 10
        /// and PageIndex 3 select rows 20 to 29; with 25 rows in total, rows 20 to 24 come back and
        /// totalCount is 25.
        /// </summary>
        public DataTable SelectInspectNoticeList(string usertypeid, InspectNoticeFilter filter,out int totalCount)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskViewResultWaiteList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@chvReasult", DbType.String, "0");
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.Inspect1_StartTime);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.Inspect1_EndTime);
                    DbInstance.AddInParameter(cmd, "@chvViewPelople", DbType.String, "");

                    // Only the first result set is read; any further result sets from the
                    // procedure are ignored.
                    DataTable dt= DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // The out parameter is assigned before the row check so that it is set on
                    // every return path, and an empty result reports 0.
                    totalCount = 0;
                    if (dt != null && dt.Rows.Count > 0)
                    {

                        int totalCounts = totalCount = dt.Rows.Count;

                        // The row range is inclusive at both ends. With PageIndex 0 the range is
                        // -10 to -1 for PageSize 10, so the loop breaks at once and an empty page
                        // is returned while totalCount still holds the full count.
                        int startline = filter.PageSize * (filter.PageIndex - 1);//分页开始行
                        int endline = filter.PageSize * (filter.PageIndex) - 1;//分页结束行
                        // Clone copies only the columns, so ImportRow can add the selected rows
                        // with the same layout without copying rows outside the page.
                        DataTable res = dt.Clone();
                        for (int i = 0; i < totalCounts; i++)
                        {
                            if (i >= startline && i <= endline)
                            {
                                res.ImportRow(dt.Rows[i]);
                            }
                            else if (i > endline)
                            {
                                // Rows are visited in order, so nothing after endline can belong
                                // to the page and the scan stops early.
                                break;
                            }
                        }


                        return res;
                    }
                    else
                    {
                        // With no rows, the unpaged table is returned as it is and totalCount
                        // stays 0.
                        return dt;
                    }
                }
            }
            catch (CrmCustomException)
            {
                // This clause comes before the general Exception handler so that a
                // CrmCustomException keeps its own type instead of being logged and wrapped.
                throw;
            }
           
            catch (DbException ex)
            {
                // The log keeps the full exception text, while the ProgramException thrown to the
                // caller carries only the message and the code -1.
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public DataTable SelectInspectResultList(string usertypeid, InspectResultFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_MyTaskViewResultList"))
                {
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@chvReasult", DbType.String, filter.Reasult);
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(cmd, "@chvViewPelople", DbType.String, filter.ViewPelople);
                    DbInstance.AddInParameter(cmd, "@chvCreatorTypeid", DbType.String, filter.CreatorTypeid);
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@Flag", DbType.Int32, (int)0);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, filter.PageSize);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Passes the task type, the task ID, the viewer and the view time to spCRM_InspectInfo and
        /// returns nothing. ViewTime is bound as a string, not as DbType.DateTime.
        /// </summary>
        public void IUDInspectInfo(string usertypeid, InspectInfo InspectInfo)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InspectInfo"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, usertypeid);
                    // The task type is stored as its ToString text, the same form that
                    // SelectInspectInfo compares against a.TaskType.
                    DbInstance.AddInParameter(cmd, "@CoObjtect", DbType.String, InspectInfo.TaskType.ToString());
                    DbInstance.AddInParameter(cmd, "@CoObjtectTypeID", DbType.String, InspectInfo.TaskTypeID);
                    DbInstance.AddInParameter(cmd, "@ViewPepole", DbType.String, InspectInfo.ViewPeople);
                    DbInstance.AddInParameter(cmd, "@ViewTime", DbType.String, InspectInfo.ViewTime);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Sends a reviewer's verdict to spCRM_InspectInfoCheck: comments as Views, the result as
        /// an Int32 ViewResult, and the viewed flag bound as a string.
        /// </summary>
        public void CheckInspectInfo(string usertypeid,InspectInfo InspectInfo)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InspectInfoCheck"))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@CoObjtect", DbType.String, InspectInfo.TaskType.ToString());
                    DbInstance.AddInParameter(cmd, "@CoObjtectTypeID", DbType.String, InspectInfo.TaskTypeID);
                    DbInstance.AddInParameter(cmd, "@ViewPepole", DbType.String, InspectInfo.ViewPeople);
                    DbInstance.AddInParameter(cmd, "@Views", DbType.String, InspectInfo.Views);
                    DbInstance.AddInParameter(cmd, "@ViewResult", DbType.Int32, InspectInfo.ViewResult);
                    DbInstance.AddInParameter(cmd, "@isView", DbType.String, InspectInfo.IsView);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Lists the view rows of one task, identified by its type text and ID, with the task
        /// subject, the viewer's name and the result name added.
        /// </summary>
        public DataTable SelectInspectInfo(CrmBizObjectType objecttype, string objecttypeid)
        {
            try
            {
                // Because of the inner join on CRM_Employee, a view row whose ViewPeople matches
                // no employee is left out. ViewResultName is null where no CRM_MyTaskResualt row
                // matches, because that join is a left join.
                string sql = @"SELECT  a.* ,
                                        b.Subject ,
                                        c.Name As ViewPeopleName,
                                        d.Name AS ViewResultName
                                FROM    CRM_MyTaskView a
                                        INNER JOIN CRM_MyTask b ON a.TaskTypeID = b.TypeID
                                        INNER JOIN CRM_Employee c ON a.ViewPeople = c.TypeID
                                        LEFT JOIN CRM_MyTaskResualt d ON a.ViewResult = d.ID
                                WHERE   a.TaskTypeID = @CoObjtectTypeID AND a.TaskType=@CoObjtect;
                            ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@CoObjtect", DbType.String, objecttype.ToString());
                    DbInstance.AddInParameter(cmd, "@CoObjtectTypeID", DbType.String, objecttypeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the pending inspections assigned to one viewer: rows with IsView 0 whose task
        /// Status is not 2 and whose CheckStatus is not 'Veto', oldest ViewTime first. ISNULL maps
        /// a null CheckStatus to 'NULL', so such tasks still count as not vetoed. ViewName here
        /// holds the viewer's ID, and CreatorName holds the creator's name.
        /// </summary>
        public DataTable SelectInspectList(string viewPeopleID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT a.TaskTypeID as TypeID, b.Subject,a.TaskType,e.name as CreatorName,a.ViewTime as ViewTimes,a.ViewPeople as ViewName FROM CRM_MyTaskView a INNER JOIN CRM_MyTask b ON a.TaskTypeID = b.TypeID inner join crm_employee e on b.creatortypeid=e.typeid where a.ViewPeople=@ViewPeopleID and a.IsView=0 and b.Status<>2 and ISNULL(b.CheckStatus,'NULL')<>'Veto' order by a.ViewTime "))
                {
                    DbInstance.AddInParameter(cmd, "ViewPeopleID", DbType.String, viewPeopleID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns the pending inspections on tasks created by creatorID, using the same filters
        /// and ordering as SelectInspectList. The aliases are reversed relative to that method:
        /// CreatorName carries the creator's ID and ViewName the viewer's name.
        /// </summary>
        public DataTable SelectInspectedList(string creatorID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT a.TaskTypeID as TypeID, b.Subject,b.CreatorTypeID as CreatorName,a.TaskType,c.name as ViewName,a.ViewTime as ViewTimes FROM CRM_MyTaskView a INNER JOIN CRM_MyTask b ON a.TaskTypeID = b.TypeID INNER JOIN crm_employee c on c.typeid=a.ViewPeople where b.CreatorTypeID=@CreatorID and a.IsView=0 and b.Status<>2 and ISNULL(b.CheckStatus,'NULL')<>'Veto' order by a.ViewTime"))
                {
                    DbInstance.AddInParameter(cmd, "CreatorID", DbType.String, creatorID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
      
        /// <summary>
        /// Sets ViewPeople to an empty string on every CRM_MyTaskView row of the task, then on the
        /// CRM_MyTask row itself. The two updates run as separate commands, so if the second one
        /// throws, the first has already been executed.
        /// </summary>
        public void UpdateInspectStatus(string taskTypeID)
        {
            try
            {
               
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"Update CRM_MyTaskView Set ViewPeople = '' WHERE TaskTypeID =@TaskTypeID"))
                    {
                        DbInstance.AddInParameter(cmd, "TaskTypeID", DbType.String, taskTypeID);
                         DbInstance.ExecuteNonQuery(cmd);
                     }
                     using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"UPDATE CRM_MyTask SET Viewpeople = '' WHERE TypeID=@TaskTypeID"))
                    {
                        DbInstance.AddInParameter(cmd, "TaskTypeID", DbType.String, taskTypeID);
                        DbInstance.ExecuteNonQuery(cmd);
                      }   
            }
            catch (CrmCustomException)
            {
                throw;
            }
          
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }


        public void ExecInspect(string usertypeid,InspectOperationType optype,InspectInfo info)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_TaskViewCheckEdit"))
                {
                    DbInstance.AddInParameter(cmd, "@ViewCheckId", DbType.Int32, info.ID);
                    DbInstance.AddInParameter(cmd, "@TaskType", DbType.String, info.TaskType);
                    DbInstance.AddInParameter(cmd, "@TaskTypeID", DbType.String, info.TaskTypeID);
                    DbInstance.AddInParameter(cmd, "@ResultId", DbType.Int32, info.ViewResult);
                    DbInstance.AddInParameter(cmd, "@Views", DbType.String, info.Views);
                    DbInstance.AddInParameter(cmd, "@ViewsLen", DbType.Int32, 0);
                    // The InspectOperationType value is bound under DbType.Int32, so the enum's
                    // underlying number reaches @Type.
                    DbInstance.AddInParameter(cmd, "@Type", DbType.Int32, optype);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@IsView", DbType.Boolean,info.IsView);//查看状态ID

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns every CRM_TaskCheckViewDetial row whose ParentID is the given inspection ID. The
        /// left join keeps rows whose creator has no employee record; for those rows CreatorName is
        /// null.
        /// </summary>
        public DataTable SelectReverts(int inspectid)
        {
            try
            {
                string sql = @"SELECT  a.*,
		                            b.Name AS CreatorName
                            FROM    CRM_TaskCheckViewDetial AS a
                            LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                            WHERE a.ParentID=@ParentID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ParentID", DbType.Int32, inspectid);
                   
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Uses the same query as SelectReverts but filters on the detail row's own ID.
        /// </summary>
        public DataRow SelectRevert(int revertid)
        {
            try
            {
                string sql = @"SELECT  a.*,
		                            b.Name AS CreatorName
                            FROM    CRM_TaskCheckViewDetial AS a
                            LEFT JOIN dbo.CRM_Employee AS b ON a.CreatorTypeID=b.TypeID
                            WHERE a.ID=@Revertid";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Revertid", DbType.Int32, revertid);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns null when no row has that ID, so callers must check for null before
                    // reading columns.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void DeleteRevert(int revertid)
        {
            try
            {
                // The integer ID is formatted straight into the statement text. The affected-row
                // count is discarded, so deleting an ID that does not exist passes silently.
                DbInstance.ExecuteNonQuery(CommandType.Text, String.Format("DELETE CRM_TaskCheckViewDetial WHERE ID={0}", revertid));
            }
            catch (CrmCustomException)
            {
                throw;
            }
           
            catch (DbException ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                base.Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
