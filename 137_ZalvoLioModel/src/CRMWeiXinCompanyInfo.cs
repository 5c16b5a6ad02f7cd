/*
 * Carries a company's WeChat or WeCom settings, loaded from one DataRow through ISqlDbFieldReader.
 * The IDs and secrets are normalised to trimmed text, and a blank IM token or AES key falls back
 * to a value produced by WeiXinUtil.
 */
using System;
using ZalvoLio.Frame.WeixinQYH;
using System.Data;
using ZalvoLio.Common.DataReader;


namespace ZalvoLio.Model
{
    /// <summary>
    /// CRM系统中的微信公司信息
    /// </summary>
    [Serializable]
    public class CRMWeiXinCompanyInfo
    {
        /// <summary>
        /// CRM系统是微信还是企业微信
        /// </summary>
        public bool isQyWeiXin { get; set; }

        /// <summary>
        /// 微信通讯录Secret
        /// </summary>
        public string WeiXinBookSecret { get; set; }

        /// <summary>
        /// 微信公司ID
        /// </summary>
        public string WeiXinCorpId { get; set; }

        /// <summary>
        /// 微信公司名
        /// </summary>
        public string WeiXinCorpName { get; set; }

        /// <summary>
        /// 微信公司描述
        /// </summary>
        public string WeiXinCorpDescription { get; set; }

        /// <summary>
        /// 微信公司微信号
        /// </summary>
        public string WeiXinCorpWeiXiNumber { get; set; }

        /// <summary>
        /// 微信公司密钥
        /// </summary>
        public string WeiXinCorpSecret { get; set; }

        /// <summary>
        /// 微信即时通讯Secret
        /// </summary>
        public string WeiXinImSecret { get; set; }

        /// <summary>
        /// 微信企业通讯信息Token 
        /// </summary>
        public string WeiXinImToken { get; set; }

        /// <summary>
        /// 微信企业通讯EncodingAESKey 
        /// </summary>
        public string WeiXinImEncodingAESKey { get; set; }

        /// <summary>
        /// CRM的微信第三方接口的BaseUrl地址
        /// </summary>
        public string WeiXinCallBackBaseUrl { get; set; }

        public CRMWeiXinCompanyInfo()
        {

        }

        public CRMWeiXinCompanyInfo(DataRow row)
        {
            // A null row leaves every string null and isQyWeiXin false, the same as the
            // parameterless constructor.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.WeiXinCorpId = reader.ReadString("CorpID");
                // Null or whitespace becomes an empty string and other values are trimmed: " wx01
                // " gives "wx01" and "   " gives "". CorpSecret and IMSecret follow the same rule
                // below.
                this.WeiXinCorpId = string.IsNullOrWhiteSpace(this.WeiXinCorpId) ? "" : this.WeiXinCorpId.Trim(); 
                this.WeiXinCorpName = reader.ReadString("CorpName");
                this.WeiXinCorpDescription = reader.ReadString("CorpDescription");
                this.WeiXinCorpWeiXiNumber = reader.ReadString("CorpWeiXiNumber");
                this.WeiXinCorpSecret = reader.ReadString("CorpSecret");
                this.WeiXinCorpSecret = string.IsNullOrWhiteSpace(this.WeiXinCorpSecret) ? "" : this.WeiXinCorpSecret.Trim(); 
                this.WeiXinImSecret = reader.ReadString("IMSecret");
                this.WeiXinImSecret = string.IsNullOrWhiteSpace(this.WeiXinImSecret) ? "" : this.WeiXinImSecret.Trim(); 
                // ImToken is read twice; a blank value is replaced by WeiXinUtil.GetAppToken(),
                // while a non-blank one is kept untrimmed.
                this.WeiXinImToken = string.IsNullOrWhiteSpace(reader.ReadString("ImToken")) ? WeiXinUtil.GetAppToken() : reader.ReadString("ImToken");
                // Same fallback as ImToken, using WeiXinUtil.GetAppAESKey() when the column is
                // blank.
                this.WeiXinImEncodingAESKey = string.IsNullOrWhiteSpace(reader.ReadString("ImEncodingAESKey")) ? WeiXinUtil.GetAppAESKey() : reader.ReadString("ImEncodingAESKey");
                this.WeiXinCallBackBaseUrl = reader.ReadString("CallBackBaseUrl");
                // A null flag reads as false.
                this.isQyWeiXin = reader.ReadBool("isQyWeiXin") ?? false;
                // CorpName, description, number, callback URL and BookSecret are kept exactly as
                // read, with no trim or blank check.
                this.WeiXinBookSecret = reader.ReadString("BookSecret");
            }
        }
    }
}
