/*
 * Reads and writes rows of CRM_MsgReceiverGroup. Each row is a named group of one group type that
 * belongs to an owner and stores a ReceiverTypeID value. Every method builds one SQL command
 * through the inherited DbInstance, binds its parameters, runs it and handles errors the same way.
 * Group types are turned into their stored string by CommonPersonalGroupTypeDBMap.ToDBString in
 * every method, so reads and writes match on the same text. SelectDefalutGroup, UpdateGroupDefault
 * and UpdateGroupNoDefault take the owner from CurrentUserInfo.TypeID, while the other methods
 * receive the owner or group ID as arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Data access for personal receiver groups. It relies on DbInstance, Logger and
    /// CurrentUserInfo from CrmDalBase and keeps no state of its own between calls.
    /// </summary>
    public class PersonalGroupManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 获取组
        /// </summary>
        public DataTable PersonalGroup(CommonPersonalGroupType GroupType, string OwnerTypeID)
        {
            try
            {
                // The LEFT JOIN keeps groups whose OwnerTypeID has no matching CRM_Employee row;
                // for those rows OwnerName comes back as DBNull. The result has every group column
                // plus OwnerName.
                string strCmd = @"SELECT a.*,b.Name AS OwnerName 
                                    FROM CRM_MsgReceiverGroup a
                                LEFT JOIN CRM_Employee b ON a.OwnerTypeID = b.TypeID 
                                    WHERE GroupType = @GroupType AND OwnerTypeID = @OwnerTypeID";
                using (var comm = this.DbInstance.GetSqlStringCommand(strCmd))
                {
                    this.DbInstance.AddInParameter(comm, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(GroupType));
                    this.DbInstance.AddInParameter(comm, "@OwnerTypeID", DbType.String, OwnerTypeID);
                    // The DataSet holds a single SELECT, so Tables[0] is that result. It is an
                    // empty table, not null, when the owner has no groups of this type.
                    return this.DbInstance.ExecuteDataSet(comm).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Finds the current user's default group of the given type and returns its row, which
        /// holds only ID, or null when none is marked. If several rows had IsDefault=1, the first
        /// row the database returns would be used.
        /// </summary>
        public DataRow SelectDefalutGroup(CommonPersonalGroupType GroupType)
        {
            try
            {
                string strCommand = "SELECT ID FROM dbo.CRM_MsgReceiverGroup WHERE GroupType=@GroupType AND OwnerTypeID=@OwnerTypeID AND IsDefault=1;";
                using (var comm = this.DbInstance.GetSqlStringCommand(strCommand))
                {
                    this.DbInstance.AddInParameter(comm, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(GroupType));
                    // The owner is always the logged-in user here, so this method cannot look up
                    // another employee's default.
                    this.DbInstance.AddInParameter(comm, "@OwnerTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    var table = this.DbInstance.ExecuteDataSet(comm).Tables[0];
                    // A null return, rather than an exception, is how callers learn that no
                    // default exists.
                    return table.Rows.Count > 0 ? table.Rows[0] : null;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public void Delete(List<int> ids)
        {
            try
            {
                // The IDs are joined straight into the text. For example, ids [3,7] produce
                // "DELETE ... WHERE ID IN (3,7)". IDs with no matching row are skipped without
                // error.
                string strCmd = "DELETE FROM CRM_MsgReceiverGroup WHERE ID IN (" + string.Join(",", ids) + ")";
                using (var comm = this.DbInstance.GetSqlStringCommand(strCmd))
                {
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Adds a group and returns 0 when it was inserted, or -1 when the same owner already has a
        /// group with this name and type; nothing is written in that case.
        /// </summary>
        public int Insert(PersonalGroupInfo pgi)
        {
            try
            {
                // The existence check and the INSERT run in one batch, so the name/type/owner test
                // and the write happen in one round trip. @Error is set to 0 first so it always
                // holds a value when read back.
                string sql = @"SET @Error = 0
                              IF NOT EXISTS(SELECT 1 FROM CRM_MsgReceiverGroup WHERE GroupName=@GroupName AND GroupType=@GroupType AND OwnerTypeID=@OwnerTypeID)
                                INSERT INTO CRM_MsgReceiverGroup(OwnerTypeID,GroupName,GroupType,ReceiverTypeID)VALUES(@OwnerTypeID,@GroupName,@GroupType,@ReceiverTypeID)
                              ELSE
                                SET @Error = -1
                                ";
                using(var cmd = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "@GroupName", DbType.String, pgi.GroupName);
                    this.DbInstance.AddInParameter(cmd, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(pgi.GroupType));
                    this.DbInstance.AddInParameter(cmd, "@OwnerTypeID", DbType.String, pgi.OwnerTypeID);
                    this.DbInstance.AddInParameter(cmd, "@ReceiverTypeID", DbType.String, pgi.ReceiverTypeID);
                    // Output parameter of size 4, which is the width of an Int32, that carries the
                    // 0 or -1 result back to the caller.
                    this.DbInstance.AddOutParameter(cmd, "@Error", DbType.Int32, 4);
                    this.DbInstance.ExecuteNonQuery(cmd);
                    // The output value is read only after ExecuteNonQuery has finished, because
                    // only then has the batch filled it.
                    return (int)this.DbInstance.GetParameterValue(cmd, "@Error");
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Overwrites name, owner, type and receivers of the row with pgi.ID. Unlike Insert, no
        /// duplicate-name check is made, and an ID with no matching row changes nothing without
        /// raising an error.
        /// </summary>
        public void Update(PersonalGroupInfo pgi)
        {
            try
            {
                // All four columns are always written, so pgi must carry every current value, not
                // just the changed ones.
                string strCmd = "UPDATE CRM_MsgReceiverGroup SET GroupName=@GroupName,OwnerTypeID=@OwnerTypeID,GroupType=@GroupType,ReceiverTypeID=@ReceiverTypeID WHERE ID=@ID";
                using (var comm=this.DbInstance.GetSqlStringCommand(strCmd))
                {
                    this.DbInstance.AddInParameter(comm, "@GroupName", DbType.String, pgi.GroupName);
                    this.DbInstance.AddInParameter(comm, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(pgi.GroupType));
                    this.DbInstance.AddInParameter(comm, "@OwnerTypeID", DbType.String, pgi.OwnerTypeID);
                    this.DbInstance.AddInParameter(comm, "@ReceiverTypeID", DbType.String, pgi.ReceiverTypeID);
                    this.DbInstance.AddInParameter(comm, "@ID", DbType.Int32, pgi.ID);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 获取组信息
        /// </summary>
        public DataTable GetGroupMember(int id)
        {
            try
            {
                // Returns the whole group row, including ReceiverTypeID, for one ID. The table is
                // empty when the ID does not exist.
                string strCmd = "SELECT * FROM CRM_MsgReceiverGroup WHERE ID = @ID";
                using (var comm = this.DbInstance.GetSqlStringCommand(strCmd))
                {
                    this.DbInstance.AddInParameter(comm, "@ID", DbType.Int32, id);
                    var ds = this.DbInstance.ExecuteDataSet(comm);
                    return ds.Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        public string GetGroupMemberTypeIDs(int groupid)
        {
            try
            {
                // ExecuteScalar returns the first column of the first row. Because ID identifies a
                // single group here, this is that group's ReceiverTypeID.
                var r = this.DbInstance.ExecuteScalar(CommandType.Text, string.Format("SELECT ReceiverTypeID FROM CRM_MsgReceiverGroup WHERE ID={0}", groupid));
                // No matching row gives null, which maps to an empty string. A NULL column comes
                // back as DBNull, whose ToString is also empty, so callers cannot tell these two
                // cases apart.
                return r == null ? string.Empty : r.ToString();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 更新为缺省
        /// </summary>
        public void UpdateGroupDefault(CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                // Runs as one batch: first every group of this type owned by the current user is
                // cleared, then the given ID is flagged. After a call with an ID the user owns,
                // that group is their only default of the type. The second UPDATE filters on ID
                // alone.
                string strCmd = @"UPDATE CRM_MsgReceiverGroup SET IsDefault = 0 WHERE GroupType = @GroupType AND OwnerTypeID = @OwnerTypeID;
                                  UPDATE CRM_MsgReceiverGroup SET IsDefault = 1 WHERE ID=@ID";
                using (var comm = this.DbInstance.GetSqlStringCommand(strCmd))
                {
                    this.DbInstance.AddInParameter(comm, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(groupType));
                    this.DbInstance.AddInParameter(comm, "@OwnerTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(comm, "@ID", DbType.Int32, groupID);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Clears the default flag from all of the current user's groups of this type, so
        /// afterwards SelectDefalutGroup returns null for that type.
        /// </summary>
        public void UpdateGroupNoDefault(CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                // The statement filters only on type and owner. The @ID value bound below plays no
                // part in which rows change.
                string strCmd = @"UPDATE CRM_MsgReceiverGroup SET IsDefault = 0 WHERE GroupType = @GroupType AND OwnerTypeID = @OwnerTypeID";
                using (var comm = this.DbInstance.GetSqlStringCommand(strCmd))
                {
                    this.DbInstance.AddInParameter(comm, "@GroupType", DbType.String, CommonPersonalGroupTypeDBMap.ToDBString(groupType));
                    this.DbInstance.AddInParameter(comm, "@OwnerTypeID", DbType.String, this.CurrentUserInfo.TypeID);
                    this.DbInstance.AddInParameter(comm, "@ID", DbType.Int32, groupID);
                    this.DbInstance.ExecuteNonQuery(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// Each list entry is a comma-separated string of TypeIDs. The method returns one result
        /// table of employee names per entry, in the same order, all from a single round trip.
        /// </summary>
        public DataSet SelectEmployeeName(List<string> ids)
        {
            try
            {
                StringBuilder sb = new StringBuilder(512);
                List<string> values = new List<string>();
                foreach (string s in ids)
                {
                    List<string> names = new List<string>();
                    // Split does not trim, so a space after a comma stays part of the TypeID and
                    // will only match a TypeID stored with that space.
                    foreach (string typeID in s.Split(','))
                    {
                        // Parameter names are numbered by the running count across all entries,
                        // not per entry, so names never collide between statements. For example,
                        // ["A,B","C"] gives @TypeID0 and @TypeID1 for the first entry and @TypeID2
                        // for the second.
                        names.Add("@TypeID" + values.Count);
                        values.Add(typeID);
                    }
                    // Appends one SELECT per entry, ending with a semicolon. Continuing the
                    // example, the batch becomes "select ... in(@TypeID0,@TypeID1);select ...
                    // in(@TypeID2);".
                    sb.AppendFormat("select Name from CRM_Employee Where TypeID in({0});", string.Join(",", names));
                }
                using (var comm = DbInstance.GetSqlStringCommand(sb.ToString()))
                {
                    // Binds values in the order they were collected, so the index i matches the
                    // number used in each placeholder name built above.
                    for (int i = 0; i < values.Count; i++)
                    {
                        DbInstance.AddInParameter(comm, "@TypeID" + i, DbType.String, values[i]);
                    }
                    // Tables[0] holds the names for the first entry, Tables[1] for the second, and
                    // so on. TypeIDs that match no employee simply add no rows, so a table may
                    // hold fewer names than its entry had IDs.
                    return DbInstance.ExecuteDataSet(comm);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException dbex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, dbex));
                throw new ProgramException(dbex.Message);
            }
            catch (Exception ex)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
