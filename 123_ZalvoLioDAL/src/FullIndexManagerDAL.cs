/*
 * Removes rows from CRM_FullIndexTables for a business object type, either for a single object id
 * or for a list of ids sent in one batch. The object type enum is turned into its stored string by
 * CrmBizObjectTypeDBMap.ToDBString before it is bound. Errors are logged and wrapped as
 * ProgramException, while CrmCustomException passes through.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using System.Text;
using System.Data.Common;

namespace ZalvoLio.DAL
{
    public class FullIndexManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Deletes the index rows for one object. A row goes only when both the type string and the
        /// id match.
        /// </summary>
        public void Delete(CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                string strSql = @"DELETE FROM CRM_FullIndexTables WHERE CobjectType=@CobjectType and CobjectId=@CobjectId";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(cobjectType));
                    DbInstance.AddInParameter(dbCommand, "CobjectId", DbType.String, cobjectId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public void Delete(CrmBizObjectType cobjectType, System.Collections.Generic.List<string> cobjectIds)
        {
            try
            {
                // Builds one DELETE per id, each with its own numbered id parameter but all
                // sharing the single @CobjectType. For the ids ["a","b"] the text holds two
                // statements, using @CobjectId0 and @CobjectId1. An empty list leaves the text
                // empty.
                StringBuilder strsql = new StringBuilder(512);
                int index = 0;
                foreach (var item in cobjectIds)
                {
                    strsql.AppendFormat("DELETE FROM CRM_FullIndexTables WHERE CobjectType=@CobjectType and CobjectId=@CobjectId{0};\r\n", index);
                    index++;
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strsql.ToString()))
                {
                    DbInstance.AddInParameter(dbCommand, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(cobjectType));
                    // The index is reset so this second pass numbers the parameters in the same
                    // order as the first. Both loops walk the same list, so CobjectId0 binds to
                    // the first id, CobjectId1 to the second, and so on. A duplicate id yields a
                    // second statement that finds nothing left to delete.
                    index = 0;
                    foreach (var item in cobjectIds)
                    {
                        DbInstance.AddInParameter(dbCommand, "CobjectId" + index, DbType.String, item);
                        index++;
                    }
                    // All the statements run in a single database call.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException sqlEx)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, sqlEx));
                throw new ProgramException(sqlEx.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
