namespace ZalvoLio.Model
{
    using System;
    using ZalvoLio.Common.DataReader;
    /// <summary>
    /// 聊天记录实体
    /// </summary>
    [Serializable]
    public class CrmIMMessageLogInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// The sender's display name. Property names are lower camel case here, unlike most models
        /// in this namespace.
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 发送者头像
        /// </summary>
        public string headPicture { get; set; }
        /// <summary>
        /// 发送者编码
        /// </summary>
        public string typeId { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string content { get; set; }

        /// <summary>
        /// 发送类型：0-好友；1-群聊；2-讨论组
        /// </summary>
        public int? mine { get; set; }
        /// <summary>
        /// 消息类型：0-文本 ；1-图片；2-语音；3-表情；4-地址；5-文件
        /// </summary>
        public int? IMMessageType { get; set; }
        /// <summary>
        /// 发送时间的格式化时间字符串
        /// </summary>
        public string datetimeStr { get; set; }
        /// <summary>
        /// There is no row constructor, so callers set each field themselves. Every nullable field
        /// starts as null.
        /// </summary>
        public CrmIMMessageLogInfo()
        {

        }
    }
}
