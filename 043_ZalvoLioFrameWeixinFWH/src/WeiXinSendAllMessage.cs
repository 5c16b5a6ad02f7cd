namespace ZalvoLio.Frame.WeixinFWH 
{
    /// <summary>
    /// 按标签|全部群发消息
    /// </summary>
    public abstract class WeiXinSendAllMessageBase
    {
        /// <summary>
        /// Each subclass sets this in its constructor, and it must match that subclass's payload
        /// property name.
        /// </summary>
        public string msgtype { get; protected set; }

        /// <summary>
        /// 用于设定图文消息的接收者 is_to_all:true时为群发接口，false时为根据标签(group_id)群发接口
        /// </summary>
        public WeiXinSendAllMessageFilter filter { get; set; }
    }

    /// <summary>
    /// 群发图片消息
    /// </summary>
    public class WeiXinSendAllImageMessage : WeiXinSendAllMessageBase
    {
        /// <summary>
        /// Sends a previously uploaded image by its media_id to the audience chosen by filter.
        /// </summary>
        public WeiXinSendAllImageMessage()
        {
            this.msgtype = "image";
        }

        /// <summary>
        /// 图片媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem image { get; set; }
    }
    /// <summary>
    /// 群发消息过滤器
    /// </summary>
    public class WeiXinSendAllMessageFilter
    {
        /// <summary>
        /// 用于设定图文消息的接收者，
        /// 
        /// 当is_to_all=true的时候为群发接口
        /// 
        /// 当is_to_all=false的时候为标签群发接口
        /// </summary>
        public bool is_to_all { get; set; }

        /// <summary>
        /// 群发到的标签的group_id，参加用户管理中用户分组接口，若is_to_all值为true，则可不填此参数
        /// </summary>
        public string group_id { get; set; }
    }
    
    /// <summary>
    /// 群发文本消息
    /// </summary>
    public class WeiXinSendAllTextMessageItem
    {
        /// <summary>
        /// 内容 2048个字
        /// </summary>
        public string content { get; set; }
    }
    /// <summary>
    /// 群发文本消息
    /// </summary>
    public class WeiXinSendAllTextMessage : WeiXinSendAllMessageBase
    {
        public WeiXinSendAllTextMessage()
        {
            this.msgtype = "text";
        }

        /// <summary>
        /// 文本消息
        /// </summary>
        public WeiXinSendAllTextMessageItem text { get; set; }
    }
    /// <summary>
    /// 群发视频消息
    /// </summary>
    public class WeiXinSendAllVideoMessage : WeiXinSendAllMessageBase
    {
        public WeiXinSendAllVideoMessage()
        {
            // Video mass sends use "mpvideo", so the media_id should point to an uploaded
            // mass-send video.
            this.msgtype = "mpvideo";
        }

        /// <summary>
        /// 视频媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem mpvideo { get; set; }
    }
    /// <summary>
    /// 上传群发视频素材
    /// </summary>
    public class WeiXinUploadSendAllVideoMessage
    {
        /// <summary>
        /// 视频素材id
        /// </summary>
        public string media_id { get; set; }
        /// <summary>
        /// 素材标题
        /// </summary>
        public string title { get; set; }
        /// <summary>
        /// 素材描述
        /// </summary>
        public string description { get; set; }
    }
    /// <summary>
    /// Shared media reference for the mass-send, preview and openid-list message types.
    /// </summary>
    public class WeiXinSendAllMessageMediaItem
    {
        /// <summary>
        /// 用于群发的媒体ID
        /// </summary>
        public string media_id { get; set; }
    }
    /// <summary>
    /// 群发语音消息
    /// </summary>
    public class WeiXinSendAllVoiceMessage : WeiXinSendAllMessageBase
    {
        /// <summary>
        /// The voice payload is a media_id only.
        /// </summary>
        public WeiXinSendAllVoiceMessage()
        {
            this.msgtype = "voice";
        }

        /// <summary>
        /// 语音媒体
        /// </summary>
        public WeiXinSendAllMessageMediaItem voice { get; set; }
    }
}
