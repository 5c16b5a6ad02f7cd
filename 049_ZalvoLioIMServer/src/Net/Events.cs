using System;

namespace ZalvoLio.Frame.Net
{
    public delegate void EventChannelConnected(object sender, ChannelEventArgs e);

    public delegate void EventChannelDisposed(object sender, ChannelDisposedEventArgs e);

    public delegate void EventChannelError(object sender, ChannelErrorEventArgs e);

    /// <summary>
    /// 包解出一条消息时调用。
    /// </summary>
    public delegate void EventPacketRecievMessage(PacketRecieveMessagerArgs e);

    public class ChannelEventArgs : EventArgs
    {
        public ChannelEventArgs(IChannel channel)
        {
            Channel = channel;
        }

        public IChannel Channel { get; private set; }
    }

    public class ChannelDisposedEventArgs : ChannelEventArgs
    {
        public ChannelDisposedEventArgs(IChannel channel)
            : base(channel)
        {
        }
    }

    public class ChannelErrorEventArgs : ChannelEventArgs
    {
        public ChannelErrorEventArgs(IChannel channel, Exception exception)
            : base(channel)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public class PacketRecieveMessagerArgs : EventArgs
    {
        public PacketRecieveMessagerArgs(IChannel channel, object message)
        {
            Channel = channel;
            Message = message;
        }

        public IChannel Channel { get; private set; }

        /// <summary>
        /// 已经过包的 ReadCast 的消息。
        /// </summary>
        public object Message { get; private set; }
    }

    /// <summary>
    /// 服务端监听（接受连接）出错。
    /// </summary>
    public class TcpServerErrorArgs : EventArgs
    {
        public TcpServerErrorArgs(TcpServer server, Exception error)
        {
            Server = server;
            Error = error;
        }

        public TcpServer Server { get; private set; }

        public Exception Error { get; private set; }

        /// <summary>
        /// 写日志用：端口和异常全文。
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} TcpServer({1}) Err: {2}", TcpUtils.Name, Server.Port, Error);
        }
    }
}
