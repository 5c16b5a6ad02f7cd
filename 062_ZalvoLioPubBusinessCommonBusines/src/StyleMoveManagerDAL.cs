/*
 * Deletes, moves, counts and lists rows of hierarchical type tables whose style or TypeID codes
 * begin with given prefixes, using parameterized SQL batches or stored procedures run through the
 * DbInstance inherited from CrmDalBase. Callers pass table names in an array: index 1 is the table
 * matched on its style column, and index 0 is matched on typeid and has its SonCounter child
 * counts recomputed. Index 2 equal to "sale" adds deletes from CRM_SalesStatus. Every table name
 * spliced into SQL text goes through CheckTableName first, while list values go in as parameters.
 * Every public method lets CrmCustomException through unchanged and turns any other failure into a
 * logged ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Text.RegularExpressions;

using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.CommonBusiness
{
    /// <summary>
    /// StyleMoveManager数据访问层
    /// </summary>
    public class StyleMoveManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Accepts a name only if it is non-null and made up solely of word characters, dots and
        /// square brackets, so a qualified form like [dbo].[Types] passes. Spaces, quotes or
        /// semicolons cause an ArgumentException whose message is the text "tableName".
        /// </summary>
        private static void CheckTableName(string name)
        {
            if (name == null || !Regex.IsMatch(name, @"^[\w\.\[\]]+$"))
                throw new ArgumentException("tableName");
        }

        /// <summary>
        /// Removes every tableName[1] row whose style begins with any value in lst and every
        /// tableName[0] row whose typeid does. For the "sale" kind it also removes matching
        /// CRM_SalesStatus rows, then recounts SonCounter, all in one batch. Index 2 of tableName
        /// is read inside the loop, so the array needs three elements whenever lst is non-empty.
        /// </summary>
        public void DeleteStyle(List<string> lst, string[] tableName)
        {
            try
            {
                // Both spliced names are checked before any SQL is built; index 2 is only
                // compared, never put into the text.
                CheckTableName(tableName[0]);
                CheckTableName(tableName[1]);
                StringBuilder strSql1 = new StringBuilder();
                StringBuilder strSql2 = new StringBuilder();
                // This is the T-SQL delete-with-join form: rows of tableName[1], aliased a, are
                // removed when their typeId appears in the derived table b built next.
                strSql1.AppendFormat("Delete  {0} from {0} a inner join ( ", tableName[1]);
                // The where 1=0 seed yields no rows but gives each loop pass a query to follow
                // with union all; with an empty lst the derived table is empty and nothing in
                // tableName[1] is deleted.
                strSql1.AppendFormat(" select TypeID from {0} where 1=0 ", tableName[1]);

                for (int i = 0; i < lst.Count; i++)
                {
                    strSql1.AppendFormat(" union all ");
                    // ''+@styleN+'%' makes the parameter a prefix pattern: with lst = ["01",
                    // "0203"], styles 01, 0105 and 020301 match but 0302 does not. Parameter names
                    // carry the loop index so they line up with the AddInParameter calls below.
                    strSql1.AppendFormat(" select TypeID from {0} where style like ''+@style{1}+'%'",
                        tableName[1], i);

                    // strSql2 gathers the deletes on tableName[0], matched on typeid rather than
                    // style, using the same numbered parameter.
                    strSql2.AppendFormat(" Delete  from {0}  where typeid like ''+@style{1}+'%'  ", tableName[0], i);

                    if (tableName[2] == "sale")
                    {
                        // No % is appended here, so CoSalesTaskStyleTypeID is matched against the
                        // whole value rather than as a prefix.
                        strSql2.AppendFormat("Delete from CRM_SalesStatus where CoSalesTaskStyleTypeID like ''+@style{0}+''", i);
                    }
                }
                strSql1.AppendFormat(") as b on a.typeId = b.typeId");
                // Appended after all deletes so the counts reflect them. Each row's SonCounter
                // becomes the number of rows whose parentId equals its TypeID, and the left join
                // with Count(b.ID) gives 0 to rows with no children; a parent whose two children
                // were deleted goes from 2 to 0.
                strSql2.AppendFormat("Update  {0} set SonCounter = slave.ChildAmount\r\n" +
                                     "                                       From    {0} As main\r\n" +
                                     "                                       Inner join ( \r\n" +
                                     "                                               Select a.ID , Count(b.ID) As ChildAmount\r\n" +
                                     "                                               From   {0} As a\r\n" +
                                     "                                               Left join {0} As b On b.parentId = a.TypeID\r\n" +
                                     "                                               Group By a.ID\r\n" +
                                     "                                   ) As slave On main.ID = slave.ID", tableName[0]);

                // strSql1 precedes strSql2 in one command, so tableName[1] is cleared before
                // tableName[0] is trimmed and recounted.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql1.ToString() +"\r\n"+ strSql2.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        // Names style0 to styleN-1 match the placeholders built above, with values
                        // bound in list order.
                        DbInstance.AddInParameter(cmd, string.Format("style{0}",i), DbType.String,
                        lst[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown untouched so callers see its own type; the
                // handlers below log and wrap everything else, keeping only the message.
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// Same batch shape as DeleteStyle, except the first statement sets style to targetStyle on
        /// matched tableName[1] rows instead of deleting them. The typeid-prefix deletes on
        /// tableName[0], the "sale" deletes and the SonCounter recount then run as in DeleteStyle.
        /// </summary>
        public void MoveStyle(List<string> lst, string targetStyle, string[] tableName)
        {
            try
            {
                CheckTableName(tableName[0]);
                CheckTableName(tableName[1]);
                StringBuilder strSql1 = new StringBuilder();
                StringBuilder strSql2 = new StringBuilder();
                // Every matched row at any depth under a prefix gets the same style value: with
                // lst = ["01"], rows styled 0105 and 010502 both become targetStyle.
                strSql1.AppendFormat("Update {0} set style=@targetStyle from {0} a inner join (", tableName[1]);
                strSql1.AppendFormat(" select TypeID from {0} where 1=0 ", tableName[1]);

                for (int i = 0; i < lst.Count; i++)
                {
                    strSql1.AppendFormat(" union all ");
                    strSql1.AppendFormat(" select TypeID from {0} where style like ''+@style{1}+'%'",
                        tableName[1], i);

                    strSql2.AppendFormat(" Delete  from  {0} where typeid like ''+@style{1}+'%'", tableName[0], i);

                    if (tableName[2] == "sale")
                    {
                        strSql2.AppendFormat("Delete from CRM_SalesStatus where CoSalesTaskStyleTypeID like ''+@style{0}+''", i);
                    }
                }
                strSql1.AppendFormat(") as b on a.typeId = b.typeId");
                strSql2.AppendFormat("Update  {0} set SonCounter = slave.ChildAmount\r\n" +
                                     "                                       From    {0} As main\r\n" +
                                     "                                       Inner join ( \r\n" +
                                     "                                               Select a.ID , Count(b.ID) As ChildAmount\r\n" +
                                     "                                               From   {0} As a\r\n" +
                                     "                                               Left join {0} As b On b.parentId = a.TypeID\r\n" +
                                     "                                               Group By a.ID\r\n" +
                                     "                                   ) As slave On main.ID = slave.ID", tableName[0]);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql1.ToString() + "\r\n" + strSql2.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("style{0}", i), DbType.String,
                        lst[i]);
                    }
                    // One targetStyle parameter is shared by the update, whatever the number of
                    // listed values.
                    DbInstance.AddInParameter(cmd, "targetStyle", DbType.String,
                        targetStyle);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        public string StyleMove(List<string> lst, string targetStyle, string[] tableName)
        {
            try
            {
                string re = string.Empty;
                StringBuilder strSql1 = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    // All calls write to the same @re, and if @re < 0 return ends the batch at the
                    // first negative result: with three items and the second giving -1, the third
                    // never runs and "-1" is returned.
                    strSql1.AppendFormat("Exec spCRM_StyleMove @targetStyle,@typeId{0},@table0Name,@table1Name,@table2Name,@re output \r\nif @re < 0 return \r\n",
                        i);
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql1.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("typeId{0}", i), DbType.String,
                        lst[i]);
                    }
                    DbInstance.AddInParameter(cmd, "targetStyle", DbType.String,
                        targetStyle);
                    DbInstance.AddInParameter(cmd, "table0Name", DbType.String,
                       tableName[0]);
                    DbInstance.AddInParameter(cmd, "table1Name", DbType.String,
                       tableName[1]);
                    DbInstance.AddInParameter(cmd, "table2Name", DbType.String,
                       tableName[2]);
                    // The 4 is the size for the Int32 output that every generated Exec call writes
                    // into.
                    DbInstance.AddOutParameter(cmd, "re", DbType.Int32, 4);

                    DbInstance.ExecuteNonQuery(cmd);
                    // Read after execution, this holds the value left by the last call that
                    // actually ran.
                    re = DbInstance.GetParameterValue(cmd, "@re").ToString();
                }
                return re;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        public string InterunitStyleMove(List<string> lst, string targetStyle, string employeeTypeID)
        {
            try
            {
                string re = string.Empty;
                StringBuilder strSql1 = new StringBuilder();
                for (int i = 0; i < lst.Count; i++)
                {
                    // Arguments are positional: target, the item's typeId, employee type, then the
                    // re and ErrMsg outputs.
                    strSql1.AppendFormat("Exec spCRM_InterunitStyleMove_2 @targetStyle,@typeId{0},@employeeTypeID,@re output,@ErrMsg output \r\nif @re <> 0 return \r\n",
                        i);
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql1.ToString()))
                {
                    for (int i = 0; i < lst.Count; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("typeId{0}", i), DbType.String,
                        lst[i]);
                    }
                    DbInstance.AddInParameter(cmd, "targetStyle", DbType.String,
                        targetStyle);
                    DbInstance.AddInParameter(cmd, "employeeTypeID", DbType.String,
                        employeeTypeID);
                    DbInstance.AddOutParameter(cmd, "re", DbType.Int32, 4);
                    DbInstance.AddOutParameter(cmd, "ErrMsg", System.Data.DbType.AnsiString, 100);

                    DbInstance.ExecuteNonQuery(cmd);
                    re = DbInstance.GetParameterValue(cmd, "@re").ToString();
                }
                return re;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Moves one item by calling spCRM_InterunitStyleMove_2 as a stored procedure with named
        /// parameters. ErrMsg does double duty: when re is 0 it carries the new TypeID returned
        /// through newTypeID, otherwise it holds the error text.
        /// </summary>
        public void InterunitStyleMove(string oldStyle, string targetStyle, string employeeTypeID, out string newTypeID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_InterunitStyleMove_2"))
                {
                    DbInstance.AddInParameter(cmd, "chvParentID", DbType.String, targetStyle);
                    DbInstance.AddInParameter(cmd, "SourceTYpeID", DbType.String, oldStyle);
                    DbInstance.AddInParameter(cmd, "chvEmployeeTypeID", DbType.String, employeeTypeID);
                    DbInstance.AddOutParameter(cmd, "re", DbType.Int32, 4);
                    DbInstance.AddOutParameter(cmd, "ErrMsg", System.Data.DbType.AnsiString, 100);
                    DbInstance.ExecuteNonQuery(cmd);
                    int re = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "re"));
                    string rev = DbInstance.GetParameterValue(cmd, "ErrMsg").ToString();
                    if (re != 0)
                        throw new Exception(rev);
                    newTypeID = rev;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Reuses one stored-procedure command for every id in lst, changing only SourceTypeID
        /// between executions, and returns the last Re as a string. It stops at the first nonzero
        /// Re, so later ids are not moved; an empty list returns "0" without touching the database.
        /// </summary>
        public string DepartmentMove(List<string> lst, string targetStyle)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_DepartmentMove"))
                {
                    DbInstance.AddInParameter(cmd, "DestParentID", System.Data.DbType.String,
                        targetStyle);
                    // An empty placeholder is bound here so the loop can overwrite it per id
                    // instead of re-adding the parameter.
                    DbInstance.AddInParameter(cmd, "SourceTypeID", System.Data.DbType.String,
                        string.Empty);
                    DbInstance.AddOutParameter(cmd, "Re", System.Data.DbType.Int32, 4);
                    DbInstance.AddOutParameter(cmd, "ErrMsg", System.Data.DbType.String, 100);

                    int re = 0;
                    foreach (string id in lst)
                    {
                        // Only the input changes; the Re output is reread after each execution, so
                        // each check sees that call's result.
                        DbInstance.SetParameterValue(cmd, "SourceTypeID", id);

                        DbInstance.ExecuteNonQuery(cmd);
                        re = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "Re"));
                        string rev = DbInstance.GetParameterValue(cmd, "ErrMsg").ToString();
                        if (re != 0)
                            break;
                    }
                    return re.ToString();
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Moves one department under ParDepTypeID using the same Re and ErrMsg convention as the
        /// single-item InterunitStyleMove: on success ErrMsg holds the new TypeID.
        /// </summary>
        public void DepartmentMove(string ParDepTypeID, string DepTypeID, out string newTypeID)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_DepartmentMove"))
                {
                    DbInstance.AddInParameter(cmd, "DestParentID", System.Data.DbType.AnsiString, ParDepTypeID);
                    DbInstance.AddInParameter(cmd, "SourceTypeID", System.Data.DbType.AnsiString, DepTypeID);
                    DbInstance.AddOutParameter(cmd, "Re", System.Data.DbType.Int32, 0);
                    DbInstance.AddOutParameter(cmd, "ErrMsg", System.Data.DbType.AnsiString, 100);
                    DbInstance.ExecuteNonQuery(cmd);
                    int re = Convert.ToInt32(DbInstance.GetParameterValue(cmd, "Re"));
                    string rev = DbInstance.GetParameterValue(cmd, "ErrMsg").ToString();
                    // Caught by the general handler below, which logs it and rethrows it as a
                    // ProgramException with ErrMsg as the message.
                    if (re != 0)
                        throw new Exception(rev);
                    newTypeID = rev;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// Counts tableName[1] rows whose style begins with any listed value by fetching the union
        /// of TypeIDs and returning its row count. Union all keeps duplicates, so with lst = ["01",
        /// "0102"] a row styled 010203 counts twice. An empty lst returns 0 with no query and no
        /// name check.
        /// </summary>
        public int SelectStyleNumber(List<string> lst, string[] tableName)
        {
            try
            {
                DataTable dt = new DataTable();
                if (lst.Count > 0)
                {
                    CheckTableName(tableName[1]);
                    StringBuilder strSql1 = new StringBuilder();
                    strSql1.AppendFormat(" select TypeID from {0} where 1=0 ", tableName[1]);

                    for (int i = 0; i < lst.Count; i++)
                    {
                        strSql1.AppendFormat(" union all ");
                        strSql1.AppendFormat(" select TypeID from {0} where style like ''+@style{1}+'%'",
                            tableName[1], i);
                    }
                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql1.ToString()))
                    {
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(cmd, string.Format("style{0}", i), DbType.String,
                            lst[i]);
                        }
                        // Only the first result table is counted, since the batch holds a single
                        // select.
                        dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    }
                }
                return dt.Rows.Count;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// Returns Name and TypeID of tableName[0] rows whose TypeID begins with any listed value.
        /// The union sits inside IN, so a row matched by several prefixes appears once. An empty
        /// lst returns a DataSet with no tables.
        /// </summary>
        public DataSet SelectStyle(List<string> lst, string[] tableName)
        {
            try
            {
                DataSet ds = new DataSet();
                if (lst.Count > 0)
                {
                    CheckTableName(tableName[0]);
                    StringBuilder strSql1 = new StringBuilder();
                    List<string> strParam = new List<string>();

                    strSql1.AppendFormat(" select TypeID from {0} where 1=0 ", tableName[0]);

                    for (int i = 0; i < lst.Count; i++)
                    {
                        strParam.Add(string.Format("@typeID{0}", i));
                        strSql1.AppendFormat(" union all ");
                        strSql1.AppendFormat(" select TypeID from {0} where TypeID like ''+@typeID{1}+'%'",
                            tableName[0], i);
                    }
                    // The union query is taken out of strSql1 and used as the subquery here, so
                    // the batch holds only this select.
                    string strUnion = strSql1.ToString();
                    strSql1.Length = 0;
                    strSql1.AppendFormat("select Name,TypeID from {0} where TypeID in({1})",
                        tableName[0], strUnion);

                    using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSql1.ToString()))
                    {
                        for (int i = 0; i < lst.Count; i++)
                        {
                            DbInstance.AddInParameter(cmd, string.Format("typeID{0}", i), DbType.String,
                            lst[i]);
                        }
                        // Returning inside the using block still disposes the command after the
                        // DataSet is filled.
                        return DbInstance.ExecuteDataSet(cmd);
                    }
                }
                return ds;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, e));

                throw new ProgramException(e.Message);
            }
            catch (Exception e)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));

                throw new ProgramException(e.Message);
            }
        }
    }
}
