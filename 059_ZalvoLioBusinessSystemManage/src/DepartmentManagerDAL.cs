/*
 * Reads and writes the CRM_Department table for DepartmentManager, using both stored procedures
 * and parameterized SQL text. The name check and the child check are plain queries that the
 * business layer runs before it adds, edits or deletes. MoveInfoToNewDepartment and DepartmentMove
 * read a status code and a text value from output parameters. A non-zero status is raised as an
 * exception, and on success DepartmentMove returns the text value as the new TypeID. Every method
 * except SelectDepartmentName logs and wraps failures in the same way.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.SystemManage
{
    public class DepartmentManagerDAL : CrmDalBase
    {
        public void Add(DepartmentTreeNode treeNode)
        {
            try
            {
                // Only ParentID and Name are sent, and they are passed by position, so this order
                // must match the stored procedure's parameter order.
                DbInstance.ExecuteNonQuery("spCRM_DepartmentAdd", new object[] { treeNode.ParentID, treeNode.Name });
            }
            catch (CrmCustomException)
            {
                // Every method in this class follows the same pattern: application exceptions pass
                // up unchanged, a DbException is logged as a data access error, anything else is
                // logged as an unknown error, and both are rethrown as a ProgramException with the
                // original message.
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public void Edit(DepartmentTreeNode treeNode)
        {
            try
            {
                // Only TypeID and Name are sent, so the parent is not changed here; moving a
                // department to a new parent goes through DepartmentMove.
                DbInstance.ExecuteNonQuery("spCRM_DepartmentEdit", new object[] { treeNode.TypeID, treeNode.Name });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public void Sort(DepartmentTreeNode node, int order)
        {
            try
            {
                // Updates one department by TypeID; a TypeID that matches no row updates nothing
                // and raises no error.
                string sql = "UPDATE CRM_Department SET [SortOrder] = @order  WHERE [TypeID] =@typeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@order", DbType.Int32, order);
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, node.TypeID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public void Delete(string typeId)
        {
            try
            {
                // Deletes by TypeID only; the child check and the data move are done beforehand in
                // DepartmentManager.Remove.
                DbInstance.ExecuteNonQuery("spCRM_DepartmentDelete", new object[] { typeId });
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public DataTable SelectDepartments(string CurrentTypeID, bool isActive, bool isManagePage,bool isShowOutDepartment=false)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SelectDepartmentList"))
                {
                    // The caller's TypeID is sent as @ViewEmployeeId.
                    DbInstance.AddInParameter(dbCommand, "@ViewEmployeeId", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@isActive", DbType.Boolean, isActive);
                    DbInstance.AddInParameter(dbCommand, "@isManagePage", DbType.Boolean, isManagePage);
                    DbInstance.AddInParameter(dbCommand, "@isShowOutDepartment", DbType.Boolean, isShowOutDepartment);
                    // Only the first result table of the stored procedure is returned.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        /// <summary>
        /// Returns true when another department under the same parent already has the name. typeId
        /// leaves one row out of the match: Edit passes the node's own TypeID, while Add relies on
        /// the default empty string. For example, if parent P has "Sales" with TypeID X, then ("P",
        /// "Sales", "X") returns false and ("P", "Sales") returns true.
        /// </summary>
        public bool CheckIsExistsName(string parentTypeId, string name, string typeId = "")
        {
            try
            {
                string sql = @"SELECT * FROM CRM_Department WHERE 
                    ParentID=@parentTypeId And Name=@name And TypeID<>@typeId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@parentTypeId", DbType.String, parentTypeId);
                    DbInstance.AddInParameter(dbCommand, "@name", DbType.String, name);
                    DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                    // Any matching row is enough; the rows themselves are not read.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0].Rows.Count > 0;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public string SelectDepartmentName(string typeId)
        {
            // Has no try/catch, so database errors go up as they are; a missing row makes
            // ExecuteScalar return null, which gives an empty name.
            string sql = "SELECT name from  CRM_Department WHERE TypeID =@typeId";

            using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
            {
                DbInstance.AddInParameter(dbCommand, "@typeId", DbType.String, typeId);
                // Convert.ToString also turns DBNull into an empty string, so a row whose name is
                // NULL looks the same as a missing row.
                return Convert.ToString(DbInstance.ExecuteScalar(dbCommand));
            }
        }

        /// <summary>
        /// 将一个部门下的所有客户，联系人等信息移到一个部门下
        /// </summary>
        public void MoveInfoToNewDepartment(string delDepartTypeId, string newDepartTypeId)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_DepartmentMoveData"))
                {
                    DbInstance.AddInParameter(dbCommand, "@oldTypeID", DbType.String, delDepartTypeId);
                    DbInstance.AddInParameter(dbCommand, "@newTypeID", DbType.String, newDepartTypeId);
                    // @Re is the status code, where 0 means success. For any other value, @ErrMsg,
                    // read as text of up to 100 characters, becomes the exception message.
                    DbInstance.AddOutParameter(dbCommand, "@Re", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "@ErrMsg", DbType.AnsiString, 100);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    int Re = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "@Re"));
                    string ErrMsg = DbInstance.GetParameterValue(dbCommand, "@ErrMsg").ToString();
                    // This plain Exception is caught by the last catch below, so it is logged as
                    // an unknown error and rethrown as a ProgramException that holds ErrMsg.
                    if (Re != 0)
                        throw new Exception(ErrMsg);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public bool HasChidren(string depTypeId)
        {
            try
            {
                // SELECT 1 returns a value when at least one child row exists, and ExecuteScalar
                // returns null when there are none, so the result is true as soon as any
                // department has this one as its parent.
                string sql = @"SELECT 1 FROM CRM_Department WHERE ParentID=@ParentID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ParentID", DbType.String, depTypeId);
                    return DbInstance.ExecuteScalar(dbCommand) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }

        public void DepartmentMove(string ParDepTypeID, string DepTypeID, out string newTypeID)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_DepartmentMove"))
                {
                    DbInstance.AddInParameter(dbCommand, "DestParentID", DbType.AnsiString, ParDepTypeID);
                    DbInstance.AddInParameter(dbCommand, "SourceTypeID", DbType.AnsiString, DepTypeID);
                    DbInstance.AddOutParameter(dbCommand, "Re", DbType.Int32, 0);
                    DbInstance.AddOutParameter(dbCommand, "ErrMsg", DbType.AnsiString, 100);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    int Re = Convert.ToInt32(DbInstance.GetParameterValue(dbCommand, "Re"));
                    string ErrMsg = DbInstance.GetParameterValue(dbCommand, "ErrMsg").ToString();
                    if (Re != 0)
                        throw new Exception(ErrMsg);
                    // On success, the ErrMsg output carries the moved department's new TypeID
                    // rather than a message; on failure, the code above raises it as the error
                    // text.
                    newTypeID = ErrMsg;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                ProgramException crmEx = new ProgramException(dbex.Message);
                throw crmEx;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                ProgramException crmEx = new ProgramException(ex.Message);
                throw crmEx;
            }
        }
    }
}
