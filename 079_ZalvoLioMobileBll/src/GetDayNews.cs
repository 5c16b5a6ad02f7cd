/*
 * Returns one page of the current user's daily news between beginTime and endTime, with head icons
 * set. Each topic's description is shortened, and SetLimit sets its author and reply flags. Unlike
 * the other commands here it has no try/catch, so bad dates or parse errors reach the caller.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.UserHome;
using ZalvoLio.Model;
using System;
using System.Collections.Generic;
using System.Text;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Model;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取每日新闻信息。
    /// </summary>
    public class GetDayNews : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
            DateTime beginTime = Convert.ToDateTime(cmd.Parameters["beginTime"]);
            DateTime endTime = Convert.ToDateTime(cmd.Parameters["endTime"]);

            var list = new PersonalManager(CurrentUser).GetDayNewsToMobileList(CurrentUser.TypeID, 0, beginTime, endTime, cmd.PageIndex, cmd.PageSize, true);
            BBsTopicManager.SetBbsTopicInfoHeadIcon(list.List, this.CurrentUser);

            FetchResult result = new FetchResult()
            {
                IsSuccess = true,
                RowCount = list.List.Count//当前页的数量，在所有数据的查询中这样使用没有意义
            };

            result.Entities = new List<object>();

            list.List.ForEach(item =>
            {
                // The text here comes from ClearHtmlAbstract, so it is only shortened, with the
                // same 60-character rule as GetColumnNews.
                item.Description = item.ClearHtmlAbstract.Length > 60 
                    ? StringExt.GetString(60, item.ClearHtmlAbstract, 120, 120)
                    : item.ClearHtmlAbstract;
                SetLimit(item, CurrentUser);
                result.Entities.Add(item);
            });

            return result;
        }

        #region SetLimit
        /// <summary>
        /// ShowAuthor is true when IsShowAuthor is 1 and otherwise only for the creator.
        /// EnableReply needs the twelfth or third character of Right to be '1', an admin user, or
        /// the user being the column master. A blank Right makes both character tests false.
        /// </summary>
        private static void SetLimit(BbsTopicInfo topic, LoginUserInfo user)
        {
            bool canReply = string.IsNullOrWhiteSpace(topic.Right) ? false : (topic.Right.Substring(11, 1) == "1");
            bool canManage = string.IsNullOrWhiteSpace(topic.Right) ? false : (topic.Right.Substring(2, 1) == "1");

            topic.ShowAuthor = (topic.IsShowAuthor != null && topic.IsShowAuthor == 1) ? true : topic.CreatorTypeID == user.TypeID;
            topic.EnableReply = ((((canReply) || user.IsAdmin) || topic.ColumnMaster == user.TypeID) || canManage);
        }
        #endregion
    }
}
