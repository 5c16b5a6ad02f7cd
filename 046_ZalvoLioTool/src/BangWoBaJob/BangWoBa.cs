/*
 * Fetches service records from a remote HTTP API for one vendor and time window. The request is
 * built as JSON, written to a memory stream and posted with the auth code in the query string. The
 * JSON reply is read into a result holding an error code, a message and a list of records. The
 * classes are plain data types whose property names match the JSON keys.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using ZalvoLio.Frame.Http;

namespace ZalvoLio.Tool.BangWoBaJob
{
    /// <summary>
    /// Error fields shared by API replies, so a derived result reads them from the same top-level
    /// JSON object as its data.
    /// </summary>
    public class ErrResult
    {
        public int errcode { get; set; }
        public string errmsg { get; set; }
    }

    public class CRMGetServiceDataParam
    {
        public string vendorID { get; set; }
        public string starttime { get; set; }
        public string endtime { get; set; }
    }

    /// <summary>
    /// Nullable properties stay null when the JSON omits them, while paystat, paymentmethod and
    /// isfinish fall back to 0.
    /// </summary>
    public class CRMGetServiceDataResultItem
    {
        public string id { get; set; }
        public string btime { get; set; }
        public string etime { get; set; }
        public string cardid { get; set; }
        public string cardname { get; set; }
        public int? stat { get; set; }
        public string companyid { get; set; }
        public string contactor { get; set; }
        public string contactmethod { get; set; }
        public string servicername { get; set; }
        public string note { get; set; }
        // 问题解决方案
        public string problemsolution { get; set; }
        // 用户终端标识码
        public string uniquenumber { get; set; }
        // 付款状态0:未支付 1:已支付
        public int paystat { get; set; }
        // 评价分数
        public string commentscore { get; set; }
        // 评价内容
        public string comment { get; set; }
        // 付费方式0：未知 1：现金 2：微信支付 3：支付宝支付
        public int paymentmethod { get; set; }
        // 账户余额
        public decimal? acctbalance { get; set; }
        // 付款时间
        public string paydatetime { get; set; }
        // 问题描述
        public string problem { get; set; }
        // 问题类型L2
        public string ptchild { get; set; }
        // 问题类型L3
        public string ptthird { get; set; }
        // 是否已经完成该服务
        public int isfinish { get; set; }
        // 计算机名称
        public string computername { get; set; }
        // 聊天记录
        public int? chatrecord { get; set; }
        // 远程遥控
        public int? remote { get; set; }
        // 传输文件
        public int? transferfile { get; set; }
        // 附件数量
        public int? filecount { get; set; }
        // CRM接收的服务类型
        public string CrmTypeID { get; set; }
    }

    public class CRMGetServiceDataResult : ErrResult
    {
        /// <summary>
        /// This stays null when the reply has no remoteinfo key.
        /// </summary>
        public List<CRMGetServiceDataResultItem> remoteinfo { get; set; }
    }

    public static class BangWoBa
    {
        /// <summary>
        /// The {0} placeholder is filled with the auth code by string.Format.
        /// </summary>
        private const string conGetServiceData = "https://www.bangwo8.com/api/apiGetAllCustServers.php?authcode={0}";

        public static CRMGetServiceDataResult GerServiceData(string vendorID, string authcode, DateTime startdate, DateTime enddate)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // With this setting, a null vendorID is left out of the request body instead of being
            // sent as null.
            settings.NullValueHandling = NullValueHandling.Ignore;

            // Times use a 24-hour clock and carry no time-zone offset, so the DateTime values are
            // sent exactly as given.
            string reqJson = JsonConvert.SerializeObject(new { vendorID = vendorID, starttime = startdate.ToString("yyyy-MM-dd HH:mm:ss"), endtime = enddate.ToString("yyyy-MM-dd HH:mm:ss") }, settings);

            using (MemoryStream stream = new MemoryStream())
            {
                byte[] buf = Encoding.UTF8.GetBytes(reqJson);
                stream.Write(buf, 0, buf.Length);
                // Rewinding the stream lets a reader that starts at the current position see the
                // whole body instead of an empty one.
                stream.Seek(0, SeekOrigin.Begin);

                string resJson = HttpUtil.HttpPost(string.Format(conGetServiceData, authcode), stream, null);
                CRMGetServiceDataResult res = JsonConvert.DeserializeObject<CRMGetServiceDataResult>(resJson);

                return res;
            }
        }
    }
}
