/*
 * Stores an output name per interunit typeid in CRM_InterunitMap. SetMapName creates or replaces
 * it, SelectMap reads it back with outName exposed as MapName, and DeleteMap removes it. Each
 * method runs a single SQL batch on DbInstance and handles failures like the label DAL:
 * CrmCustomException passes through, and other errors are logged and rethrown as ProgramException
 * with only the message.
 */
using System;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    public class InterunitMapManageDAL : CrmDalBase
    {
        /// <summary>
        /// 设置部件映射名称
        /// </summary>
        /// <param name="interunit"></param>
        /// <param name="mapName"></param>
        public void SetMapName(string interunit, string mapName)
        {
            try
            {
                // Works as an upsert in one batch: an existing typeid has its outName overwritten,
                // otherwise a row is inserted. Repeated calls therefore replace the name instead
                // of adding rows. If several rows already share the typeid, the UPDATE changes all
                // of them.
                string sql = @"IF EXISTS(SELECT 1 FROM dbo.CRM_InterunitMap WHERE typeid=@typeid)
	                            UPDATE dbo.CRM_InterunitMap SET outName=@MapName WHERE typeid=@typeid
                            ELSE
	                            INSERT INTO dbo.CRM_InterunitMap( typeid, outName ) VALUES(@typeid,@MapName);";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeid", DbType.String, interunit);
                    this.DbInstance.AddInParameter(cmd, "@MapName", DbType.String, mapName);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到部件映射
        /// </summary>
        /// <param name="interunit"></param>
        /// <returns></returns>
        public DataRow SelectMap(string interunit)
        {
            try
            {
                // outName is aliased to MapName, so callers must read the name from the MapName
                // column.
                string sql = "SELECT typeid,outName as MapName FROM dbo.CRM_InterunitMap WHERE typeid=@typeid;";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeid", DbType.String, interunit);

                    var result = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns null when the typeid has no mapping; otherwise the first row, still
                    // attached to its DataTable.
                    return result.Rows.Count > 0 ? result.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除映射
        /// </summary>
        /// <param name="interunit"></param>
        public void DeleteMap(string interunit)
        {
            try
            {
                // Removes every row for the typeid. A typeid with no mapping is a no-op and raises
                // no error.
                string sql = @"DELETE dbo.CRM_InterunitMap WHERE typeid=@typeid;";

                using (var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@typeid", DbType.String, interunit);

                    this.DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (System.Data.Common.DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", global::ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
