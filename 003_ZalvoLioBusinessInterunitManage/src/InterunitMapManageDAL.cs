/*
 * Stores, reads and deletes one map name per key in the dbo.CRM_InterunitMap table, using the
 * typeid column as the key and outName as the name. Each method builds a parameterized SQL text
 * command through the inherited DbInstance inside a using block, so the command is disposed even
 * when execution fails. Errors are handled the same way everywhere: CrmCustomException passes
 * through unchanged, while DbException and any other exception are written to Logger with a
 * localized prefix and rethrown as ProgramException carrying only the message. The class keeps no
 * state between calls, so the methods can be called in any order.
 */
using System;
using System.Data;
using System.Data.Common;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// 往来单位地图的数据访问类
    /// </summary>
    public class InterunitMapManageDAL : CrmDalBase
    {
        /// <summary>
        /// 设置地图名称
        /// </summary>
        public void SetMapName(string interunit, string mapName)
        {
            #region 核心代码
            try
            {
                // IF EXISTS makes this a single upsert: an existing row for the typeid has its
                // outName overwritten, otherwise a new row is inserted, so repeated calls with the
                // same key leave one row.
                string sqlText =
                        @"IF EXISTS(SELECT 1 FROM dbo.CRM_InterunitMap WHERE typeid=@typeid)
	                            UPDATE dbo.CRM_InterunitMap SET outName=@MapName WHERE typeid=@typeid
                            ELSE
	                            INSERT INTO dbo.CRM_InterunitMap( typeid, outName ) VALUES(@typeid,@MapName);";
                // 用于柔性数据库的命令
                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sqlText))
                {
                    // 初始化对象
                    DbInstance.AddInParameter(dbCmd, "@typeid", DbType.String, interunit);
                    // The map name is bound as a string parameter and lands in the outName column,
                    // not in a column called MapName.
                    DbInstance.AddInParameter(dbCmd, "@MapName", DbType.String, mapName);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbe)
            {
                // DbException is caught before the general Exception because it is the more
                // specific type; the log gets the full exception text, but the thrown
                // ProgramException keeps only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }

        /// <summary>
        /// 获取Map
        /// </summary>
        public DataRow SelectMap(string interunit)
        {
            #region 核心代码
            try
            {
                // outName is aliased to MapName, so callers read the name from the row's "MapName"
                // column.
                string sqlText = @"SELECT typeid,outName as MapName FROM dbo.CRM_InterunitMap WHERE typeid=@typeid;";

                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sqlText))
                {
                    DbInstance.AddInParameter(dbCmd, "@typeid", DbType.String, interunit);
                    // Tables[0] holds the result of the single SELECT in the command text.
                    DataTable dtMap = DbInstance.ExecuteDataSet(dbCmd).Tables[0];
                    // Only the first row is returned, and null means no map exists for this
                    // typeid; callers must check for null before reading columns.
                    return dtMap.Rows.Count > 0 ? dtMap.Rows[0] : null;
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbe)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }
        /// <summary>
        /// 删除
        /// </summary>
        public void DeleteMap(string interunit)
        {
            #region 核心代码
            try
            {
                // Deleting a typeid that has no row affects nothing and raises no error.
                string sqlText = @"DELETE dbo.CRM_InterunitMap WHERE typeid=@typeid;";
                // 用于柔性数据库的命令
                using (DbCommand dbCmd = this.DbInstance.GetSqlStringCommand(sqlText))
                {
                    // 初始化对象
                    DbInstance.AddInParameter(dbCmd, "@typeid", DbType.String, interunit);
                    DbInstance.ExecuteNonQuery(dbCmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            #endregion
        }
    }
}
