/*
 * Reads and advances workflow instances for a CRM-style data layer: it lists an instance's nodes,
 * shows who acted at each node, checks the current user's rights, and moves an instance to its
 * next node. Each method builds one command on DbInstance, either inline SQL or a stored
 * procedure, binds its inputs, executes it, and returns either the first result table or the
 * procedure's output parameters. Rows from SelectWorkFlowNode (StepsID, NodeID, NodeType) match
 * the inputs of SelectWorkFlowNodeDetail. The curNodeStepId from SelectWorkFlowProcessNode feeds
 * SelectAuditInfoByTypeId. The TypeID and NodeID that InsertWorkFlowIndex writes back onto the
 * instance are what ExecuteGotoNextNode sends. Every method shares one error policy:
 * CrmCustomException passes through unchanged, and any other exception is logged and rethrown as a
 * ProgramException that carries only its message.
 */
using System;
using System.Data.Common;
using ZalvoLio.Common;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 客户端数据访问类
    /// </summary>
    public partial class WorkFlowManageDAL : CrmDalBase
    {
        /// <summary>
        /// 根据流程实例ID得到流程节点（节点id,节点名称）
        /// </summary>
        /// <param name="TypeID"></param>
        /// <returns></returns>
        public DataTable SelectWorkFlowNode(String TypeID)
        {
            try
            { 
                // Builds one ordered list from three sources. Finished steps come from
                // WF_Instance_Steps and WF_Instance_StepsHis, tagged passNode=1 and flagged as
                // timed out when TimeoutType > 0. The instance's current node comes from
                // WF_Instance, tagged passNode=0 with ID 0, and flagged as timed out when
                // NodeOutTime is already past; a null NodeOutTime counts as now, so it is not
                // timed out. Ordering by passNode desc, then ID, puts passed steps first. Example:
                // steps 5 and 7 on nodes 1 and 2, current node 3, give rows (5,1), (7,2), (0,3).
                // UNION drops identical rows, and the left join keeps rows that have no WF_Nodes
                // match, with a null NodeName and NodeType.
                string strSql =@"select a.ID as StepsID,a.IsTimeOut,a.TimeoutType,a.NodeID,b.NodeName,b.NodeType 
                                    from (
	                                    select IsTimeOut=case when TimeoutType>0 then 1 else 0 end,ID,NodeID,passNode=1,TimeoutType 
	                                    from WF_Instance_Steps 
	                                    where TypeID=@TypeID 
	
	                                    UNION 
	
	                                    select IsTimeOut=case when TimeoutType>0 then 1 else 0 end,ID,NodeID,passNode=1,TimeoutType 
	                                    from WF_Instance_StepsHis
	                                    where TypeID=@TypeID
	
	                                    UNION
	
	                                    select IsTimeOut=case when isnull(NodeOutTime,getdate())<getdate() then 1 else 0 end,ID=0,NodeID,passNode=0,isnull(NodeOutType,0) as TimeoutType 
	                                    from WF_Instance 
	                                    where TypeID=@TypeID and NodeID>0--排除否决的情况
                                    ) a left join WF_Nodes b on a.NodeID=b.NodeID order by a.passNode desc,a.ID";
                using (DbCommand dbComand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The single TypeID value is used by all three branches of the UNION.
                    DbInstance.AddInParameter(dbComand, "TypeID", DbType.String, TypeID);

                    // The batch produces exactly one result set. When nothing matches, the caller
                    // gets an empty table, not null.
                    return DbInstance.ExecuteDataSet(dbComand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown bare, so their type and stack survive for the
                // caller.
                throw;
            }
            catch (DbException ex)
            {
                // The full exception, stack included, goes only to the log. The ProgramException
                // raised next carries just the message text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Catches everything else, including the plain Exceptions this class throws
                // itself. They are logged under the unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 流程节点详情
        /// </summary>
        /// <param name="TypeID"></param>
        /// <param name="NodeID"></param>
        /// <param name="Style"></param>
        /// <returns></returns>
        public DataTable SelectWorkFlowNodeDetail(String TypeID, int NodeID, string Style,int stepsId,int nodeType)
        {
            try
            {
                // Picks one of three queries in T-SQL. NodeType 0 returns a single made-up row for
                // the instance creator: the Style is 'Writor', the opinion is empty, and NodeID is
                // echoed from the parameter. For other node types, history rows for the step,
                // filtered by StepsId and Style, win when any exist. Otherwise the live
                // WF_Instance_StepInfo rows for TypeID, NodeID and Style are used. Opinion codes
                // 0, 1, 2, 4 and 8 map to display labels (not approved, withdrawn, rejected,
                // passed, all passed); any other code gives a null disOpinion.
                string strSql = @"
                                IF @NodeType=0
                                    SELECT NodeID=@NodeID,Opinion='',disOpinion='',Remark='',Style='Writor',a.ModifyDate,b.Name as EmployeeName 
                                    FROM WF_Instance a
                                    INNER JOIN dbo.CRM_Employee b ON a.CreatorTypeID=b.TypeID
                                    WHERE a.TypeID=@TypeID
                                ELSE
                                BEGIN
                                    IF EXISTS(SELECT 1 FROM WF_Instance_StepInfoHis WHERE StepsId=@StepsId)
                                
                                        select a.NodeID,a.Opinion,disOpinion= case a.Opinion when 0 then '未审批'
				                                                                            when 1 then '撤销' 
				                                                                            when 2 then '否决' 
				                                                                            when 4 then '通过' 
				                                                                            when 8 then '全部通过' end,
                                        a.Remark,a.Style,a.ModifyDate,b.Name as EmployeeName 
                                        from WF_Instance_StepInfoHis a 
                                        inner join CRM_Employee b on b.TYPEid=a.EmployeeTypeID 
                                        where a.StepsId=@StepsId and a.Style=@Style
                                    ELSE
                                        select a.NodeID,a.Opinion,disOpinion= case a.Opinion when 0 then '未审批'
				                                                                            when 1 then '撤销' 
				                                                                            when 2 then '否决' 
				                                                                            when 4 then '通过' 
				                                                                            when 8 then '全部通过' end,
                                        a.Remark,a.Style,a.ModifyDate,b.Name as EmployeeName 
                                        from WF_Instance_StepInfo a 
                                        inner join CRM_Employee b on b.TYPEid=a.EmployeeTypeID 
                                        where a.TypeID=@TypeID and a.NodeID=@NodeID and a.Style=@Style
                                END";
                using (DbCommand dbComand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // All five values are bound even though each branch reads only some of them.
                    // SQL Server compiles the whole batch, so every referenced variable must be
                    // declared. A current-node row from SelectWorkFlowNode has StepsID 0, so it
                    // reaches the live-table branch unless history holds rows with StepsId 0.
                    DbInstance.AddInParameter(dbComand, "TypeID", DbType.String, TypeID);
                    DbInstance.AddInParameter(dbComand, "NodeID", DbType.Int32, NodeID);
                    DbInstance.AddInParameter(dbComand, "Style", DbType.String, Style);
                    DbInstance.AddInParameter(dbComand, "StepsId", DbType.Int32, stepsId);
                    DbInstance.AddInParameter(dbComand, "NodeType", DbType.Int32, nodeType);

                    return DbInstance.ExecuteDataSet(dbComand).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                // Same error policy as SelectWorkFlowNode: custom exceptions pass through, and
                // everything else is logged and wrapped.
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
        /// 当前活动节点的表单Id
        /// </summary>
        /// <param name="usertypieid"></param>
        /// <param name="flowId"></param>
        public void SelectFormIdByCurFlow(string usertypieid, string typeId, int flowId, out int curFormId, out int curNodeId, out string curNodeName, out int curNodeType)
        {
            try
            {
                // The procedure resolves, for this employee, flow and instance, which form and
                // node are current. All four results come back as output parameters.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_GetCurFormID"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeId", DbType.String, usertypieid);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCommand, "@InstanceTypeID", DbType.String, typeId);
                    // For fixed-width Int32 outputs the size argument is 0. The node name output
                    // below gets an explicit size of 100.
                    DbInstance.AddOutParameter(dbCommand, "@curNodeId", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@curFormId", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@curNodeName", DbType.String, 100);
                    DbInstance.AddOutParameter(dbCommand, "@curNodeType", DbType.Int32, 0);

                    // Output parameters are only filled once the procedure has run, so every read
                    // comes after this call.
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // If the procedure leaves an integer output as DBNull, Convert.ToInt32 throws
                    // InvalidCastException. The general catch then logs it and turns it into a
                    // ProgramException.
                    curFormId = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                        dbCommand, "@curFormId"));
                    curNodeId = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                  dbCommand, "@curNodeId"));
                    // A DBNull name becomes an empty string through ToString rather than throwing.
                    curNodeName = DbInstance.GetParameterValue(
                                                                dbCommand, "@curNodeName").ToString();
                    curNodeType = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                dbCommand, "@curNodeType"));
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
        /// 查询流程实例状况
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="flowId"></param>
        /// <param name="isNodeHandled"></param>
        /// <param name="curNodeStatus"></param>
        /// <param name="isEnd"></param>
        public void SelectStatusOfInstance(string typeId, int flowId, out int isNodeHandled, out int curNodeStatus, out int isEnd)
        {
            try
            {
                // Returns three integer status flags for the instance within the given flow.
                // Nothing is read back as a table.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_GetStatus"))
                {
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, flowId);

                    DbInstance.AddOutParameter(dbCommand, "@isNodeHandled", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@curNodeStatus", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@isEnd", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Each flag is converted straight from its output. A DBNull value fails the
                    // conversion and ends in the general catch.
                    isNodeHandled = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                      dbCommand, "@isNodeHandled"));
                    curNodeStatus = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                     dbCommand, "@curNodeStatus"));
                    isEnd = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@isEnd"));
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
        /// 当前结点是否能够提交审批（有可能是其他人点击审批）
        /// 判读是否有权阅览
        /// </summary>
        /// <param name="usertypieid"></param>
        /// <param name="typeId"></param>
        /// <param name="nodeId"></param>
        /// <param name="canAudit"></param>
        /// <param name="canReceive"></param>
        public void SelectWorkFlowProcessInfo(string usertypieid, string typeId, int nodeId, out int canAudit, out int canReceive, out int action, out int signId, out int receiveId)
        {
            try
            {
                // Asks the procedure whether this employee may act on the given node of the
                // instance. It returns the audit and receive flags, an action code, and sign and
                // receive record ids.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_CanProcess"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeId", DbType.String, usertypieid);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@NodeID", DbType.Int32, nodeId);

                    DbInstance.AddOutParameter(dbCommand, "@canAudit", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@canReceive", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@Action", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@SignID", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ReceiveID", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    canAudit = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                                     "@canAudit"));
                    canReceive = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                                 dbCommand, "@canReceive"));
                    action = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                                 "@Action"));
                    // signId is the same name as the argument ExecuteProcessNode sends to its
                    // procedure as @ID.
                    signId = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                                 "@SignID"));
                    receiveId = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,"@ReceiveID"));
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
        /// 下一节点
        /// </summary>
        /// <param name="usertypieid"></param>
        /// <param name="flowId"></param>
        /// <param name="typeId"></param>
        /// <param name="nodeId"></param>
        /// <param name="includeCurNode"></param>
        /// <returns></returns>
        public DataTable SelectWorkFlowProcessNode(string usertypieid, int flowId, string typeId, int nodeId, int includeCurNode,out int curNodeStepId)
        {
            try
            {
                // Unlike the other procedure calls here, this one returns rows as well as an
                // output parameter.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_GetProcessNode"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeId", DbType.String, usertypieid);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCommand, "@NodeID", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(dbCommand, "@InstanceTypeID", DbType.String, typeId);
                    // includeCurNode is passed as a plain integer flag. Its meaning is decided
                    // inside the procedure.
                    DbInstance.AddInParameter(dbCommand, "@includecurNode", DbType.Int32, includeCurNode);
                    DbInstance.AddOutParameter(dbCommand, "@CurNodeStepId", DbType.Int32, 0);
                    
                    // The data set is filled and its reader closed before the output parameter is
                    // read. With ADO.NET, output values are only available after the results have
                    // been fully consumed.
                    DataTable dt = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    curNodeStepId = Convert.ToInt32(DbInstance.GetParameterValue(
                                                                        dbCommand, "@CurNodeStepId"));
                    return dt;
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
        /// 根据typeId取得拟稿人信息或者审批人的信息
        /// 至于当前节点的审批人信息是从SelectAuditInfoByTypeId中得到的因为当前节点只有一个审批
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectWriteInfoByPassNode(string typeId, int? nodeId, WorkFlowNodeType nodeType, int stepsId)
        {
            try
            {
                string strSql = "";
                // BeginNode returns the creator's name and the instance's ModifyDate. The left
                // join keeps the row with a null name when no employee matches.
                if (nodeType == WorkFlowNodeType.BeginNode)
                {
                    strSql = "select b.Name as EmployeeName,a.ModifyDate from WF_Instance a left join CRM_Employee b on a.CreatorTypeID=b.TypeID where a.TypeID=@typeId";
                }
                else if (nodeType == WorkFlowNodeType.EndNode)
                {
                    // For EndNode: if history has no dated row for this step, the query takes the
                    // newest dated 'Writor' row for the node from live WF_Instance_StepInfo.
                    // Otherwise it takes the newest dated history row for the step. stepsId and
                    // nodeId are written into the SQL text, and a null nodeId becomes the literal
                    // ''. Only typeId is bound as a parameter.
                    strSql = @"IF NOT EXISTS(SELECT 1 FROM WF_Instance_StepInfoHis where StepsId=" + stepsId + @" and ModifyDate is not null)
	                            select top 1 b.Name as EmployeeName,a.ModifyDate from WF_Instance_StepInfo a left join CRM_Employee b on a.EmployeeTypeID=b.TypeID where a.TypeID=@typeId and a.NodeID='" + nodeId.ToString() + @"' and a.Style='Writor' and a.ModifyDate is not null order by a.ModifyDate DESC
                           ELSE
	                            select top 1 b.Name as EmployeeName,a.ModifyDate from WF_Instance_StepInfoHis a left join CRM_Employee b on a.EmployeeTypeID=b.TypeID where a.StepsId=" + stepsId + " and a.ModifyDate is not null order by a.ModifyDate DESC";
                }
                else
                {
                    // This plain Exception is caught by the general catch below. It is logged as
                    // an unknown error and reaches the caller as a ProgramException with this
                    // message.
                    throw new Exception("节点类型参数传递错误。");
                }

                using (DbCommand dbComand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The BeginNode query and the live branch of the EndNode query both reference
                    // @typeId, so it is bound for either node type.
                    DbInstance.AddInParameter(dbComand, "typeId", DbType.String, typeId);

                    return DbInstance.ExecuteDataSet(dbComand).Tables[0];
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
        /// 审批节点的审批信息
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectAuditInfoByTypeId(string typeId, int curNodeStepId)
        {
            try
            {
                // Collects every Signatary row for the instance from the live and history
                // step-info tables, ordered by Id. Live rows take StepsId from the matching
                // WF_Instance_Steps row on TypeID and NodeID. When no such row exists, StepsId
                // falls back to curNodeStepId. Example: a live row whose node has no Steps entry,
                // called with curNodeStepId 12, reports StepsId 12. A live row matching several
                // Steps rows appears once per match, and UNION removes rows identical in every
                // column.
                string strSql = @"SELECT * FROM 
                                (
	                                SELECT b.Name as EmployeeName,a.Id,a.TypeID,a.FlowID,a.NodeID,a.EmployeeTypeID,a.Opinion,a.Remark,a.Style,a.ModifyDate,a.Action,a.CoSysObject,a.AuditMode,a.OldEmployeeTypeID,a.UserReplaceID,StepsId=ISNULL(c.Id,@curNodeStepId)
	                                from WF_Instance_StepInfo a 
	                                left join CRM_Employee b on a.EmployeeTypeID=b.TypeID 
	                                LEFT JOIN dbo.WF_Instance_Steps c ON a.TypeID=c.TypeID AND a.NodeID=c.NodeID
	                                where a.TypeID=@typeId and a.Style='Signatary' 
	
	                                UNION
	
	                                SELECT  b.Name as EmployeeName,a.Id,a.TypeID,a.FlowID,a.NodeID,a.EmployeeTypeID,a.Opinion,a.Remark,a.Style,a.ModifyDate,a.Action,a.CoSysObject,a.AuditMode,a.OldEmployeeTypeID,a.UserReplaceID,a.StepsId
	                                from WF_Instance_StepInfoHis a 
	                                left join CRM_Employee b on a.EmployeeTypeID=b.TypeID 
	                                where a.TypeID=@typeId and a.Style='Signatary' 
                                ) a order by a.id asc";
                using (DbCommand dbComand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbComand, "typeId", DbType.String, typeId);
                    // curNodeStepId matches the output of SelectWorkFlowProcessNode, which
                    // supplies a value for it.
                    DbInstance.AddInParameter(dbComand, "curNodeStepId", DbType.Int32, curNodeStepId);

                    return DbInstance.ExecuteDataSet(dbComand).Tables[0];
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
        /// 更新索引列表（单见单位，标题，单号，结束日期）
        /// </summary>
        /// <param name="wfInstance"></param>
        /// <param name="usertypieid"></param>
        public void InsertWorkFlowIndex(string usertypieid, WorkFlowInstanceInfo wfInstance)
        {
            try
            {
                // Saves the instance's index fields through one procedure. It sends the serial
                // number, subject, department, linked business object and the caller's last-known
                // ModifyDate.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_SaveIndex"))
                {
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeId", DbType.String, usertypieid);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, wfInstance.FlowID);
                    DbInstance.AddInParameter(dbCommand, "@InstanceTypeID", DbType.String, wfInstance.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@SerialNumber", DbType.String, wfInstance.SerialNumber);
                    DbInstance.AddInParameter(dbCommand, "@Subject", DbType.String, wfInstance.Subject);
                    DbInstance.AddInParameter(dbCommand, "@Department", DbType.String, wfInstance.Department);
                    // A missing CoSysObject is sent as an empty string. A present one is converted
                    // to its database string by CrmBizObjectTypeDBMap.
                    DbInstance.AddInParameter(dbCommand, "@CoSysObject", DbType.String, wfInstance.CoSysObject.HasValue ? CrmBizObjectTypeDBMap.ToDBString(wfInstance.CoSysObject.Value) : "");
                    DbInstance.AddInParameter(dbCommand, "@CoSysObjectTypeID", DbType.String, wfInstance.CoSysObjectTypeID);
                    DbInstance.AddInParameter(dbCommand, "@lastModifyDate", DbType.DateTime, wfInstance.ModifyDate);

                    // The returned TypeID string is read with a size of 30.
                    DbInstance.AddOutParameter(dbCommand, "@TypeID", DbType.String, 30);
                    DbInstance.AddOutParameter(dbCommand, "@NodeID", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ErrCode", DbType.Int32, 0);

                    DbInstance.ExecuteNonQuery(dbCommand);

                    // Only ErrCode -1 is treated as failure, and any other value continues. The
                    // message says someone else has already changed the flow and the user should
                    // reopen it. It is thrown as a plain Exception and wrapped by the general
                    // catch below.
                    if (Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@ErrCode")) == -1)
                    {
                        throw new Exception("该流程已经被其他人修改，请重新打开流程进行操作");
                    }

                    // Overwrites TypeID and NodeID on the caller's object with the values the
                    // procedure returned. Later calls such as ExecuteGotoNextNode read them from
                    // the same object.
                    wfInstance.TypeID = DbInstance.GetParameterValue(dbCommand, "@TypeID").ToString();
                    wfInstance.NodeID = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@NodeID"));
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
        /// 执行转换下一节点
        /// </summary>
        public int ExecuteGotoNextNode(WorkFlowInstanceInfo instance, int isGotoNext, out int notifyEnd, out int notifyWritor, out int NodeId, out string errorMsg)
        {
            try
            {
                // Instances linked to a business object use a separate procedure. Both procedures
                // receive the same parameter list.
                string storeName = "spCRM_WFAPP_GotoNextNode";
                if (instance.CoSysObject.HasValue)
                {
                    storeName = "spCRM_WFAPP_GotoNextNode_SysObject";
                }

                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand(storeName))
                {
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, instance.FlowID);
                    DbInstance.AddInParameter(dbCommand, "@InstanceTypeID", DbType.String, instance.TypeID);
                    DbInstance.AddInParameter(dbCommand, "@curNodeId", DbType.Int32, instance.NodeID);
                    // FlowType is fixed at 1 here and in ExecuteProcessNode.
                    DbInstance.AddInParameter(dbCommand, "@FlowType", DbType.Int32, 1);
                    // isGotoNext is forwarded unchanged as @gotoNext.
                    DbInstance.AddInParameter(dbCommand, "@gotoNext", DbType.Int32, isGotoNext);

                    DbInstance.AddOutParameter(dbCommand, "@notifyEnd", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@notifyWritor", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ErrMsg", DbType.String, 100);
                    DbInstance.AddOutParameter(dbCommand, "@NodeId", DbType.Int32, 0);

                    // A procedure-level failure does not throw. It comes back through @ErrorCode
                    // and @ErrMsg, so the caller must check the return value.
                    DbInstance.ExecuteNonQuery(dbCommand);

                    notifyEnd = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@notifyEnd"));
                    notifyWritor = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                         "@notifyWritor"));
                    // NodeId is the node the procedure reports after the move. It is separate from
                    // instance.NodeID, which this method does not update.
                    NodeId = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@NodeId"));
                    errorMsg = DbInstance.GetParameterValue(dbCommand, "@ErrMsg").ToString();
                    // The error code is read last and returned. The notify flags, NodeId and
                    // errorMsg are all assigned before it.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,"@ErrorCode"));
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
        /// 执行处理节点
        /// 处理(审批意见)流程
        /// </summary>
        public int ExecuteProcessNode(int flowId, string typeId, int signId,
            int auditAction, int curNodeId, string remark,int disMissNodeId, int isWap,out int notifySign, out int notifyEnd, out int notifyWritor, out int NodeId, out string errorMsg,string nextOutTime="",WorkFlowTimeoutType nextOutType=0)
        {
            try
            {
                // Records one signatory's decision on the current node and lets the procedure
                // decide the next step. Results come back only through output parameters and the
                // returned error code.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_ProcessNode"))
                {
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCommand, "@FlowType", DbType.Int32, 1);
                    DbInstance.AddInParameter(dbCommand, "@TypeId", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, signId);
                    // The procedure parameter is spelled @AutiAction and receives auditAction
                    // unchanged.
                    DbInstance.AddInParameter(dbCommand, "@AutiAction", DbType.Int32, auditAction);
                    DbInstance.AddInParameter(dbCommand, "@curNode", DbType.Int32, curNodeId);
                    // Style is always the Signatary value from WorkFlowNodeStylesType, so this
                    // method only records signatory actions.
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, WorkFlowNodeStylesType.Signatary._Value);
                    DbInstance.AddInParameter(dbCommand, "@Remark", DbType.String, remark);
                    DbInstance.AddInParameter(dbCommand, "@disMissNodeId", DbType.Int32, disMissNodeId);
                    // nextOutTime is sent as a string, an empty string when omitted. nextOutType
                    // is sent as its integer value, 0 when omitted.
                    DbInstance.AddInParameter(dbCommand, "@nextOutTime", DbType.String, nextOutTime);
                    DbInstance.AddInParameter(dbCommand, "@nextOutType", DbType.Int32, (int)nextOutType);
                    DbInstance.AddInParameter(dbCommand, "@isWap", DbType.Int32, isWap);
                    

                    DbInstance.AddOutParameter(dbCommand, "@notifySign", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@notifyEnd", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@notifyWritor", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ErrorCode", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ErrMsg", DbType.String, 100);
                    DbInstance.AddOutParameter(dbCommand, "@NodeId", DbType.Int32, 0);

                    // As in ExecuteGotoNextNode, failure inside the procedure does not throw and
                    // must be read from the return value.
                    DbInstance.ExecuteNonQuery(dbCommand);

                    // notifySign is the one extra output this method has over ExecuteGotoNextNode.
                    notifySign = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                         "@notifySign"));
                    notifyEnd = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                         "@notifyEnd"));
                    notifyWritor = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                         "@notifyWritor"));
                    NodeId = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                                         "@NodeId"));
                    errorMsg = DbInstance.GetParameterValue(dbCommand,
                                                             "@ErrMsg").ToString();

                    // A DBNull error code makes Convert.ToInt32 throw, which then surfaces as a
                    // ProgramException rather than a return value.
                    return Convert.ToInt32(DbInstance.GetParameterValue(dbCommand,
                                                            "@ErrorCode"));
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
        /// 查阅人或者审批人
        /// </summary>
        public void InsertProcessUser(int flag,int flowId, string typeId, int nextNodeId, string employeeTypeId, string style)
        {
            try
            {
                // Adds one employee as a processing user on the given node. The flag and style
                // values are forwarded unchanged, and the procedure returns nothing to check.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_WFAPP_AddProcessUser"))
                {
                    DbInstance.AddInParameter(dbCommand, "@Flag", DbType.Int32, flag);
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(dbCommand, "@FlowID", DbType.Int32, flowId);
                    DbInstance.AddInParameter(dbCommand, "@NodeID", DbType.Int32, nextNodeId);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@Style", DbType.String, style);

                    // Nothing is read back, so a call that affects no rows still completes without
                    // error here.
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
