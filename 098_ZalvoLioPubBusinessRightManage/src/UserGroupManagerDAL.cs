/*
 * Reads and writes permission-template groups and their bindings to user types, using the
 * CRM_LimitTemplet and CRM_UserLimitTempletMap tables and, for one query, CRM_Employee. Reads run
 * SQL text through the inherited DbInstance and return the first table of the result DataSet, or a
 * single row. Most writes call stored procedures, and lists of IDs are passed to them as small XML
 * strings built here. Each method creates and disposes its own command and keeps no state between
 * calls, so the methods can be called in any order. All of them share the same try/catch shape
 * that logs failures and rethrows them as ProgramException.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using UILang = ZalvoLio.Common.Resources.UILang;
using System.Data.Common;

namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 用户组存储操作类
    /// </summary>
    public class UserGroupManagerDAL : CrmDalBase
    {
        #region UserGroupManagerDAL.提取用户组

        /// <summary>
        /// 提取用户组
        /// </summary>
        /// <returns>用户组列表</returns>
        public DataTable SelectUserGroups()
        {
            try
            {
                // Only rows with IsTemplet=1 are returned. They are sorted by SortOrder, and rows
                // with equal SortOrder come with the higher ID first: for IDs 4 and 9 with the
                // same SortOrder, 9 comes first.
                var strSqlText = @"SELECT ID,EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                            FROM dbo.CRM_LimitTemplet WHERE IsTemplet=1
                            ORDER BY SortOrder, ID DESC;";
                // The query has no parameters, so it runs as plain text. It yields one result set,
                // which is Tables[0].
                DataSet dataset = DbInstance.ExecuteDataSet(CommandType.Text, strSqlText);
                return dataset.Tables[0];
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as is, so the two wrapping handlers below never
                // see it. This three-handler pattern repeats in every method of the class.
                throw;
            }
            catch (DbException psEx)
            {
                // Database errors are logged with the data-access message and the full exception
                // text. The ProgramException is then built from the message string alone, so
                // callers get the type and stack trace only through the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                // Anything else raised inside the try ends up here and is wrapped the same way
                // under the unknown-error message. That includes invalid casts of output
                // parameters and null arguments passed to LINQ.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }


        /// <summary>
        /// Lists every template and flags whether it is bound to the given user type, rather than
        /// filtering to the bound ones.
        /// </summary>
        public DataTable SelectUserGroups(string userTypeID)
        {
            try
            {
                // The LEFT JOIN keeps every template row. IsBind is 1 when a map row exists for
                // @UserTypeID and 0 when b.LimitTempletID is NULL. A template with ID 0 would also
                // read as unbound, because the CASE tests the ID value. More than one matching map
                // row repeats the template.
                var strSqlText = @"SELECT  a.* ,
                                    ( CASE ISNULL(b.LimitTempletID, 0)
                                        WHEN 0 THEN 0
                                        ELSE 1
                                      END ) IsBind
                            FROM    dbo.CRM_LimitTemplet AS a
                                    LEFT JOIN dbo.CRM_UserLimitTempletMap AS b ON a.ID = b.LimitTempletID AND b.UserTypeID =@UserTypeID
                            WHERE    a.IsTemplet=1";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSqlText))
                {
                    // The condition is placed in the JOIN, not in the WHERE clause. This lets
                    // unbound templates survive with NULL map columns.
                    DbInstance.AddInParameter(dbCommand, "UserTypeID", DbType.String, userTypeID);
                    DataSet dataset = DbInstance.ExecuteDataSet(dbCommand);
                    return dataset.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// Unlike the single-ID overload, this returns only templates bound to at least one of the
        /// given user types. Each row carries the bound type as EmployeeTypeID.
        /// </summary>
        public DataTable SelectUserGroups(params string[] userTypeID)
        {
            try
            {
                List<string> sList = new List<string>();
                // Builds one numbered placeholder per value. For {"A","B"} this gives @userTypeID0
                // and @userTypeID1, which are joined into "IN (@userTypeID0,@userTypeID1)".
                for (int i = 0; i < userTypeID.Length; i++)
                {
                    sList.Add(string.Format("@userTypeID{0}", i));
                }
                // The INNER JOIN drops unbound templates. A template bound to two of the listed
                // types appears twice, once per EmployeeTypeID.
                var strSqlText = @"SELECT  a.ID,
		                                a.Name,
		                                a.IsDefault,
		                                a.IsTemplet,
		                                a.CanViewEmpStyleID,
		                                a.MsgCount ,
                                        ( CASE ISNULL(b.LimitTempletID, 0)
                                            WHEN 0 THEN 0
                                            ELSE 1
                                            END ) IsBind,
                                        b.UserTypeID as EmployeeTypeID
                                FROM    dbo.CRM_LimitTemplet AS a
                                INNER JOIN dbo.CRM_UserLimitTempletMap AS b ON a.IsTemplet=1 AND a.ID = b.LimitTempletID AND b.UserTypeID IN (" + string.Join(",", sList) + ")";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSqlText))
                {
                    // The names must match the placeholders built above index for index. Otherwise
                    // the SQL references parameters that were never added.
                    for (int i = 0; i < userTypeID.Length; i++)
                    {
                        DbInstance.AddInParameter(dbCommand, string.Format("@userTypeID{0}", i), DbType.String, userTypeID[i]);
                    }
                    DataSet dataset = DbInstance.ExecuteDataSet(dbCommand);
                    return dataset.Tables[0];
                }
                
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 提取用户组，根据指定的ID
        /// </summary>
        /// <param name="id">用户组ID</param>
        /// <returns>符合要求的用户组</returns>
        public DataRow SelectUserGroup(int id)
        {
            try
            {
                // The int id is formatted straight into the SQL text as a numeric literal.
                var strSqlText = string.Format(@"SELECT ID,EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                            FROM dbo.CRM_LimitTemplet WHERE ID={0}", id);

                DataSet dataset = DbInstance.ExecuteDataSet(CommandType.Text, strSqlText);
                DataTable tableGroups = dataset.Tables[0];

                // Returns the first row found, or null when no template has this ID. Callers must
                // handle null. The IsTemplet flag is not filtered here.
                return tableGroups.Rows.Count > 0 ? tableGroups.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 搜索包含指定名称的用户组
        /// </summary>
        /// <param name="groupName">用户组名称</param>
        /// <returns>符合条件的用户组</returns>
        public DataTable SelectUserGroupList(string groupName)
        {
            try
            {
                // Rows with an empty Name are always excluded, even when no search text is given.
                var strSqlText = @"SELECT ID,EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                             FROM dbo.CRM_LimitTemplet where Name<>'' AND IsTemplet = 1 ";
                // An empty groupName skips the filter and lists all named templates. A null
                // groupName is not equal to "", so it adds the filter and binds null. Any LIKE
                // wildcards such as % or _ inside groupName act as patterns.
                if (groupName != "")
                {
                    strSqlText += " And Name like '%'+@name+'%'";
                }
                strSqlText += " ORDER BY SortOrder, ID DESC";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSqlText))
                {
                    // This must use the same test as the text-building step above. The @name
                    // parameter is added only when the SQL actually references it.
                    if (groupName != "")
                    {
                        DbInstance.AddInParameter(dbCommand, "@name", DbType.String, groupName);
                    }

                    DataSet dataset = DbInstance.ExecuteDataSet(dbCommand);
                    return dataset.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        /// <summary>
        /// 提取已分配过的用户组
        /// </summary>
        /// <returns>已分配过的用户组</returns>
        public DataTable SelectUsedGroups()
        {
            try
            {
                // Gives one row per pair of an employee and a template bound to that employee's
                // type. It does not check IsTemplet, and it has no ORDER BY.
                var strSqlText = @"SELECT a.typeId,c.id AS groupId,c.name AS groupName   
                            FROM CRM_Employee a INNER JOIN CRM_UserLimitTempletMap b ON a.typeId=b.userTypeId   
                            INNER JOIN CRM_LimitTemplet c ON b.limitTempletId=c.id";
                DataSet dataSet = DbInstance.ExecuteDataSet(CommandType.Text, strSqlText);
                return dataSet.Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        #endregion

        #region UserGroupManagerDAL.创建用户组

        /// <summary>
        /// 创建用户组
        /// </summary>
        /// <param name="newGroup">要插入的新用户组</param>
        /// <returns>插入的用户组ID</returns>
        public int InsertUserGroup(UserGroupInfo newGroup)
        {
            try
            {
                // The new row's ID comes back through the @ID output parameter, which is read
                // after execution.
                using (DbCommand dcGroupInsert = DbInstance.GetStoredProcCommand("spCRM_InsertLimitGroup"))
                {
                    DbInstance.AddInParameter(dcGroupInsert, "@EmployeeTypeID", DbType.String, newGroup.EmployeeTypeID);
                    DbInstance.AddInParameter(dcGroupInsert, "@Name", DbType.String, newGroup.Name);
                    DbInstance.AddInParameter(dcGroupInsert, "@IsTemplet", DbType.Boolean, newGroup.IsTemplet);
                    DbInstance.AddOutParameter(dcGroupInsert, "@ID", DbType.Int32, 0);
                    DbInstance.ExecuteNonQuery(dcGroupInsert);
                    // A direct cast is used here. If the procedure leaves @ID as DBNull, it throws
                    // InvalidCastException, which the general handler logs and wraps.
                    return (int)DbInstance.GetParameterValue(dcGroupInsert, "@ID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        #endregion

        #region UserGroupManagerDAL.修改用户组

        /// <summary>
        /// 修改用户组
        /// </summary>
        /// <param name="id">要修改的用户组ID</param>
        /// <param name="name">新名称</param>
        public void UpdateUserGroup(int id,string name)
        {
            try
            {
                // Renames by ID only, without checking IsTemplet. An ID with no matching row
                // updates nothing and raises no error, because the affected-row count is ignored.
                // Name clashes are checked separately by IsExist.
                using (DbCommand dcGroupUpdate = this.DbInstance.GetSqlStringCommand("UPDATE dbo.CRM_LimitTemplet SET Name=@Name WHERE ID=@ID"))
                {
                    DbInstance.AddInParameter(dcGroupUpdate, "@Name", DbType.String, name);
                    DbInstance.AddInParameter(dcGroupUpdate, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(dcGroupUpdate);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        //修改部门的权限应用到用户组
        public void ApplyEmployeeGroupToUserGroup(int id, string name)
        {
            try
            {
                // Passes the group ID and name to the stored procedure. Nothing is returned or
                // read back.
                using (DbCommand dcGroupUpdate = this.DbInstance.GetStoredProcCommand("spCRM_ApplyEmployeeGroupToUserGroup"))
                {
                    DbInstance.AddInParameter(dcGroupUpdate, "@GroupID", DbType.Int32, id);
                    DbInstance.AddInParameter(dcGroupUpdate, "@Name", DbType.String, name);
                    DbInstance.ExecuteNonQuery(dcGroupUpdate);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }
        #endregion

        #region UserGroupManagerDAL.删除用户组

        /// <summary>
        /// 按id删除用户组
        /// </summary>
        /// <param name="ids">要删除的用户组id</param>
        public void DeleteUserGroups(params int[] ids)
        {
            try
            {
                // Turns the IDs into one XML string with newline-separated elements: {3,7} gives
                // <Root><Group ID="3" />, a newline, then <Group ID="7" /></Root>. An empty array
                // sends <Root></Root>. A null array fails inside Select and surfaces as
                // ProgramException.
                string xml = string.Format("<Root>{0}</Root>", string.Join(System.Environment.NewLine, ids.Select(id => string.Format("<Group ID=\"{0}\" />", id))));
                using (DbCommand dcGroupDelete = this.DbInstance.GetStoredProcCommand("spCRM_UserGroupDelete"))
                {
                    DbInstance.AddInParameter(dcGroupDelete, "@GroupIDXML", DbType.String, xml);
                    DbInstance.ExecuteNonQuery(dcGroupDelete);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        #endregion

        /// <summary>
        /// 判断该名称是否存在
        /// </summary>
        /// <param name="name">用户组名称</param>
        /// <returns>true表示存在</returns>
        public bool IsExist(string name, int? id = null)
        {
            try
            {
                // Passing id adds "AND ID<>5" for id 5. This excludes the group's own row, so
                // keeping its current name is not reported as a clash. Without id, any template
                // with that exact name counts.
                var strSqlText = string.Format("SELECT TOP 1 1 FROM dbo.CRM_LimitTemplet WHERE IsTemplet=1 AND Name=@Name {0}", id.HasValue ? "AND ID<>" + id : string.Empty);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(strSqlText))
                {
                    DbInstance.AddInParameter(cmd, "@Name", System.Data.DbType.String, name);
                    object obj = DbInstance.ExecuteScalar(cmd);

                    // The query selects the constant 1 when a row matches and returns no row
                    // otherwise. A null scalar therefore means the name is free.
                    return obj != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 将员工加入用户组
        /// </summary>
        public void AddEmployeeToGroups(string employeetypeid, params int[] groups)
        {
            try
            {
                // A null or empty group list does not send empty XML. It switches to a different
                // procedure that receives only the employee type ID.
                if (groups != null && groups.Length > 0)
                {
                    StringBuilder sb = new StringBuilder(512);
                    sb.Append("<Root>");
                    foreach (int item in groups)
                    {
                        // For groups {2,9} this builds <Root><Group ID="2"/><Group
                        // ID="9"/></Root>. The 512-character initial capacity only sizes the
                        // buffer, which grows for longer lists.
                        sb.AppendFormat("<Group ID=\"{0}\"/>", item);
                    }
                    sb.Append("</Root>");
                    string procName = "spCRM_AddEmployeeToUserGroup_2";
                    using (DbCommand dc = this.DbInstance.GetStoredProcCommand(procName))
                    {
                        DbInstance.AddInParameter(dc, "@EmployeeTypeID", DbType.String, employeetypeid);
                        DbInstance.AddInParameter(dc, "@GroupXML", DbType.String, sb.ToString());
                        DbInstance.ExecuteNonQuery(dc);
                    }
                }
                else
                {
                    // This branch calls the clear procedure with just the employee type ID, and no
                    // group XML is sent.
                    using (DbCommand dc = this.DbInstance.GetStoredProcCommand("spCRM_ClearEmployeeUserGroup"))
                    {
                        DbInstance.AddInParameter(dc, "@EmployeeTypeID", DbType.String, employeetypeid);
                        DbInstance.ExecuteNonQuery(dc);
                    }
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据用户组找员工数据
        /// </summary>
        public DataTable SelectEmployeesByGroup(int groupId)
        {
            try
            {
                // The groupId is formatted into the SQL as a numeric literal. Employees are
                // matched when their TypeID equals the UserTypeID of a map row for this template,
                // and only Name and TypeID are returned.
                string sql = string.Format(@"SELECT  b.Name ,
                                                                                                b.TypeID
                                                                                        FROM    CRM_UserLimitTempletMap a
                                                                                                INNER JOIN CRM_Employee b ON a.UserTypeID = b.TypeID
                                                                                                WHERE a.LimitTempletID={0}", groupId);
                DataSet dataset = DbInstance.ExecuteDataSet(CommandType.Text, sql);

                return dataset.Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 设置员工与用户组的关系
        /// </summary>
        /// <param name="employees">员工id数组</param>
        public void SetGroupEmployees(int groupId, params string[] employees)
        {
            try
            {
                // Each employee ID is wrapped as an Employee element, and the elements are joined
                // with no separator. {"E1","E2"} gives <Root><Employee TypeID="E1"/><Employee
                // TypeID="E2"/></Root>. An empty array still calls the procedure with
                // <Root></Root>, unlike AddEmployeeToGroups, which branches on an empty list.
                var xmlStr = string.Format("<Root>{0}</Root>", string.Join("", employees.Select(str => "<Employee TypeID=\"" + str + "\"/>")));
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("spCRM_SetGroupCoEmployee"))
                {
                    DbInstance.AddInParameter(dc, "@GroupId", DbType.Int32, groupId);
                    DbInstance.AddInParameter(dc, "@EmployeeXML", DbType.String, xmlStr);
                    DbInstance.ExecuteNonQuery(dc);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            }
        }

        /// <summary>
        /// 复制用户组
        /// </summary>
        public int GroupCopy(int groupId, string groupName)
        {
            try
            {
                using (DbCommand dc = this.DbInstance.GetStoredProcCommand("spCRM_GroupCopy"))
                {
                    DbInstance.AddInParameter(dc, "@GroupID", DbType.Int32, groupId);
                    DbInstance.AddInParameter(dc, "@GroupName", DbType.String, groupName);
                    // The procedure's result comes back through the @ErrCode output parameter and
                    // not as a row or a return value.
                    DbInstance.AddOutParameter(dc, "@ErrCode", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dc);
                    // The code is returned to the caller uninterpreted. Convert.ToInt32 throws for
                    // DBNull, and that case is logged and wrapped by the general handler.
                    return System.Convert.ToInt32(DbInstance.GetParameterValue(dc, "@ErrCode"));
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException psEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, psEx));
                throw new ProgramException(psEx.Message, null, -1);
            }
            catch (System.Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message, null, -1);
            } 
        }
    }
}
