/*
 * Hooks the public-pool logic into the host's customer events. Each interface method builds a new
 * PublicPoolManger for the user passed in and forwards its arguments unchanged.
 */
using ZalvoLio.Model;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.Plugin.PublicPoolManage.AppCode.BLL;

namespace ZalvoLio.Plugin.PublicPoolManage
{
    /// <summary>
    /// 新建客户时为客户指定公共池管理员
    /// </summary>

    public class CustomerPublicPoolPlug : ZalvoLio.OutSidePlugInterface.IPlugin_PublicPool, IPlugin_InterunitStyleChange
    {
        /// <summary>
        /// Forwards to RemoveAllocationInterunit with the creator and customer type IDs.
        /// </summary>
        public void AllocationInterunit(LoginUserInfo curUser, string creatorTypeID, string interunitTypeID)
        {
            new PublicPoolManger(curUser).RemoveAllocationInterunit(creatorTypeID, interunitTypeID);
        }

        public void StyleMove(LoginUserInfo curUser, string oldStyle, string newStyle)
        {
            new PublicPoolManger(curUser).StyleMove(oldStyle, newStyle);
        }

        public void StyleChange(LoginUserInfo curUser, string InterunitTypeId, string Style)
        {
            new PublicPoolManger(curUser).StyleChange(InterunitTypeId, Style);
        }
    }
}
