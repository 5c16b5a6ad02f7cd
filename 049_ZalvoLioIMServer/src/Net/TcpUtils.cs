/*
 * Keeps a process-wide name and, in Setup, raises the thread pool's minimum worker and IO thread
 * counts without ever lowering them.
 */
using System;
using System.Threading;

namespace ZalvoLio.Frame.Net
{
    public static class TcpUtils
    {
        /// <summary>
        /// Setup 给的名字，出现在网络层的日志文字中。
        /// </summary>
        public static string Name { get; private set; } = "ZalvoLio.Frame.Net";

        /// <summary>
        /// 初始化网络层：记下名字，并保证线程池至少有每核两个工作线程和 IO 线程，
        /// 这样在接收线程上做数据库调用的消息处理不会拖住其它连接的收发。
        /// </summary>
        public static void Setup(string name)
        {
            if (!string.IsNullOrWhiteSpace(name))
            {
                Name = name;
            }
            int worker, io;
            ThreadPool.GetMinThreads(out worker, out io);
            // On 4 processors the floor is 8; a current minimum above that is kept.
            int min = Environment.ProcessorCount * 2;
            ThreadPool.SetMinThreads(Math.Max(worker, min), Math.Max(io, min));
        }
    }
}
