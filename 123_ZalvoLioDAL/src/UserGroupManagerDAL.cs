/*
 * Reads and writes user groups, stored as rows of dbo.CRM_LimitTempletNew, and the map table
 * CRM_UserLimitTempletMap that links employee type IDs to those groups. Each method sends SQL text
 * or a stored procedure call through the inherited DbInstance, and returns a DataTable, a single
 * DataRow, a bool, a new ID or nothing. Membership is set from two sides: AddEmployeeToGroups sets
 * one employee's groups and SetGroupEmployees sets one group's employees, each by passing an XML
 * string to a stored procedure. Every method uses the same three catch blocks, so a caller only
 * ever receives a CrmCustomException or a ProgramException.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// 用户组数据访问类
    /// </summary>
    public class UserGroupManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取用户组列表
        /// </summary>
        /// <returns>用户组列表</returns>
        public DataTable SelectUserGroups()
        {
            // Only template rows (IsTemplet=1) are listed, newest first, because the ID is ordered
            // descending.
            try
            {
                string sql = @"SELECT ID,EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                            FROM dbo.CRM_LimitTempletNew WHERE IsTemplet=1
                            ORDER BY ID DESC;";
                // Tables[0] is the first result set of the batch. This single SELECT produces only
                // that one table.
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                // The catch order matters. CrmCustomException is rethrown with a bare throw, which
                // keeps its stack trace, before the generic Exception clause below can wrap it.
                throw;
            }
            catch (DbException dbEx)
            {
                // The log gets the full exception text under a localized header. The
                // ProgramException thrown next carries only the message, so details such as the
                // stack trace exist only in the log.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                // This is the fallback for any failure that is neither a CrmCustomException nor a
                // DbException. It is logged under a different header than database errors.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取用户组列表
        /// </summary>
        /// <param name="userTypeID">导入的用户工号</param>
        /// <returns>用户组表</returns>
        public DataTable SelectUserGroups(string userTypeID)
        {
            try
            {
                // The user-type condition sits in the ON clause rather than in WHERE, so every
                // template row is kept even when the user type has no mapping. IsBind is 1 when a
                // map row joined, and 0 when none did, because ISNULL turns the missing
                // LimitTempletID into 0.
                string sql = @"SELECT  a.* ,
                                    ( CASE ISNULL(b.LimitTempletID, 0)
                                        WHEN 0 THEN 0
                                        ELSE 1
                                      END ) IsBind
                            FROM    dbo.CRM_LimitTempletNew AS a
                                    LEFT JOIN dbo.CRM_UserLimitTempletMap AS b ON a.ID = b.LimitTempletID AND b.UserTypeID = @UserTypeID
                            WHERE    a.IsTemplet=1";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The user type is sent as a parameter, and the SQL text stays constant.
                    DbInstance.AddInParameter(command, "@UserTypeID", DbType.String, userTypeID);
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取用户组
        /// </summary>
        /// <param name="id">用户组ID</param>
        /// <returns>用户组</returns>
        public DataRow SelectUserGroup(int id)
        {
            try
            {
                // The integer ID is formatted straight into the WHERE clause. For example, id 12
                // gives "WHERE ID=12".
                string sql = string.Format(@"SELECT ID,EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                            FROM dbo.CRM_LimitTempletNew WHERE ID={0}", id);
                DataTable table = DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
                // When no group has that ID, the method returns null instead of throwing, so
                // callers must check for null.
                return table.Rows.Count > 0 ? table.Rows[0] : null;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取用户组列表
        /// </summary>
        /// <param name="groupName">用户组名称</param>
        /// <returns>用户组列表</returns>
        public DataTable SelectUserGroupList(string groupName)
        {
            try
            {
                // This list is not limited to template rows, unlike SelectUserGroups. It drops
                // only rows whose Name is an empty string.
                string sql = @"SELECT ID,EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                             FROM dbo.CRM_LimitTempletNew where Name<>''";
                // An empty groupName adds no name filter, so every row with a non-empty name comes
                // back.
                if (groupName != "")
                {
                    // The pattern is built on the server around the parameter. For example,
                    // "Sales" matches any name containing "Sales".
                    sql += " And Name like '%'+@name+'%'";
                }
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // This must test the same condition as the SQL append above. The @name
                    // parameter is added only when the placeholder exists in the text.
                    if (groupName != "")
                    {
                        DbInstance.AddInParameter(command, "@name", DbType.String, groupName);
                    }
                    return DbInstance.ExecuteDataSet(command).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取使用中的用户组关系
        /// </summary>
        /// <returns>获取使用中的用户组关系由：EmployeeTypeID,GroupName,GroupID</returns>
        public DataTable SelectUsedGroups()
        {
            try
            {
                // Inner joins keep only employees that have at least one map row whose group still
                // exists. There is one result row per mapping, so an employee in two groups
                // appears twice.
                string sql = @"SELECT a.typeId,c.id AS groupId,c.name AS groupName   
                            FROM CRM_Employee a INNER JOIN CRM_UserLimitTempletMap b ON a.typeId=b.userTypeId   
                            INNER JOIN CRM_LimitTempletNew c ON b.limitTempletId=c.id";
                return DbInstance.ExecuteDataSet(CommandType.Text, sql).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 插入用户组
        /// </summary>
        /// <param name="newGroup">用户组</param>
        /// <returns>用户组ID</returns>
        public int InsertUserGroup(UserGroupInfo newGroup)
        {
            try
            {
                // The new group always starts with IsDefault 0, an empty CanViewEmpStyleID and
                // MsgCount 0. Only EmployeeTypeID, Name and IsTemplet come from the caller.
                string sql = @"
                            INSERT INTO dbo.CRM_LimitTempletNew
                                    ( EmployeeTypeID ,
                                      Name ,
                                      IsDefault ,
                                      IsTemplet ,
                                      CanViewEmpStyleID ,
                                      MsgCount
                                    )
                            VALUES  ( @EmployeeTypeID , -- EmployeeTypeID - varchar(30)
                                      @Name , -- Name - varchar(30)
                                      0 , -- IsDefault - tinyint
                                      @IsTemplet , -- IsTemplet - tinyint
                                      '' , -- CanViewEmpStyleID - varchar(200)
                                      0  -- MsgCount - int
                                    )
                            SET @ID=@@IDENTITY;
                            
                            --公司平台权限
                            if exists(select 1 from CRM_UserLimitTempletMap where UserTypeID=@EmployeeTypeID)
                            begin
	                            declare @columntypeid varchar(30),@right varchar(20)
	                            declare cursor_bbsRight cursor for
	                            SELECT ColumnTypeID,[Right] FROM CRM_BbsRightTempletDetail where TempletID in (select LimitTempletID from CRM_UserLimitTempletMap where UserTypeID=@EmployeeTypeID)
	
	                            OPEN cursor_bbsRight
	                            FETCH NEXT FROM cursor_bbsRight 
	                            INTO @columntypeid,@right
	
	                            while @@FETCH_STATUS=0
	                            begin
		                            if exists(select 1 from CRM_BbsRight where EmployeeTypeID=@EmployeeTypeID and ColumnTypeID=@columntypeid)
			                            update CRM_BbsRight set [Right]=replicate('0', 15-len(dbo.dec2bin(dbo.bin2dec([Right])|dbo.bin2dec(@right))))+dbo.dec2bin(dbo.bin2dec([Right])|dbo.bin2dec(@right)) where EmployeeTypeID=@EmployeeTypeID and ColumnTypeID=@columntypeid
		                            else
			                            insert into CRM_BbsRight(EmployeeTypeID,ColumnTypeID,[Right]) values (@EmployeeTypeID,@columntypeid,@right)

		                            FETCH NEXT FROM cursor_bbsRight INTO @columntypeid,@right
	                            end
	
	                            CLOSE cursor_bbsRight
	                            DEALLOCATE cursor_bbsRight


                                delete from CRM_UserLimitTempletMap where UserTypeID=@EmployeeTypeID
                            end
                    ";
                // The batch is sent as one command, so the insert, the ID capture and the
                // permission merge run together in one round trip.
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // @EmployeeTypeID is used three ways in the batch: as the new row's column
                    // value, to find that type's existing map rows, and as the key into
                    // CRM_BbsRight.
                    DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, newGroup.EmployeeTypeID);
                    DbInstance.AddInParameter(command, "@Name", DbType.String, newGroup.Name);
                    DbInstance.AddInParameter(command, "@IsTemplet", DbType.Boolean, newGroup.IsTemplet);
                    // @ID is filled by "SET @ID=@@IDENTITY" directly after the INSERT. That runs
                    // before the later inserts in the batch, which could otherwise change
                    // @@IDENTITY.
                    DbInstance.AddOutParameter(command, "@ID", DbType.Int32, 0);

                    // If the employee type already has map rows, the batch goes on after the
                    // insert. A cursor walks CRM_BbsRightTempletDetail for every template that
                    // type is mapped to. Each template's [Right] string is merged into
                    // CRM_BbsRight with a bitwise OR of the bin2dec values, turned back through
                    // dec2bin and left-padded with '0' to 15 characters. For example, a merged
                    // "101" gets twelve zeros in front. After that, the type's map rows are
                    // deleted. The delete has to come after the cursor, because the cursor reads
                    // those same rows.
                    DbInstance.ExecuteNonQuery(command);
                    // The output parameter comes back as an object and is cast to int. This is the
                    // identity value of the newly inserted group row.
                    return (int)DbInstance.GetParameterValue(command, "@ID");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新用户组
        /// </summary>
        /// <param name="id">用户组ID</param>
        /// <param name="name">用户组名称</param>
        public void UpdateUserGroup(int id, string name)
        {
            try
            {
                // Only the name changes. If no row has the given ID, nothing is updated and no
                // error is raised, because the affected-row count is not checked.
                string sql = "UPDATE dbo.CRM_LimitTempletNew SET Name=@Name WHERE ID=@ID";
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    // The method does not check for duplicates here. Callers can use IsExist with
                    // the same ID to rule out a clash with another group's name.
                    DbInstance.AddInParameter(command, "@Name", DbType.String, name);
                    DbInstance.AddInParameter(command, "@ID", DbType.Int32, id);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 从人员组中应用权限到用户组
        /// </summary>
        /// <param name="id">用户组ID</param>
        /// <param name="name">用户组名称</param>
        public void ApplyEmployeeGroupToUserGroup(int id, string name)
        {
            try
            {
                // All of this method's work is done by the stored procedure. This code only passes
                // the group ID and name to it.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_ApplyEmployeeGroupToUserGroup"))
                {
                    DbInstance.AddInParameter(command, "@GroupID", DbType.Int32, id);
                    DbInstance.AddInParameter(command, "@Name", DbType.String, name);
                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除用户组
        /// </summary>
        /// <param name="ids">用户组ID集合</param>
        public void DeleteUserGroups(params int[] ids)
        {
            try
            {
                // The dependent rows in the permission, map and special-right tables are removed
                // first, and the group rows last. Each statement uses the same comma-joined ID
                // list. For example, ids {3, 7} give "IN(3,7)" in all eight statements.
                // WF_FlowRangeRight rows match on UserID, but only those flagged IsTemp=1.
                string sql = string.Format(@"
                                            DELETE dbo.CRM_Limit WHERE LimitTempletID IN({0});
                                            DELETE dbo.CRM_UserLimitTempletMap WHERE LimitTempletID IN({0});
                                            DELETE dbo.CRM_InterunitStyleRight WHERE ObjectBID IN({0});
                                            DELETE dbo.CRM_LimitSpecial WHERE LimitTempletID IN({0});
                                            DELETE dbo.CRM_DataRight WHERE ObjectID IN({0});
                                            DELETE dbo.WF_FlowRangeRight WHERE UserID IN({0}) AND IsTemp=1;
                                            DELETE dbo.CRM_BbsRightTempletDetail WHERE TempletID IN({0});
                                            DELETE dbo.CRM_LimitTempletNew WHERE ID IN({0});
                                            ", string.Join(",", ids));
                // All eight DELETE statements go out as one batch through a single ExecuteNonQuery
                // call.
                DbInstance.ExecuteNonQuery(CommandType.Text, sql);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 判断用户组是否存在
        /// </summary>
        /// <param name="name">用户组名称</param>
        /// <param name="id">用户组ID，如果提供则不比较这个ID</param>
        /// <returns>已存在返回true；不存在返回false</returns>
        public bool IsExist(string name, int? id = null)
        {
            try
            {
                // When an ID is given, the group itself is excluded from the search, so renaming a
                // group to its own name is not reported as a clash. For example, id 5 appends "AND
                // ID<>5". Rows that are not templates never count.
                string sql = string.Format("SELECT TOP 1 1 FROM dbo.CRM_LimitTempletNew WHERE IsTemplet=1 AND Name=@Name {0}",
                                           id.HasValue ? "AND ID<>" + id : string.Empty);
                using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(command, "@Name", DbType.String, name);
                    // "TOP 1 1" returns the value 1 when any row matches. With no match there is
                    // no result row, ExecuteScalar yields null, and the method returns false.
                    return DbInstance.ExecuteScalar(command) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 加入组
        /// </summary>
        /// <param name="employeetypeid">人员ID</param>
        /// <param name="groups">组ID集合</param>
        public void AddEmployeeToGroups(string employeetypeid, params int[] groups)
        {
            try
            {
                // A null or empty group list takes the else branch instead of calling the
                // procedure.
                if (groups != null && groups.Length > 0)
                {
                    // 512 is only the starting capacity. The builder grows as needed for long
                    // group lists.
                    StringBuilder sb = new StringBuilder(512);
                    // For groups {3, 7} the string becomes <Root><Group ID="3"/><Group
                    // ID="7"/></Root>. The stored procedure receives it as a plain string
                    // parameter.
                    sb.Append("<Root>");
                    foreach (int group in groups)
                    {
                        sb.AppendFormat(@"<Group ID=""{0}""/>", group);
                    }
                    sb.Append("</Root>");

                    using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_AddEmployeeToUserGroup"))
                    {
                        DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, employeetypeid);
                        DbInstance.AddInParameter(command, "@GroupXML", DbType.String, sb.ToString());

                        DbInstance.ExecuteNonQuery(command);
                    }
                }
                else
                {
                    // With no groups given, every map row for this employee type is deleted. In
                    // effect, passing an empty list removes the employee from all groups.
                    string sql = @"
                        DELETE 
		                    CRM_UserLimitTempletMap 		
                        WHERE 
	                        UserTypeID=@EmployeeTypeID  ;
                    ";
                    using (DbCommand command = DbInstance.GetSqlStringCommand(sql))
                    {
                        DbInstance.AddInParameter(command, "@EmployeeTypeID", DbType.String, employeetypeid);
                        DbInstance.ExecuteNonQuery(command);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取用户组内的人员
        /// </summary>
        /// <param name="groupId">组ID</param>
        /// <returns>人员列表</returns>
        public DataTable SelectEmployeesByGroup(int groupId)
        {
            try
            {
                // The group ID is formatted into the SQL text. The inner join drops map rows whose
                // UserTypeID has no matching CRM_Employee row.
                return DbInstance.ExecuteDataSet(CommandType.Text, string.Format(@"SELECT  b.Name ,
                                                                                                b.TypeID
                                                                                        FROM    CRM_UserLimitTempletMap a
                                                                                                INNER JOIN CRM_Employee b ON a.UserTypeID = b.TypeID
                                                                                                WHERE a.LimitTempletID={0}", groupId)).Tables[0];
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 为组设置人员
        /// </summary>
        /// <param name="groupId">组ID</param>
        /// <param name="employees">人员列表</param>
        public void SetGroupEmployees(int groupId, params string[] employees)
        {
            try
            {
                // Each employee type ID becomes one element. For example, {"a","b"} gives
                // <Root><Employee TypeID="a"/><Employee TypeID="b"/></Root>, and an empty array
                // gives <Root></Root>. If employees is null, Select throws ArgumentNullException,
                // which the generic catch wraps in a ProgramException.
                string xml = string.Format(@"<Root>{0}</Root>",
                                          string.Join("", employees.Select(str => "<Employee TypeID=\"" + str + "\"/>")));
                // The stored procedure receives the whole employee list for the group in one call,
                // as the XML string built above.
                using (DbCommand command = DbInstance.GetStoredProcCommand("spCRM_SetGroupCoEmployee"))
                {
                    DbInstance.AddInParameter(command, "@GroupId", DbType.Int32, groupId);
                    DbInstance.AddInParameter(command, "@EmployeeXML", DbType.String, xml);

                    DbInstance.ExecuteNonQuery(command);
                }
            }
            catch (CrmCustomException)
            {
                // Exceptions are handled the same way as in every other method: custom ones pass
                // through unchanged, and everything else is logged and wrapped in a
                // ProgramException.
                throw;
            }
            catch (DbException dbEx)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbEx));
                throw new ProgramException(dbEx.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
