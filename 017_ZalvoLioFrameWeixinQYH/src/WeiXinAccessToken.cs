/*
 * Two contracts split token storage: the reader returns an access token or jsapi ticket for a key,
 * and the writer adds or replaces them by key and exposes a key-to-string-pair dictionary named
 * CorpIDSecret.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using ZalvoLio.Frame.Http;
using ZalvoLio.Frame.WeixinQYH.Model;
using System.Security.Cryptography;
using Tencent;

namespace ZalvoLio.Frame.WeixinQYH
{
    public interface IWeiXinAccessTokenReader
    {
        string GetWeiXinAccessToken(string Key);
        string GetJsapiTicket(string Key);
    }
    public interface IWeiXinAccessTokenWriter
    {
        Dictionary<string, KeyValuePair<string, string>> CorpIDSecret { get; }
        void AddUpdateWeiXinAccessToken(string Key, string WeiXinAccessToken);
        void AddUpdateJsapi_ticket(string Key, string jsapi_ticket);
    }
}
