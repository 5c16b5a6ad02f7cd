/*
 * Reads and writes duty (post) records and their employee links through the Enterprise Library
 * `DbInstance` supplied by `CrmDalBase`. Inserts go through stored procedures, and the procedure's
 * output parameter writes the new ID back into the caller's `EmployeePostInfo`. Updates, deletes
 * and queries use parameterised SQL against `CRM_DutyTable` and `CRM_DutyCoEmployee`. Each method
 * wraps its work in the same three-level catch, so callers see either a custom exception unchanged
 * or a `ProgramException` carrying only the message, after the full exception has been logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using System.Data.SqlClient;
using ZalvoLio.Common.Model;
using System.Linq;
using System.Data.Common;
namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 职务管理数据访问类
    /// </summary>
    public class EmployeePostManageDAL : Common.CrmDalBase
    {
        /// <summary>
        /// 插入职务信息
        /// </summary>
        /// <param name="post">职务信息</param>
        public void InsertPost(EmployeePostInfo post)
        {
            try
            {

                // Only `Name`, `Len` and `Remark` come from the caller; description and
                // co-department are always sent as empty strings, so those columns cannot be set
                // through this method.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_DutyAdd"))
                {
                    DbInstance.AddInParameter(cmd, "@chvName", DbType.String, post.Name);
                    DbInstance.AddInParameter(cmd, "@chvContentlen", DbType.Int32, post.Len);
                    DbInstance.AddInParameter(cmd, "@chvContent", DbType.String, post.Remark);
                    DbInstance.AddInParameter(cmd, "@chvDescription", DbType.String, string.Empty);
                    DbInstance.AddInParameter(cmd, "@chvCoDepartment", DbType.String, string.Empty);
                    // The procedure generates the new duty ID and returns it here, sized up to 50
                    // characters; it is readable only after `ExecuteNonQuery` has run.
                    DbInstance.AddOutParameter(cmd, "@chvTypeID", DbType.String, 50);
                    DbInstance.ExecuteNonQuery(cmd);
                    // The ID is written back into the passed object, which is what lets
                    // `CreatePost` link employees to the new duty right after this call returns.
                    post.ID = DbInstance.GetParameterValue(cmd, "@chvTypeID").ToString();
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                // The full exception, stack trace included, goes only to the log; the rethrown
                // `ProgramException` keeps just the message. The `DbException` catch must stay
                // ahead of the `Exception` catch or it would never be reached.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新职务信息
        /// </summary>
        /// <param name="post">职务信息</param>
        public void UpdatePost(EmployeePostInfo post)
        {
            try
            {
                // `Remark` maps to the `Content` column and `Len` to `contentlen`, the same
                // pairing `InsertPost` sends to its procedure; rows are matched by `TypeID`, so an
                // unknown ID updates nothing and raises no error.
                string sql =
                    @"UPDATE dbo.CRM_DutyTable
                                SET Name=@Name,
                                    Content = @content,
                                    contentlen =@len
                                WHERE TypeID=@TypeID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, post.ID);
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, post.Name);
                    DbInstance.AddInParameter(cmd, "@content", DbType.String, post.Remark);//职务职责
                    DbInstance.AddInParameter(cmd, "@len", DbType.String, post.Len);//职务职责字符数
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除职务信息
        /// </summary>
        /// <param name="typeids">编码</param>
        public void DeletePost(params string[] typeids)
        {
            try
            {
                // One named placeholder is built per ID, e.g. three IDs give
                // `@typeid0,@typeid1,@typeid2`, so each value is bound as a parameter rather than
                // spliced into the SQL text.
                List<string> paramNames = new List<string>();
                for (int i = 0; i < typeids.Length; i++)
                {
                    paramNames.Add(string.Format("@typeid{0}", i));
                }
                // Both deletes run in one batch, with the employee links removed before the duty
                // rows, so no `CRM_DutyCoEmployee` row is left pointing at a deleted duty.
                string sql =
                    string.Format(@"DELETE dbo.CRM_DutyCoEmployee WHERE DutyTypeID IN({0});
                                DELETE dbo.CRM_DutyTable WHERE TypeID IN({0})", string.Join(",", paramNames));
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The loop index must match the one used to build the placeholders, so value i
                    // is bound to `typeid{i}`.
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("typeid{0}", i), DbType.String, typeids[i]);
                    }
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 设置指定职务中所包含的员工信息
        /// </summary>
        /// <param name="typeid">职务ID</param>
        /// <param name="employees">员工</param>
        public void SetPostEmployees(string typeid, params string[] employees)
        {
            try
            {
                // Builds one element per employee ID, e.g. `{"E1","E2"}` gives `<Root><Employee
                // TypeID="E1"/><Employee TypeID="E2"/></Root>`. `SecurityElement.Escape` replaces
                // quotes, ampersands and angle brackets, so an ID cannot break the attribute. An
                // empty array yields `<Root></Root>`.
                string employeeXML = string.Format(@"<Root>{0}</Root>", string.Join("", employees.Select(str =>
                    {
                        return @"<Employee TypeID=""" + System.Security.SecurityElement.Escape(str) + @"""/>";
                    })));
                // The duty ID and the whole employee list go to the procedure in a single call, as
                // a string holding the XML.
                using (DbCommand cmd = DbInstance.GetStoredProcCommand("spCRM_SetDutyCoEmployee"))
                {
                    DbInstance.AddInParameter(cmd, "@DutyTypeID", DbType.String, typeid);
                    DbInstance.AddInParameter(cmd, "@EmployeeXML", DbType.String, employeeXML);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取所有职务信息
        /// </summary>
        public DataTable SelectPosts(string existsTypeID = "")
        {
            try
            {
                // `typeids` stays null when no exclusion list is given; the second
                // `IsNullOrWhiteSpace` check below guards the loop that would dereference it.
                string[] typeids = null;
                List<string> names = new List<string>();
                if (!string.IsNullOrWhiteSpace(existsTypeID))
                {
                    // `existsTypeID` is a comma-separated list; e.g. `"A,B"` gives placeholders
                    // `@typeid0,@typeid1` and the filter `not in(@typeid0,@typeid1)`, leaving
                    // those duties out of the result.
                    typeids = existsTypeID.Split(',').ToArray();
                    for (int i = 0; i < typeids.Length; i++)
                    {
                        names.Add(string.Format("@typeid{0}", i));
                    }
                }

                // The `LEFT JOIN` keeps duties that have no employees, and `COUNT` over the
                // nullable link column ignores the nulls, so such duties get an `EmployeeAmount`
                // of 0 instead of 1. Rows come back ordered by `SortOrder`.
                string sql = @"SELECT  a.TypeID ,
                                        a.Name ,
                                        a.SortOrder,
                                        --a.content,
                                        EmployeeAmount = COUNT(b.CoEmployeeTypeID)
                                FROM    CRM_DutyTable a
                                        LEFT JOIN CRM_DutyCoEmployee b ON a.TypeID = b.DutyTypeID
                                        LEFT JOIN dbo.CRM_Employee AS c ON b.CoEmployeeTypeID=c.TypeID " + (string.IsNullOrWhiteSpace(existsTypeID) ? "" : " where a.TypeID not in(" + string.Join(",", names) + ") ") + @"
                                GROUP BY a.TypeID ,
                                        a.Name,
                                        a.SortOrder
                                ORDER BY a.SortOrder ASC";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    if (!string.IsNullOrWhiteSpace(existsTypeID))
                    {
                        for (int i = 0; i < typeids.Length; i++)
                        {
                            DbInstance.AddInParameter(cmd, string.Format("typeid{0}", i), DbType.String, typeids[i]);
                        }
                    }
                    // Only the first result table is used, with one row per duty.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取指定职务信息
        /// </summary>
        /// <param name="typeid">编码</param>
        public DataRow SelectPost(string typeid)
        {
            try
            {
                // Unlike the list query, this reads the `content` column and does no join, so it
                // carries no employee count.
                string sql = @"SELECT  a.TypeID ,
                                        a.Name ,
                                        a.SortOrder,
                                        a.content

                                FROM    CRM_DutyTable a
                                WHERE a.TypeID=@TypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "TypeID", DbType.String, typeid);
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // A missing ID gives null rather than an exception; `GetPost` turns that null
                    // into a "post not found" business error.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 职务内容
        /// </summary>
        public DataTable SelectPostByEmployee(string typeId)
        {
            try
            {
                // The `WHERE` on the link table keeps only duties that have a link row for the
                // given employee, so the result is the set of duties that employee holds, with
                // their content.
                string sql = @"SELECT   a.TypeID ,
                                        a.Name ,
                                        a.SortOrder,
                                        a.content
                               
                                FROM    CRM_DutyTable a
                                      LEFT JOIN CRM_DutyCoEmployee b ON a.TypeID = b.DutyTypeID
                                     
                                WHERE b.coemployeetypeId=@coemployeetypeId ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "coemployeetypeId", DbType.String, typeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取指定职务中所包含的员工信息
        /// </summary>
        /// <param name="typeid">职务ID</param>
        public DataTable SelectPostCoEmployees(string typeid)
        {
            try
            {
                // The `INNER JOIN` drops link rows whose employee is missing from `CRM_Employee`.
                // The `Name` and `TypeID` columns returned are the ones `GetPostCoEmployees` reads
                // into list items.
                string sql = @"SELECT  b.Name ,
                                                                                                b.TypeID
                                                                                        FROM    CRM_DutyCoEmployee a
                                                                                                INNER JOIN CRM_Employee b ON a.CoEmployeeTypeID = b.TypeID
                                                                                                WHERE a.DutyTypeID=@DutyTypeID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "DutyTypeID", DbType.String, typeid);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 是否存在
        /// </summary>
        /// <param name="postName">职务名称</param>
        /// <param name="typeId">编码</param>
        public bool IsExist(string postName, string typeId = "")
        {
            try
            {
                // With a `typeId`, the duty's own row is excluded, so an edit that keeps its
                // current name is not counted as a duplicate. Without one, any row with that name
                // counts.
                string sql = string.Format(@"SELECT 1 FROM dbo.CRM_DutyTable WHERE Name=@Name {0}", string.IsNullOrWhiteSpace(typeId) ? string.Empty : " AND TypeID<>@TypeID");
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, postName);
                    DbInstance.AddInParameter(cmd, "@TypeID", DbType.String, typeId);
                    // `ExecuteScalar` returns null when no row matches, so any returned row means
                    // the name is taken.
                    return DbInstance.ExecuteScalar(cmd) != null;
                }
            }
            catch (CrmCustomException)//捕获系统异常，异常信息复制不变
            {
                throw;
            }
            catch (DbException ex)//捕获数据库异常，将异常信息包装成ProgramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)//捕获未知异常，将异常信息包装成PRogramException后继续抛出
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
