using ZalvoLio.Model;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 客户公海插件
    /// </summary>
    public interface IPlugin_PublicPool
    {
        /// <summary>
        /// 客户分配后通知（解除公海分配记录）
        /// </summary>
        void AllocationInterunit(LoginUserInfo curUser, string creatorTypeID, string interunitTypeID);
    }
}
