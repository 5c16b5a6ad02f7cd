/*
 * Reads and writes custom email groups and their members in SQL Server through DbInstance. Groups
 * live in Crm_EmailGroup, keyed by an identity ID and scoped by Owner and GroupType. Members live
 * in Crm_EmailGroupMembers, linked by GroupID and a MemberTypeID. The member queries join that
 * MemberTypeID to linkman, interunit or employee rows according to the group's type. Each method
 * builds and runs its own command, so calls share no state. Every method passes CrmCustomException
 * through and logs any DbException or other exception before rethrowing it as a ProgramException
 * that carries only the message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Common;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.PubBusiness.Email
{
    /// <summary>
    /// Declares no fields; every method creates, runs and disposes its own command within the call.
    /// </summary>
    public class MailGroupManageDAL : CrmDalBase
    {
        #region Group_Insert
        /// <summary>
        /// 创建自定义组
        /// </summary>
        /// <param name="currenttypeid">创建人</param>
        /// <param name="newgroup">自定义组</param>
        public int InsertGroup(string currenttypeid, MailGroupInfo newgroup)
        {
            try
            {
                // The batch inserts the row and assigns @@IDENTITY to the output parameter
                // @GROUPID in the same command, so the new ID comes back without a second query.
                string sql = @"INSERT INTO dbo.Crm_EmailGroup
                            ( [Name] ,
                              Owner ,
                              GroupType
                            )
                    VALUES  ( @Name , 
                              @Owner , 
                              @GroupType
                            )
                    SET @GROUPID =@@IDENTITY;
                    ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, newgroup.Name);
                    // The owner column is filled from currenttypeid, not from anything on
                    // newgroup, so the caller decides whose group this becomes.
                    DbInstance.AddInParameter(cmd, "@Owner", DbType.String, currenttypeid);
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, newgroup.GroupType);
                    // Size 4 matches the four bytes of an Int32; the output value can only be read
                    // once ExecuteNonQuery has run.
                    DbInstance.AddOutParameter(cmd, "@GROUPID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);

                    // Convert.ToInt32 turns the boxed output value into the new group's ID, which
                    // a caller can then pass to InsertGroupMembers.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@GROUPID"));
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as is so it does not fall through to the
                // Exception handler below and get wrapped.
                throw;
            }
            catch (DbException dbex)
            {
                // The log gets the full exception text, including its stack trace, while the
                // ProgramException thrown next carries only the message.
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region Group_Update
        /// <summary>
        /// Overwrites both name and type of the row with ID groupid; an ID that matches no row
        /// changes nothing and raises no error. Existing members are left as they are, so after a
        /// type change SelectGroupMembers joins them to the table for the new type.
        /// </summary>
        public void UpdateGroup(int groupid, string newName, CrmBizObjectType newType)
        {
            try
            {
                string sql = @"UPDATE dbo.Crm_EmailGroup SET [Name]=@Name,GroupType=@GroupType WHERE ID=@GroupID";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, newName);
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, newType);
                    DbInstance.AddInParameter(cmd, "@GroupID", DbType.Int32, groupid);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region Group_Delete
        /// <summary>
        /// The IDs are joined into one IN list used by both statements, e.g. DeleteGroups(3, 7)
        /// gives IN(3,7). Members are deleted before their groups, so no member row is left
        /// pointing at a removed group. An empty array gives IN(), which SQL Server rejects, so the
        /// call ends in a ProgramException.
        /// </summary>
        public void DeleteGroups(params int[] groupids)
        {
            try
            {
                string sql = string.Format(@"DELETE dbo.Crm_EmailGroupMembers WHERE GroupID IN({0});
                                            DELETE dbo.Crm_EmailGroup WHERE ID IN({0});", string.Join(",", groupids));
                // Both DELETE statements run as a single batch through one ExecuteNonQuery call.
                DbInstance.ExecuteNonQuery(CommandType.Text, sql);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion

        #region Group_Select

        /// <summary>
        /// 判断自定义组是否存在
        /// </summary>
        /// <param name="usertypeid">创建人</param>
        /// <param name="groupName">自定义组名称</param>
        /// <param name="groupType">自定义组类型：联系人，内部人员</param>
        /// <param name="groupid">自定义组ID</param>
        /// <returns>True：已存在； False：未存在</returns>
        public bool IsExist(string usertypeid, CrmBizObjectType groupType, string groupName, int? groupid = null)
        {
            try
            {
                // When groupid is given, as when a group is renamed, AND ID<>groupid is formatted
                // into the SQL so the group does not count as its own duplicate. For example,
                // groupid 5 adds AND ID<>5. Without it, all of the owner's groups of that type are
                // checked.
                string sql = string.Format(@"SELECT 1 FROM dbo.Crm_EmailGroup WHERE GroupType=@GroupType And  [Name]=@Name AND [Owner]=@Owner {0}", groupid.HasValue ? string.Format("AND ID<>{0}", groupid.Value) : string.Empty);
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, groupName);
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, groupType);
                    DbInstance.AddInParameter(cmd, "@Owner", DbType.String, usertypeid);

                    // ExecuteScalar returns null when no row matches; any matching row selects the
                    // constant 1, so the result is true.
                    return DbInstance.ExecuteScalar(cmd) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取自定义组
        /// </summary>
        /// <param name="groupid">自定义组ID</param>
        /// <returns></returns>
        public DataRow SelectGroup(int groupid)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT ID,Name,[Owner],GroupType FROM dbo.Crm_EmailGroup WHERE ID=@ID"))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, groupid);

                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Returns the first row, or null when the ID is unknown, so callers must check
                    // for null before reading columns.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取创建的自定义组
        /// </summary>
        /// <param name="usertypeid">创建人</param>
        /// <returns></returns>
        public DataTable SelectGroups(string usertypeid, CrmBizObjectType groupType)
        {
            try
            {
                // Filters on both type and owner; the owner value is bound to the parameter named
                // @EmployeeID, which here holds usertypeid.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT ID,Name,[Owner],GroupType FROM dbo.Crm_EmailGroup WHERE GroupType=@GroupType AND Owner=@EmployeeID"))
                {
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, groupType);
                    DbInstance.AddInParameter(cmd, "@EmployeeID", DbType.String, usertypeid);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// Returns the same columns as the overload above, but for the owner's groups of every
        /// type.
        /// </summary>
        public DataTable SelectGroups(string usertypeid)
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT ID,Name,[Owner],GroupType FROM dbo.Crm_EmailGroup WHERE Owner=@Owner"))
                {
                    DbInstance.AddInParameter(cmd, "@Owner", DbType.String, usertypeid);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取自定义组成员
        /// </summary>
        /// <param name="groupid">自定义组ID</param>
        /// <returns></returns>
        public DataTable SelectGroupMembers(int groupid)
        {
            try
            {
                // The batch reads the group's type into @GroupType and then runs one of three
                // member queries. For 'linkman' it joins CRM_LinkMan and takes OfficeEMail,
                // falling back to PersonEMail when OfficeEMail is null or empty. For 'interunit'
                // it joins CRM_Interunit, and any other non-empty type joins CRM_Employee. An
                // unknown group ID leaves @GroupType null, so the result is a one-column table
                // holding 1, without MemberName or MailAddress columns.
                string sql = @"DECLARE @GroupType VARCHAR(50) ;

                                SELECT  @GroupType = GroupType
                                FROM    dbo.Crm_EmailGroup
                                WHERE   ID = @GroupID ;

                                IF ISNULL(@GroupType, '') =''
                                    SELECT  1
                                ELSE IF @GroupType = 'linkman' 
                                    BEGIN
                                        SELECT  a.ID ,
                                                a.GroupID ,
                                                b.Name AS MemberName ,
                                                b.TypeID AS MemberTypeId,
                                                (CASE ISNULL(b.OfficeEMail,'') WHEN '' THEN b.PersonEMail ELSE b.OfficeEMail END) AS MailAddress 
                                        FROM    Crm_EmailGroupMembers AS a
                                                INNER JOIN dbo.CRM_LinkMan AS b ON a.MemberTypeID = b.TypeID
                                                WHERE a.GroupID=@GroupID

                                    END
                                ELSE IF @GroupType = 'interunit'
                                    BEGIN
                                        SELECT  a.ID ,
                                                a.GroupID ,
                                                b.Name AS MemberName ,
                                                b.TypeID AS MemberTypeId,
                                                b.Email AS MailAddress
                                        FROM    Crm_EmailGroupMembers AS a
                                                INNER JOIN dbo.CRM_Interunit AS b ON a.MemberTypeID = b.TypeID
                                                WHERE a.GroupID=@GroupID
                                    END
                                ELSE 
                                    BEGIN
                                        SELECT  a.ID ,
                                                a.GroupID ,
                                                b.Name AS MemberName ,
                                                b.TypeID AS MemberTypeId,
                                                b.Email AS MailAddress
                                        FROM    Crm_EmailGroupMembers AS a
                                                INNER JOIN dbo.CRM_Employee AS b ON a.MemberTypeID = b.TypeID
                                                WHERE a.GroupID=@GroupID
                                    END";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@GroupID", DbType.Int32, groupid);

                    // Each branch of the batch yields one result set, which becomes Tables[0].
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取自定义组成员
        /// </summary>
        /// <param name="groupids">自定义组ID集合</param>
        /// <param name="exceluedmbrs">排除的成员TypeID</param>
        /// <returns></returns>
        public DataTable SelectGroupMembers(int[] groupids, string[] exceluedmbrs)
        {
            // Only groupids[0] decides whether any members are listed; each listed group is
            // joined to the table of its own type. groupids must not be empty, or indexing it
            // throws.
            try
            {
                // One parameter name per excluded member, e.g. two exclusions give @exceluedmbr0
                // and @exceluedmbr1; the loop below binds values to the same names in the same
                // order.
                List<string> paramNames = new List<string>();
                for (int i = 0; i < exceluedmbrs.Length; i++)
                {
                    paramNames.Add(string.Format("@exceluedmbr{0}", i));
                }

                // {0} becomes the quoted ID list, e.g. groupids {3, 7} gives '3','7'. {1} becomes
                // an AND b.TypeID NOT IN(...) clause over the generated parameter names, or
                // nothing when there are no exclusions. The three member queries are combined with
                // UNION ALL under one column set, and each filters on g.GroupType. The employee
                // query takes every type other than empty, 'linkman' and 'interunit'.
                string sql = string.Format(@"DECLARE @GroupType VARCHAR(50) ;

                                SELECT  @GroupType = GroupType
                                FROM    dbo.Crm_EmailGroup
                                WHERE   ID = @GroupID ;

                                IF ISNULL(@GroupType, '') =''
                                    SELECT  1
                                ELSE 
                                    BEGIN
                                        SELECT  a.ID ,
                                                a.GroupID ,
                                                b.Name AS MemberName ,
                                                b.TypeID AS MemberTypeId,
                                                (CASE ISNULL(b.OfficeEMail,'') WHEN '' THEN b.PersonEMail ELSE b.OfficeEMail END) AS MailAddress 
                                        FROM    Crm_EmailGroupMembers AS a
                                                INNER JOIN dbo.Crm_EmailGroup AS g ON a.GroupID = g.ID
                                                INNER JOIN dbo.CRM_LinkMan AS b ON a.MemberTypeID = b.TypeID
                                                WHERE g.GroupType = 'linkman' AND a.GroupID IN ({0}) {1}
                                        UNION ALL
                                        SELECT  a.ID ,
                                                a.GroupID ,
                                                b.Name AS MemberName ,
                                                b.TypeID AS MemberTypeId,
                                                b.Email AS MailAddress
                                        FROM    Crm_EmailGroupMembers AS a
                                                INNER JOIN dbo.Crm_EmailGroup AS g ON a.GroupID = g.ID
                                                INNER JOIN dbo.CRM_Interunit AS b ON a.MemberTypeID = b.TypeID
                                                WHERE g.GroupType = 'interunit' AND a.GroupID IN ({0}) {1}
                                        UNION ALL
                                        SELECT  a.ID ,
                                                a.GroupID ,
                                                b.Name AS MemberName ,
                                                b.TypeID AS MemberTypeId,
                                                b.Email AS MailAddress
                                        FROM    Crm_EmailGroupMembers AS a
                                                INNER JOIN dbo.Crm_EmailGroup AS g ON a.GroupID = g.ID
                                                INNER JOIN dbo.CRM_Employee AS b ON a.MemberTypeID = b.TypeID
                                                WHERE g.GroupType NOT IN ('', 'linkman', 'interunit') AND a.GroupID IN ({0}) {1}
                                    END", string.Join(",", groupids.Select(groupid => string.Concat("'", groupid, "'"))), exceluedmbrs.Length != 0 ? " AND b.TypeID NOT IN(" + string.Join(",", paramNames) + ")" : "");
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@GroupID", DbType.Int32, groupids[0]);//目的是sql验证通过
                    // Binds each excluded TypeID to the name generated for the same index, so the
                    // NOT IN clause gets one value per placeholder.
                    for (int i = 0; i < exceluedmbrs.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("@exceluedmbr{0}", i), DbType.String, exceluedmbrs[i]);
                    }

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        #endregion

        #region GroupMember_Insert
        /// <summary>
        /// 添加组成员
        /// </summary>
        /// <param name="isOverride">是否覆盖原成员</param>
        /// <param name="membertypeids">成员MemberTypeId集合</param>
        public void InsertGroupMembers(int groupid, bool isOverride, params string[] membertypeids)
        {
            try
            {
                // Builds one Member element per ID, e.g. IDs A1 and B2 give <Root><Member
                // TypeId="A1"/><Member TypeId="B2"/></Root>. No IDs give an empty <Root></Root>,
                // which inserts nothing.
                string xml = string.Format("<Root>{0}</Root>", string.Join("", membertypeids.Select(str => string.Format("<Member TypeId=\"{0}\"/>", str))));

                // When isOverride is true, the group's members are deleted first, so the list
                // replaces them; with an empty list the group is simply cleared. Otherwise the NOT
                // IN filter adds only IDs the group does not yet hold. That filter checks rows
                // already in the table, not the XML, so a TypeId listed twice in one call is
                // inserted twice. OPENXML flag 1 maps the TypeId attribute, and
                // SP_XML_REMOVEDOCUMENT releases the parsed document handle.
                string sql = string.Format(@"DECLARE @XMLHANDLER INT;
                            EXEC SP_XML_PREPAREDOCUMENT @XMLHANDLER OUTPUT,@XML;
                            {0}
                            INSERT INTO dbo.Crm_EmailGroupMembers
                                    (GroupID,MemberTypeID )
                            SELECT @GroupId,TypeId FROM OPENXML(@XMLHANDLER,'/Root/Member',1) WITH(TypeId VARCHAR(30))
                            WHERE TypeId NOT IN(SELECT MemberTypeID FROM dbo.Crm_EmailGroupMembers WHERE GroupID=@GroupId);

                            EXEC SP_XML_REMOVEDOCUMENT @XMLHANDLER;", isOverride ? "DELETE dbo.Crm_EmailGroupMembers WHERE GroupID=@GroupId;" : string.Empty);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@XML", DbType.String, xml);
                    DbInstance.AddInParameter(cmd, "@GroupId", DbType.Int32, groupid);

                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
