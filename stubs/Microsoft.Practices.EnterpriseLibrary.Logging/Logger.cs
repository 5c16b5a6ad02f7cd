// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging.Logger),
// which no registry serves; written from the project's callers: only the members they call.
using System;
using System.Diagnostics;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>
    /// Appends log entries to logs/yyyy-MM-dd.log under the application's base directory.
    /// A failure to write never reaches the caller (callers log from inside catch blocks); it goes
    /// to Trace instead.
    /// </summary>
    public static class Logger
    {
        private const string DefaultCategory = "General";
        private static readonly object Sync = new object();

        public static void Write(object message)
        {
            Write(message, DefaultCategory);
        }

        public static void Write(object message, string category)
        {
            Write(message, category, -1);
        }

        public static void Write(object message, string category, int priority)
        {
            Write(message, category, priority, 1);
        }

        public static void Write(object message, string category, int priority, int eventId)
        {
            var entry = new LogEntry
            {
                Message = message?.ToString() ?? string.Empty,
                Priority = priority,
                EventId = eventId
            };
            entry.Categories.Add(category);
            Write(entry);
        }

        public static void Write(LogEntry log)
        {
            if (log == null) throw new ArgumentNullException(nameof(log));
            string text = log + Environment.NewLine;
            try
            {
                string directory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                string path = Path.Combine(directory, log.TimeStamp.ToString("yyyy-MM-dd") + ".log");
                lock (Sync)
                {
                    Directory.CreateDirectory(directory);
                    File.AppendAllText(path, text);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Trace.TraceError("Could not write the log file ({0}); the entry was: {1}", ex.Message, text);
            }
        }
    }
}
