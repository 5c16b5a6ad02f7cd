/*
 * Reads and writes the CRM_SystemModuleCoEmployee table, whose rows pair a module ID with an
 * employee type ID. Pairs are added in bulk from XML through SQL Server's OPENXML, skipping pairs
 * already stored for the same module or operator. Pairs are removed by module, by module plus a
 * list of operators, or by operator plus a list of modules. They are read as a whole table,
 * counted per module, listed per module, or paged through the spCRM_ModuleOperator stored
 * procedure. Module enum values are stored as their integer codes. Every method rethrows
 * CrmCustomException as it is, and logs any other failure before wrapping its message in
 * ProgramException, with database errors logged under a separate data-access message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalvoLio.DAL;
using ZalvoLio.Frame.Const;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.ProductModules
{
    internal class OperatorAndModulesManagerDAL : CrmDalBase
    {
        internal void InsertOperators(SoftWareMoudle module, string xml)
        {
            #region SQL Code
            // Expects a Root element holding Operator elements, whose TypeID attribute (flag 1
            // selects attribute-centric mapping) gives each employee type ID as up to 30
            // characters. NOT IN compares against rows already stored for this module. For
            // example, with A stored, the XML <Root><Operator TypeID="A"/><Operator
            // TypeID="B"/></Root> inserts only B. sp_xml_removedocument releases the handle taken
            // by sp_xml_preparedocument.
            const string sql = @"DECLARE @XMLHANDLER INT;
                            EXEC sp_XML_PREPAREDOCUMENT @XMLHANDLER OUTPUT,@XML;

                            INSERT INTO dbo.CRM_SystemModuleCoEmployee
                                    ( ModuleID, EmployeeTypeID )
                            SELECT @ModuleID,TypeID FROM OPENXML(@XMLHANDLER,'/Root/Operator',1) WITH(TypeID VARCHAR(30))
                            WHERE TypeID NOT IN(SELECT EmployeeTypeID FROM CRM_SystemModuleCoEmployee WHERE ModuleID=@ModuleID);

                            EXEC SP_XML_REMOVEDOCUMENT @XMLHANDLER;";
            #endregion

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@XML", DbType.String, xml);
                    // The enum is bound as an Int32 parameter, so the table receives its integer
                    // code.
                    DbInstance.AddInParameter(cmd, "ModuleID", DbType.Int32, module);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                // Database errors are logged under the data-access message. This catch has to come
                // before the general Exception catch, because DbException derives from Exception
                // and the compiler rejects the reverse order.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal void InsertModulesToOperator(string operatorTypeId, string moduleXml)
        {
            #region SQL Code
            // The same pattern seen from the operator's side: Module elements under Root supply
            // integer ID attributes, and modules this operator already holds are skipped. For
            // example, if the operator holds module 2 and the XML lists IDs 2 and 5, only the pair
            // for module 5 is inserted.
            const string sql = @"DECLARE @XMLHANDLER INT;
                            EXEC sp_XML_PREPAREDOCUMENT @XMLHANDLER OUTPUT,@XML;

                            INSERT INTO dbo.CRM_SystemModuleCoEmployee
                                    ( ModuleID, EmployeeTypeID )
                            SELECT ID,@operator FROM OPENXML(@XMLHANDLER,'/Root/Module',1) WITH(ID int)
                            WHERE ID NOT IN(SELECT ModuleID FROM CRM_SystemModuleCoEmployee WHERE EmployeeTypeID=@operator);

                            EXEC SP_XML_REMOVEDOCUMENT @XMLHANDLER;";
            #endregion

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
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
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal void Delete(SoftWareMoudle module)
        {
            #region SQL Code
            // Removes every operator from the module in one statement, whatever its number of
            // rows.
            const string sql = "delete from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";
            #endregion

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal void Delete(SoftWareMoudle module, IEnumerable<string> operatorTypeIds)
        {
            try
            {
                // Null and empty IDs are dropped before the SQL is built, so placeholders and
                // parameters stay one to one.
                var ids = operatorTypeIds.Where(p => !string.IsNullOrEmpty(p)).ToList();

                #region SQL Code
                // One numbered placeholder per ID keeps the values parameterized: for IDs A and B
                // the clause reads in(@EmployeeTypeID0,@EmployeeTypeID1). With no usable IDs the
                // clause becomes in(), which SQL Server rejects, so the call ends in a
                // ProgramException.
                string sql = "delete from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID and EmployeeTypeID in("
                               + string.Join(",", ids.Select((p, index) => "@EmployeeTypeID" + index)) + ")";
                #endregion

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    // Parameter names use the same zero-based index as the placeholders built
                    // above; the two must keep the same numbering for each value to reach its
                    // placeholder.
                    for (int index = 0; index < ids.Count; index++)
                    {
                        DbInstance.AddInParameter(cmd, "@EmployeeTypeID" + index, DbType.String, ids[index]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal void Delete(string operatorTypeId, IEnumerable<SoftWareMoudle> modules)
        {
            try
            {
                #region SQL Code
                // Module codes go into the SQL text as integer literals taken from enum casts; for
                // example, modules 1 and 3 give ModuleID in(1,3). An empty sequence produces in(),
                // which fails the same way as the other list delete.
                string sql = "delete from CRM_SystemModuleCoEmployee where EmployeeTypeID=@EmployeeTypeID and ModuleID in("
                               + string.Join<int>(",", modules.Select(p => (int)p)) + ")";
                #endregion

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, operatorTypeId);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal DataTable SelectAll()
        {
            #region SQL Code
            // Returns the whole table with no parameters, sorted by ModuleID so that each module's
            // rows sit together.
            const string sql = "select ModuleID,EmployeeTypeID from CRM_SystemModuleCoEmployee order by ModuleID";
            #endregion

            try
            {
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal int OperatorCount(SoftWareMoudle module)
        {
            #region SQL Code
            // DISTINCT counts an employee type once even if it appears in several rows for the
            // module; with no rows, COUNT gives 0.
            const string sql = "SELECT COUNT(DISTINCT EmployeeTypeID) from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";
            #endregion

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    return Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal DataTable SelectOperatorByModule(ModuleFilter filter, SoftWareMoudle module)
        {
            try
            {
                // Leaves keyword search, the lock filter and paging to the spCRM_ModuleOperator
                // procedure, and returns only its first result table.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_ModuleOperator"))
                {
                    DbInstance.AddInParameter(cmd, "@moduleId", DbType.Int32, module);
                    // Blank or whitespace-only keywords are sent as an empty string; any other
                    // text first passes through ReplaceSqlInjectChar.
                    DbInstance.AddInParameter(cmd, "@chvKeywords", DbType.String, string.IsNullOrWhiteSpace(filter.Keywords) ? string.Empty : filter.Keywords.ReplaceSqlInjectChar());

                    DbInstance.AddInParameter(cmd, "@islockLogin", DbType.String, filter.IslockLogin);
                    // PageIndex and PageSize are passed through unchanged; whether the page number
                    // starts at 0 or 1 depends on the procedure.
                    DbInstance.AddInParameter(cmd, "@intPageNo", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "@intPageSize", DbType.Int32, filter.PageSize);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }

        internal DataTable SelectOperatorIdsByModule(SoftWareMoudle module)
        {
            #region SQL Code

            // Unlike OperatorCount, this query has no DISTINCT, so each stored pair for the module
            // yields its own row.
            const string sql = "select EmployeeTypeID from CRM_SystemModuleCoEmployee where ModuleID=@ModuleID";

            #endregion

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@ModuleID", DbType.Int32, module);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, error));

                throw new ProgramException(error.Message);
            }
            catch (Exception error)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));

                throw new ProgramException(error.Message);
            }
        }
    }
}
