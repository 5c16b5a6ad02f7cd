/*
 * Keeps an in-memory queue of instant messages for each receiver. The Singleton instance is
 * created lazily under a lock and holds only a registry: GetQueueManager maps each receiver id to
 * its own instance. Each per-receiver instance owns a ConcurrentQueue. Write enqueues messages,
 * GetFirst polls the queue once a second until a message arrives or the timeout passes, and
 * UpdateStatus pulls unread service messages into the queue and records connection times.
 */
using ZalvoLio.DAL;
using ZalvoLio.Frame.BehindTask;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;


namespace ZalvoLio.BLL
{
    public class CrmMessageQueueManager
    {
        private static object s_lock = new object();
        private static CrmMessageQueueManager s_value = null;
        public static CrmMessageQueueManager Singleton
        {
            get
            {
                // Double-checked creation: the lock is taken only while no instance exists, and
                // the null check is repeated inside the lock so that two racing threads do not
                // both create one.
                if (s_value != null)
                {
                    return s_value;
                }
                else
                {
                    CrmMessageQueueManager temp;
                    lock (s_lock)
                    {
                        if (s_value == null)
                        {
                            temp = new CrmMessageQueueManager();
                            Interlocked.Exchange(ref s_value, temp);
                        }
                    }
                    return s_value;
                }
            }
        }

        private ConcurrentDictionary<string, CrmMessageQueueManager> _instanceCollections;

        #region 构造函数
        /// <summary>
        /// The registry instance has no queue and no managers. Only instances made through
        /// GetQueueManager can queue messages.
        /// </summary>
        private CrmMessageQueueManager()
        {
            _receiverId = string.Empty;
            _queue = null;
            _instanceCollections = new ConcurrentDictionary<string, CrmMessageQueueManager>();
        }

        /// <summary>
        /// Returns the existing instance for the receiver, or creates and registers a new one. If
        /// another thread adds the same id between ContainsKey and TryAdd, this call returns null
        /// rather than the other thread's instance.
        /// </summary>
        public CrmMessageQueueManager GetQueueManager(string receiverId)
        {
            if (!_instanceCollections.ContainsKey(receiverId))
            {
                CrmMessageQueueManager tmp = new CrmMessageQueueManager(receiverId);
                if (_instanceCollections.TryAdd(receiverId, tmp))
                {
                    return tmp;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return _instanceCollections[receiverId];
            }
        }

        private CrmMessageQueueManager(string receiverId)
        {
            _receiverId = receiverId;
            _queue = new ConcurrentQueue<CrmImMessageInfo>();
            LastUpdateStateTime = DateTime.Now;
            msg = new MessageManager();
            user = new OnlineUserManager();
        }

        public DateTime LastUpdateStateTime
        {
            get;
            set;
        }

        private MessageManager msg;

        #region 验证在线服务消息          
        /// <summary>
        /// Fetches the first page of up to 100 unread text messages sent by the service to this
        /// receiver, and enqueues each one through Write.
        /// </summary>
        private void CheckServiceMsg()
        {

            var thisReceiverMsg = msg.GetList(new CrmImMessageFilter()
            {
                IsOnlyIncludeNotReadMessage = true,
                IsServiceSend = 1,
                Keywords = string.Empty,
                MessageDirectionType = MessageDirectionType.FromCrm,
                MessageSourceType = null,
                MessageType = MessageType.Text,
                PageIndex = 1,
                PageSize = 100,
                SelfTypeID = _receiverId
            });
            if (thisReceiverMsg != null && thisReceiverMsg.List != null)
            {
                thisReceiverMsg.List.ForEach(msgitem =>
                {
                    Write(msgitem);
                });
            }
        }
        #endregion

        #endregion

        private ConcurrentQueue<CrmImMessageInfo> _queue;


        /// <summary>
        /// Elapsed wait in milliseconds for GetFirst. It starts at 1000 and is reset to 1000
        /// whenever GetFirst returns.
        /// </summary>
        private int _timer = 1000;

        public int Count
        {
            get
            {
                return _queue.Count;
            }

        }

        /// <param name="timeout">单位：毫秒</param>
        public CrmImMessageInfo GetFirst(int timeout = 0)
        {
            // While the queue is empty, each pass sleeps one second and then compares the elapsed
            // counter with the timeout before recursing. With a timeout of 3000, the counter goes
            // 1000, 2000, 3000, so the call returns null after three sleeps. With the default
            // timeout of 0, it returns null after one sleep.
            if (_queue.Count == 0)
            {
                Thread.Sleep(1000);          
                if (_timer >= timeout)
                {
                    Interlocked.Exchange(ref _timer, 1000);
                    return null;
                }
                Interlocked.Add(ref _timer, 1000);
                return GetFirst(timeout);
            }
            Interlocked.Exchange(ref _timer, 1000);
            CrmImMessageInfo cache;
            // TryDequeue can still fail if another reader emptied the queue after the count check,
            // in which case null is returned.
            if (_queue.TryDequeue(out cache))
            {
                return cache;
            }
            return null;
        }

        /// <summary>
        /// Called as a heartbeat: it refreshes the queue from the database, updates the current
        /// user's last connect time, and then stamps LastUpdateStateTime.
        /// </summary>
        public void UpdateStatus()
        {
            CheckServiceMsg();
            user.UpdateLastConnectTimeOfCurrentUser(System.DateTime.Now);
            LastUpdateStateTime = DateTime.Now;
        }

        private OnlineUserManager user;
        private string _receiverId;

        public void Write(CrmImMessageInfo msg)
        {
            if (msg != null)
            {
                _queue.Enqueue(msg);
            }
        }

    }
}
