/*
 * Copies mail account and message settings out of ADO.NET data rows into two plain value structs,
 * one for POP3 receiving and one for SMTP sending. Each constructor reads fixed column names, so
 * whatever fills the row must supply them, because a missing column makes the DataRow indexer
 * throw. The send constructor accepts DBNull in several columns and also works when the
 * CoObjectMailAddress and AttachFiles columns are absent.
 */
using System;
using System.Data;

namespace ZalvoLio.Frame.Service
{
    public struct MailReceiveParameter
    {
        public string Pop3Server, EmailAddress, UserName, Pswd;
        public int Port, MailAccountID;
        public bool EnabledSL;
        public string EmployeeTypeId;
        public bool DelFromServer;
        public string AttachPath;
        /// <summary>
        /// No column here is checked for DBNull, and Convert.ToInt32 and Convert.ToBoolean throw
        /// InvalidCastException on DBNull, so Port, EnabledPOP3SL, AccountID and IsDelUploadFile
        /// must hold values, while DBNull in string columns becomes empty text.
        /// </summary>
        public MailReceiveParameter(DataRow row)
        {
            Pop3Server = row["Pop3Server"].ToString();
            Port = Convert.ToInt32(row["Port"]);
            EnabledSL = Convert.ToBoolean(row["EnabledPOP3SL"]);
            EmailAddress = row["EmailAddress"].ToString();
            UserName = row["UserName"].ToString();
            Pswd = row["Pswd"].ToString();
            MailAccountID = Convert.ToInt32(row["AccountID"]);
            EmployeeTypeId = row["EmployeeTypeID"].ToString();
            DelFromServer = Convert.ToBoolean(row["IsDelUploadFile"]);
            AttachPath = row["AttachPath"].ToString();
        }
    }

    public struct MailSendParameter
    {
        public string EmployeeName, SMTPServer, UserName,
            EmailAddress, Pswd, ToAddress, CcListAddress,
            BcListAddress, CoObjectMailAddress;
        public bool EnabledSL, Authenticate;
        public string AuthUuserName, AuthPwd;
        public int EmailID, Port;
        public string Subject, Content;
        public string WebAppDir, WebVirDir;
        public String[] AttachFiles;
        public bool IsCoMail;
        public bool IsHelo;
        public MailSendParameter(DataRow row, bool iscomail)
        {
            SMTPServer = row["SMTPServer"].ToString();
            Port = Convert.ToInt32(row["Port"]);
            EmailAddress = row["EmailAddress"].ToString();
            UserName = row["UserName"].ToString();
            Pswd = row["Pswd"].ToString();
            // A DBNull flag short-circuits to false before reaching Convert.ToBoolean.
            EnabledSL = row["EnabledSMPTSL"] != DBNull.Value && Convert.ToBoolean(row["EnabledSMPTSL"]);
            Authenticate = row["Authenticate"] != DBNull.Value && Convert.ToBoolean(row["Authenticate"]);
            AuthUuserName = (row["AuthUuserName"] == DBNull.Value) ? String.Empty : row["AuthUuserName"].ToString();
            AuthPwd = (row["AuthPwd"] == DBNull.Value) ? String.Empty : row["AuthPwd"].ToString();
            ToAddress = row["ToAddress"].ToString();
            CcListAddress = row["CcListAddress"].ToString();
            BcListAddress = row["BcListAddress"].ToString();
            // Checking Contains first lets rows from tables without this column be used, and the
            // && stops before the indexer would throw.
            CoObjectMailAddress =
                (row.Table.Columns.Contains("CoObjectMailAddress") && row["CoObjectMailAddress"] != DBNull.Value) ?
                row["CoObjectMailAddress"].ToString() : String.Empty;
            EmployeeName = row["EmployeeName"].ToString();
            EmailID = Convert.ToInt32(row["EmailID"]);
            Subject = row["Subject"].ToString();
            Content = row["Content"].ToString();
            WebAppDir = row["AppDir"].ToString();
            WebVirDir = row["virDir"].ToString();
            IsCoMail = iscomail;
            if (row.Table.Columns.Contains("AttachFiles") && row["AttachFiles"] != DBNull.Value)
            {
                // Splits the list on CRLF and drops blank entries, so a.txt, CRLF, CRLF, b.pdf
                // gives two paths.
                AttachFiles = row["AttachFiles"].ToString().Split(new String[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                // An empty array rather than null, so callers can enumerate AttachFiles without a
                // null check.
                AttachFiles = new String[0];
            }
            IsHelo = Convert.ToBoolean(row["isHelo"]);
        }
    }
}
