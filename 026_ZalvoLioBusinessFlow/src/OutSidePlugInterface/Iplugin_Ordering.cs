using ZalvoLio.Model;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 订货插件：工作流节点执行事件时，把关联的订单转为订货（WorkFlowManager 调用）
    /// </summary>
    public interface Iplugin_Ordering
    {
        /// <summary>
        /// 订单转订货；失败时 errMsg 返回原因
        /// </summary>
        void ToBeOrdering(LoginUserInfo curUser, string orderTypeId, out string errMsg);
    }
}
