/*
 * Returns one page of replies to a forum topic for the mobile client. It reads the topic id from
 * the command parameters, asks the topic manager for that page and the total count, attaches each
 * reply's attachment list, and wraps everything in a FetchResult. Any exception becomes a failed
 * result carrying its message, including a missing "typeId" key or Parameters that is not a
 * dictionary.
 */
using System.Collections.Generic;
using ZalvoLio.Business.BBS;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using Newtonsoft.Json;
using System;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Mobile.Bll
{
    public class NewsGetReply : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmdFetch = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                var param = (IDictionary<string, object>)cmdFetch.Parameters;
                // `as string` gives null for a non-string value, so a numeric id takes the
                // invalid-id branch instead of throwing.
                string typeId = param["typeId"] as string;
                if (string.IsNullOrWhiteSpace(typeId))
                {
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "文章编号无效。"
                    };
                }
                BBsTopicManager topicMgr = new BBsTopicManager(CurrentUser);

                ListAndTotalCount<BbsTopicInfo> resultTopicData =
                    topicMgr.GetTopicReplyInfo(
                    typeId,
                    cmdFetch.PageIndex, cmdFetch.PageSize,
                    true);
                FetchResult fetchResult = new FetchResult()
                {
                    IsSuccess = true,
                    RowCount = resultTopicData.TotalCount,
                };
                fetchResult.Entities = new List<dynamic>();
                resultTopicData.List.ForEach(item =>
                {
                    // This makes one attachment lookup per reply on the page.
                    item.Annexs = UtilityManager.GetAnnexList(CurrentUser, CrmBizObjectType.Topic, item.TypeID);
                    fetchResult.Entities.Add(item);
                });
                return fetchResult;
            }
            catch (Exception e)
            {
                return new FetchResult()
                {
                    IsSuccess = false,
                    Msg = e.Message
                };
            }
        }
    }
}
