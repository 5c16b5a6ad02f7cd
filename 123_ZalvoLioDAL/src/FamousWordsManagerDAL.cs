/*
 * Reads and writes rows of the CRM_DayMotto table through DbInstance. It can fetch one random row,
 * a keyword-filtered page with a total count, or one row by ID, and it can insert, update or
 * bulk-delete rows. Each method builds its own command inside a using block, so the command is
 * disposed whether the call succeeds or throws. The methods share no state beyond DbInstance and
 * Logger, and no call order is required. All of them handle errors the same way:
 * CrmCustomException passes up unchanged, while database and other exceptions are logged and
 * rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using System.Data.Common;
using ZalvoLio.Model;
using System.Data;

namespace ZalvoLio.DAL
{
    public class FamousWordsManagerDAL : CrmDalBase
    {
        #region 随机名言加载
        /// <summary>
        /// Ordering by newid() gives every row a fresh GUID sort key on each query, so TOP 1 picks
        /// an arbitrary row each time rather than a fixed one.
        /// </summary>
        public DataRow SelectRandomFamousWords()
        {
            try
            {
                string strSql = "Select Top 1 * From CRM_DayMotto Order By newid()";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DataTable ret = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Callers must check for null, which comes back when the table is empty.
                    return (ret.Rows.Count > 0) ? ret.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                // This handler must stay ahead of the general Exception handler below, or custom
                // exceptions would be logged and wrapped like any other failure.
                throw;
            }
            catch (DbException dbe)
            {
                // The log gets the full exception text, stack trace included, but the
                // ProgramException that is rethrown carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 分页查询名言列表
        /// <summary>
        /// 分页查询名言列表
        /// </summary>
        /// <param name="keywords">查询关键字</param>
        /// <returns>记录集</returns>
        public DataSet SelectFamousWordsList(string keywords, int pageIndex, int pageSize)
        {
            // Two result sets come back: Tables[0] is the page, newest ID first, and Tables[1]
            // holds the count of all matching rows. For example, pageIndex 3 and pageSize 10 skip the 20
            // highest IDs and take the next 10. pageIndex is 1-based.
            string filter = string.IsNullOrEmpty(keywords) ? "1=1" : "Content LIKE @keywords";
            // Placeholder {2} appears three times, so the same filter limits the page, the
            // excluded prefix and the count. With pageIndex 1 the subquery becomes TOP 0, so
            // nothing is skipped.
            string strSql = string.Format("SELECT TOP {0} * FROM CRM_DayMotto WHERE {2} AND ID NOT IN(SELECT TOP {1} ID FROM CRM_DayMotto WHERE {2} ORDER BY ID DESC)ORDER BY ID DESC;select count(ID) FROM CRM_DayMotto WHERE {2}"
                , pageSize, pageSize * (pageIndex - 1), filter);
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The parameter is added only when the chosen filter actually references
                    // @keywords. This test must stay in step with the choice of filter above, or
                    // the command would reference an undefined parameter or carry an unused one.
                    if (!string.IsNullOrEmpty(keywords))
                    {
                        // Wrapping the keyword in % on both sides matches it anywhere in Content:
                        // "life" becomes "%life%".
                        DbInstance.AddInParameter(dbCommand, "@keywords", DbType.String, "%" + keywords + "%");
                    }
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 查询名言详细记录

        /// <summary>
        /// 根据ID查询名言详细记录
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>记录集</returns>
        public DataTable SelectFamousWordsInfo(int id)
        {
            string strSql = @"SELECT * FROM [CRM_DayMotto] where ID=@id";
            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.Int32, id);
                    // An unknown id yields an empty table rather than null, unlike
                    // SelectRandomFamousWords.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

        #region 添加名言
        public int InsertFamousWords(FamousWordsInfo famous)
        {         
            // Only Content comes from the caller; Tick is written as the constant 15 for every new
            // row.
            string strSql = @"insert into CRM_DayMotto ([Content],[Tick]) values (@content,15)";          
            try
            {

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@content", DbType.String, famous.Content);
                    // Returns the affected-row count, which is 1 when the insert succeeds.
                    return DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #region 修改名言
        public int UpdateFamousWords(FamousWordsInfo famous)
        {
            try
            {
                string strSql = @"update CRM_DayMotto set Content=@content where Id=@id";               

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@content", DbType.String, famous.Content);
                    // ID is read through .Value, so a null ID throws before the query runs, and
                    // that exception surfaces as ProgramException through the general handler.
                    DbInstance.AddInParameter(dbCommand, "@id", DbType.String, famous.ID.Value);
                    // Returns 0 when no row has the given ID.
                    return DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
        #region 删除名言
        public int DeleteFamousWords(List<int> ids)
        {
            try
            {
                // The ids are joined with commas, so [3, 7] becomes "in(3,7)". An empty list
                // produces "in()", which the database rejects, and that error comes back as
                // ProgramException.
                string strSql = "Delete from CRM_DayMotto where id in(" + string.Join(",",ids)+")";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The returned count can be lower than ids.Count when some IDs do not exist.
                    return DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbe)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbe));
                throw new ProgramException(dbe.Message);
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion

    }
}
