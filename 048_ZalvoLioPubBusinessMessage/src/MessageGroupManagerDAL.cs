/*
 * Reads and writes message groups. A group's name and creator type ID sit in CRM_MessageGroupMain,
 * and each member is a row in CRM_MesgGroupCoEmployee that links a group ID to an employee type
 * ID. Each method builds SQL text, binds values through DbInstance, runs it, and returns a
 * DataTable or DataSet, or nothing for writes. The read methods join member links to login,
 * online, employee and department tables to describe each member. Insert and Update write the
 * group row first and then send all member changes as one batched command.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Microsoft.Practices.EnterpriseLibrary.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;
using UILBase = ZalvoLio.Common.Resources.UILang.Base;

namespace ZalvoLio.PubBusiness.Message
{
    /// <summary>
    /// Each public method creates and disposes its own DbCommand, and none of them relies on the
    /// result of an earlier call, so they can be called in any order.
    /// </summary>
    public class MessageGroupManagerDAL : CrmDalBase
    {
        /// <summary>
        /// Returns the IDs of groups with this name for the given creator. An empty table means the
        /// name is free. When exOldName is true, a second query form is used that leaves out the
        /// current name of the group groupID, so that group may keep its own name.
        /// </summary>
        public DataTable SelectItemByName(string CurrentTypeID, string name, bool exOldName, int? groupID = null)
        {
            // The three catch blocks let a CrmCustomException pass unchanged. A DbException or any
            // other exception is logged and rethrown as a ProgramException carrying the original
            // message and -1, so callers see one exception type for unexpected failures.
            try
            {
                string sql = "";
                // Plain lookup by name and creator. If creator X already has a group named
                // 'Sales', asking for 'Sales' returns that group's ID and the name counts as
                // taken.
                if (!exOldName)
                {
                    sql = "select ID from CRM_MessageGroupMain where GroupName=@Name1 and CreatorTyepID = @CreatorTyepID";
                }
                else
                {
                    // The batch reads the group's present name into @oldName and then drops rows
                    // with that name, so checking group 5 against its own name returns nothing. If
                    // groupID matches no row, @oldName stays NULL, the <> test is never true and
                    // the table comes back empty.
                    sql = @"
                        declare @oldName varchar(50)
                        select @oldName=GroupName from CRM_MessageGroupMain where ID=@GroupID
                        select ID from CRM_MessageGroupMain where GroupName=@Name1 and GroupName<>@oldName and CreatorTyepID=@CreatorTyepID
                    ";
                }

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sql))
                {
                    DbInstance.AddInParameter(cmd, "Name1", DbType.String, name);
                    DbInstance.AddInParameter(cmd, "CreatorTyepID", DbType.String, CurrentTypeID);
                    // GroupID is bound for both query forms, although the first form never reads
                    // it.
                    DbInstance.AddInParameter(cmd, "GroupID", DbType.Int32, groupID);
                    // An assigning SELECT returns no result set, so Tables[0] is the ID list in
                    // both forms.
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns two tables for one group. Tables[0] holds the group row plus the creator's Name,
        /// which is null when no CRM_Employee row matches because of the left join. Tables[1] holds
        /// the members.
        /// </summary>
        public DataSet SelectItemByGroupID(int groupID)
        {
            try
            {
                // Telephone is landline and mobile joined by a space, with NULL parts made empty,
                // so an employee with only mobile 123 gets ' 123'. IsOnline is the CRM_OnlineUser
                // row ID, or 0 if no such row exists, so any non-zero value means an online row
                // was found. A member matched by more than one login or online row appears once
                // per match.
                string sqlTxt = @"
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

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlTxt))
                {
                    // Both statements in the batch read this one GroupID parameter.
                    DbInstance.AddInParameter(cmd, "GroupID", DbType.Int32, groupID);
                    return DbInstance.ExecuteDataSet(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                // The logged text puts the localized data-access message first and the full
                // exception text on the next line.
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取分组列表
        /// </summary>
        /// <returns></returns>
        public DataSet SelectList()
        {
            try
            {
                // Gives the same two result sets as SelectItemByGroupID, but for every group with
                // no filter. Tables[1] also carries GroupID, so each member row can be matched to
                // its group row by ID in Tables[0].
                string sqlTxt = @"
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

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlTxt))
                {
                    // No parameters are bound because this SQL has none.
                    return DbInstance.ExecuteDataSet(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Returns only the main rows of groups made by the given creator type ID, without members
        /// or creator name. An unknown ID gives an empty table.
        /// </summary>
        public DataTable SelectGroupList(string userTypeId)
        {
            try
            {
                // A user's list is matched on CreatorTyepID alone, so being a member of a group
                // does not put it in this list.
                string sqlTxt = @"select * from CRM_MessageGroupMain where CreatorTyepID=@CreatorTyepID";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlTxt))
                {
                    DbInstance.AddInParameter(cmd, "CreatorTyepID", DbType.String, userTypeId);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        public void Insert(CrmMessageGroupInfo group)
        {
            try
            {
                // -1 means no ID has been read yet. Members are written only once a real ID has
                // replaced it.
                int newGroupID = -1;

                // The insert and the identity read run in one batch, so ExecuteScalar gets the
                // identity value just produced in that session, the new group's ID.
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(
                    "insert into CRM_MessageGroupMain (GroupName,CreatorTyepID) values(@GroupName,@CreatorTyepID);select @@IDENTITY"))
                {
                    DbInstance.AddInParameter(cmd, "GroupName", DbType.String, group.Name);
                    DbInstance.AddInParameter(cmd, "CreatorTyepID", DbType.String, group.CreatorTypeID);

                    // The new ID is written back onto the caller's object, so group.ID holds it
                    // once Insert returns.
                    group.ID = Convert.ToInt32(DbInstance.ExecuteScalar(cmd));
                    newGroupID = Convert.ToInt32(group.ID);
                }

                //添加成员 使用拼接的方式大批量添加
                if (newGroupID != -1 && group.OperatorList!=null && group.OperatorList.Count > 0)
                {
                    StringBuilder valuesSb = new StringBuilder(512);
                    for (int i = 0; i < group.OperatorList.Count; i++)
                    {
                        // Each insert gets its own numbered parameter while @GroupID is shared.
                        // For three operators the text uses @EmployeeTypeID0 to @EmployeeTypeID2,
                        // and one GroupID value serves all three inserts.
                        valuesSb.AppendFormat(
                            "insert into CRM_MesgGroupCoEmployee (GroupID,EmployeeTypeID) values(@GroupID,@EmployeeTypeID{0});", i);
                    }
                    if (valuesSb.Length > 0)
                    {

                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(valuesSb.ToString()))
                        {
                            for (int j = 0; j < group.OperatorList.Count; j++)
                            {
                                DbInstance.AddInParameter(cmd, string.Format("EmployeeTypeID{0}", j), DbType.String,
                                    group.OperatorList[j].TypeID);
                            }
                            DbInstance.AddInParameter(cmd, "GroupID", DbType.Int32, group.ID);
                            // All member inserts run as one command, apart from the command that
                            // created the group row.
                            DbInstance.ExecuteNonQuery(cmd);
                        }
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        /// <summary>
        /// Renames the group and then brings the link table in line with group.OperatorList. Stored
        /// type IDs missing from the list are deleted, IDs in the list but not stored are inserted,
        /// and IDs found in both are left as they are.
        /// </summary>
        public void Update(CrmMessageGroupInfo group)
        {
            try
            {
                // The update yields no result set, so Tables[0] of the result holds the group's
                // current member IDs, read after the rename in the same batch.
                string sqlTxt = @"
                    update CRM_MessageGroupMain set GroupName=@GroupName where ID=@GroupID;
                    select EmployeeTypeID from CRM_MesgGroupCoEmployee where GroupID=@GroupID
                ";

                DataSet resultDS = null;
                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlTxt))
                {
                    DbInstance.AddInParameter(cmd, "GroupName", DbType.String, group.Name);
                    DbInstance.AddInParameter(cmd, "GroupID", DbType.Int32, group.ID);
                    resultDS = DbInstance.ExecuteDataSet(cmd);
                }

                // A null OperatorList changes only the name and leaves the members untouched. An
                // empty list instead marks every stored member for deletion.
                if (resultDS != null && group.OperatorList != null)
                {
                    //解析出需要添加的人员列表
                    List<string> addTypeIDs = new List<string>();
                    //解析出需要删除的人员列表
                    List<string> delTypeIDs = new List<string>();

                    //解析出需要删除的人员
                    foreach (var drTmp in resultDS.Tables[0].Rows)
                    {
                        // Each row's type ID is held in a local, so concurrent calls do not
                        // share it.
                        string operatorTypeID = ((DataRow)drTmp)["EmployeeTypeID"].ToString();
                        // A stored ID with no match in the new list is queued for deletion.
                        if (!group.OperatorList.Exists(p => operatorTypeID == p.TypeID))
                        {
                            delTypeIDs.Add(operatorTypeID);
                        }
                    }
                    //解析出需要添加的人员
                    foreach (OperatorInfo c in group.OperatorList)
                    {
                        // DataTable.Select finds stored rows for this ID, and no match means the
                        // operator is new. An unstored ID listed twice in OperatorList is queued
                        // twice, because the table does not change between checks.
                        if (resultDS.Tables[0].Select("EmployeeTypeID='" + c.TypeID + "'").Length == 0)
                        {
                            addTypeIDs.Add(c.TypeID);
                        }
                    }

                    // Deletes and inserts go into one SQL text run as one command. Stored {A,B}
                    // with list {B,C} gives a delete of A through @delTypeID0, then an insert of C
                    // through @addTypeID0.
                    StringBuilder valuesSb = new StringBuilder(512);
                    //删除人员
                    if (delTypeIDs.Count > 0)
                    {
                        List<string> paraList = new List<string>();
                        for (int i = 0; i < delTypeIDs.Count; i++)
                        {
                            paraList.Add(string.Format("@delTypeID{0}", i));
                        }
                        // The IN list holds only parameter names, so the type ID values are bound
                        // as parameters rather than written into the SQL.
                        valuesSb.Append("delete CRM_MesgGroupCoEmployee where GroupID=@GroupID and EmployeeTypeID in(" +
                            string.Join(",", paraList) + ");");
                    }

                    //添加人员
                    if (addTypeIDs.Count > 0)
                    {
                        for (int i = 0; i < addTypeIDs.Count; i++)
                        {
                            valuesSb.AppendFormat(
                            "insert into CRM_MesgGroupCoEmployee (GroupID,EmployeeTypeID) values(@GroupID,@addTypeID{0});", i);
                        }
                    }

                    // When the stored and new member sets are equal, both lists are empty and no
                    // second command is sent.
                    if (valuesSb.Length > 0)
                    {
                        using (DbCommand cmd = DbInstance.GetSqlStringCommand(valuesSb.ToString()))
                        {
                            //删除人员参数
                            if (delTypeIDs.Count > 0)
                            {
                                // The parameter names here must follow the same index order used
                                // when the IN list was built, so each name gets the right value.
                                for (int i = 0; i < delTypeIDs.Count; i++)
                                {
                                    DbInstance.AddInParameter(cmd, string.Format("delTypeID{0}", i), DbType.String, delTypeIDs[i]);
                                }
                            }
                            //添加人员参数
                            if (addTypeIDs.Count > 0)
                            {
                                for (int i = 0; i < addTypeIDs.Count; i++)
                                {
                                    DbInstance.AddInParameter(cmd, string.Format("addTypeID{0}", i), DbType.String, addTypeIDs[i]);
                                }
                            }
                            // One GroupID value is bound for the delete and for every insert in
                            // the batch.
                            DbInstance.AddInParameter(cmd, "GroupID", DbType.Int32, group.ID);

                            DbInstance.ExecuteNonQuery(cmd);
                        }
                    }


                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }

        private static string _operatorTypeID = "";
        private static bool _operatorInfoCompare(OperatorInfo p)
        {
            return _operatorTypeID == p.TypeID;
        }

        /// <summary>
        /// Removes the given groups together with their member links. An empty list returns before
        /// the database is touched.
        /// </summary>
        public void Delete(List<int> groupIDs)
        {
            try
            {
                // A null list throws here and falls through to the general catch, so it reaches
                // the caller as a ProgramException.
                if (groupIDs.Count <= 0)
                    return;
                // The ints are joined straight into the SQL text, so [3,7] gives 'in(3,7)'.
                // Repeated IDs just repeat in the IN list.
                string groupIDStr = string.Join(",", groupIDs);

                // Link rows are deleted before the group rows they point to, and both deletes run
                // in one command.
                string sqlTxt = @"
                    delete CRM_MesgGroupCoEmployee where GroupID in(" + groupIDStr + @")
                    delete CRM_MessageGroupMain where ID in(" + groupIDStr + @")
                ";

                using (DbCommand cmd = DbInstance.GetSqlStringCommand(sqlTxt))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }

            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.DATA_ACCESS_ERROR, dex));
                throw new ProgramException(dex.Message, null, -1);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILBase.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
