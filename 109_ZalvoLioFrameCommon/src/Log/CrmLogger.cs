using System;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace ZalvoLio.Frame.Log
{
    /// <summary>
    /// 框架日志（定时任务、服务、工具使用）。
    /// Hands the message to the Enterprise Library logger. Callers log from inside catch blocks, so
    /// a failure to write is dropped and never reaches them.
    /// </summary>
    public static class CrmLogger
    {
        public static void Write(object message)
        {
            try
            {
                Logger.Write(message);
            }
            catch (Exception)
            {
            }
        }
    }
}
