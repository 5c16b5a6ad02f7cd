/*
 * Sends WeChat messages to customer-circle members from a posted JSON list. It makes one Send call
 * per distinct message content and reports all collected send errors together as one failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using Newtonsoft.Json;
using ZalvoLio.Common.Web;
using ZalvoLio.Model;
using ZalvoLio.Plugin.QYHInterunitCircle;

namespace ZalvoLio.Web.Controllers
{
    /// <summary>
    /// 即时消息
    /// </summary>
    public class CrmImController : CrmBaseController
    {
        /// <summary>
        /// 给客户圈成员发微信消息（Plug_QYHInterunitCircle/MessageSend 提交：成员列表 json，各带发送内容）
        /// </summary>
        [HttpPost]
        [CrmHandleError]
        public ActionResult SendWeixinMessage(string str)
        {
            try
            {
                List<SmsInfo> members = JsonConvert.DeserializeObject<List<SmsInfo>>(str);
                List<string> errors = new List<string>();
                // For example, three members, two with content A and one with B, give two calls: A
                // with two receiver IDs and B with one.
                foreach (var group in members.GroupBy(p => p.Content))
                {
                    errors.AddRange(QYHInterunitCircleHelper.Send(WeiXinAppKeyName.WeiXinApp_InterunitCircleOutSide, group.Key, CurrentUserInfo, group.Select(p => p.ReceiverID).ToArray()));
                }
                // A group that fails does not stop later groups. Once all have run, the errors are
                // joined with <br/> and the thrown exception is returned through CrmJson.
                if (errors.Count > 0)
                    throw new Exception(string.Join("<br/>", errors));
                return CrmJson(true);
            }
            catch (Exception ex)
            {
                return CrmJson(ex);
            }
        }
    }
}
