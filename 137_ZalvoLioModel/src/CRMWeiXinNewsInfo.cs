using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 发送微信图文消息的内容
    /// </summary>
    public class CRMWeiXinNewsInfo
    {
        /// <summary>
        /// 应用名
        /// </summary>
        public string AppName { get; set; }
        /// <summary>
        /// 发起人的id
        /// </summary>
        public string AppKey { get; set; }
        /// <summary>
        /// 图文消息点击后跳的Action
        /// </summary>
        public string AppDefaultCallBackAction
        {
            // Fixed at "Index". News messages cannot choose a different click action through this
            // property.
            get
            {
                // Callers that build the jump link rely on this exact casing of the action name.
                return "Index";
            }
        }

        /// <summary>
        /// 图文消息的标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 图文消息点击后跳转的链接
        /// 如果是微信跳转的组件名（如AppContact），如果是微信点击后跳转的地址不带弹出框
        /// </summary>
        public string JumpPageUrl { get; set; }

        /// <summary>
        /// 图文消息点击后在跳转的链接中带的参数
        /// </summary>
        public List<KeyValuePair<string, string>> Parameter { get; set; }

        /// <summary>
        /// 用于显示的图片地址
        /// </summary>
        public string picurl { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string messagecontent { get; set; }

        /// <summary>
        /// 发送给指定成员  userid的列表,如 zhangsan,lisi ；参数为空表示给所有人发送消息
        /// </summary>
        public List<string> toUser { get; set; }

    }
}
