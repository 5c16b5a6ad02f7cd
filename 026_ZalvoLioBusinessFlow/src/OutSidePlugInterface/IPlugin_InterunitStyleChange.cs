using ZalvoLio.Model;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 客户类别变化通知插件
    /// </summary>
    public interface IPlugin_InterunitStyleChange
    {
        /// <summary>
        /// 客户类别移动后通知
        /// </summary>
        void StyleMove(LoginUserInfo curUser, string oldStyle, string newStyle);
    }
}
