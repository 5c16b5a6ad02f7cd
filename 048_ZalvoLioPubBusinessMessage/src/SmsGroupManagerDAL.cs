/*
 * Data access for the SMS group table and for the employee and link-man tables its members point
 * to, run through DbInstance from CrmDalBase. Insert and Update bind parameters and strip trailing
 * commas from the member list. Reads return the first DataTable of the result set, or a yes/no for
 * SelectName. The member lookups split a comma-separated ID string and generate one @IDn parameter
 * per ID for an IN clause. Every method passes CrmCustomException through and rewraps any other
 * failure as ProgramException, logging DbException under the data-access message and other errors
 * under the unknown-error message.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;

#endregion

namespace ZalvoLio.PubBusiness.Message
{
    public class SmsGroupManagerDAL : CrmDalBase
    {
        public void Insert(Model.SmsGroupInfo item)
        {
            try
            {
                // SMSmsgGroupPart receives item.TypeID, the comma-separated member list.
                // SMSmsgGroupOwner receives CreatorTypeID, the owner that SelectGroupList and
                // SelectName later filter on.
                var cmdText =
                    @"Insert Into CRM_SMSmsgGroup(SMSmsgGroupName,SMSmsgGroupPart,SMSmsgGroupOwner,SMSmsgGroupType) values(
                             @SMSmsgGroupName,@SMSmsgGroupPart,@SMSmsgGroupOwner,@SMSmsgGroupType
                              )";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupName", DbType.String, item.Name);
                    // TrimEnd removes every trailing comma, so "3,5,," is stored as "3,5". A null
                    // TypeID throws here and is rewrapped as ProgramException by the general
                    // handler.
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupPart", DbType.String, item.TypeID.TrimEnd(new[] {','}));
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupOwner", DbType.String, item.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupType", DbType.String, item.Type);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public void Delete(List<int> lstId)
        {
            try
            {
                // The IN list is built from the integer ids directly; for example, [4, 9] gives
                // "In(4,9)". An empty list gives "In()", which the database rejects and which
                // surfaces as ProgramException.
                var cmdText = @"Delete From CRM_SMSmsgGroup where Id In(" + string.Join(",", lstId) + ")";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public void Update(Model.SmsGroupInfo item)

        {
            try
            {
                // Every column except ID is overwritten, so any field left unset on item is
                // written exactly as it is.
                var cmdText =
                    @"update  CRM_SMSmsgGroup set SMSmsgGroupName= @SMSmsgGroupName,SMSmsgGroupPart=@SMSmsgGroupPart,SMSmsgGroupOwner=@SMSmsgGroupOwner,SMSmsgGroupType= @SMSmsgGroupType 
                                  where ID=@ID";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // ID selects the row; if no row has that ID the statement changes nothing and
                    // no error is raised, since the affected-row count is ignored.
                    DbInstance.AddInParameter(cmd, "ID", DbType.Int32, item.ID);
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupName", DbType.String, item.Name);
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupPart", DbType.String, item.TypeID.TrimEnd(new[] {','}));
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupOwner", DbType.String, item.CreatorTypeID);
                    DbInstance.AddInParameter(cmd, "SMSmsgGroupType", DbType.String, item.Type);
                    DbInstance.ExecuteNonQuery(cmd);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectGroupList(string EmployeeTypeID)
        {
            // Returns every column of each group whose owner equals the given type ID.
            var cmdText = @"select * from  CRM_SMSmsgGroup where SMSmsgGroupOwner =@EmployeeTypeID";
            try
            {
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "EmployeeTypeID", DbType.Int32, EmployeeTypeID);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectGroupInfo(int id)
        {
            // Returns an empty table rather than null when the id is unknown. Callers either check
            // Rows.Count or index Rows[0] directly.
            var cmdText = @"select * from  CRM_SMSmsgGroup where id =@id";
            try
            {
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    DbInstance.AddInParameter(cmd, "id", DbType.Int32, id);
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public bool SelectName(string CurrentTypeID, string Name, int? Id)

        {
            var cmdText = "";
            // With an Id the row itself is excluded, so re-saving a group under its own name is
            // not reported as a duplicate. Without one, any same-named group of that owner counts.
            if (Id.HasValue)
            {
                cmdText = @"select * from CRM_SMSmsgGroup where id<>@id and SMSmsgGroupName=@name and SMSmsgGroupOwner=@SMSmsgGroupOwner";
            }
            else
            {
                cmdText = @"select * from CRM_SMSmsgGroup where SMSmsgGroupName=@name and SMSmsgGroupOwner=@SMSmsgGroupOwner";
            }
            try
            {
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    // The id parameter is added only when the first SQL variant, which references
                    // @id, was chosen.
                    if (Id.HasValue)
                    {
                        DbInstance.AddInParameter(cmd, "id", DbType.Int32, Id);
                    }
                    DbInstance.AddInParameter(cmd, "@name", DbType.String, Name);
                    DbInstance.AddInParameter(cmd, "@SMSmsgGroupOwner", DbType.String, CurrentTypeID);
                    var dt = DbInstance.ExecuteDataSet(cmd).Tables[0];
                    // Any matching row means the name is taken; the rows themselves are discarded.
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }


        public DataTable SelectLinkMan(string lstId)
        {
            try
            {
                // Builds one placeholder per ID so the values are bound rather than pasted into
                // the SQL. Example: "12,15," is trimmed to "12,15", split into 12 and 15, and
                // yields "in(@ID0,@ID1)". An empty string still yields one parameter, @ID0, with
                // an empty value.
                var id = lstId.TrimEnd(new[] {','}).Split(',');
                var pstrs = new List<string>();
                for (var j = 0; j < id.Length; j++)
                {
                    pstrs.Add(string.Format("@ID{0}", j));
                }
                // The left join keeps link men whose interunit is missing and returns a null
                // InterunitName for them.
                var cmdText =
                    @"select a.TypeID,a.Name,a.mobilePhone,a.sex ,b.name as InterunitName  From CRM_LinkMan a left join CRM_Interunit b on a.interunittypeID=b.typeID where a.TypeID in(" +
                    string.Join(",", pstrs) + ")";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    for (var j = 0; j < id.Length; j++)
                    {
                        // Parameter names must match the placeholders generated above index for
                        // index, because both loops run over the same id array.
                        DbInstance.AddInParameter(cmd, string.Format("@ID{0}", j), DbType.String, id[j]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }


        public DataTable SelectEmployeeInfo(string employeeTypeId)
        {
            try
            {
                // Uses the same trim, split and @IDn placeholder scheme as SelectLinkMan.
                var id = employeeTypeId.TrimEnd(new[] { ',' }).Split(',');
                var pstrs = new List<string>();
                for (var j = 0; j < id.Length; j++)
                {
                    pstrs.Add(string.Format("@ID{0}", j));
                }
                // Only employee columns are selected. The join on ManagerTypeID can return an
                // employee once for each interunit they manage.
                var cmdText = @"SELECT a.TypeID,a.Name,a.MobilePhone,a.Gender FROM dbo.CRM_Employee AS a LEFT JOIN dbo.CRM_Interunit AS b ON a.TypeID=b.ManagerTypeID WHERE a.TypeID in (" +
                              string.Join(",", pstrs) + ")";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    for (var j = 0; j < id.Length; j++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("@ID{0}", j), DbType.String, id[j]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }

        public DataTable SelectEmployee(string lstId)
        {
            try
            {
                var id = lstId.TrimEnd(new[] {','}).Split(',');
                var pstrs = new List<string>();
                for (var j = 0; j < id.Length; j++)
                {
                    pstrs.Add(string.Format("@ID{0}", j));
                }
                // Uses the same placeholder scheme as SelectLinkMan and returns TypeID, Name and
                // mobilePhone for the listed employees. GetGroupInfo uses it for every group type
                // except CustomerManager.
                var cmdText = @"select TypeID,Name,mobilePhone  From CRM_Employee where TypeID in(" +
                              string.Join(",", pstrs) + ")";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    for (var j = 0; j < id.Length; j++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("@ID{0}", j), DbType.String, id[j]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }


        public DataTable SelectLinkManByInterunitTypeId(string InterunitTypeId)
        {
            try
            {
                // These IDs are interunit IDs, not link-man IDs. The filter is on b.TypeID, so
                // every link man of each listed unit is returned, and link men without a matching
                // unit are excluded despite the left join.
                var id = InterunitTypeId.TrimEnd(new[] {','}).Split(',');
                var pstrs = new List<string>();
                for (var j = 0; j < id.Length; j++)
                {
                    pstrs.Add(string.Format("@ID{0}", j));
                }
                var cmdText =
                    @"select a.TypeID,a.Name,a.mobilePhone,a.sex ,b.name as InterunitName  From CRM_LinkMan a left join CRM_Interunit b on a.interunittypeID=b.typeID where b.TypeID in(" +
                    string.Join(",", pstrs) + ")";
                using (var cmd = DbInstance.GetSqlStringCommand(cmdText))
                {
                    for (var j = 0; j < id.Length; j++)
                    {
                        DbInstance.AddInParameter(cmd, string.Format("@ID{0}", j), DbType.String, id[j]);
                    }
                    return DbInstance.ExecuteDataSet(cmd).Tables[0];
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (DbException exp)
            {
                Logger.Write(UILang.Base.DATA_ACCESS_ERROR + "\r\n" + exp.ToString());
                throw new ProgramException(exp.Message);
            }
            catch (Exception ex)
            {
                Logger.Write(UILang.Base.UNKNOWN_ERROR + "\r\n" + ex.ToString());
                throw new ProgramException(ex.Message);
            }
        }
    }
}
