/*
 * Stores and reads rows of the CRM_IPInfo table, where each row maps a country and local name to
 * an IP range kept both as text (StartIP, EndIP) and as numbers (StartIPINT, EndIPINT). Each
 * method builds one parameterized SQL command through DbInstance, binds its values and runs it in
 * a single call, with no state shared between calls. Every method handles errors the same way:
 * CrmCustomException passes through untouched, while database and other errors are logged and
 * rethrown as ProgramException carrying only the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.Common;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Frame.BehindTask;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Gets DbInstance and Logger from CrmDalBase; the class holds no fields of its own.
    /// </summary>
    public class IPAddressManagerDAL:CrmDalBase
    {
        /// <summary>
        /// 添加IP库信息
        /// </summary>
        /// <param name="model">IP库对象</param>
        public void Add(IPAddressInfo model)
        {
            // The catch order matters: CrmCustomException is caught first so it reaches the caller
            // unchanged instead of falling into the general Exception clause and being wrapped.
            try
            {

                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into CRM_IPInfo(");
                // The numeric range columns are bound as Decimal below, while the text forms go in
                // as strings; the two are not checked against each other here.
                strSql.Append("Country,Local,StartIP,EndIP,StartIPINT,EndIPINT");
                strSql.Append(") values (");
                strSql.Append("@Country,@Local,@StartIP,@EndIP,@StartIPINT,@EndIPINT");
                strSql.Append(") ");

                // Every value is bound as a parameter rather than joined into the SQL text.
                var instance = DbInstance.GetSqlStringCommand(strSql.ToString());
                DbInstance.AddInParameter(instance, "@Country", DbType.String, model.Country);
                DbInstance.AddInParameter(instance, "@Local", DbType.String, model.Local);
                DbInstance.AddInParameter(instance, "@StartIP", DbType.String, model.StartIP);
                DbInstance.AddInParameter(instance, "@EndIP", DbType.String, model.EndIP);
                DbInstance.AddInParameter(instance, "@StartIPINT", DbType.Decimal, model.StartIPINT);
                DbInstance.AddInParameter(instance, "@EndIPINT", DbType.Decimal, model.EndIPINT);

                DbInstance.ExecuteNonQuery(instance);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                // The full exception, stack trace included, goes only to the log; the
                // ProgramException thrown next keeps just its Message.
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                // Errors that are neither CrmCustomException nor DbException are logged under a
                // separate heading but wrapped the same way.
                throw new ProgramException(exc.Message);
            }
        }
        /// <summary>
        /// 修改IP库
        /// </summary>
        /// <param name="model"></param>
        public void Update(IPAddressInfo model)
        {
            try
            {

                StringBuilder strSql = new StringBuilder();
                strSql.Append("update CRM_IPInfo set ");
                strSql.Append(" Country = @Country , ");
                strSql.Append(" Local = @Local , ");
                strSql.Append(" StartIP = @StartIP , ");
                strSql.Append(" EndIP = @EndIP , ");
                strSql.Append(" StartIPINT = @StartIPINT , ");
                strSql.Append(" EndIPINT = @EndIPINT  ");
                // If no row has this ID, the statement affects no rows and the method returns
                // without error.
                strSql.Append(" where ID=@ID ");

                var instance = DbInstance.GetSqlStringCommand(strSql.ToString());
                DbInstance.AddInParameter(instance, "@ID", DbType.String, model.ID);
                DbInstance.AddInParameter(instance, "@Country", DbType.String, model.Country);
                DbInstance.AddInParameter(instance, "@Local", DbType.String, model.Local);
                DbInstance.AddInParameter(instance, "@StartIP", DbType.String, model.StartIP);
                DbInstance.AddInParameter(instance, "@EndIP", DbType.String, model.EndIP);
                DbInstance.AddInParameter(instance, "@StartIPINT", DbType.Decimal, model.StartIPINT);
                DbInstance.AddInParameter(instance, "@EndIPINT", DbType.Decimal, model.EndIPINT);

                DbInstance.ExecuteNonQuery(instance);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        public void Delete(int id)
        {
            try
            {
                // As in Update, a missing ID deletes nothing and raises no error.
                string sql = "Delete from CRM_IPInfo where Id=@Id";
                var instance = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(instance, "@Id", DbType.Int32,id);
                DbInstance.ExecuteNonQuery(instance);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }
        /// <summary>
        /// 取得IP库信息列表
        /// </summary>
        /// <param name="list">查询关键字</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public DataTable GetList(List<ListItem> list, int pageIndex, int pageSize)
        {
            try
            {
                // strWhere stays empty when the list is empty or every Value is null, so the query
                // then returns the whole table.
                string strWhere = "";
                int keywordIndex = 0;
                // Every item whose Value is not null appends another block of OR tests, joined to
                // the previous block by "or", with its own numbered keyword.
                foreach (var item in list)
                {
                    if (item.Value != null)
                    {
                        string keyword = "@keyword" + keywordIndex++;
                        if (!string.IsNullOrEmpty(strWhere))
                            strWhere += " or ";
                        strWhere += " [Country] LIKE '%'+" + keyword + "+'%' or ";
                        strWhere += " [Local] LIKE '%'+" + keyword + "+'%' or ";
                        strWhere += " [StartIP] LIKE '%'+" + keyword + "+'%' or ";
                        strWhere += " [EndIP] LIKE '%'+" + keyword + "+'%' ";
                    }
                }
                // Example: Values "cn" and "10." give " where [Country] LIKE '%'+@keyword0+'%' or
                // … [EndIP] LIKE '%'+@keyword0+'%'  or  [Country] LIKE '%'+@keyword1+'%' or …", so
                // a row matches if any keyword appears anywhere in any of the four columns.
                if (!string.IsNullOrEmpty(strWhere))
                    strWhere = " where" + strWhere;
                // Rows come back ordered by the numeric range start rather than the text StartIP,
                // which keeps IP order and not string order.
                string strSql = "SELECT * FROM [CRM_IPInfo] " + strWhere + " ORDER BY [StartIPInt]";
                var instance = DbInstance.GetSqlStringCommand(strSql);
                // One numbered keyword parameter is added per item whose Value is not null, in
                // the order of the clauses above.
                keywordIndex = 0;
                // This loop must skip the same null Values as the first one so that each @keywordN
                // bound here lines up with the @keywordN written into the clause.
                foreach (var item in list)
                {
                   if (item.Value != null)
                       DbInstance.AddInParameter(instance, "@keyword" + keywordIndex++, DbType.String, item.Value);
                }
                // Only the first result set of the returned DataSet is used; with no match it is
                // an empty table with the table's columns.
                return DbInstance.ExecuteDataSet(instance).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }

        /// <summary>
        /// 根据ID取得IP库信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetById(int id)
        {
            try
            {
                // At most the rows with this id are returned; the caller gets an empty table, not
                // null, when none exists.
                string sql = "select * from CRM_IPInfo where id=@id";
                var instance = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(instance, "@id", DbType.Int32,id);
                // The caller reads the row from the DataTable itself; no IPAddressInfo is built
                // here.
                return DbInstance.ExecuteDataSet(instance).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception exc)
            {
                Logger.Write(String.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, exc));
                throw new ProgramException(exc.Message);
            }
        }
    }
}
