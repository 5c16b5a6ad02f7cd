/*
 * Dispatches IM protocol messages; each handler takes the channel the message arrived on and the
 * message itself. The users map is the shared state. Each key is a UserInfo whose OnlineFlag,
 * OpenIm and CurrentChatUserKey are changed in place, and a null value marks a known user with no
 * live channel. Handlers match message-supplied UserInfo objects to stored keys by equality, then
 * fetch the stored instance to read or set that state. Text messages go straight to an online
 * receiver, become a notification for a mobile receiver not chatting with the sender, or are
 * relayed to the channel that last sent WebServerMessage when the receiver is offline.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ZalvoLio.Frame.Net;
using ZalvoLio.IMProtocol;

namespace ZalvoLio.IMServer
{
    /// <summary>
    /// 消息处理类
    /// </summary>
    public class ServerMessageHandler
    {
        /// <summary>
        /// Created on the first access to db and reused by every later query.
        /// </summary>
        private DbAccess _db;
        private DbAccess db
        {
            get { return _db == null ? _db = new DbAccess() : _db; }
        }

        /// <summary>
        /// Filters on the stored key's OnlineFlag, not on the channel, so the result can hold null
        /// channels; the loop in _OffLineMessage skips them.
        /// </summary>
        private IEnumerable<IChannel> GetOtherOnline(UserInfo user)
        {
            //获取除了当前用户以外的其它所有用户
           return users.Where(item => !item.Key.Equals(user) && item.Key.OnlineFlag == 1).Select(item => item.Value);
        }

        /// <summary>
        /// Lower-casing makes the check case-insensitive, so the names Android and Iphone from
        /// LoginStyles both count as mobile. Null or blank counts as not mobile.
        /// </summary>
        private bool IsMobileLogin(string loginstyle)
        {
            if (string.IsNullOrWhiteSpace(loginstyle))
            {
                return false;
            }
            loginstyle = loginstyle.ToLower();
            return loginstyle == "android" || loginstyle == "iphone";
        }


        /// <summary>
        /// 判断某用户是否在线
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public bool isOnline(UserInfo user)
        {
            // Known keys with a null channel, as left by _OffLineMessage, count as offline.
            return users.ContainsKey(user) && users[user] != null;
        }

        /// <summary>
        /// 获取当前的用户对象，当传递的用户是在线的时候
        /// </summary>
        /// <param name="curUser"></param>
        /// <returns></returns>
        private UserInfo GetIMServerUser(UserInfo curUser)
        {
            // Returns the stored key instance rather than the argument, because the per-user state
            // set by other handlers lives only on that instance. The scan is linear in the number
            // of users.
            if (users.ContainsKey(curUser))
            {
                return users.Keys.Where(user => user.Equals(curUser)).First();
            }
            return null;
        }


        /// <summary>
        ///下列方法为处理各个消息的方法
        /// </summary>

        public static Dictionary<int, string> LoginStyles = new Dictionary<int, string>()
        {
            {0,"NULL"},
            {1,"PCWeb"},
            {2,"Android"},
            {4,"MobileWeb"},
             {8,"PCClient"},
            {16,"Iphone"}
        };

        /// <summary>
        /// 转发下线消息
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="e"></param>
        public void _OffLineMessage(IChannel channel, OffLineMessage e)
        {
            IChannel ownerChannel;
            // Ignores the request when the user is bound to a different non-null channel, so a
            // message from an old connection cannot mark a newer session offline.
            if (users.TryGetValue(e.SendUser, out ownerChannel) && ownerChannel != null && ownerChannel != channel)
            {
                return;
            }
            //查这个客户是否在线
            if (users.ContainsKey(e.SendUser))
            {
                //找到该用户
                var item = users.Keys.Where(user => user.Equals(e.SendUser)).First();
                //设置状态

                item.OnlineFlag = 0;
                // Resetting the stored key's flag removes the user from _ListOnlineUser results
                // and from GetOtherOnline for other senders. Clearing the login style makes
                // IsMobileLogin false for this user.
                item.UserLoginStyle = "";
                //更新IP
                item.UserIP = e.SendUser.UserIP;
                item.UserPort = e.SendUser.UserPort;
            }
            //通知其它人该用户已经下线
            foreach (IChannel ch in GetOtherOnline(e.SendUser))
            {
                if (ch != null)
                {
                    ch.Send(e);
                }
            }
            // TryUpdate sets the channel to null only if it is still this channel. The key stays
            // in the map, so the user remains known but isOnline now returns false.
            users.TryUpdate(e.SendUser, null, channel);
        }

        /// <summary>
        /// 处理列出用户的消息
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="e"></param>
        public void _ListUserMessage(IChannel channel, ListUserMessage e)
        {
            //查看当前发送消息的用户是否存在
            if (e.SendUser == null)
            {
                // Err 1 marks a missing sender; Err 2 below marks any failure while querying or
                // parsing.
                ListUserMessageResponse response = new ListUserMessageResponse();
                response.Err = 1;
                response.RequestUser = e.SendUser;
                //回复响应的消息
                channel.Send(response);
                return;
            }
            //以下为处理分页的内容
            try
            {
                // Out-of-range paging is normalized in the message itself, e.g. PageIndex 0
                // becomes 1 and PageSize -3 becomes 10. The normalized index is echoed in the
                // response.
                if (e.PageIndex < 1)
                {
                    e.PageIndex = 1;
                }
                if (e.PageSize < 1)
                {
                    e.PageSize = 10;
                }
                int recordCount = 0;
                var userTable = db.SelectUserList(e.SendUser.UserKey, e.PageIndex, e.PageSize, out recordCount);
                // Ceiling division: 25 records at size 10 give 25 % 10 = 5, so 2 + 1 = 3 pages; 20
                // records give exactly 2.
                var pagecount = recordCount % e.PageSize == 0 ? recordCount / e.PageSize : recordCount / e.PageSize + 1;
                //以下为解析所有的用户
                List<UserInfo> userList = new List<UserInfo>();
                if (recordCount > 0)
                {
                    // A blank LastSyncTime means MinValue, so every row counts as changed and gets
                    // full details. An unparseable value throws and yields Err 2.
                    var lastTime = string.IsNullOrWhiteSpace(e.LastSyncTime) ? DateTime.MinValue : Convert.ToDateTime(e.LastSyncTime);
                    DateTime modifyDate;
                    foreach (DataRow row in userTable.Rows)
                    {
                        modifyDate= DataRowReader.ReadDateTime(row, "ModifyDate");
                        // Rows changed since the client's last sync carry the full profile.
                        // Unchanged rows carry only the key, online flag and unread count.
                        if (lastTime<modifyDate)
                        {
                            userList.Add(new UserInfo()
                             {

                                 UserKey = row["TypeID"].ToString(),
                                 UserName = row["Name"].ToString(),
                                 OnlineFlag = Convert.ToInt32(row["IsOnline"]),
                                 MessageCount = Convert.ToInt32(row["NoReadCount"]),
                                 Description = DataRowReader.ReadString(row, "Description"),
                                 HeadPhoto = DataRowReader.ReadString(row, "HeadPhoto")
                             });
                        }
                        else {
                            userList.Add(new UserInfo()
                            {
                                UserKey = row["TypeID"].ToString(),
                                OnlineFlag = Convert.ToInt32(row["IsOnline"]),
                                MessageCount = Convert.ToInt32(row["NoReadCount"]),
                            });
                        }
                    }
                }
                // SyncTime is the server's local time. Sent back as LastSyncTime, it limits full
                // profiles to rows modified after it.
                channel.Send(new ListUserMessageResponse()
                {
                    Err = 0,
                    RequestUser = e.SendUser,
                    AllUser = userList,
                    PageIndex = e.PageIndex,
                    PageCount = pagecount,
                    UserCount = recordCount,
                    SyncTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
                });
            }
            catch (Exception)
            {
                ListUserMessageResponse response = new ListUserMessageResponse();
                response.Err = 2;
                response.RequestUser = e.SendUser;
                //回复响应的消息
                channel.Send(response);
            }
        }
        public void _ListOnlineUser(IChannel channel, ListOnlineUser e)
        {
            ListOnlineUserResponse response = new ListOnlineUserResponse();
            // Excludes the requester by its channel rather than by its key, and keeps only keys
            // whose OnlineFlag is 1.
            response.OnlineUser = users.Where(item => item.Value != channel && item.Key.OnlineFlag == 1).Select(item => item.Key).ToList();
            response.RequestUser = e.SendUser;
            channel.Send(response);
        }

        public IChannel WebServerChannel { get; set; }
        public void _WebServerMessage(IChannel channel, WebServerMessage e)
        {
            // Whichever channel sent WebServerMessage last becomes the relay target for offline
            // text messages and chat window events.
            if (channel != WebServerChannel)
            {
                WebServerChannel = channel;
            }
            var response = new WebServerMessageResponse();
            channel.Send(response);
        }
        /// <summary>
        /// Keys are compared with UserInfo equality, so a fresh UserInfo from a message finds the
        /// stored entry. The stored instance, not the message copy, holds the per-user state.
        /// </summary>
        public ConcurrentDictionary<UserInfo, IChannel> users = new ConcurrentDictionary<UserInfo, IChannel>();//记录当前的所聊列表
        public void _GroupMessage(IChannel channel, GroupMessage e)
        {
        }
        public void _FileMessage(IChannel channel, FileMessage e)
        { }
        //_TextMessgae处理文本消息的转发，以及离线消息的处理
        public void _TextMessgae(IChannel channel, TextMessage e)
        {
            //数据不能为空
            if (e.ToUser == null || e.SendUser == null)
            {
                // Messages without a sender or a receiver are dropped with no response.
                return;
            }
            string error = string.Empty;
            try
            {
                //发送消息用户的权限
                var sendUser = GetIMServerUser(e.SendUser);
                IChannel senderChannel;
                // A sender whose stored channel is a different live channel is rejected like one
                // lacking the right. The thrown text becomes ErrMsg in the response.
                if (sendUser != null && users.TryGetValue(sendUser, out senderChannel) && senderChannel != null && senderChannel != channel)
                {
                    throw new Exception("对不起，您没有发送消息的权限。");
                }
                // HaveImMsgRight is read from the stored instance; a value of 0 blocks sending.
                if (sendUser.HaveImMsgRight == 0)
                {
                    throw new Exception("对不起，您没有发送消息的权限。");
                }
                //判断被发送的用户是否在线
                if (isOnline(e.ToUser))
                {
                    // Login style and chat state come from the stored receiver instance, kept by
                    // _OpenIMessage and _CloseIMessage. A mobile receiver chatting with this
                    // sender gets the message marked read; otherwise it gets only a
                    // CheckNewMessageResponse with Has 1. A non-mobile receiver always gets the
                    // message itself.
                    var receiver = GetIMServerUser(e.ToUser);
                    //判断接收人的登录方式是否是手机
                    if (IsMobileLogin(receiver.UserLoginStyle))
                    {
                        if (IsMobileLogin(sendUser.UserLoginStyle))
                        {
                            // The message is stored only when both sides are mobile. The id
                            // returned by InsertMessage has every '|' removed before parsing, and
                            // a parse failure becomes the error reply.
                            e.MsgId = Convert.ToInt32(db.InsertMessage(e).Replace("|", ""));
                        }
                        //判断此时接收人是否在聊天界面，并且是否接收人在和发送消息人聊天
                        if (receiver.OpenIm == 1 && receiver.CurrentChatUserKey == sendUser.UserKey)
                        {
                            //改变该消息的已读状态
                            db.UpdateMessageReadState(new int[] { e.MsgId });
                            //直接发送给接收人
                            users[e.ToUser].Send(e);
                        }
                        else
                        {
                            //向接收人发送一个具有消息提示的消息通知
                            users[receiver].Send(new CheckNewMessageResponse()
                            {
                                Has = 1,
                                RequestUser = new UserInfo() { UserKey = e.ToUser.UserKey, UserName = e.ToUser.UserName, UserLoginStyle = e.ToUser.UserLoginStyle },
                                Sender = new UserInfo() { UserKey = e.SendUser.UserKey, UserName = e.SendUser.UserName, UserLoginStyle = e.SendUser.UserLoginStyle },
                            });
                        }
                    }
                    else
                    {
                        //直接发送给接收人
                        users[e.ToUser].Send(e);
                    }
                }//当接收消息的客户机不在线，并发送方式不是只发送在线人用户时
                else if (WebServerChannel != null && e.SendStyle != 1)
                {
                    // SendStyle 1 suppresses relaying. Other values are reset to 0 before the
                    // message goes to the web server channel.
                    e.SendStyle = 0;
                    WebServerChannel.Send(e);
                }
                else // 当不存在WebServer服务器时，表示该消息不可再被转发,直接响应用户该消息转发失败.
                {
                    // Reached when the receiver is offline and either relaying is disabled or no
                    // web server has registered.
                    error = "消息发送失败";
                }
            }
            catch (Exception ex)
            {
                //转发消息出错时，会在服务端记日志
                Logging.Log.Error("转发消息发生错误，错误原因如下：");
                // Errors from the permission checks, storage and sending all land here and become
                // ErrMsg.
                Logging.Log.Error(ex);
                //转发消息出错时，响应客户端消息转发失败
                error = ex.Message;
            }
            // Every message that passed the null check gets a reply; HasErr is 1 exactly when
            // error is non-blank.
            try
            {
                //响应客户端，响应出错，会在服务端记日志
                channel.Send(new TextMessageResponse()
                {
                    HasErr = string.IsNullOrWhiteSpace(error) ? 0 : 1,
                    ErrMsg = error,
                    RequestUser = e.SendUser
                });
            }
            catch (Exception ex)
            {
                //转发消息出错时，会在服务端记日志
                Logging.Log.Error("发送消息响应发生错误，错误原因如下：");
                Logging.Log.Error(ex);
            }
        }

        public static void Ini()
        {
            TcpUtils.Setup("ZalvoLio.Frame.Net");
        }

        public void _CheckNewMessageResponse(IChannel channel, CheckNewMessageResponse e)
        {
            // The notification goes to RequestUser's channel when that user is online; otherwise
            // it is dropped silently.
            if (isOnline(e.RequestUser))
            {
                users[e.RequestUser].Send(e);
            }
        }

        /// <summary>
        /// 处理获取用户消息
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="e"></param>
        public void _GetUserMessage(IChannel channel, GetUserMessage e)
        {
            // Err 1 for a missing party, Err 2 for any failure while querying, paging or marking
            // messages read.
            if (e.SendUser == null || e.SendMessageUser == null)
            {
                GetUserMessageResponse response = new GetUserMessageResponse();
                response.Err = 1;
                channel.Send(response);
                return;
            }

            //分页取出两人之间的聊天记录
            try
            {
                //以下为处理分页的内容
                if (e.PageIndex < 1)
                {
                    // Uses the same paging defaults and ceiling page count as _ListUserMessage.
                    e.PageIndex = 1;
                }
                if (e.PageSize < 1)
                {
                    e.PageSize = 10;
                }
                int recordCount = 0;
                // Each returned row becomes a TextMessage addressed to the requester, with its
                // sender and text read from the row.
                var messageHistory = db.SelectP2PMessages(e.SendMessageUser.UserKey, e.SendUser.UserKey, e.PageIndex, e.PageSize, out recordCount);
                var pagecount = recordCount % e.PageSize == 0 ? recordCount / e.PageSize : recordCount / e.PageSize + 1;
                GetUserMessageResponse response = new GetUserMessageResponse()
                {
                    Err = 0,
                    MessageCount = recordCount,
                    PageCount = pagecount,
                    PageIndex = e.PageIndex,
                };
                // Messages stays unset when there are no records.
                if (recordCount > 0)
                {
                    response.Messages = new List<TextMessage>();
                    List<int> unreadMsgIds = new List<int>();
                    foreach (DataRow row in messageHistory.Rows)
                    {
                        //正文文字
                        var content = DataRowReader.ReadString(row,"Content");
                        response.Messages.Add(new TextMessage()
                    {
                        ToUser = e.SendUser,
                        SendUser = new UserInfo() { UserKey = DataRowReader.ReadString(row,"SenderTypeID"), UserName = DataRowReader.ReadString(row,"SenderName") },
                        Content = content,
                        SendDateTime = Convert.ToDateTime(row["CreateDate"]).ToString("yyyy-MM-dd HH:mm")
                    });
                            //没读的记为已读
                        if (!DataRowReader.ReadBoolean(row,"IsRead"))
                        {
                            // Unread ids are collected and marked read in one batch after the
                            // loop, so fetching a page marks its unread rows read.
                            unreadMsgIds.Add(Convert.ToInt32(row["SendMsgID"]));
                        }
                    }
                    if (unreadMsgIds.Count > 0)
                    {
                        db.UpdateMessageReadState(unreadMsgIds.ToArray());
                    }
                }
                channel.Send(response);
            }
            catch (Exception)
            {
                GetUserMessageResponse response = new GetUserMessageResponse();
                response.Err = 2;
                channel.Send(response);
            }

        }

        /// <summary>
        /// 当聊天窗口打开时
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="e"></param>
        public void _OpenIMessage(IChannel channel, OpenIMessage e)
        {
            var response = new OpenIMessageResponse();
            response.RequestUser = e.SendUser;
            if (e.SendUser == null)
            {
                response.Err = 1;
            }
            else
            {
                // Chat window events are forwarded to the web server channel when one is
                // registered, then recorded on the stored key. OpenIm 1 and the partner key enable
                // direct delivery in _TextMessgae.
                if (WebServerChannel != null)
                {
                    WebServerChannel.Send(e);
                }
                if (users.ContainsKey(e.SendUser))
                {
                    var item = users.Keys.Where(user => user.Equals(e.SendUser)).First();
                    item.OpenIm = 1;
                    item.CurrentChatUserKey = e.SendUser.CurrentChatUserKey;
                }
                response.Err = 0;
            }
            channel.Send(response);
        }

        /// <summary>
        /// 当聊天窗口关闭时
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="e"></param>
        public void _CloseIMessage(IChannel channel, CloseIMessage e)
        {

            var response = new CloseIMessageResponse();
            response.RequestUser = e.SendUser;
            if (e.SendUser == null)
            {
                response.Err = 1;
            }
            else
            {
                // Closing resets OpenIm and the partner key, so later messages to a mobile user
                // become CheckNewMessageResponse notifications.
                if (WebServerChannel != null)
                {
                    WebServerChannel.Send(e);
                }
                if (users.ContainsKey(e.SendUser))
                {
                    var item = users.Keys.Where(user => user.Equals(e.SendUser)).First();
                    item.OpenIm = 0;
                    item.CurrentChatUserKey = string.Empty;
                }
                response.Err = 0;
            }
            channel.Send(response);
        }
    }
}
