using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 发送微信信息的内容
    /// </summary>
    public class CRMWeiXinTextInfo
    {
        /// <summary>
        /// CRM微信应用的key是微信应用管理界面制定的key,只有这样的key才会在用户点击后，调到CRM的微信应用
        /// </summary>
        public string AppKey { get; set; }
        /// <summary>
        /// CRM微信应用的默认action
        /// </summary>
        public string AppDefaultCallBackAction
        {
            // Fixed at "Index" for every text message, matching CRMWeiXinNewsInfo.
            get
            {
                return "Index";
            }
        }
        /// <summary>
        /// 发送给指定成员  userid的列表,如 zhangsan,lisi ；参数为空表示给所有人发送消息
        /// </summary>
        public List<string> toUser { get; set; }

        /// <summary>
        /// 消息内容
        /// </summary>
        public string messagecontent { get; set; }

        /// <summary>
        /// 消息是否需要导入消息管理器
        /// </summary>
        public bool SendToMessageManager { get; set; }

        /// <summary>
        /// 消息的类型的标识
        /// </summary>
        public string MessageManagerKey
        {
            get
            {
                // A constant key under which these messages are filed when SendToMessageManager is
                // true. Changing it separates new messages from ones already stored under the old
                // key.
                return "WeiXinApp_Message";
            }
        }

    }
}
