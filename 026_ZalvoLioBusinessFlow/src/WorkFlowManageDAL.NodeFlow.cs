/*
 * Reads a workflow's configuration from the database for a flow board view: its approval settings
 * per node, the conditions and operators of each setting, a node's custom fields, the links
 * between nodes with their conditions and branches, and the forms offered for approval setup. Each
 * public query method builds a fixed parameterized SQL string, runs it through DbInstance and
 * returns the first table of the resulting DataSet. The methods share no state and need no call
 * order; callers chain them by feeding ids from one result, such as a detail or node flow id, into
 * the next call. Every public method wraps errors in the same way, and a private helper builds a
 * single delimited string from a lookup table.
 */
using System;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Linq;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Template;

namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 业务过程管理数据操作类
    /// </summary>
    public partial class WorkFlowManageDAL : CrmDalBase
    {
        #region 流程看板
        /// <summary>
        ///根据流程节点id查询审核设置明细
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public DataTable SelectExamerDetailByNode(int nodeId)
        {
            // CrmCustomException passes through untouched; a DbException or any other exception is
            // logged with the full exception text and replaced by a ProgramException that keeps
            // only the message and uses code -1, so callers never see the raw database exception
            // type.
            try
            {
                // The first branch names ranges 2 and 3 from the duty and department tables and
                // falls back to the raw AuditorValue for other ranges; the second branch names
                // range 1 from the limit template table. For example, a row with AuditorRange 3
                // and AuditorValue 5 gets the name of the department with TypeID 5, or '' when
                // none matches, because every join is a left join and unmatched rows are kept.
                // UNION also drops rows that come out identical, and the outer query sorts both
                // branches together by OrderNum.
                string strSql = @"SELECT * FROM (
                                    select a.*,AuditorValueText=case a.AuditorRange when 2 then isnull(d.Name,'') when 3 then isnull(b.Name,'') else isnull(a.AuditorValue,'') end from WF_ExaminerDetail a 
                                                              left join CRM_Department b on a.AuditorValue=b.TypeID 
                                                              left join CRM_DutyTable d on a.AuditorValue=d.TypeID 
                                                              where a.NodeID=@nodeId AND a.AuditorRange<>1
                                    UNION
                                    select a.*,AuditorValueText=isnull(c.Name,'') from WF_ExaminerDetail a 
                                                              left join CRM_LimitTemplet c on a.AuditorValue=c.ID 
                                                              where a.NodeID=@nodeId AND a.AuditorRange=1
                               ) a order by a.OrderNum";
                // The using block disposes the command once the DataSet has been filled, so the
                // returned table stays usable after the method returns.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeId", DbType.Int32, nodeId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    // The statement yields one result set, so table 0 is the whole answer; it is
                    // empty, not null, when the node has no details.
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }

        }
        /// <summary>
        /// 查询流程节点的审批条件
        /// </summary>
        /// <param name="detailId"></param>
        /// <returns></returns>
        public DataTable SelectExamerConditionByDetailId(int detailId)
        {
            try
            {
                // No ORDER BY is given, so callers must not depend on the order of the condition
                // rows.
                string strSql = "select * from WF_ExaminerDetail_Condition where DetailId=@detailId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "detailId", DbType.Int32, detailId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询流程节点的审核人员
        /// </summary>
        /// <param name="detailId"></param>
        /// <returns></returns>
        public DataTable SelectExamerOperatorsByDetailId(int detailId)
        {
            try
            {
                // Both joins are inner joins, so an examiner row whose UserID has no login user,
                // or whose login user maps to no employee, is left out of the result. UserName
                // comes from the employee's Name, and rows are sorted by Sort.
                string strSql = @"select a.*,c.Name as UserName from WF_Examiner a 
                                            inner join CRM_LoginUser b ON a.UserID = b.ID
                                            inner join CRM_Employee c on b.InnerObjectTypeID=c.TypeID
                                            where a.DetailId=@detailId order by a.Sort";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "detailId", DbType.Int32, detailId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询流程结点的自定义字段
        /// </summary>
        /// <param name="nodeId"></param>
        /// <returns></returns>
        public DataTable SelectNewfieldByNode(int nodeId)
        {
            try
            {
                // Rows are sorted by id, so fields come back in the order they were inserted,
                // provided that id grows with each insert.
                string strSql = @"SELECT * FROM WF_NewFields WHERE NodeID =@nodeId order by id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeId", DbType.Int32, nodeId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询流程的节点流转关系
        /// </summary>
        /// <param name="wfId"></param>
        /// <returns></returns>
        public DataTable SelectNodeFlowByWF(int wfId)
        {
            try
            {
                // A link is returned when either its source or its target node belongs to the
                // flow, so a link with only one end in this flow is still included. The same @wfId
                // appears in both subqueries, and the single parameter added below serves both.
                string strSql = @"select * from WF_NodeFlow where sNodeID in(select NodeID from WF_Nodes where FlowId=@wfId) or dNodeID in(select NodeID from WF_Nodes where FlowId=@wfId)";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "wfId", DbType.Int32, wfId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }




        /// <summary>
        /// 查询节点流转的条件
        /// </summary>
        /// <param name="nodeflowId"></param>
        /// <returns></returns>
        public DataTable SelectNodeFlowConditionByNodeFlow(int nodeflowId)
        {
            try
            {
                // Unlike the other queries, only these five columns are selected, so callers
                // reading any other column from the table will fail.
                string strSql = "select FormId,FieldName,Condition,DataValue,Type from WF_NodeFlow_Condition where NodeFlowId=@nodeflowId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeflowId", DbType.Int32, nodeflowId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询节点流转的分支
        /// </summary>
        /// <param name="nodeflowId"></param>
        /// <returns></returns>
        public DataTable SelectZPointByNodeFlow(int nodeflowId)
        {
            try
            {
                // Branch rows are sorted by id to keep a stable order for the caller.
                string strSql = "select * from WF_ZNodes where NodeFlowId=@nodeflowId order by id";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "nodeflowId", DbType.Int32, nodeflowId);
                    DataSet ds = DbInstance.ExecuteDataSet(dbCommand);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询自定义表单数据,用于填充表单审批设置表单下拉框
        /// </summary>
        /// <returns></returns>
        public DataTable SelectCustomFormlist(string keyWords, string curUserId)
        {
            try
            {
                // The lookup is delegated to a new FormManagerDAL that is limited to NewObject
                // forms the given user has rights to. Its argument order is user id first, then
                // keywords. Any error it raises goes through the same wrapping as the other
                // methods.
                FormManagerDAL formDAL = new FormManagerDAL();
                return formDAL.SelectFormListForComboxByRight(CrmBizObjectType.NewObject, curUserId, keyWords);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 生成枚举数据转换成字符串的sql语句(需要真正执行时,把返回值用双引号包裹即可)
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="keyField">值列名</param>
        /// <param name="textField">文本列名</param>
        /// <param name="orderField">排序字段名</param>
        /// <returns></returns>
        private string sqlEnumDataToString(string tableName, string keyField, string textField, string orderField = "")
        {
            // When orderField is null, empty or whitespace, no ORDER BY is added and the
            // concatenation follows whatever order the server returns.
            string orderstr = "";
            if (!string.IsNullOrWhiteSpace(orderField))
            {
                orderstr = "ORDER BY " + orderField;
            }
            // Doubling each closing bracket keeps a name inside the [ ] quoting used below, and
            // null becomes an empty name. For example, a]b becomes [a]]b]. orderField is inserted
            // as given, without this treatment.
            string safeTable = (tableName ?? "").Replace("]", "]]");
            string safeKey = (keyField ?? "").Replace("]", "]]");
            string safeText = (textField ?? "").Replace("]", "]]");
            // For each row the text, or '' when it is null, is appended followed by ';', then the
            // key cast to varchar(10) followed by ';'. For example, the rows (A, 1) and (B, 2)
            // produce A;1;B;2;. The result lives in a varchar(8000), so the server truncates any
            // longer output.
            string strSql = @"declare @str varchar(8000)
                            set @str=''
                            select @str=@str+isnull([" + safeText + "],'')+';'+cast([" + safeKey + "] as varchar(10))+';' from dbo.[" + safeTable + "] " + orderstr + @"
                            SELECT @str";
            // ExecuteScalar returns the single value of SELECT @str, which is then turned into a
            // string. This method has no try block, so its errors reach the caller without being
            // logged or wrapped.
            return DbInstance.ExecuteScalar(CommandType.Text, strSql).ToString();
        }
        #endregion
    }
}
