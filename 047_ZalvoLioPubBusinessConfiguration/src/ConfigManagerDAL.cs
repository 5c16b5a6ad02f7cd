/*
 * Reads and writes the system menu table and the CRM_SystemParameter key/value table for the
 * configuration layer. Each public method builds a SQL text and binds its values as named
 * parameters through DbInstance. It then runs the command and maps the rows to a DataTable, a
 * string, or a dictionary of ConfigItemInfo keyed by parameter name. Lists of keys are bound as
 * numbered placeholders whose index must match the position in the input array or list. Every
 * method uses the same error handling: CrmCustomException passes through unchanged, and database
 * and other exceptions are logged and rethrown as ProgramException built from the message.
 */
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace ZalvoLio.PubBusiness.Configuration
{
    /// <summary>
    /// 系统配置
    /// </summary>
    public sealed class ConfigManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns every row and column of CRM_SystemMenu as the first table of the result;
        /// SystemConfigManager.Menu reads the ID, NewName and DefaultName columns from it.
        /// </summary>
        public DataTable SelectSystemMenuList()
        {
            try
            {
                string sql = @"select * from CRM_SystemMenu";
                using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown as they are, so callers keep the original type.
                // This catch must stay ahead of the general Exception catch, which would otherwise
                // wrap them.
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                // Database failures are logged with the data-access text plus the full exception,
                // then replaced by a new ProgramException built from the message alone.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                // Any other failure takes the same path but is logged with the unknown-error text.
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 程序设置
        /// </summary>
        /// <param name="keys">一组config参数</param>
        /// <returns>系统参数对象集合</returns>
        public ConcurrentDictionary<string, ConfigItemInfo> SelectConfigItemCollections(string[] keys)
        {
            // A null or empty key array skips the database and returns this empty dictionary.
            var result = new ConcurrentDictionary<string, ConfigItemInfo>();
            if (keys != null && keys.Length > 0)
            {
                List<string> lstKeys = new List<string>();
                for (int i = 0; i < keys.Length; i++)
                {
                    // Builds one placeholder per key; for keys {"A","B"} the clause becomes
                    // in(@Parameter0,@Parameter1).
                    lstKeys.Add(string.Format("@Parameter{0}", i));
                }
                string sql = @"select [ID],[Parameter],[Title],[Value],[Description] from [CRM_SystemParameter] where [Parameter] in(" + string.Join(",", lstKeys) + ")";

                try
                {
                    using (DbCommand cmd = this.DbInstance.GetSqlStringCommand(sql))
                    {
                        // Binding uses the same index i as the placeholder list, so key i fills
                        // @Parameter{i}; each key passes through ReplaceSqlInjectChar before it is
                        // bound.
                        for (int i = 0; i < keys.Length; i++)
                            DbInstance.AddInParameter(cmd, string.Format("Parameter{0}", i), DbType.String,
                                keys[i].ReplaceSqlInjectChar());
                        var dataRows = DbInstance.ExecuteDataSet(cmd).Tables[0];

                        if (dataRows.Rows.Count > 0)
                        {
                            foreach (DataRow o in dataRows.Rows)
                            {
                                var info = new ConfigItemInfo(o);
                                // When several rows share a parameter name, the first row read is
                                // kept and later ones are dropped.
                                if (!result.ContainsKey(info.ParameterName))
                                    result.TryAdd(info.ParameterName, info);
                            }
                        }
                    }
                }
                catch (CrmCustomException)
                {
                    throw;
                }
                catch (System.Data.Common.DbException ex)
                {
                    Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                    throw new ProgramException(ex.Message);
                }
                catch (System.Exception ex)
                {
                    Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                    throw new ProgramException(ex.Message);
                }
            }
            return result;
        }

        /// <summary>
        /// 根据Parameter字段查询系统配置
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public string SelectParameter(string parameter)
        {
            try
            {
                // Looks up the value of one parameter by exact name.
                var sql = @"select value from CRM_SystemParameter where parameter=@parameter";
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@parameter", DbType.String, parameter);
                    var ds = DbInstance.ExecuteDataSet(cmd);
                    // Returns the first column of the first matching row, or an empty string when
                    // nothing matches; a NULL value also becomes an empty string through
                    // DBNull.ToString.
                    if (ds.Tables[0].Rows.Count > 0)
                        return ds.Tables[0].Rows[0][0].ToString();
                    else
                        return "";
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新配置到数据库
        /// </summary>
        /// <param name="lst"></param>
        public void UpdateToDatabase(List<ConfigItemInfo> lst)
        {
            try
            {
                // A null or empty list writes nothing.
                if (lst == null || lst.Count == 0) return;

                //判断哪些配置保存,哪些配置入库
                var sql = @"
                        SELECT
                            Parameter
                        FROM
                            CRM_SystemParameter
                        WHERE Parameter IN(" + string.Join(",", lst.Select((o, index) => { return "@Parameter" + index; }).ToList()) + ")";
                // Holds the names that already exist, which decides insert versus update for each
                // item.
                DataTable dt_new;
                using (var selectCmd = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < lst.Count; i++)
                        DbInstance.AddInParameter(selectCmd, string.Format("Parameter{0}", i), DbType.String, lst[i].ParameterName ?? string.Empty);
                    dt_new = DbInstance.ExecuteDataSet(selectCmd).Tables[0];
                }
                StringBuilder sb = new StringBuilder(512);
                // Each item adds one statement carrying its own index. If item 0 exists and item 1
                // does not, the batch is an UPDATE using @Value0 and @Parameter0 followed by an
                // INSERT using @Parameter1 and @Value1. New rows get an empty Title and
                // Description.
                for (int i = 0; i < lst.Count; i++)
                {
                    //未找到,则插入
                    if (dt_new.Select("Parameter='" + lst[i].ParameterName + "'").Length == 0)
                        sb.AppendFormat("INSERT INTO CRM_SystemParameter (Parameter, Title, Value, Description) VALUES(@Parameter{0},'',@Value{0},'');", i);
                    else
                        sb.AppendFormat("update [CRM_SystemParameter] set [Value]=@Value{0} where [Parameter]=@Parameter{0};\r\n", i);
                }
                if (sb.Length == 0) return;
                // All inserts and updates go to the server together as one batch command.
                using (var cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // Parameter indices must match the indices used while building the batch
                        // text above. The Parameter string passes through
                        // ReplaceSqlInjectChar here, but the existence query above bound the raw
                        // names.
                        DbInstance.AddInParameter(cmd, string.Format("Parameter{0}", i), DbType.String, lst[i].ParameterName.ReplaceSqlInjectChar());
                        // Value is bound as given, under the same index as its parameter name.
                        DbInstance.AddInParameter(cmd, string.Format("Value{0}", i), DbType.String, lst[i].Value);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新配置到数据库
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        public void UpdateToDatabase(string parameter, string value)
        {
            try
            {
                DataTable dt_old;
                // A null or empty parameter name returns without touching the database.
                if (string.IsNullOrEmpty(parameter)) return;

                //判断哪些配置保存,哪些配置入库
                var sql = @"
                        SELECT
                            Parameter
                        FROM
                            CRM_SystemParameter
                        WHERE Parameter =@Parameter";
                // This first query only decides whether a row for the name exists.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Parameter", DbType.String, parameter);
                    dt_old = DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
                //未找到,则插入
                if (dt_old.Rows.Count == 0)
                    sql = "INSERT INTO CRM_SystemParameter (Parameter, Title, Value, Description) VALUES(@parameter,'',@value,'')";
                else
                    sql = "update [CRM_SystemParameter] set [Value]=@value where [Parameter]=@parameter";
                //插入或更新             
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Both statements use the same @parameter and @value names, so one binding
                    // block serves either branch; an insert leaves Title and Description empty.
                    DbInstance.AddInParameter(cmd, "@parameter", DbType.String, parameter);
                    DbInstance.AddInParameter(cmd, "@value", DbType.String, value);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
