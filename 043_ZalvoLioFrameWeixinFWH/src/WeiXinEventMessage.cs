using System;
using System.Xml.Serialization;

namespace ZalvoLio.Frame.WeixinFWH
{
    #region 事件类型
    /// <summary>
    /// 消息-事件型
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinEventMessage : WeiXinMessageBase
    {
        /// <summary>
        /// 事件类型
        /// </summary>
        public string Event { get; set; }
    }

    /// <summary>
    /// 消息-事件型
    /// 事件--扫描带参数二维码事件
    /// </summary>
    public class WeiXinEventQrsceneMessage : WeiXinEventMessage
    {
        /// <summary>
        /// 事件KEY值，qrscene_为前缀，后面为二维码的参数值
        /// </summary>
        public string EventKey { get; set; }

        /// <summary>
        /// 二维码的ticket，可用来换取二维码图片
        /// </summary>
        public string Ticket { get; set; }
    }

    /// <summary>
    /// 上报地理位置事件
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinLocationEventMessage : WeiXinEventMessage
    {
        /// <summary>
        /// 地理位置纬度
        /// </summary>
        public Double Latitude { get; set; }
        /// <summary>
        /// 地理位置经度
        /// </summary>
        public Double Longitude { get; set; }

        /// <summary>
        /// 地理位置精度
        /// </summary>
        public Double Precision { get; set; }
    }

    /// <summary>
    /// 菜单事件
    /// </summary>
    [XmlRoot("xml")]
    public class WeiXinMenuEventMessage : WeiXinEventMessage
    {
        /// <summary>
        /// 事件KEY值，与自定义菜单接口中KEY值对应
        /// </summary>
        public string EventKey { get; set; }
    }
    #endregion

    #region 微信多客服回调数据 target http://mp.weixin.qq.com/wiki/9/6fff6f191ef92c126b043ada035cc935.html#.E7.94.A8.E6.88.B7.E4.BA.8B.E4.BB.B6
    /// <summary>
    /// 多客服事件 创建|关闭会话
    /// </summary>
    public class WeiXinEventKFCreateCloseSessionMessage : WeiXinEventMessage
    {
        /// <summary>
        /// 完整客服账号，格式为：账号前缀@公众号微信号
        /// </summary>
        public string KfAccount { get; set; }
    }

    /// <summary>
    /// 多客服事件 转接会话消息
    /// </summary>
    public class WeiXinEventKFSwitchSessionMessage : WeiXinEventMessage
    {
        /// <summary>
        /// 转接前客服账号
        /// </summary>
        public string FromKfAccount { get; set; }
        /// <summary>
        /// 转接后客服账号
        /// </summary>
        public string ToKfAccount { get; set; }
    }
    #endregion
}
