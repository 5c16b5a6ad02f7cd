/*
 * Creates a forum topic posted from mobile. It takes the first command entity, turns line breaks
 * in the description into HTML, and splits the attached employee map into auditor and signer id
 * lists. It saves the topic with those lists as its relation, awards the poster points, stores any
 * attachments under the topic id, refreshes the attachment count, and then sends signing and audit
 * notifications. The attachment, count and notification steps all read entity.TypeID after mgr.Add
 * has run. Any exception is returned as a failed result with its message.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ZalvoLio.Mobile.Map;
using ZalvoLio.Model;
using Newtonsoft.Json;
using ZalvoLio.Business.BBS;
using ZalvoLio.Common.Util;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Mobile.Bll
{
    public class SaveDayNews : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmdFt = JsonConvert.DeserializeObject<CmdLight<BbsTopicInfo>>(cmdJson);
                var entity = cmdFt.Entities.FirstOrDefault();
                if (entity == null)
                {
                    return new FetchResult()
                    {
                        IsSuccess = false,
                        Msg = "参数错误。"
                    };
                }
                if (!string.IsNullOrWhiteSpace(entity.Description))
                {
                    // Only "\n" is replaced, so a "\r\n" pair becomes "\r<br />".
                    entity.Description = entity.Description.Replace("\n", "<br />");
                }
                var auditList = new List<string>();
                var signList = new List<string>();
                if (entity.CrmBizEmployee != null)
                {
                    // CrmBizEmployee is keyed by role; only the first entry for a role is used,
                    // and the keys of its value become the id list.
                    var approve = entity.CrmBizEmployee.Where(item => item.Key == CrmBizEmployeeType.Auditor);
                    if (approve.IsNotNullOrEmpty())
                    {
                        auditList = approve.First().Value.Select(item => item.Key).ToList();
                    }
                    var sign = entity.CrmBizEmployee.Where(item => item.Key == CrmBizEmployeeType.Signer);
                    if (sign.IsNotNullOrEmpty())
                    {
                        signList = sign.First().Value.Select(item => item.Key).ToList();
                    }
                }
                BBsTopicManager mgr = new BBsTopicManager(CurrentUser);
                // An empty list joins to an empty string, so a topic with no auditors or signers
                // still gets a relation.
                var relation = new RelationInfo()
                {
                    Auditor = string.Join(",", auditList),
                    Signed = string.Join(",", signList),
                };
                entity.MobilePostData = 1;
                mgr.Add(entity, null, null, relation, null, null);
                UtilityManager.EmployeeIntegral(CurrentUser, entity.ColumnTypeID, entity.TypeID, "", false, "");
                if (entity.Annexs != null && entity.Annexs.Count > 0)
                {
                    entity.Annexs.ForEach(item =>
                    {
                        // Each attachment is bound to the topic by object type and the topic's id
                        // before the batch insert.
                        item.CoObject = CrmBizObjectType.Topic;
                        item.CoObjectTypeID = entity.TypeID;
                    });
                    new AnnexManager(CurrentUser).Add(entity.Annexs);
                }
                // This is called even when no attachments were sent.
                mgr.UpdateAnnexCount(entity.TypeID);
                var sendResult = new CrmMsgSendResult();
                 // Signers are notified before auditors, and both calls share one sendResult by
                 // reference.
                 if (signList.Count > 0)
                {
                    mgr.AddBbsSendSign(signList, entity, ref sendResult, null);
                }
                 if (auditList.Count > 0)
                {
                    mgr.AddBbsSendChk(auditList, entity, ref sendResult, null);
                }
                return new FetchResult()
                {
                    IsSuccess = true
                };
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
