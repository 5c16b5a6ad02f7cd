/*
 * Data-access methods for workflow instances, their nodes and step history, the default system
 * template's flow switch, and the receiver notices and read records linked to an instance. Each
 * method builds its own parameterized SQL text or stored-procedure command on DbInstance, runs it,
 * and returns a scalar, a table, a data set or nothing. No state is kept between calls, so the
 * methods can be called in any order. Every method handles errors the same way. CrmCustomException
 * passes through unchanged. Any other failure is written to Logger and rethrown as
 * ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.Flow {
    /// <summary>
    /// 工作流管理操作类
    /// </summary>
    public partial class WorkFlowManageDAL :CrmDalBase{
        /// <summary>
        /// 更新实例的完结状态
        /// </summary>
        /// <param name="instanceTypeId"></param>
        /// <param name="isEnd"></param>
        public void UpdateIsEnd(string instanceTypeId, int isEnd) {
            // Sets the end flag on every wf_instance row with this TypeID. If no row matches,
            // nothing changes and no error is raised. isEnd is stored as given, with no range
            // check.
            try {
                string strSQL = "update wf_instance set isEnd=@isEnd where TypeID=@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL)) {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, instanceTypeId);
                    DbInstance.AddInParameter(cmd, "@isEnd", DbType.Int32, isEnd);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }catch(CrmCustomException){
                // The bare rethrow keeps the original stack trace and skips logging. This handler
                // comes first so the broader handlers below never catch these exceptions.
                throw;
            }catch(DbException ex){
                // The log gets the full exception text under the data-access message. The new
                // ProgramException carries only the message, so callers lose the original
                // exception type and stack.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                // Any non-database failure, such as a bad conversion, is reported under the
                // unknown-error message and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查节点是否已经执行过事件
        /// </summary>
        /// <param name="wfTypeId">工作流类型ID</param>
        /// <param name="nodeId">节点ID</param>
        /// <returns>已经执行过事件的返回true,否则返回false</returns>
        public bool IsExecEventOfNode(string wfTypeId, int nodeId) {
            try {
                int returnInt = 0;
                // @returnCode starts at 0 and becomes 1 only when the node is flagged
                // IsExecEvent=1 and the newest step (highest Id) for this instance with Opinion 4
                // or 8 is that same node. Example: node 7 is flagged and the newest such step is
                // on node 7, so the result is true. If the newest such step is node 9, or no such
                // step exists (@curNodeId stays 0), the result is false.
                string strSql = @"SET @returnCode=0
                                IF EXISTS(SELECT 1 FROM dbo.WF_Nodes WHERE NodeID=@NodeID AND IsExecEvent=1)
                                BEGIN
	                                DECLARE @curNodeId INT
	                                SET @curNodeId=0
	                                SELECT TOP 1 @curNodeId=NodeID FROM dbo.WF_Instance_Steps WHERE TypeID=@TypeID AND Opinion IN(4,8) ORDER BY Id DESC
	                                IF @curNodeId=@NodeID
	                                BEGIN
		                                SET @returnCode=1
	                                END
                                END";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql)) {
                    DbInstance.AddInParameter(cmd, "@NodeID", DbType.Int32, nodeId);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, wfTypeId);
                    // The output parameter has size 4 to hold an Int32. It can only be read after
                    // ExecuteNonQuery has run the batch.
                    DbInstance.AddOutParameter(cmd, "@returnCode", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The batch always assigns @returnCode before any branch. This means the
                    // output is always set and Convert.ToInt32 gets a number.
                    returnInt = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@returnCode"));
                }
                return returnInt == 1;
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新业务对象是否绑定工作流
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="enabledFLow"></param>
        public void UpdateBizObjBindFlow(CrmBizObjectType obj, int enabledFLow) {
            try {
                // Only the default template row (isDefault=1) for the object type changes. Other
                // templates of that type keep their enabledFLow value.
                string strSQL = "update CRM_SystemTemplet set enabledFLow = @enabledFLow where cobjectType=@cobjectType and isDefault=1";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL)) {
                    DbInstance.AddInParameter(cmd, "enabledFLow", DbType.Int32, enabledFLow);
                    // The enum value goes to the database as the string
                    // CrmBizObjectTypeDBMap.ToDBString returns, because cobjectType is compared as
                    // text.
                    DbInstance.AddInParameter(cmd, "cobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(obj));
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region 工作通知
        /// <summary>
        /// 获取工作流上的所有处理人员
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public DataTable SelectFlowAllExecutor(string typeId) {
            try {
                // Returns one column of employee type IDs in step-record order. Duplicates are
                // kept, so an employee on several steps appears more than once. An instance with
                // no steps gives an empty table.
                string strSQL = "select EmployeeTypeID from WF_Instance_StepInfo where TypeID=@typeId order by id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL)) {
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    // The query returns a single result set, so only the first table of the data
                    // set is handed back.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }            
        }

        /// <summary>
        /// 接收者发送工作通知
        /// </summary>
        /// <param name="instanceTypeId">工作流实例ID</param>
        /// <param name="CurUser">当前登录用户</param>
        /// <param name="remark">备注</param>
        /// <param name="uType">接收者对象类型</param>
        /// <param name="users">用户ID，用分号隔开</param>
        public void ReceiversInsert(string instanceTypeId, LoginUserInfo CurUser, string remark, WorkFlowReceiverType uType, string users) {
            try {
                // All insert work runs inside the stored procedure. This method only passes values
                // through and returns no result.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_WFReceiversAdd")) {
                    DbInstance.AddInParameter(cmd, "@instanceTypeId", DbType.String, instanceTypeId);
                    // CurUser must not be null. Its TypeID is sent as the employee creating the
                    // notice.
                    DbInstance.AddInParameter(cmd, "@chvEmployeeTypeId", DbType.String, CurUser.TypeID);
                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, remark);
                    // The receiver type is sent as the enum's integer value. Renumbering
                    // WorkFlowReceiverType would change the meaning of stored values.
                    DbInstance.AddInParameter(cmd, "@userType", DbType.Int32, (int)uType);
                    DbInstance.AddInParameter(cmd, "@users", DbType.String, users);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 接收者更新阅读状态
        /// </summary>
        /// <param name="instanceTypeId">工作流实例ID</param>
        /// <param name="curUserTypeId">当前用户类型</param>
        public void ReceiverReadUpdate(string instanceTypeId, string curUserTypeId) {
            try {
                // The IsRead=0 condition keeps the first read time. Calling this again for the
                // same user and instance changes no rows. ReadDate comes from the database server
                // clock, not the application.
                string strSQL = @"UPDATE WF_ReceiverDetail SET IsRead=1,ReadDate=GETDATE() WHERE IsRead=0 AND EmployeeTypeId=@EmployeeTypeId AND InstanceTypeId=@InstanceTypeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL)) {
                    DbInstance.AddInParameter(cmd, "@InstanceTypeId", DbType.String, instanceTypeId);
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeId", DbType.String, curUserTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取工作流相关的工作通知信息
        /// </summary>
        /// <param name="instanceTypeId">工作流实例ID</param>
        /// <returns></returns>
        public DataSet ReceiversSelect(string instanceTypeId) {
            try {
                // The batch returns two tables. Tables[0] holds the notice index rows with the
                // creator's name. Tables[1] holds the per-employee detail rows with the employee's
                // name. The LEFT JOINs keep rows whose employee record is missing, with a null
                // name. Detail rows are grouped by IndexID, read before unread, and earlier reads
                // first.
                string strSQL = @"SELECT a.*,b.Name AS CreatorName FROM WF_ReceiverIndex a LEFT JOIN CRM_Employee b ON a.CreatorTypeID=b.TypeID WHERE a.InstanceTypeId=@InstanceTypeId ORDER BY a.ID;
                               SELECT a.*,b.Name AS EmployeeName FROM WF_ReceiverDetail a LEFT JOIN CRM_Employee b ON a.EmployeeTypeId=b.TypeID WHERE InstanceTypeId=@InstanceTypeId ORDER BY a.InstanceTypeId ASC,a.IndexID ASC,a.IsRead DESC,a.ReadDate ASC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL)) {
                    DbInstance.AddInParameter(cmd, "@InstanceTypeId", DbType.String, instanceTypeId);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 接收者提交备注
        /// </summary>
        /// <param name="id">WF_ReceiverDetail.ID</param>
        /// <param name="remark"></param>
        public void ReceiverRemarkUpdate(int id, string remark) {
            try {
                // Each call overwrites the remark and resets RemarkDate to the server's current
                // time. An id that matches no row changes nothing and raises no error.
                string strSQL = @"UPDATE WF_ReceiverDetail SET Remark=@remark,RemarkDate=GETDATE() WHERE ID=@id";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSQL)) {
                    DbInstance.AddInParameter(cmd, "@remark", DbType.String, remark);
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        /// <summary>
        /// 获取节点名称
        /// </summary>
        /// <param name="nodeId">节点ID</param>
        /// <returns></returns>
        public string GetNodeName(int nodeId) {
            try {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("select NodeName from WF_Nodes where NodeID=@NodeID")) {
                    DbInstance.AddInParameter(cmd,"@NodeID",DbType.Int32,nodeId);
                    // When no node has this ID, ExecuteScalar returns null and Convert.ToString
                    // turns it into an empty string. A NULL NodeName also becomes an empty string,
                    // so callers cannot tell a missing node from a blank name.
                    return Convert.ToString(DbInstance.ExecuteScalar(cmd));
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 检查节点是否存在
        /// </summary>
        /// <param name="instanceTypeId"></param>
        /// <param name="NodeID"></param>
        /// <returns></returns>
        public bool CheckNodeExists(string instanceTypeId, int NodeID) {
            try {
                // The query returns a scalar 1 or 0 in every case, so the result is never null. It
                // checks only whether the instance has a step record on the node, not the node's
                // status or which step is newest.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("if exists(SELECT 1 FROM WF_Instance_Steps WHERE TypeID=@InstanceTypeID AND NodeID=@curNodeId) select 1 else select 0")) {
                    DbInstance.AddInParameter(cmd,"@InstanceTypeID",DbType.String,instanceTypeId);
                    DbInstance.AddInParameter(cmd,"@curNodeId",DbType.Int32,NodeID);
                    // Any value other than 1 counts as absent, so a missing step record yields
                    // false rather than an exception.
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd))==1;
                }
            }catch(CrmCustomException){
                throw;
            }catch(DbException ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }catch(Exception ex){
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
