/*
 * Pages through the topics of one BBS column, optionally filtered by keywords, and prepares them
 * for mobile. BBsTopicManager returns the page and the total count, and head icons are set on the
 * list. The current user's rights on the column decide whether each topic shows its author and
 * allows replies. Descriptions are stripped of HTML and shortened before the topics are added to
 * the result.
 */
using ZalvoLio.Business.BBS;
using ZalvoLio.Common.Util;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Mobile.Model;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取指定栏目下的新闻列表。
    /// </summary>
    public class GetColumnNews : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                #region 解析参数
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                //栏目编号
                string typeId = cmd.Parameters["typeId"] as string;
                //关键字
                string keyWords = string.Empty;
                // keyWords stays empty unless the parameter exists and its text is not blank.
                if (cmd.Parameters.ContainsKey("keyWords") && !string.IsNullOrWhiteSpace(cmd.Parameters["keyWords"].ToString()))
                {
                    keyWords = cmd.Parameters["keyWords"] as string;
                }
                #endregion

                #region 获取过滤条件
                var topicManager = new BBsTopicManager(CurrentUser);
                BbsSearchFilter filter = new BbsSearchFilter
                {
                    ColumnTypeID = typeId,
                    Keywords = keyWords,
                    PageSize = cmd.PageSize,
                    PageIndex = cmd.PageIndex
                };
                #endregion

                #region 获取列表
                var listAndCount = topicManager.GetTopicList(filter);
                BBsTopicManager.SetBbsTopicInfoHeadIcon(listAndCount.List, CurrentUser);
                #endregion

                // RowCount is the total across all pages from GetTopicList, not the size of this
                // page.
                FetchResult result = new FetchResult()
                {
                    IsSuccess = true,
                    RowCount = listAndCount.TotalCount
                };
                result.Entities = new List<object>();

                #region 设置移动端所需权限
                bool isAdmin = CurrentUser.IsAdmin;
                // Rights are read once for the column, so EnableReply is the same for every topic
                // in the page.
                var bbsRight = new RightManager(CurrentUser).GetBBSRight(typeId);
                // canManageOrPublish combines admin, Manage or Publish, and it grants both author display and
                // reply rights on its own.
                bool canManageOrPublish = isAdmin || (bbsRight & BbsRightType.Manage) != 0 || (bbsRight & BbsRightType.CreateArticle) != 0;

                bool isDisplayAuthor = canManageOrPublish || (bbsRight & BbsRightType.DisplayAuthor) != 0;

                bool canReply = canManageOrPublish || (bbsRight & BbsRightType.WriteBack) != 0;
                #endregion
                listAndCount.List.ForEach(item =>
                {
                    var temp = StringExt.ClearHtml(!string.IsNullOrWhiteSpace(item.Description) ? item.Description : string.Empty);

                    // Only text longer than 60 characters goes through StringExt.GetString.
                    // Shorter text is kept as it is, and so is an empty one, including a null
                    // Description turned into an empty string.
                    item.Description = temp.Length > 60
                        ? StringExt.GetString(60, temp, 120, 120)
                        : temp;
                    // Without display rights, a topic still shows its author when the current user
                    // created it.
                    item.ShowAuthor = isDisplayAuthor || item.CreatorTypeID == CurrentUser.TypeID;
                    item.EnableReply = canReply;
                    result.Entities.Add(item);
                });

                return result;
            }
            catch (Exception ex)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }
        }
    }
}
