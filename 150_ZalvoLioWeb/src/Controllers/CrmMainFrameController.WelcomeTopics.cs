/*
 * Serves the main CRM frame's welcome-page panels as POST actions that return JSON: upcoming
 * birthdays, to-do items, important topics, recent replies and new or pinned topics, plus checking
 * and clearing a topic's important flag. Each action creates a new manager object, passes it the
 * current user's TypeID along with request strings converted to numbers, and wraps the result with
 * CrmJson. Any exception is caught and sent back through CrmJson(ex) instead of propagating.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Mvc;

using ZalvoLio.BLL;
using ZalvoLio.CheckAndSign;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 系统主框架控制器
    /// </summary>
    public partial class CrmMainFrameController : CrmBaseController
    {
        /// <summary>
        /// Paging defaults for GetToDoList are stored as strings because they go through the same
        /// Convert.ToInt32 path as values supplied by the client.
        /// </summary>
        private readonly static string WELCOME_PAGE_INDEX = "1";
        private readonly static string WELCOME_PAGE_SIZE = "5";

        /// <summary>
        /// 获取生日列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetBirthdayList()
        {
            try
            {
                // DateTime.Now is read once so that both ends of the window come from the same
                // instant; a call at 10:00 on day D asks for birthdays from then until 10:00 on
                // day D+3.
                DateTime nowDate = DateTime.Now;
                return CrmJson(new PersonalManager().GetBirthdayList(CurrentUserInfo.TypeID, nowDate, nowDate.AddDays(3)));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 获取待办事宜列表
        /// </summary>
        /// <param name="toDoType">待办事宜类型</param>
        /// <param name="pageIndex">显示第几页</param>
        /// <param name="pageSize">每页显示数据行数</param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult GetToDoList(string pageIndex, string pageSize, string toDoType)
        {
            try
            {
                // Null or empty paging strings fall back to the defaults. A non-numeric string
                // makes Convert.ToInt32 throw FormatException, which the catch below returns as a
                // JSON error.
                if (string.IsNullOrEmpty(pageIndex))
                {
                    pageIndex = WELCOME_PAGE_INDEX;
                }
                if (string.IsNullOrEmpty(pageSize))
                {
                    pageSize = WELCOME_PAGE_SIZE;
                }
                if (string.IsNullOrEmpty(toDoType))
                {
                    // If the client sends no to-do type, type 3 is requested.
                    toDoType = "3";
                }
                return CrmJson(new PersonalManager().GetTODOList(CurrentUserInfo.TypeID, Convert.ToInt32(toDoType), Convert.ToInt32(pageIndex), Convert.ToInt32(pageSize), false));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }


        /// <summary>
        /// 检测是否有取消重要主题的权限
        /// </summary>
        /// <param name="columnTypeID"></param>
        /// <returns></returns>
        [CrmHandleError]
        [HttpPost]
        public ActionResult CheckCancelImportRight(string columnTypeID)
        {
            try
            {
                // The BBS rights value is cast to int and wrapped in BitVector32. Its int indexer
                // treats the argument as a mask and is true only when every bit of that mask is
                // set; for example, a mask of 4 checked against rights 6 gives true.
                BitVector32 power = new BitVector32((int)new RightManager().GetBBSRight(columnTypeID));
                // A missing current user counts as non-admin rather than throwing. This check
                // reads UserHelper.CurrentUser, not CurrentUserInfo.
                bool canAdmin = (UserHelper.CurrentUser != null) && UserHelper.CurrentUser.IsAdmin;
                // Admin short-circuits the check, so the Master and Manage bits only matter for
                // non-admins.
                bool canCancel = canAdmin || power[(int)BbsRightType.Master] || power[(int)BbsRightType.Manage];
                return CrmJson(canCancel);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 取消重要主题
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult CancelImportTopic(string typeID)
        {
            try
            {
                // Passing false with SetImportant clears the flag on the topic. The action reports
                // true whenever no exception is raised.
                new BBsTopicManager().TopicSetting(typeID, false, BbsTopicOperationType.SetImportant);
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 重要主题列表
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetImportantTopicList()
        {
            try
            {
                // The admin flag is passed through so the manager can choose which important
                // topics to return.
                return CrmJson(new PersonalManager().GetImportantTopicList(CurrentUserInfo.TypeID, CurrentUserInfo.IsAdmin));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 最新回复列表
        /// </summary>
        /// <param name="diffDay">显示当天此时前的几天主题</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetReplyList(string diffDay)
        {
            try
            {
                // Convert.ToInt32 returns 0 for a null string, so an omitted diffDay requests a
                // 0-day range instead of failing.
                return CrmJson(new PersonalManager().GetNewReplyList(CurrentUserInfo.TypeID, Convert.ToInt32(diffDay)));
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }

        /// <summary>
        /// 最新主题列表
        /// </summary>
        /// <param name="isTop">是否置顶</param>
        /// <param name="day">显示当天此时前的几天主题</param>
        /// <returns></returns>
        [HttpPost]
        [CrmHandleError]
        public ActionResult GetNewTopicList(bool isTop, string day)
        {
            try
            {
                // isTop only decides which list is fetched. Both branches pass the same converted
                // day count and a trailing 0.
                if (isTop)//置顶主题
                {
                    return CrmJson(new PersonalManager().GetTopTopicList(CurrentUserInfo.TypeID, Convert.ToInt32(day), 0));
                }
                else//最新主题
                {
                    return CrmJson(new PersonalManager().GetNewTopicList(CurrentUserInfo.TypeID, Convert.ToInt32(day), 0));
                }
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
