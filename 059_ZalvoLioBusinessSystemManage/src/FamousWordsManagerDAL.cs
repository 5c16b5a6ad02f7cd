/*
 * SQL Server access for the CRM_DayMotto table: a random pick, a paged keyword search with a total
 * count, lookup by ID, insert, update and bulk delete. Every method builds a text command on the
 * inherited DbInstance, runs it, and returns raw ADO.NET results or an affected-row count for the
 * caller to map. All methods share one error pattern: a CrmCustomException is rethrown untouched,
 * while database and other exceptions are logged with a category text and replaced by a
 * ProgramException holding the original message. Callers validate input first; DeleteFamousWords,
 * for example, relies on a non-empty id list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// The class has no fields of its own and uses only the inherited DbInstance and Logger, so
    /// creating a fresh instance for each call works.
    /// </summary>
    public class FamousWordsManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 随机选取一条名言
        /// </summary>
        public DataRow SelectRandomFamousWords()
        {
            try
            {
                // ORDER BY newid() gives every row a new random key on each run, so TOP 1 picks a
                // random motto; the whole table is sorted each time.
                var cmd = DbInstance.GetSqlStringCommand("Select Top 1 * From CRM_DayMotto Order By newid()");
                using (cmd)
                {
                    var data = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // An empty table yields null instead of an exception, so callers must handle
                    // null.
                    return data.Rows.Count > 0 ? data.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                // The bare throw keeps the original stack trace, and this catch comes first so
                // custom exceptions are not logged and wrapped by the handlers below.
                throw;
            }
            catch (DbException ex)
            {
                // DbException is caught before Exception so that database failures are logged
                // under the data-access text; the methods below repeat this pattern.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 根据传入数据获取名言列表
        /// </summary>
        /// <param name="keywords">关键字</param>
        /// <param name="pageIndex">页码</param>
        /// <param name="pageSize">页大小</param>
        public DataSet SelectFamousWordsList(string keywords, int pageIndex, int pageSize)
        {
            // The always-true 1=1 keeps the WHERE clause, and the AND that follows it, valid when
            // no keyword is given.
            var filter = string.IsNullOrEmpty(keywords) ? "1=1" : "Content LIKE @keywords";
            // Paging excludes the IDs of all earlier pages. For pageIndex 3 and pageSize 10, the
            // subquery takes the top 20 IDs and the outer query returns the next 10, which are
            // rows 21 to 30 by descending ID. For pageIndex 1 the subquery is TOP 0 and excludes
            // nothing. The second statement produces the count in Tables[1]. A pageIndex below 1
            // makes the inner TOP negative, which SQL Server rejects.
            var strSql = string.Format("SELECT TOP {0} * FROM CRM_DayMotto WHERE {2} AND ID NOT IN(SELECT TOP {1} ID FROM CRM_DayMotto WHERE {2} ORDER BY ID DESC)ORDER BY ID DESC;select count(ID) FROM CRM_DayMotto WHERE {2}"
                , pageSize, pageSize * (pageIndex - 1), filter);

            try
            {
                var cmd = DbInstance.GetSqlStringCommand(strSql);
                using (cmd)
                {
                    if (!string.IsNullOrEmpty(keywords))
                    {
                        // The wildcards are added to the parameter value, not the SQL text, so the
                        // keyword matches anywhere in Content while staying a parameter.
                        DbInstance.AddInParameter(cmd, "@keywords", DbType.String, "%" + keywords + "%");
                    }
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定ID的名言信息
        /// </summary>
        /// <param name="id">名言编号</param>
        public DataTable SelectFamousWordsInfo(int id)
        {
            string strSql = "SELECT * FROM [CRM_DayMotto] where ID=@id";
            try
            {
                var cmd = DbInstance.GetSqlStringCommand(strSql);

                using (cmd)
                {
                    DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);

                    // The table is returned even when it is empty; the manager turns zero rows
                    // into a not-found error.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 添加名言
        /// </summary>
        public int InsertFamousWords(FamousWordsInfo famous)
        {
            // Only Content comes from the caller; Tick is always written as 15.
            string sql = "insert into CRM_DayMotto ([Content],[Tick]) values (@content,15)";
            try
            {
                var cmd = DbInstance.GetSqlStringCommand(sql);

                using (cmd)
                {
                    DbInstance.AddInParameter(cmd, "@content", DbType.String, famous.Content);

                    // Returns the affected-row count, 1 for this single-row insert; the manager
                    // does not use it.
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更改名言
        /// </summary>
        public int UpdateFamousWords(FamousWordsInfo famous)
        {
            try
            {
                string strSql = "update CRM_DayMotto set Content=@content where Id=@id";
                var cmd = DbInstance.GetSqlStringCommand(strSql);
                using (cmd)
                {
                    DbInstance.AddInParameter(cmd, "@content", DbType.String, famous.Content);
                    // famous.ID is read through .Value, so a null ID throws
                    // InvalidOperationException here, which the general catch logs and wraps as a
                    // ProgramException.
                    DbInstance.AddInParameter(cmd, "@id", DbType.String, famous.ID.Value);
                    // Returns 0 when no row has that ID; the manager does not check the result.
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除名言
        /// </summary>
        public int DeleteFamousWords(List<int> ids)
        {
            try
            {
                // The int ids are joined into a literal list, so [3, 7] gives in(3,7). An empty
                // list would give in(), which is not valid SQL, so callers must pass at least one
                // id.
                string strSql = "Delete from CRM_DayMotto where id in(" + string.Join(",", ids) + ")";
                var cmd = DbInstance.GetSqlStringCommand(strSql);
                using (cmd)
                {
                    // Returns the number of rows actually deleted, which can be less than
                    // ids.Count when some ids do not exist.
                    return DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex.ToString()));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
