/*
 * Reads and maintains personal groups of employees in CRM_MsgReceiverGroup, together with the
 * CRM_MsgReceiverGroupCoType link rows that tie each group to one or more group types and hold its
 * per-type SortOrder. Each group's members are kept as a single comma-separated string in
 * ReceiverTypeID, and updateEmployeeGroup edits that string in place with SQL string functions.
 * Commands are built and run through DbInstance, and failures are written through Logger; both
 * come from CrmDalBase. Every public method wraps its database work in the same three-way catch,
 * so callers see either a CrmCustomException or a ProgramException. SaveSort writes the SortOrder
 * values that PersonalGroup later orders by, and UpdateGroupDefault keeps at most one IsDefault
 * group per owner and type, which SelectDefalutGroup then reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.Common;
using ZalvoLio.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Util;
using ZalvoLio.Common;

namespace ZalvoLio.Business.SystemManage
{

    /// <summary>
    /// Stateless apart from the inherited DbInstance and Logger, so each method opens, runs and
    /// disposes its own command.
    /// </summary>
    public class PersonalGroupManagerDAL:CrmDalBase
    {
        /// <summary>
        /// 获取团队表
        /// </summary>
        /// <param name="GroupType"></param>
        /// <param name="OwnerTypeID"></param>
        /// <param name="isSort">是否按照分组排序的是显示</param>
        /// <returns></returns>
        public DataTable PersonalGroup(CommonPersonalGroupType GroupType, string OwnerTypeID, bool isSort = false)
        {
            try
            {
                // The whole query is wrapped in an outer select so that the single ORDER BY
                // applies across both halves of the optional UNION ALL.
                string strSql = "select * from (" ;
                       // Although the join to c is a LEFT JOIN, the WHERE test on c.GroupType
                       // keeps only groups that have a link row for the requested type, and each
                       // row carries that link's SortOrder.
                       strSql +=  @"SELECT a.*,b.Name AS OwnerName ,SortOrder
                                    FROM CRM_MsgReceiverGroup a
                                    LEFT JOIN CRM_Employee b ON a.OwnerTypeID = b.TypeID 
                                    LEFT join CRM_MsgReceiverGroupcoType c on c.GroupID =a.ID
                                    WHERE c.GroupType = @GroupType AND a.OwnerTypeID = @OwnerTypeID  ";
                // When isSort is false, groups with no type link at all are appended with a fixed
                // SortOrder of 1000. SaveSort numbers the sorted groups from 1 upward, so these
                // unlinked groups land after them unless a list reaches 1000 entries.
                if (!isSort)
                {
                    // c.GroupType is null here only when no link row joined, so this half returns
                    // groups of the owner that are not tied to any type.
                    strSql += @" union all
                               SELECT a.*,b.Name AS OwnerName ,1000 as SortOrder
                                    FROM CRM_MsgReceiverGroup a
                                    LEFT JOIN CRM_Employee b ON a.OwnerTypeID = b.TypeID 
                                    LEFT join CRM_MsgReceiverGroupCoType c on c.GroupID =a.ID
                                    WHERE c.GroupType is null and  OwnerTypeID = @OwnerTypeID";
                }
                // Rows that share a SortOrder, such as all the unlinked groups at 1000, come back
                // in no guaranteed order relative to one another.
                strSql += " ) as temp order by sortorder ";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // The enum is converted to its stored string form through
                    // CommonPersonalGroupTypeDBMap, matching the way every other method in this
                    // class binds a group type.
                    DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(GroupType));
                    DbInstance.AddInParameter(dbCommand, "@OwnerTypeID", DbType.String, OwnerTypeID);
                    // The query is a single statement, so the first table of the returned DataSet
                    // is the only result.
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                // Custom exceptions are rethrown untouched, so any message they carry reaches the
                // caller unchanged.
                throw;
            }
            catch (DbException ex)
            {
                // Database errors are logged with the full exception text under the data-access
                // message, then rethrown as a ProgramException that keeps only ex.Message.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                // Any other failure is logged under the unknown-error message and wrapped the same
                // way. This includes an invalid cast or a missing table index. The original stack
                // trace survives only in the log.
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取团队组
        /// </summary>
        /// <param name="userTypeId"></param>
        /// <returns></returns>
        public DataTable SelectGroup(string userTypeId)
        {
            try
            {
                // DISTINCT is needed because a group with several link rows would otherwise appear
                // once per row. The type filter works per link row, so a group linked to both
                // 'Message' and another type still appears through its other row. Groups with no
                // link row pass through the IS NULL test.
                string strSql = @"Select distinct a.ID,GroupName from CRM_MsgReceiverGroup a left join crm_msgReceiverGroupCoType b on a.Id=b.groupId  
                where OwnerTypeID =@OwnerTypeID and ( b.GroupType<>'Message' or b.GroupType is null)  order by a.Id desc";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@OwnerTypeID", DbType.String, userTypeId);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Returns one row for each type link of the group, or an empty table when the group has
        /// none.
        /// </summary>
        public DataTable SelectGroupType(int Id)
        {
            try
            {
                // Id is an int, so formatting it into the text can only produce a numeric literal.
                string strSql = string.Format("select GroupType from CRM_MsgReceiverGroupCoType where groupId={0}", Id);
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取默认团队
        /// </summary>
        /// <param name="CurrentTypeID"></param>
        /// <param name="GroupType"></param>
        /// <returns></returns>
        public DataRow SelectDefalutGroup(string CurrentTypeID, CommonPersonalGroupType GroupType)
        {
            try
            {
                // Reads GroupType and IsDefault straight from CRM_MsgReceiverGroup rather than
                // from the link table that the other queries use.
                string strSql = @"SELECT ID FROM dbo.CRM_MsgReceiverGroup WHERE GroupType=@GroupType AND OwnerTypeID=@OwnerTypeID AND IsDefault=1;";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(GroupType));
                    DbInstance.AddInParameter(dbCommand, "@OwnerTypeID", DbType.String, CurrentTypeID);
                    DataTable tb = DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                    // Returns the first matching row, or null when the owner has no default group
                    // for that type. Callers must therefore check for null before reading ID.
                    return tb.Rows.Count > 0 ? tb.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除自定义
        /// </summary>
        /// <param name="ids"></param>
        public void Delete(List<int> ids)
        {
            try
            {
                // Both deletes run as one batch and share the same ID list. The ints are joined
                // straight into the text, for example ids [3, 7] gives "IN (3,7)" in each
                // statement. Callers must pass at least one ID, because an empty list leaves both
                // IN clauses with nothing inside them.
                string strSql = @"DELETE FROM CRM_MsgReceiverGroup WHERE ID IN (" + String.Join(",", ids) + @")
                               Delete FROM CRM_MsgReceiverGroupCoType Where GroupID in(" + String.Join(",", ids) + ")";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Insert  操作
        /// </summary>
        /// <param name="pgi">团队模型对象</param>
        public int Insert(PersonalGroupInfo pgi)
        {
            try
            {
                // The stored procedure does the inserting and reports its outcome through the
                // @Error output parameter. The meaning of the values it returns is decided inside
                // the procedure.
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PersonGroupAdd"))
                {
                    DbInstance.AddInParameter(dbCommand, "@groupName", DbType.String, pgi.GroupName);
                    // A trailing comma from the UI-built type list is trimmed before binding, so
                    // "Notice,Task," is sent as "Notice,Task". Only trailing commas are removed; a
                    // null list throws before the procedure runs.
                    DbInstance.AddInParameter(dbCommand, "@groupType", DbType.String, pgi.GroupTypeLst.TrimEnd(new char[] { ',' }));
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeId", DbType.String, pgi.OwnerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@memberTypeId", DbType.String, pgi.ReceiverTypeID);
                    // The output parameter is declared as a 4-byte Int32 so the procedure can
                    // write its status back into it.
                    DbInstance.AddOutParameter(dbCommand, "@Error", DbType.Int32, 4);
                    DbInstance.ExecuteNonQuery(dbCommand);
                    // The value can only be read after ExecuteNonQuery returns. If the procedure
                    // leaves it NULL, the (int) cast throws and surfaces as a ProgramException
                    // through the general catch.
                    return (int)DbInstance.GetParameterValue(dbCommand, "@Error");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 修改团队
        /// </summary>
        /// <param name="pgi"></param>
        public void Update(PersonalGroupInfo pgi)
        {
            try
            {
                using (DbCommand dbCommand = DbInstance.GetStoredProcCommand("spCRM_PersonGroupEdit"))
                {
                    // Unlike Insert, the name here is first passed through the
                    // ReplaceSqlInjectChar extension before it is bound as a parameter.
                    DbInstance.AddInParameter(dbCommand, "@GroupName", DbType.String, pgi.GroupName.ReplaceSqlInjectChar(  ));
                    // The type list gets the same trailing-comma trim as in Insert, so both
                    // procedures receive the list in one format.
                    DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.String, pgi.GroupTypeLst.TrimEnd(new char[] { ',' }));
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeId", DbType.String, pgi.OwnerTypeID);
                    DbInstance.AddInParameter(dbCommand, "@memberTypeId", DbType.String, pgi.ReceiverTypeID);
                    // The group is identified by pgi.ID. Nothing is returned, so the caller cannot
                    // tell whether any row was actually changed.
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, pgi.ID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// 获取成员
        /// </summary>
        /// <param name="id"></param>
        public DataTable GetGroupMember(int id)
        {
            try
            {
                // Returns every column of the group row, including the raw ReceiverTypeID string.
                // The table is empty when no group has that ID.
                string strSql = "SELECT * FROM CRM_MsgReceiverGroup WHERE ID = @ID";

                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(dbCommand).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取成员
        /// </summary>
        /// <param name="groupid"></param>
        public string GetGroupMemberTypeIDs(int groupid)
        {
            try
            {
                // Returns the raw comma-separated member string for one group.
                object returnResult = DbInstance.ExecuteScalar(CommandType.Text, string.Format("SELECT ReceiverTypeID FROM CRM_MsgReceiverGroup WHERE ID={0}", groupid));
                // ExecuteScalar yields null when no row matches, and DBNull.Value when the column
                // is NULL; DBNull.ToString() is empty. Both cases therefore come back as
                // string.Empty, so a missing group looks the same as a group with no members.
                return returnResult == null ? string.Empty : returnResult.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }


        /// <summary>
        /// Makes groupID the single default group for this owner and type.
        /// </summary>
        public void UpdateGroupDefault(string CurrentTypeID, CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                // The order of the two statements matters. Clearing first and setting second means
                // the chosen group ends with IsDefault = 1 even when it matches the clear's
                // filter; in the opposite order the clear would undo the new flag. The second
                // statement filters on ID alone.
                string strSql = @"UPDATE CRM_MsgReceiverGroup SET IsDefault = 0 WHERE GroupType = @GroupType AND OwnerTypeID = @OwnerTypeID;
                                  UPDATE CRM_MsgReceiverGroup SET IsDefault = 1 WHERE ID=@ID";
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(groupType));
                    DbInstance.AddInParameter(dbCommand, "@OwnerTypeID", DbType.String, CurrentTypeID);
                    DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, groupID);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Clears the default flag on every group of this owner and type, so afterwards
        /// SelectDefalutGroup returns null for them.
        /// </summary>
        public void UpdateGroupNoDefault(string CurrentTypeID, CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                // Only @GroupType and @OwnerTypeID appear in this statement.
                string strSql = @"UPDATE CRM_MsgReceiverGroup SET IsDefault = 0 WHERE GroupType = @GroupType AND OwnerTypeID = @OwnerTypeID";
                 using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                 {
                     DbInstance.AddInParameter(dbCommand, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(groupType));
                     DbInstance.AddInParameter(dbCommand, "@OwnerTypeID", DbType.String, CurrentTypeID);
                     DbInstance.AddInParameter(dbCommand, "@ID", DbType.Int32, groupID);
                     DbInstance.ExecuteNonQuery(dbCommand);
                 }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取成员名称
        /// </summary>
        /// <param name="ids"></param>
        public DataSet SelectEmployeeName(List<string> ids)
        {
            try
            {
                string strSql = "";
                // Builds one SELECT per non-empty entry, each with placeholders numbered by entry
                // and position. For example, ids ["a,b", "", "c"] gives "select Name ...
                // in(@typeId0_0,@typeId0_1);select Name ... in(@typeId2_0);".
                for (int i = 0; i < ids.Count; i++)
                {
                    // Empty entries produce no statement. The returned DataSet therefore has one
                    // table per non-empty entry, in list order, and in the example above Tables[1]
                    // belongs to ids[2], not to ids[1].
                    if (ids[i] != string.Empty)
                    {
                        string[] strLst = ids[i].Split(',');
                        List<string> lst = new List<string>();
                        for (int j = 0; j < strLst.Length; j++)
                        {
                            lst.Add("@typeId" + i.ToString() + "_" + j.ToString());
                        }
                        // Each statement ends with a semicolon, so all of them run as one batch
                        // and return their results as separate tables.
                        strSql += "select Name from CRM_Employee Where TypeID in(" + String.Join(",", lst) + ")" + ";";
                    }
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    // This loop repeats the same skip test and the same split as the loop that
                    // built the text. That keeps the bound names aligned with the placeholders; if
                    // the two loops diverged, the batch would reference parameters that were never
                    // added.
                    for (int i = 0; i < ids.Count; i++)
                    {
                        if (ids[i] != string.Empty)
                        {
                            string[] strLst = ids[i].Split(',');
                            for (int j = 0; j < strLst.Length; j++)
                            {
                                // Each split piece is bound as its own string value, so spaces
                                // around commas stay part of the value and will not match a TypeID
                                // that lacks them.
                                DbInstance.AddInParameter(dbCommand, "typeid" + i.ToString() + "_" + j.ToString(), DbType.String, strLst[j]);
                            }
                        }
                    }
                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 根据员工和用户角色查询团队
        /// </summary>
        /// <param name="employeeTypeId"></param>
        /// <param name="userTypeId"></param>
        /// <returns></returns>
        public DataSet SelectGrouupByEmployee(string employeeTypeId, string userTypeId)
        {
            // Returns two result sets for groups owned by userTypeId: Tables[0] holds groups whose
            // member string does not contain the employee, and Tables[1] holds groups whose string
            // does. ISNULL makes groups with no members fall into the first set. The match is a
            // plain substring LIKE, so any ID that occurs inside a longer entry also counts as
            // contained.
            string strSql = @"select * from CRM_MsgReceiverGroup where isnull(receivertypeId,'') not like '%'+@employeeTypeId+'%' and ownerTypeId=@userTypeId
                               select * from CRM_MsgReceiverGroup where receivertypeId like '%'+@employeeTypeId+'%' and ownerTypeId=@userTypeId ";

            try
            {
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql))
                {
                    DbInstance.AddInParameter(dbCommand, "@employeeTypeId", DbType.String, employeeTypeId);
                    DbInstance.AddInParameter(dbCommand, "@userTypeId", DbType.String, userTypeId);

                    return DbInstance.ExecuteDataSet(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 员工分组
        /// </summary>
        /// <param name="delLst">准备删除的组Id</param>
        /// <param name="addlst">准备限制的组Id</param>
        /// <param name="employeetypeId">员工Id</param>
        public void updateEmployeeGroup(List<string> delLst, List<string> addlst, string employeetypeId)
        {
            try
            {
                StringBuilder strSql = new StringBuilder();
                List<string> addtypeLst = new List<string>();
                List<string> deltypeLst = new List<string>();
                // Each group ID to join gets a numbered placeholder, @addTypeId0, @addTypeId1 and
                // so on, which are joined into the IN list.
                if (addlst.Count > 0)
                {
                    for (int i = 0; i < addlst.Count; i++)
                    {
                        addtypeLst.Add(string.Format("@addTypeId{0}", i));
                    }
                    // Appends the employee to each listed group's member string. "X" becomes
                    // "X,E", while NULL or an empty string becomes just "E", so no leading comma
                    // is ever written.
                    strSql.AppendFormat(@" update CRM_MsgReceiverGroup  set receiverTypeID=
                                    (
                                        case when  isnull(receiverTypeID,'')<>'' then
                                            receiverTypeID+','+@employeetypeId
                                        else
                                            @employeetypeId
                                        end
                                    )
                                    where id in({0})", string.Join(",", addtypeLst));
                }
                // The delete statement is appended to the same builder, so additions and removals
                // run together in one batch, with the additions first.
                if (delLst.Count > 0)
                {
                    for (int i = 0; i < delLst.Count; i++)
                    {
                        deltypeLst.Add(string.Format("@delTypeId{0}", i));
                    }
                    // Removal is done by position arithmetic on the first match. If the employee
                    // ID starts at position 1, 11 characters from there are removed. If it starts
                    // after position 10, 12 characters starting one before it are removed, so the
                    // cut begins at the preceding separator. For "AAAAAAAAAA,BBBBBBBBBB", removing
                    // B matches at 12 and cuts from position 11, leaving "AAAAAAAAAA". Matches at
                    // positions 2 to 10, and no match at all, leave the string unchanged.
                    strSql.AppendFormat(@"update CRM_MsgReceiverGroup set receiverTypeID =

                            (
                                case when charindex(@employeetypeId,receiverTypeID)=1 then
                                    REPLACE(receiverTypeID,substring(receiverTypeID,charindex(@employeetypeId,receiverTypeID),11),'')
                                when charindex(@employeetypeId,receiverTypeID)>10 then
                                    REPLACE(receiverTypeID,substring(receiverTypeID,charindex(@employeetypeId,receiverTypeID)-1,12),'')
                                else
                                    receiverTypeID
                                end
                            )
                            where id in({0})", string.Join(",", deltypeLst));
                }
                // The parameters are bound after the text is built. Their names must follow the
                // same numbering as the placeholders written above.
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(strSql.ToString()))
                {
                    if (addlst.Count > 0)
                    {
                        for (int i = 0; i < addlst.Count; i++)
                        {
                            // Names are passed without the @ prefix, unlike the placeholders in
                            // the SQL text, and are matched to the numbered placeholders by index.
                            DbInstance.AddInParameter(dbCommand, string.Format("addTypeId{0}", i), DbType.String, addlst[i]);
                        }
                    }
                    if (delLst.Count > 0)
                    {
                        for (int i = 0; i < delLst.Count; i++)
                        {
                            DbInstance.AddInParameter(dbCommand, string.Format("delTypeId{0}", i), DbType.String, delLst[i]);
                        }
                    }
                    // A single employeetypeId parameter serves both the add and the remove
                    // statements.
                    DbInstance.AddInParameter(dbCommand, "employeetypeId", DbType.String, employeetypeId);
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }



        #region 团队排序

        /// <summary>
        /// 团队排序
        /// </summary>
        /// <param name="lstIds"></param>
        /// <param name="groupType"></param>
        public void SaveSort(List<string> lstIds, CommonPersonalGroupType groupType)
        {
            try
            {
                // One UPDATE is written per group, in list order. The group's position in lstIds
                // becomes its SortOrder, so index 0 gets 1, index 1 gets 2, and so on.
                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < lstIds.Count; i++)
                {
                    // Only the link row for the given type is updated. The same group keeps
                    // independent SortOrder values under other types.
                    builder.AppendFormat(@"update CRM_MsgReceiverGroupCoType set SortOrder =@SortOrder{0} where groupid=@groupid{0} and groupType =@groupType ", i);
                }
                using (DbCommand dbCommand = DbInstance.GetSqlStringCommand(builder.ToString()))
                {
                    // The shared @groupType parameter is bound once and reused by every statement
                    // in the batch.
                    DbInstance.AddInParameter(dbCommand, "groupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(groupType));
                    for (int i = 0; i < lstIds.Count; i++)
                    {
                        // Both values are bound as strings. For lstIds ["12", "5"], group 12 gets
                        // SortOrder "1" and group 5 gets "2", which PersonalGroup then orders by.
                        DbInstance.AddInParameter(dbCommand, string.Format("SortOrder{0}", i), DbType.String, (i + 1).ToString());
                        DbInstance.AddInParameter(dbCommand, string.Format("groupid{0}", i), DbType.String, lstIds[i].ToString());
                    }
                    // All the updates run in one ExecuteNonQuery call. A list ID with no matching
                    // link row changes nothing and raises no error.
                    DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", ZalvoLio.Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        #endregion
    }
}
