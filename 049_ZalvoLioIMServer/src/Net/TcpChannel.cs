/*
 * Wraps one accepted socket. Receiving posts one asynchronous read at a time into a fixed 8 KB
 * buffer and hands each chunk to Package.Import, which runs the message handlers. Only then is the
 * next read posted, so a channel's messages are handled one after another in arrival order. Send
 * encodes through the same package and writes the whole frame under a lock, so frames from
 * different threads do not interleave. Socket and stream failures go through Fail, which raises
 * ChannelError and then Dispose; Dispose runs once, closes the socket and raises Disposed.
 * SetPackage must come before BeginReceive or Send.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Threading;
using ZalvoLio.Frame.Net.Protocol;

namespace ZalvoLio.Frame.Net
{
    /// <summary>
    /// TcpServer 接受的一个连接。接收是异步的：每收到一段数据交给包解帧，
    /// 解出的消息在接收线程上依次交给 Package.ReceiveMessage，处理完再收下一段。
    /// 发送是同步的，多个线程可同时调用 Send。
    /// </summary>
    public class TcpChannel : IChannel, IDisposable
    {
        private readonly Socket mSocket;
        private readonly bool mLittleEndian;
        private readonly object mSendLock = new object();
        /// <summary>
        /// Every read reuses this buffer; that works because the next read is posted only after
        /// Import has finished with the previous chunk.
        /// </summary>
        private readonly byte[] mReceiveBuffer = new byte[8192];
        /// <summary>
        /// Both flags go from 0 to 1 through Interlocked.Exchange and are never reset, so only the
        /// first caller of Dispose or of BeginReceive gets through.
        /// </summary>
        private int mDisposed;
        private int mReceiving;

        /// <summary>
        /// 通道状态；关闭后说明关闭的原因。
        /// </summary>
        public string channelstatus = "已连接";

        internal TcpChannel(Socket socket, bool littleEndian)
        {
            mSocket = socket;
            mLittleEndian = littleEndian;
            // The address is read once here, so ToString and error text still have it after the
            // socket is closed.
            EndPoint = socket.RemoteEndPoint;
        }

        public EndPoint EndPoint { get; private set; }

        public SizePackage Package { get; private set; }

        public event EventChannelError ChannelError;

        /// <summary>
        /// 通道关闭后触发一次（TcpServer 据此移除通道并转发 ChannelDisposed）。
        /// </summary>
        internal event EventHandler Disposed;

        public bool IsDisposed
        {
            get { return mDisposed != 0; }
        }

        public void SetPackage<T>() where T : SizePackage, new()
        {
            // Calling SetPackage again replaces the package and drops any partial frame the old
            // one held. Per-message errors are routed to OnError, so they raise ChannelError
            // without closing the channel.
            T package = new T();
            package.Channel = this;
            package.LittleEndian = mLittleEndian;
            package.MessageError = OnError;
            Package = package;
        }

        public void BeginReceive()
        {
            if (Package == null)
            {
                throw new InvalidOperationException("接收之前必须先 SetPackage。");
            }
            if (Interlocked.Exchange(ref mReceiving, 1) == 1)
            {
                return;
            }
            Receive();
        }

        private void Receive()
        {
            if (IsDisposed)
            {
                return;
            }
            try
            {
                // A read that fails to start, for example on a socket already closed, goes through
                // Fail, which does nothing once the channel is disposed.
                mSocket.BeginReceive(mReceiveBuffer, 0, mReceiveBuffer.Length, SocketFlags.None, OnReceive, null);
            }
            catch (Exception e)
            {
                Fail(e);
            }
        }

        private void OnReceive(IAsyncResult ar)
        {
            int count;
            try
            {
                count = mSocket.EndReceive(ar);
            }
            catch (Exception e)
            {
                Fail(e);
                return;
            }
            // Zero bytes means the peer closed the connection in an orderly way; the channel
            // closes without raising ChannelError.
            if (count == 0)
            {
                channelstatus = "对方关闭了连接";
                Dispose();
                return;
            }
            try
            {
                // Message handlers run inside this call, so a slow handler delays only this
                // channel's next read.
                Package.Import(mReceiveBuffer, 0, count);
            }
            catch (Exception e)
            {
                Fail(e);
                return;
            }
            Receive();
        }

        public void Send(object message)
        {
            if (Package == null)
            {
                throw new InvalidOperationException("发送之前必须先 SetPackage。");
            }
            // Encoding happens outside the lock, so a message that cannot be encoded throws
            // without touching the socket.
            byte[] data = Package.GetMessageData(message);
            SocketException error = null;
            lock (mSendLock)
            {
                if (IsDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name, string.Format("通道 {0} 已关闭（{1}）。", EndPoint, channelstatus));
                }
                try
                {
                    int sent = 0;
                    while (sent < data.Length)
                    {
                        // Socket.Send may write fewer bytes than asked, so the loop continues
                        // until the whole frame is written before the lock is released.
                        sent += mSocket.Send(data, sent, data.Length - sent, SocketFlags.None);
                    }
                }
                catch (SocketException e)
                {
                    error = e;
                }
            }
            if (error != null)
            {
                // 在锁外关闭：关闭时的 ChannelDisposed 处理可能再向别的通道发送。
                channelstatus = "发送出错：" + error.Message;
                Dispose();
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        private void OnError(Exception e)
        {
            EventChannelError handler = ChannelError;
            if (handler != null)
            {
                handler(this, new ChannelErrorEventArgs(this, e));
            }
        }

        /// <summary>
        /// 套接字或数据流出错：通知 ChannelError，然后关闭通道。
        /// 通道已被关闭（如服务停止）时不再通知。
        /// </summary>
        private void Fail(Exception e)
        {
            if (IsDisposed)
            {
                return;
            }
            // Other exceptions, such as the bad-length InvalidDataException from Import, are
            // labelled as data errors.
            channelstatus = (e is SocketException || e is ObjectDisposedException ? "连接出错：" : "数据出错：") + e.Message;
            try
            {
                OnError(e);
            }
            finally
            {
                // The finally closes the channel even if a ChannelError handler throws.
                Dispose();
            }
        }

        public void Dispose()
        {
            if (Interlocked.Exchange(ref mDisposed, 1) == 1)
            {
                return;
            }
            try
            {
                // Shutdown throws on a socket that is already disconnected; ignoring that lets
                // Close and the Disposed event still happen.
                mSocket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            mSocket.Close();
            EventHandler handler = Disposed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}", EndPoint);
        }
    }
}
