namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 群发结果项
    /// </summary>
    public class WeiXinSendAllMessageResult : WeiXinErrResult
    {
        /// <summary>
        /// 消息发送任务的ID
        /// </summary>
        public int msg_id { get; set; }

        /// <summary>
        /// 消息的数据ID，该字段只有在群发图文消息时，才会出现。可以用于在图文分析数据接口中，获取到对应的图文消息的数据，是图文分析数据接口中的msgid字段中的前半部分，详见图文分析数据接口中的msgid字段的介绍
        /// </summary>
        public int msg_data_id { get; set; }
    }
}
