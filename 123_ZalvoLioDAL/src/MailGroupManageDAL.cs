/*
 * Stores e-mail groups in Crm_EmailGroup and their members in Crm_EmailGroupMembers, running SQL
 * through DbInstance commands. Creating groups, checking for name clashes and listing groups are
 * scoped to the current user's TypeID as Owner, while lookups, updates and deletes act on whatever
 * IDs they are given. Member queries choose the joined table from the group's GroupType: 'linkman'
 * joins CRM_LinkMan, 'interunit' joins CRM_Interunit, and any other non-empty type joins
 * CRM_Employee. Every method handles errors the same way: CrmCustomException passes through
 * unchanged, while database and other exceptions are logged and rethrown as ProgramException
 * carrying only the message.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;

using ZalvoLio.Model;
using ZalvoLio.Frame.Db;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Each public method builds one command, runs one SQL batch and returns plain ADO.NET results
    /// (an ID, a bool, a DataRow or a DataTable) rather than model objects.
    /// </summary>
    public class MailGroupManageDAL : CrmDalBase
    {
        /// <summary>
        /// 创建群组
        /// </summary>
        /// <param name="newgroup"></param>
        /// <returns></returns>
        public int InsertGroup(MailGroupInfo newgroup)
        {
            // The catch clauses below are shared by every method, and their order matters:
            // CrmCustomException is caught first so that it is neither logged nor wrapped by the
            // two later clauses.
            try
            {
                // The insert and the copy of @@IDENTITY into the @GROUPID output parameter run in
                // one batch, so the new ID comes back without a second query.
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
                    // Owner comes from the current user, not from newgroup; SelectGroups and
                    // IsExist filter on this same value, so a group is only listed for the user
                    // who created it.
                    DbInstance.AddInParameter(cmd, "@Owner", DbType.String, CurrentUserInfo.TypeID);
                    // GroupType is stored as text, and the member queries later compare it against
                    // 'linkman' and 'interunit' to pick the source table.
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, newgroup.GroupType);
                    // The output parameter has no value until ExecuteNonQuery has run the batch;
                    // the size of 4 bytes fits an Int32.
                    DbInstance.AddOutParameter(cmd, "@GROUPID", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(cmd);

                    // Reads the output parameter back as the new group's ID; for example, if the
                    // server assigns identity 17, the method returns 17.
                    return Convert.ToInt32(DbInstance.GetParameterValue(cmd, "@GROUPID"));
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, and this exception type is
                // deliberately not logged here.
                throw;
            }
            catch (DbException dbex)
            {
                // Logs the localized data-access text followed by the full exception, then throws
                // ProgramException with only the message, so callers see neither the DbException
                // type nor its stack trace.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure, such as a conversion error, is logged under the unknown-error
                // text and wrapped in ProgramException in the same way.
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }

        }

        /// <summary>
        /// 修改组名
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="newName"></param>
        public void UpdateGroup(int groupid, string newName, CrmBizObjectType newType)
        {
            try
            {
                // The WHERE clause matches on ID alone, with no Owner condition; an ID that
                // matches no row updates nothing and raises no error.
                string sql = "UPDATE dbo.Crm_EmailGroup SET [Name]=@Name,GroupType=@GroupType WHERE ID=@GroupID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, newName);
                    // The enum is bound as a string in the same way as in IsExist and
                    // SelectGroups, so stored values line up with their GroupType comparisons.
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
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="groupids"></param>
        public void DeleteGroups(params int[] groupids)
        {
            try
            {
                // Member rows are deleted before the group rows in the same batch, so no members
                // are left pointing at removed group IDs. For example, DeleteGroups(3, 8) puts
                // IN(3,8) into both statements. A call with no IDs produces IN(), which the server
                // rejects, and the error reaches the caller as ProgramException.
                string sql = string.Format( @"DELETE dbo.Crm_EmailGroupMembers WHERE GroupID IN({0});
                                            DELETE dbo.Crm_EmailGroup WHERE ID IN({0});"
                    , string.Join(",", groupids));

                // The command has no parameters because the IDs are already part of the SQL text;
                // both DELETE statements run in this one call.
                DbInstance.ExecuteNonQuery(System.Data.CommandType.Text, sql);

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 判断要修改的组名是否重复
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="groupName"></param>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public bool IsExist(CrmBizObjectType groupType, string groupName, int? groupid = null)
        {
            try
            {
                // When groupid is given, that group's own row is excluded, so renaming a group to
                // its current name is not reported as a clash. For example, IsExist(type, "Sales",
                // 5) appends AND ID<>5, while omitting groupid checks every group of that type and
                // owner.
                string sql = string.Format("SELECT 1 FROM dbo.Crm_EmailGroup WHERE GroupType=@GroupType And  [Name]=@Name AND [Owner]=@Owner {0}"
                     , groupid.HasValue ? string.Format("AND ID<>{0}", groupid.Value) : string.Empty);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@Name", DbType.String, groupName);
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, groupType);
                    DbInstance.AddInParameter(cmd, "@Owner", DbType.String, CurrentUserInfo.TypeID);

                    // ExecuteScalar returns null when SELECT 1 matches no row, so any match yields
                    // true, and extra matches do not change the result.
                    return DbInstance.ExecuteScalar(cmd) != null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询组
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public DataRow SelectGroup(int groupid)
        {
            try
            {
                // The lookup is by ID alone, without the Owner filter that the list queries apply.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT ID,Name,[Owner],GroupType FROM dbo.Crm_EmailGroup WHERE ID=@ID"))
                {
                    DbInstance.AddInParameter(cmd, "@ID", DbType.Int32, groupid);
                    // The query's rows are in the first table of the returned DataSet.
                    DataTable dt = DbInstance.ExecuteDataSet(cmd).Tables[0];

                    // Returns null rather than throwing when the ID matches nothing, so callers
                    // must check for null; when rows exist, only the first is returned.
                    return dt.Rows.Count > 0 ? dt.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询组
        /// </summary>
        /// <returns></returns>
        public DataTable SelectGroups(CrmBizObjectType groupType)
        {
            try
            {
                // Filters on both type and current owner; when nothing matches, the result is an
                // empty table, not null.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT ID,Name,[Owner],GroupType FROM dbo.Crm_EmailGroup WHERE GroupType=@GroupType AND Owner=@EmployeeID"))
                {
                    DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, groupType);
                    DbInstance.AddInParameter(cmd, "@EmployeeID", DbType.String, CurrentUserInfo.TypeID);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns all of the current user's groups regardless of GroupType, with the same columns
        /// as the typed overload.
        /// </summary>
        public DataTable SelectGroups()
        {
            try
            {
                using (DbCommand cmd = DbInstance.GetSqlStringCommand("SELECT ID,Name,[Owner],GroupType FROM dbo.Crm_EmailGroup WHERE Owner=@Owner"))
                {
                    DbInstance.AddInParameter(cmd, "@Owner", DbType.String, CurrentUserInfo.TypeID);

                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询组成员列表
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public DataTable SelectGroupMembers(int groupid)
        {
            try
            {
                // The batch first reads the group's type into @GroupType. A missing group leaves
                // the variable NULL, which ISNULL turns into '', so both a missing group and an
                // empty type return a single row with the value 1 instead of member columns.
                // Otherwise exactly one branch runs. Linkman rows use OfficeEMail unless it is
                // NULL or empty, in which case PersonEMail is used: OfficeEMail '' with
                // PersonEMail set yields PersonEMail. Any type other than 'linkman' or 'interunit'
                // falls through to CRM_Employee.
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

                // Only @GroupID is bound, and the batch uses it both for the type lookup and for
                // each branch's member filter.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "@GroupID", DbType.Int32, groupid);
                    // Tables[0] holds whichever result the batch produced: member rows, or the
                    // one-column result of SELECT 1, so callers may need to check the columns.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询组员列表(可指定多个组)
        /// </summary>
        /// <param name="groupids"></param>
        /// <param name="exceluedmbrs"></param>
        /// <returns></returns>
        public DataTable SelectGroupMembers(int[] groupids, string[] exceluedmbrs)
        {
            try
            {
                // {0} is the list of group IDs, each wrapped in quotes; for example, {3, 8} gives
                // IN ('3','8'). {1} is either empty or a NOT IN clause on b.TypeID, with one
                // placeholder per excluded member, and it is added to all three UNION ALL
                // branches. Each branch joins Crm_EmailGroup so that every group is matched
                // against its own type, and the third branch's NOT IN ('', 'linkman', 'interunit')
                // also drops groups whose type is NULL, because NOT IN with NULL is never true.
                // Rows from the three branches are concatenated without removing duplicates.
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
                                    END"
                    , string.Join(",", groupids.Select(groupid => { return "'" + groupid + "'"; }))
                    , exceluedmbrs.Length > 0 ? string.Format(@" AND b.TypeID NOT IN({0})", string.Join(",", exceluedmbrs.Select((objid, index) => { return "@ExcludedMember" + index; }))) : "");

                // Null arrays throw before this point and an empty groupids throws on groupids[0];
                // in every such case the error reaches the caller as ProgramException.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // @GroupID only feeds the type check at the top of the batch, so the first
                    // group's type alone decides whether the union runs or the batch returns just
                    // SELECT 1.
                    DbInstance.AddInParameter(cmd, "@GroupID", DbType.Int32, groupids[0]);
                    // Each parameter name uses the same index as its placeholder in {1}, so the
                    // i-th excluded value binds to @ExcludedMember followed by i; the count and
                    // order here must stay in step with that string.
                    for (int i = 0; i < exceluedmbrs.Length; i++)
                    {
                        DbInstance.AddInParameter(cmd, "@ExcludedMember" + i, DbType.String, exceluedmbrs[i]);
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
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        ///创建组成员
        /// </summary>
        /// <param name="groupid"></param>
        /// <param name="isOverride"></param>
        /// <param name="membertypeids"></param>
        public void InsertGroupMembers(int groupid, bool isOverride, params string[] membertypeids)
        {
            try
            {
                // Builds one Member element per ID; for example, {"A1","B2"} gives <Root><Member
                // TypeId="A1"/><Member TypeId="B2"/></Root>. An empty array gives <Root></Root>,
                // which inserts nothing, although an override still clears the group.
                string xml = string.Format("<Root>{0}</Root>", string.Join("", membertypeids.Select(str => { return string.Format("<Member TypeId=\"{0}\"/>", str); })));
                // SP_XML_PREPAREDOCUMENT parses the XML into a handle, and OPENXML with flag 1
                // reads TypeId from the attributes. IDs already in the group are skipped. When
                // isOverride is true, the group's members are deleted first, so the NOT IN check
                // excludes nothing and the group ends up holding exactly the given IDs. That check
                // reads the rows present before the insert, so an ID repeated in one call is
                // inserted more than once. SP_XML_REMOVEDOCUMENT frees the handle at the end of
                // the batch.
                string sql = string.Format(@"DECLARE @XMLHANDLER INT;
                            EXEC SP_XML_PREPAREDOCUMENT @XMLHANDLER OUTPUT,@XML;
                            {0}
                            INSERT INTO dbo.Crm_EmailGroupMembers
                                    (GroupID,MemberTypeID )
                            SELECT @GroupId,TypeId FROM OPENXML(@XMLHANDLER,'/Root/Member',1) WITH(TypeId VARCHAR(30))
                            WHERE TypeId NOT IN(SELECT MemberTypeID FROM dbo.Crm_EmailGroupMembers WHERE GroupID=@GroupId);

                            EXEC SP_XML_REMOVEDOCUMENT @XMLHANDLER;"
                    , isOverride ? "DELETE dbo.Crm_EmailGroupMembers WHERE GroupID=@GroupId;" : string.Empty);

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The whole member list goes in as one string parameter and is parsed inside
                    // the batch, so all members are inserted in a single round trip.
                    DbInstance.AddInParameter(cmd, "@XML", DbType.String, xml);
                    DbInstance.AddInParameter(cmd, "@GroupId", DbType.Int32, groupid);
                    // The optional delete and the insert run as one batch in this single call.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
