/*
 * Business layer for user groups, built on one UserGroupManagerDAL instance. Read methods map rows
 * to UserGroupInfo or ListItem objects. Create and modify check for a duplicate group name through
 * DAL.IsExist before writing. Membership is handled from both sides: AddEmployeeToGroups hands the
 * DAL one employee with a list of groups, and SaveEmployeesOfGroup hands it one group with a list
 * of employees. CrmCustomException passes through unchanged, and any other exception is logged and
 * rethrown as a ProgramException.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using resx = ZalvoLio.Common.Resources.UILang;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 用户组管理器
    /// </summary>
    public class UserGroupManager : CrmBllBase
    {
        /// <summary>
        /// 用户组数据访问层
        /// </summary>
        private UserGroupManagerDAL DAL;

        /// <summary>
        /// 初始化UserGroupManager类的新实例
        /// </summary>
        public UserGroupManager()
        {
            // The DAL object is created once per manager and reused by every method.
            DAL = new UserGroupManagerDAL();
        }

        /// <summary>
        /// 获取用户组
        /// </summary>
        /// <returns>返回所有用户组列表</returns>
        public ListAndTotalCount<UserGroupInfo> GetGroups()
        {
            try
            {
                // This relies on ListAndTotalCount's constructor providing a non-null List, since
                // rows are added to it directly.
                ListAndTotalCount<UserGroupInfo> groupList = new ListAndTotalCount<UserGroupInfo>();
                DataTable table = DAL.SelectUserGroups();
                foreach (DataRow row in table.Rows)
                {
                    groupList.List.Add(new UserGroupInfo(row));
                }
                // No paging is applied, so TotalCount equals the number of groups read: 7 rows
                // give a TotalCount of 7.
                groupList.TotalCount = groupList.List.Count;
                return groupList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 返回指定用户类型下的所有用户组，不分页
        /// </summary>
        /// <param name="userTypeID">用户类型Id</param>
        /// <returns>返回满足条件的用户组列表</returns>
        public ListAndTotalCount<UserGroupInfo> GetUserGroups(string userTypeID)
        {
            try
            {
                ListAndTotalCount<UserGroupInfo> groupList = new ListAndTotalCount<UserGroupInfo>();
                // The mapping is the same as in GetGroups, but the DAL query is given userTypeID.
                DataTable table = DAL.SelectUserGroups(userTypeID);
                foreach (DataRow row in table.Rows)
                {
                    groupList.List.Add(new UserGroupInfo(row));
                }
                groupList.TotalCount = groupList.List.Count;
                return groupList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 获取特定的用户组
        /// </summary>
        /// <param name="id">组Id</param>
        /// <returns>返回组详细信息</returns>
        public UserGroupInfo GetGroup(int id)
        {
            try
            {
                DataRow row = DAL.SelectUserGroup(id);
                // A missing group becomes a BusinessException with USERGROUP_NOTFIND rather than a
                // null return.
                if (row == null)
                {
                    throw new BusinessException(resx.SystemManage.USERGROUP_NOTFIND,null,-1);
                }
                return new UserGroupInfo(row);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 创建组
        /// </summary>
        /// <param name="newGroup">组相关信息</param>
        /// <returns>返回组Id</returns>
        public int CreateGroup(UserGroupInfo newGroup)
        {
            try
            {
                // This call passes null as the second argument, while ModifyGroup passes the
                // group's own ID; that is the only difference between the two duplicate-name
                // checks.
                if (DAL.IsExist(newGroup.Name, null))
                {
                    throw new BusinessException(resx.SystemManage.USERGROUP_ISEXIST,null,-1);
                }
                // The returned value is the new group's ID as reported by the DAL insert.
                return DAL.InsertUserGroup(newGroup);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 根据组名获取组
        /// </summary>
        /// <param name="groupName">组名</param>
        /// <returns>返回满足条件的组列表</returns>
        public List<UserGroupInfo> GetGroupList(string groupName)
        {
            try
            {
                // groupName is passed to the DAL as the filter; an empty result gives an empty
                // list.
                DataTable table = DAL.SelectUserGroupList(groupName);
                List<UserGroupInfo> groupList = new List<UserGroupInfo>();
                foreach (DataRow row in table.Rows)
                {
                    groupList.Add(new UserGroupInfo(row));
                }
                return groupList;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 修改组信息
        /// </summary>
        /// <param name="group">组信息</param>
        public void ModifyGroup(UserGroupInfo group)
        {
            try
            {
                // The duplicate check runs before the branch below, so a name clash stops either
                // kind of update.
                if (DAL.IsExist(group.Name, group.ID))
                {
                    throw new BusinessException(resx.SystemManage.USERGROUP_ISEXIST,null,-1);
                }
                // IsTemplet decides the update path. True updates the group record by ID and name;
                // false calls ApplyEmployeeGroupToUserGroup with the same two values. Both read
                // ID.Value, so a group with no ID throws InvalidOperationException, which is
                // logged and wrapped as a ProgramException.
                if (group.IsTemplet)
                {
                    DAL.UpdateUserGroup(group.ID.Value, group.Name);
                }
                else
                {
                    DAL.ApplyEmployeeGroupToUserGroup(group.ID.Value, group.Name);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 删除组
        /// </summary>
        /// <param name="ids">组id列表</param>
        public void RemoveUserGroups(params int[] ids)
        {
            try
            {
                // Because ids is a params array, a call with no arguments passes an empty array to
                // the DAL.
                DAL.DeleteUserGroups(ids);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 给用户添加/移除用户组
        /// </summary>
        /// <param name="employeetypeid">用户</param>
        /// <param name="groups">待添加的用户组列表</param>
        public void AddEmployeeToGroups(string employeetypeid, params int[] groups)
        {
            try
            {
                // The employee key and the whole groups array go to the DAL in one call; no
                // per-group checks happen here.
                DAL.AddEmployeeToGroups(employeetypeid,groups);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 查询指定组所包含的用户
        /// </summary>
        /// <param name="groupId">组主键</param>
        /// <returns>返回指定组包含的用户列表</returns>
        public List<ListItem> GetEmployeesByGroup(int groupId)
        {
            try
            {
                List<ListItem> result = new List<ListItem>();
                DataTable table = DAL.SelectEmployeesByGroup(groupId);
                foreach (DataRow row in table.Rows)
                {
                    // Each row gives a ListItem with Name as the first argument and TypeID as the
                    // second. A DBNull in either column becomes an empty string through ToString.
                    result.Add(new ListItem(row["Name"].ToString(), row["TypeID"].ToString()));
                }
                return result;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }

        /// <summary>
        /// 组添加和用户关系
        /// </summary>
        /// <param name="groupId">组主键</param>
        /// <param name="employees">用户主键列表</param>
        public void SaveEmployeesOfGroup(int groupId, params string[] employees)
        {
            try
            {
                // The group ID and the full array of employee keys are passed in one call; an
                // empty array is passed through as is.
                DAL.SetGroupEmployees(groupId, employees);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception exp)
            {
                Logger.Write(string.Format("{0}\r\n{1}", resx.Base.UNKNOWN_ERROR, exp));
                throw new ProgramException(exp.Message, null, -1);
            }
        }
    }
}
