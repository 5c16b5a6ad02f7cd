/*
 * Buffers callback messages received for the WeChat apps and hands each one to the handler
 * registered for its AgentID. PushCallBackMessage saves a message through the data layer and
 * queues it only if the save succeeds. The private constructor first reloads earlier saved
 * messages into the same queue, then starts a 5000 ms poll timer that drives a
 * BackgroundScheduler, which is given this object as its task. DoSchedulerTask takes one queued
 * item per call, picks a message class from MsgType and EventName, deserializes the XML and calls
 * the matching MessageHandle overload. A saved record is deleted only when the handler returns
 * true.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using ZalvoLio.Business.WeiXinManage;
using ZalvoLio.Frame.Scheduler;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;


namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 处理微信推送消息的定时器
    /// 新增消息处理接口时，需扩展
    /// </summary>
    public class CRMWeiXinAppReceivedMessagScheduleHandler : ISchedulerTask, IDisposable
    {
        #region 构造函数，单例实现
        //定时器轮询间隔（毫秒）
        private const int WeiXinexpireMs = 5000;

        /// <summary>
        /// The timer is created in the constructor and stopped only by Dispose.
        /// </summary>
        private PollTimer timer = null;
        private BackgroundScheduler Scheduler = null;

        /// <summary>
        /// Maps each app id to one handler. The app id is matched against the AgentID of each
        /// deserialized message.
        /// </summary>
        private ConcurrentDictionary<int, IWeiXinAppReceivedMessageHandler> _messagehandler;

        /// <summary>
        /// Holds the callbacks that have been saved but not yet dispatched. It is filled both at
        /// construction and by PushCallBackMessage, and it is drained by DoSchedulerTask.
        /// </summary>
        private ConcurrentQueue<WeiXinAppCallBackInfo> _messages;


        private CRMWeixinDal dal = null;

        /// <summary>
        /// Created when the type is first used, so the first access to Instance also loads the
        /// pending messages and starts polling.
        /// </summary>
        private static readonly CRMWeiXinAppReceivedMessagScheduleHandler _instance = new CRMWeiXinAppReceivedMessagScheduleHandler();


        private CRMWeiXinAppReceivedMessagScheduleHandler()
        {
            _messagehandler = new ConcurrentDictionary<int, IWeiXinAppReceivedMessageHandler>();
            _messages = new ConcurrentQueue<WeiXinAppCallBackInfo>();
            dal = new CRMWeixinDal();
            // The queue must be filled before the timer starts, so the saved messages are already
            // queued when the first poll tick arrives.
            dal.LoadWeiXinAppCallBackInfo(_messages);

            Scheduler = new BackgroundScheduler(this);
            timer = new PollTimer(WeiXinexpireMs);
            timer.StartPolling(Scheduler.FixTimeWork);
        }
        public static CRMWeiXinAppReceivedMessagScheduleHandler Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The first handler registered for an app id wins. A later call with the same id returns
        /// silently and does not replace it.
        /// </summary>
        public void RegisterHandler(int appid, IWeiXinAppReceivedMessageHandler handler)
        {
            // The lock makes concurrent registrations take turns. Without it, two callers could
            // both pass the ContainsKey check, and the loser's TryAdd would fail and throw instead
            // of returning quietly.
            lock (this)
            {
                if (_messagehandler.ContainsKey(appid))
                    return;

                if (!_messagehandler.TryAdd(appid, handler))
                    throw new Exception("无法注册指定的消息处理器");
            }
        }

        public void UnRegisterHandler(int appid)
        {
            if (_messagehandler.ContainsKey(appid))
            {
                IWeiXinAppReceivedMessageHandler temp;
                _messagehandler.TryRemove(appid, out temp);
            }
        }
        /// <summary>
        /// Returns null when no handler is registered. The callers then return early and keep the
        /// saved record.
        /// </summary>
        private IWeiXinAppReceivedMessageHandler getHandler(int appid)
        {
            if (_messagehandler.ContainsKey(appid))
                return _messagehandler[appid];

            return null;
        }

        /* 微信以回调方式推送信息，分一下几类
      * a.  定位推送（位置获取）
      * b.菜单推送
      *      菜单点击
      *      菜单扫描
      *      菜单拍照
      *      批量任务推送
      * c.消息推送
      *      文本
      *      图片
      *      语音
      *      视频
      *      短视频
      *      地理位置
      * */
        /* WeiXinAppCallBackInfo里包括MsgType 和EventName。根据这两个可以区分出是那种类型*/
        #region 定位推送
        private void MessageHandle(int logicid, WeiXinLocationEventMessage message)
        {
            // When no handler is registered or the handler returns false, the item has already
            // been taken off the queue and is not queued again. Its saved record stays, so only a
            // later constructor load can bring it back.
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            // The handler's overload is chosen at compile time from the static type of message.
            if (handler.MessageHandle(message))
            {
                // A true result means the message is finished, so its saved row is removed using
                // the LogicID kept on the queued item.
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        #endregion
        #region 菜单类型推送
        private void MessageHandle(int logicid, WeiXinMenuEventMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinMenuScanCodeEventMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinMenuTakephotosEventMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinAsyncEventMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        #endregion

        #region 普通消息推送

        private void MessageHandle(int logicid, WeiXinReceivedTextMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinReceivedImageMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinReceivedVoiceMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinReceivedVideoMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        private void MessageHandle(int logicid, WeiXinReceivedShortVideoMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }


        private void MessageHandle(int logicid, WeiXinReceivedLocationMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }


        /// <summary>
        /// Handles subscribe and unsubscribe events, which DoSchedulerTask routes here.
        /// </summary>
        private void MessageHandle(int logicid, WeiXinEventMessage message)
        {
            IWeiXinAppReceivedMessageHandler handler = getHandler(message.AgentID);
            if (handler == null)
                return;

            if (handler.MessageHandle(message))
            {
                dal.DeleteWeiXinAppCallBackInfo(logicid);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Handles at most one message per call. When the queue is empty, the call does nothing.
        /// </summary>
        public void DoSchedulerTask()
        {
            WeiXinAppCallBackInfo item;
            if (_messages.TryDequeue(out item))
            {
                // Matching is case-insensitive because of the ToLower calls. For example, MsgType
                // "Event" with EventName "SCANCODE_PUSH" becomes "event" and "scancode_push" and
                // is deserialized as WeiXinMenuScanCodeEventMessage.
                switch (item.MsgType.ToLower())
                {

                    // "location" is matched twice. Under "event" it is an event name that maps to
                    // WeiXinLocationEventMessage. As a MsgType it maps to
                    // WeiXinReceivedLocationMessage.
                    case "event":
                        switch (item.EventName.ToLower())
                        {
                            case "subscribe":
                            case "unsubscribe":
                                MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinEventMessage>(item.MessageXml));
                                break;
                            case "location":
                            case "location_select":
                                MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinLocationEventMessage>(item.MessageXml));
                                break;
                            case "click":
                            case "view":
                            case "enter_agent":
                                MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinMenuEventMessage>(item.MessageXml));
                                break;
                            case "scancode_push":
                            case "scancode_waitmsg"://扫码并传送
                                MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinMenuScanCodeEventMessage>(item.MessageXml));
                                break;
                            case "pic_sysphoto":
                            case "pic_photo_or_album"://拍照或传照片
                            case "pic_weixin":
                                MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinMenuTakephotosEventMessage>(item.MessageXml));
                                break;
                            case "batch_job_result":
                                MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinAsyncEventMessage>(item.MessageXml));
                                break;
                        }
                        break;
                    case "text":
                        MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedTextMessage>(item.MessageXml));
                        break;
                    case "image":
                        MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedImageMessage>(item.MessageXml));
                        break;
                    case "voice":
                        MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedVoiceMessage>(item.MessageXml));
                        break;
                    case "video":
                        MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedVideoMessage>(item.MessageXml));
                        break;
                    case "shortvideo":
                        MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedShortVideoMessage>(item.MessageXml));
                        break;
                    case "location":
                        MessageHandle(item.LogicID, WeiXinUtil.DeserializeObjectFromXml<WeiXinReceivedLocationMessage>(item.MessageXml));
                        // A MsgType not listed here is dropped in the same way, with its saved
                        // record left in place.
                        break;
                }
            }
        }


        #region IDisposable 成员

        /// <summary>
        /// Only the timer and the handler map are affected. Queued items and their saved records
        /// remain.
        /// </summary>
        public void Dispose()
        {
            timer.StopPolling();
            _messagehandler.Clear();
        }

        /// <summary>
        /// 收到来自微信的回调消息时，触发此方法
        /// 用来把微信信息放入缓存中，
        /// 定时器会自动监测并处理
        /// </summary>
        /// <param name="info"></param>
        public void PushCallBackMessage(WeiXinAppCallBackInfo info)
        {
            // Queuing only after a successful save means every item in the queue has a stored
            // record that MessageHandle can delete by LogicID.
            if (dal.SaveReceivedMessage(info))
            {
                _messages.Enqueue(info);
            }
        }

        #endregion
    }
}
