/*
 * Runs the SQL behind the module checks against CRM_SystemModuleCoEmployee, where each row links
 * an operator type id to a module id. IsExist answers whether an operator is assigned to a module
 * whose total assignments are within its limit. The other two methods return two-table DataSets
 * that callers match by ModuleID. Database errors are logged as data-access errors and other
 * failures as unknown errors, both rethrown as ProgramException with code -1, while
 * CrmCustomException passes through untouched.
 */
using System;
using System.Linq;
using ZalvoLio.Frame.Const;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using System.Data.Common;
using System.Data;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.ProductModules
{
    internal class ModuleValidateManagerDAL : ZalvoLio.Common.CrmDalBase
    {
        /// <summary>
        /// Runs two queries in order: the operator must have a row for the module, and then the
        /// module's total row count must not exceed MaxUserCount. With a limit of 10 and 11 rows,
        /// it returns false even for an assigned operator.
        /// </summary>
        internal bool IsExist(ModuleInfo module, string operatorTypeId)
        {
            try
            {
                string getrealInfo = @"select 1 from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID and ModuleID=@ModuleID";
                // Each using block disposes its command after the query. Parameters keep the
                // operator id and module id out of the SQL text.
                using (DbCommand cmd2 = this.DbInstance.GetSqlStringCommand(getrealInfo))
                {
                    this.DbInstance.AddInParameter(cmd2, "@EmployeeTypeID", DbType.String, operatorTypeId);
                    this.DbInstance.AddInParameter(cmd2, "@ModuleID", DbType.Int32, (int)module.ModuleType);

                    if (this.DbInstance.ExecuteDataSet(cmd2).Tables[0].Rows.Count == 0)
                    {
                        return false;
                    }
                }

                //再验证最大用户数
                getrealInfo = @"select count(id) from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";
                using (DbCommand cmd2 = this.DbInstance.GetSqlStringCommand(getrealInfo))
                {
                    this.DbInstance.AddInParameter(cmd2, "@ModuleID", DbType.Int32, (int)module.ModuleType);

                    // ExecuteScalar returns the count as an object, hence the Convert.ToInt32
                    // before comparing it with the limit.
                    if (Convert.ToInt32(this.DbInstance.ExecuteScalar(cmd2)) > module.MaxUserCount)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        internal DataSet SelectModuleByOperator(string operatorTypeId)
        {
            try
            {
                // Two SELECT statements in one batch give the DataSet two tables: table 0 holds
                // this operator's rows, and table 1 every row of any module the operator belongs
                // to. An operator with no assignments yields two empty tables.
                string getrealInfo = @"select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               --指定操作员有权限的模块对应所有操作员信息
                               select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where ModuleID in
                               (
                                    select ModuleID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               )";
                
                using (DbCommand cmd2 = this.DbInstance.GetSqlStringCommand(getrealInfo))
                {
                    this.DbInstance.AddInParameter(cmd2, "@EmployeeTypeID", DbType.String, operatorTypeId);

                    return this.DbInstance.ExecuteDataSet(cmd2);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        internal DataSet SelectModuleOutOfOwn(string operatorTypeId)
        {
            try
            {
                // Same shape as SelectModuleByOperator, but table 1 uses NOT IN, so it holds the
                // assignment rows of modules this operator is not assigned to.
                string getrealInfo = @"select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               --指定操作员有权限的模块对应所有操作员信息
                               select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee where ModuleID not in
                               (
                                    select ModuleID from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID
                               )";

                using (DbCommand cmd2 = this.DbInstance.GetSqlStringCommand(getrealInfo))
                {
                    this.DbInstance.AddInParameter(cmd2, "@EmployeeTypeID", DbType.String, operatorTypeId);

                    return this.DbInstance.ExecuteDataSet(cmd2);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
