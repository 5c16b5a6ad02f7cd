using System;
using System.Collections.Generic;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// Outgoing text message to one or more recipients in the chat application identified by
    /// AppKey.
    /// </summary>
    public class CRMWeiXinTextInfo
    {
        /// <summary>
        /// 应用标识
        /// </summary>
        public string AppKey { get; set; }

        /// <summary>
        /// Index
        /// </summary>
        public string AppDefaultCallBackAction {
            // Read-only: always returns the same action name, whatever the message.
            get {
                return "Index";
            }
        }

        /// <summary>
        /// 消息接收方
        /// </summary>
        public List<string> toUser { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string messagecontent { get; set; }
    }
}
