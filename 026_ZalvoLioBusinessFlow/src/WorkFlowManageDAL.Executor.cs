/*
 * Data-access methods for running workflow instances. They read and change an instance's step rows
 * (WF_Instance_Steps, WF_Instance_StepInfo), look up node and field definitions, pass next-node
 * decisions and deletions to stored procedures, and page the instance list. Each method builds one
 * command on the DbInstance inherited from CrmDalBase, binds its inputs, runs it, and returns the
 * first table, a scalar, a flag or nothing. The methods share no state between calls, so the
 * calling layer decides their order. Every method uses the same error pattern: CrmCustomException
 * passes through, and database or other failures are logged with different resource texts, then
 * rethrown as ProgramException.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Resources;
using Resources = ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 1.根据流程申请人的角色确定流程第一步是会签人员还是执行人员
    /// 2.如果第一步是会签人员（需要那些角色）(数据可能会退步)
    /// 3.如果第一步是执行人员（是谁）(数据可能会退步)
    /// 4.更新角色和人员（无条件，因为如果是会签，那么step转到此step时，角色_人员必须已确定）
    /// 5.根据step转到下一个step（批准——》第一个，不批准——》第二个，审核——》最后一个）
    /// 根据nextStep和startTypeID确定目前类型。（会签/执行）
    /// </summary>
    public partial class WorkFlowManageDAL:CrmDalBase
    {
        #region 流程实例处理时——会签或者执行人更新
        /// <summary>
        /// 流程实例处理中，如果遇到会签人或者执行人变更时后，更新数据
        /// </summary>
        /// <param name="curUserTypeId">当前登录人</param>
        /// <param name="typeId">流程实例唯一ID</param>
        /// <param name="nodeId">当前节点接待</param>
        /// <param name="userXml">新的人员Xml</param>
        public void InsertNewProcessUser(string curUserTypeId, string typeId, int nodeId, string userXml)
        {
            // The catch clauses are ordered from narrow to broad; CrmCustomException must be
            // matched first, or the general Exception clause would also catch it and log and
            // rewrap it.
            try
            {
                // The whole new user list goes to the procedure as one XML string. How it is
                // parsed and which step rows it adds is decided inside the procedure.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_AddNewProcessUser"))
                {

                    // The four inputs are the acting user, the instance, the node and the XML. The
                    // parameters are bound by name, so their order here does not matter.
                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, curUserTypeId);
                    DbInstance.AddInParameter(cmd, "@typeID", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@NodeId", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(cmd, "@newUserXML", DbType.String, userXml);
                    // No output parameter or result set is read, so success is signalled only by
                    // no exception reaching the caller.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original exception object and stack trace for the caller.
                throw;
            }
            catch (DbException ex)
            {
                // The {1} slot formats the exception with ToString, so the log gets its type,
                // message and stack trace after the data-access text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                // Only ex.Message is carried into the new exception, with null and -1 as its other
                // arguments, so the caller sees the text but not the original exception type.
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other exception lands here, including ones thrown on purpose inside the try
                // block, and is logged with the unknown-error text.
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 流程实例处理中，如果遇到会签人或者执行人变更时后，更新数据
        /// </summary>
        /// <param name="curUserTypeId">当前登录人</param>
        /// <param name="typeId">流程实例唯一ID</param>
        /// <param name="nodeId">当前节点接待</param>
        /// <param name="newUser">新的执行人</param>
        public void UpdateProcessUser(string curUserTypeId, string typeId, int nodeId,string newUser)
        {
            // Moves the acting user's step row at this node to newUser, unless newUser already has
            // a row at that node.
            try
            {
                // The batch refuses duplicates. If @newUser already has a row at this instance and
                // node, nothing changes and @errCode is -1. Otherwise the acting user's row is
                // renamed and @errCode stays 0. Example: A has a row and B has none, so A's row
                // becomes B's and the code is 0. If B already had a row, nothing changes and the
                // code is -1. If A has no row, the UPDATE touches nothing and the code is still 0.
                string sql = @"SET @errCode=0
                                IF NOT EXISTS(SELECT 1 FROM WF_Instance_StepInfo WHERE TypeID=@typeID AND NodeID=@NodeId AND EmployeeTypeID=@newUser)
	                                UPDATE WF_Instance_StepInfo SET EmployeeTypeID=@newUser WHERE TypeID=@typeID AND NodeID=@NodeId AND EmployeeTypeID=@employeeTypeId
                                ELSE
	                                SET @errCode=-1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@newUser", DbType.String, newUser);
                    DbInstance.AddInParameter(cmd, "@typeID", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@NodeId", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(cmd, "@employeeTypeId", DbType.String, curUserTypeId);

                    // @errCode is an output parameter so the batch can report the duplicate case
                    // back to C#.
                    DbInstance.AddOutParameter(cmd, "@errCode", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(cmd);

                    // Only -1 counts as failure; 0 and any other value return normally.
                    if (Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@errCode")) == -1)
                    {
                        // This plain Exception is caught by the general clause below, so the
                        // caller gets it logged and rewrapped as a ProgramException with the same
                        // resource message.
                        throw new Exception(Resources.UILang.FlowManage.WORKFLOW_UPDATEPROCESSUSER_ERROR);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        /// <summary>
        /// 目的：当前节点为审核态时，选中的”批准/拒绝/退回“三类不同意见”，获取到其在这个流程设计时节点间跳转的连结信息，
        /// 具体包括有：相应意见所要跳转到的节点，该节点表单等特征，以便解析xml后，对应流程处理中页面的显示及其交互。
        /// </summary>
        /// <param name="nodeId">当前节点ID</param>
        /// <param name="typeId">流程实例唯一ID</param>
        /// <param name="opinion">审核意见</param>
        public DataTable SelectNextNodeForAudit(int nodeId, string typeId, int opinion)
        {
            // The opinion code is passed to the procedure unchanged. The procedure decides which
            // link it follows and what columns describe the target node.
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_GetNextNodeForAudit"))
                {
                    DbInstance.AddInParameter(cmd, "@InstanceTypeID", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@curNodeId", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(cmd, "@opinion", DbType.Int32, opinion);

                    // Only the first result table is returned. If the procedure returns no result
                    // set, Tables[0] throws, and the general catch logs and wraps that error.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取流程实例下所有经过的节点
        /// </summary>
        /// <param name="typeId">流程实例唯一ID</param>
        public DataTable SelectAllUseNode(string typeId)
        {
            try
            {
                // The LEFT JOIN keeps every step row even when its node is missing from WF_Nodes;
                // NodeName and WritorMode are then null. With no DISTINCT, a node passed twice
                // appears twice, in ascending step id order.
                string sql = "SELECT a.id,a.TypeID,a.NodeID,b.NodeName,b.WritorMode FROM dbo.WF_Instance_Steps a LEFT JOIN dbo.WF_Nodes b ON a.NodeID = b.NodeID  WHERE TypeID = @typeId ORDER BY a.Id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {

                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);

                    // An instance with no steps gives an empty table, not an error.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 通过数据库存储过程执行工作流的自动跳转
        /// </summary>
        /// <param name="instance">流程实例</param>
        public DataTable SelectNextNodeForWrite(WorkFlowInstanceInfo instance)
        {
            try
            {
                // The procedure works out the next node when the current one is a writing step.
                // Its inputs are the instance, the current node, the creator and the linked
                // business object type.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_GetNextNodeForWrite"))
                {
                    DbInstance.AddInParameter(cmd, "@InstanceTypeID", DbType.String, instance.TypeID);
                    // NodeID is nullable and .Value throws when it is empty; that exception is
                    // caught, logged and wrapped by the general clause.
                    DbInstance.AddInParameter(cmd, "@curNodeId", DbType.Int32, instance.NodeID.Value);
                    DbInstance.AddInParameter(cmd, "@CreatorTypeID", DbType.String, instance.CreatorTypeID);
                    // A missing business object type is sent as an empty string. Otherwise
                    // CrmBizObjectTypeDBMap maps the enum value to its database string.
                    DbInstance.AddInParameter(cmd, "@coSysObject", DbType.String, !instance.CoSysObject.HasValue ?
                        "" : CrmBizObjectTypeDBMap.ToDBString(instance.CoSysObject.Value));

                    // The result table is returned as the procedure shapes it; this method does
                    // not read or check any column.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 检查节点是否只剩最后一个会签人未签
        /// </summary>
        /// <param name="nodeId">工作流节点ID</param>
        /// <param name="typeId">工作流实例ID</param>
        public bool IsLastExecutorOfNode(int nodeId, string typeId)
        {
            try
            {
                // The two statements in one batch produce two result tables. The first counts all
                // signer rows (Style 'Signatary') at the node; the second counts only those whose
                // Opinion is 4 or 8.
                string sql =
                @"SELECT count(id) as AllCount from WF_Instance_StepInfo where  Typeid=@typeId and NodeId=@nodeId and style='Signatary'
                               SELECT count(id) as SignCount from WF_Instance_StepInfo where  Typeid=@typeId and NodeId=@nodeId and style='Signatary' and Opinion in(4,8)";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {

                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@nodeId", DbType.Int32, nodeId);

                    DataSet ds = DbInstance.ExecuteDataSet(cmd);
                    // Each COUNT query returns exactly one row, so Rows[0] exists even when the
                    // node has no signers.
                    int allcount = Convert.ToInt32(ds.Tables[0].Rows[0]["AllCount"]);
                    int signcount = Convert.ToInt32(ds.Tables[1].Rows[0]["SignCount"]);

                    // The result is true only when exactly one signer is outside the 4/8 set.
                    // Example: 3 signers with 2 counted leaves 1, so true. 3 signers with 1
                    // counted leaves 2, so false. No signers gives 0, so false.
                    if ((allcount - signcount) == 1)
                        return true;

                }
                // This line is reached for every difference other than 1, including negative ones.
                return false;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }

        }
        /// <summary>
        /// 根据流程实例唯一ID删除流程实例信息
        /// </summary>
        /// <param name="FlowID">流程ID</param>
        /// <param name="TypeID">流程实例唯一ID</param>
        public void DeleteInstanceByTypeId(int FlowID,string TypeID)
        {
            try
            {
                // The procedure does the whole deletion, keyed by both the flow id and the
                // instance id, and returns nothing.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_Del"))
                {
                    DbInstance.AddInParameter(cmd, "@FlowID", DbType.Int32, FlowID);
                    DbInstance.AddInParameter(cmd, "@InstanceTypeID", DbType.String, TypeID);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取历史会签人或者执行人员信息
        /// </summary>
        /// <param name="CoTypeID">流程实例唯一ID</param>
        /// <param name="Style">人员类型</param>
        /// <param name="NodeId">节点ID</param>
        public DataTable SelectWFProcessUser(string CoTypeID, string Style, int NodeId)
        {
            try
            {
                // The Style text is passed through unchanged; the procedure uses it to choose
                // between signer and executor rows for the node.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_GetProcessUser"))
                {
                    // CoTypeID is the instance id and is bound as @TypeID.
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, CoTypeID);
                    DbInstance.AddInParameter(cmd, "@NodeID", DbType.Int32, NodeId);
                    DbInstance.AddInParameter(cmd, "@Style", DbType.String, Style);

                    // Only the first table is returned; any further result sets from the procedure
                    // are dropped.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 选择工作流节点表以及节点明细数据（信息）
        /// </summary>
        /// <param name="FlowId">流程ID</param>
        public DataTable SelectNewFiledsByWF(int FlowId)
        {
            try
            {
                // FlowId is an int joined into the SQL text, so no parameter is bound. Rows are
                // sorted by node, then by field id. Example: FlowId 12 gives "... WHERE
                // b.FlowID=12 order by a.NodeID,a.id".
                string sql = "SELECT a.*,b.NodeName FROM WF_NewFields a inner join WF_Nodes b on a.NodeID=b.NodeID WHERE b.FlowID="+FlowId+" order by a.NodeID,a.id";

                // This overload of ExecuteDataSet takes the command type and text directly, so
                // this method builds no separate command object.
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据流程ID获取拥有表单流程节点信息
        /// </summary>
        /// <param name="FlowId">流程ID</param>
        public DataTable SelectFormFiledsByWF(int FlowId)
        {
            try
            {
                // This is the same join as SelectNewFiledsByWF but without ORDER BY, so row order
                // is left to the database. The * already includes b.NodeName, so the extra
                // b.NodeName repeats a column in the result.
                string sql = "SELECT *,b.NodeName FROM WF_NewFields a inner join WF_Nodes b on a.NodeID=b.NodeID WHERE b.FlowID=" + FlowId;

                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据流程实例ID获取在此实例过程中所有使用过的表单
        /// </summary>
        /// <param name="instanceId">流程实例ID</param>
        public DataTable SelectUsedFormsByInstance(string instanceId)
        {
            try
            {
                // DISTINCT merges repeated forms and FormID>0 drops steps with no form. Example:
                // steps using forms 5, 5 and 0 return one row, 5.
                string sql =
                @"SELECT distinct FormID FROM WF_Instance_Steps WHERE TypeID=@typeId and FormID>0";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, instanceId);

                    // An instance whose steps never used a form returns an empty table.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据工作流实例ID和节点ID获取节点操作方式信息
        /// </summary>
        /// <param name="typeId">流程实例ID</param>
        /// <param name="nodeId">节点ID</param>
        public DataTable SelectUsedFormsByInstance(string typeId, int nodeId)
        {
            try
            {

                // TOP 1 has no ORDER BY, so when several step rows exist at the node, the database
                // chooses whose AuditMode is returned. An empty table means the node has no step
                // row.
                string sql = @"select top 1 AuditMode from WF_Instance_StepInfo where TypeID=@typeId and NodeID=@nodeId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@nodeId", DbType.Int32, nodeId);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取会签/执行人员
        /// </summary>
        /// <param name="typeId">流程实例唯一ID</param>
        /// <param name="nodeId">节点ID</param>
        public DataTable SelectFlowExecutor(string typeId, int nodeId)
        {
            try
            {
                // The INNER JOIN drops step rows whose EmployeeTypeID has no match in
                // CRM_Employee. The remaining rows come in ascending id order, each with its
                // Opinion.
                string sql =
                @"select  a.EmployeeTypeID,b.Name,a.Opinion from WF_Instance_StepInfo a inner join CRM_Employee b on a.EmployeeTypeID=b.TypeID where a.TypeID=@typeId and a.NodeID=@nodeId order by a.id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@nodeId", DbType.Int32, nodeId);

                    // The result lists both signers and executors, because Style is not filtered.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取第一个未签的会签人员
        /// </summary>
        /// <param name="typeId">流程实例唯一ID</param>
        /// <param name="nodeId">节点ID</param>
        public DataTable SelectFlowEmployeeTypeID(string typeId, int nodeId)
        {
            try
            {
                // Picks the lowest-id signer whose Opinion is still 0, which gives signers their
                // turn in row order. Once every signer has a nonzero Opinion, the table is empty.
                string sql =
                @"select top 1 EmployeeTypeID from WF_Instance_StepInfo where TypeID=@typeId and NodeID=@nodeId and Style='Signatary' and Opinion=0 order by id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@nodeId", DbType.Int32, nodeId);

                    // Callers must check Rows.Count before reading EmployeeTypeID, since the table
                    // can be empty.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取工作流实例信息
        /// </summary>
        /// <param name="usertypeid">当前登录人</param>
        /// <param name="filter">工作流过滤器</param>
        /// <param name="pageIndex">当前页数</param>
        /// <param name="PageSize">每页显示的记录数</param>
        public DataTable SelectWorkFlow(string usertypeid, CoWorkFlowFilter filter, Int32 pageIndex, int PageSize)
        {
            try
            {

                // Excelueds arrives as a comma-separated list. Each item is wrapped in single
                // quotes with inner quotes doubled, and items are not trimmed. Example: "a, b'c"
                // becomes "'a',' b''c'". The caller's filter object is overwritten with this
                // quoted form.
                if (!string.IsNullOrWhiteSpace(filter.Excelueds))
                {
                    filter.Excelueds = string.Join(",", filter.Excelueds.Split(new char[] { ',' }).Select(str=>{ return "'"+str.Replace("'", "''")+"'"; }));
                }
                
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_CoReportAddList"))
                {
                    // ObjectA is sent as its ToString text. ObjectB is nullable and becomes an
                    // empty string when it has no value.
                    DbInstance.AddInParameter(cmd, "@chvObjectA", DbType.String, filter.ObjectA.ToString());
                    DbInstance.AddInParameter(cmd, "@chvObjectATypeID", DbType.String, filter.ObjectATypeID);
                    DbInstance.AddInParameter(cmd, "@chvObjectB", DbType.String, filter.ObjectB.HasValue ? filter.ObjectB.Value.ToString() : string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvObjectBTypeID", DbType.String, filter.ObjectBTypeID);
                    // Blank or whitespace keywords become an empty string; any other keywords
                    // first go through the ReplaceSqlInjectChar extension.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, !string.IsNullOrWhiteSpace(filter.Keywords) ? filter.Keywords.ReplaceSqlInjectChar() : string.Empty);
                    // BeginDate and EndDate are bound as DateTime values and passed to the
                    // procedure unchanged.
                    DbInstance.AddInParameter(cmd, "@dtmDateLowerLimit", DbType.DateTime, filter.BeginDate);
                    DbInstance.AddInParameter(cmd, "@dtmDateUpperLimit", DbType.DateTime, filter.EndDate);
                    DbInstance.AddInParameter(cmd, "@interunitTypeId", DbType.String, filter.CoInterunitID);
                    DbInstance.AddInParameter(cmd, "@chvDepartment", DbType.String, filter.DepartmentTypeId);
                    DbInstance.AddInParameter(cmd, "@FlowID", DbType.Int32, filter.FlowId);
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeID", DbType.String, usertypeid);
                    DbInstance.AddInParameter(cmd, "@excelueds", DbType.String, filter.Excelueds);
                    // The page number is bound to the procedure parameter named @PaegNo.
                    DbInstance.AddInParameter(cmd, "@PaegNo", DbType.Int32, pageIndex);
                    DbInstance.AddInParameter(cmd, "@PageSize", DbType.Int32, PageSize);

                    // Only the first table from the paging procedure is returned to the caller.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改及单据录入时再次更新单据获取时间
        /// </summary>
        /// <param name="usertypieid">当前登录人</param>
        /// <param name="instanceTypeId">流程实例ID</param>
        /// <param name="nodeId">节点ID</param>
        public void UpdateWriteFormTime(string usertypieid, string instanceTypeId, int nodeId)
        {
            try
            {
                // Sets ModifyDate to the database server's current time, but only on this user's
                // 'Writor' rows at this node. If no row matches, nothing changes and no error is
                // raised.
                string sql = "update WF_Instance_StepInfo set ModifyDate=getdate() where TypeID=@typeId and NodeID=@nodeId and EmployeeTypeID=@employee and Style='Writor'";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, instanceTypeId);
                    DbInstance.AddInParameter(cmd, "@nodeId", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(cmd, "@employee", DbType.String, usertypieid);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取已经结束的工作流总数
        /// </summary>
        public Int32 SelectWFTotal()
        {
            try
            {
                // Counts instances whose isEnd is nonzero. Rows with a NULL isEnd fail the <> test
                // and are not counted.
                string sql = "select count(*) from WF_Instance where isEnd <>0";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // COUNT(*) always yields one value, so Convert.ToInt32 gets a number, 0 when
                    // no rows match.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据节点分组获取操作人员信息
        /// </summary>
        /// <param name="typeId">流程实例ID</param>
        /// <param name="nodeId">节点ID</param>
        public DataTable SelectEmployeeByNode(string typeId, int nodeId)
        {
            try
            {
                // This is the same join and order as SelectFlowExecutor, but it returns each
                // person's Style instead of their Opinion, with the name aliased as EmployeeName.
                string sql =
                @"select a.EmployeeTypeID,a.Style,b.Name as EmployeeName from WF_Instance_StepInfo a inner join crm_employee b on b.TypeID=a.EmployeeTypeID where a.TypeID=@typeId and a.NodeID=@nodeId order by a.id";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DbInstance.AddInParameter(cmd, "@nodeId", DbType.Int32, nodeId);

                    // Rows whose EmployeeTypeID has no matching employee are left out by the INNER
                    // JOIN.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 退回到起点
        /// </summary>
        /// <param name="wfTypeId">流程实例ID</param>
        /// <param name="coSysObj">关联业务对象类型</param>
        /// <param name="coSysObjectTypeId">关联业务对象ID</param>
        public void returnBegin(string wfTypeId, CrmBizObjectType coSysObj, string coSysObjectTypeId)
        {
            try
            {
                // CrmBizObjectType.None is sent as an empty string and not mapped, the same way
                // SelectNextNodeForWrite handles a missing type.
                string sysObj = "";
                if (coSysObj!= CrmBizObjectType.None)
                {
                    sysObj = CrmBizObjectTypeDBMap.ToDBString(coSysObj);
                }

                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFAPP_ReturnBegin"))
                {
                    DbInstance.AddInParameter(cmd, "@wfTypeID", DbType.String, wfTypeId);
                    DbInstance.AddInParameter(cmd, "@CoSysObject", DbType.String, sysObj);
                    DbInstance.AddInParameter(cmd, "@CoSysObjectTypeID", DbType.String, coSysObjectTypeId);
                    // The procedure resets the instance to its start, given the instance id and
                    // the linked business object type and id; nothing is returned.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据nodeId获取相关节点信息
        /// </summary>
        /// <param name="nodeId">节点Id</param>
        public DataTable SelectNodeInfo(int nodeId)
        {
            try
            {
                // nodeId is an int joined into the SQL text. An unknown id yields an empty table,
                // not an error.
                string sql = "SELECT * FROM WF_Nodes WHERE NodeID=" + nodeId;
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 更新流程是否可用状态
        /// </summary>
        /// <param name="flowId">流程ID</param>
        /// <param name="isEnabled">是否可用</param>
        public void UpdateEnableStutas(int flowId, int isEnabled)
        {
            try
            {
                // The flag is applied to every flow that shares this flow's TopFlowID, not only to
                // flowId. Example: flows 7 and 9 both have TopFlowID 7, so calling with 9 updates
                // both. If flowId does not exist, @topFlowId stays NULL and the UPDATE matches no
                // row.
                string sql = @"DECLARE @topFlowId INT
                            SELECT @topFlowId=TopFlowID from WF_Main WHERE FlowID=@flowId
                            UPDATE WF_Main SET IsEnabled=@isEnabled WHERE TopFlowID=@topFlowId";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@flowId", DbType.Int32, flowId);
                    DbInstance.AddInParameter(cmd, "@isEnabled", DbType.Int32, isEnabled);
                    // isEnabled is written as given; no range check is made here.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.DATA_ACCESS_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Resources.UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
