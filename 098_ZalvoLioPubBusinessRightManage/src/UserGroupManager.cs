/*
 * Business-layer manager for permission user groups that sits on top of one UserGroupManagerDAL
 * instance and turns its DataTable and DataRow results into UserGroupInfo or ListItem objects.
 * Every public method shares the same error handling: CrmCustomException instances are rethrown
 * unchanged, and anything else is logged with the unknown-error text and replaced by a
 * ProgramException carrying only the original message. Methods that change group membership also
 * look up each affected online user by the MD5 hash of their employee type id and clear that
 * user's four cached right collections.
 */
using System;
using System.Data;
using System.Collections.Generic;

using ZalvoLio.Common;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.PubBusiness.RightManage
{
    /// <summary>
    /// 功能权限组管理
    /// </summary>
    public class UserGroupManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and used by every method of this manager for all
        /// database reads and writes.
        /// </summary>
        private UserGroupManagerDAL DAL;

        #region 构造函数

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="m_LoginUserInfo">当前用户</param>
        public UserGroupManager(LoginUserInfo m_LoginUserInfo)
            : base(m_LoginUserInfo)
        {
            // The base constructor receives the current login user first, so the DAL is only
            // created once that user has been recorded.
            DAL = new UserGroupManagerDAL();
        }

        #endregion

        #region 模板组

        /// <summary>
        /// 取员工组
        /// </summary>
        /// <returns>员工组</returns>
        public ListAndTotalCount<UserGroupInfo> GetGroups()
        {
            try
            {
                ListAndTotalCount<UserGroupInfo> list = new ListAndTotalCount<UserGroupInfo>();
                // The parameterless SelectUserGroups call has no filter argument, unlike the
                // overloads below that pass user type ids.
                DataTable result = DAL.SelectUserGroups();
                foreach (DataRow dr in result.Rows)
                {
                    list.List.Add(new UserGroupInfo(dr));
                }
                // TotalCount is the number of rows loaded here, not a separate count query, so
                // five returned rows give a TotalCount of 5.
                list.TotalCount = list.List.Count;
                return list;
            }
            catch (Common.Exception.CrmCustomException)
            {
                // A bare throw keeps the original stack trace of the custom exception.
                throw;
            }
            catch (Exception Exp)
            {
                // The whole exception object is formatted into the log, so the stack trace is
                // recorded here. Only its message travels on in the ProgramException below.
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 取指定用户类型的员工组
        /// </summary>
        /// <returns>员工组</returns>
        public ListAndTotalCount<UserGroupInfo> GetUserGroups(string userTypeID)
        {
            try
            {
                ListAndTotalCount<UserGroupInfo> list = new ListAndTotalCount<UserGroupInfo>();
                // For a call with exactly one string, C# picks this overload over the params
                // version, so GetUserGroups("x") returns a ListAndTotalCount. GetUserGroups("x",
                // "y") or GetUserGroups() resolve to the List-returning overload instead.
                DataTable result = DAL.SelectUserGroups(userTypeID);
                foreach (DataRow dr in result.Rows)
                {
                    list.List.Add(new UserGroupInfo(dr));
                }
                list.TotalCount = list.List.Count;
                return list;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 取指定用户类型的员工组
        /// </summary>
        /// <param name="userTypeID">null为取全部</param>
        /// <returns></returns>
        public List<UserGroupInfo> GetUserGroups(params string[] userTypeID)
        {
            try
            {
                List<UserGroupInfo> list = new List<UserGroupInfo>();
                // The whole array is passed to the DAL unchanged. Unlike the single-id overload,
                // the result is a plain list with no total count.
                DataTable result = DAL.SelectUserGroups(userTypeID);
                foreach (DataRow dr in result.Rows)
                {
                    list.Add(new UserGroupInfo(dr));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 取用户组
        /// </summary>
        /// <param name="id">usergroup的ID</param>
        /// <returns>用户组</returns>
        public UserGroupInfo GetGroup(int id)
        {
            try
            {
                DataRow result = DAL.SelectUserGroup(id);
                // A null row from the DAL means no group has this id, and that is reported as a
                // business error rather than a null return.
                if (result == null) throw new Common.Exception.BusinessException(Common.Resources.UILang.SystemManage.USERGROUP_NOTFIND);
                return new UserGroupInfo(result);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 创建用户组
        /// </summary>
        /// <param name="newGroup">新增加的用户组</param>
        /// <returns>新增加的用户组的ID</returns>
        public int CreateGroup(UserGroupInfo newGroup)
        {
            try
            {
                // Passing null as the second argument gives no id to exclude, so any existing
                // group with the same name blocks creation. The DAL's insert result is returned as
                // the new group's id.
                if (DAL.IsExist(newGroup.Name, null)) throw new Common.Exception.BusinessException(Common.Resources.UILang.SystemManage.USERGROUP_ISEXIST);
                return DAL.InsertUserGroup(newGroup);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 查询员工组列表
        /// </summary>
        /// <param name="groupName">员工组名称</param>
        /// <returns></returns>
        public List<UserGroupInfo> GetGroupList(string groupName)
        {
            try
            {
                // The name is handed to the DAL as is, and any matching rule, such as exact or
                // partial, belongs to that query.
                DataTable result = DAL.SelectUserGroupList(groupName);
                List<UserGroupInfo> list = new List<UserGroupInfo>();
                foreach (DataRow dr in result.Rows)
                {
                    list.Add(new UserGroupInfo(dr));
                }
                return list;

            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }

        }

        /// <summary>
        /// 修改用户组
        /// </summary>
        /// <param name="group"></param>
        public void ModifyGroup(UserGroupInfo group)
        {
            try
            {
                // The group's own ID is passed so that keeping its current name is not reported as
                // a duplicate of itself.
                if (DAL.IsExist(group.Name, group.ID))
                    throw new Common.Exception.BusinessException(Common.Resources.UILang.SystemManage.USERGROUP_ISEXIST);

                // Template groups are only updated by id and name. Other groups go through
                // ApplyEmployeeGroupToUserGroup instead. Both branches read ID.Value, so a group
                // without an ID fails here, and that failure reaches the caller as a
                // ProgramException.
                if (group.IsTemplet)
                    DAL.UpdateUserGroup(group.ID.Value, group.Name);
                else
                    DAL.ApplyEmployeeGroupToUserGroup(group.ID.Value, group.Name);

            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 删除用户组
        /// </summary>
        /// <param name="ids">群组IDD</param>
        public void RemoveUserGroups(params int[] ids)
        {
            try
            {
                // All ids go to the DAL in a single call, and an empty array is passed through as
                // it is.
                DAL.DeleteUserGroups(ids);
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 员工添加到组
        /// </summary>
        public void AddEmployeeToGroups(string employeetypeid, params int[] groups)
        {
            try
            {
                DAL.AddEmployeeToGroups(employeetypeid, groups);
                // Online users are keyed by the MD5 hash of the employee type id, so the same
                // hashing must be used here to find the session.
                LoginUserInfo user = PubBusiness.OnlineUser.OnlineUserManager.Instance.Get(employeetypeid.GetMd5HashCode(), false);
                if (user != null)
                {
                    // Only a user who is currently online is touched. Clearing these four
                    // collections drops their cached rights after the membership change. A null
                    // lookup result means there is nothing to clear.
                    user.Config.SpecialRight.Clear();
                    user.Config.OperationRight.Clear();
                    user.Config.ViewRight.Clear();
                    user.Config.BbSRight.Clear();
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 取组员工IDs
        /// </summary>
        /// <param name="groupId">组id</param>
        public List<Common.Model.ListItem> GetEmployeesByGroup(int groupId)
        {
            try
            {
                DataTable result = DAL.SelectEmployeesByGroup(groupId);
                List<Common.Model.ListItem> list = new List<Common.Model.ListItem>();
                foreach (DataRow dr in result.Rows)
                {
                    // Each row must have Name and TypeID columns. Name becomes the item's text and
                    // TypeID its value, which SaveEmployeesOfGroup also reads as the member key.
                    list.Add(new Common.Model.ListItem(dr["Name"].ToString(), dr["TypeID"].ToString()));
                }
                return list;
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 设置组员工
        /// </summary>
        /// <param name="groupId">组id</param>
        /// <param name="employees">员工IDs</param>
        public void SaveEmployeesOfGroup(int groupId, params string[] employees)
        {
            try
            {
                List<string> typeids = new List<string>();
                // Current members are read before SetGroupEmployees replaces them. Reading them
                // afterwards would lose the ids of removed members, and their online rights would
                // not be cleared.
                foreach (DataRow dr in DAL.SelectEmployeesByGroup(groupId).Rows)
                {
                    typeids.Add(dr["TypeID"].ToString());
                }

                DAL.SetGroupEmployees(groupId, employees);

                // Users listed in employees and the group's previous members are both refreshed,
                // so an online user who lost membership does not keep the group's rights.
                typeids.AddRange(employees);
                // The list can hold duplicates. With old members {A,B} and new members {B,C}, it
                // becomes A,B,B,C, and clearing B twice has the same effect as clearing once.
                foreach (string typeid in typeids)
                {
                    LoginUserInfo user = PubBusiness.OnlineUser.OnlineUserManager.Instance.Get(typeid.GetMd5HashCode(),false);
                    if (user != null)
                    {
                        user.Config.SpecialRight.Clear();
                        user.Config.OperationRight.Clear();
                        user.Config.ViewRight.Clear();
                        user.Config.BbSRight.Clear();
                    }
                }

            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }

        /// <summary>
        /// 复制用户组权限
        /// </summary>
        /// <param name="groupId">用户组编码</param>
        /// <param name="groupName">用户组名称</param>
        public void GroupCopy(int groupId, string groupName)
        {
            try
            {
                // The DAL reports the outcome as a status code. Values -1, -2 and -3 become
                // business errors, and any other value returns silently as success.
                int result = DAL.GroupCopy(groupId, groupName);
                if (result == -1)
                {
                    // These messages are literal strings, unlike the resource-based messages used
                    // in the rest of this class.
                    throw new Common.Exception.BusinessException("未找到指定用户组。");
                }
                else if (result == -2)
                {
                    throw new Common.Exception.BusinessException("用户组名称已存在，请重新输入。");
                }
                else if (result == -3)
                {
                    throw new Common.Exception.BusinessException("用户组复制失败。");
                }
            }
            catch (Common.Exception.CrmCustomException)
            {
                throw;
            }
            catch (Exception Exp)
            {
                this.Logger.Write(string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, Exp));
                throw new Common.Exception.ProgramException(Exp.Message);
            }
        }
        #endregion


    }
}
