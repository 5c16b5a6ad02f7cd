/*
 * Deletes rows from CRM_FullIndexTables by object type and object id, either for one id or for a
 * list of ids sent as one batched command. The type is written through
 * CrmBizObjectTypeDBMap.ToDBString, so stored rows only match if they used the same mapping.
 * CrmCustomException passes through unchanged. Database errors are logged as data-access errors
 * and anything else as unknown errors, and both are rethrown as ProgramException.
 */
#region Using Namespace

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

using ZalvoLio.Model;

#endregion

namespace ZalvoLio.PubBusiness.FullSearch
{
    /// <summary>
    /// CRM_FullIndex 相关操作数据层
    /// </summary>
    public class FullIndexManagerDAL : CrmDalBase
    {
        #region 记录更新

        /// <summary>
        /// 删除一条记录
        /// </summary>
        /// <param name="cobjectId">建立索引的记录内码</param>
        public void Delete(CrmBizObjectType cobjectType, string cobjectId)
        {
            try
            {
                // Both values are bound as parameters, not pasted into the SQL text. An id with no
                // matching row deletes zero rows and raises no error.
                const string sql = @"DELETE FROM CRM_FullIndexTables WHERE CobjectType=@CobjectType and CobjectId=@CobjectId";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(cobjectType));
                    DbInstance.AddInParameter(cmd, "CobjectId", DbType.String, cobjectId);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }// end delete

        /// <summary>
        /// 删除一批记录
        /// </summary>
        /// <param name="cobjectType">对象类别</param>
        /// <param name="cobjectIds">对象的主键集合</param>
        public void Delete(CrmBizObjectType cobjectType, List<string> cobjectIds)
        {
            try
            {
                // An empty list returns before any SQL is built or sent. A null list throws here
                // and reaches the caller as a ProgramException.
                if (cobjectIds.Count == 0) return;

                StringBuilder sbSql = new StringBuilder(512);
                // One DELETE is appended per id, each naming its own indexed parameter. For three
                // ids the text holds @CobjectId0, @CobjectId1 and @CobjectId2, and all of them
                // share the single @CobjectType.
                for (int i = 0; i < cobjectIds.Count; i++)
                {
                    sbSql.AppendFormat("DELETE FROM CRM_FullIndexTables WHERE CobjectType=@CobjectType and CobjectId=@CobjectId{0};\r\n", i);
                }
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                {
                    // CobjectType is added once and reused by every statement in the batch. The id
                    // loop below must use the same index suffixes and the same order as the
                    // SQL-building loop above, or a parameter would be missing.
                    DbInstance.AddInParameter(cmd, "CobjectType", DbType.String, CrmBizObjectTypeDBMap.ToDBString(cobjectType));
                    //参数
                    for (int i = 0; i < cobjectIds.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("CobjectId{0}", i), DbType.String, cobjectIds[i]);
                    }
                    // All statements run in one round trip. The command text and the parameter
                    // count grow with the list: one parameter per id plus one for the type.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }// end delete

        #endregion

    }//End Class
}//End Namespace
