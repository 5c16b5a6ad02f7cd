using ZalvoLio.Model;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 客户圈插件
    /// </summary>
    public interface IPlugin_InterunitCircle
    {
        /// <summary>
        /// 给客户圈沟通添加进展
        /// </summary>
        void AddCommunicateProgress(int communicateId, int objectType, string objectTypeId, string objectSubject, LoginUserInfo curUser);
    }
}
