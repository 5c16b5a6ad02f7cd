using System.Configuration;

using Microsoft.Practices.EnterpriseLibrary.Logging;//  EntLib 企业库
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Util
{
    /// <summary>
    /// 日志记录器
    /// </summary>
    public sealed class CrmLogger
    {
        /// <summary>
        /// Read once when the type is first used, so a config change takes effect only after a
        /// restart.
        /// </summary>
        private static readonly bool _Enable;

        static CrmLogger()
        {
            bool enabled;
            // Logging is on unless LoggerEnabled parses as false. A missing or unparseable value
            // such as "no" leaves logging enabled.
            _Enable = !bool.TryParse(ConfigurationManager.AppSettings["LoggerEnabled"], out enabled) || enabled;
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void Write(object message)
        {
            // Any exception from the logging library is swallowed, so a logging failure never
            // reaches the caller. The same applies to every Write overload.
            try
            {
                if (_Enable)
                    Logger.Write(message);
            }
            catch { }
        }

        /// <summary>
        /// Writes the specified log.
        /// </summary>
        /// <param name="log">The log.</param>
        public void Write(LogEntry log)
        {
            try
            {
                if(_Enable)
                    Logger.Write(log);
            }
            catch { }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category.</param>
        public void Write(object message, string category)
        {
            try
            {
                if(_Enable)
                    Logger.Write(message, category);
            }
            catch { }
        }

        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category.</param>
        /// <param name="priority">The priority.</param>
        public void Write(object message, string category, int priority)
        {
            try
            {
                if (_Enable) 
                    Logger.Write(message, category, priority);
            }
            catch { }
        }
        /// <summary>
        /// Writes the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="category">The category.</param>
        /// <param name="priority">The priority.</param>
        /// <param name="eventId">The event id.</param>
        public void Write(object message, string category, int priority, int eventId)
        {
            try
            {
                if(_Enable)
                    Logger.Write(message, category, priority, eventId);
            }
            catch { }
        }
    }
}
