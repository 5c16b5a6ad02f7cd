/*
 * Reads and writes rows of the CRM_SystemParameter table, keyed by its Parameter column. Lookups
 * return either a dictionary of ConfigItemInfo objects, each built from one row, or the plain
 * Value string of a single parameter. Both UpdateToDatabase overloads first query which of the
 * given parameter names already exist. They then insert the missing names with an empty Title and
 * Description, and update Value for the names already present. Inside their try blocks, the
 * methods rethrow CrmCustomException unchanged, and log any other failure before rethrowing it as
 * a ProgramException that carries only the original message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Linq;
using ZalvoLio.Frame.Config;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
namespace ZalvoLio.DAL
{
    /// <summary>
    /// 数据管理类
    /// </summary>
    public sealed class ConfigManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns a dictionary keyed by ParameterName, with one entry per distinct matching row. A
        /// null or empty keys array skips the database entirely and returns an empty dictionary.
        /// Keys that match no row are simply absent from the result.
        /// </summary>
        public ConcurrentDictionary<string, ConfigItemInfo> SelectConfigItemCollections(string[] keys)
        {
            ConcurrentDictionary<string, ConfigItemInfo> dic = new ConcurrentDictionary<string, ConfigItemInfo>();
            if (keys != null && keys.Length > 0)
            {
                // Builds one numbered placeholder per key so that every value is sent as a bound
                // parameter; for keys {"a","b"} the loop produces "@key0,@key1," before the
                // trailing comma is trimmed.
                StringBuilder sb = new StringBuilder(51);
                for (int i = 0; i < keys.Length; i++)
                {
                    sb.Append("@key");
                    sb.Append(i);
                    sb.Append(",");
                }

                // This test always holds here because keys has at least one element, so exactly
                // one trailing comma is removed, leaving "@key0,@key1".
                if (sb.Length > 0)
                {
                    sb.Remove(sb.Length - 1, 1);
                }

                string sql = "select [ID],[Parameter],[Title],[Value],[Description] from [CRM_SystemParameter] where [Parameter] in(" + sb.ToString() + ")";
                try
                {
                    DataTable dt;
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                    {
                        // Each name must use the same index as its placeholder in the SQL text, so
                        // keys[i] is bound to "@key" + i.
                        for (int i = 0; i < keys.Length; i++)
                        {
                            DbInstance.AddInParameter(cmd, "@key" + i, DbType.String, keys[i]);
                        }
                        // Only the first result table is read; it holds the five selected columns,
                        // which the ConfigItemInfo constructor takes from each row.
                        dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }

                    if (dt.Rows.Count > 0)
                    {
                        foreach (DataRow row in dt.Rows)
                        {
                            ConfigItemInfo info = new ConfigItemInfo(row);
                            // When several rows share a ParameterName, the first one read is kept
                            // and the later ones are ignored.
                            if (!dic.ContainsKey(info.ParameterName))
                            {
                                dic.TryAdd(info.ParameterName, info);
                            }
                        }
                    }
                }
                catch (CrmCustomException)
                {
                    // Exceptions of this custom type pass through unchanged, so the handlers below
                    // do not log or rewrap them.
                    throw;
                }
                catch (DbException e)
                {

                    // A database failure is logged with the data-access text plus the full
                    // exception, then replaced by a ProgramException holding only the message, so
                    // callers never see the DbException itself.
                    Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                    throw new ProgramException(e.Message);
                }
                catch (Exception e)
                {

                    // Any other failure takes the same path but is logged under the unknown-error
                    // text.
                    Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                    throw new ProgramException(e.Message);
                }
            }

            return dic;
        }

        /// <summary>
        /// Returns the Value column of the first row whose parameter matches. A database NULL also
        /// comes back as an empty string, because DBNull.ToString gives one.
        /// </summary>
        public string SelectParameter(string parameter)
        {

            try
            {
                string sql = @"select value from CRM_SystemParameter where parameter=@parameter";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@parameter", DbType.String, parameter);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    if (dt.Rows.Count > 0)
                    {
                        return dt.Rows[0][0].ToString();
                    }
                    // No matching row gives an empty string rather than null.
                    return "";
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
        /// 批量更新到数据库
        /// </summary>
        /// <param name="lst"></param>
        public void UpdateToDatabase(List<ConfigItemInfo> lst)
        {
            // A null or empty list returns without touching the database.
            if (lst == null || lst.Count == 0)
            {
                return;
            }

            #region 判断是否已存在该系统参数

            //构造批量SQL语句
            string checkParam = @"
                        SELECT
                            Parameter
                        FROM
                            CRM_SystemParameter
                        WHERE Parameter IN(" + string.Join(",", lst.Select((o, i) => "@p" + i).ToList()) + ")";
            // The existence check uses one "@p" placeholder per item, for example "@p0,@p1" for
            // two items, and binds each ParameterName in the loop below. Its result lists the
            // names already stored. This query runs outside the try block, so its failures reach
            // the caller without logging or wrapping.
            DataTable dt;
            using (DbCommand checkCmd = DbInstance.GetSqlStringCommand(checkParam))
            {
                for (int i = 0; i < lst.Count; i++)
                {
                    DbInstance.AddInParameter(checkCmd, "@p" + i, DbType.String, lst[i].ParameterName);
                }
                dt = DbInstance.ExecuteDataSet(checkCmd).Tables[0];
            }
            #endregion

            StringBuilder sql = new StringBuilder(512);
            for (int i = 0; i < lst.Count; i++)
            {
                var o = lst[i];
                // DataTable.Select takes a filter expression, so single quotes in the name are
                // doubled to keep it a valid string literal, and a null name is looked up as an
                // empty string. If no row matches, the parameter is new and gets an INSERT;
                // otherwise it gets an UPDATE of Value.
                if (dt.Select("Parameter='" + (o.ParameterName ?? string.Empty).Replace("'", "''") + "'").Length == 0)
                {
                    // Inserted rows get an empty Title and Description. The index i ties @name{i}
                    // and @value{i} to lst[i], matching the binding loop further down.
                    sql.AppendFormat("INSERT INTO CRM_SystemParameter (Parameter, Title, Value, Description) VALUES(@name{0},'',@value{0},'');", i);
                }
                else
                {
                    sql.Append("update [CRM_SystemParameter] set [Value]=@value" + i
                    + " where [Parameter]=@name" + i + ";\r\n");
                }
            }
            if (sql.Length == 0)
            {
                return;
            }
            try
            {
                // All statements run as one batch; for example, two items where the first is new
                // and the second exists give an INSERT using @name0/@value0, followed by an UPDATE
                // using @value1/@name1.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    // Both parameters are bound for every item, whether its statement is an INSERT
                    // or an UPDATE, because each statement refers to both its name and its value.
                    for (int i = 0; i < lst.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@name" + i, DbType.String, lst[i].ParameterName);
                        DbInstance.AddInParameter(cmd, "@value" + i, DbType.String, lst[i].Value);
                    }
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
        /// 更新到数据库
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="value"></param>
        public void UpdateToDatabase(string parameter, string value)
        {
            // A null or empty parameter name returns without any database call; a null value is
            // still passed on.
            if (string.IsNullOrEmpty(parameter))
            {
                return;
            }
            #region 判断是否已存在该系统参数

            string checkParam = @"
                        SELECT
                            Parameter
                        FROM
                            CRM_SystemParameter
                        WHERE Parameter =@parameter";
            DataTable dt;
            using (DbCommand checkCmd = DbInstance.GetSqlStringCommand(checkParam))
            {
                DbInstance.AddInParameter(checkCmd, "@parameter", DbType.String, parameter);
                // This check runs outside the try block, so a failure here reaches the caller
                // without logging or wrapping.
                dt = DbInstance.ExecuteDataSet(checkCmd).Tables[0];
            }
            #endregion

            string sql;
            // No existing row selects an INSERT with an empty Title and Description; otherwise the
            // Value of every row with this parameter is updated.
            if (dt.Rows.Count == 0)
            {
                sql = "INSERT INTO CRM_SystemParameter (Parameter, Title, Value, Description) VALUES(@parameter,'',@value,'')";
            }
            else
            {
                sql = "update [CRM_SystemParameter] set [Value]=@value where [Parameter]=@parameter";
            }
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The same two parameters serve either statement, since both texts use
                    // @parameter and @value.
                    DbInstance.AddInParameter(cmd, "@parameter", DbType.String, parameter);
                    DbInstance.AddInParameter(cmd, "@value", DbType.String, value);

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
    }
}
