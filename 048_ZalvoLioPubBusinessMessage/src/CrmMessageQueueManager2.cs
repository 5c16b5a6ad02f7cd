/*
 * Each instance talks to one private MSMQ queue on the local machine, whose name is built from the
 * receiver id given to the constructor. Count, GetFirst and Write each open the queue again
 * through GetQueueInstance. That call creates the queue if it is missing and sets a binary
 * formatter, so the CrmImMessageInfo bodies that Write sends can be cast back after GetFirst
 * receives them.
 */
using ZalvoLio.Model;
using System.Messaging;

namespace ZalvoLio.PubBusiness.Message
{
    public class CrmMessageQueueManager2
    {
        private MessageQueue GetQueueInstance()
        {
            // For receiver id "42" the path becomes ".\private$\ZalvoLio_42", a private queue on
            // this machine.
            string queueName = @".\private$\" + "ZalvoLio_" + _receiverId;

            MessageQueue m_LocalQueue = null;

            if (MessageQueue.Exists(queueName) == false)
            {
                m_LocalQueue = MessageQueue.Create(queueName);
            }
            else
            {
                m_LocalQueue = new MessageQueue(queueName);
            }
            // Send and Receive both go through this formatter, so the body cast in GetFirst
            // depends on the writer using it too.
            m_LocalQueue.Formatter = new BinaryMessageFormatter();

            return m_LocalQueue;
        }

        /// <summary>
        /// 当前客户端ID
        /// </summary>
        private string _receiverId = string.Empty;

        /// <summary>
        /// 用户ID
        /// </summary>
        public CrmMessageQueueManager2(string receiverId)
        {
            this._receiverId = receiverId;
        }

        /// <summary>
        /// 取消息个数
        /// </summary>
        public int Count
        {
            get
            {
                // GetAllMessages returns a snapshot and removes nothing, so counting leaves the
                // messages in the queue.
                return GetQueueInstance().GetAllMessages().Length;
            }
        }

        /// <summary>
        /// 取第一个消息
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public CrmImMessageInfo GetFirst(int timeout = 0)
        {
            MessageQueue theQueue = GetQueueInstance();

            System.Messaging.Message receiveMsg = null;

            try
            {
                // The timeout is in milliseconds, so 500 waits half a second; 0 or a negative
                // value blocks until a message arrives.
                if (timeout > 0)
                    receiveMsg = theQueue.Receive(new System.TimeSpan(0, 0, 0, 0, timeout));
                else
                    receiveMsg = theQueue.Receive();
            }
            catch (MessageQueueException mqe)
            {
                // A timeout is swallowed so the method returns null; any other queue error goes
                // back to the caller.
                if (mqe.MessageQueueErrorCode != MessageQueueErrorCode.IOTimeout)
                { throw mqe; }
            }

            if (receiveMsg != null)
                return (CrmImMessageInfo)receiveMsg.Body;

            return null;
        }

        /// <summary>
        /// 写入消息
        /// </summary>
        /// <param name="msg"></param>
        public void Write(CrmImMessageInfo msg)
        {
            // A null message is dropped without any error.
            if (msg != null)
                GetQueueInstance().Send(msg);
        }
    }
}
