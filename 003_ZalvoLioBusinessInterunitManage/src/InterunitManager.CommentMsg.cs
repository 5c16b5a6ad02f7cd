/*
 * Sends a notice to the people responsible for a customer when someone adds a comment to it. The
 * method loads the customer, builds a list of recipients from its manager and creator, and sends a
 * single message through MessageManager. The current user never receives their own notice. Custom
 * CRM exceptions pass through unchanged. Any other failure is logged and rethrown as a
 * ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Message;

namespace ZalvoLio.Business.InterunitManage
{
    /// <summary>
    /// IComment：客户有了新批注后，通知客户的业务员和创建人（不含批注人自己）
    /// </summary>
    public partial class InterunitManager
    {
        /// <summary>
        /// 发送评论提醒消息（model.CoObjectTypeId 为客户TypeID）
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // No customer found for the commented TypeID means there is nobody to notify, so
                // the method returns quietly.
                InterunitInfo info = GetInterunitInfo(model.CoObjectTypeId, false);
                if (info == null)
                {
                    return;
                }
                List<string> lstMsgSend = new List<string>();
                // Example: manager "A", creator "A", current user "B" gives a recipient list of
                // just ["A"]. If the current user is both the manager and the creator, the list
                // stays empty and nothing is sent.
                foreach (string typeId in new[] { info.ManagerTypeID, info.CreatorTypeID })
                {
                    if (!string.IsNullOrEmpty(typeId) && typeId != this.CurrentUserInfo.TypeID && !lstMsgSend.Contains(typeId))
                    {
                        lstMsgSend.Add(typeId);
                    }
                }
                if (lstMsgSend.Count > 0)
                {
                    MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, new CrmImMessageInfo()
                    {
                        MsgType = default(MessageType),
                        Content = this.CurrentUserInfo.Name + " 对客户【 " + info.Name + " 】有了新的批注：" + model.Content + "『[RESLINK:查看详情|" + model.CoObjectTypeId + "|" + ((int)CrmBizObjectType.Interunit) + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.客户提醒,
                        SourceTypeID = model.CoObjectTypeId,
                        Subject = info.Name
                    }, null, lstMsgSend, false, false);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
