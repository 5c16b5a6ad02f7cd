/*
 * Stores and retrieves CrmImMessageInfo objects in a private MSMQ queue on the local machine, with
 * one queue for each receiver id given to the constructor. Every member calls GetQueueInstance
 * again, which creates the queue if it does not exist yet and sets binary formatting. Write sends
 * a message. GetFirst removes and returns the oldest message, or null on timeout. Count reads
 * every message without removing any.
 */
using System;
using System.Messaging;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using System.IO;

namespace ZalvoLio.BLL
{
    public class CrmMessageQueueManager2
    {
        string _receiverId = string.Empty;

        public CrmMessageQueueManager2(string receiverId)
        {
            _receiverId = receiverId;
        }

        MessageQueue GetQueueInstance()
        {
            // The queue name is the receiver id appended to a fixed prefix, so receiverId "42"
            // opens the private queue ZalvoLio_42 on this machine.
            string path = ".\\private$\\ZalvoLio_" + _receiverId;

            MessageQueue msgQueue = null;
            if (!MessageQueue.Exists(path))
            {
                msgQueue = MessageQueue.Create(path);
            }
            else
            {
                msgQueue = new MessageQueue(path);
            }

            // Binary formatting is set on every instance so that the Body read in GetFirst
            // deserializes back into the CrmImMessageInfo that Write sent.
            msgQueue.Formatter = new BinaryMessageFormatter();

            return msgQueue;
        }

        public int Count
        {
            get
            {
                // GetAllMessages returns a snapshot and leaves the messages in the queue, so the
                // count can differ by the time GetFirst runs.
                return this.GetQueueInstance().GetAllMessages().Length;
            }
        }

        public CrmImMessageInfo GetFirst(int timeout = 0)
        {
            MessageQueue msgQueue = GetQueueInstance();

            Message msg = null;
            try
            {
                if (timeout > 0)
                {
                    // The timeout is in milliseconds, so 500 waits at most half a second for a
                    // message to arrive.
                    msg = msgQueue.Receive(new TimeSpan(0, 0, 0, 0, timeout));
                }
                else
                {
                    // With a timeout of zero or less, Receive blocks until a message arrives.
                    msg = msgQueue.Receive();
                }
            }
            catch (MessageQueueException ex)
            {
                // Only a timeout is absorbed: msg stays null and the method returns null. Any
                // other queue error reaches the caller.
                if (ex.MessageQueueErrorCode != MessageQueueErrorCode.IOTimeout)
                {
                    throw ex;
                }
            }

            if (msg != null)
            {
                return (CrmImMessageInfo)msg.Body;
            }

            return null;
        }

        public void Write(CrmImMessageInfo msg)
        {
            if (msg != null)
            {
                MessageQueue msgQueue = GetQueueInstance();
                msgQueue.Send(msg);
            }
        }
    }
}
