/*
 * Approves a circle article, then sends a graphic message about it to the employees returned for
 * that article. Sending happens only when the posted WeChat info has AppKey, AppName and
 * JumpPageUrl. Send errors go into the returned CrmMsgSendResult rather than failing the request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.Mvc;
using ZalvoLio.Business.BBS;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.WeiXinWeb;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 企业平台（社区文章）
    /// </summary>
    public class WeiXinApp_CompanyPlatformController : CRMWeiXinAppBaseController
    {
        /// <summary>
        /// 审批圈子文章（Plug_QYHInterunitCircle/CircleApprovalOperation 提交），并给可查看文章的职员发微信图文消息
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult EditCircleNewsSave(string typeId, string subject, ApproveStatusType approveStatus, CircleStatusType circleType, string circleStyleStr, CRMWeiXinNewsInfo wxmessageinfo)
        {
            try
            {
                BBsTopicManager mgr = new BBsTopicManager(CurrentUserInfo);
                // The edit runs first, so if it throws, no message is built and the exception
                // comes back through CrmJson.
                mgr.EditCircleNews(typeId, approveStatus, circleType, circleStyleStr);

                CrmMsgSendResult result = new CrmMsgSendResult();
                // When this check fails, the approval still stands and the result carries no
                // errors.
                if (wxmessageinfo != null && !string.IsNullOrWhiteSpace(wxmessageinfo.AppKey) && !string.IsNullOrWhiteSpace(wxmessageinfo.AppName) && !string.IsNullOrWhiteSpace(wxmessageinfo.JumpPageUrl))
                {
                    // Any posted Parameter list is replaced, so the jump link gets exactly typeid
                    // and isCircle=true. The title and content are also overwritten here.
                    wxmessageinfo.Parameter = new List<KeyValuePair<string, string>>();
                    wxmessageinfo.Parameter.Add(new KeyValuePair<string, string>("typeid", typeId));
                    wxmessageinfo.Parameter.Add(new KeyValuePair<string, string>("isCircle", "true"));
                    wxmessageinfo.Title = "客户圈新文章";
                    wxmessageinfo.messagecontent = subject;
                    // The recipients are the TypeID column of every row GetEmployeeStyleUser
                    // returns for this article.
                    wxmessageinfo.toUser = mgr.GetEmployeeStyleUser(typeId).AsEnumerable().Select(row => Convert.ToString(row["TypeID"])).ToList();
                    result.Errors.AddRange(CRMWeixinAppManager.Instance.SendAppGraphicMessage(wxmessageinfo));
                }
                return CrmJson(result);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
