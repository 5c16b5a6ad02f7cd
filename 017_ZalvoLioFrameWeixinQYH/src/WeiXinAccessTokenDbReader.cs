/*
 * Reads a stored access token or JS-API ticket from CRM_WeiXinAccessToken. Rows are found by key
 * and by the type strings that WeiXinAccessTokenDbWriter writes.
 */
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using ZalvoLio.Frame.Log;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 微信访问令牌从数据库里读
    /// </summary>
    public class WeiXinAccessTokenDbReader:IWeiXinAccessTokenReader
    {
        Database m_Db;
        
        public WeiXinAccessTokenDbReader(Database db)
        {
            m_Db = db;
        }

        private String GetToken(String Key, String AccessType)
        {
            using (var cmd = m_Db.GetSqlStringCommand("select Token from [CRM_WeiXinAccessToken] where [key]=@key and AccessType=@AccessType"))
            {
                m_Db.AddInParameter(cmd, "@key", DbType.String, Key);
                m_Db.AddInParameter(cmd, "@AccessType", DbType.String, AccessType);
                // Convert.ToString turns both a missing row (null) and a NULL column (DBNull) into
                // an empty string, so callers get empty rather than null when nothing is stored.
                return Convert.ToString(m_Db.ExecuteScalar(cmd));
            }
        }

        public string GetWeiXinAccessToken(string Key)
        {
            return GetToken(Key, WeiXinAccessTokenDbWriter.conAccessTokenType);
        }

        public string GetJsapiTicket(string Key)
        {
            return GetToken(Key, WeiXinAccessTokenDbWriter.conJsapiTicketType);
        }
    }
}
