/*
 * Reads and writes workflow data: user delegation records, the workflows a user may see, node
 * forms, field permissions and node writors. Each method builds either an inline SQL text or a
 * stored procedure command on DbInstance, binds its parameters, runs it and returns the first
 * table of the result, or nothing for the write calls. Every method handles errors the same way.
 * CrmCustomException is rethrown unchanged. DbException and any other exception are written to
 * Logger and replaced by a ProgramException that carries only the message. The methods share no
 * state beyond DbInstance and Logger, and they can be called in any order.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace ZalvoLio.Business.Flow
{
    public partial class WorkFlowManageDAL : CrmDalBase
    {
        /// <summary>
        /// 获取工作流委托信息
        /// </summary>
        /// <param name="usertypieid"></param>
        /// <param name="isadmin"></param>
        /// <returns></returns>
        public DataTable SelectWorkFlowEntrust(string usertypieid, bool isadmin, int flowId)
        {

            // The query text is one of four variants: admin or non-admin, each with or without a
            // filter on a single workflow when flowId is positive.
            string sql = "";
            try
            {
                // Admins see the delegations of every user, so the admin texts have no OldUser
                // filter and no parameter is bound for them.
                if (isadmin)
                {
                    // With a positive flowId, the WF_Main join is an inner join limited to that
                    // FlowID and IsNew=1. Delegations with no such row for that flow drop out. A
                    // flowId of 0 or below takes the else branch, which lists them all.
                    if (flowId > 0)
                    {
                        // CRM_Employee is joined twice: b for the delegating user (OldUser) and c
                        // for the delegate (NewUser). Both joins are inner, so a record is omitted
                        // if either user is missing. Rows are ordered newest ID first.
                        sql = string.Format(@"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,d.FlowName,d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID  
                                inner join CRM_Employee c on a.NewUser=c.TypeID  
                                inner join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 and d.FlowID={0} order by a.ID desc", flowId);
                    }
                    else
                    {
                        // The left join keeps delegations with no current workflow row. For those
                        // rows FlowName becomes '' through isnull, while FlowID stays NULL.
                        sql = @"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,FlowName=isnull(d.FlowName,''),d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID 
                                inner join CRM_Employee c on a.NewUser=c.TypeID 
                                left join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 order by a.ID desc";
                    }

                    // No parameter is added because neither admin text contains a placeholder.
                    using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        // The text is a single select, so the DataSet holds one table, and that
                        // table is returned.
                        return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    }
                }
                else
                {
                    // The two non-admin texts have the same shape as the admin ones, plus a where
                    // on a.OldUser. The caller therefore sees only delegations made by
                    // usertypieid.
                    if (flowId > 0)
                    {
                        // flowId is appended to the text here instead of being bound, and it gives
                        // the same single-flow inner join as the admin variant.
                        sql = @"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,d.FlowName,d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID 
                                inner join CRM_Employee c on a.NewUser=c.TypeID 
                                inner join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 and d.FlowID=" + flowId.ToString() + @" 
                                 where a.OldUser=@usertypieid order by a.ID desc";
                    }
                    else
                    {
                        sql = @"select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,FlowName=isnull(d.FlowName,''),d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a inner join CRM_Employee b on a.OldUser=b.TypeID 
                                inner join CRM_Employee c on a.NewUser=c.TypeID 
                                left join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 
                                where a.OldUser=@usertypieid order by a.ID desc";
                    }

                    using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        // The name matches the @usertypieid placeholder, which both non-admin
                        // texts contain.
                        this.DbInstance.AddInParameter(dbCommand, "usertypieid", DbType.String, usertypieid);
                        return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    }
                }
            }
            catch (CrmCustomException ex)
            {
                // A bare throw keeps the original exception and its stack trace for custom
                // exceptions.
                throw;
            }
            catch (DbException e)
            {
                // The full exception text, including the stack, goes to the log under the
                // data-access prefix. The caller gets only a ProgramException built from the
                // message, so the original exception type is lost above this layer.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                // Any other failure, such as a provider or conversion error that is not a
                // DbException, follows the same path under the unknown-error prefix.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 更新委托
        /// </summary>
        /// <param name="usertypieid">委托人</param>
        public void UpdateWorkFlowDeletegate(string usertypieid, string data)
        {

            try
            {
                // The whole save runs in spCRM_WFUserReplaceAdd. The method neither parses nor
                // checks data; it hands data over unchanged as one string parameter.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_WFUserReplaceAdd"))
                {
                    // usertypieid is passed as employeeTypeId, which identifies the user whose
                    // delegations the procedure updates.
                    this.DbInstance.AddInParameter(dbCommand, "employeeTypeId", DbType.String, usertypieid);
                    this.DbInstance.AddInParameter(dbCommand, "datalist", DbType.String, data);
                    // The affected-row count is discarded, so a caller learns of failure only
                    // through an exception.
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取有看到权限的工作流
        /// </summary>
        public DataTable selectRightWorkFlow(string usertypieid, bool isadmin, bool isManagePage = false)
        {
            // The cases are checked in order, admin first, so isManagePage has no effect when
            // isadmin is true.
            string sql = "";
            try
            {
                if (isadmin)
                {
                    // Admins get every workflow that has IsNew=1, ordered by FlowID.
                    sql = "select b.FlowID,b.FlowName from  WF_Main b where b.isNew=1 order by b.FlowID";
                }
                else if (isManagePage)//工作流管理页面
                {
                    // On the management page a non-admin sees only the current workflows they
                    // created, matched on CreatorTypeID.
                    sql = @"select b.FlowID,b.FlowName from  WF_Main b where b.isNew=1 and CreatorTypeID=@usertypieid order by b.FlowID";
                }
                else//非工作流管理页面
                {
                    // Elsewhere, visibility comes from the table function
                    // fn_getUserCanSeeWorkFlow. Only rows with ViewRange above 0 count, and only
                    // flows that have an IsNew=1 row in WF_Main.
                    sql = "select b.FlowID ,b.FlowName from fn_getUserCanSeeWorkFlow(@usertypieid) a inner join WF_Main b on a.FlowID=b.FlowID where b.isNew=1 and a.ViewRange>0 order by b.FlowID";
                }

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    // The same single parameter is bound whichever of the three texts was chosen.
                    this.DbInstance.AddInParameter(dbCommand, "usertypieid", DbType.String, usertypieid);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 根据id获取委托信息
        /// </summary>
        public DataTable SelectDeletegateItem(int id)
        {

            try
            {
                // The listing sits inside a derived table and the ID filter is applied outside it.
                // Every join is a left join, so unlike SelectWorkFlowEntrust a record is still
                // returned with NULL names when an employee or workflow row is missing. An unknown
                // id gives an empty table.
                string sql = @"select * from (select a.ID,b.TypeID as OldTypeID,b.Name as OldName,c.TypeID as NewTypeID,c.Name as NewName,FlowName=isnull(d.FlowName,''),d.FlowID,a.BeginDate,a.EndDate 
                                from WF_UserReplace a left join CRM_Employee b on a.OldUser=b.TypeID 
                                left join CRM_Employee c on a.NewUser=c.TypeID 
                                left join WF_Main d on a.TopFlowID=d.TopFlowID and d.IsNew=1 ) as tb where ID=@id";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 删除记录
        /// </summary>
        public void DeleteGate(string usertypieid, int id)
        {

            try
            {
                // Deletion runs in spCRM_WFUserReplaceDel. The method itself does not check that
                // record id belongs to usertypieid; it only passes both values on.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_WFUserReplaceDel"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "employeeTypeId", DbType.String, usertypieid);
                    this.DbInstance.AddInParameter(dbCommand, "id", DbType.Int32, id);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取工作流委托操作日志
        /// </summary>
        /// <param name="oldId">委托操作前人</param>
        /// <param name="newId">委托操作后人</param>
        /// <param name="LowerDate">下限日期</param>
        /// <param name="UpperDate">上限日期</param>
        /// <returns></returns>
        public DataTable SelectWorkFlowLog(string oldId, string newId, DateTime? LowerDate, DateTime? UpperDate, string createTypeId, int pageNo)
        {
            try
            {
                // Filtering and paging of the delegation log are done by spCRM_WFUserReplaceLog.
                // This method only forwards the filter values and returns the first result table.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_WFUserReplaceLog"))
                {
                    // The creator, both user ids and the nullable dates are passed exactly as
                    // received. How a null or empty filter is treated is decided by the procedure.
                    this.DbInstance.AddInParameter(dbCommand, "creatorTypeId", DbType.String, createTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "oldUserTypeId", DbType.String, oldId);
                    this.DbInstance.AddInParameter(dbCommand, "newUserTypeId", DbType.String, newId);
                    this.DbInstance.AddInParameter(dbCommand, "lowerDate", DbType.DateTime, LowerDate);
                    this.DbInstance.AddInParameter(dbCommand, "upperDate", DbType.DateTime, UpperDate);
                    // The parameter name must match the procedure's parameter name character for
                    // character, or the call fails at run time.
                    this.DbInstance.AddInParameter(dbCommand, "PaegNo", DbType.String, pageNo);

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取工作流基本信息
        /// </summary>
        /// <param name="flowId">工作流id</param>
        /// <returns>工作流基本信息</returns>
        public DataTable SelectWorkFlowDetail(int flowId)
        {
            try
            {
                // Two selects are joined by union, which also removes duplicate rows. The first
                // covers nodes whose WritorMode is not 4. Its label is the CRM_Department name for
                // modes 3 and 31, the CRM_DutyTable name for mode 7, and '' otherwise; for
                // example, a mode 7 node whose NodeIdForWrite matches a duty row shows that duty's
                // name. The second covers mode 4 nodes, labelled from CRM_LimitTemplet; because
                // that join is inner, a mode 4 node with no matching template is dropped. Each row
                // repeats the flow's WF_Main columns.
                var findsql = @"select a.*,b.FlowName,b.Description,b.FlowType,b.Type,b.IsNew,b.IsDraft,b.CreatorDismiss,c.Name as TypeName,NodeIdForWriteLabel=case a.WritorMode when 3 then isnull(d.Name,'') when 31 then isnull(d.Name,'') when 7 then isnull(f.Name,'') else '' end 
	                    from WF_Nodes a inner join WF_Main b on a.FlowID=b.FlowID 
	                    left join WF_MainType c on c.ID=b.Type 
	                    left join CRM_Department d on a.NodeIdForWrite=d.TypeID 
	                    left join CRM_DutyTable f on a.NodeIdForWrite=f.TypeID 
	                    where a.FlowID=@flowId and a.WritorMode<>4 
	                    union 
	                    select a.*,b.FlowName,b.Description,b.FlowType,b.Type,b.IsNew,b.IsDraft,b.CreatorDismiss,c.Name as TypeName,NodeIdForWriteLabel=isnull(e.Name,'') 
	                    from WF_Nodes a inner join WF_Main b on a.FlowID=b.FlowID 
	                    left join WF_MainType c on c.ID=b.Type 
	                    inner join CRM_LimitTemplet e on a.NodeIdForWrite=e.ID and a.WritorMode=4 
	                    where a.FlowID=@flowId";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    // The one @flowId parameter serves both halves of the union.
                    this.DbInstance.AddInParameter(dbCommand, "flowId", DbType.Int32, flowId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取关联表单
        /// </summary>
        /// <param name="nodeId">节点Id</param>
        /// <returns>表单信息</returns>
        public DataTable SelectFormByNode(int nodeId)
        {
            try
            {
                // The form id is read from the node by a subquery. If the node does not exist or
                // its Formid is NULL, the result is an empty table. If the subquery returned more
                // than one row, SQL Server would raise an error and it would surface as the
                // DbException path.
                var findsql = "select id,name from CRM_CustomHtml where ID=(select Formid from WF_Nodes where nodeid=@nodeId)";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "nodeId", DbType.Int32, nodeId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 根据逗号分隔的表单Id集合获取表单信息
        /// </summary>
        /// <param name="ids">id集合</param>
        /// <returns>表单信息</returns>
        public DataTable SelectFormListByIds(string ids)
        {
            try
            {
                // The list is split on commas only, with no trimming. A null ids throws
                // NullReferenceException here, which ends up as a ProgramException through the
                // last catch.
                var arr = ids.Split(new char[] { ',' });
                var sql = "";
                // One placeholder is built per item. For example, ids "5,8,13" gives three items
                // and the text "@id0,@id1,@id2".
                for (int i = 0; i < arr.Length; i++)
                {
                    // Only the first placeholder has no leading comma; every later one is prefixed
                    // with one.
                    if (sql != "")
                    {
                        sql += string.Format(",@id{0}", i);
                    }
                    else
                    {
                        sql = string.Format("@id{0}", i);
                    }
                }
                // The IN list holds only placeholders; the values themselves are bound to the
                // command below.
                sql = "select ID,Name from CRM_CustomHtml where ID in (" + sql + ")";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < arr.Length; i++)
                    {
                        // Each item is bound by its position, so the placeholder index and the
                        // item index match. The items are still strings typed as Int32, so each
                        // must convert to an integer when the command runs; an empty item, as in
                        // "5,,8", is still given its own placeholder.
                        this.DbInstance.AddInParameter(dbCommand, string.Format("id{0}", i), DbType.Int32, arr[i]);
                    }

                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取字段权限
        /// </summary>
        /// <param name="nodeId">节点id</param>
        /// <returns>字段权限</returns>
        public DataTable SelectFieldLimitByNode(int nodeId, int formId = 0, CrmBizObjectType objType = CrmBizObjectType.WorkFlowNode, string sysObjTempId = "")
        {
            try
            {
                string findsql = "";
                // An empty or null sysObjTempId becomes 0. Non-numeric text makes Convert.ToInt32
                // throw FormatException, which leaves the method as a ProgramException.
                int intSysObjTempId = String.IsNullOrEmpty(sysObjTempId) ? 0 : Convert.ToInt32(sysObjTempId);
                // For Contact, Customer and Order, the result combines system fields with custom
                // fields. System fields come from CRM_ConstDefineCusSetting, filtered by object
                // code and template id, and are named by CoTableField. Custom fields come from
                // CRM_CustomFieldConfig, filtered only by node. union all keeps duplicate rows,
                // and the combined set is sorted by FieldName.
                if (objType == CrmBizObjectType.Contact || objType == CrmBizObjectType.Customer || objType == CrmBizObjectType.Order)
                {
                    // The object code from CrmBizObjectTypeDBMap.ToDBString and the template id
                    // are written into the text; only nodeId is bound as a parameter.
                    findsql = @"select * from (
                            select a.*,b.Name as FormName,c.CoTableField as FieldName
                                    from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_ConstDefineCusSetting c on a.FieldID=c.ID where a.NodeID=@nodeId and c.CoObject='" +
                                    CrmBizObjectTypeDBMap.ToDBString(objType) + "' and c.CoTempletID=" + intSysObjTempId + @"
                            union all
                            select a.*,b.Name as FormName,c.Name as FieldName from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_CustomFieldConfig c on a.FieldID=c.ID where a.NodeID=@nodeId
                            ) a 
                            order by a.FieldName";
                }
                else if (objType == CrmBizObjectType.Order || objType == CrmBizObjectType.Opportunity)
                {
                    // This branch returns system fields only, named by CoTableField. Nothing from
                    // CRM_CustomFieldConfig is included.
                    findsql = @"select a.*,b.Name as FormName,c.CoTableField as FieldName
                                    from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_ConstDefineCusSetting c on a.FieldID=c.ID where a.NodeID=@nodeId and c.CoObject='" +
                                    CrmBizObjectTypeDBMap.ToDBString(objType) + "' and c.CoTempletID=" + intSysObjTempId + @"
                            order by FieldName";
                }
                else if (objType == CrmBizObjectType.Activity)
                {
                    // For Activity, system fields are filtered by object code alone, without the
                    // template id. Custom fields are limited to the form that CRM_ContentTemplate
                    // row intSysObjTempId points to. For example, sysObjTempId "12" keeps only
                    // custom fields on template 12's form, and an empty value looks up template 0.
                    findsql = @"select * from (
                            select a.*,b.Name as FormName,c.CoTableField as FieldName
                                    from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_ConstDefineCusSetting c on a.FieldID=c.ID where a.NodeID=@nodeId and c.CoObject='" +
                                    CrmBizObjectTypeDBMap.ToDBString(objType) + @"' 
                            union all
                            select a.*,b.Name as FormName,c.Name as FieldName from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_CustomFieldConfig c on a.FieldID=c.ID where a.NodeID=@nodeId
                            AND b.ID=(SELECT FormID FROM CRM_ContentTemplate WHERE ID=" + intSysObjTempId + @")
                            ) a 
                            order by a.FieldName";
                }
                else
                {
                    // Every other type, including the default WorkFlowNode, gets custom fields
                    // only. A positive formId narrows the result to that one form. Rows are sorted
                    // by form name, then field name.
                    if (formId > 0)
                        findsql = "select a.*,b.Name as FormName,c.Name as FieldName from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_CustomFieldConfig c on a.FieldID=c.ID where a.NodeID=@nodeId and a.FormID=" + formId + " order by b.Name,c.Name";
                    else
                        findsql = "select a.*,b.Name as FormName,c.Name as FieldName from WF_FieldLimit a inner join CRM_CustomHtml b on a.FormID=b.ID inner join CRM_CustomFieldConfig c on a.FieldID=c.ID where a.NodeID=@nodeId order by b.Name,c.Name";
                }

                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    // nodeId is the only bound parameter; every other value is already in the
                    // query text.
                    this.DbInstance.AddInParameter(dbCommand, "nodeId", DbType.Int32, nodeId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获得使用有工作流模板在工作台明细页面中可编辑字段列表
        /// </summary>
        /// <param name="wfTypeId">工作流实例typeid</param>
        /// <param name="formId">表单id</param>
        /// <returns>可编辑的字段列表</returns>
        public DataTable SelectAllowEditFields(string wfTypeId, int formId)
        {
            try
            {
                // The permissions of every node in the instance's flow are merged for one form. A
                // field counts as editable if any node allows it, with a NULL flag counted as 0.
                // For example, a field with IsAllowEdit 0 at one node and 1 at another yields 1.
                // Because the rows are grouped by name, fields that share a name are merged, and
                // an unknown instance id gives no rows.
                string findsql = @"SELECT b.Name as FieldName,IsAllowEdit=MAX(IsNull(a.IsAllowEdit,0)) FROM WF_FieldLimit a
                            INNER JOIN CRM_CustomFieldConfig b on a.FieldID=b.ID
                            WHERE a.NodeID IN (SELECT NodeID FROM dbo.WF_Nodes WHERE FlowId=(SELECT FlowID FROM dbo.WF_Instance WHERE TypeID=@instanceTypeId)) 
                            AND a.FormID = @formId
                            GROUP BY b.Name";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "instanceTypeId", DbType.String, wfTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "formId", DbType.Int32, formId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取使用该工作流的表单是否可以编辑
        /// </summary>
        /// <param name="wfTypeId">实例TypeId</param>
        /// <returns></returns>
        public DataTable SelectFormIsAllowEditFields(string wfTypeId)
        {
            try
            {
                // This is the same merge done per form across all fields of the flow: a form gets
                // 1 when any field at any node is editable.
                string findsql = @"SELECT FormID,IsAllowEdit=MAX(IsNull(IsAllowEdit,0)) FROM WF_FieldLimit 
                            WHERE NodeID IN (SELECT NodeID FROM dbo.WF_Nodes WHERE FlowId=(SELECT FlowID FROM dbo.WF_Instance WHERE TypeID=@instanceTypeId)) 
                            GROUP BY FormID";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "instanceTypeId", DbType.String, wfTypeId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取使用该工作流当前用户的可编辑权限
        /// </summary>
        /// <param name="usertypeid">当前用户typeid</param>
        /// <param name="instanceTypeId">实例TypeId</param>
        /// <param name="nodeId">节点id</param>
        /// <returns></returns>
        public DataTable SelectFieldLimitByNode(string usertypeid, string instanceTypeId, int nodeId)
        {
            try
            {
                // This overload, with a string first argument, leaves per-user field permissions
                // to spCRM_WFGetFieldLimit. It returns whatever first table the procedure
                // produces.
                using (DbCommand dbCommand = this.DbInstance.GetStoredProcCommand("spCRM_WFGetFieldLimit"))
                {
                    this.DbInstance.AddInParameter(dbCommand, "UserTypeId", DbType.String, usertypeid);
                    this.DbInstance.AddInParameter(dbCommand, "WfTypeId", DbType.String, instanceTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "NodeID", DbType.Int32, nodeId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 根据系统对象获取权限设定
        /// </summary>
        /// <param name="curUserTypeId">操作人</param>
        /// <param name="objType">系统对象类型</param>
        /// <param name="wfInstanceTypeId">流程实例TypeId</param>
        /// <param name="sysObjTempId">模板Id</param>
        /// <returns></returns>
        public DataTable SelectFieldLimitBySysObject(string curUserTypeId, CrmBizObjectType objType, string wfInstanceTypeId, string sysObjTempId)
        {
            try
            {
                string findsql = "";
                // The template id is converted the same way as in the other SelectFieldLimitByNode
                // overload: empty gives 0 and non-numeric text throws.
                int intSysObjTempId = String.IsNullOrEmpty(sysObjTempId) ? 0 : Convert.ToInt32(sysObjTempId);
                // Only Customer, Activity and Opportunity run the real query. Every other type
                // gets WHERE 1=2, which returns an empty table with WF_FieldLimit's own columns.
                if (objType == CrmBizObjectType.Customer || objType == CrmBizObjectType.Activity || objType == CrmBizObjectType.Opportunity)
                {
                    // The IF lets only a user who appears in the instance's step info, or who
                    // created the instance, get results; anyone else gets the empty ELSE result.
                    // The permissions are merged over the nodes the user took part in, plus the
                    // NodeType=0 step when the user is the creator. MAX means any granting node
                    // wins for IsShow, IsInput and IsAllowNull. FieldName is the system
                    // CoTableField if found, otherwise the custom field name matched on
                    // FormID=ConfigType, otherwise ''.
                    findsql = @"IF EXISTS(SELECT 1 FROM WF_Instance_StepInfo WHERE TypeID=@TypeID AND EmployeeTypeID=@EmployeeTypeID
                                UNION SELECT 1 FROM WF_Instance WHERE TypeID=@TypeID AND CreatorTypeID=@EmployeeTypeID)
                            BEGIN
	                            SELECT ISNULL(b.CoTableField,ISNULL(c.Name,'')) AS FieldName,a.IsShow,a.IsInput,a.IsAllowNull FROM 
	                            (
		                            SELECT FormID,FieldID,IsShow=MAX(IsShow),IsInput=MAX(IsInput),IsAllowNull=MAX(IsAllowNull) FROM WF_FieldLimit WHERE NodeID IN
		                            (
			                            SELECT NodeID FROM WF_Instance_StepInfo WHERE TypeID=@TypeID AND EmployeeTypeID=@EmployeeTypeID
			                            UNION
			                            SELECT b.NodeID FROM WF_Instance a INNER JOIN WF_Instance_Steps b ON a.TypeID=b.TypeID AND b.NodeType=0 WHERE a.TypeID=@TypeID AND a.CreatorTypeID=@EmployeeTypeID
		                            ) GROUP BY FormID,FieldID
	                            ) a
	                            LEFT JOIN (SELECT ID,CoTableField FROM CRM_ConstDefineCusSetting WHERE CoObject=@CoObject AND CoTempletID=@CoTempletID) b ON a.FieldID=b.ID
	                            LEFT JOIN CRM_CustomFieldConfig c ON a.FieldID=c.ID AND a.FormID=c.ConfigType
                            END
                            ELSE
	                            SELECT * FROM WF_FieldLimit WHERE 1=2";
                }
                else
                {
                    findsql = @"SELECT * FROM WF_FieldLimit WHERE 1=2";
                }
                // The two possible results have different columns: the real branch gives
                // FieldName, IsShow, IsInput and IsAllowNull, while the empty one gives
                // WF_FieldLimit's columns. Callers should check the row count before reading
                // columns by name.
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    // All four parameters are added on both paths; the WHERE 1=2 text simply does
                    // not refer to them.
                    this.DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, wfInstanceTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@EmployeeTypeID", DbType.String, curUserTypeId);
                    this.DbInstance.AddInParameter(dbCommand, "@CoObject", DbType.String, CrmBizObjectTypeDBMap.ToDBString(objType));
                    this.DbInstance.AddInParameter(dbCommand, "@CoTempletID", DbType.Int32, intSysObjTempId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
        /// 获取节点授权信息
        /// </summary>
        /// <param name="nodeId">节点Id</param>
        /// <returns>授权信息</returns>
        public DataTable SelectWritorsByNode(int nodeId)
        {
            try
            {
                // Writors with flag 0 are login users shown under their employee's name, and
                // writors with flag 1 are CRM_LimitTemplet entries shown under the template's
                // name. A union takes its column names from its first select, so the result
                // columns are ID, OpName and Flag and the LoginName alias never appears. Because
                // the joins are inner, writors whose user or template is missing are dropped.
                var findsql = @"select * from (select b.ID,c.Name as OpName,a.Flag from WF_Writor a inner join CRM_LoginUser b ON a.UserID = b.ID inner join CRM_Employee c on b.InnerObjectTypeID=c.TypeID where a.NodeID=@nodeId and a.flag=0 union all select c.ID,c.Name as LoginName,a.Flag from WF_Writor a inner JOIN CRM_LimitTemplet c ON a.UserID = c.ID where a.NodeID=@nodeId and a.flag=1) a";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(findsql))
                {
                    // The one @nodeId parameter serves both halves of the union.
                    this.DbInstance.AddInParameter(dbCommand, "nodeId", DbType.Int32, nodeId);
                    return this.DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException ex)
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
