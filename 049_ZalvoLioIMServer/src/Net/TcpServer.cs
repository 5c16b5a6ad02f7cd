/*
 * Listens for IPv4 connections on every local address and turns each accepted socket into a
 * TcpChannel. Each channel stays in mChannels until it raises Disposed. Accepting is a chain of
 * callbacks in which each OnAccept posts the next accept before setting up its own channel. mLock
 * guards mListener, mDisposed and the channel list. IsClosed compares the listener carried in a
 * callback with the current one, so callbacks from a closed listener end the chain. Errors from
 * accepting, channel setup and event handlers are raised through Error instead of escaping on pool
 * threads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace ZalvoLio.Frame.Net
{
    /// <summary>
    /// 在一个端口上监听 TCP 连接，每个连接成为一个 TcpChannel。
    /// </summary>
    public class TcpServer : IDisposable
    {
        private readonly object mLock = new object();
        private readonly List<TcpChannel> mChannels = new List<TcpChannel>();
        private Socket mListener;
        /// <summary>
        /// Once set it stays set, and Open then throws, so a disposed server cannot listen again.
        /// </summary>
        private bool mDisposed;

        /// <summary>
        /// 本服务接受的通道所用的字节序（包长度、字符串长度）。
        /// </summary>
        public bool LittleEndian { get; set; }

        /// <summary>
        /// 正在监听的端口；未打开时为 0。
        /// </summary>
        public int Port { get; private set; }

        public event EventChannelConnected ChannelConnected;

        public event EventChannelDisposed ChannelDisposed;

        public event EventHandler<TcpServerErrorArgs> Error;

        /// <summary>
        /// 在本机所有地址的 port 端口上开始监听；端口被占用时抛出 SocketException。
        /// </summary>
        public void Open(int port)
        {
            lock (mLock)
            {
                if (mDisposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                if (mListener != null)
                {
                    throw new InvalidOperationException(string.Format("已在端口 {0} 上监听。", Port));
                }
                Socket listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                try
                {
                    // 非 Windows 上允许重启服务时立即重新占用刚关闭的端口（Windows 上此选项含义不同，不设）。
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                    {
                        listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    }
                    listener.Bind(new IPEndPoint(IPAddress.Any, port));
                    // Asks the system to queue up to 100 connections that have not yet been
                    // accepted.
                    listener.Listen(100);
                }
                catch
                {
                    // Closing here frees the socket, and mListener stays null, so Open can be
                    // tried again.
                    listener.Close();
                    throw;
                }
                mListener = listener;
                // Reads the bound port back, so Open(0) reports the port the system chose.
                Port = ((IPEndPoint)listener.LocalEndPoint).Port;
            }
            Accept();
        }

        private void Accept()
        {
            Socket listener = mListener;
            try
            {
                // The listener is passed as state so the callback can tell whether it still
                // belongs to the current listener.
                listener.BeginAccept(OnAccept, listener);
            }
            catch (Exception e)
            {
                OnError(e);
            }
        }

        private void OnAccept(IAsyncResult ar)
        {
            Socket listener = (Socket)ar.AsyncState;
            Socket socket;
            try
            {
                socket = listener.EndAccept(ar);
            }
            catch (Exception e)
            {
                // Errors after the listener is closed or replaced are dropped; other failures are
                // reported and accepting continues.
                if (!IsClosed(listener))
                {
                    OnError(e);
                    Accept();
                }
                return;
            }
            // A connection that completes after Dispose is closed at once instead of becoming a
            // channel.
            if (IsClosed(listener))
            {
                socket.Close();
                return;
            }
            // Posting the next accept first means a slow ChannelConnected handler does not hold up
            // new connections.
            Accept();
            AddChannel(socket);
        }

        private bool IsClosed(Socket listener)
        {
            lock (mLock)
            {
                return mDisposed || mListener != listener;
            }
        }

        private void AddChannel(Socket socket)
        {
            TcpChannel channel;
            try
            {
                // Disables Nagle's algorithm so small frames are sent without waiting to be
                // combined.
                socket.NoDelay = true;
                channel = new TcpChannel(socket, LittleEndian);
            }
            catch (Exception e)
            {
                socket.Close();
                OnError(e);
                return;
            }
            // Subscribing before the channel is listed and announced means a channel closed inside
            // the ChannelConnected handler is still removed and reported.
            channel.Disposed += OnChannelDisposed;
            lock (mLock)
            {
                mChannels.Add(channel);
            }
            try
            {
                EventChannelConnected handler = ChannelConnected;
                if (handler != null)
                {
                    handler(this, new ChannelEventArgs(channel));
                }
            }
            catch (Exception e)
            {
                // A throwing handler gets its channel closed; the channel's Disposed event then
                // removes it and raises ChannelDisposed.
                OnError(e);
                channel.channelstatus = "连接处理出错：" + e.Message;
                channel.Dispose();
            }
        }

        private void OnChannelDisposed(object sender, EventArgs e)
        {
            TcpChannel channel = (TcpChannel)sender;
            lock (mLock)
            {
                mChannels.Remove(channel);
            }
            EventChannelDisposed handler = ChannelDisposed;
            if (handler != null)
            {
                try
                {
                    handler(this, new ChannelDisposedEventArgs(channel));
                }
                catch (Exception ex)
                {
                    OnError(ex);
                }
            }
        }

        /// <summary>
        /// With no Error subscriber, the exception is dropped.
        /// </summary>
        private void OnError(Exception e)
        {
            EventHandler<TcpServerErrorArgs> handler = Error;
            if (handler != null)
            {
                handler(this, new TcpServerErrorArgs(this, e));
            }
        }

        /// <summary>
        /// 停止监听并关闭所有通道（每个通道触发 ChannelDisposed）。
        /// </summary>
        public void Dispose()
        {
            Socket listener;
            TcpChannel[] channels;
            lock (mLock)
            {
                if (mDisposed)
                {
                    return;
                }
                // The listener and channel list are taken under the lock but closed outside it, so
                // ChannelDisposed handlers, run from each channel's Dispose, are not called while
                // mLock is held.
                mDisposed = true;
                listener = mListener;
                mListener = null;
                channels = mChannels.ToArray();
            }
            if (listener != null)
            {
                listener.Close();
            }
            foreach (TcpChannel channel in channels)
            {
                channel.channelstatus = "服务已关闭";
                channel.Dispose();
            }
        }
    }
}
