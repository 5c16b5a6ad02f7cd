/*
 * Runs a background loop that drains a queue of WeiXin IM messages through at most five concurrent
 * worker tasks. Each worker walks the items of one message and passes each item, cast to its
 * concrete type, to WeiXinIMReceivedMessageHandler.Instance. Start launches a polling task, and
 * that task's continuation waits 200 ms when messages are queued or 1000 ms when the queue is
 * empty, then schedules the next round. The loop ends when Stop cancels the token. PushMessage is
 * the producer side, and the singleton constructor starts the loop on first access.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ZalvoLio.Frame.Scheduler;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using ZalvoLio.Frame.WeixinQYH.Model;

namespace ZalvoLio.WeiXinWeb
{    
        /// <summary>
        /// 处理微信系统消息的处理类
        /// </summary>
        public class CRMWeiXinWeiXinIMMessagHandler : IDisposable
        {


            //控制异步任务开启数量
            private const int conMaxTask = 5;

            /// <summary>
            /// This is the token of the current loop. It is replaced each time Start creates a new
            /// source.
            /// </summary>
            private CancellationToken ct;
            private CancellationTokenSource cancelTokenSource;

            /// <summary>
            /// Counts the worker tasks that are still running. It is changed only through
            /// Interlocked and is compared against conMaxTask to size each batch.
            /// </summary>
            private int curTaskCount = 0;


            #region 单例实现
            private static readonly CRMWeiXinWeiXinIMMessagHandler _instance = new CRMWeiXinWeiXinIMMessagHandler();

            private ConcurrentQueue<WeiXinIMReceivedMessage> _message;


            /// <summary>
            /// The queue must exist before Start, because the first polling round reads it.
            /// </summary>
            private CRMWeiXinWeiXinIMMessagHandler()
            {
                _message = new ConcurrentQueue<WeiXinIMReceivedMessage>();
                Start();
            }
            public static CRMWeiXinWeiXinIMMessagHandler Instance
            {
                get
                {
                    return _instance;
                }
            }
            #endregion

            /// <summary>
            /// A message whose list is null or empty is skipped. Items are handled one after
            /// another on this worker.
            /// </summary>
            private void ProcessSingleMessage(WeiXinIMReceivedMessage msg)
            {
                if (msg.Messages != null && msg.Messages.Count > 0)
                {
                    foreach (WeiXinIMReceivedItem item in msg.Messages)
                    {
                        switch (item.MessageType)
                        {
                            case IMMessageType.Event:
                                switch (item.EventName)
                                {
                                    //创建会话
                                    case IMEventType.CreatechatEvent:
                                        // The "as" cast gives null when the item's Message is not
                                        // of this type, and that null is passed to the handler.
                                        WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageEventItem_create_chat);
                                        break;
                                    //修改会话
                                    case IMEventType.UpdatechatEvent:
                                        WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageEventItem_update_chat);
                                        break;
                                    //退出会话
                                    case IMEventType.QuitchatEvent:
                                        WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageEventItem_quit_chat);
                                        break;

                                    //接受新消息
                                    case IMEventType.SubscribeEvent:

                                        break;
                                    //清除会话未读状态
                                    case IMEventType.UnsubscribeEvent:

                                        break;

                                }
                                break;
                            //文件消息
                            case IMMessageType.FileMessage:
                                // File and voice items are both cast to the same voicefile type.
                                WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageItem_voicefile);
                                break;
                            //图片消息
                            case IMMessageType.ImageMessage:
                                WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageItem_image);
                                break;
                            //连接消息
                            case IMMessageType.LinkMessage:
                                WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageItem_link);
                                break;
                            //位置消息
                            case IMMessageType.LocationMessage:
                                WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageItem_location);
                                break;
                            //文本消息
                            case IMMessageType.TxtMessage:
                                WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageItem_text);
                                break;
                            //语音消息
                            case IMMessageType.VoiceMessage:
                                WeiXinIMReceivedMessageHandler.Instance.MessageHandle(item.Message as WeiXinIMReceivedMessageItem_voicefile);
                                break;

                        }

                    }                     
                }
            }


            /// <summary>
            /// Starts only as many workers as there are free slots, and no more than the queue
            /// holds.
            /// </summary>
            private void ProcessMessageHandleTask(CancellationToken ct)
            {
                if (_message.IsEmpty)
                    return;

                // For example, with 3 workers running and 10 queued messages, count is 5 - 3 = 2,
                // so two tasks start. With 5 already running, count is 0 and nothing is dequeued.
                int count = conMaxTask - curTaskCount;
                if (_message.Count < count)
                    count = _message.Count;

                    while (count >= 1)
                    {
                        WeiXinIMReceivedMessage msg;
                        if (_message.TryDequeue(out msg))
                        {

                           // The token passed here stops the task from running only if the token
                           // is cancelled before the task starts.
                           Task t = new Task((input) =>
                                {
                                    ProcessSingleMessage(input as WeiXinIMReceivedMessage);
                                }, msg, ct);
                                // The counter is incremented before Start, so a task that finishes
                                // very quickly cannot decrement it first.
                                Interlocked.Increment(ref curTaskCount);
                                t.Start();
                                // The continuation runs whether the worker succeeds or fails, so a
                                // worker that throws still frees its slot.
                                t.ContinueWith((result) =>
                                {
                                    Interlocked.Decrement(ref curTaskCount);
                                });

                        }
                        count--;
                    }

            }
            /// <summary>
            /// Each round is a separate task. Start returns right away, so the repeated scheduling
            /// does not deepen the call stack.
            /// </summary>
            private void Start(CancellationToken ct)
            {
                Task.Factory.StartNew(() =>
                {
                    ProcessMessageHandleTask(ct);

                }, ct).ContinueWith(taskresult =>
                {
                    if (taskresult.IsFaulted)
                    {
                        int waittime = _message.Count == 0 ? 1000 : 200;
                        // WaitOne returns true when the token is cancelled during the wait, which
                        // ends the loop instead of scheduling another round.
                        if (!ct.WaitHandle.WaitOne(waittime))
                        {
                            Start(ct);
                        }
                    }
                    else if (!taskresult.IsCanceled && taskresult.IsCompleted)
                    {
                        int waittime = _message.Count == 0 ? 1000 : 200;
                        if (!ct.WaitHandle.WaitOne(waittime))
                        {
                            Start(ct);
                          
                        }
                    }
                });
            }
            /// <summary>
            /// A non-null source means a loop is already running, so calling Start again does
            /// nothing.
            /// </summary>
            public void Start()
            {
                //控制只执行一个线程
                if (cancelTokenSource != null)
                    return;

                cancelTokenSource = new CancellationTokenSource();
                ct = cancelTokenSource.Token;
                Start(ct); ;
            }
            
            /// <summary>
            /// Setting the source to null after cancelling lets a later Start begin a new loop with
            /// a fresh token.
            /// </summary>
            public void Stop()
            {
                if (cancelTokenSource != null)
                {
                    cancelTokenSource.Cancel();
                    cancelTokenSource = null;
                }
            }

            public void Dispose()
            {
                Stop();
            }

            /// <summary>
            /// The queued message is picked up by the next polling round, within about a second.
            /// </summary>
            public void PushMessage(WeiXinIMReceivedMessage info)
            {
                _message.Enqueue(info);
            }
    }
}
