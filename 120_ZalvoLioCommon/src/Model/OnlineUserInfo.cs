/*
 * Holds a serializable online-user record, built either empty or from a DataRow; any column
 * missing from the row leaves its property at the default value.
 */
using System;
using System.Data;
using System.Linq;

namespace ZalvoLio.Common.Model
{
    [Serializable()]
    public class OnlineUserInfo
    {
        public string UserTypeID { get; private set; }
        public DateTime? LatestConnectTime { get; set; }

        public DateTime? LoginTime { get; private set; }

        public string UserName { get; private set; }

        public string IP { get; private set; }

        public string Status { get; set; }

        public Guid UID { get; set; }

        public DateTime? LatestUserClickTime { get; set; }

        public OnlineUserInfo() { }

        public OnlineUserInfo(DataRow row)
        {
            // DBNull.ToString() yields an empty string, so a database null here becomes "" rather
            // than null; UserName, IP and Status behave the same way.
            if (row.Table.Columns.Contains("UserTypeID"))
                UserTypeID = row["UserTypeID"].ToString();
            if (row.Table.Columns.Contains("LatestConnectTime") && row["LatestConnectTime"] != DBNull.Value)
                this.LatestConnectTime = Convert.ToDateTime(row["LatestConnectTime"]);

            if (row.Table.Columns.Contains("LoginTime") && row["LoginTime"] != DBNull.Value)
                this.LoginTime = Convert.ToDateTime(row["LoginTime"]);

            if (row.Table.Columns.Contains("UserName"))
                this.UserName = row["UserName"].ToString();

            if (row.Table.Columns.Contains("IP"))
                this.IP = row["IP"].ToString();

            if (row.Table.Columns.Contains("Status"))
                this.Status = row["Status"].ToString();

            // The value is turned into text and parsed by the Guid constructor, which throws
            // FormatException on text that is not a GUID; without the column, UID stays
            // Guid.Empty.
            if (row.Table.Columns.Contains("UID") && row["UID"] != DBNull.Value)
                this.UID = new Guid(row["UID"].ToString());

            if (row.Table.Columns.Contains("LatestUserClickTime") && row["LatestUserClickTime"] != DBNull.Value)
                this.LatestUserClickTime = Convert.ToDateTime(row["LatestUserClickTime"]);
        }
    }
}
