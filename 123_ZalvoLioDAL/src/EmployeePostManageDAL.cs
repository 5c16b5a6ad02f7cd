/*
 * Stores and reads posts in CRM_DutyTable and their employee links in CRM_DutyCoEmployee, using
 * the DbInstance database object and Logger inherited from CrmDalBase. New posts and employee
 * assignments go through stored procedures, while updates, deletes and lookups use parameterized
 * SQL text. Reads return a DataTable, or a DataRow for a single post, with a per-post employee
 * count. Every method handles failures the same way: CrmCustomException passes through, and any
 * other exception is logged and rethrown as ProgramException.
 */
using System;
using System.Data;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Frame.Db;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Each method builds and disposes its own command, so no state is kept between calls and the
    /// methods can be called in any order.
    /// </summary>
    public class EmployeePostManageDAL:CrmDalBase
    {
        /// <summary>
        /// 添加新岗位
        /// </summary>
        public void InsertPost(EmployeePostInfo post)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_DutyAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@chvName", DbType.String, post.Name);
                    // The procedure gets only the name from the caller; content length is passed
                    // as 0 and the other text arguments as empty strings.
                    DbInstance.AddInParameter(dbCommand, "@chvContentlen", DbType.Int32, 0);
                    DbInstance.AddInParameter(dbCommand, "@chvContent", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvDescription", DbType.String, string.Empty);
                    DbInstance.AddInParameter(dbCommand, "@chvCoDepartment", DbType.String, string.Empty);
                    // The key generated by the procedure comes back through this output parameter,
                    // sized for up to 50 characters.
                    DbInstance.AddOutParameter(dbCommand, "@chvTypeID", DbType.String, 50);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The output value can only be read after ExecuteNonQuery has run. The key is
                    // written back into the caller's object, so post.ID is usable as soon as this
                    // method returns.
                    post.ID = DbInstance.GetParameterValue(dbCommand, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)
            {
                // Application exceptions are rethrown unchanged and unlogged, before the broader
                // handlers below can catch and wrap them.
                throw;
            }
            catch (DbException exception)
            {
                // Database errors are logged with the full exception text under the data-access
                // message. They are then rethrown as ProgramException carrying only the message,
                // so the stack trace survives only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                // Any other failure is logged under the unknown-error message and wrapped the same
                // way; every method below repeats this pattern.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// 修改岗位
        /// </summary>
        public void UpdatePost(EmployeePostInfo post)
        {
            try
            {
                // Only the name changes, and the row is matched by TypeID; an ID with no row
                // updates nothing and raises no error.
                string sql = @"UPDATE dbo.CRM_DutyTable
                                SET Name=@Name
                                WHERE TypeID=@TypeID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, post.ID);
                    DbInstance.AddInParameter(dbCommand, "@Name", DbType.String, post.Name);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// 删除岗位
        /// </summary>
        public void DeletePost(params string[] typeids)
        {
            try
            {
                // Builds one placeholder per ID, so three IDs give "@TypeID0,@TypeID1,@TypeID2",
                // and the same list is used in both statements. Link rows in CRM_DutyCoEmployee
                // are deleted before the posts themselves, in one batch.
                string sql = string.Format(@"DELETE dbo.CRM_DutyCoEmployee WHERE DutyTypeID IN({0});
                                DELETE dbo.CRM_DutyTable WHERE TypeID IN({0})",string.Join(",",typeids.Select((str, index)=>{return "@TypeID"+index;})));

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    // Parameter names are built from the array index, so they line up with the
                    // placeholders produced above in the same order.
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, "@TypeID" + i, DbType.String, typeids[i]);
                    }
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// 设置岗位员工
        /// </summary>
        /// <param name="typeid">岗位</param>
        /// <param name="employees">员工</param>
        public void SetPostEmployees(string typeid, params string[] employees)
        {
            try
            {
                // Wraps each employee ID in an Employee element, so ("A","B") gives
                // <Root><Employee TypeID="A"/><Employee TypeID="B"/></Root> and an empty array
                // gives <Root></Root>. IDs are inserted into the text as they are.
                string employeeXML = string.Format(@"<Root>{0}</Root>"
                , String.Join("", employees.Select((str) => { return "<Employee TypeID=\"" + str + "\"/>"; })));

                // The procedure receives the post ID and the whole XML list as one string; whether
                // existing links are replaced or merged is decided inside the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_SetDutyCoEmployee"))
                {
                    DbInstance.AddInParameter(dbCommand, "@DutyTypeID", DbType.String, typeid);
                    DbInstance.AddInParameter(dbCommand, "@EmployeeXML", DbType.String, employeeXML);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        public DataTable SelectPosts()
        {
            try
            {
                // The LEFT JOINs keep posts that have no employees. COUNT over b.CoEmployeeTypeID
                // counts only matched link rows, so such a post shows EmployeeAmount 0 and a post
                // with three links shows 3. Rows are sorted by SortOrder.
                return DbInstance.ExecuteDataSet(CommandType.Text, @"SELECT  a.TypeID ,
                                        a.Name ,
                                        a.SortOrder,
                                        EmployeeAmount = COUNT(b.CoEmployeeTypeID)
                                FROM    CRM_DutyTable a
                                        LEFT JOIN CRM_DutyCoEmployee b ON a.TypeID = b.DutyTypeID
                                        LEFT JOIN dbo.CRM_Employee AS c ON b.CoEmployeeTypeID=c.TypeID
                                GROUP BY a.TypeID ,
                                        a.Name,
                                        a.SortOrder
                                ORDER BY a.SortOrder ASC").Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        public DataRow SelectPost(string typeid)
        {
            try
            {
                // Runs the same query as SelectPosts, filtered to one post, so the single row has
                // the same columns, including EmployeeAmount.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT  a.TypeID ,
                                        a.Name ,
                                        a.SortOrder,
                                        EmployeeAmount = COUNT(b.CoEmployeeTypeID)
                                FROM    CRM_DutyTable a
                                        LEFT JOIN CRM_DutyCoEmployee b ON a.TypeID = b.DutyTypeID
                                        LEFT JOIN dbo.CRM_Employee AS c ON b.CoEmployeeTypeID=c.TypeID
                                WHERE a.TypeID=@TypeID
                                GROUP BY a.TypeID ,
                                        a.Name,
                                        a.SortOrder
                                ORDER BY a.SortOrder ASC"))
                {
                    // A null ID is sent as an empty string, so the query still runs and simply
                    // finds no match.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeid ?? string.Empty);
                    DataTable dataTable= DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Grouping by TypeID yields at most one row here; null is returned when no
                    // post has this ID.
                    return dataTable.Rows.Count > 0 ? dataTable.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        public DataTable SelectPostCoEmployees(string typeid)
        {
            try
            {
                // The INNER JOIN returns Name and TypeID only for links whose employee row exists;
                // a post with no links gives an empty table rather than null.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(@"SELECT  b.Name ,
                                                                                                b.TypeID
                                                                                        FROM    CRM_DutyCoEmployee a
                                                                                                INNER JOIN CRM_Employee b ON a.CoEmployeeTypeID = b.TypeID
                                                                                                WHERE a.DutyTypeID=@DutyTypeID"))
                {
                    // As in SelectPost, a null ID becomes an empty string and yields an empty
                    // result.
                    DbInstance.AddInParameter(dbCommand, "@DutyTypeID", DbType.String, typeid ?? string.Empty);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }

        /// <summary>
        /// 是否已经存在
        /// </summary>
        public bool IsExist(string postName, string typeId = "")
        {
            try
            {
                // With a blank typeId, the name is checked against every post, as when adding one.
                // With an ID, the extra clause excludes that post, so saving a post under its own
                // current name is not reported as a duplicate.
                string sql = string.Format("SELECT 1 FROM dbo.CRM_DutyTable WHERE Name=@Name {0}"
                , string.IsNullOrWhiteSpace(typeId) ? string.Empty : " AND TypeID<>@TypeID");

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(dbCommand, "@Name", DbType.String, postName);
                    // The TypeID parameter is added in both cases, but the SQL text uses it only
                    // when the AND clause was appended.
                    DbInstance.AddInParameter(dbCommand, "@TypeID", DbType.String, typeId);
                    // ExecuteScalar returns the first column of the first row, here 1, or null
                    // when no row matches, so any post with the same name gives true.
                    return null != DbInstance.ExecuteScalar(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exception)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, exception));
                throw new ProgramException(exception.Message);
            }
            catch (Exception exception2)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, exception2));
                throw new ProgramException(exception2.Message);
            }
        }
    }
}
