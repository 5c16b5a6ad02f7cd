/*
 * Reads and updates workflow definitions, workflow categories and each user's list of common
 * workflows through the DbInstance database object inherited from CrmDalBase. Each method builds
 * one command, either a stored procedure or inline SQL text, runs it, and returns the first
 * DataTable, some out values, or nothing; these methods keep no state of their own between calls.
 * InsertCommonWorkFlow and DeleteCommonWorkFlow write CRM_CommonWorkFlow, which
 * SelectWorkFlowTreeForView reads to set each flow's IsCommon column. CheckSign gets its answer by
 * calling SelectWorkFlowProcessInfo on the same class. Every method handles failures the same way:
 * CrmCustomException passes through unchanged, and anything else is logged and rethrown as
 * ProgramException.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Data;
using System.Data.Common;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 类名：WorkFlowManageDAL
    /// 功能说明：工作流设置业务处理层
    /// </summary>
    public partial class WorkFlowManageDAL : CrmDalBase
    {

        #region 工作流管理
        #region 个人常用工作流
        /// <summary>
        /// 分页查询个人常用工作流
        /// </summary>
        /// <param name="currentUser">个人角色</param>
        /// <param name="filter">分页参数</param>
        /// <returns></returns>
        public DataTable SelectCommonWorkFlow(string currentUser, FilterBaseWithPager filter)
        {
            // Pages the user's common workflows through the stored procedure. Besides returning
            // the first result table, it writes the procedure's total row count into
            // filter.TotalCount, so the caller's filter object changes and can drive a pager
            // afterwards.
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SelectCommonWorkFlow"))
                {
                    DbInstance.AddInParameter(command, "currentUser", DbType.String, currentUser);
                    DbInstance.AddInParameter(command, "pageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(command, "pageSize", DbType.Int32, filter.PageSize);
                    // totalCount is a 4-byte Int32 output whose value exists only once the command
                    // has run, which is why it is read after ExecuteDataSet and not before.
                    DbInstance.AddOutParameter(command, "totalCount", DbType.Int32, 4);
                    DataSet ds = DbInstance.ExecuteDataSet(command);
                    // If the procedure leaves totalCount NULL, the value comes back as DBNull and
                    // Convert.ToInt32 throws InvalidCastException, which the general handler below
                    // wraps into a ProgramException.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(command, "totalCount"));

                    // Only the first result set is returned; any further tables the procedure
                    // produces are dropped.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is caught first and rethrown as is, so it never reaches the
                // general Exception clause, which would log it and wrap it a second time.
                throw;
            }
            catch (DbException ex)
            {
                // A database failure is logged in full, including the stack trace, under the
                // DATA_ACCESS_ERROR text. The ProgramException thrown to the caller carries only
                // the message, so the log is the only place that keeps the details. This clause
                // must come before the Exception clause, because C# rejects a catch that an
                // earlier, broader one already covers.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure ends up here, for example a NullReferenceException when filter
                // is null. It is logged under UNKNOWN_ERROR and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除个人常用工作流
        /// </summary>
        /// <param name="flowID">工作流ID</param>
        /// <param name="currentUser">个人角色</param>
        /// <returns></returns>
        public void DeleteCommonWorkFlow(int flowID, string currentUser)
        {
            // Removes every row that matches both the flow and the user. If no row matches, the
            // statement simply affects nothing and no error is raised.
            try
            {
                string sql = "delete from CRM_CommonWorkFlow where WorkFlowID=@WorkFlowID and EmployeeTypeID=@EmployeeTypeID";

                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "WorkFlowID", DbType.Int32, flowID);
                    // The user is matched on EmployeeTypeID using the same string
                    // InsertCommonWorkFlow stores, so both calls must receive the same form of
                    // identifier for a delete to find an inserted row.
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, currentUser);
                    DbInstance.ExecuteNonQuery(command);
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
        /// 新增个人常用工作流
        /// </summary>
        /// <param name="flowID">工作流ID</param>
        /// <param name="currentUser">个人角色</param>
        /// <returns></returns>
        public void InsertCommonWorkFlow(int flowID, string currentUser)
        {
            // Adds one common-workflow row. The code does not look for an existing row first, so
            // whether a repeated insert fails or creates a duplicate depends on the table's
            // constraints.
            try
            {
                string sql = "insert into CRM_CommonWorkFlow(WorkFlowID,EmployeeTypeID,CreateDate)" +
                    "values(@WorkFlowID,@EmployeeTypeID,@CreateDate)";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "WorkFlowID", DbType.Int32, flowID);
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, currentUser);
                    // CreateDate comes from the application server's local clock (DateTime.Now),
                    // not from the database server's time.
                    DbInstance.AddInParameter(command, "CreateDate", DbType.DateTime, DateTime.Now);
                    DbInstance.ExecuteNonQuery(command);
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
        #endregion


        /// <summary>
        /// 查询工作流类别
        /// </summary>
        /// <returns></returns>
        public DataTable SelectTypeList()
        {
            // Returns every workflow category ordered by TypeID. This ExecuteDataSet overload
            // takes the command type and text directly, so there is no DbCommand here to wrap in a
            // using block.
            try
            {
                string sql = "select * from WF_MainType order by TypeID";
                // A SELECT always yields a result set, so an empty category table returns an empty
                // DataTable rather than failing on Tables[0].
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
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
        /// 查询个人工作流
        /// </summary>
        /// <param name="filter">FlowFilter对象实例</param>
        /// <returns></returns>
        public DataTable SelectWorkFlowSignWrite(FlowFilter filter)
        {
            // Maps the FlowFilter fields one to one onto the procedure's parameters. Only Keywords
            // and SerialNumber are preprocessed; every other field is passed as it is.
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_WFAPP_ListMySignORWrite"))
                {
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, filter.employeeTypeID);
                    // Null, empty or whitespace-only keywords are sent as an empty string, so a
                    // value of "   " reaches the procedure as "". Any other text first goes
                    // through StringExt.ReplaceSqlInjectChar and is then bound. SerialNumber on
                    // the next line gets the same treatment.
                    DbInstance.AddInParameter(command, "chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(command, "SerialNumber", DbType.String, string.IsNullOrWhiteSpace(filter.SerialNumber) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.SerialNumber));
                    DbInstance.AddInParameter(command, "dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(command, "dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(command, "chvDepartment", DbType.String, filter.department);
                    DbInstance.AddInParameter(command, "chvCreatorName", DbType.String, filter.Creator);
                    DbInstance.AddInParameter(command, "chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(command, "chvStatus", DbType.Int32, filter.FlowStatus);
                    DbInstance.AddInParameter(command, "FlowID", DbType.Int32, filter.FlowID);
                    DbInstance.AddInParameter(command, "Flag", DbType.String, filter.flag);
                    // Only the page number is passed and no page size, so the procedure decides
                    // how many rows a page holds.
                    DbInstance.AddInParameter(command, "intPageNo", DbType.String, filter.PageIndex);

                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// 按权限查询下一节点相关工作流
        /// </summary>
        /// <param name="usertypeid">用户类型</param>
        /// <param name="isadmin">是否管理员</param>
        /// <returns></returns>
        public DataTable SelectCurUserWorkFlow(string usertypeid, bool isadmin)
        {
            // Both branches return the same two columns, ValueID and CoObjectName, ordered by
            // FlowID, so a caller can bind the result without knowing which branch ran.
            string sql = "";
            try
            {
                //管理员显示所有转交工作流
                if (isadmin)
                {
                    // The administrator branch takes every flow with isNew=1 and applies no rights
                    // filter, so this command needs no parameter.
                    sql = "select b.FlowID As ValueID,b.FlowName As CoObjectName from  WF_Main b where b.isNew=1 order by b.FlowID";

                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {
                        return DbInstance.ExecuteDataSet(command).Tables[0];
                    }
                }
                else
                {
                    // Other users see only flows that fn_getUserCanSeeWorkFlow returns with
                    // ViewRange>0. DISTINCT collapses the case where the function returns several
                    // rows for one FlowID, so each flow appears once.
                    sql = "select DISTINCT b.FlowID As ValueID,b.FlowName As CoObjectName from " +
                        "fn_getUserCanSeeWorkFlow(@usertypeid) a " +
                        "inner join WF_Main b on a.FlowID=b.FlowID " +
                        "where b.isNew=1 and a.ViewRange>0 order by b.FlowID";

                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {

                        DbInstance.AddInParameter(command, "usertypeid", DbType.String, usertypeid);
                        return DbInstance.ExecuteDataSet(command).Tables[0];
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
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询个人工作流
        /// </summary>
        /// <param name="filter">FlowFilter对象实例</param>
        /// <param name="FiledName">表单字段(为空时，则表单搜索否则找出该表单的相关字段)</param>
        /// <param name="showType">0：查询条，1：列显示可以选择多个，2：高级查询左下拉面板【要考虑处理对应表单的当前用户权限】面板</param>
        /// <param name="IsDetail">0：查主表,1：查从表</param>
        /// <param name="Value1">字段所在表单ID</param>
        /// <param name="Value2">多个值时用;做分隔号</param>
        /// <param name="WFAuditor">办理人</param>
        /// <returns></returns>
        public DataTable SelectWorkFlow(FlowFilter filter, string FiledName, string showType, int IsDetail, string Value1, string Value2, string WFAuditor)
        {
            // Works like SelectWorkFlowSignWrite but calls a different procedure and adds page
            // size, form, field, detail, value and auditor parameters. Keywords and SerialNumber
            // get the same blank-to-empty and ReplaceSqlInjectChar handling. The remaining
            // arguments are forwarded untouched, so how showType, IsDetail, Value1 and Value2 are
            // interpreted is decided inside the procedure.
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_WFAPP_ListMyAll"))
                {
                    DbInstance.AddInParameter(command, "chvEmployeeTypeID", DbType.String, filter.employeeTypeID);
                    DbInstance.AddInParameter(command, "chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.Keywords));
                    DbInstance.AddInParameter(command, "SerialNumber", DbType.String, string.IsNullOrWhiteSpace(filter.SerialNumber) ? string.Empty : StringExt.ReplaceSqlInjectChar(filter.SerialNumber));
                    DbInstance.AddInParameter(command, "dtmDateLowerLimit", DbType.DateTime, filter.DateLowerLimit);
                    DbInstance.AddInParameter(command, "dtmDateUpperLimit", DbType.DateTime, filter.DateUpperLimit);
                    DbInstance.AddInParameter(command, "chvDepartment", DbType.String, filter.department);
                    DbInstance.AddInParameter(command, "chvCreatorName", DbType.String, filter.Creator);
                    DbInstance.AddInParameter(command, "chvInterunitName", DbType.String, filter.Interunit);
                    DbInstance.AddInParameter(command, "Status", DbType.Int32, filter.FlowStatus);
                    DbInstance.AddInParameter(command, "FlowID", DbType.String, filter.FlowID);
                    DbInstance.AddInParameter(command, "Flag", DbType.String, filter.flag);
                    DbInstance.AddInParameter(command, "intPageNo", DbType.String, filter.PageIndex);
                    DbInstance.AddInParameter(command, "pageSize", DbType.String, filter.PageSize);
                    DbInstance.AddInParameter(command, "FormID", DbType.Int32, filter.FormID);
                    DbInstance.AddInParameter(command, "FieldName", DbType.String, FiledName);
                    DbInstance.AddInParameter(command, "showType", DbType.String, showType);
                    DbInstance.AddInParameter(command, "IsDetail", DbType.Int32, IsDetail);
                    DbInstance.AddInParameter(command, "Value1", DbType.String, Value1);
                    DbInstance.AddInParameter(command, "Value2", DbType.String, Value2);
                    DbInstance.AddInParameter(command, "WFAuditor", DbType.String, WFAuditor);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// spCRM_WFAPP_CanModify 检查是否能编辑
        /// </summary>
        public void CheckModify(string usertypieid, int node, string typeID, out int canEdit, out int canDel, out int canWrite)
        {
            // The procedure returns no rows, so it is run with ExecuteNonQuery and answers through
            // three Int32 output parameters. The out arguments are assigned only on success; every
            // catch clause throws, so a caller never sees them unassigned.
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_WFAPP_CanModify"))
                {
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, usertypieid);
                    DbInstance.AddInParameter(command, "@TypeID", DbType.String, typeID);
                    DbInstance.AddInParameter(command, "@NodeID", DbType.String, node);
                    DbInstance.AddOutParameter(command, "@canEdit", DbType.Int32, 4);
                    DbInstance.AddOutParameter(command, "@canDel", DbType.Int32, 4);
                    DbInstance.AddOutParameter(command, "@canWrite", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(command);
                    // Each output is read through ToString before conversion. An output left NULL
                    // comes back as DBNull, whose text is empty, and Convert.ToInt32("") throws
                    // FormatException, which the general handler wraps into ProgramException. So
                    // if the procedure leaves only canDel NULL, the whole call fails even though
                    // canEdit was set.
                    canEdit = Convert.ToInt32(DbInstance.GetParameterValue(command, "@canEdit").ToString());
                    canDel = Convert.ToInt32(DbInstance.GetParameterValue(command, "@canDel").ToString());
                    canWrite = Convert.ToInt32(DbInstance.GetParameterValue(command, "@canWrite").ToString());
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
                // This clause also receives the FormatException raised when one of the outputs
                // above is NULL.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        public void CheckSign(string usertypeid, int node, string typeID, out int canSign)
        {
            // Delegates to SelectWorkFlowProcessInfo and keeps only its first out value as the
            // sign permission.
            try
            {
                int canV; int canC; int canStart; int canEnd;
                // The arguments go in the order usertypeid, typeID, node, which differs from this
                // method's own parameter order. The canV, canC, canStart and canEnd results are
                // read into locals and then discarded.
                this.SelectWorkFlowProcessInfo(usertypeid, typeID, node, out canSign, out canV, out canC, out canStart, out canEnd);
            }
            catch (CrmCustomException)
            {
                // Exceptions raised inside SelectWorkFlowProcessInfo pass through these clauses
                // again, so anything that is not a CrmCustomException is logged and wrapped once
                // more at this level.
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
        /// 工作流树
        /// </summary>
        public DataTable SelectWorkFlowTree()
        {
            // Builds one flat list holding category rows (IsType=1) and flow rows (IsType=0). A
            // flow gets its category's TypeID with '000' appended as its own TypeID, and that
            // category's TypeID as its parentID. For example, flows in category '002' come out
            // with TypeID '002000' and parentID '002'. The inner join drops flows whose Type
            // matches no category, and flows in category '001' and flows with isNew other than 1
            // are left out.
            string sql = @"
                          select * from(
                          select ID,Name,TypeID,ParentTypeID As parentID,IsType=1,SortOrder from WF_MainType m 
                          union all 
                          select FlowID as ID,FlowName as Name,TypeID=b.TypeID+'000',b.TypeID as parentID,IsType=0 ,SortOrder from WF_Main a inner join WF_MainType b on a.Type=b.ID where a.isNew=1 and b.TypeID<>'001' 
                          ) a order by sortorder";
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The query has no parameters; the merged rows come back in one table ordered
                    // by SortOrder.
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// 按权限查询可见的工作流树
        /// </summary>
        /// <param name="usertypieid">用户类型ID</param>
        /// <param name="isadmin">是否管理员</param>
        /// <returns></returns>
        public DataTable SelectWorkFlowTreeForView(string usertypieid, bool isadmin)
        {
            // Returns category rows and visible flow rows in the same shape as SelectWorkFlowTree,
            // plus an IsCommon column. In both branches, a flow with a NULL Type is attached to
            // category '001', and only flows with isNew=1, IsDraft=0 and IsEnabled=1 are listed.
            string sql = "";

            if (isadmin)
            {
                //工作流树SQL语句(管理员)
                sql = @"
                          select * from(
                            select ID,Name,TypeID,ParentTypeID As parentID,IsType=1,SortOrder,IsCommon=0 from WF_MainType m 
                            union all 
                            select FlowID as ID,FlowName as Name,TypeID=b.TypeID+'000',b.TypeID as parentID,IsType=0,SortOrder=-1,CASE WHEN ISNULL(c.ID,0)=0 THEN 0 ELSE 1 END AS IsCommon from 
                            WF_Main a 
                            inner join WF_MainType b on (a.Type is null and b.TypeID='001') or a.Type=b.ID 
                            LEFT JOIN CRM_CommonWorkFlow c ON c.WorkFlowID=a.FlowID AND c.EmployeeTypeID=@EmployeeTypeID
                            where a.isNew=1 and a.IsDraft=0 and a.IsEnabled=1 
                        ) a order by a.SortOrder";
            }
            else
            {
                // For other users, a flow is listed when its TopFlowID equals the TopFlowID of any
                // flow that fn_getUserWorkFlowRight returns with OperLimit>0. A right on one flow
                // therefore makes every qualifying flow sharing its TopFlowID visible. Category
                // rows are not filtered in either branch.
                sql = @"
                          select * from(
                            select ID,Name,TypeID,ParentTypeID As parentID,IsType=1,SortOrder,IsCommon=0 from WF_MainType m 
                            union all 
                            select FlowID as ID,FlowName as Name,TypeID=b.TypeID+'000',b.TypeID as parentID,IsType=0,SortOrder=-1,CASE WHEN ISNULL(c.ID,0)=0 THEN 0 ELSE 1 END AS IsCommon from 
                            (
	                        select a.* from WF_Main a
	                        where  a.IsNew=1 and a.IsDraft=0 and a.IsEnabled=1 
	                        and a.TopFlowID in(
			                        select b.TopFlowID from fn_getUserWorkFlowRight(@EmployeeTypeID) a
			                        inner join WF_Main b on a.FlowID=b.FlowID
			                         where a.OperLimit>0
			                        )
                            ) a 
                            inner join WF_MainType b on (a.Type is null and b.TypeID='001') or a.Type=b.ID
                            LEFT JOIN CRM_CommonWorkFlow c ON c.WorkFlowID=a.FlowID AND c.EmployeeTypeID=@EmployeeTypeID
                        ) a order by a.SortOrder";
            }

            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The parameter is bound in both branches, because both SQL texts use it in
                    // the CRM_CommonWorkFlow join; the non-admin text also passes it to
                    // fn_getUserWorkFlowRight.
                    DbInstance.AddInParameter(command, "EmployeeTypeID", DbType.String, usertypieid);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// 表单流程种类查询
        /// </summary>
        public DataTable SelectWorkFlow(string usertypieid, int mainId, string keyword)
        {
            // Runs the report procedure for one main type and keyword. Unlike the FlowFilter-based
            // queries, the keyword is bound exactly as given.
            try
            {
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_WFUserReport"))
                {
                    DbInstance.AddInParameter(command, "chvKeywords", DbType.String, keyword);
                    DbInstance.AddInParameter(command, "EmployeeTypeId", DbType.String, usertypieid);
                    DbInstance.AddInParameter(command, "mainType", DbType.Int32, mainId);
                    // flowStatus is always sent as -1; this overload gives callers no way to
                    // choose it.
                    DbInstance.AddInParameter(command, "flowStatus", DbType.Int32, -1);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// 获取表单详情
        /// </summary>
        public DataTable SelectWorkFlowInfo(int id)
        {
            // id is an int, so the formatted text contains only a number. The LEFT JOIN keeps a
            // flow that has no matching category, with typeName and typeID NULL. An unknown id
            // yields an empty table, and FlowID appears twice in the result, once as ID and once
            // inside a.*.
            string sql = string.Format("select a.FlowID as ID,a.*,b.Name as typeName ,b.typeID from wf_main a left join wf_mainType b on a.type=b.Id where FlowID={0}", id);
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// 根据流程Id查询所有表单
        /// </summary>
        /// <param name="id">流程Id</param>
        /// <returns>结果集</returns>
        public DataTable SelectFromByFlowID(int id)
        {
            // Lists each form used by the flow's nodes exactly once, ordered by the lowest NodeId
            // that uses it. For example, if nodes 3 and 7 use form 10 and node 5 uses form 12, the
            // result is form 10 (first used at node 3) and then form 12 (node 5). Nodes whose
            // FormID has no CRM_CustomHtml row are dropped by the inner join.
            string sql = string.Format("select a.FormID,a.FormName from (select Min(a.NodeId) as NodeId,a.FormID,b.Name as FormName from WF_Nodes a inner join CRM_CustomHtml b on a.FormID=b.ID where a.FlowID={0} group by a.FormID,b.Name) a order by a.NodeID", id);
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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
        /// 修改工作流
        /// </summary>
        /// <param name="item">workFlowInfo</param>
        public void UpdateWorkFlowMain(WorkFlowInfo item, string editorTypeID)
        {
            // The old Type and the TopFlowID are read before any update, so @OldType holds the
            // value before the change. Name, description, editor and ModifyDate change only on
            // this FlowID, while Type is rewritten on every flow sharing the TopFlowID. Only when
            // Type actually changes does the cursor run spCRM_CacheWFVisibleDepartments for each
            // user type from both sources; UNION ALL keeps duplicates, so a type listed in both is
            // processed twice. If the old Type is NULL, the <> test is not true and the refresh is
            // skipped. If flowId is unknown, both variables stay NULL and no row is updated.
            string sql = @"
                DECLARE @OldType INT,@TopFlowID INT;
                SELECT @OldType=Type,@TopFlowID=TopFlowID FROM WF_Main WHERE FlowID=@flowId;

                update WF_Main set FlowName=@flowName,Description=@desc,EditorTypeID=@EditorTypeID,ModifyDate=GETDATE() where FlowID=@flowId;
                update WF_Main set Type=@type where TopFlowID=@TopFlowID;

                IF @OldType<>@type
                BEGIN
                    DECLARE @UserTypeID VARCHAR(30);
            
                    DECLARE #U_WFRight_CUR CURSOR SCROLL FOR
                    SELECT UserTypeID FROM dbo.CRM_UserLimitTempletMap
                    UNION ALL 
                    SELECT EmployeeTypeID AS UserTypeID FROM dbo.CRM_LimitTemplet WHERE IsTemplet=0
                    OPEN #U_WFRight_CUR;
                    FETCH NEXT FROM #U_WFRight_CUR INTO @UserTypeID
                    WHILE @@FETCH_STATUS=0
                    BEGIN
	                    EXEC spCRM_CacheWFVisibleDepartments @UserTypeID,NULL;
	                    FETCH NEXT FROM #U_WFRight_CUR INTO @UserTypeID
                    END
                    CLOSE #U_WFRight_CUR;
                    DEALLOCATE #U_WFRight_CUR;
                END
            ";
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "flowName", DbType.String, item.FlowName);
                    DbInstance.AddInParameter(command, "flowId", DbType.Int32, item.ID);
                    // The tree queries join WF_Main.Type to WF_MainType.ID, so item.typeID must
                    // carry that ID and not a TypeID code; SelectWorkFlowTypeID maps such a code
                    // to the ID.
                    DbInstance.AddInParameter(command, "type", DbType.String, item.typeID);
                    DbInstance.AddInParameter(command, "desc", DbType.String, item.Description);
                    DbInstance.AddInParameter(command, "EditorTypeID", DbType.String, editorTypeID);
                    DbInstance.ExecuteNonQuery(command);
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
        /// 获取工作流类型详情
        /// </summary>
        public DataTable SelectWorkFlowTypeID(string typeId)
        {
            // Looks up the ID of a category from its TypeID code. The result has one row per
            // matching category and is empty when the code is unknown.
            string sql = "select id from wf_maintype  where  typeId =@typeId";
            try
            {
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "typeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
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

        #endregion

    }
}
