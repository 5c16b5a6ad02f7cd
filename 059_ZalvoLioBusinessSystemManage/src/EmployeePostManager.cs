/*
 * Business layer for duties that checks names, sequences the data access calls and turns `DataRow`
 * results into `EmployeePostInfo` models or list items. Create and edit first check name
 * uniqueness through `IsExist`, then write the duty, then pass its employee list to
 * `SetPostEmployees`. On create, that last step depends on `InsertPost` having filled in the new
 * ID. Reads go to the matching `Select` methods and are wrapped in the same log-and-rethrow
 * pattern as the data layer.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.Common.Model;
using System.Data;

namespace ZalvoLio.Business.SystemManage
{
    /// <summary>
    /// 职务管理业务类
    /// </summary>
    public class EmployeePostManager:Common.CrmBllBase
    {
        /// <summary>
        /// Each manager instance gets its own data access object, created in the constructor.
        /// </summary>
        private EmployeePostManageDAL DAL;

        /// <summary>
        /// 初始化职务管理业务类实例
        /// </summary>
        /// <param name="user">当前用户信息</param>
        public EmployeePostManager(LoginUserInfo user)
            : base(user)
        {
            DAL = new EmployeePostManageDAL();
        }

        /// <summary>
        /// 新建职务
        /// </summary>
        /// <param name="post">职务信息</param>
        /// <param name="employees">职务中的员工</param>
        public void CreatePost(EmployeePostInfo post, params string[] employees)
        {
            // The name check, the insert and the employee linking are three separate database
            // calls made in this order.
            try
            {
                //数据验证
                if (DAL.IsExist(post.Name))
                {
                    throw new BusinessException(UILang.EmployeeManage.POST_ISEXIST);
                }
                else
                {
                    // After this call `post.ID` holds the generated ID, which the employee linking
                    // below needs.
                    DAL.InsertPost(post);
                    //设置职务中的员工
                    if (employees.Length > 0)
                    {
                        DAL.SetPostEmployees(post.ID, employees);
                    }
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 编辑职务
        /// </summary>
        /// <param name="post">职务信息</param>
        /// <param name="employees">职务中的员工</param>
        public void EditPost(EmployeePostInfo post, params string[] employees)
        {
            try
            {
                //数据验证
                if (DAL.IsExist(post.Name, post.ID))
                {
                    throw new BusinessException(UILang.EmployeeManage.POST_ISEXIST);
                }
                else
                {
                    //编辑职务
                    DAL.UpdatePost(post);
                    //设置职务中的员工
                    DAL.SetPostEmployees(post.ID, employees);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }

        /// <summary>
        /// 删除职务
        /// </summary>
        /// <param name="typeids">职务ID</param>
        public void RemovePost(string[] typeids)
        {
            // Errors are logged and wrapped inside `DeletePost` itself, so this method adds no
            // handler of its own.
            DAL.DeletePost(typeids);
        }

        /// <summary>
        /// 获取所有职务列表
        /// </summary>
        public ListAndTotalCount<EmployeePostInfo> GetPosts(string existsTypeID = "")
        {
            try
            {
                var list = new ListAndTotalCount<EmployeePostInfo>();
                // Each row from the list query becomes one model; `existsTypeID` passes through
                // unchanged as the comma-separated list of duties to leave out.
                foreach (DataRow dr in DAL.SelectPosts(existsTypeID).Rows)
                {
                    list.List.Add(new EmployeePostInfo(dr));
                }
                // No paging happens here, so the total is just the number of rows returned.
                list.TotalCount = list.List.Count;
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取指定职务信息
        /// </summary>
        /// <param name="typeid">职务ID</param>
        /// <returns>职务信息</returns>
        public EmployeePostInfo GetPost(string typeid)
        {
            try
            {
                // A null row means no duty with that ID exists, and it is reported as a business
                // error rather than a null return.
                DataRow dr = DAL.SelectPost(typeid);
                if (dr == null)
                {
                    throw new BusinessException(UILang.EmployeeManage.POST_NOTFIND);
                }
                return new EmployeePostInfo(dr);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 职务内容
        /// </summary>
        public List<EmployeePostInfo> GetPostContent(string typeId)
        {
            try
            {
                List<EmployeePostInfo> list = new List<EmployeePostInfo>();
                // A blank ID falls back to the logged-in user's `TypeID`, so callers can ask for
                // the current user's duties without knowing their ID.
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    typeId = this.CurrentUserInfo.TypeID;
                }
                foreach (DataRow dr in DAL.SelectPostByEmployee(typeId).Rows)
                {
                    list.Add(new EmployeePostInfo(dr));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 获取指定职务中所包含的员工信息
        /// </summary>
        /// <param name="typeid">职务ID</param>
        /// <returns>职务中的员工</returns>
        public List<ListItem> GetPostCoEmployees(string typeid)
        {
            try
            {
                List<ListItem> list = new List<ListItem>();
                foreach (DataRow dr in DAL.SelectPostCoEmployees(typeid).Rows)
                {
                    // The display text comes from the employee's `Name` and the value from the
                    // employee's `TypeID`, the two columns that `SelectPostCoEmployees` returns.
                    list.Add(new ListItem(dr["Name"].ToString(), dr["TypeID"].ToString()));
                }
                return list;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
    }
}
