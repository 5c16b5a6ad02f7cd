/*
 * Notifies the people tied to a service fee when someone adds a comment to it. It loads the fee,
 * gathers its creator and its flow co-employees, and drops the commenting user and any duplicates.
 * It then sends one in-app message through MessageManager with a details link. Custom CRM
 * exceptions pass through, and anything else is logged and rethrown as ProgramException.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Resources;
using ZalvoLio.Model;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.PubBusiness.CoObject;

namespace ZalvoLio.Business.ServiceManage
{
    /// <summary>
    /// IComment：服务费用有了新批注后，通知其创建人和协同人员（不含批注人自己）
    /// </summary>
    public partial class ServiceManager
    {
        /// <summary>
        /// 发送评论提醒消息（model.CoObjectTypeId 为服务费用ID）
        /// </summary>
        public void AfterAddComnentSendMsg(CommentInfo model, CRMWeiXinNewsInfo wxmessageinfo = null)
        {
            try
            {
                // CoObjectTypeId must parse as an int. A non-numeric id throws, which ends up as a
                // ProgramException.
                ServiceFeeInfo info = GetServiceFeeDetails(int.Parse(model.CoObjectTypeId));
                if (info == null)
                {
                    // An unknown fee ends quietly, with nothing sent.
                    return;
                }
                List<string> lstMsgSend = new List<string>();
                // The creator is skipped when they wrote the comment or when their id is empty.
                if (this.CurrentUserInfo.TypeID != info.CreatorTypeId && !string.IsNullOrEmpty(info.CreatorTypeId))
                {
                    lstMsgSend.Add(info.CreatorTypeId);
                }
                // Co-employees are read for the ServiceFee object with the same fee id as a
                // string.
                List<FlowCoEmployeeInfo> list = new FlowCoEmployeeManager(CrmBizObjectType.ServiceFee, CurrentUserInfo).GetList(model.CoObjectTypeId);
                if (list != null)
                {
                    foreach (FlowCoEmployeeInfo fe in list)
                    {
                        // Contains keeps each recipient once, so a creator who is also a
                        // co-employee gets a single message.
                        if (fe.EmployeeTypeID != this.CurrentUserInfo.TypeID && !lstMsgSend.Contains(fe.EmployeeTypeID))
                        {
                            lstMsgSend.Add(fe.EmployeeTypeID);
                        }
                    }
                }
                // Nothing is sent when the commenter is the only person involved.
                if (lstMsgSend.Count > 0)
                {
                    // The message comes from the admin account. Its content ends with a RESLINK
                    // token holding the fee id and the ServiceFee object type number.
                    MessageManager.Instance.SendWithoutException(this.CurrentUserInfo, new CrmImMessageInfo()
                    {
                        MsgType = default(MessageType),
                        Content = this.CurrentUserInfo.Name + " 对服务费用【 " + info.Subject + " 】有了新的批注：" + model.Content + "『[RESLINK:查看详情|" + model.CoObjectTypeId + "|" + ((int)CrmBizObjectType.ServiceFee) + "]』",
                        SenderName = "管理员",
                        SenderTypeID = ConstDefined.AdminTypeID,
                        BeginSendTime = DateTime.Now,
                        IsRead = false,
                        SourceType = MessageSourceType.ServiceFeeAudit,
                        SourceTypeID = model.CoObjectTypeId,
                        Subject = info.Subject
                    }, null, lstMsgSend, false, false);
                }
            }
            catch (CrmCustomException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Unexpected errors are logged with full text and rewrapped as a ProgramException
                // with code -1.
                Logger.Write(String.Format("{0}\r\n{1}", UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message, null, -1);
            }
        }
    }
}
