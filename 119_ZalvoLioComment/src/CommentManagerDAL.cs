/*
 * Reads and writes the CRM_Comment table through DbInstance, inherited from CrmDalBase. Insert and
 * Delete build SQL text commands, and SelectList calls the spCRM_SelectCommentList stored
 * procedure with paging. Insert returns the new identity value as a long. SelectList returns the
 * first result table and writes the procedure's TotalCount output into the filter it was given.
 * Each method logs any exception that is not a CrmCustomException and rethrows it as a
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Comment
{
    /// <summary>
    /// 问题批注 的数据访问层：CommentInfo
    /// </summary>
    internal class CommentManagerDAL : ZalvoLio.DAL.CrmDalBase
    {
        #region 增

        /// <summary>
        /// 在数据表中插入一个新行：CommentInfo
        /// </summary>
        /// <param name="o">要插入的实体对象</param>
        /// <returns>新行的ID</returns>
        internal long Insert(CommentInfo o)
        {
            try
            {
                // The statement runs the INSERT and then selects @@IDENTITY in one batch, so
                // ExecuteScalar reads the generated ID. CreatorName and CreatorDuty are not part
                // of the column list.
                string query =
                    @"
                    INSERT INTO [CRM_Comment]
                               ([Content]
                               ,[CoObjectType]
                               ,[CoObjectTypeId]
                               ,[CreatorTypeID]
                               ,[CreateDate])
                         VALUES
                               (@Content
                               ,@CoObjectType
                               ,@CoObjectTypeId
                               ,@CreatorTypeID
                               ,@CreateDate)
           
                    select @@IDENTITY;

                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(cmd, "Content", DbType.String, o.Content);
                    // This line assumes CoObjectType is set; a null value throws
                    // InvalidOperationException here, and Add's validation prevents that.
                    DbInstance.AddInParameter(cmd, "CoObjectType", DbType.Int32, (int)o.CoObjectType.Value);
                    DbInstance.AddInParameter(cmd, "CoObjectTypeId", DbType.String, o.CoObjectTypeId);
                    DbInstance.AddInParameter(cmd, "CreatorTypeID", DbType.String, o.CreatorTypeID);
                    // The stored time comes from the clock when the row is inserted, and
                    // o.CreateDate is ignored.
                    DbInstance.AddInParameter(cmd, "CreateDate", DbType.DateTime, DateTime.Now);

                    object ret = DbInstance.ExecuteScalar(cmd);
                    // @@IDENTITY comes back as a numeric value, which Convert.ToInt64 turns into
                    // the long ID.
                    return Convert.ToInt64(ret);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 删
        internal void Delete(IEnumerable<long> idList)
        {
            try
            {
                // The long IDs are joined into the SQL text, so [3, 7, 9] gives "ID IN(3,7,9)". An
                // empty list would give "IN()", which CommentManager.Remove guards against.
                string query = "DELETE FROM [CRM_Comment] WHERE ID IN(" + string.Join(",", idList) + ")";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }

        internal void Delete(CrmBizObjectType type, IEnumerable<string> typeids)
        {
            try
            {
                string query = null;
                DbCommand cmd = null;

                // A single ID uses a plain equality test with two parameters instead of an IN
                // list.
                if (typeids.Count() == 1)
                {
                    query = "DELETE FROM [CRM_Comment] WHERE CoObjectType=@CoObjectType AND CoObjectTypeId=@CoObjectTypeId;";
                    using (cmd = DbInstance.GetSqlStringCommand(query))
                    {
                        DbInstance.AddInParameter(cmd, "CoObjectType", DbType.Int32, (int)type);
                        DbInstance.AddInParameter(cmd, "CoObjectTypeId", DbType.String, typeids.ElementAt(0));

                        DbInstance.ExecuteNonQuery(cmd);
                    }
                    return;
                }

                // Builds one numbered placeholder per ID, so ["a", "b"] gives
                // "IN(@CoObjectTypeId0,@CoObjectTypeId1)". Duplicate IDs just repeat a value.
                query = "DELETE FROM [CRM_Comment] WHERE CoObjectType=@CoObjectType AND CoObjectTypeId IN(" + string.Join(",", typeids.Select((id, i) => "@CoObjectTypeId" + i)) + ");";
                using (cmd = DbInstance.GetSqlStringCommand(query))
                {
                    DbInstance.AddInParameter(cmd, "CoObjectType", DbType.Int32, (int)type);
                    // Both loops number the IDs in the same order, so placeholder i gets the i-th
                    // ID. Changing either naming scheme alone leaves parameters unbound.
                    int index = 0;
                    foreach (string id in typeids)
                    {
                        DbInstance.AddInParameter(cmd, "CoObjectTypeId" + index, DbType.String, id);
                        index++;
                    }

                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }
        #endregion

        #region 查
        internal DataTable SelectList(CommentQueryFilter filter)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SelectCommentList"))
                {
                    DbInstance.AddInParameter(cmd, "ObjectType", DbType.Int32, (int)filter.ObjectType);
                    DbInstance.AddInParameter(cmd, "ObjectTypeID", DbType.String, filter.ObjectTypeID);

                    DbInstance.AddInParameter(cmd, "PageIndex", DbType.Int32, filter.PageIndex);
                    DbInstance.AddInParameter(cmd, "PageSize", DbType.Int32, filter.PageSize);
                    // TotalCount is an output parameter that the procedure fills. The 0 passed
                    // here is its declared size.
                    DbInstance.AddOutParameter(cmd, "TotalCount", DbType.Int32, 0);

                    // Only the first result set is used as the comment rows.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Output parameter values are available only after execution, so this read
                    // must come after ExecuteDataSet. Storing the value in the filter is how
                    // GetList learns the total.
                    filter.TotalCount = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@TotalCount"));

                    return dt;
                }
            }
            catch (ZalvoLio.Common.Exception.CrmCustomException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                Logger.Write(ex);
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message, null, -1);
            }
        }
        #endregion
    }
}
