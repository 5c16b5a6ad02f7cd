/*
 * Data layer that builds SQL text from a DynamicEnumDatabaseInfo descriptor (table, ID, name, sort
 * and extra field names, an optional filter, ordering and relation-cleanup statements) and runs it
 * through DbInstance. Table and field names are written into the text, while most IDs, names, sort
 * values and extra field values are bound as parameters whose type follows IDFieldDataType. Each
 * public method handles failures the same way: CrmCustomException passes through, and database and
 * other exceptions are logged with a localised message and rethrown as ProgramException. Deletion
 * is the only operation that opens its own connection and transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.BaseClass;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.Common.GenericsEnumManager
{
    /// <summary>
    /// 枚举管理器数据层
    /// </summary>
    public class EnumManagerGenericsDAL<T> : CrmDalBase
    {
        /// <summary>
        /// 获取枚举的列表
        /// </summary>
        /// <returns></returns>
        public DataTable SelectList(DynamicEnumDatabaseInfo dbInfo)
        {
            // AnnexQueryFilter is inserted verbatim after where, and OrderByString is appended
            // as-is, so it must contain its own order by keywords; either one may be empty.
            string sql = string.Format("select {0} from [{1}] {2} {3}", GetSqlFieldList(dbInfo), dbInfo.TableName
                    , string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "where " + dbInfo.AnnexQueryFilter
                    , string.IsNullOrEmpty(dbInfo.OrderByString) ? "" : dbInfo.OrderByString);

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过Id获取枚举项
        /// </summary>
        /// <param name="enumId">枚举项Id</param>
        /// <returns></returns>
        public DataTable SelectItemById(DynamicEnumDatabaseInfo dbInfo, string enumId)
        {
            // The filter is joined with and, so an ID lookup stays inside the same subset that
            // SelectList returns.
            string sql = string.Format("select {0} from [{1}] where [{2}]=@ID {3}", GetSqlFieldList(dbInfo)
                , dbInfo.TableName, dbInfo.IDField, string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "and " + dbInfo.AnnexQueryFilter);

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // Auto-increment IDs are bound as Int32; a non-numeric ID makes
                    // Convert.ToInt32 throw FormatException, which the last catch logs and wraps
                    // as a ProgramException.
                    if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                    {
                        DbInstance.AddInParameter(cmd, "ID", DbType.Int32, Convert.ToInt32(enumId));
                    } else {
                        DbInstance.AddInParameter(cmd, "ID", DbType.String, enumId);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 通过名称获取枚举项
        /// </summary>
        /// <param name="enumname">枚举项名称</param>
        /// <returns></returns>
        public DataTable SelectItemByName(DynamicEnumDatabaseInfo dbInfo, string enumname)
        {
            // Exact match on the name column within the same filter; the business layer treats any
            // returned row as a duplicate.
            string sql = string.Format("select {0} from [{1}] where [{2}]=@Name {3}", GetSqlFieldList(dbInfo), dbInfo.TableName, dbInfo.NameField, string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "and " + dbInfo.AnnexQueryFilter);

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Name", DbType.String, enumname);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Matches the new name while skipping rows whose name equals the old one, so an item that
        /// keeps its own name finds no conflict; rows are excluded by name, not by ID.
        /// </summary>
        public DataTable SelectItemByNameAndExcludeSelf(DynamicEnumDatabaseInfo dbInfo, string enumname, string oldname)
        {
            string sql = string.Format("select {0} from [{1}] where [{2}]=@Name and [{2}]<>@OldName {3}", GetSqlFieldList(dbInfo), dbInfo.TableName, dbInfo.NameField, string.IsNullOrEmpty(dbInfo.AnnexQueryFilter) ? "" : "and " + dbInfo.AnnexQueryFilter);

            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Name", DbType.String, enumname);
                    DbInstance.AddInParameter(cmd, "OldName", DbType.String, oldname);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除枚举项
        /// </summary>
        public void DeleteItemById(DynamicEnumDatabaseInfo dbInfo, List<string> enumIds)
        {
            // Builds one placeholder per ID: three IDs give "@ID0,@ID1,@ID2", and an empty list
            // gives nothing, which is why the caller checks Count first.
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < enumIds.Count; i++)
            {
                sb.Append("@ID");
                sb.Append(i);

                if (i < enumIds.Count - 1) sb.Append(",");
            }

            string sql = string.Format("delete from {0} where [{1}] in ({2})", dbInfo.TableName, dbInfo.IDField, sb.ToString());

            try
            {
                // A dedicated connection and transaction make the row delete and every relation
                // cleanup statement commit or roll back together.
                using (var conn = DbInstance.CreateConnection())
                {
                    conn.Open();
                    var tran = conn.BeginTransaction();
                    try
                    {
                        //delete the entity
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                        {
                            for (int i = 0; i < enumIds.Count; i++)
                            {
                                if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                                {
                                    DbInstance.AddInParameter(cmd, "ID" + i, DbType.Int32, Convert.ToInt32(enumIds[i]));
                                } else {
                                    DbInstance.AddInParameter(cmd, "ID" + i, DbType.String, enumIds[i]);
                                }
                            }
                            // Runs on the transaction, so the delete stays uncommitted until all
                            // relation statements succeed.
                            DbInstance.ExecuteNonQuery(cmd, tran);
                        }

                        //remove relation
                        if (dbInfo.RemoveRelationAction != null && dbInfo.RemoveRelationAction.Count > 0)
                        {
                            // Each action is a format string whose {0} receives one ID, and it
                            // runs once per action per ID: two actions and three IDs give six
                            // statements.
                            foreach (var act in dbInfo.RemoveRelationAction)
                            { 
                                foreach (var id in enumIds)
                                {
                                    // The ID is spliced into the SQL text rather than bound, so
                                    // auto-increment IDs are passed through Int32 and string IDs
                                    // go through ReplaceSqlInjectChar first.
                                    var safeId = dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID
                                        ? Convert.ToInt32(id).ToString() : id.ReplaceSqlInjectChar();
                                    var relationSql = string.Format(act, safeId);
                                    DbInstance.ExecuteNonQuery(DbInstance.GetSqlStringCommand(relationSql), tran);
                                }
                            }
                        }

                        tran.Commit();
                    }
                    catch (DbException ex)
                    {
                        // Any failure inside the transaction rolls back the delete and any
                        // relation statements already run, then logs and rethrows.
                        tran.Rollback();
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                        throw new ProgramException(ex.Message);
                    }
                    catch (System.Exception ex)
                    {
                        tran.Rollback();
                        Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                        throw new ProgramException(ex.Message);
                    }
                    finally
                    {
                        // The connection is closed whether the transaction committed or rolled
                        // back.
                        conn.Close();
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 修改枚举项
        /// </summary>
        /// <param name="o"></param>
        public void Update(DynamicEnumDatabaseInfo dbInfo, EnumItemInfo<T> o)
        {
            StringBuilder sqlkey = new StringBuilder(20);

            if (o.Params != null)
            {
                // Params supplies the extra SET columns: {Color: red, Code: x} gives
                // ",[Color]=@P0,[Code]=@P1" once the trailing comma is cut.
                sqlkey.Append(",");
                int paramIndex = 0;
                foreach (var item in o.Params)
                {
                    sqlkey.Append(GetSqlFieldName(item.Key));
                    sqlkey.Append("=@P");
                    sqlkey.Append(paramIndex++);
                    sqlkey.Append(",");
                }

                // Always true because a comma was appended first; with an empty Params, the only
                // character removed is that leading comma, so no extra columns are added.
                if (sqlkey.Length > 0)
                {
                    sqlkey.Remove(sqlkey.Length - 1, 1);
                }
            }

            // Only the name and the extra fields are written; the row is found by its ID column.
            string sql = string.Format("update [{0}] set [{1}]=@Name{2} where [{3}]=@ID", dbInfo.TableName, dbInfo.NameField, sqlkey.ToString(), dbInfo.IDField);
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                    {
                        DbInstance.AddInParameter(cmd, "ID", DbType.Int32, Convert.ToInt32(o.ID));
                    }
                    else
                    {
                        DbInstance.AddInParameter(cmd, "ID", DbType.String, o.ID);
                    }

                    DbInstance.AddInParameter(cmd, "Name", DbType.String, o.Name);
                    if (o.Params != null)
                    {
                        int paramIndex = 0;
                        // Numbering restarts at zero and follows the same enumeration of Params as
                        // the SET clause, so @P0 binds the first key's value; all extra values are
                        // bound as strings.
                        foreach (var item in o.Params)
                        {
                            DbInstance.AddInParameter(cmd, "P" + paramIndex++, DbType.String, item.Value);
                        }
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 增加枚举项
        /// </summary>
        /// <param name="o"></param>
        public void Insert(DynamicEnumDatabaseInfo dbInfo, EnumItemInfo<T> o)
        {

            StringBuilder sqlkey = new StringBuilder(20);
            StringBuilder sqlvalue = new StringBuilder(20);

            if (o.Params != null)
            {
                // Column and value lists are built in step: {Color: red} gives ",[Color]" and
                // ",@P0".
                sqlkey.Append(",");
                sqlvalue.Append(",");
                int paramIndex = 0;
                foreach (var item in o.Params)
                {
                    sqlkey.Append(GetSqlFieldName(item.Key));
                    sqlkey.Append(",");
                    sqlvalue.Append("@P");
                    sqlvalue.Append(paramIndex++);
                    sqlvalue.Append(",");
                }

                // As in Update, an empty Params leaves only the leading commas, and removing one
                // character from each empties both lists.
                if (sqlkey.Length > 0)
                {
                    sqlkey.Remove(sqlkey.Length - 1, 1);
                    sqlvalue.Remove(sqlvalue.Length - 1, 1);
                }
            }
 

            // The ID column is not written by this statement.
            string sql = string.Format("insert into [{0}] ([{1}]{2}) values(@Name{3});", dbInfo.TableName
                , dbInfo.NameField, sqlkey.ToString(), sqlvalue.ToString());
            // For string IDs, TypeIDSql is appended after the insert's semicolon, so it runs in
            // the same command.
            if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.StringTypeID && !string.IsNullOrWhiteSpace(dbInfo.TypeIDSql))
            {
                sql += dbInfo.TypeIDSql;
            }
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Name", DbType.String, o.Name);
                    if (o.Params != null)
                    {
                        int paramIndex = 0;
                        foreach (var item in o.Params)
                        {
                            DbInstance.AddInParameter(cmd, "P" + paramIndex++, DbType.String, item.Value);
                        }
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新排序数据
        /// </summary>
        /// <param name="sortdata">ID,Value|ID,Value</param>
        public void UpdateSortData(DynamicEnumDatabaseInfo dbInfo, string sortdata)
        {
            // The whole string is filtered before it is split into "ID,Value" pairs separated by
            // |.
            sortdata = sortdata.ReplaceSqlInjectChar();
            //解析sortdata
            string[] items = sortdata.Split('|');
            try
            {
                string[] arr;
                List<string[]> pairs = new List<string[]>();

                StringBuilder sql = new StringBuilder(512);
                foreach (string item in items)
                {
                    arr = item.Split(',');
                    // The index is taken from pairs.Count before the pair is added, so statement i
                    // uses @Sort{i} and @ID{i}: "5,1|7,2" gives two updates, setting sort 1 on ID
                    // 5 and sort 2 on ID 7.
                    sql.AppendFormat("update [{0}] set [{1}]=@Sort{2} where [{3}]=@ID{2};", dbInfo.TableName, dbInfo.OrderIndexField, pairs.Count, dbInfo.IDField);
                    pairs.Add(arr);
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql.ToString()))
                {
                    for (int i = 0; i < pairs.Count; i++)
                    {
                        // A pair without a value, including an empty sortdata that splits into one
                        // empty item, throws IndexOutOfRangeException, and a non-numeric value
                        // throws FormatException; both are logged and rethrown as
                        // ProgramException.
                        DbInstance.AddInParameter(cmd, "Sort" + i, DbType.Int32, Convert.ToInt32(pairs[i][1]));
                        if (dbInfo.IDFieldDataType == DynamicEnumIDFieldDataType.AutoIncreaseID)
                        {
                            DbInstance.AddInParameter(cmd, "ID" + i, DbType.Int32, Convert.ToInt32(pairs[i][0]));
                        }
                        else
                        {
                            DbInstance.AddInParameter(cmd, "ID" + i, DbType.String, pairs[i][0]);
                        }
                    }
                    // All updates run as one batch in a single command, without an explicit
                    // transaction.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #region internal method

        private string GetSqlFieldList(DynamicEnumDatabaseInfo dbInfo)
        {
            List<string> fields = new List<string>();
            fields.Add(GetSqlFieldName(dbInfo.IDField));
            fields.Add(GetSqlFieldName(dbInfo.NameField));
            // Field order is ID, then name, then sort index, then any user parameter fields.
            fields.Add(GetSqlFieldName(dbInfo.OrderIndexField));
            if (dbInfo.UserParamFieldNames != null)
            {
                foreach (string f in dbInfo.UserParamFieldNames)
                {
                    fields.Add(GetSqlFieldName(f));
                }
            }

            //去除重复
            fields = fields.Distinct().ToList();

            // Distinct runs after bracketing, so "Name" and "[Name]" collapse into one column; the
            // comparison is case-sensitive.
            return string.Join(",", fields);
        }

        private string GetSqlFieldName(string fieldName)
        {
            string name = fieldName;
            // One outer pair of brackets is stripped so that "[Col]" is not wrapped twice; a null
            // name throws here.
            if (name.Length >= 2 && name.StartsWith("[") && name.EndsWith("]"))
            {
                name = name.Substring(1, name.Length - 2);
            }

            // Any remaining ] is doubled so it stays inside the identifier: "a]b" becomes
            // "[a]]b]".
            return "[" + name.Replace("]", "]]") + "]";
        }
        #endregion


        #region 公共组
        /// <summary>
        /// 获取公共组
        /// </summary>
        public DataTable SelectPersonalGroupList(CommonPersonalGroupType? gType, string CurrentTypeID)
        {
            try
            {
                string sql = string.Empty;
                // With a group type, the left join keeps groups whose joined type matches or is
                // null or empty; without one, every group of the owner is returned.
                if (gType != null)
                    sql = string.Format("select a.ID, ownerTypeId,GroupName,b.GroupType,ReceiverTypeID from CRM_MsgReceiverGroup  a left join CRM_MsgReceiverGroupCoType b on a.Id =b.groupID WHERE (b.GroupType = '{0}' or isnull(b.GroupType,'') ='') AND a.OwnerTypeID = @OwnerTypeID", CommonPersonalGroupTypeDBMap.ToDBString(gType.Value));
                else
                    sql = "select a.ID, ownerTypeId,GroupName,b.GroupType,ReceiverTypeID from CRM_MsgReceiverGroup  a left join CRM_MsgReceiverGroupCoType b on a.Id =b.groupID WHERE a.OwnerTypeID = @OwnerTypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The owner type ID is bound as a parameter, while the group type string was
                    // placed into the SQL text above.
                    DbInstance.AddInParameter(cmd, "@OwnerTypeID", DbType.String, CurrentTypeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (System.Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
