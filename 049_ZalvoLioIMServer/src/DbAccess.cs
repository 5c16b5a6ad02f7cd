/*
 * Runs the IM server's database work against SQL Server through stored procedures, plus one plain
 * SQL batch. Every method uses the same lazily created database object. Each builds a command,
 * binds its input and output parameters and executes it, and only then reads the output
 * parameters, because they hold values only after execution. Results come back as out arguments, a
 * DataTable, an open IDataReader that the caller must close, or a scalar converted to text.
 */
using System;
using System.Data;
using ZalvoLio.Frame.Db;
using ZalvoLio.IMProtocol;

namespace ZalvoLio.IMServer
{
    public class DbAccess
    {
        private Microsoft.Practices.EnterpriseLibrary.Data.Database _db;
        /// <summary>
        /// Created on the first access and reused by every later call on this instance; each new
        /// DbAccess builds its own.
        /// </summary>
        private Microsoft.Practices.EnterpriseLibrary.Data.Database db
        {
            get
            {
                if (_db == null)
                {
                    _db = DbFactory.CreateDatabaseInstance(ZalvoLio.Frame.Const.SupportDBType.MSSql, Utility.DbConnString);
                }
                return _db;
            }
        }

        /// <summary>
        /// Output sizes are declared before execution: 4 for the integers, 100 and 200 characters
        /// for the strings. A NULL integer output makes Convert.ToInt32 throw on DBNull, while a
        /// NULL string output becomes an empty string through DBNull.ToString.
        /// </summary>
        public void GetImServerConfig(out int pcPort,out int mobilePort, out string serverAddress ,out string crmInstallDir)
        {
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCrm_SelectIMConfig"))
            {
                db.AddOutParameter(command, "PcPort", DbType.Int32, 4);
                db.AddOutParameter(command, "MobilePort", DbType.Int32, 4);
                db.AddOutParameter(command, "ImSeverAddress", DbType.String, 100);
                db.AddOutParameter(command, "CrmInstallDir", DbType.String, 200);
                db.ExecuteNonQuery(command);
                pcPort = Convert.ToInt32(db.GetParameterValue(command, "PcPort"));
                mobilePort = Convert.ToInt32(db.GetParameterValue(command, "MobilePort"));
                crmInstallDir = db.GetParameterValue(command, "CrmInstallDir").ToString();
                serverAddress = db.GetParameterValue(command, "ImSeverAddress").ToString();
            }          
        }
        /// <summary>
        /// Writes back only the address and both ports; the install directory that
        /// GetImServerConfig reads is not part of this update.
        /// </summary>
        public void UpdateServerConfig(string server, int pcPort, int mobilePort)
        {
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCrm_UpdateIMConfig"))
            {
                db.AddInParameter(command, "PcPort", DbType.Int32, pcPort);
                db.AddInParameter(command, "MobilePort", DbType.Int32, mobilePort);
                db.AddInParameter(command, "ImSeverAddress", DbType.String, server);
                db.ExecuteNonQuery(command);
               
            }
        }
        /// <summary>
        /// Returns a live reader over the user rows. The caller owns it and must close it, as
        /// FillUser does in its finally block.
        /// </summary>
        public IDataReader SelectAllUsers()
        {
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCRM_SelectAllUsers"))
            {
                return db.ExecuteReader(command);
            }
        }
        /// <summary>
        /// The total output is read after ExecuteDataSet has consumed all results; only the first
        /// result table is returned.
        /// </summary>
        public DataTable SelectUserList(string userid, int pageIndex, int pageSize, out int total)
        {
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCRM_SelectUserListForIM"))
            {
                db.AddInParameter(command, "UserID", DbType.String, userid);
                db.AddInParameter(command, "pageIndex", DbType.Int32,pageIndex);
                db.AddInParameter(command, "pageSize", DbType.Int32, pageSize);
                db.AddOutParameter(command, "total", DbType.Int32, 4);
                DataTable ds = db.ExecuteDataSet(command).Tables[0];
                total= Convert.ToInt32(db.GetParameterValue(command, "total"));
                return ds;
            }
        }

