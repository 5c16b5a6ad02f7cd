/*
 * This reply hands the user's conversation over to customer service, optionally to one named
 * agent.
 */
using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinFWH
{
    /// <summary>
    /// Holds the optional agent account; leave TransInfo null to let any agent take the
    /// conversation.
    /// </summary>
    public class TransferCustormServiceKF
    {
        /// <summary>
        /// 需要转接的固定客服账号 非必须
        /// </summary>
        public string KfAccount { get; set; }
    }

    /// <summary>
    /// 转发到多客服消息
    /// </summary>
    public class WeiXinTransferCustormServiceMessage : WeiXinMessageBase
    {
        public WeiXinTransferCustormServiceMessage()
        {
            // This sets the MsgType inherited from WeiXinMessageBase instead of declaring a new
            // one.
            MsgType = "transfer_customer_service";
        }

        public TransferCustormServiceKF TransInfo { get; set; }
    }
}
