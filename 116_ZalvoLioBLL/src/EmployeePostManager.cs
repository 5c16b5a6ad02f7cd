/*
 * Business logic for job posts: creates, edits, removes and reads post records and the employees
 * linked to each post, handing all storage to one EmployeePostManageDAL held by the manager.
 * Create and edit first reject a duplicate name, then save the post, then write its employee links
 * keyed by post.ID. Read methods turn DataRows into EmployeePostInfo or ListItem objects. Most
 * methods share one error pattern: CrmCustomException passes through unchanged, while any other
 * exception is logged with the unknown-error text and rethrown as a ProgramException carrying only
 * the original message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ListItem = ZalvoLio.Common.Model.ListItem;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 职务管理相关逻辑
    /// </summary>
    public class EmployeePostManager : CrmBllBase
    {
        /// <summary>
        /// Created once in the constructor and shared by every call made on this manager instance.
        /// </summary>
        private EmployeePostManageDAL DAL;

        public EmployeePostManager()
        {
            this.DAL = new EmployeePostManageDAL();
        }

        /// <summary>
        /// 新建职务
        /// </summary>
        /// <param name="post"></param>
        /// <param name="employees"></param>
        public void CreatePost(EmployeePostInfo post, params string[] employees)
        {
            // The name check runs before InsertPost, so a duplicate name stops the create before
            // anything is written.
            try
            {
                //逻辑验证
                if (this.DAL.IsExist(post.Name, ""))
                {
                    throw new BusinessException(UILang.EmployeeManage.POST_ISEXIST);
                }

                //持久化模型
                this.DAL.InsertPost(post);

                //逻辑处理，写入该职位关联的事业伙伴
                if (employees.Length > 0)
                {
                    // Links are written only when at least one employee is given, and only after
                    // InsertPost, because they are keyed by post.ID.
                    this.DAL.SetPostEmployees(post.ID, employees);
                }
            }
            catch (CrmCustomException)
            {
                // A bare throw rethrows custom exceptions with their type and stack unchanged, so
                // callers can tell them apart from wrapped errors.
                throw;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                // The wrapped exception keeps only the message; the full exception text, stack
                // included, exists only in the log line written above.
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// 编辑职务
        /// </summary>
        /// <param name="post"></param>
        /// <param name="employees"></param>
        public void EditPost(EmployeePostInfo post, params string[] employees)
        {
            // Same order as CreatePost, except that post.ID is passed to the name check and the
            // links are rewritten without a length test, so an empty array still reaches
            // SetPostEmployees.
            try
            {
                //逻辑验证
                if (this.DAL.IsExist(post.Name, post.ID))
                {
                    throw new BusinessException(UILang.EmployeeManage.POST_ISEXIST);
                }

                //持久化模型
                this.DAL.UpdatePost(post);

                //写入该职位关联的事业伙伴
                this.DAL.SetPostEmployees(post.ID, employees);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// 解除职务
        /// </summary>
        /// <param name="typeids"></param>
        public void RemovePost(string[] typeids)
        {
            // This goes straight to the DAL without try/catch, so its exceptions reach the caller
            // unlogged and unwrapped.
            this.DAL.DeletePost(typeids);
        }

        /// <summary>
        /// 获取职务列表
        /// </summary>
        /// <returns></returns>
        public ListAndTotalCount<EmployeePostInfo> GetPosts()
        {
            try
            {
                ListAndTotalCount<EmployeePostInfo> ltc = new ListAndTotalCount<EmployeePostInfo>();

                //调用数据访问对象
                DataTable dt = this.DAL.SelectPosts();

                //组装显示对象
                foreach (DataRow dr in dt.Rows)
                {
                    ltc.List.Add(new EmployeePostInfo(dr));
                }
                // TotalCount is just the number of rows returned, for example 3 rows give
                // TotalCount 3; no paging is applied here.
                ltc.TotalCount = ltc.List.Count;
                return ltc;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// 获取职务
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public EmployeePostInfo GetPost(string typeid)
        {
            try
            {
                //调用数据访问对象
                DataRow dr = this.DAL.SelectPost(typeid);
                // A missing row becomes a not-found BusinessException instead of a null return.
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
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }

        /// <summary>
        /// 获取该职位关联的事业伙伴列表
        /// </summary>
        /// <param name="typeid"></param>
        /// <returns></returns>
        public List<ListItem> GetPostCoEmployees(string typeid)
        {
            try
            {
                //组装显示对象
                List<ListItem> employees = new List<ListItem>();

                //调用数据访问对象
                DataTable dt = DAL.SelectPostCoEmployees(typeid);
                foreach (DataRow dr in dt.Rows)
                {
                    // Each row becomes a ListItem built from its Name and TypeID columns, in the
                    // order the DAL returned them.
                    employees.Add(new ListItem(dr["Name"].ToString(), dr["TypeID"].ToString()));
                }
                return employees;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception error)
            {
                Logger.Write(string.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, error));
                throw new ProgramException(error.Message);
            }
        }
    }

}
