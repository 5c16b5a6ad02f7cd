/*
 * Posts a quick reply to a news article. The command JSON is deserialized, and its first entity is
 * taken as the reply. The parent article is loaded through the NewsDetail command, and the user's
 * forum rights and the article's finished state are checked. The reply is then stored through
 * BBsTopicManager, after which the parent's reply count is refreshed and integral is awarded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Business.BBS;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.RightManage;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
    public class NewsFastSetReply:BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                // Only the first entity is used, and an empty list yields null.
                var topic = JsonConvert.DeserializeObject<CmdLight<BbsTopicInfo>>(cmdJson).Entities.FirstOrDefault();

                if (topic == null)
                {
                    return new FetchResult {IsSuccess = false, Msg = "参数错误。"};
                }
                
                if (string.IsNullOrWhiteSpace(topic.ParentTypeID))

                    return new FetchResult() { IsSuccess = false, Msg = "文章编号无效。" };

                // NewsDetail is driven with its own command JSON, keyed by typeId, and a failed
                // lookup is returned to the caller unchanged.
                var detail = new NewsDetail { CurrentUser = CurrentUser }.Excute(JsonConvert.SerializeObject(new CmdLight { Parameters = new Dictionary<string, object> { { "typeId", topic.ParentTypeID } } }));
                if (!detail.IsSuccess)
                    return detail;
                var parent = (BbsTopicInfo)detail.Entities[0];
                var bbsRight = new RightManager(CurrentUser).GetBBSRight(parent.ColumnTypeID);
                // The rights are flags, so holding any one of the three is enough; admins skip the
                // check.
                bool canReply = CurrentUser.IsAdmin || (bbsRight & (BbsRightType.Manage | BbsRightType.CreateArticle | BbsRightType.WriteBack)) != 0;
                // The category is looked up only for finished articles, because || and &&
                // short-circuit.
                if (!canReply || (parent.IsFinish && new BBsCategoryManager(CurrentUser).GetCategoryInfo(parent.ColumnTypeID).OptionFinish))
                    return new FetchResult() { IsSuccess = false, Msg = "此文章不允许回复。" };

                if (!string.IsNullOrWhiteSpace(topic.Description))
                {
                    // "\r\n" is replaced first, so each Windows line break becomes one <br /> and
                    // no stray "\r" is left.
                    topic.Description = topic.Description.Replace("\r\n", "<br />").Replace("\n", "<br />");
                }

                topic.DataType = 20;

                BBsTopicManager mgr = new BBsTopicManager(CurrentUser);
                topic = mgr.Add(topic, null, null, null);
                mgr.UpdateReplayCount(topic.ColumnTypeID, topic.ParentTypeID); //更新回复数

                UtilityManager.EmployeeIntegral(CurrentUser,
                    topic.ColumnTypeID, topic.TypeID, topic.ParentTypeID, topic.DataType == (int)BbsTopicType.TopicReply || topic.DataType == 20, mgr.GetTopicInfo(topic.ParentTypeID).CreatorTypeID);

                return new FetchResult() { IsSuccess = true };


            }
            catch (Exception ex)
            {
                
                 // Any exception becomes a failed result that carries its message.
                 return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
            
        }
    }
}
