/*
 * Reads and writes the CRM_SystemModuleCoEmployee link table, which pairs module IDs with employee
 * type IDs, through the Database object in DbInstance. The two insert methods take their IDs as an
 * XML document that the server shreds with OPENXML. The delete overloads build their IN lists in
 * code, and the reads return the first DataTable or a scalar. Each method creates and disposes its
 * own command, so the methods need no set order of calls. Every method uses the same catch chain:
 * custom exceptions pass through, and database or other errors are logged and rethrown as
 * ProgramException.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Const;
using Microsoft.Practices.EnterpriseLibrary.Data;

#endregion

namespace ZalvoLio.PubBusiness.ProductModules
{
    /// <summary>
    /// All members are internal, so only this assembly can call them; each SoftWareMoudle argument
    /// is an enum sent to the database as its Int32 value.
    /// </summary>
    internal class OperatorAndModulesManagerDAL : CrmDalBase
    {
        /// <summary>
        ///     批量插入
        ///     不会事先从数据库查询，是否存在，由外部方法确定是否需要插入，
        /// </summary>
        /// <returns></returns>
        internal void InsertOperators(SoftWareMoudle module, string xml)
        {
            try
            {
                // Expects XML like <Root><Operator TypeID="x"/></Root>, since flag 1 makes OPENXML
                // read TypeID as an attribute. Each TypeID is paired with @ModuleID, and the NOT
                // IN subquery skips types already linked to that module, so running the same XML
                // again adds nothing. The check sees only rows already in the table, so a TypeID
                // repeated inside one XML is inserted once per occurrence unless the table rejects
                // it.
                const string strSql =
                    @"DECLARE @XMLHANDLER INT;
                            EXEC sp_XML_PREPAREDOCUMENT @XMLHANDLER OUTPUT,@XML;

                            INSERT INTO dbo.CRM_SystemModuleCoEmployee
                                    ( ModuleID, EmployeeTypeID )
                            SELECT @ModuleID,TypeID FROM OPENXML(@XMLHANDLER,'/Root/Operator',1) WITH(TypeID VARCHAR(30))
                            WHERE TypeID NOT IN(SELECT EmployeeTypeID FROM CRM_SystemModuleCoEmployee WHERE ModuleID=@ModuleID);

                            EXEC SP_XML_REMOVEDOCUMENT @XMLHANDLER;";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@XML", DbType.String, xml);
                    // The enum module goes in as its Int32 value, which is the ModuleID stored in
                    // the table.
                    DbInstance.AddInParameter(cmd, "ModuleID", DbType.Int32, module);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown unchanged so it keeps its type. Catch clauses run
                // in order, so DbException must stay before Exception. Other failures are logged
                // with the localized message and wrapped in ProgramException, which carries the
                // original message and code -1.
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///     为一个员工分配模块（过滤掉已经有的项）
        /// </summary>
        /// <returns></returns>
        internal void InsertModulesToOperator(string operatorTypeId, string moduleXml)
        {
            try
            {
                // Same shape as InsertOperators with the roles swapped: XML like <Root><Module
                // ID="3"/></Root> supplies module IDs, each paired with @operator, and modules
                // already assigned to that employee type are skipped. ID is read as int, so a
                // non-numeric ID makes the statement fail, and that failure ends up as
                // ProgramException.
                const string strSql =
                    @"DECLARE @XMLHANDLER INT;
                            EXEC sp_XML_PREPAREDOCUMENT @XMLHANDLER OUTPUT,@XML;

                            INSERT INTO dbo.CRM_SystemModuleCoEmployee
                                    ( ModuleID, EmployeeTypeID )
                            SELECT ID,@operator FROM OPENXML(@XMLHANDLER,'/Root/Module',1) WITH(ID int)
                            WHERE ID NOT IN(SELECT ModuleID FROM CRM_SystemModuleCoEmployee WHERE EmployeeTypeID=@operator);

                            EXEC SP_XML_REMOVEDOCUMENT @XMLHANDLER;";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@XML", DbType.String, moduleXml);
                    DbInstance.AddInParameter(cmd, "@operator", DbType.String, operatorTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///     删除一个模块的所有人员
        /// </summary>
        /// <returns></returns>
        internal void Delete(SoftWareMoudle module)
        {
            try
            {
                // Removes every employee-type link of the module; a module with no links simply
                // affects zero rows.
                const string strSql = @"delete from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///     批量删除模块关联的员工
        /// </summary>
        /// <returns></returns>
        internal void Delete(SoftWareMoudle module, IEnumerable<string> operatorTypeIds)
        {
            try
            {
                // Null and empty IDs are dropped before the placeholders are numbered, so the
                // indexes stay contiguous. A null sequence throws ArgumentNullException here, and
                // the general catch turns it into ProgramException.
                var employeeIds = (from p in operatorTypeIds
                    where !string.IsNullOrEmpty(p)
                    select p).ToList();
                // Builds one named parameter per ID. For ["a", "", "b"] the list becomes ["a",
                // "b"] and the clause becomes in(@EmployeeTypeID0,@EmployeeTypeID1). Callers must
                // pass at least one non-empty ID; with none the IN list is empty, the statement
                // fails and the error surfaces as ProgramException.
                var strEmployee = string.Join(",", employeeIds.Select((p, i) => "@EmployeeTypeID" + i));
                string strSql = "delete from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID and EmployeeTypeID in(" +
                                strEmployee + ")";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    for (int i = 0; i < employeeIds.Count; i++)
                    {
                        // The parameter name must use the same index i as the placeholder built
                        // above for that position.
                        DbInstance.AddInParameter(cmd, "@EmployeeTypeID" + i, DbType.String, employeeIds[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Removes the given modules from one employee type; it is the counterpart of
        /// InsertModulesToOperator.
        /// </summary>
        internal void Delete(string operatorTypeId, IEnumerable<SoftWareMoudle> modules)
        {
            try
            {
                // Module IDs are written into the SQL text as integers cast from the enum, so
                // modules 3 and 7 give ModuleID in(3,7); only the employee type ID is a parameter.
                // An empty sequence leaves the IN list empty and the statement fails as
                // ProgramException, so callers must pass at least one module.
                var strModule = string.Join(",", from p in modules select (int) p);
                string strSql = "delete from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID and ModuleID in(" +
                                strModule + ")";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, operatorTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///     查询模块信息
        /// </summary>
        /// <returns></returns>
        internal DataTable SelectAll()
        {
            // Ordering by ModuleID keeps all links of one module in adjacent rows. ExecuteDataSet
            // yields a single table, which is taken as Tables[0].
            const string strSql = @"select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee order by ModuleID";

            try
            {
                Database db = DbInstance;

                return db.ExecuteDataSet(CommandType.Text, strSql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///     获取模块的操作人员数量
        /// </summary>
        /// <returns></returns>
        internal int OperatorCount(SoftWareMoudle module)
        {
            try
            {
                // DISTINCT counts each employee type once even if it is linked to the module more
                // than once. A module with no links gives 0, because COUNT always returns one row.
                const string strSql =
                    @"SELECT COUNT(DISTINCT EmployeeTypeID) from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        ///     根据模块查询操作人员信息
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="module"></param>
        /// <returns></returns>
        internal DataTable SelectOperatorByModule(ModuleFilter filter, SoftWareMoudle module)
        {
            try
            {
                using (var cmd = DbInstance.GetStoredProcCommand("spCRM_ModuleOperator"))
                {
                    DbInstance.AddInParameter(cmd, "@moduleId", DbType.Int32, module);
                    // Blank or whitespace keywords are sent as an empty string; any other text
                    // goes through ReplaceSqlInjectChar first. A null filter throws here, and the
                    // general catch turns that into ProgramException.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String,
                        string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());
                    // IslockLogin is an int? on ModuleFilter but is sent as a string parameter;
                    // the ModuleFilter constructor sets it to 0 by default.
                    DbInstance.AddInParameter(cmd, "@islockLogin", DbType.String, filter.IslockLogin);
                    // The page number and size are passed through unchanged, so the stored
                    // procedure does the paging; its first result table is returned.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@intPageSize", DbType.Int32, filter.PageSize);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }

        internal DataTable SelectOperatorIdsByModule(SoftWareMoudle module)
        {
            try
            {
                // Returns a single EmployeeTypeID column with one row per link of the module and
                // no ordering; an unknown module gives an empty table.
                const string strSql = @"select EmployeeTypeID from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";

                using (var cmd = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));

                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
