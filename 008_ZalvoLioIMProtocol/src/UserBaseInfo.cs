/*
 * Minimal user identity: a key plus MessageCount and OnlineFlag integers that default to 0.
 */
namespace ZalvoLio.IMProtocol
{
    public class UserBaseInfo
    {
        public string UserKey;
        /// <summary>
        /// 用于获取当前用户有多个未读消息
        /// </summary>
        public int MessageCount = 0;

        public int OnlineFlag = 0;
    }
}
