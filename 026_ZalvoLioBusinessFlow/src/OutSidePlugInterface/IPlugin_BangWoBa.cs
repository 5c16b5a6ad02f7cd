using ZalvoLio.Model;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 帮我吧插件
    /// </summary>
    public interface IPlugin_BangWoBa
    {
        /// <summary>
        /// 服务费用修改后同步帮我吧客户
        /// </summary>
        void SyncModifyBangWoBaInterunit(int serviceFeeId, LoginUserInfo currentUser);
    }
}
