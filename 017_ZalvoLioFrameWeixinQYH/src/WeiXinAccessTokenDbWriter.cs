/*
 * Stores access tokens and JS-API tickets in CRM_WeiXinAccessToken, one row per key and type. It
 * also exposes the corp credentials from CRM_WeiXinCompany, keyed the same way
 * WeiXinAccessTokenManager keys its cache. The two type constants are shared with
 * WeiXinAccessTokenDbReader, so both sides match on the same strings.
 */
using System.Collections.Generic;
using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using ZalvoLio.Frame.Log;

namespace ZalvoLio.Frame.WeixinQYH
{
    /// <summary>
    /// 微信访问令牌的数据库表写入类
    /// </summary>
    public class WeiXinAccessTokenDbWriter : IWeiXinAccessTokenWriter
    {
        public const String conAccessTokenType = "AccessToken";
        public const String conJsapiTicketType = "JsapiTicket";

        /// <summary>
        /// Reads a single row of CRM_WeiXinCompany, with no order given, so the dictionary holds
        /// exactly one entry: the MD5 key of CorpID plus CorpSecret, mapped to the pair itself.
        /// With an empty table, Rows[0] throws instead of returning an empty dictionary.
        /// </summary>
        public Dictionary<String, KeyValuePair<string, string>> CorpIDSecret
        {
            get
            {
                using (var cmd = m_Db.GetSqlStringCommand("select top 1 [CorpID],[CorpSecret] from [CRM_WeiXinCompany]"))
                {
                    var dt= m_Db.ExecuteDataSet(cmd).Tables[0];
                    var re = new Dictionary<String, KeyValuePair<string, string>>();
                    var CorpID = Convert.ToString(dt.Rows[0]["CorpID"]);
                    var CorpSecret = Convert.ToString(dt.Rows[0]["CorpSecret"]);
                    re.Add(WeiXinAccessTokenManager.GetAccessTokenKey(CorpID, CorpSecret), new KeyValuePair<string, string>(CorpID, CorpSecret));
                    return re;
                }
            }
        }

        private Database m_Db;

        public WeiXinAccessTokenDbWriter(Database db)
        {
            m_Db = db;
        }

        private void UpdateData(String Key,String Token,String AccessType)
        {
            // Upsert: updates the row for this key and type if it exists, otherwise inserts one,
            // so repeated writes keep a single row per pair.
            using (var cmd = m_Db.GetSqlStringCommand(@"
                if exists(select 1 from [CRM_WeiXinAccessToken] where [key]=@key and AccessType=@AccessType)"
                    + @"
                    update [CRM_WeiXinAccessToken] set Token=@Token where [key]=@key and AccessType=@AccessType
                else
                    insert [CRM_WeiXinAccessToken]([key],Token,AccessType) values(@key,@Token,@AccessType)
            "))
            {
                m_Db.AddInParameter(cmd, "@key", DbType.String, Key);
                m_Db.AddInParameter(cmd, "@Token", DbType.String, Token);
                m_Db.AddInParameter(cmd, "@AccessType", DbType.String, AccessType);
                m_Db.ExecuteNonQuery(cmd);
            }
        }

        public void AddUpdateWeiXinAccessToken(String Key, String WeiXinAccessToken)
        {
            UpdateData(Key, WeiXinAccessToken, conAccessTokenType);
        }

        public void AddUpdateJsapi_ticket(String Key,String jsapi_ticket)
        {
            UpdateData(Key, jsapi_ticket, conJsapiTicketType);
        }
    }
}
