/*
 * Talks to a remote web API. ImportClient2BWB, ModifyClient and GetSupprotAccount fill a URL
 * template with credentials, POST through HttpUtil.HttpPost, and deserialize the JSON reply into
 * ErrResult or a subclass. The Formt methods build reply strings of the form
 * 'APIResult;code;payload', using 00 for success and 01 for failure. No state is shared beyond the
 * constant templates.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZalvoLio.OutSide.BangWoBa.Model;
using Newtonsoft.Json;
using ZalvoLio.Frame.Http;

namespace ZalvoLio.OutSide.BangWoBa
{
    public static class BangWoBa
    {
        private const string ImportClient2BWBurl = "https://www.bangwo8.com/api/apiImportUser.php?vendorID={0}&authcode={1}";

        /// <summary>
        /// Serializes the whole list as one JSON array with null properties omitted and POSTs it as
        /// the body; the reply text is read as an ErrResult.
        /// </summary>
        public static ErrResult ImportClient2BWB(string vendorID, string authcode, List<CRMPostClientData> data)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
            string valstr = JsonConvert.SerializeObject(data, settings);
            using (MemoryStream s = new MemoryStream())
            {
                byte[] datas = System.Text.Encoding.UTF8.GetBytes(valstr);
                s.Write(datas, 0, datas.Length);
                // Write leaves the position at the end of the bytes, so rewinding lets a reader
                // starting at the current position get the whole body.
                s.Seek(0, SeekOrigin.Begin);
                return JsonConvert.DeserializeObject<ErrResult>(HttpUtil.HttpPost( string.Format( ImportClient2BWBurl, vendorID, authcode), s));
            }
        }


        /// <summary>
        /// Two failure paths share the 01 format: isOk false passes ErrMsg through, so 'timeout'
        /// gives APIResult;01;timeout, and a null or empty dictionary gives a fixed not-found
        /// message. Otherwise the dictionary becomes a JSON object, keyed by its keys, after 00.
        /// </summary>
        public static string FormtQueryClientInfo(bool isOk, string ErrMsg, Dictionary<string, QueryClientResultItem> clientinfo = null) 
        {
            if (!isOk)
            {
                return string.Format(conErrQueryInfo, ErrMsg);
            }
            else
            {
                if ( clientinfo == null || clientinfo.Count == 0)
                {
                    return string.Format(conErrQueryInfo, "指定的客户数据不存在");
                }
                JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                string valstr = JsonConvert.SerializeObject(clientinfo, settings);
                return string.Format(conOkQueryClientInfo, valstr);
            }
        }

        public static string FormtModifyLinkanInfo(bool isOk, string ErrMsg, string linkmanid)
        {
            if (!isOk)
            {
                return string.Format(conErrQueryInfo, ErrMsg);
            }
            else
            {
                JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                // The settings drop a null linkmanid, so success then yields APIResult;00;{} with
                // no cid; '42' yields APIResult;00;{"cid":"42"}.
                string valstr = JsonConvert.SerializeObject(new { cid = linkmanid },settings);
                return string.Format(conOkModifyLinkmanInfo, valstr);
            }
        }

        private const string conErrQueryInfo = "APIResult;01;{0}";

        private const string conOkQueryClientInfo = "APIResult;00;{0}";
        private const string conOkModifyLinkmanInfo = "APIResult;00;{0}";

        private const string conModifyClient = "https://www.bangwo8.com/api/apiCRMUserSync.php?action={0}&authcode={1}";
        /// <summary>
        /// 修改用户
        /// </summary>
        public static ErrResult ModifyClient(string vendorID, string authcode, CRMModifyClient data, CRMModifyClientAction action)
        {
            using (MemoryStream s = new MemoryStream())
            {
                JsonSerializerSettings settings = new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore };
                string valstr = JsonConvert.SerializeObject(data, settings);
                byte[] datas =System.Text.Encoding.UTF8.GetBytes(valstr);
                s.Write(datas, 0, datas.Length);
                s.Seek(0, SeekOrigin.Begin);
                // The action's ToString text fills the action query value, beside the authcode.
                return JsonConvert.DeserializeObject<ErrResult>(HttpUtil.HttpPost(string.Format(conModifyClient, action.ToString(), authcode), s));
            }
        }

        private const string consupprotAccount = "https://www.bangwo8.com/api/apiGetSupprotNames.php?vendorID={0}&authcode={1}";

        /// <summary>
        /// Posts with a null stream rather than a JSON body and reads the reply into the
        /// account-name result type.
        /// </summary>
        public static CRMGetSupprotAccountResult GetSupprotAccount(string vendorID, string authcode) 
        {               
            using (MemoryStream s = null)
            {
                return JsonConvert.DeserializeObject<CRMGetSupprotAccountResult>(HttpUtil.HttpPost(string.Format(consupprotAccount, vendorID, authcode), s));
            }
        }
    }
}
