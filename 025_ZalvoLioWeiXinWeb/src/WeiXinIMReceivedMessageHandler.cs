/*
 * Turns messages and group events received from WeChat into CRM instant-message records and group
 * changes. Each chat-message overload of MessageHandle first calls
 * WeiXinIMReceivedMessageItemToCrmImMessageInfo, which branches on the receiver type into a
 * single-chat or group-chat builder, fills the caller's ReceiverIds list and records
 * common-used-receiver rows. The overload then sets a Content for its kind (plain text, or
 * XML-serialized file, link or location info) and hands the message and receivers to
 * MessageManager.ReceiveWxMessageSendPC. Media handlers download the WeChat media by MediaId and
 * store it through AddAnnex, whose first returned ID is written into the message as a string.
 * Group-event overloads create, update, dismiss or leave groups through IMGroupManager and prune
 * receiver rows with RemoveUsedReceiver. Handlers report failure by returning null or false from
 * their catch blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.PubBusiness.Message;
using ZalvoLio.PubBusiness.OnlineUser;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using ZalvoLio.Model;
using System.Data;
using ZalvoLio.Common.Web;
using ZalvoLio.Common.Exception;
using ZalvoLio.PubBusiness.CommonBusiness;
using ZalvoLio.Common;
using System.IO;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Business.SystemManage;
namespace ZalvoLio.WeiXinWeb
{
    public class WeiXinIMReceivedMessageHandler
    {
        /// <summary>
        /// This is the single shared instance, built once when the type is initialized. The
        /// constructor is private, so Instance is the only way to reach it, and every caller shares
        /// the fields below.
        /// </summary>
        private static readonly WeiXinIMReceivedMessageHandler _instance = new WeiXinIMReceivedMessageHandler();
        private MessageManagerDAL dal;
        private AudioSchedulerTask SchedulerTask;
        private WeiXinIMReceivedMessageHandler()
        {
            // Both objects are created here, once, and are held by the single instance for as long
            // as the type is loaded.
            this.dal = new MessageManagerDAL();
            this.SchedulerTask = new AudioSchedulerTask();
        }
        public static WeiXinIMReceivedMessageHandler Instance
        {
            get
            {
                return _instance;
            }
        }
        /// <summary>
        /// 单聊文本消息
        /// 文本消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CrmImMessageInfo MessageHandle(WeiXinIMReceivedMessageItem_text message)
        {
            try
            {
                List<string> ReceiverIds = new List<string>();
                // ReceiverIds is filled as a side effect. A single chat adds one receiver; a group
                // chat adds the group members other than the sender.
                CrmImMessageInfo crmImMessageInfo = WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                crmImMessageInfo.Content = message.Content;
                crmImMessageInfo.IMMessageType = IMMessageType.TxtMessage;
                // Text has no media to fetch, so IsDownLoad is true from the start.
                crmImMessageInfo.IsDownLoad = true;

                // The sender is looked up as a PCClient login, and the lookup result is passed to
                // the send call without a check.
                Model.LoginUserInfo loginUserInfo = OnlineUserManager.Instance.GetUserByTypeID(crmImMessageInfo.SenderTypeID, LoginStyle.PCClient);
                // The conversion runs after Content has been copied from the message, so the
                // WeChat emotion codes in the text are rewritten through EmotionResource before
                // sending.
                crmImMessageInfo.Content = EmotionResource.EmotionWeixin2Txt(crmImMessageInfo.Content);

                CrmMsgSendResult sendMsgResult = MessageManager.Instance.ReceiveWxMessageSendPC(loginUserInfo, crmImMessageInfo, ReceiverIds);
                // A failed send yields null. On success the caller gets the built message, not the
                // send result.
                if (!sendMsgResult.IsOk)
                {
                    return null;
                }
                else
                {
                    return crmImMessageInfo;
                }
            }
            catch (BusinessException ex)
            {
                // Only BusinessException is caught here, such as the one raised when a group chat
                // no longer exists; other exceptions reach the caller.
                return null;
            }
        }
        /// <summary>
        /// 单聊图片消息
        /// 图片消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CrmImMessageInfo MessageHandle1(WeiXinIMReceivedMessageItem_image message)
        {
            try
            {
                List<string> ReceiverIds = new List<string>();
                CrmImMessageInfo crmImMessageInfo = WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                Model.LoginUserInfo loginUserInfo = OnlineUserManager.Instance.GetUserByTypeID(crmImMessageInfo.SenderTypeID, LoginStyle.PCClient);

                // This variant sends first and downloads afterwards. The first Content holds the
                // WeChat PicUrl and an empty file name, with IsDownLoad false and no annex ID.
                CrmImFileMsgInfo crmImFileMsgInfo = new CrmImFileMsgInfo();
                var mediaId = message.MediaId;
                crmImFileMsgInfo.MediaId = mediaId;
                crmImFileMsgInfo.FileAddressUrl = message.PicUrl;
                crmImFileMsgInfo.FileName = "";
                string content = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImFileMsgInfo>.Save(crmImFileMsgInfo);
                crmImMessageInfo.Content = content;
                crmImMessageInfo.SourceType = MessageSourceType.FileMsg;
                crmImMessageInfo.SourceTypeID = null;
                crmImMessageInfo.IMMessageType = IMMessageType.ImageMessage;
                crmImMessageInfo.IsDownLoad = false;
                // The NewMsgIDS returned by this send identify the stored copies that the steps
                // below update once the file is local.
                CrmMsgSendResult sendMsgResult = MessageManager.Instance.ReceiveWxMessageSendPC(loginUserInfo, crmImMessageInfo, ReceiverIds);
                if (!sendMsgResult.IsOk)
                {
                    return null;
                }

                // NewMsgIDS is split on '|' with empty entries dropped; for example "12|13|"
                // yields ["12", "13"].
                var newMsgIDs = sendMsgResult.NewMsgIDS.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                string filename;
                // Downloads the temporary media by MediaId. The local path is returned and
                // filename is set through the out parameter; its extension becomes ExtName.
                var path = CRMWeixinAppManager.Instance.DownTemporaryMaterial(mediaId, out filename);
                string extName = Path.GetExtension(filename);
                // FileSize is stored as 0. annexs[0] is read below, so if AddAnnex returns no IDs
                // an exception is thrown and the general catch returns null.
                var annexs = this.AddAnnex(new List<AnnexInfo>() { new AnnexInfo()
                    {
                        FilePath = path,
                        ExtName = extName,
                        FileSize = 0,
                        FileName = filename,
                        CoObject = CrmBizObjectType.UserImAccessory,
                        CoObjectTypeID = null,
                        CreatorTypeID = message.FromUserName,
                        UploadTime = DateTime.Now,
                        PreviewStatus = AnnexPreviewStatus.UploadFilePreview_Not
                    } });
                // This second payload keeps the same MediaId, but FileAddressUrl now points at the
                // downloaded path and the real file name is filled in.
                CrmImFileMsgInfo downloadedFileMsgInfo = new CrmImFileMsgInfo();
                
               
                downloadedFileMsgInfo.MediaId = mediaId;
                downloadedFileMsgInfo.FileAddressUrl = path;
                downloadedFileMsgInfo.FileName = filename;

                string downloadedContent = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImFileMsgInfo>.Save(downloadedFileMsgInfo);
                foreach (var item in newMsgIDs)
                {
                    // Each stored message receives the downloaded content and the annex ID.
                    // int.Parse throws on a non-numeric ID, which ends in the general catch's null
                    // return after the first send has already happened.
                    CrmImMessageInfo tempmsg = MessageManager.Instance.UpdateMessageDownLoadState(int.Parse(item), downloadedContent, annexs[0].ToString(), false);
                    // Only updated messages whose type is FileMessage or VoiceMessage are written
                    // out again, and only to a receiver found online as PCWeb.
                    if (tempmsg != null && (tempmsg.IMMessageType == IMMessageType.FileMessage||tempmsg.IMMessageType==IMMessageType.VoiceMessage))
                    {
                        //转发新消息用
                        Model.LoginUserInfo LoginUserInfoReceiver = OnlineUserManager.Instance.GetUserByTypeID(tempmsg.ReceiverTypeID, LoginStyle.PCWeb);
                        if (LoginUserInfoReceiver != null)
                        {
                            MessageManager.Instance.WriteMessage(LoginUserInfoReceiver, tempmsg);
                        }
                    }
                }

                // Returns the first, pre-download message object, whose Content still holds the
                // PicUrl and not the local path.
                return crmImMessageInfo;
            }
            catch (BusinessException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 单聊图片消息
        /// 图片消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CrmImMessageInfo MessageHandle(WeiXinIMReceivedMessageItem_image message)
        {
            try
            {
                List<string> ReceiverIds = new List<string>();
                CrmImMessageInfo crmImMessageInfo = WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                Model.LoginUserInfo loginUserInfo = OnlineUserManager.Instance.GetUserByTypeID(crmImMessageInfo.SenderTypeID, LoginStyle.PCClient);
                string filename;
                var mediaId = message.MediaId;
                #region 组织数据写入DB
                // Here the download and annex insert happen before sending. The single send
                // therefore already carries the local path, the real file name and the annex ID,
                // with IsDownLoad true.
                var path = CRMWeixinAppManager.Instance.DownTemporaryMaterial(mediaId, out filename);
                string extName = Path.GetExtension(filename);
                var annexs = this.AddAnnex(new List<AnnexInfo>() { new AnnexInfo()
                    {
                        FilePath = path,
                        ExtName = extName,
                        FileSize = 0,
                        FileName = filename,
                        CoObject = CrmBizObjectType.UserImAccessory,
                        CoObjectTypeID = null,
                        CreatorTypeID = message.FromUserName,
                        UploadTime = DateTime.Now,
                        PreviewStatus = AnnexPreviewStatus.UploadFilePreview_Not
                    } });


                CrmImFileMsgInfo crmImFileMsgInfo = new CrmImFileMsgInfo();
                crmImFileMsgInfo.MediaId = mediaId;
                crmImFileMsgInfo.FileAddressUrl = path;
                crmImFileMsgInfo.FileName = filename;
                string content = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImFileMsgInfo>.Save(crmImFileMsgInfo);
                crmImMessageInfo.Content = content;
                crmImMessageInfo.SourceType = MessageSourceType.FileMsg;
                // The annex ID, converted to a string, links the message to the stored file. If
                // AddAnnex returned no IDs, this throws and the general catch returns null.
                crmImMessageInfo.SourceTypeID = annexs[0].ToString();
                crmImMessageInfo.IMMessageType = IMMessageType.ImageMessage;
                crmImMessageInfo.IsDownLoad = true;

                CrmMsgSendResult sendMsgResult = MessageManager.Instance.ReceiveWxMessageSendPC(loginUserInfo, crmImMessageInfo, ReceiverIds);
                if (!sendMsgResult.IsOk)
                {
                    return null;
                }
                else
                {
                    return crmImMessageInfo;
                }
                #endregion
            }
            catch (BusinessException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 单聊文本消息
        /// 语音消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CrmImMessageInfo MessageHandle(WeiXinIMReceivedMessageItem_voicefile message)
        {
            try
            {
                List<string> ReceiverIds = new List<string>();
                // 转换 消息
                CrmImMessageInfo crmImMessageInfo = WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                Model.LoginUserInfo loginUserInfo = OnlineUserManager.Instance.GetUserByTypeID(crmImMessageInfo.SenderTypeID, LoginStyle.PCClient);
                // 从微信服务器下载文件
                string filename;
                var mediaId = message.MediaId;
                // The download runs before the MsgType check, so it happens on both the file path
                // and the queued path.
                var path = CRMWeixinAppManager.Instance.DownTemporaryMaterial(mediaId, out filename);

                string extName = Path.GetExtension(filename);


                CrmImFileMsgInfo crmImFileMsgInfo = new CrmImFileMsgInfo();
                crmImFileMsgInfo.MediaId = mediaId;
                crmImFileMsgInfo.FileAddressUrl = path;
                crmImFileMsgInfo.FileName = filename;
                string content = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImFileMsgInfo>.Save(crmImFileMsgInfo);
                // MsgType decides the path. The literal "file" continues below to the annex insert
                // and a direct send; any other value is queued instead.
                if (message.MsgType == "file")//如果是文件格式
                {
                    crmImMessageInfo.IMMessageType = IMMessageType.FileMessage;
                }
                else
                {
                    // The message is serialized with XmlSerializerHelper. The queued task gets the
                    // message, the receivers and the file info so it can send later.
                    string messageXml = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImMessageInfo>.Save(crmImMessageInfo);
                    // The message is queued with the UserImAccessory object type and an empty last
                    // argument. On this path no annex is inserted and nothing is sent here, and
                    // the returned message is the unsent one.
                    VoiceFileTaskManager.Instance.InsertVoiceFileBTInfo(crmImFileMsgInfo, messageXml, ReceiverIds, CrmBizObjectType.UserImAccessory, string.Empty);
                    return crmImMessageInfo;
                }
                #region 组织数据写入DB

                // This is reached only for file messages. The annex is stored before the send so
                // that SourceTypeID can carry its ID.
                var annexs = this.AddAnnex(new List<AnnexInfo>() { new AnnexInfo()
                    {
                        FilePath = path,
                        ExtName = extName,
                        FileSize = 0,
                        FileName = filename,
                        CoObject = CrmBizObjectType.UserImAccessory,
                        CoObjectTypeID = null,
                        CreatorTypeID = message.FromUserName,
                        UploadTime = DateTime.Now,
                        PreviewStatus = AnnexPreviewStatus.UploadFilePreview_Not
                    } });


                crmImMessageInfo.Content = content;
                crmImMessageInfo.SourceType = MessageSourceType.FileMsg;
                crmImMessageInfo.SourceTypeID = annexs[0].ToString();
                crmImMessageInfo.IsDownLoad = true;

                CrmMsgSendResult sendMsgResult = MessageManager.Instance.ReceiveWxMessageSendPC(loginUserInfo, crmImMessageInfo, ReceiverIds);
                if (!sendMsgResult.IsOk)
                {
                    return null;
                }
                else
                {
                    return crmImMessageInfo;
                }
                #endregion
            }
            catch (BusinessException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 单聊文本消息
        /// 链接消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CrmImMessageInfo MessageHandle(WeiXinIMReceivedMessageItem_link message)
        {
            try
            {
                List<string> ReceiverIds = new List<string>();
                CrmImMessageInfo crmImMessageInfo = WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                Model.LoginUserInfo loginUserInfo = OnlineUserManager.Instance.GetUserByTypeID(crmImMessageInfo.SenderTypeID, LoginStyle.PCClient);

                // Title, Description, Url and PicUrl are serialized to XML as Content. Nothing has
                // to be downloaded, so IsDownLoad is true.
                CrmImLinkMsgInfo crmImLinkMsgInfo = new CrmImLinkMsgInfo();
                crmImLinkMsgInfo.Description = message.Description;
                crmImLinkMsgInfo.PicUrl = message.PicUrl;
                crmImLinkMsgInfo.Title = message.Title;
                crmImLinkMsgInfo.Url = message.Url;
                string content = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImLinkMsgInfo>.Save(crmImLinkMsgInfo);
                crmImMessageInfo.Content = content;
                crmImMessageInfo.SourceType = MessageSourceType.LinkMsg;
                crmImMessageInfo.SourceTypeID = null;
                crmImMessageInfo.IMMessageType = IMMessageType.LinkMessage;
                crmImMessageInfo.IsDownLoad = true;

                CrmMsgSendResult sendMsgResult = MessageManager.Instance.ReceiveWxMessageSendPC(loginUserInfo, crmImMessageInfo, ReceiverIds);
                if (!sendMsgResult.IsOk)
                {
                    return null;
                }
                else
                {
                    return crmImMessageInfo;
                }
            }
            catch (BusinessException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// 单聊文本消息
        /// 位置消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public CrmImMessageInfo MessageHandle(WeiXinIMReceivedMessageItem_location message)
        {
            try
            {
                List<string> ReceiverIds = new List<string>();
                CrmImMessageInfo crmImMessageInfo = WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                Model.LoginUserInfo loginUserInfo =OnlineUserManager.Instance.GetUserByTypeID(crmImMessageInfo.SenderTypeID, LoginStyle.PCClient);

                // Coordinates, label and scale are copied unchanged and XML-serialized into
                // Content. SourceType is set to LinkMsg, as in the link handler.
                CrmImLocationMsgInfo crmImLocationMsgInfo = new CrmImLocationMsgInfo();
                crmImLocationMsgInfo.Location_X = message.Location_X;
                crmImLocationMsgInfo.Location_Y = message.Location_Y;
                crmImLocationMsgInfo.Label = message.Label;
                crmImLocationMsgInfo.Scale = message.Scale;
                string content = ZalvoLio.Frame.Common.XmlSerializerHelper<CrmImLocationMsgInfo>.Save(crmImLocationMsgInfo);
                crmImMessageInfo.Content = content;
                crmImMessageInfo.SourceType = MessageSourceType.LinkMsg;
                crmImMessageInfo.SourceTypeID = null;
                crmImMessageInfo.IMMessageType = IMMessageType.LocationMessage;
                crmImMessageInfo.IsDownLoad = true;

                CrmMsgSendResult sendMsgResult = MessageManager.Instance.ReceiveWxMessageSendPC(loginUserInfo, crmImMessageInfo, ReceiverIds);
                if (!sendMsgResult.IsOk)
                {
                    return null;
                }
                else
                {
                    return crmImMessageInfo;
                }
            }
            catch (BusinessException ex)
            {
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 单聊创建群会话
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool MessageHandle(WeiXinIMReceivedMessageEventItem_create_chat message)
        {
            try
            {
                // Maps the WeChat chat info onto a new group: ChatId, name, owner, the initial
                // user list as members to add, and the event time as CreateTime.
                CrmImGroupInfo crmImGroupInfo = new CrmImGroupInfo();
                crmImGroupInfo.Chatid = message.ChatInfo.ChatId;
                crmImGroupInfo.Name = message.ChatInfo.Name;
                crmImGroupInfo.OwnerTypeID = message.ChatInfo.Owner;
                crmImGroupInfo.AddMemberTypeIds = message.ChatInfo.UserList;
                crmImGroupInfo.CreateTime = message.MessageCreateDate;
                // Returns whatever CreateGroup reports. Any exception becomes false, so a failed
                // create and a thrown error look the same to the caller.
                return IMGroupManager.Instance.CreateGroup(crmImGroupInfo);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// 群会话更改
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool MessageHandle(WeiXinIMReceivedMessageEventItem_update_chat message)
        {
            try
            {
                // The acting user is the Owner field when it is present, otherwise the sender.
                // Only that user's admin status decides which branch runs.
                string op_user = string.IsNullOrEmpty(message.Owner) ? message.FromUserName : message.Owner;
                if (IMGroupManager.Instance.IsGroupAdmin(message.ChatId, op_user))//管理员操作
                {


                    // In the admin branch the name, owner and member additions and removals are
                    // applied to the stored group.
                    CrmImGroupInfo crmImGroupInfo = new CrmImGroupInfo();
                    crmImGroupInfo.Chatid = message.ChatId;
                    crmImGroupInfo.Name = message.Name;
                    crmImGroupInfo.OwnerTypeID = message.Owner;
                    crmImGroupInfo.AddMemberTypeIds = message.AddUserList;
                    crmImGroupInfo.DelMemberTypeIds = message.DelUserList;
                    //需要删除加别人的模型
                    if (crmImGroupInfo.DelMemberTypeIds != null)
                    {
                        // DelUserList is split on '|'; for example "u1|u2" removes the
                        // common-used-receiver rows of u1 and u2 for this chat before the group is
                        // updated.
                        List<string> userIDS = crmImGroupInfo.DelMemberTypeIds.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                        RemoveUsedReceiver(crmImGroupInfo.Chatid, userIDS);
                    }
                    crmImGroupInfo.ModifyTime = message.MessageCreateDate;
                    return IMGroupManager.Instance.UpdateGroup(crmImGroupInfo);
                }
                else
                {
                    //非管理员修改不更改微信端的记录，这里为CRM私聊记录
                    if (string.IsNullOrEmpty(message.AddUserList) && string.IsNullOrEmpty(message.DelUserList))
                    {
                        // A non-admin event with neither an add list nor a delete list dismisses
                        // the group. Members and group info are read before DismissIMGroup runs.
                        List<string> Current = IMGroupManager.Instance.GetGroupMemberTypeIdList(message.ChatId);
                        //清除记录
                        CrmImGroupInfo currGroup = IMGroupManager.Instance.GetCurrentGroupInfo(message.ChatId);
                        // Receiver rows are removed for every current member, sender included,
                        // because the sender is taken out of Current only afterwards.
                        this.RemoveUsedReceiver(message.ChatId, Current);
                        // After this, Current holds the members to drop on the WeChat side,
                        // without the event's sender. Remove drops only the first match.
                        if (Current.Count > 0)
                            Current.Remove(message.FromUserName);
                        // The local dismissal result is kept as the method's return value.
                        bool result = IMGroupManager.Instance.DismissIMGroup(message.ChatId);
                        //微信删除
                        var updateChat = new WeiXinIMSendMessageUpdateChat()
                        {
                            chatid = message.ChatId,
                            name = currGroup != null ? currGroup.Name : "群组删除",
                            op_user = message.Owner,
                            owner = message.Owner,
                            del_user_list = Current
                        };

                        // The request uses the stored group name, or a fixed fallback name when no
                        // group info was found, and sets the owner as both op_user and owner. The
                        // WeChat call's outcome does not change the returned value.
                        CRMWeixinAppManager.Instance.UpdateGroup(updateChat);

                        return result;
                    }
                    else
                    {
                        // A non-admin event that does change members is handled like the admin
                        // branch: the stored group is updated and the rows of removed members are
                        // pruned.
                        CrmImGroupInfo crmImGroupInfo = new CrmImGroupInfo();
                        crmImGroupInfo.Chatid = message.ChatId;
                        crmImGroupInfo.Name = message.Name;
                        crmImGroupInfo.OwnerTypeID = message.Owner;
                        crmImGroupInfo.AddMemberTypeIds = message.AddUserList;
                        crmImGroupInfo.DelMemberTypeIds = message.DelUserList;
                        //需要删除加别人的模型
                        if (crmImGroupInfo.DelMemberTypeIds != null)
                        {
                            List<string> userIDS = crmImGroupInfo.DelMemberTypeIds.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                            RemoveUsedReceiver(crmImGroupInfo.Chatid, userIDS);
                        }
                        crmImGroupInfo.ModifyTime = message.MessageCreateDate;
                        return IMGroupManager.Instance.UpdateGroup(crmImGroupInfo);
                    }

                }
            }
            catch (BusinessException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                // A failure in either branch, including the admin check or the WeChat call, is
                // reported as false.
                return false;
            }
        }
        /// <summary>
        /// 群会话离开
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        public bool MessageHandle(WeiXinIMReceivedMessageEventItem_quit_chat message)
        {
            try
            {
                // Only a non-admin can leave. The sender's receiver row for this chat is removed
                // first, then QuitGroup runs. An admin's quit event returns false and changes
                // nothing.
                if (!IMGroupManager.Instance.IsGroupAdmin(message.ChatId, message.FromUserName))
                {
                    this.RemoveUsedReceiver(message.ChatId, new List<string>() { message.FromUserName });
                    return IMGroupManager.Instance.QuitGroup(message.ChatId, message.FromUserName);
                }
                else
                {
                    return false;
                }
            }
            catch (BusinessException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// 基本消息处理
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ReceiverIds"></param>
        private CrmImMessageInfo WeiXinIMReceivedMessageItemToCrmImMessageInfo(WeiXinIMReceivedMessageItem message, List<string> ReceiverIds)
        {
            CrmImMessageInfo crmImMessageInfo;

            // Receiver.Type picks the builder: "single" or "group". Any other value returns null
            // before AddUsedReceiver runs, and ReceiverIds is left unchanged.
            switch (message.Receiver.Type)
            {
                case "single":
                    {
                        crmImMessageInfo = S_WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                        break;
                    }
                case "group":
                    {
                        crmImMessageInfo = G_WeiXinIMReceivedMessageItemToCrmImMessageInfo(message, ReceiverIds);
                        break;
                    }
                default:
                    {
                        return null;
                    }
            }
            // This runs after ReceiverIds is filled, so the recorded rows match the receivers the
            // later send uses.
            this.AddUsedReceiver(crmImMessageInfo, ReceiverIds);
            return crmImMessageInfo;
        }
        /// <summary>
        /// 单发消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private CrmImMessageInfo S_WeiXinIMReceivedMessageItemToCrmImMessageInfo(WeiXinIMReceivedMessageItem message, List<string> ReceiverIds)
        {
            CrmImMessageInfo crmImMessageInfo = new CrmImMessageInfo();
            // Receiver and sender names come from employee records looked up by type ID.
            EmployeeManager employeeManager = new EmployeeManager(null);
            crmImMessageInfo.BeginSendTime = message.MessageCreateDate;
            // CreateTime is the WeChat Unix timestamp converted by formatTime, while BeginSendTime
            // takes MessageCreateDate as given.
            crmImMessageInfo.CreateTime = this.formatTime(message.CreateTime.ToString());
            crmImMessageInfo.IsOldMessage = false;
            crmImMessageInfo.IsRead = false;
            crmImMessageInfo.MsgType = MessageType.Normal;
            crmImMessageInfo.ReceiverTypeID = message.Receiver.Id;
            crmImMessageInfo.ReceiverName = employeeManager.GetEmployeeInfoByTypeId(message.Receiver.Id).Name;
            crmImMessageInfo.SenderTypeID = message.FromUserName;
            crmImMessageInfo.SenderName = employeeManager.GetEmployeeInfoByTypeId(message.FromUserName).Name;
            crmImMessageInfo.SourceType = MessageSourceType.LinkMsg;
            // For a single chat, SourceTypeID carries the receiver's type ID.
            crmImMessageInfo.SourceTypeID = crmImMessageInfo.ReceiverTypeID;
            // Enum.Parse maps the type string onto ChatType by name, so "single" becomes
            // ChatType.single, the value AddUsedReceiver checks.
            crmImMessageInfo.ChatType = (ChatType)System.Enum.Parse(typeof(ChatType), message.Receiver.Type);
            crmImMessageInfo.GroupId = null;
            // AddUsedReceiver later reads the lone receiver added here as ReceiverIds[0].
            ReceiverIds.Add(crmImMessageInfo.ReceiverTypeID);
            return crmImMessageInfo;
        }
        /// <summary>
        /// 微信群聊消息
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private CrmImMessageInfo G_WeiXinIMReceivedMessageItemToCrmImMessageInfo(WeiXinIMReceivedMessageItem message, List<string> ReceiverIds)
        {
            CrmImMessageInfo crmImMessageInfo = new CrmImMessageInfo();
            EmployeeManager employeeManager = new EmployeeManager(null);
            // Members come from the stored group keyed by Receiver.Id. A null list is raised as a
            // BusinessException, which every chat-message handler catches.
            List<string> groupMemberIds = IMGroupManager.Instance.GetGroupMemberTypeIdList(message.Receiver.Id);
            if (groupMemberIds == null)
            {
                throw new BusinessException("群聊已删除");
            }
            ReceiverIds.AddRange(groupMemberIds);
            // The sender is dropped so it is not among the receivers. List.Remove drops only the
            // first match; for example, members [a, b, a] with sender a leave [b, a].
            if (ReceiverIds.Count > 0)
            {
                ReceiverIds.Remove(message.FromUserName);
            }
            crmImMessageInfo.BeginSendTime = message.MessageCreateDate;
            crmImMessageInfo.CreateTime = this.formatTime(message.CreateTime.ToString());
            crmImMessageInfo.IsOldMessage = false;
            crmImMessageInfo.IsRead = false;
            crmImMessageInfo.MsgType = MessageType.Normal;
            // A group message has no single receiver; GroupId identifies the target instead.
            crmImMessageInfo.ReceiverTypeID = null;
            crmImMessageInfo.ReceiverName = null;
            crmImMessageInfo.SenderTypeID = message.FromUserName;
            crmImMessageInfo.SenderName = employeeManager.GetEmployeeInfoByTypeId(message.FromUserName).Name;
            crmImMessageInfo.SourceType = MessageSourceType.LinkMsg;
            crmImMessageInfo.SourceTypeID = null;
            crmImMessageInfo.ChatType = (ChatType)System.Enum.Parse(typeof(ChatType), message.Receiver.Type);
            crmImMessageInfo.GroupId = message.Receiver.Id;
            return crmImMessageInfo;
        }
        /// <summary>
        /// 上传附件
        /// </summary>
        /// <param name="listAnnex">附件 model的<see cref="AnnexInfo"/>集类型数据</param>
        public List<int> AddAnnex(List<AnnexInfo> listAnnex)
        {
            try
            {
                // All annexes are inserted in one DAL call, and the ID column of each returned row
                // is collected in row order. A null or empty table yields an empty list.
                AnnexManagerDAL dalPublic = new AnnexManagerDAL();
                List<int> annexIDS = new List<int>();
                DataTable dtAnnexID = dalPublic.Insert(listAnnex);
                if (dtAnnexID != null && dtAnnexID.Rows.Count > 0)
                {
                    foreach (DataRow dr in dtAnnexID.Rows)
                    {
                        annexIDS.Add(Convert.ToInt32(dr["ID"]));
                    }
                }
                return annexIDS;
            }
            catch (CrmCustomException e)
            {
                // CrmCustomException propagates unchanged.
                throw;
            }
            catch (Exception ex)
            {
                // Other errors are logged with the full exception text, then replaced by a
                // ProgramException that carries only the message.
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(
                    string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 更新附件信息
        /// </summary>
        /// <param name="listAnnex"></param>
        /// <returns></returns>
        public void UpdateAnnex(List<AnnexInfo> listAnnex)
        {
            try
            {
                AnnexManagerDAL dalPublic = new AnnexManagerDAL();
                // A null or empty list skips the DAL call entirely.
                if (listAnnex != null && listAnnex.Count > 0)
                {
                    dalPublic.UpdateAnnex(listAnnex);
                }
            }
            catch (CrmCustomException e)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(
                    string.Format("{0}\r\n{1}", Common.Resources.UILang.Base.UNKNOWN_ERROR, ex));
                // As in AddAnnex, the logged entry keeps the full exception, while the rethrown
                // ProgramException keeps only the message.
                throw new ProgramException(ex.Message);
            }
        }
        /// <summary>
        /// 格式化时间
        /// </summary>
        /// <param name="createTime"></param>
        private DateTime formatTime(string createTime)
        {

            // createTime is Unix seconds as text. Multiplying by 1000 gives milliseconds, and each
            // millisecond is 10000 ticks. For example, "60" gives 60000 ms, which is 600000000
            // ticks, or 60 seconds past the epoch base. A non-numeric string makes long.Parse
            // throw.
            long lTime = long.Parse(createTime) * 1000;
            DateTime time_d = new DateTime(new DateTime(1970, 1, 1, 0, 0, 0).Ticks + lTime * 10000);
            // A fixed eight-hour offset is added with no time-zone lookup or daylight rule, and
            // the result has DateTimeKind.Unspecified.
            DateTime time = time_d.AddHours(8);
            return time;
        }
        /// <summary>
        /// 添加common_used_receiver
        /// </summary>
        /// <param name="crmImMessageInfo"></param>
        /// <param name="ReceiverIds"></param>
        private void AddUsedReceiver(CrmImMessageInfo crmImMessageInfo, List<string> ReceiverIds)
        {
            // For a single chat, the sender/receiver pair is recorded in both directions so that
            // each side lists the other. With no receiver, nothing is recorded.
            if (crmImMessageInfo.ChatType == ChatType.single)
            {
                if (ReceiverIds.Count < 1)
                    return;
                MessageManager.Instance.AddUsedReceiver(new CommonUsedReceiverInfo()
                {
                    ReceiverTypeID = crmImMessageInfo.SenderTypeID,
                    CreatorTypeID = ReceiverIds[0],
                    IsGroup = false
                });
                MessageManager.Instance.AddUsedReceiver(new CommonUsedReceiverInfo()
                {
                    ReceiverTypeID = ReceiverIds[0],
                    CreatorTypeID = crmImMessageInfo.SenderTypeID,
                    IsGroup = false
                });
            }
            else if (crmImMessageInfo.ChatType == ChatType.group)
            {
                // The sender is appended temporarily so that it also gets a row for the group. It
                // is removed again afterwards so the caller's ReceiverIds still leaves out the
                // sender for the send.
                ReceiverIds.Add(crmImMessageInfo.SenderTypeID);
                foreach (string id in ReceiverIds)
                {
                    MessageManager.Instance.AddUsedReceiver(new CommonUsedReceiverInfo()
                    {
                        ReceiverTypeID = crmImMessageInfo.GroupId,
                        CreatorTypeID = id,
                        IsGroup = true
                    });
                }
                ReceiverIds.Remove(crmImMessageInfo.SenderTypeID);
            }
            else
            {
                // Any other ChatType records nothing.
                return;
            }
        }
        /// <summary>
        /// 群聊人员被删去了common_used_receiver
        /// </summary>
        /// <param name="chatId"></param>
        /// <param name="ReceiverIds"></param>
        public void RemoveUsedReceiver(string chatId, List<string> ReceiverIds)
        {
            // Makes one CommonUsedReceiverRemove call per type ID for the given chat. An empty
            // list does nothing, and duplicate IDs cause repeated calls.
            foreach (string typeID in ReceiverIds)
            {
                MessageManager.Instance.CommonUsedReceiverRemove(chatId, typeID);
            }
        }
    }
}
