/*
 * Data access for the CRM_Department tree and for the rows in other tables that refer to a
 * department. Adding, renaming and deleting go through stored procedures. Sort order, name checks,
 * name lookup, child detection and the moving of references are plain SQL commands with bound
 * parameters. A department is identified by a string TypeID, and a child names its parent through
 * ParentID. Most methods rethrow CrmCustomException as it is, and log any other failure before
 * rethrowing it as a ProgramException that carries only the original message.
 */
using System;
using System.Data;
using System.Data.Common;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

using ZalvoLio.Frame.Config;
using ZalvoLio.Model;
namespace ZalvoLio.DAL
{
    /// <summary>
    ///  数据库操作类:部门管理
    /// </summary>
    public class DepartmentManagerDAL : CrmDalBase
    {
        #region 增、改、删
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="treeNode"></param>
        public void Add(DepartmentTreeNode treeNode)
        {
            try
            {
                // The procedure name is followed by the values ParentID and then Name, in that
                // order. No TypeID is passed, so this call does not supply an id for the new
                // department.
                DbInstance.ExecuteNonQuery("spCRM_DepartmentAdd", treeNode.ParentID, treeNode.Name);
            }
            catch (CrmCustomException)
            {
                // CrmCustomException passes through untouched, so it is neither logged nor
                // rewrapped.
                throw;
            }
            catch (DbException e)
            {

                // A database error is logged with the data-access text and the full exception,
                // then rethrown as a ProgramException built from the message alone; the original
                // exception object is not passed on.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {

                // Other exceptions take the same path, but are logged under the unknown-error
                // text.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Renames an existing department. The procedure receives the department's own TypeID and
        /// the new Name, whereas Add passes the parent's id.
        /// </summary>
        public void Edit(DepartmentTreeNode treeNode)
        {
            try
            {
                DbInstance.ExecuteNonQuery("spCRM_DepartmentEdit", treeNode.TypeID, treeNode.Name);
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
        /// 排序
        /// </summary>
        /// <param name="node"></param>
        /// <param name="order"></param>
        public void Sort(DepartmentTreeNode node, int order)
        {
            try
            {
                // Only the given department's SortOrder changes. Its siblings are not renumbered
                // here, so two nodes can end up with the same order value.
                string sql = @"UPDATE CRM_Department SET [SortOrder] = @order  WHERE [TypeID] =@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@order", DbType.Int32, order);
                    // order is bound as Int32 and the TypeID as a string, matching the two
                    // placeholders in the SQL text.
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, node.TypeID);

                    DbInstance.ExecuteNonQuery(cmd);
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
        /// Passes only the TypeID to the delete procedure. This method itself neither calls
        /// HasChidren nor moves referencing rows; those are separate calls to HasChidren and
        /// MoveInfoToNewDepartment.
        /// </summary>
        public void Delete(string typeId)
        {
            try
            {
                DbInstance.ExecuteNonQuery("spCRM_DepartmentDelete", typeId);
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
        #endregion

        #region 查询
        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectDepartments(bool isActive)
        {
            try
            {
                // The listing procedure receives the viewing user's TypeID from CurrentUserInfo
                // together with the isActive flag, so the rows returned can depend on who is
                // asking. Only the first result table is returned.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectDepartmentList"))
                {
                    DbInstance.AddInParameter(cmd, "@ViewEmployeeId", DbType.String, CurrentUserInfo.TypeID);
                    DbInstance.AddInParameter(cmd, "@isActive", DbType.Boolean, isActive);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
        /// 检查是否存在此名称
        /// </summary>
        public bool CheckIsExistsName(string parentTypeId, string name, string typeId = "")
        {
            try
            {
                // The name check is scoped to one parent, so the same name under two different
                // parents counts as not existing; the department typeId itself is left out.
                string sql = @"SELECT * FROM CRM_Department WHERE 
                    ParentID=@parentTypeId And Name=@name And TypeID<>@typeId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // When typeId keeps its default empty string, only rows whose TypeID is empty
                    // are excluded, so a new name is checked against every sibling. When renaming,
                    // passing the department's own TypeID keeps the department from matching
                    // itself.
                    DbInstance.AddInParameter(cmd, "@parentTypeId", DbType.String, parentTypeId);
                    DbInstance.AddInParameter(cmd, "@name", DbType.String, name);
                    DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Any matching row means the name is taken. For example, an existing "Sales"
                    // under parent P gives true when "Sales" is checked again under P, but false
                    // when it is checked under another parent.
                    return dt.Rows.Count > 0;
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
        /// 选择部门名称
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        public string SelectDepartmentName(string typeId)
        {
            // This method has no try block, so a database error reaches the caller as thrown,
            // without logging or conversion to ProgramException.
            string sql = "SELECT name from  CRM_Department WHERE TypeID =@typeId";
            using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(cmd, "@typeId", DbType.String, typeId);
                // ExecuteScalar returns null when no row has this TypeID, so an unknown id yields
                // an empty string.
                return Convert.ToString(DbInstance.ExecuteScalar(cmd));
            }
        }
        #endregion

        /// <summary>
        /// 把一个部门下指定的所有信息,移动到指定的新建部门
        /// </summary>
        /// <param name="delDepartTypeId">被删除部门typeId</param>
        /// <param name="newDepartTypeId">要转入的新部门typeId</param>
        public void MoveInfoToNewDepartment(string delDepartTypeId, string newDepartTypeId)
        {
            try
            {
                #region SQL (spCRM_DepartmentMove)
                // Each statement in this batch changes every column holding the old TypeID to the
                // new one, across all the listed referencing tables. This includes the numbered
                // Department columns of CRM_Interunit and CRM_Employee and the ExpanDepartment2/3
                // columns of CRM_Limit. The CRM_Department rows themselves, including the old
                // department's own row and the ParentID of its children, are not changed here.
                string sql = @"UPDATE [CRM_Interunit] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 
                               UPDATE [CRM_Interunit] SET [Department1] = @newDepartment WHERE [Department1] = @DelDepartment 
                               UPDATE [CRM_Interunit] SET [Department2] = @newDepartment WHERE [Department2] = @DelDepartment 
                               UPDATE [CRM_Interunit] SET [Department3] = @newDepartment WHERE [Department3] = @DelDepartment 
                               UPDATE [CRM_Interunit] SET [Department4] = @newDepartment WHERE [Department4] = @DelDepartment 

                               UPDATE [CRM_Activity] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_Commodity] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_Employee] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 
                               UPDATE [CRM_Employee] SET [Department2] = @newDepartment WHERE [Department2] = @DelDepartment 
                               UPDATE [CRM_Employee] SET [Department3] = @newDepartment WHERE [Department3] = @DelDepartment 

                               UPDATE [CRM_Fee] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_SalesRegister] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_SalesTask] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_Limit] SET [ExpanDepartment2] = @newDepartment WHERE [ExpanDepartment2] = @DelDepartment 
                               UPDATE [CRM_Limit] SET [ExpanDepartment3] = @newDepartment WHERE [ExpanDepartment3] = @DelDepartment 

                               UPDATE [CRM_MyTask] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_MyPlan] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_ServiceManage] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_ProvidePrice] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_BusinessActivity] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [CRM_ContractManage] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment 

                               UPDATE [WF_Instance] SET [Department] = @newDepartment WHERE [Department] = @DelDepartment";
                #endregion
                // The whole batch goes to the database as one command, so each of the two
                // parameters is declared once and reused by every statement in it.
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "@newDepartment", DbType.String, newDepartTypeId);
                    DbInstance.AddInParameter(comm, "@DelDepartment", DbType.String, delDepartTypeId);
                    DbInstance.ExecuteNonQuery(comm);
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
        /// Reports whether any department names depTypeId as its ParentID.
        /// </summary>
        public bool HasChidren(string depTypeId)
        {
            try
            {
                string sql = "SELECT 1 FROM CRM_Department WHERE ParentID=@parentId";
                using (DbCommand comm = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(comm, "@parentId", DbType.String, depTypeId);

                    // SELECT 1 gives null from ExecuteScalar when there is no child row, so the
                    // result is false for a leaf. It is true as soon as at least one child exists,
                    // however many children there are.
                    return DbInstance.ExecuteScalar(comm) != null;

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
    }
}
