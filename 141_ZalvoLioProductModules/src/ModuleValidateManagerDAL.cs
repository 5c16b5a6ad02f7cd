/*
 * Reads the CRM_SystemModuleCoEmployee table, which links employee type IDs to module IDs, to
 * answer user-limit and permission questions about modules. IsExist checks one operator's link
 * against a module's user limit. The two Select methods each return a two-table DataSet, which
 * OperatorAndModulesManager reads by table index. Every method handles errors in the same order:
 * CrmCustomException passes through untouched, while database errors and other errors are logged
 * under different resource messages and rethrown as ProgramException carrying only the original
 * message.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.ProductModules
{
    /// <summary>
    /// Data access class built on CrmDalBase, whose DbInstance supplies the command, parameter and
    /// execute calls that each method uses.
    /// </summary>
    internal class ModuleValidateManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 关联关系中是否已经存在
        /// </summary>
        /// <returns>false if not exist or the user count exceeds the limit, otherwise true</returns>
        internal bool IsExist(ModuleInfo module, string operatorTypeId)
        {
            // The two queries run as separate commands in order, and the count query runs only
            // when the operator is already linked to the module.
            try
            {
                string sql = @"select 1 from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID and ModuleID=@ModuleID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, operatorTypeId);
                    // ModuleID is compared with the integer value of the ModuleType enum.
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, (Int32)(module.ModuleType));
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count == 0)
                    {
                        return false;
                    }
                }

                sql = @"select count(id) from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, (Int32)(module.ModuleType));
                    // The count includes the operator just found, so the check still passes when
                    // the total equals the limit: with MaxUserCount 5, a count of 5 returns true
                    // and a count of 6 returns false.
                    Int32 iUserCount = Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                    if (iUserCount > module.MaxUserCount)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (CrmCustomException)
            {
                // Placed first so custom exceptions keep their own type instead of being caught by
                // the clauses below and wrapped.
                throw;
            }
            catch (DbException ex)
            {
                // Only the message reaches ProgramException, so the full exception with its stack
                // trace is kept only in the log.
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据指定操作员工号获取已有权限的模块信息，模块已使用次数，
        /// 某一指定系统模块所对应的操作员。返回值放在dataset的不同tables中
        /// </summary>
        internal DataSet SelectModuleByOperator(string operatorTypeId)
        {
            try
            {
                // Two SELECT statements in one command yield two tables. Tables[0] holds the
                // operator's own links, and Tables[1] holds every link, by any operator, to the
                // modules this operator is linked to, so callers can count users per module.
                string sql = @"select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               --指定操作员有权限的模块对应所有操作员信息
                               select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where ModuleID in
                               (
                                    select ModuleID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               )";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, operatorTypeId);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据指定操作员工号获取还没有使用权限的模块信息，模块已使用次数，
        /// 某一指定系统模块所对应的操作员。返回值放在dataset的不同tables中
        /// </summary>
        internal DataSet SelectModuleOutOfOwn(string operatorTypeId)
        {
            try
            {
                // Same shape as SelectModuleByOperator, except that Tables[1] holds the links to
                // modules this operator is not linked to, which GetModulesListOutOfOwn uses to
                // count the users of those modules.
                string sql = @"select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               --指定操作员有权限的模块对应所有操作员信息
                               select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where ModuleID not in
                               (
                                    select ModuleID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               )";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, operatorTypeId);
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
