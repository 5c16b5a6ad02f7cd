/*
 * Business-layer operations for personal groups: listing, loading, creating, editing, deleting,
 * ordering and marking a default group, plus reading and changing an employee's group memberships.
 * Each public method builds a new PersonalGroupManagerDAL, calls it, and shapes the returned
 * DataTable or DataSet into ListItem lists, PersonalGroupInfo objects or comma-joined name
 * strings. Most methods share one error pattern: a CrmCustomException is rethrown unchanged, and
 * any other exception is logged and replaced by a ProgramException. The only state shared between
 * methods is CurrentUserInfo from the base class, whose TypeID scopes the default-group and
 * membership calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Resources;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.Model;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 个人组管理相关操作
    /// </summary>
    public class PersonalGroupManager : CrmBllBase
    {
        /// <summary>
        /// The user is handed to CrmBllBase, which exposes it as CurrentUserInfo; GetGroupMembers,
        /// GetDefalutGroup, SetDefault, SetNoDefault and GetPersonalGroup all read it.
        /// </summary>
        public PersonalGroupManager(ZalvoLio.Model.LoginUserInfo user)
            : base(user) { }
        /// <summary>
        /// 获得组成员（已激活状态的）
        /// </summary>
        /// <param name="groupid"></param>
        /// <returns></returns>
        public List<EmployeeInfo> GetGroupMembers(int groupid)
        {
            try
            {

                List<EmployeeInfo> emplst = new List<EmployeeInfo>();
                // The DAL returns member type ids as one comma-joined string. For example, "3,,7,"
                // splits with RemoveEmptyEntries into ["3","7"], so empty pieces never reach
                // GetEmployees.
                string typeids = new PersonalGroupManagerDAL().GetGroupMemberTypeIDs(groupid);
                // A null or blank id string skips the lookup, so the caller gets an empty list
                // rather than null.
                if (!string.IsNullOrWhiteSpace(typeids))
                {
                    //查询指定typeid的成员信息（EmployeeInfo）
                    emplst = new EmployeeManager(CurrentUserInfo).GetEmployees(typeids.Split(new char[] { ',' },StringSplitOptions.RemoveEmptyEntries));
                    //排除已经停用的人员
                    emplst.RemoveAll(item => item.IsActive == false);
                }
                return emplst;

            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                // The full exception, stack trace included, goes to the log. The rethrown
                // ProgramException carries only the message, so callers lose the original type and
                // stack.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取个人分组列表
        /// </summary>
        /// <param name="GroupType">分组类型</param>
        /// <param name="OwnerTypeID">客户类型ID</param>
        /// <returns></returns>
        public List<ListItem> GetPersonGroupList(CommonPersonalGroupType GroupType, string OwnerTypeID)
        {
            List<ListItem> listitem = new List<ListItem>();
            // This passes true as the third argument, while GetPersonalGroupList passes false to
            // the same DAL call. There is no try/catch here, so DAL exceptions reach the caller
            // unwrapped.
            DataTable dt = new PersonalGroupManagerDAL().PersonalGroup(GroupType, OwnerTypeID, true);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // Value comes from the "Id" column and Text from "GroupName". A DBNull field
                    // turns into "" through ToString.
                    listitem.Add(new ListItem() { Value = dr["Id"].ToString(), Text = dr["GroupName"].ToString() });
                }
            }
            return listitem;
        }

        /// <summary>
        /// 通过客户类型ID
        /// </summary>
        /// <param name="OwnerTypeID"></param>
        /// <returns></returns>
        public ListAndTotalCount<PersonalGroupInfo> GetPersonalGroupList(CommonPersonalGroupType GroupType, string OwnerTypeID)
        {
            try
            {
                PersonalGroupManagerDAL groupDAL = new PersonalGroupManagerDAL();
                // Every group row of the requested type is read here; member names and referencing
                // group types are attached further down.
                DataTable dt = groupDAL.PersonalGroup(GroupType, OwnerTypeID,false);
                List<string> typeidlist = new List<string>();
                foreach (DataRow dr in dt.Rows)
                {
                    // A DBNull ReceiverTypeID turns into "" and is skipped, so typeidlist holds
                    // only real ids, in row order.
                    string typeid = dr["ReceiverTypeID"].ToString();
                    if (!string.IsNullOrWhiteSpace(typeid))
                    {
                       typeidlist.Add(typeid); 
                    }
                }
                DataSet dsmem = null;
                List<PersonalGroupInfo> perlst = new List<PersonalGroupInfo>();
                // Groups are returned even when none of them has a member type id; member names
                // are only looked up when at least one id exists.
                if (dt.Rows.Count > 0)
                {
                    // Names for all groups are fetched in one batched call. When no group has a
                    // type id, dsmem stays null, and the check before the index below keeps it
                    // from being read.
                    dsmem = typeidlist.Count > 0 ? groupDAL.SelectEmployeeName(typeidlist) : null; //得到所有的名字
                    // The extra GroupMember column is added to the table before its rows are
                    // handed to the PersonalGroupInfo constructor.
                    dt.Columns.Add("GroupMember", typeof(string));
                    string refgroup = string.Empty;
                    int k = 0;
                    for (int i = 0, j = dt.Rows.Count; i < j; i++)
                    {
                        refgroup = string.Empty;
                        // This issues one SelectGroupType query per group row. Each GroupType
                        // value is appended with a trailing comma, so types A and B give "A,B,".
                        foreach (DataRow dr in groupDAL.SelectGroupType(int.Parse(dt.Rows[i]["ID"].ToString())).Rows)
                        {
                            refgroup += dr["GroupType"].ToString() + ",";
                        }
                        PersonalGroupInfo pergroup = new PersonalGroupInfo(dt.Rows[i], refgroup);
                        // Trailing commas are stripped from GroupTypeLstName, turning "A,B," into
                        // "A,B".
                        pergroup.GroupTypeLstName = pergroup.GroupTypeLstName.TrimEnd(',');
                        // Relies on SelectEmployeeName returning one table per type id, in the same
                        // order as typeidlist. Only groups whose ReceiverTypeID is set have a table,
                        // so a separate index advances for those groups alone.
                        if (!string.IsNullOrWhiteSpace(dt.Rows[i]["ReceiverTypeID"].ToString()))
                        {
                            // With post-increment, rows whose type ids are "5", "" and "9" read
                            // tables 0 and 1, for rows 0 and 2. Row 1 keeps its default
                            // GroupMember.
                            pergroup.GroupMember = GetEmployeeNameStringByDataTable(dsmem.Tables[k++]);
                        }
                        perlst.Add(pergroup);
                    }
                }
                // TotalCount is simply the list length, because no paging is applied.
                return new ListAndTotalCount<PersonalGroupInfo>() { TotalCount = perlst.Count, List = perlst };
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 根据客户类型获取所有组
        /// </summary>
        /// <param name="userTypeID"></param>
        /// <returns></returns>
        public List<ListItem> GetGroupUserAll(string userTypeID)
        {
            try
            {
                List<ListItem> lstList = new List<ListItem>();
                // Value is taken from the "ID" column here, not "Id" as in GetPersonGroupList.
                DataTable dt = new PersonalGroupManagerDAL().SelectGroup(userTypeID);
                if (dt != null && dt.Rows.Count > 0)
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        lstList.Add(new ListItem() { Text = dr["GroupName"].ToString(), Value = dr["ID"].ToString() });
                    }
                }
                return lstList;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 得到加载到编辑页面的对象
        /// </summary>
        /// <param name="id"></param>  <returns></returns>
        public ZalvoLio.Model.PersonalGroupInfo GetPersonalGroupInfo(int id)
        {
            try
            {
                PersonalGroupManagerDAL groupDAL = new PersonalGroupManagerDAL();
                ZalvoLio.Model.PersonalGroupInfo pergroup = new PersonalGroupInfo();
                // Only the first returned row is used as the group's detail.
                DataTable dt = groupDAL.GetGroupMember(id); //得到分组详细
                if (dt != null && dt.Rows.Count > 0)
                {
                    string refgroup = string.Empty;
                    // The group id is read back from the row instead of using the id parameter.
                    DataTable dtgrouptype = groupDAL.SelectGroupType(int.Parse(dt.Rows[0]["ID"].ToString()));   //得到该分组所有引用列表

                    if (dtgrouptype != null && dtgrouptype.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtgrouptype.Rows)
                            refgroup += dr["GroupType"].ToString() + ",";
                    }
                    // Here refgroup is passed with its trailing comma, and no TrimEnd follows,
                    // unlike in GetPersonalGroupList.
                    pergroup = new PersonalGroupInfo(dt.Rows[0], refgroup);
                    if (!string.IsNullOrWhiteSpace(dt.Rows[0]["ReceiverTypeID"].ToString()))
                    {
                        List<string> typeIDLst = new List<string>();
                        typeIDLst.Add(dt.Rows[0]["ReceiverTypeID"].ToString());
                        // A single-id list is passed, so the set's first table holds that group's
                        // member names.
                        DataTable dtmember = groupDAL.SelectEmployeeName(typeIDLst).Tables[0];
                        // GroupMember is set only when at least one name row exists; otherwise it
                        // keeps whatever the constructor gave it.
                        if (dt != null && dtmember.Rows.Count > 0)
                        {
                            pergroup.GroupMember = GetEmployeeNameStringByDataTable(dtmember);  //得到所有的名字
                        }
                    }
                }
                // If no row was found, a default-constructed PersonalGroupInfo is returned rather
                // than null.
                return pergroup;
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 得到默认个人分组
        /// </summary>
        /// <param name="GroupType"></param>
        /// <returns></returns>
        public int? GetDefalutGroup(CommonPersonalGroupType GroupType)
        {
            // The lookup is scoped to the current user's TypeID and yields either a row-like
            // object or null.
            var defaultgroup = new PersonalGroupManagerDAL().SelectDefalutGroup(CurrentUserInfo.TypeID, GroupType);
            // A null result maps to a null int?; otherwise the "ID" field goes through
            // Convert.ToInt32.
            return defaultgroup == null ? null : (int?)Convert.ToInt32(defaultgroup["ID"]);
        }

        #region DATATABLE转STRING
        /// <summary>
        /// 把一个datatabl全部数据通过','逗号串成字符返回
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>

        private string GetEmployeeNameStringByDataTable(DataTable dt)
        {
            // The first column of each row is trimmed and joined with commas. For example, rows "
            // Ann " and "Bo" give "Ann,Bo".
            StringBuilder result = new StringBuilder();

            foreach (DataRow dr in dt.Rows)
            {
                result.Append(dr[0].ToString().Trim());
                result.Append(",");
            }
            // The last trailing comma is removed. An empty table leaves the builder empty and
            // returns "".
            if (result.Length > 0)
                return result.Remove(result.Length - 1, 1).ToString();
            else
                return "";
        }
        #endregion

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="ids"></param>
        public void Remove(List<int> ids)
        {
            try
            {
                // The id list goes to the DAL as is, with no check here for a null or empty list.
                new PersonalGroupManagerDAL().Delete(ids);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 增加
        /// </summary>
        /// <param name="pgi"></param>
        public void Add(ZalvoLio.Model.PersonalGroupInfo pgi)
        {
            try
            {
                // Insert returning -1 is treated as "group already exists" and turned into a
                // BusinessException with the GROUP_ISEXIST message. Any other return value counts
                // as success.
                int rValue = new PersonalGroupManagerDAL().Insert(pgi);
                if (rValue == -1)
                {
                    throw new BusinessException(PersonalGroup.GROUP_ISEXIST);
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 编辑
        /// </summary>
        /// <param name="pgi"></param>
        public void Edit(ZalvoLio.Model.PersonalGroupInfo pgi)
        {
            try
            {
                // Update's result is not inspected, so only exceptions signal failure.
                new PersonalGroupManagerDAL().Update(pgi);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 是否设默认
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="groupID"></param>
        public void SetDefault(CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                // The default flag is changed within the current user's TypeID for the given group
                // type.
                new PersonalGroupManagerDAL().UpdateGroupDefault(CurrentUserInfo.TypeID, groupType, groupID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 取消设为默认
        /// </summary>
        /// <param name="groupType"></param>
        /// <param name="groupID"></param>
        public void SetNoDefault(CommonPersonalGroupType groupType, int groupID)
        {
            try
            {
                // The same scoping applies here: the current user's TypeID together with the group
                // type and group id.
                new PersonalGroupManagerDAL().UpdateGroupNoDefault(CurrentUserInfo.TypeID, groupType, groupID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取个人组的组员
        /// </summary>
        /// <param name="employeeTypeId">员工TypeID</param>
        /// <returns>DataSet包含两个DataTable,保存已选机未选的内容</returns>
        public DataSet GetPersonalGroup(string employeeTypeId)
        {
            try
            {
                // Both the employee's type id and the current user's TypeID go to the DAL, which
                // builds the returned set.
                return new PersonalGroupManagerDAL().SelectGrouupByEmployee(employeeTypeId, CurrentUserInfo.TypeID);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 批量修改员工分组
        /// </summary>
        /// <param name="delLst"></param>
        /// <param name="addlst"></param>
        /// <param name="employeetypeId"></param>
        public void SaveEmployeeGroup(List<string> delLst, List<string> addlst, string employeetypeId)
        {
            try
            {
                // When both lists are empty, or employeetypeId is blank, the method returns
                // without doing anything. A null list throws a NullReferenceException here, which
                // the catch below wraps as a ProgramException.
                if (delLst.Count > 0 || addlst.Count > 0)
                {
                    if (!string.IsNullOrWhiteSpace(employeetypeId))
                    {
                        new PersonalGroupManagerDAL().updateEmployeeGroup(delLst, addlst, employeetypeId);
                    }
                }
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        /// <summary>
        /// 保存排序
        /// </summary>
        /// <param name="lstIds"></param>
        public void SaveSort(string lstIds, CommonPersonalGroupType grouptype)
        {
            try
            {
                List<string> ids = new List<string>();
                if (!string.IsNullOrWhiteSpace(lstIds))
                {
                    // TrimEnd removes only trailing commas, so "4,2,9," gives ["4","2","9"]. An
                    // inner empty slot, as in "4,,2", still yields an empty string in the list.
                    foreach (string id in lstIds.TrimEnd(',').Split(','))
                    {
                        ids.Add(id);
                    }
                }
                // The DAL is called even when lstIds is blank, in which case it receives an empty
                // list.
                new PersonalGroupManagerDAL().SaveSort(ids, grouptype);
            }
            catch (CrmCustomException) { throw; }
            catch (Exception e)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
    }
}
