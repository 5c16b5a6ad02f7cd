/*
 * Reads and writes message groups, stored in CRM_MessageGroupMain, and their member employees,
 * stored in the link table CRM_MesgGroupCoEmployee, through the DbInstance command helper. The
 * read methods return raw DataTable or DataSet results, joined with employee, login, online and
 * department tables where members are involved. Insert and Update keep the link table in step with
 * a group's OperatorList. Every public method wraps its work in the same handler: a
 * CrmCustomException passes through unchanged, while database and other exceptions are written to
 * Logger with a localized prefix and rethrown as ProgramException carrying only the message. Each
 * call builds and disposes its own DbCommand, and the class keeps no fields of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SqlClient;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Group rows are keyed by an integer ID. Member rows pair a GroupID with an employee TypeID
    /// string.
    /// </summary>
    public class MessageGroupManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 验证组名是否存在
        /// </summary>
        /// <returns></returns>
        public DataTable SelectItemByName(string name,bool exOldName, int? groupID = null)
        {
            try
            {
                // The method returns the IDs of clashing groups, so an empty table means the name
                // is free for the current user.
                string sql = "";
                // Without exOldName, any group of the current user with this name is a match. This
                // is the form for checking a name before Insert.
                if (!exOldName)
                {
                    sql = "select ID from CRM_MessageGroupMain where GroupName=@Name1 and CreatorTyepID = @CreatorTyepID";
                }
                else
                {
                    // With exOldName, the batch first reads the group's current name into @oldName
                    // and then excludes it, so keeping a group's own name on rename returns no
                    // rows. If groupID matches no row, @oldName stays NULL, and under default ANSI
                    // null handling GroupName<>NULL is never true, so nothing is returned.
                    sql = @"
                        declare @oldName varchar(50)
                        select @oldName=GroupName from CRM_MessageGroupMain where ID=@GroupID
                        select ID from CRM_MessageGroupMain where GroupName=@Name1 and GroupName<>@oldName and CreatorTyepID=@CreatorTyepID
                    ";
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Name1", System.Data.DbType.String, name);
                    // The check is scoped to CurrentUserInfo.TypeID, not to a creator passed in,
                    // so two creators may hold groups with the same name.
                    DbInstance.AddInParameter(cmd, "CreatorTyepID", System.Data.DbType.String, CurrentUserInfo.TypeID);
                    // GroupID is bound in both branches, even though only the exOldName batch
                    // refers to it. A null groupID is passed through as the parameter value.
                    DbInstance.AddInParameter(cmd, "GroupID", System.Data.DbType.Int32, groupID);
                    // Neither the declare nor the assigning select produces a result set, so
                    // Tables[0] is the ID list in both branches.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // CrmCustomException is rethrown as is, keeping its stack trace. Without this
                // clause, the general Exception handler below would log it and wrap it.
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 按ID查询组和操作员信息
        /// 
        /// </summary>
        /// <param name="groupID"></param>
        /// <returns></returns>
        public DataSet SelectItemByGroupID(int groupID)
        {
            try
            {
                // The batch yields two result sets. Tables[0] holds the group row plus its
                // creator's Name, which is null when no employee matches CreatorTyepID. Tables[1]
                // holds one row per member. Telephone joins phone and mobile with a space, so a
                // member with neither gives a single space. IsOnline is the CRM_OnlineUser ID, or
                // 0 when there is no online row, so any non-zero value means such a row exists.
                // Because the joins are left joins, a member with several matching rows in a
                // joined table appears once per match.
                string sql = @"
                    Select 
                        A.*,
                        B.Name
                    From 
                        CRM_MessageGroupMain AS A
                        Left Join CRM_Employee AS B On(A.CreatorTyepID=B.TypeID)	
                    Where
                        A.ID=@GroupID;

                    Select 
                        A.EmployeeTypeID AS UserTypeID,
                        B.LoginName,
                        B.IsAdmin,
                        IsNULL(D.Telephone,'')+' '+IsNULL(D.MobilePhone,'') AS Telephone,
                        D.Gender,
                        D.Duty,
                        D.Email,
                        D.Department AS DepartmentID,
                        E.Name AS DepartmentName,
                        D.Field2 AS Post,
                        ISNULL(C.ID,0) AS IsOnline,
                        D.Name
                    From 
                        CRM_MesgGroupCoEmployee AS A
                        Left Join CRM_LoginUser AS B On(A.EmployeeTypeID=B.InnerObjectTypeID)
                        Left Join CRM_OnlineUser AS C On(A.EmployeeTypeID=C.UserTypeID)
                        Left Join CRM_Employee AS D On(A.EmployeeTypeID=D.TypeID)
                        Left Join CRM_Department AS E ON(D.Department=E.TypeID)
                    Where
                        A.GroupID=@GroupID
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "GroupID", System.Data.DbType.Int32, groupID);
                    // The whole DataSet is returned. An unknown group ID gives both tables with no
                    // rows.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <returns></returns>
        public DataSet SelectList()
        {
            try
            {
                // The result has the same two-table shape as SelectItemByGroupID, but with no
                // filter. Tables[0] lists every creator's groups, not only the current user's. The
                // member set adds GroupID, so member rows can be matched to their group.
                string sql = @"
                    select 
                        A.*,
                        B.Name
                    from 
                        CRM_MessageGroupMain AS A
                        Left Join CRM_Employee AS B On(A.CreatorTyepID=B.TypeID);

                    select 
                        A.GroupID,
                        A.EmployeeTypeID AS UserTypeID,
                        B.LoginName,
                        B.IsAdmin,
                        IsNULL(D.Telephone,'')+' '+IsNULL(D.MobilePhone,'') AS Telephone,
                        D.Gender,
                        D.Duty,
                        D.Email,
                        D.Department AS DepartmentID,
                        E.Name AS DepartmentName,
                        D.Field2 AS Post,
                        ISNULL(C.ID,0) AS IsOnline,
                        D.Name
                    from 
                        CRM_MesgGroupCoEmployee AS A
                        Left Join CRM_LoginUser AS B On(A.EmployeeTypeID=B.InnerObjectTypeID)
                        Left Join CRM_OnlineUser AS C On(A.EmployeeTypeID=C.UserTypeID)
                        Left Join CRM_Employee AS D On(A.EmployeeTypeID=D.TypeID)
                        Left Join CRM_Department AS E ON(D.Department=E.TypeID)
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The batch has no parameters, so the command is executed as built.
                    return DbInstance.ExecuteDataSet(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 查询当前登陆操作员的所有组
        /// </summary>
        /// <returns></returns>
        public DataTable SelectGroupList(string userTypeId)
        {
            try
            {
                // Only main-table rows are returned, with no members. Filtering uses the
                // userTypeId argument rather than CurrentUserInfo.
                string sql = @"select * from CRM_MessageGroupMain where CreatorTyepID=@CreatorTyepID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "CreatorTyepID", System.Data.DbType.String, userTypeId);
                    // The table is empty when that creator has no groups.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        public void Insert(CrmMessageGroupInfo group)
        {
            try
            {
                // ret starts at -1 and takes the new identity once the insert returns. Member rows
                // are written only after that.
                int ret = -1;
                // The insert and the identity lookup run in one batch, so ExecuteScalar reads the
                // new ID from the trailing select.
                string sql = @"insert into CRM_MessageGroupMain (GroupName,CreatorTyepID) values(@GroupName,@CreatorTyepID);select @@IDENTITY";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "GroupName", System.Data.DbType.String, group.Name);
                    DbInstance.AddInParameter(cmd, "CreatorTyepID", System.Data.DbType.String, group.CreatorTypeID);
                    // The new ID is written back into the caller's group object, and the member
                    // inserts below use it.
                    group.ID = Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                    ret = group.ID.Value;
                }

                // A null or empty OperatorList leaves the new group with no member rows and skips
                // the second round trip.
                if (ret != -1 && null != group.OperatorList && group.OperatorList.Count > 0)
                {
                    StringBuilder sbSql = new StringBuilder(512);
                    int index = 0;
                    foreach (OperatorInfo item in group.OperatorList)
                    {
                        // One insert is written per operator, each with a numbered parameter. For
                        // example, three operators give inserts using @EmployeeTypeID0,
                        // @EmployeeTypeID1 and @EmployeeTypeID2, all sharing @GroupID. An entry
                        // repeated in the list gets its own insert.
                        sbSql.AppendFormat("insert into CRM_MesgGroupCoEmployee (GroupID,EmployeeTypeID) values(@GroupID,@EmployeeTypeID{0});", index++);
                    }
                    // The list was checked as non-empty above, so at least one statement was
                    // appended here.
                    if (sbSql.Length > 0)
                    {
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                        {
                            DbInstance.AddInParameter(cmd, "GroupID", System.Data.DbType.Int32, group.ID);
                            // This loop walks the same list in the same order as the foreach, so
                            // suffix i binds to operator i.
                            for (int i = 0; i < group.OperatorList.Count; i++)
                            {
                                DbInstance.AddInParameter(cmd, "EmployeeTypeID" + i, System.Data.DbType.String, group.OperatorList[i].TypeID);
                            }
                            DbInstance.ExecuteNonQuery(cmd);
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        public void Update(CrmMessageGroupInfo group)
        {
            try
            {
                // The rename and the read of the current members run in one batch. The update
                // returns no result set, so ds.Tables[0] is the existing member list.
                string sql = @"
                    update CRM_MessageGroupMain set GroupName=@GroupName where ID=@GroupID;
                    select EmployeeTypeID from CRM_MesgGroupCoEmployee where GroupID=@GroupID
                ";

                DataSet ds = null;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "GroupName", System.Data.DbType.String, group.Name);
                    DbInstance.AddInParameter(cmd, "GroupID", System.Data.DbType.Int32, group.ID);
                    ds = DbInstance.ExecuteDataSet(cmd);
                }

                // A null OperatorList only renames the group and leaves members untouched. An
                // empty list deletes every member, because nothing is added and every stored row
                // lands in delIDList.
                if (null != ds && null != group.OperatorList)
                {
                    List<string> delIDList = new List<string>();
                    List<string> addIDList = new List<string>();
                    // addIDList collects requested operators that have no stored row. For example,
                    // if the database holds A,B and the list holds B,C, then C is added.
                    foreach (OperatorInfo item in group.OperatorList)
                    {
                        //如果数据库中不存在此员工
                        if (ds.Tables[0].Select("EmployeeTypeID='" + item.TypeID + "'").Length <= 0)
                        {
                            addIDList.Add(item.TypeID);
                        }
                    }

                    // delIDList collects stored members missing from the requested list. In the
                    // A,B to B,C example, A is deleted and B is left alone.
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string operatorTypeID = dr["EmployeeTypeID"].ToString();
                        //如果组内当前员工列表中不存在此员工
                        if (!group.OperatorList.Exists(p => operatorTypeID == p.TypeID))
                        {
                            delIDList.Add(operatorTypeID);
                        }
                    }

                    // parameterValues numbers the parameters across both the delete and the insert
                    // statements, so the suffixes never collide. Deleting A,B and adding C gives
                    // "in(@EmployeeTypeID0,@EmployeeTypeID1)" followed by an insert with
                    // @EmployeeTypeID2, with values [A,B,C].
                    StringBuilder sbSql = new StringBuilder(512);
                    List<string> parameterValues = new List<string>();
                    if (delIDList.Count > 0)
                    {
                        StringBuilder sb = new StringBuilder(512);
                        foreach (string item in delIDList)
                        {
                            sb.Append("@EmployeeTypeID" + parameterValues.Count);
                            sb.Append(",");
                            parameterValues.Add(item);
                        }
                        // This drops the trailing comma. It runs only after at least one ID was
                        // appended, so sb is never empty here.
                        sb.Remove(sb.Length - 1, 1);
                        sbSql.Append("delete CRM_MesgGroupCoEmployee where GroupID=@GroupID and EmployeeTypeID in(" + sb.ToString() + ");");
                    }
                    if (addIDList.Count > 0)
                    {
                        foreach (string item in addIDList)
                        {
                            // Each insert takes the next free suffix, continuing after any delete
                            // parameters. A TypeID listed twice and not yet stored is inserted
                            // twice.
                            sbSql.AppendFormat("insert into CRM_MesgGroupCoEmployee (GroupID,EmployeeTypeID) values(@GroupID,@EmployeeTypeID{0});", parameterValues.Count);
                            parameterValues.Add(item);
                        }
                    }
                    // When membership is unchanged, sbSql stays empty and no second command is
                    // sent.
                    if (sbSql.Length > 0)
                    {
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(sbSql.ToString()))
                        {
                            DbInstance.AddInParameter(cmd, "GroupID", System.Data.DbType.Int32, group.ID);
                            for (int i = 0; i < parameterValues.Count; i++)
                            {
                                // Values are bound in the order their suffixes were handed out, so
                                // index i matches @EmployeeTypeIDi in the batch.
                                DbInstance.AddInParameter(cmd, "EmployeeTypeID" + i, System.Data.DbType.String, parameterValues[i]);
                            }
                            DbInstance.ExecuteNonQuery(cmd);
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }

        public void Delete(List<int> groupIDs)
        {
            try
            {
                // An empty list returns without touching the database. A null list throws
                // NullReferenceException, which the general handler logs and rethrows as
                // ProgramException.
                if (groupIDs.Count <= 0) return;
                // The integer IDs are joined straight into both IN lists, so [3,7] gives
                // "in(3,7)". Member rows are deleted before group rows in the same batch, so none
                // are left pointing at a removed group. IDs that match no group delete nothing.
                string sql = @"
                    delete CRM_MesgGroupCoEmployee where GroupID in(" + string.Join(",", groupIDs) + @")
                    delete CRM_MessageGroupMain where ID in(" + string.Join(",", groupIDs) + @")
                ";
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    // The SQL carries its values inline, so no parameters are added.
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, e));
                throw new ZalvoLio.Common.Exception.ProgramException(e.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ZalvoLio.Common.Exception.ProgramException(ex.Message);
            }
        }
    }
}
