using System;
using System.Threading;

namespace ZalvoLio.Frame.Scheduler
{
    /// <summary>
    /// 轮询定时器: calls its callback every interval (in milliseconds), the first call one interval
    /// after StartPolling.
    /// </summary>
    public class PollTimer
    {
        private readonly int _interval;
        private Timer _timer;
        private readonly object _lock = new object();

        public PollTimer(int interval)
        {
            if (interval <= 0) throw new ArgumentOutOfRangeException("interval");
            _interval = interval;
        }

        /// <summary>
        /// 轮询间隔(毫秒)
        /// </summary>
        public int Interval
        {
            get { return _interval; }
        }

        /// <summary>
        /// 开始轮询; a second call while polling is refused.
        /// </summary>
        public void StartPolling(TimerCallback callback)
        {
            if (callback == null) throw new ArgumentNullException("callback");
            lock (_lock)
            {
                if (_timer != null)
                {
                    throw new InvalidOperationException("The timer is already polling.");
                }
                _timer = new Timer(callback, null, _interval, _interval);
            }
        }

        /// <summary>
        /// 停止轮询; calls already running finish.
        /// </summary>
        public void StopPolling()
        {
            lock (_lock)
            {
                if (_timer == null)
                {
                    return;
                }
                _timer.Dispose();
                _timer = null;
            }
        }
    }
}
