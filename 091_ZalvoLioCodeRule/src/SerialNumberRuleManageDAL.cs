/*
 * Stores and reads the serial-number rule rows kept in CRM_SerialNumberRule for a business object
 * type and flag, and asks a stored procedure for the highest existing number matching a candidate.
 * InsertRule replaces a whole rule set inside one transaction. SelectRules returns the rows in ID
 * order for SerialNumberRuleManager to turn into rule tokens, and SelectEqualRuleSnMAX feeds
 * BuildSerialNumber's collision check. Every method logs database and unexpected errors and
 * rethrows them as ProgramException, while CrmCustomException passes through untouched.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using System.Data;

namespace ZalvoLio.CodeRule
{
    /// <summary>
    /// 流水号规则数据访问类
    /// </summary>
    internal class SerialNumberRuleManageDAL : CrmDalBase
    {

        /// <summary>
        /// Replaces every rule row for coobject and flag with the rows in lst, in list order, so a
        /// null or empty lst leaves the set empty after the delete. Either the delete and all
        /// inserts commit together, or on any exception the transaction is rolled back and the
        /// error rethrown.
        /// </summary>
        public void InsertRule(CrmBizObjectType coobject, int flag, List<SerialNumberRuleInfo> lst)
        {
            try
            {
                using (DbConnection conn = DbInstance.CreateConnection())
                {
                    conn.Open();
                    // The transaction is started on an explicitly opened connection, and both
                    // commands run under it through the trans argument.
                    DbTransaction trans = conn.BeginTransaction();
                    try
                    {
                        //清除数据
                        DbCommand dele_cmd = DbInstance.GetSqlStringCommand(@"DELETE dbo.CRM_SerialNumberRule WHERE CoObject=@CoObject AND ISNULL(Flag,0)=@Flag");
                        // ISNULL(Flag,0) makes rows with a NULL flag count as flag 0, so they are
                        // removed when flag is 0, matching how SelectRules reads them.
                        DbInstance.AddInParameter(dele_cmd, "CoObject", DbType.Int32, coobject);
                        DbInstance.AddInParameter(dele_cmd, "Flag", DbType.Int32, flag);

                        DbCommand ins_cmd = DbInstance.GetSqlStringCommand(@"INSERT INTO dbo.CRM_SerialNumberRule
                                                                                    ( CoObject ,
                                                                                        Flag ,
                                                                                        Format ,
                                                                                        String ,
                                                                                        [Length] ,
                                                                                        Separtor ,
                                                                                        SeedRule
                                                                                    )
                                                                            VALUES  (   @CoObject , -- CoObject - int
                                                                                        @Flag , -- Flag - int
                                                                                        @Format , -- Format - varchar(30)
                                                                                        @String , -- String - nvarchar(100)
                                                                                        @Length , -- Length - int
                                                                                        @Separtor , -- Separtor - varchar(10)
                                                                                        @SeedRule  -- SeedRule - varchar(10)
                                                                                    )");

                        // The insert command's parameters are declared once with placeholder
                        // values and then overwritten for each item, so one command object serves
                        // the whole loop.
                        DbInstance.AddInParameter(ins_cmd, "CoObject", DbType.Int32, coobject);
                        DbInstance.AddInParameter(ins_cmd, "Flag", DbType.Int32, flag);
                        DbInstance.AddInParameter(ins_cmd, "Format", DbType.String, string.Empty);
                        DbInstance.AddInParameter(ins_cmd, "String", DbType.String, string.Empty);
                        DbInstance.AddInParameter(ins_cmd, "Length", DbType.Int32, 0);
                        DbInstance.AddInParameter(ins_cmd, "Separtor", DbType.String, string.Empty);
                        DbInstance.AddInParameter(ins_cmd, "SeedRule", DbType.String, string.Empty);
                        // The delete runs before any insert and in the same transaction, so a
                        // failed insert restores the old rule set.
                        DbInstance.ExecuteNonQuery(dele_cmd, trans);
                        if (lst != null)
                        {
                            foreach (SerialNumberRuleInfo info in lst)
                            {
                                // Dashes are stripped from literal String segments, and the
                                // caller's objects are changed in place. BuildSerialNumber joins
                                // segments with '-', so, for example, a literal "A-B" is stored as
                                // "AB".
                                if (info.Format == "String" && !string.IsNullOrWhiteSpace(info.String))
                                {
                                    info.String = info.String.Replace("-", "");
                                }
                                DbInstance.SetParameterValue(ins_cmd, "Format", info.Format);
                                DbInstance.SetParameterValue(ins_cmd, "String", info.String);
                                DbInstance.SetParameterValue(ins_cmd, "Length", info.Length);
                                DbInstance.SetParameterValue(ins_cmd, "Separtor", info.Separtor);
                                DbInstance.SetParameterValue(ins_cmd, "SeedRule", info.SeedRule);
                                DbInstance.ExecuteNonQuery(ins_cmd, trans);
                            }
                        }
                        trans.Commit();
                    }
                    catch
                    {
                        trans.Rollback();
                        throw;
                    }
                    finally
                    {
                        // Runs whether the commit succeeds or the rollback path rethrows.
                        conn.Close();
                    }
                }
            }
            #region 异常处理
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // Database failures are logged with the data-access message and re-raised as
                // ProgramException carrying only the original message and code -1.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            catch (Exception ex)
            {
                // Any other failure is logged as unknown and wrapped the same way.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
            #endregion
        }

        /// <summary>
        /// Returns the first table of the result, one row per rule segment ordered by ID, with the
        /// same NULL-as-0 flag rule as InsertRule. A rule set with no rows gives a table with no
        /// rows.
        /// </summary>
        public DataTable SelectRules(CrmBizObjectType coobject, int flag)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(@"SELECT ID,
                                                                                    CoObject ,
                                                                                    Flag ,
                                                                                    Format ,
                                                                                    String ,
                                                                                    [Length] ,
                                                                                    Separtor ,
                                                                                    SeedRule 
                                                                            FROM dbo.CRM_SerialNumberRule WHERE CoObject=@CoObject AND ISNULL(Flag,0)=@Flag
                                                                            ORDER BY ID ASC"))
                {
                    DbInstance.AddInParameter(cmd, "CoObject", DbType.Int32, coobject);
                    DbInstance.AddInParameter(cmd, "Flag", DbType.Int32, flag);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            #region 异常处理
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
            #endregion
        }

        /// <summary>
        /// Asks spCRM_SelectEqualRuleSnMAX about the candidate number sn, the 1-based position of
        /// the seed segment inside it and the seed text, and returns the scalar result as a string.
        /// </summary>
        public string SelectEqualRuleSnMAX(CrmBizObjectType coobject, string sn, int seedindex, string seed)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectEqualRuleSnMAX"))
                {
                    DbInstance.AddInParameter(cmd, "@coobject", DbType.String, coobject);
                    DbInstance.AddInParameter(cmd, "@Sn", DbType.String, sn);
                    DbInstance.AddInParameter(cmd, "@SeedIndex", DbType.Int32, seedindex);
                    DbInstance.AddInParameter(cmd, "@Seed", DbType.String, seed);
                    // ExecuteScalar returns the first column of the first row, or null when no row
                    // comes back.
                    object obj = DbInstance.ExecuteScalar(cmd);
                    // A null or DBNull result becomes an empty string, which BuildSerialNumber
                    // treats as no existing number.
                    return (obj != null && obj != DBNull.Value) ? obj.ToString() : string.Empty;
                }
            }
            #region 异常处理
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
            #endregion
        }
    }
}
