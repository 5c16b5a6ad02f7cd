using System.Net;
using ZalvoLio.Frame.Net.Protocol;

namespace ZalvoLio.Frame.Net
{
    /// <summary>
    /// 一个连接（通道）。发送的对象经通道的包（Package）编码成帧写入套接字；
    /// 收到的帧由包解码后交给包的 ReceiveMessage。
    /// </summary>
    public interface IChannel
    {
        /// <summary>
        /// 对端地址。
        /// </summary>
        EndPoint EndPoint { get; }

        /// <summary>
        /// 通道的包；SetPackage 之前为 null。
        /// </summary>
        SizePackage Package { get; }

        /// <summary>
        /// 收发或处理消息出错时触发。
        /// </summary>
        event EventChannelError ChannelError;

        /// <summary>
        /// 为通道建一个 T 类型的包；必须在 BeginReceive 和 Send 之前调用。
        /// </summary>
        void SetPackage<T>() where T : SizePackage, new();

        /// <summary>
        /// 开始接收数据，直到通道关闭。
        /// </summary>
        void BeginReceive();

        /// <summary>
        /// 编码并发送一条消息；通道已关闭或发送失败时抛出异常。
        /// </summary>
        void Send(object message);
    }
}
