/*
 * Sends a chat message from the current user to one receiver named in the command parameters. It
 * builds a CrmImMessageInfo, records the receiver as commonly used, then hands the message to
 * MessageManager.Send. Send errors and any other exception come back as a failed FetchResult.
 */
using System;
using System.Linq;
using ZalvoLio.Model;
using ZalvoLio.Mobile.Map;
using ZalvoLio.PubBusiness.Message;
using Newtonsoft.Json;

namespace ZalvoLio.Mobile.Bll
{
    public class SendChatMessage : BllBase
    {
        public override FetchResult Excute(string cmdJson)
        {
            try
            {
                var cmd = JsonConvert.DeserializeObject<CmdLight>(cmdJson);
                CrmImMessageInfo msg = new CrmImMessageInfo();
                msg.CreateTime = DateTime.Now;
                msg.BeginSendTime = DateTime.Now;
                msg.IsRead = false;
                msg.MsgType = MessageType.Normal;
                msg.SourceType = MessageSourceType.SendChatMessage;
                // SourceTypeID and ReceiverTypeID both take the ReceiverTypeID parameter. If that
                // parameter is missing, the lookup throws here and the catch returns a failure.
                msg.SourceTypeID = cmd.Parameters["ReceiverTypeID"].ToString();
                msg.Content = cmd.Parameters["Content"].ToString();
                msg.SenderTypeID = CurrentUser.TypeID;
                msg.SenderName = cmd.Token.Name;
                msg.ReceiverTypeID = cmd.Parameters["ReceiverTypeID"].ToString();
                // The receiver is recorded before sending, so it stays recorded even when Send
                // then fails.
                MessageManager.Instance.AddUsedReceiver(new CommonUsedReceiverInfo()
                {
                    ReceiverTypeID = msg.ReceiverTypeID,
                    CreatorTypeID=CurrentUser.TypeID
                });
                var result = MessageManager.Instance.Send(CurrentUser, msg, null, msg.ReceiverTypeID, false, false);
                if (!result.IsOk)
                {
                    // The errors are joined one per line so that the client receives all of them
                    // in Msg.
                    throw new Exception(string.Join("\n", result.Errors));
                }
                return new FetchResult() { IsSuccess = true };

            }
            catch (Exception ex)
            {
                return new FetchResult() { IsSuccess = false, Msg = ex.Message };
            }
        }
    }
}
