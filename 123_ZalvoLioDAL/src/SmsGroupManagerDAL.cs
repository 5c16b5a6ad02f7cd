/*
 * Manages SMS recipient groups in CRM_SMSmsgGroup and turns comma-separated id lists into contact
 * and employee rows. Insert and Update write a group's name, member list, owner and type. Delete
 * removes groups by numeric id, and SelectGroupList and SelectGroupInfo read groups by owner or by
 * id. SelectName checks whether the current user already owns a group with a given name,
 * optionally skipping the group being edited, so it can be called before Insert or Update.
 * SelectLinkMan and SelectEmployee build one SQL parameter per id. Errors follow the shared
 * pattern: CrmCustomException passes through, and other exceptions are logged and rethrown as
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using static ZalvoLio.Common.Resources.UILang;

namespace ZalvoLio.DAL
{
    /// <summary>
    /// Gets command execution (DbInstance) and the logged-in user (CurrentUserInfo) from
    /// CrmDalBase; it keeps no state of its own.
    /// </summary>
    public class SmsGroupManagerDAL : CrmDalBase
    {
        /// <summary>
        /// 新增分组
        /// </summary>
        /// <param name="item"></param>
        public void Insert(SmsGroupInfo item)
        {
            try
            {
                string sql = @"Insert Into CRM_SMSmsgGroup(SMSmsgGroupName,SMSmsgGroupPart,SMSmsgGroupOwner,SMSmsgGroupType) values(
                             @SMSmsgGroupName,@SMSmsgGroupPart,@SMSmsgGroupOwner,@SMSmsgGroupType
                              )";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupName", DbType.String, item.Name);
                    // TypeID holds a comma-separated member list; TrimEnd removes trailing commas,
                    // so "a,b," is stored as "a,b". A null TypeID throws here, and that error
                    // leaves the method as a ProgramException.
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupPart", DbType.String, item.TypeID.TrimEnd(','));
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupOwner", DbType.String, item.CreatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupType", DbType.String, item.Type);
                    // The new row gets no ID from this code; the id that Delete, Update and
                    // SelectGroupInfo use is assigned by the table.
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 删除分组
        /// </summary>
        /// <param name="lstId"></param>
        public void Delete(List<int> lstId)
        {
            try
            {
                // Ids are ints, so the joined IN list contains only digits, minus signs and
                // commas: [3,7] becomes "In(3,7)". An empty list produces "In()", which the server
                // rejects, and the error ends up as a ProgramException.
                string sql = "Delete From CRM_SMSmsgGroup where Id In(" + string.Join(",",lstId) + ")";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 修改分组
        /// </summary>
        /// <param name="item"></param>
        public void Update(SmsGroupInfo item)
        {
            try
            {
                // Overwrites all four editable columns of the row with the given ID; if no row has
                // that ID, nothing changes and no error is raised.
                string sql = @"update  CRM_SMSmsgGroup set SMSmsgGroupName= @SMSmsgGroupName,SMSmsgGroupPart=@SMSmsgGroupPart,SMSmsgGroupOwner=@SMSmsgGroupOwner,SMSmsgGroupType= @SMSmsgGroupType 
                                  where ID=@ID";
                using (DbCommand dbCommand = this.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(dbCommand, "ID", DbType.Int32, item.ID);
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupName", DbType.String, item.Name);
                    // Trailing commas are trimmed the same way as in Insert, so an updated member
                    // list is stored in the same form as a new one.
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupPart", DbType.String, item.TypeID.TrimEnd(','));
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupOwner", DbType.String, item.CreatorTypeID);
                    this.DbInstance.AddInParameter(dbCommand, "SMSmsgGroupType", DbType.String, item.Type);
                    this.DbInstance.ExecuteNonQuery(dbCommand);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 得到一个自定义群组列表
        /// </summary>
        /// <param name="EmployeeTypeID"></param>
        /// <returns></returns>
        public DataTable SelectGroupList(string EmployeeTypeID)
        {
            // Returns every group owned by the given employee TypeID, matched against the owner
            // value that Insert and Update store from CreatorTypeID.
            string sql = "select * from  CRM_SMSmsgGroup where SMSmsgGroupOwner =@EmployeeTypeID";
          
            try
            {
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.Int32, EmployeeTypeID);
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 得到一个自定义群组信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable SelectGroupInfo(int id)
        {
            string sql = "select * from  CRM_SMSmsgGroup where id =@id";

            try
            {
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    this.DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    // Returns a table containing the row for this id, or an empty table when no
                    // row matches.
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 判断是否已经存在
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Id"></param>
        /// <returns></returns>
        public bool SelectName(string Name, int? Id)
        {
            string sql = "";
            // When an Id is given, that group is left out of the search, so saving a group under
            // its own current name is not a clash; without one, as for a new group, any group with
            // that name counts.
            if (Id.HasValue)
            {
                sql = "select * from CRM_SMSmsgGroup where id<>@id and SMSmsgGroupName=@name and SMSmsgGroupOwner=@owner";
            }
            else
            {
                sql = "select * from CRM_SMSmsgGroup where SMSmsgGroupName=@name and SMSmsgGroupOwner=@owner";
            }
            try
            {
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    if (Id.HasValue)
                    {
                        this.DbInstance.AddInParameter(cmd, "id", DbType.Int32, Id);
                    }
                    this.DbInstance.AddInParameter(cmd, "@name", DbType.String, Name);
                    // The owner comes from the logged-in user's TypeID rather than from a
                    // parameter, so names only need to be unique within one owner's groups.
                    this.DbInstance.AddInParameter(cmd, "@owner", DbType.String, Convert.ToString(this.CurrentUserInfo.TypeID));
                    DataTable dt = this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Any matching row means the name is already taken for this owner, and true is
                    // returned.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 通过联系人Id获取联系人信息
        /// </summary>
        /// <param name="lstId"></param>
        /// <returns></returns>
        public DataTable SelectLinkMan(string lstId)
        {
            try
            {
                string values = "";
                // Builds one named parameter per id so the ids never enter the SQL text: "5,9," is
                // trimmed to "5,9", split into two ids, and turned into the placeholders
                // "@id0,@id1,". A null lstId throws here and surfaces as a ProgramException.
                string[] ids = lstId.TrimEnd(',').Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    values += "@id" + i + ",";
                }

                // The left join keeps contacts whose unit has no match in CRM_Interunit;
                // InterunitName is then null for those rows.
                string sql =
                    "select a.TypeID,a.Name,a.mobilePhone,a.sex ,b.name as InterunitName  From CRM_LinkMan a left join CRM_Interunit b on a.interunittypeID=b.typeID where a.TypeID in(" + values.TrimEnd(',') + ")";
                if (values == string.Empty)
                {
                    return null;
                }
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    // Parameter @idN is bound to ids[N], matching the placeholder built by the
                    // first loop; both loops must run over the same array for names and values to
                    // line up.
                    for (int i = 0; i < ids.Length; i++)
                    {
                        this.DbInstance.AddInParameter(cmd, "@id" + i, DbType.String, ids[i]);
                    }
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 通过员工TypeId获取员工信息
        /// </summary>
        /// <returns></returns>
        public DataTable SelectEmployee(string lstId)
        {
            try
            {
                string values = "";
                // Uses the same placeholder scheme as SelectLinkMan: "12,34," becomes "@id0,@id1"
                // bound to "12" and "34".
                string[] ids = lstId.TrimEnd(',').Split(',');
                for (int i = 0; i < ids.Length; i++)
                {
                    values += "@id" + i + ",";
                }

                // Returns the id, name and mobile phone of each listed employee; ids with no
                // matching employee row are simply missing from the result.
                string sql ="select TypeID,Name,mobilePhone  From CRM_Employee where TypeID in(" + values.TrimEnd(',') + ")";
                if (values == string.Empty)
                {
                    return null;
                }
                using (DbCommand cmd = base.DbInstance.GetSqlStringCommand(sql))
                {
                    for (int i = 0; i < ids.Length; i++)
                    {
                        // Each value is bound as a string under the placeholder name built above,
                        // so the count of parameters always equals the number of split ids.
                        this.DbInstance.AddInParameter(cmd, "@id" + i, DbType.String, ids[i]);
                    }
                    return this.DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.DATA_ACCESS_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
