/*
 * Groups two DataTables and a nullable count so they travel together.
 */
using System.Data;

namespace ZalvoLio.Model
{
    public class QueryRusultInfo
    {
        public DataTable tbData { get; set; }
        public DataTable tbRow { get; set; }
        public int? tbRowCount { get; set; }

    }
}
