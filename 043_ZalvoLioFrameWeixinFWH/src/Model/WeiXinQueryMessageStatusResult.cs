namespace ZalvoLio.Frame.WeixinFWH.Model 
{
    /// <summary>
    /// 查询消息发送状态结果
    /// </summary>
    public class WeiXinQueryMessageStatusResult
    {
        /// <summary>
        /// 消息id
        /// </summary>
        public int msg_id { get; set; }

        /// <summary>
        /// 消息发送后的状态:SEND_SUCCESS、SENDING|SEND_FAIL
        /// </summary>
        public string msg_status { get; set; }
    }
}
