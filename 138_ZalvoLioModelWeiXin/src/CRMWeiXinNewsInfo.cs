using ZalvoLio.Frame.WeixinQYH;
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// 微信企业号推送消息信息。
    /// </summary>
    public class CRMWeiXinNewsInfo 
    {
        /// <summary>
        /// 任务类型
        /// </summary>
        private TaskType _TaskType;
        /// <summary>
        /// 企业号应用名称
        /// </summary>
        private string _AppName;
        /// <summary>
        /// 企业号应用Key
        /// </summary>
        private string _AppKey;
        /// <summary>
        /// 企业号应用默认调用窗口
        /// </summary>
        public string AppDefaultCallBackAction
        {
            get
            {
                // Always "Index", whatever AppName or AppKey hold; no setter exists, so it cannot
                // vary per message.
                return "Index";
            }
        }
       /// <summary>
        /// 消息标题
       /// </summary>
        private string _Title;
        /// <summary>
        /// 跳转页面地址
        /// </summary>
        private string _JumpPageUrl;
        /// <summary>
        /// 附带参数
        /// </summary>
        private List<KeyValuePair<string, string>> _Parameter;
        /// <summary>
        /// 推送消息在微信客户端展示的图片
        /// </summary>
        private String _picurl;
        /// <summary>
        /// 推送消息在微信客户端展示的内容
        /// </summary>
        private String _messagecontent;
        /// <summary>
        /// 推送的UseId信息
        /// </summary>
        private List<string> _tousers;
        /// <summary>
        /// 数据任务类型
        /// </summary>
        public TaskType TaskType
        {
            // TaskType is not set by the constructor, so an unset instance holds the enum's zero
            // value.
            get { return _TaskType; }
            set { _TaskType = value; }
        }

        /// <summary>
        /// 企业号应用名称
        /// </summary>
        public string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }

        /// <summary>
        /// 应用主键
        /// </summary>
        public string AppKey
        {
            get { return _AppKey; }
            set { _AppKey = value; }
        }

        /// <summary>
        ///  标题
        /// </summary>
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        /// <summary>
        /// 跳转页面地址
        /// </summary>
        public string JumpPageUrl
        {
            get { return _JumpPageUrl; }
            set { _JumpPageUrl = value; }
        }

        /// <summary>
        /// 附带参数
        /// </summary>
        public List<KeyValuePair<string, string>> Parameter
        {
            // The list is handed out and stored by reference, not copied; it starts null, and a
            // list of pairs allows duplicate keys, so callers must handle null, empty and repeated
            // names themselves.
            get { return _Parameter; }
            set { _Parameter = value; }
        }

        /// <summary>
        /// 推送消息在微信客户端展示的图片
        /// </summary>
        public string picurl
        {
            // Lowercase names picurl, messagecontent and toUser break the casing of the other
            // properties; renaming them changes their public names for every caller.
            get { return _picurl; }
            set { _picurl = value; }
        }

        /// <summary>
        /// 推送消息在微信客户端展示的内容
        /// </summary>
        public string messagecontent
        {
            get { return _messagecontent; }
            set { _messagecontent = value; }
        }

        /// <summary>
        /// 推送的UseId信息
        /// </summary>
        public List<string> toUser
        {
            // Starts null; an empty or null recipient list is not checked here, so the sender
            // decides what that means.
            get { return _tousers; }
            set { _tousers = value; }
        }
    }
}
