/*
 * SQL Server access for the CRM_IPInfo table, which stores each IP range with its Country and
 * Local values, both as text addresses and as integers. Insert and update write all six data
 * columns from the model, delete removes one row by id, and lookup returns the raw table for the
 * manager to map. GetList builds a dynamic keyword filter over the text columns and returns every
 * matching row sorted by start address. Every method follows the same error pattern: a
 * CrmCustomException is rethrown, database errors are logged as data-access failures, other errors
 * as unknown, and both of those are replaced by a ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Model;
using ZalvoLio.Model;

namespace ZalvoLio.Business.SystemManage
{
    public class IPAddressManagerDAL : CrmDalBase
    {
        public void Add(IPAddressInfo model)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("insert into CRM_IPInfo(");
                // The column list and the parameter list must stay in the same order, so a column
                // added to one must also be added to the other.
                sb.Append("Country,Local,StartIP,EndIP,StartIPINT,EndIPINT");
                sb.Append(") values (");
                sb.Append("@Country,@Local,@StartIP,@EndIP,@StartIPINT,@EndIPINT");
                sb.Append(") ");
                DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString());
                DbInstance.AddInParameter(cmd, "@Country", DbType.String, model.Country);
                DbInstance.AddInParameter(cmd, "@Local", DbType.String, model.Local);
                DbInstance.AddInParameter(cmd, "@StartIP", DbType.String, model.StartIP);
                DbInstance.AddInParameter(cmd, "@EndIP", DbType.String, model.EndIP);
                // The uint values are sent as Decimal, which holds their full range of 0 to
                // 4294967295.
                DbInstance.AddInParameter(cmd, "@StartIPINT", DbType.Decimal, model.StartIPINT);
                DbInstance.AddInParameter(cmd, "@EndIPINT", DbType.Decimal, model.EndIPINT);
                DbInstance.ExecuteNonQuery(cmd);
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

        public void Update(IPAddressInfo model)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("update CRM_IPInfo set ");
                sb.Append(" Country = @Country , ");
                sb.Append(" Local = @Local , ");
                sb.Append(" StartIP = @StartIP , ");
                sb.Append(" EndIP = @EndIP , ");
                sb.Append(" StartIPINT = @StartIPINT , ");
                sb.Append(" EndIPINT = @EndIPINT  ");
                sb.Append(" where ID=@ID ");

                DbCommand cmd = DbInstance.GetSqlStringCommand(sb.ToString());
                // Parameters are matched by name, so @ID can be added before the others even
                // though it appears last in the SQL.
                DbInstance.AddInParameter(cmd, "@ID", DbType.String, model.ID);
                DbInstance.AddInParameter(cmd, "@Country", DbType.String, model.Country);
                DbInstance.AddInParameter(cmd, "@Local", DbType.String, model.Local);
                DbInstance.AddInParameter(cmd, "@StartIP", DbType.String, model.StartIP);
                DbInstance.AddInParameter(cmd, "@EndIP", DbType.String, model.EndIP);
                DbInstance.AddInParameter(cmd, "@StartIPINT", DbType.Decimal, model.StartIPINT);
                DbInstance.AddInParameter(cmd, "@EndIPINT", DbType.Decimal, model.EndIPINT);
                DbInstance.ExecuteNonQuery(cmd);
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

        public void Delete(int id)
        {
            try
            {
                string sql = "Delete from CRM_IPInfo where Id=@Id";

                DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(cmd, "@Id", DbType.Int32, id);
                // Deleting an id that does not exist affects no rows and raises no error.
                DbInstance.ExecuteNonQuery(cmd);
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

        public DataTable GetList(List<ListItem> list, int pageIndex, int pageSize)
        {
            try
            {
                var strWhere = string.Empty;
                var keywordIndex = 0;
                // Only items with a non-null Value add a clause; several such items are joined
                // with "or".
                foreach (var item in list)
                {
                    if (item.Value != null)
                    {
                        // The post-increment numbers parameters 0, 1, 2 by non-null item only,
                        // skipping null items; the second loop below must reproduce the same
                        // numbering.
                        var keyword = "@keyword" + keywordIndex++;
                        if (!string.IsNullOrEmpty(strWhere))
                            strWhere += " or ";
                        // The four clauses test each text column with the item's keyword, matching
                        // it anywhere in the text.
                        strWhere += " [Country] LIKE '%'+" + keyword + "+'%' or ";
                        strWhere += " [Local] LIKE '%'+" + keyword + "+'%' or ";
                        strWhere += " [StartIP] LIKE '%'+" + keyword + "+'%' or ";
                        strWhere += " [EndIP] LIKE '%'+" + keyword + "+'%' ";
                    }
                }
                // When no item has a value, for example with an empty list, no WHERE is added and
                // every row is returned. For example, values "CN" and "10." give four clauses on
                // @keyword0 and four on @keyword1, all joined in one chain of or.
                if (!string.IsNullOrEmpty(strWhere))
                {
                    // strWhere already begins with the space from its first clause, so " where"
                    // needs no space after it.
                    strWhere = " where" + strWhere;
                }
                // Rows are ordered by the stored integer, which follows address order.
                var sql = "SELECT * FROM [CRM_IPInfo] " + strWhere + " ORDER BY [StartIPInt]";
                var cmd = DbInstance.GetSqlStringCommand(sql);
                // Reset so that the parameter names line up with the clause names built in the
                // first loop; a null list fails at the first foreach and is wrapped as a
                // ProgramException.
                keywordIndex = 0;
                foreach (var item in list)
                {
                    // A parameter is added for each non-null item, numbered as in the clauses.
                    if (item.Value != null)
                        DbInstance.AddInParameter(cmd, "@keyword" + keywordIndex++, DbType.String, item.Value);
                }

                return DbInstance.ExecuteDataSet(cmd).Tables[0];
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

        public DataTable GetById(int id)
        {
            try
            {
                string sql = "select * from CRM_IPInfo where id=@id";
                DbCommand cmd = DbInstance.GetSqlStringCommand(sql);
                DbInstance.AddInParameter(cmd, "@id", DbType.Int32, id);
                // Returns the table even when it is empty; the manager reads Rows[0] without
                // checking.
                return DbInstance.ExecuteDataSet(cmd).Tables[0];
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
