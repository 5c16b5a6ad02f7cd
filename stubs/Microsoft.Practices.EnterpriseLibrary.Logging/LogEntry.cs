// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry),
// which no registry serves; written from the project's callers: only what Logger writes.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>One message to log, with its categories, priority and event id.</summary>
    public class LogEntry
    {
        public LogEntry()
        {
            Message = string.Empty;
            Categories = new List<string>();
            Priority = -1;
            EventId = 1;
            TimeStamp = DateTime.Now;
        }

        public string Message { get; set; }

        public ICollection<string> Categories { get; set; }

        public int Priority { get; set; }

        public int EventId { get; set; }

        public DateTime TimeStamp { get; set; }

        public override string ToString()
        {
            return string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] priority {2}, event {3}: {4}",
                TimeStamp, string.Join(", ", Categories ?? new string[0]), Priority, EventId, Message);
        }
    }
}
