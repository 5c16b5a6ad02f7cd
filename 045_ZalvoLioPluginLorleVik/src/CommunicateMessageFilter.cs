using ZalvoLio.Model;
namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 联络单消息筛选Info类
    /// </summary>
    public class CommunicateMessageFilter
    {
        /// <summary>
        /// 联络单Id
        /// </summary>
        public int CommunicateId { get; set; }
        /// <summary>
        /// Narrows the messages of CommunicateId to one receiver.
        /// </summary>
        public string Receiver { get; set; }
    }
}
