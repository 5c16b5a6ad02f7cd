/*
 * Reads and writes per-employee-type settings in CRM_UserConfig and queries object flags through a
 * stored procedure. Settings are keyed by parameter name together with an EmployeeTypeID. Reads
 * return a ConcurrentDictionary of ConfigItemInfo, and writes are upserts that update an existing
 * row or insert a new one. Multi-item operations bind numbered placeholders whose index must match
 * the item's position. CrmCustomException is rethrown as it is; other exceptions are logged and
 * rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using System.Collections.Concurrent;

namespace ZalvoLio.PubBusiness.Configuration
{

    /// <summary>
    /// 用户配置
    /// </summary>
    public class UserConfigManageDAL : CrmDalBase
    {
        /// <summary>
        /// Loads the stored values of the named parameters for one employee type; names with no row
        /// are absent from the result.
        /// </summary>
        public ConcurrentDictionary<string, ConfigItemInfo> GetUserConfig(string[] parameterNames, string EmployeeTypeID)
        {
            try
            {
                List<string> strs = new List<string>();
                for (int i = 0; i < parameterNames.Length; i++)
                {
                    // Placeholder i pairs with parameterNames[i]; for two names the clause is
                    // IN(@ParamName0,@ParamName1).
                    strs.Add(string.Format("@ParamName{0}", i));
                }
                var sql = string.Format(
                    @"SELECT ParamName,EmployeeTypeID,Value,Name,ShowTitle,SortOrder 
                                            FROM [CRM_UserConfig] 
                                            WHERE [ParamName] IN({0}) AND [EmployeeTypeID] = @EmployeeTypeID
                                            ", string.Join(",", strs));

                //参数映射
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < parameterNames.Length; i++)
                        DbInstance.AddInParameter(cmd, string.Format("ParamName{0}", i), DbType.String, parameterNames[i]);

                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, EmployeeTypeID);
                    // Rows are read forward through a data reader, which is closed after the loop.
                    var dr = DbInstance.ExecuteReader(cmd);
                    var result = new ConcurrentDictionary<string, ConfigItemInfo>();
                    while (dr.Read())
                    {
                        // A repeated ParamName keeps the first row. A NULL Value or ShowTitle
                        // becomes an empty string, and Title is taken from the ShowTitle column.
                        result.TryAdd(dr["ParamName"].ToString(), new ConfigItemInfo()
                        {
                            ParameterName = dr["ParamName"].ToString(),
                            Value = dr["Value"] == DBNull.Value ? string.Empty : dr["Value"].ToString(),
                            Title = dr["ShowTitle"] == DBNull.Value ? string.Empty : dr["ShowTitle"].ToString()
                        });
                    }
                    dr.Close();
                    return result;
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
        /// Upserts one setting for the given employee type in a single round trip, because the IF
        /// EXISTS check and the write run inside the same batch.
        /// </summary>
        public void UserConfigUpdate(string employeeTypeID, ConfigItemInfo info)
        {
            try
            {
                var sql = @"
                    IF EXISTS(SELECT 1 FROM CRM_UserConfig WHERE ParamName= @ParamName AND EmployeeTypeId = @EmployeeTypeID)
                        UPDATE CRM_UserConfig SET Value =@Value WHERE ParamName =@ParamName AND EmployeeTypeID = @EmployeeTypeID;
                    ELSE
                        INSERT INTO CRM_UserConfig (ParamName,EmployeeTypeID,Value) VALUES (@ParamName,@EmployeeTypeID,@Value);
                ";
                using (var cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Each of the three names is bound once, even though @ParamName,
                    // @EmployeeTypeID and @Value each appear more than once in the text.
                    DbInstance.AddInParameter(cmd, "ParamName", DbType.String, info.ParameterName);
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddInParameter(cmd, "Value", DbType.String, info.Value);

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
        /// 批量执行
        /// </summary>
        /// <param name="newConfig"></param>
        public void UserConfigUpdate(UserConfigInfo newConfig)
        {
            // Writes every item of newConfig for its UserTypeID inside one named transaction.
            try
            {
                //sql
                StringBuilder sb = new StringBuilder(512);
                // XACT_ABORT must come before BEGIN TRANSACTION, so that a runtime error in any
                // upsert aborts the batch and rolls everything back.
                sb.AppendLine("SET XACT_ABORT ON;");
                sb.AppendLine("BEGIN TRANSACTION #Update_UCFG");
                var configItemList = newConfig.GetConfigItemList();
                for (int i = 0; i < configItemList.Count; i++)
                {
                    // Adds one IF EXISTS/UPDATE/ELSE INSERT block per item, all sharing
                    // @EmployeeTypeID. With two items the batch references @ParamName0/@Value0 and
                    // @ParamName1/@Value1. An empty list leaves only the begin and commit
                    // statements.
                    sb.AppendFormat(@"IF EXISTS(SELECT 1 FROM CRM_UserConfig WHERE ParamName= @ParamName{0} AND EmployeeTypeId = @EmployeeTypeID)
                                        UPDATE CRM_UserConfig SET Value = @Value{0} WHERE ParamName = @ParamName{0} AND EmployeeTypeID = @EmployeeTypeID;
                                    ELSE
                                        INSERT INTO CRM_UserConfig (ParamName,EmployeeTypeID,Value) VALUES (@ParamName{0},@EmployeeTypeID,@Value{0});
                               ", i);
                }
                // @@ERROR reflects only the last statement before this check; XACT_ABORT rolls back
                // the whole transaction when any earlier upsert fails.
                sb.AppendLine(@"
                    IF @@ERROR<>0
	                    ROLLBACK TRANSACTION #Update_UCFG;
                    ELSE 
	                    COMMIT TRANSACTION #Update_UCFG;
                ");
                using (var cmd = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // These indices must match the ones used while building the text.
                    for (int i = 0; i < configItemList.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("ParamName{0}", i), DbType.String, configItemList[i].ParameterName);
                        DbInstance.AddInParameter(cmd, string.Format("Value{0}", i), DbType.String, configItemList[i].Value);
                    }
                    // newConfig.UserTypeID, not the caller's login, decides which employee type is
                    // written.
                    DbInstance.AddInParameter(cmd, "@EmployeeTypeID", DbType.String, newConfig.UserTypeID);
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
        /// 批量获取CoObject
        /// </summary>
        /// <param name="objs"></param>
        /// <param name="flag">Flag System:0, Leader:100, Immediate Instructor:200, Peer: 300, Sales Secretary:400, Site Executor:500</param>
        /// <param name="employee"></param>
        /// <returns></returns>
        public List<Dictionary<int, bool>> SelectCoObjectItems(CrmBizObjectType[] objs, int flag, string employee)
        {
            try
            {
                // Sends one EXEC of spCRM_GetObjectCoObject per object in a single batch. Each
                // returned table becomes a map from its object column to its checked column.
                DataSet dataSet;
                StringBuilder sbSQL = new StringBuilder();
                for (int i = 0; i < objs.Length; i++)
                {
                    // Every call shares @employee and @flag, and call i uses @obj{i}.
                    sbSQL.AppendFormat("EXEC spCRM_GetObjectCoObject @employee,@obj{0},@flag;", i);
                }
                var result = new List<Dictionary<int, bool>>();
                using (var cmd = DbInstance.GetSqlStringCommand(sbSQL.ToString()))
                {
                    DbInstance.AddInParameter(cmd, "employee", DbType.String, employee);
                    DbInstance.AddInParameter(cmd, "flag", DbType.Int32, flag);
                    for (int i = 0; i < objs.Length; i++)
                        DbInstance.AddInParameter(cmd, string.Format("obj{0}", i), DbType.String, objs[i].ToString());

                    dataSet = DbInstance.ExecuteDataSet(cmd);
                }

                int tempType;
                // The order of the result list follows dataSet.Tables; when each call returns one
                // table, entry i belongs to objs[i].
                foreach (DataTable dt in dataSet.Tables)
                {
                    Dictionary<int, bool> temp = new Dictionary<int, bool>();
                    foreach (DataRow dr in dt.Rows)
                    {
                        tempType = Convert.ToInt32(dr["object"]);
                        // A repeated object value keeps the checked flag from the first row.
                        if (!temp.ContainsKey(tempType))
                        {
                            temp.Add(tempType, Convert.ToBoolean(dr["checked"]));
                        }
                    }
                    result.Add(temp);
                }

                return result;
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
    }
}
