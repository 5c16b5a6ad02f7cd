/*
 * Handles a changed or deleted service fee. It asks HelpMeManager.Instance for the fee's sync
 * flag, company id and latest end time, and only when syncing is enabled sends an update with that
 * end time through BangWoBa.ModifyClient. The currentUser argument is not used.
 */
using System;
using ZalvoLio.Model;
using ZalvoLio.OutSide.BangWoBa;
using ZalvoLio.OutSidePlugInterface;
using ZalvoLio.OutSide.BangWoBa.Model;

namespace ZalvoLio.Plugin.HelpMeManage
{
    /// <summary>
    /// 帮我吧对外接口
    /// </summary>
    public class BangWoBaPlug : IPlugin_BangWoBa
    {
        /// <summary>
        /// 收费修改删除后，同步删除或修改帮我吧企业对应表
        /// </summary>
        /// <param name="serviceFeeId"></param>
        public void SyncModifyBangWoBaInterunit(int serviceFeeId, LoginUserInfo currentUser)
        {
            // These starting values are only placeholders, since GetModifyInterunit must assign
            // every out parameter before it returns.
            int enableSync = 0, interunitId = 0;
            DateTime maxEndTime = DateTime.Now;
            HelpMeManager.Instance.GetModifyInterunit(serviceFeeId, out enableSync,
                   out interunitId, out maxEndTime);

            //如果企业是状态修改则通知帮我吧服务到期时间
            if (enableSync == 1)
            {
                //CRM修改客户信息
                BangWoBa.ModifyClient(HelpMeManager.Instance.VendorId, HelpMeManager.Instance.AuthCode, new CRMModifyClient()
                {
                    vendorID = HelpMeManager.Instance.VendorId,
                    companyid = interunitId.ToString(),
                    serviceendtime = maxEndTime.ToString("yyyy-MM-dd HH:mm:ss")
                }, CRMModifyClientAction.update);
            }
        }
    }
}
