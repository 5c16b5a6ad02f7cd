/*
 * Represents one instant or short message, built empty with defaults, as a copy of another
 * message, or from a database row read through the shared field reader. For old-format messages
 * the row constructor also rewrites the content. MapOldMsgContent finds a legacy surl link,
 * GetObjectTypeByPath turns its .asp path into a business object type, and GetOldMsgParams pulls
 * the object id out of the query string, so the bracketed link becomes an openDlgProxyFromMsg
 * call. ChatType is not read or copied but derived from GroupId in both the copy and row
 * constructors.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Frame.WeixinQYH.IMMessage;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 即时聊天的短消息类型
    /// 来源：CS系统
    /// </summary>
    [Serializable]
    public class CrmImMessageInfo
    {
        /// <summary>
        /// 短消息编号
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 消息类型（系统消息、普通消息）
        /// </summary>
        public MessageType? MsgType { get; set; }
        /// <summary>
        /// 消息内容
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 消息阅读时间
        /// </summary>
        public DateTime? ReadTime { get; set; }
        /// <summary>
        /// 是否已读
        /// </summary>
        public bool IsRead { get; set; }
        /// <summary>
        /// 发件人开始定时发送时间
        /// </summary>
        public DateTime? BeginSendTime { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateTime { get; set; }
        /// <summary>
        /// 发件人类型编码
        /// </summary>
        public string SenderTypeID { get; set; }
        /// <summary>
        /// 发件人姓名
        /// </summary>
        public string SenderName { get; set; }
        /// <summary>
        /// 收件人类型编码
        /// </summary>
        public string ReceiverTypeID { get; set; }
        /// <summary>
        /// 收件人姓名
        /// </summary>
        public string ReceiverName { get; set; }
        /// <summary>
        /// 来源类型编码
        /// </summary>
        public string SourceTypeID { get; set; }
        /// <summary>
        /// 来源类型
        /// </summary>
        public MessageSourceType SourceType { get; set; }
        /// <summary>
        /// 会议通知的创建召开会议编码
        /// </summary>
        public int? NetmeetingID { get; set; }

        /// <summary>
        /// 消息来源
        /// </summary>
        public string Source { get; set; }
        /// <summary>
        /// 是否是旧格式消息
        /// </summary>
        public bool IsOldMessage { get; set; }
        /// <summary>
        /// 外部WEB短消息编编号
        /// </summary>
        public int? SendMsgID { get; set; }
        /// <summary>
        /// 短信发送状态:1为正常发送;0为短信发送状态初始化;-1为短信发送失败；-2为短信发送已取消；2为短信发送中
        /// <para>已经废弃</para>
        /// </summary>
        public int SendStyle { get; set; }
        /// <summary>
        /// 短息类型名称（只读）
        /// </summary>
        public string MessageTypeName
        {
            get
            {
                // A null MsgType yields an empty name; otherwise only System gives 系统消息, and every
                // other value reads as 普通消息.
                if (MsgType == null)
                {
                    return "";
                }
                return MsgType == MessageType.System ? "系统消息" : "普通消息";
            }
        }

        public string Subject { get; set; }
        /// <summary>
        /// IM类型,判断是正常消息/签到类消息
        /// </summary>
        public IMMessageType? IMMessageType { get; set; }
        /// <summary>
        /// 聊天室ID
        /// </summary>
        public string GroupId { get; set; }
        /// <summary>
        /// 聊天类型
        /// </summary>
        public ChatType ChatType { get; set; }
        /// <summary>
        /// 是否已经下载
        /// </summary>
        public bool? IsDownLoad { get; set; }
        /// <summary>
        /// 头像地址
        /// </summary>
        public string HeadPicture { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public CrmImMessageInfo()
        {
            // A new message starts unread, from a user, as a single-chat text message stamped with
            // the current time; SendStyle is fixed at 1 here and in the other constructors.
            IsRead = false;
            SourceType = MessageSourceType.User;
            IsOldMessage = false;
            SendStyle = 1;
            ChatType = ChatType.single;
            CreateTime = DateTime.Now;
            IMMessageType = ZalvoLio.Frame.WeixinQYH.IMMessage.IMMessageType.TxtMessage;
            SendStyle = 1;
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="msg">CrmImMessageInfo类</param>
        public CrmImMessageInfo(CrmImMessageInfo msg)
        {
            // Copies field by field without calling the parameterless constructor, so properties
            // not listed here, such as ReadTime, NetmeetingID and HeadPicture, keep their type
            // defaults; SendStyle is set to 1 instead of copied.
            ID = msg.ID;
            MsgType = msg.MsgType;
            Content = msg.Content;
            BeginSendTime = msg.BeginSendTime;
            IsRead = msg.IsRead;
            CreateTime = msg.CreateTime;
            SenderTypeID = msg.SenderTypeID;
            SenderName = msg.SenderName;
            ReceiverTypeID = msg.ReceiverTypeID;
            ReceiverName = msg.ReceiverName;
            Source = msg.Source;
            SourceTypeID = msg.SourceTypeID;
            IsOldMessage = msg.IsOldMessage;
            SendMsgID = msg.SendMsgID;
            Subject = msg.Subject;
            SourceType = msg.SourceType;
            SendStyle = 1;
            IMMessageType = msg.IMMessageType;
            GroupId = msg.GroupId;
            IsDownLoad = msg.IsDownLoad;
            // ChatType is recomputed from the copied GroupId: null or empty means single, any
            // other value means group.
            if (string.IsNullOrEmpty(GroupId))
            {
                ChatType = ChatType.single;
            }
            else
            {
                ChatType = ChatType.group;
            }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row">crm数据库查询数据类</param>
        public CrmImMessageInfo(DataRow row)
        {
            // When row is null only SendStyle is set; every other property keeps its type default,
            // since the parameterless constructor's defaults are not applied here.
            SendStyle = 1;
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                ID = reader.ReadInt("ID");
                // Only the exact string System maps to a system message; null or any other text
                // becomes Normal.
                MsgType = (reader.ReadString("Type") == "System") ? MessageType.System : MessageType.Normal;
                Content = reader.ReadString("Content");
                BeginSendTime = reader.ReadDateTime("BeginDate");
                // A message counts as read only when ReallyRead is exactly 1; null or any other
                // value leaves it unread.
                IsRead = (reader.ReadInt("ReallyRead") == 1);
                CreateTime = reader.ReadDateTime("CreateDate");
                SenderTypeID = reader.ReadString("SenderTypeID");
                SenderName = reader.ReadString("SenderName");
                ReceiverTypeID = reader.ReadString("ReceiverTypeID");
                ReceiverName = reader.ReadString("ReceiverName");
                Source = reader.ReadString("Source");
                SourceTypeID = reader.ReadString("SourceTypeID");
                // A null IsOldMessage column is treated as a new-format message.
                IsOldMessage = reader.ReadBool("IsOldMessage").GetValueOrDefault(false);
                SendMsgID = reader.ReadInt("SendMsgID");
                Subject = reader.ReadString("Subject");
                // SourceType is derived from the Source string just read, so Source must be
                // assigned before this line.
                SourceType = MessageSourceUtility.FromDBString(Source);
                // Must run after Content and IsOldMessage are set, because it reads both and may
                // overwrite Content.
                MapOldMsgContent();
                // A null IMMessageType column falls back to a plain text message.
                IMMessageType = reader.ReadInt("IMMessageType") != null ? (IMMessageType)(reader.ReadInt("IMMessageType").Value) : ZalvoLio.Frame.WeixinQYH.IMMessage.IMMessageType.TxtMessage;
                GroupId = reader.ReadString("GroupId");
                if (string.IsNullOrEmpty(GroupId))
                {
                    ChatType = ChatType.single;
                }
                else
                {
                    ChatType = ChatType.group;
                }
                IsDownLoad = reader.ReadBool("IsDownLoad");
            }
        }
        /// <summary>
        /// 将旧格式消息内容中的链接转换为新格式
        /// </summary>
        private void MapOldMsgContent()
        {
            // New-format messages and blank content are left untouched.
            if (IsOldMessage && !string.IsNullOrWhiteSpace(Content))
            {
                // The pattern looks for surl= followed by optional short leading path segments, a
                // slash-separated word path ending in .asp (the dot is unescaped, so it matches
                // any character), an optional ? and key=value pairs joined by &. For content
                // holding [surl=salestask/listbutton.asp?TypeID=ab12] it matches
                // surl=salestask/listbutton.asp?TypeID=ab12.
                Regex reg = new Regex(@"\bsurl=(\/?.{0,2}\/)*((\w+\/?)+.asp)(\??)(\w+=\w*&?)*\b", RegexOptions.IgnoreCase);
                if (reg.IsMatch(Content))
                {
                    string surl = reg.Match(Content).Value;
                    // Pulls out just the path, here salestask/listbutton.asp; the surl= prefix
                    // cannot start this match because = is neither a word character nor a slash.
                    reg = new Regex(@"((\w+\/?)+.asp)", RegexOptions.IgnoreCase);
                    if (reg.IsMatch(surl))
                    {
                        CrmBizObjectType? type = GetObjectTypeByPath(reg.Match(surl).Value);
                        if (type != null)
                        {
                            // The three branches differ only in which query key holds the object
                            // id: EmailTypeID for email, which also passes false as a third
                            // argument, ID for contract execution, and TypeID for every other
                            // type.
                            if (type == CrmBizObjectType.Email)
                            {
                                // The bracket pattern uses a class that matches any character with
                                // a greedy star, so the replaced span runs from the first [surl=
                                // to the last ] in Content.
                                Content = Regex.Replace(Content, @"\[surl=[\w,\W]*\]", string.Format("[A: href=\"javascript:openDlgProxyFromMsg({0},'{1}',false)\" text=\"点击查看\" /]", (int)type.Value, GetOldMsgParams(surl, "EmailTypeID")), RegexOptions.IgnoreCase);
                            }
                            else if (type == CrmBizObjectType.ContractExec)
                            {
                                Content = Regex.Replace(Content, @"\[surl=[\w,\W]*\]", string.Format("[A: href=\"javascript:openDlgProxyFromMsg({0},'{1}')\" text=\"点击查看\" /]", (int)type.Value, GetOldMsgParams(surl, "ID")), RegexOptions.IgnoreCase);
                            }
                            else
                            {
                                // Continuing the example, SalesTask takes this branch and the
                                // bracket becomes [A:
                                // href="javascript:openDlgProxyFromMsg(n,'ab12')" text="点击查看" /],
                                // with n being the enum's integer value.
                                Content = Regex.Replace(Content, @"\[surl=[\w,\W]*\]", string.Format("[A: href=\"javascript:openDlgProxyFromMsg({0},'{1}')\" text=\"点击查看\" /]", (int)type.Value, GetOldMsgParams(surl, "TypeID")), RegexOptions.IgnoreCase);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 获取老版本关键字的值
        /// </summary>
        /// <param name="surl">老版本的ejs</param>
        /// <param name="key">要获取的key关键字</param>
        /// <returns>返回关键字的值</returns>
        public string GetOldMsgParams(string surl, string key)
        {
            // A blank url or key returns an empty string rather than null.
            if (string.IsNullOrWhiteSpace(surl) || string.IsNullOrWhiteSpace(key))
            {
                return string.Empty;
            }
            // The leading word boundary keeps key TypeID from matching inside EmailTypeID, and \w*
            // stops the value at the first non-word character such as &.
            Regex reg = new Regex(string.Format(@"\b{0}=\w*\b", key), RegexOptions.IgnoreCase);
            if (reg.IsMatch(surl))
            {
                // The whole match is lowercased before the key= prefix is removed, so the returned
                // id is lowercase too: TypeID=AB12 yields ab12.
                return reg.Match(surl).Value.ToLower().Replace(string.Format("{0}=", key.ToLower()), "");
            }
            return string.Empty;
        }
        /// <summary>
        /// 根据小路径返回模块类型
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        private CrmBizObjectType? GetObjectTypeByPath(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }
            // Matching is case-insensitive through ToLower, and several paths share one type. Any
            // unlisted path returns null, which makes MapOldMsgContent leave the content as it is.
            switch (url.ToLower())
            {
                case "workflow/listbutton.asp":
                    return CrmBizObjectType.AllCanReport;
                case "workflow/listbuttonforwriteform.asp":
                    return CrmBizObjectType.AllCanReport;
                case "servicemanage/listbuttonservice.asp":
                    return CrmBizObjectType.Service;
                case "servicemanage/listviewnoticeone.asp":
                    return CrmBizObjectType.Service;
                case "schedule/listbutton.asp":
                    return CrmBizObjectType.Schedule;
                case "utility/showmsgfile.asp":
                    return CrmBizObjectType.Annex;
                case "salestask/listbutton.asp":
                    return CrmBizObjectType.SalesTask;
                case "message/viewemailfile.asp":
                    return CrmBizObjectType.Email;
                case "businessactivity/listbutton.asp":
                    return CrmBizObjectType.Price;
                case "businessactivity/listviewforcontractproc.asp":
                    return CrmBizObjectType.ContractExec;
                case "businessactivity/listbuttoncontract.asp":
                    return CrmBizObjectType.Contract;
                case "activity/listbutton.asp":
                    return CrmBizObjectType.Activity;
                case "fee/listbutton.asp":
                    return CrmBizObjectType.Fee;
                case "officedesktop/taskcheckview.asp":
                    return CrmBizObjectType.MyTask;
                case "officedesktop/mytaskbutton.asp":
                    return CrmBizObjectType.MyTask;
                case "bbs/detail.asp":
                    return CrmBizObjectType.Bbs;
                default:
                    return null;
            }
        }
    }
}
