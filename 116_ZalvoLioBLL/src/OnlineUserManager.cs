/*
 * Manages the table of logged-in users by passing each request to the OnlineUserManagerDAL created
 * in the constructor and shaping its DataTable or count results. Each public method wraps its DAL
 * call in the same error pattern: a CrmCustomException passes through unchanged, while any other
 * exception is logged with the UNKNOWN_ERROR text and rethrown as a ProgramException.
 * GetOnlineUser turns the first matching row into an OnlineUserInfo, and GetUserOnlineState maps
 * requested IDs to online flags.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.DAL;
using System.Data;
using OnlineUserInfo = ZalvoLio.Common.Model.OnlineUserInfo;

namespace ZalvoLio.BLL
{
    /// <summary>
    /// 功能：登录用户管理
    /// </summary>
    public class OnlineUserManager : CrmBllBase
    {
        #region 属性

        /// <summary>
        /// 数据库操作
        /// </summary>
        private OnlineUserManagerDAL DAL;

        #endregion

        #region 构造

        public OnlineUserManager()
        {
            // Every public method depends on this DAL instance, so it must exist before any of
            // them runs.
            DAL = new OnlineUserManagerDAL();
        }

        #endregion

        #region 方法

        /// <summary>
        /// 用户登录 - 添加到在线列表
        /// </summary>
        /// <param name="user"></param>
        public void Add(LoginUserInfo user)
        {
            try
            {
                this.DAL.Insert(user);
            }
            catch (CrmCustomException)
            {
                // A bare throw keeps the original stack trace, and these custom exceptions are not
                // logged at this level.
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                // Only the message goes into the ProgramException; the full exception text, with
                // its stack trace, is kept only in the log entry written above.
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 用户退出 - 移除在线列表
        /// </summary>
        /// <param name="uTypeId">用户类型ID</param>
        public void Remove(string uTypeId)
        {
            try
            {
                this.DAL.Delete(uTypeId);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        /// <param name="uTypeId">用户类型ID</param>
        /// <returns>在线用户信息</returns>
        public OnlineUserInfo GetOnlineUser(string uTypeId)
        {
            try
            {
                var data = this.DAL.SelectOnlineUser(uTypeId);

                // No row for the ID means the online entry is gone, so the caller gets an error
                // asking the user to log in again rather than a null result.
                if (data.Rows.Count == 0)
                {
                    throw new BusinessException("用户信息已注销，请重新登录。");
                }

                // Only the first row is used if the query returns several.
                return new OnlineUserInfo(data.Rows[0]);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 是否存在用户
        /// </summary>
        /// <param name="uTypeId">用户类型ID</param>
        /// <returns>用户是否存在</returns>
        public bool IsExistOnlineUser(string uTypeId)
        {
            try
            {
                // The DAL returns a number, and any nonzero value counts as existing.
                return this.DAL.IsExistOnlineUser(uTypeId) != 0;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 更新在线用户状态
        /// </summary>
        /// <param name="now">当前时间</param>
        public void UpdateLastConnectTimeOfCurrentUser(DateTime now)
        {
            try
            {
                // The caller supplies the time, so the stored value follows the caller's clock.
                this.DAL.UpdateLastConnectTimeOfCurrentUser(now);
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取用户列表 HashTable
        /// </summary>
        /// <param name="userlist">在线用户查询条件</param>
        /// <returns>用户列表 在线状态</returns>
        public Hashtable GetUserOnlineState(List<string> userlist)
        {
            try
            {
                Hashtable hashuser = new Hashtable();
                var onlineuserdatarows = this.DAL.SelectUserOnline();
                // Intersect and Except both yield distinct IDs, and together they cover each ID in
                // userlist exactly once, so the Add calls below never hit a duplicate key. For
                // example, userlist ["a","b","a"] with online rows "a" and "c" gives {a: true, b:
                // false}. A null userlist makes LINQ throw ArgumentNullException, which is wrapped
                // as a ProgramException.
                var onlineuserlist = userlist.Intersect(from m in onlineuserdatarows.AsEnumerable() select m["UserTypeID"].ToString());

                var notonlineuserlist = userlist.Except(from m in onlineuserdatarows.AsEnumerable() select m["UserTypeID"].ToString());

                // Both LINQ sets are lazy, so each one is evaluated over the DataTable rows only
                // when its loop runs.
                foreach (var item in onlineuserlist)
                {
                    hashuser.Add(item, true);
                }

                // IDs that are online but absent from userlist never appear in the result.
                foreach (var item in notonlineuserlist)
                {
                    hashuser.Add(item, false);
                }

                return hashuser;
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }

        /// <summary>
        /// 获取用户数量
        /// </summary>
        /// <returns></returns>
        public int GetOnlineUserCount()
        {
            try
            {
                // The count from the DAL is returned unchanged.
                return this.DAL.SelectOnlineUserCount();
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception e)
            {
                Logger.Write(string.Format("{0}\r\n{1}", Base.UNKNOWN_ERROR, e));
                throw new ProgramException(e.Message);
            }
        }
        #endregion
    }
}