        public DataTable SelectP2PMessages(string sender, string receiver, int pageIndex, int pageSize, out int total)
        {
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCRM_MsgList_ForCRMNET"))
            {
                // The receiver is bound as SelfTypeID and the sender as OtherTypeID. The other
                // inputs are fixed: read and unread Normal messages, no keyword or source filter,
                // descending sort order.
                db.AddInParameter(command, "SelfTypeID", DbType.String,receiver);
                db.AddInParameter(command, "OtherTypeID", DbType.String, sender);
                db.AddInParameter(command, "OnlyNoRead", DbType.Boolean, false);
                db.AddInParameter(command, "Keywords", DbType.String, string.Empty);
                db.AddInParameter(command, "Direction", DbType.String, string.Empty);
                db.AddInParameter(command, "Type", DbType.String, "Normal");
                db.AddInParameter(command, "sourceFilter", DbType.String, string.Empty);
                db.AddInParameter(command, "SourceType", DbType.String, string.Empty);
                db.AddInParameter(command, "SourceTypeID", DbType.String, string.Empty);
                db.AddInParameter(command, "DelayReceiveEnable", DbType.Boolean, false);
                db.AddInParameter(command, "IsServiceSend", DbType.Boolean, false);
                db.AddInParameter(command, "sortOrder", DbType.String,"Desc");
                db.AddInParameter(command, "pageIndex", DbType.Int32,pageIndex);
                db.AddInParameter(command, "pageSize", DbType.Int32, pageSize);
                db.AddOutParameter(command, "totalCount", DbType.Int32, 4);

                DataTable dt = db.ExecuteDataSet(command).Tables[0];
                total = Convert.ToInt32(db.GetParameterValue(command, "@totalCount"));
                return dt;
            }
        }
        /// <summary>
        /// Executes the online procedure for userid and returns its four outputs as integers; a
        /// NULL in any of them makes Convert.ToInt32 throw.
        /// </summary>
        public void UserOnline(string userid, out int haveNewMsg, out int haveImMsgRight,out int haveSMSRight, out int loginStyle)
        {
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCRM_UserIMOnLine"))
            {
                db.AddInParameter(command, "UserID", DbType.String, userid);
                db.AddOutParameter(command, "HaveNewMsg", DbType.Int32, 4);
                db.AddOutParameter(command, "HaveImMsgRight", DbType.Int32, 4);
                db.AddOutParameter(command, "HaveSmsRight", DbType.Int32, 4);
                db.AddOutParameter(command, "LoginStyle", DbType.Int32, 4);
               

                db.ExecuteNonQuery(command);
                haveNewMsg = Convert.ToInt32(db.GetParameterValue(command, "HaveNewMsg"));
                haveImMsgRight = Convert.ToInt32(db.GetParameterValue(command, "HaveImMsgRight"));
                haveSMSRight = Convert.ToInt32(db.GetParameterValue(command, "HaveSmsRight"));
                loginStyle = Convert.ToInt32(db.GetParameterValue(command, "LoginStyle"));
            }
           
        }
        public string InsertMessage(TextMessage msg)
        {

            // Sender and receiver details go into an XML envelope, with each attribute value
            // escaped so quotes and angle brackets cannot break the markup (a<b becomes a&lt;b).
            // SourceType is fixed to User, SourceTypeID is the receiver key, and BeginDate is
            // DateTime.Now formatted by the current culture.
            string s = string.Format("<Root><Msg SenderTypeID=\"{0}\" SenderName=\"{1}\" ReceiverTypeID=\"{2}\" SourceType=\"{3}\" SourceTypeID=\"{4}\" BeginDate=\"{5}\"></Msg></Root>"
                                        , System.Security.SecurityElement.Escape(msg.SendUser.UserKey), System.Security.SecurityElement.Escape(msg.SendUser.UserName), System.Security.SecurityElement.Escape(msg.ToUser.UserKey), "User", System.Security.SecurityElement.Escape(msg.ToUser.UserKey),DateTime.Now);
            using (System.Data.Common.DbCommand command = db.GetStoredProcCommand("spCRM_MsgInsert_ForCRMNET"))
            {
                // The message body travels as its own parameter, not inside the XML.
                db.AddInParameter(command, "Msg", DbType.String, msg.Content);
                db.AddInParameter(command, "MsgType", DbType.String, "Normal");
                db.AddInParameter(command, "XMLSTRING", DbType.String, s);
                db.AddInParameter(command, "subject", DbType.String, string.Empty);
                db.AddInParameter(command, "MessageSourceType", DbType.String,"User");
                // The first column of the first row the procedure returns becomes the result, as
                // text.
                return db.ExecuteScalar(command).ToString();
            }
        }
      
        public void UpdateMessageReadState(params int[] msgIDs) 
        {
            // The IDs are joined into an IN list, so {3, 7} yields IN (3,7) in both statements,
            // which run as one batch. Callers must pass at least one ID, since an empty array
            // produces IN (), which SQL Server rejects.
            string sql = string.Format(@"
                UPDATE CRM_Message SET IsRead = 1, ReallyRead = 1 WHERE SendMsgID IN ({0});
                DELETE  FROM CRM_MessageNoRead WHERE SendMsgID IN ({0});"
                ,string.Join<int>(",",msgIDs));
            using (System.Data.Common.DbCommand command = db.GetSqlStringCommand(sql))
            {
                db.ExecuteNonQuery(command);
            }
        }
    }
}
