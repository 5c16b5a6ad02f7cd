/*
 * Static helpers that store the attachment changes of a service request and push WeChat text
 * notices about it. UploadAnnex applies additions from a JSON array and removals from an id list.
 * The two message methods build the text and route it through Send, which filters the recipients
 * and hands one message per app to CRMWeixinAppManager. Each send returns the manager's error
 * strings, and SendServiceRequestMessage joins the lists from both apps into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Model;
using ZalvoLio.Plugin.LorleVik;
using ZalvoLio.Plugin.TaldaTro;
using ZalvoLio.PubBusiness.CommonBusiness;

namespace ZalvoLio.Plugin.QYHInterunitCircle
{
    /// <summary>
    /// 客户圈服务请求的附件与微信消息
    /// </summary>
    public static class QYHInterunitCircleHelper
    {
        /// <summary>
        /// 保存附件（新增的附件列表为 json，删除的为逗号分隔的附件 Id）
        /// </summary>
        public static void UploadAnnex(string coTypeID, CrmBizObjectType coType, string addAnnexLst, string deletedAnnexLst, LoginUserInfo user)
        {
            // Nothing is added when the list is blank or an empty JSON array, or when there is no
            // owner id to attach the files to.
            if (!string.IsNullOrWhiteSpace(addAnnexLst) && addAnnexLst != "[]" && !string.IsNullOrWhiteSpace(coTypeID))
            {
                var annexItems = Newtonsoft.Json.JsonConvert.DeserializeObject<List<AnnexInfo>>(addAnnexLst);
                if (annexItems != null && annexItems.Count > 0)
                {
                    // Every new attachment is bound to the owning object and stamped with the
                    // current user as creator, overwriting whatever values the client sent.
                    annexItems.ForEach(item =>
                    {
                        item.CoObject = coType;
                        item.CoObjectTypeID = coTypeID;
                        item.CreatorTypeID = user.TypeID;
                        item.CreatorName = user.Name;
                    });
                    new AnnexManager(user).Add(annexItems);
                }
            }
            if (!string.IsNullOrWhiteSpace(deletedAnnexLst) && deletedAnnexLst != "[]")
            {
                // Example: "12,,15" gives [12, 15] because empty entries are dropped. A
                // non-numeric entry makes Convert.ToInt32 throw FormatException before anything is
                // removed.
                List<int> ids = deletedAnnexLst.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p => Convert.ToInt32(p)).ToList();
                new AnnexManager(user).Remove(ids, coType);
            }
        }

        /// <summary>
        /// 服务请求状态变化时发微信消息：提报人（外部往来互动应用），指派者与处理者（往来单位互动应用），不发给操作人自己
        /// </summary>
        public static List<string> SendServiceRequestMessage(ServiceRequestInfo model, LoginUserInfo user)
        {
            string content = "服务请求" + CommunityEntityTool.GetEnumDescription(model.Status) + "。" + model.QuestionDescription;
            // The reporter is notified in the outside app, and the dispatcher and executor in the
            // inside app, so one call sends up to two messages.
            List<string> errors = Send(WeiXinAppKeyName.WeiXinApp_InterunitCircleOutSide, content, user, model.CreatorTypeId);
            errors.AddRange(Send(WeiXinAppKeyName.WeiXinApp_InterunitCircleInSide, content, user, model.DistributionEmployeeTypeId, model.ExcutorTypeID));
            return errors;
        }

        /// <summary>
        /// 服务请求有新的处理进度时发微信消息：toInSide 为 true 发给指派者与处理者，否则发给提报人
        /// </summary>
        public static List<string> SendServiceRequestProgressMeesage(int serviceRequestId, LoginUserInfo user, bool toInSide)
        {
            ServiceRequestManager manager = new ServiceRequestManager(user);
            ServiceRequestInfo model = manager.GetServiceRequestInfo(serviceRequestId, "");
            // Only the newest progress entry by CreateDate is used. With no request or no
            // progress, nothing is sent and an empty error list comes back.
            ServiceRequestProgressInfo progress = manager.GetServiceRequestProgressList(serviceRequestId).OrderByDescending(p => p.CreateDate).FirstOrDefault();
            if (model == null || progress == null)
            {
                return new List<string>();
            }
            string content = "服务请求有新的处理进度：" + progress.Remark;
            if (toInSide)
            {
                return Send(WeiXinAppKeyName.WeiXinApp_InterunitCircleInSide, content, user, model.DistributionEmployeeTypeId, model.ExcutorTypeID);
            }
            return Send(WeiXinAppKeyName.WeiXinApp_InterunitCircleOutSide, content, user, model.CreatorTypeId);
        }

        /// <summary>
        /// 经微信应用把文本消息发给这些职员（空的与操作人自己除外）
        /// </summary>
        internal static List<string> Send(string appKey, string content, LoginUserInfo user, params string[] employeeTypeIds)
        {
            // Blank ids and the operator's own id are dropped and duplicates removed; e.g. ("A",
            // "", "A", "me") for user "me" gives ["A"]. The manager is called even when no
            // recipient remains.
            List<string> toUser = employeeTypeIds.Where(p => !string.IsNullOrWhiteSpace(p) && p != user.TypeID).Distinct().ToList();
            return CRMWeixinAppManager.Instance.SendAppTextMessage(new CRMWeiXinTextInfo { AppKey = appKey, toUser = toUser, messagecontent = content });
        }
    }
}
