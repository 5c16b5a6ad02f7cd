/*
 * Returns one BBS article with its attachments after checking that the current user may read it.
 * Replies resolve to their parent topic, which is both checked and returned. Read access comes
 * from admin status, authorship, the topic's IsVisit, a share, or column rights. EnableReply is
 * computed from manage rights, audit status and the column's finish option.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using Newtonsoft.Json;
using ZalvoLio.PubBusiness.RightManage;
using ZalvoLio.Model;
using ZalvoLio.Business.SystemManage;
using ZalvoLio.Business.OA;
using System.Collections.Specialized;
using ZalvoLio.PubBusiness.CheckAndSign;
using ZalvoLio.PubBusiness.Integral;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.SalesManage;
using ZalvoLio.Business.ServiceManage;
using ZalvoLio.Business.MyTask;

namespace ZalvoLio.Mobile.Bll
{
    /// <summary>
    /// 获取文章详细信息
    /// </summary>
    public class NewsDetail : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var param = JsonConvert.DeserializeObject<CmdLight>(cmdJson).Parameters;
                string id = (param as IDictionary<string, object>)["typeId"] as string;
                if (string.IsNullOrWhiteSpace(id))
                    return new FetchResult() { IsSuccess = false, Msg = "文章编号无效。" };

                RightManager rightmgr = new RightManager(CurrentUser);
                BBsTopicManager mgr = new BBsTopicManager(CurrentUser);

                //检查栏目权限
                var topic = mgr.GetTopicInfo(id);
                // When the id names a child post, the parent topic replaces it, so the entity
                // returned is the parent.
                if (!string.IsNullOrWhiteSpace(topic.ParentTypeID))
                    topic = mgr.GetTopicInfo(topic.ParentTypeID);
                var isVisit = topic.IsVisit;
                BbsRightType bbsRight = rightmgr.GetBBSRight(topic.ColumnTypeID);

                if (!CurrentUser.IsAdmin && topic.CreatorTypeID != CurrentUser.TypeID && !isVisit
                    && !rightmgr.ObjectIsShare(CrmBizObjectType.BbsTopic, topic.TypeID, CurrentUser.TypeID))
                {
                    // BitVector32's int indexer tests a mask, so each BbsRightType value acts as a
                    // bit mask: Master or Manage suffices, otherwise both ColumnVisible and Read
                    // are required.
                    BitVector32 rightBits = new BitVector32((int)bbsRight);
                    bool hasRight = rightBits[(int)BbsRightType.Master] || rightBits[(int)BbsRightType.Manage];
                    if (!hasRight)
                    {
                        if (!rightBits[(int)BbsRightType.ColumnVisible] || !rightBits[(int)BbsRightType.Read])
                            return new FetchResult() { IsSuccess = false, Msg = "您无权限查看此文章。" };
                    }
                }

                bool hasManageRight = CurrentUser.IsAdmin || (bbsRight & BbsRightType.Manage) != 0 || (bbsRight & BbsRightType.Master) != 0;
                var isManager = hasManageRight || (bbsRight & BbsRightType.DisplayAuthor) != 0 || topic.CreatorTypeID == CurrentUser.TypeID;

                // Reply needs manage rights, DisplayAuthor or authorship, and, when the topic
                // needs audit, a status equal to CheckPass's DB string.
                var enableReply = isManager && (!topic.NeedAudit || topic.Status.Equals(CheckStateType.CheckPass.ToDBString()));

                BBsCategoryManager categoryManager = new BBsCategoryManager(CurrentUser);
                BbsCategoryInfo col = categoryManager.GetCategoryInfo(topic.ColumnTypeID);
                // If the column uses the finish option, a finished topic disables reply; e.g.
                // OptionFinish true with IsFinish true gives false even for an admin, while
                // OptionFinish false keeps enableReply.
                topic.EnableReply = col.OptionFinish ? !topic.IsFinish ? enableReply : false : enableReply;

                topic.Annexs = UtilityManager.GetAnnexList(CurrentUser, CrmBizObjectType.BbsTopic, topic.TypeID);
                return new FetchResult()
                {
                    IsSuccess = true,
                    RowCount =1,
                    Entities = new List<object>() { topic }
                };





            }
            catch (Exception ex)
            {

                return new FetchResult
                {
                    IsSuccess = false,
                    Msg = ex.Message
                };
            }
        }
    }
}
