using System;
using System.Threading;

namespace ZalvoLio.Frame.Scheduler
{
    /// <summary>
    /// 按固定间隔（毫秒）回调的定时器，第一次回调在一个间隔之后
    /// </summary>
    public class PollTimer
    {
        private readonly int m_interval;
        private Timer m_timer;
        private readonly object m_lock = new object();

        public PollTimer(int intervalMs)
        {
            if (intervalMs <= 0)
                throw new ArgumentOutOfRangeException("intervalMs");
            m_interval = intervalMs;
        }

        /// <summary>
        /// 开始定时回调；已开始时先停掉原来的
        /// </summary>
        public void StartPolling(TimerCallback callback)
        {
            if (callback == null)
                throw new ArgumentNullException("callback");
            lock (m_lock)
            {
                if (m_timer != null)
                    m_timer.Dispose();
                m_timer = new Timer(callback, null, m_interval, m_interval);
            }
        }

        /// <summary>
        /// 停止定时回调
        /// </summary>
        public void StopPolling()
        {
            lock (m_lock)
            {
                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
            }
        }
    }
}
