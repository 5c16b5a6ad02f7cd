/*
 * Holds the configuration of one enterprise WeChat account: its ID, name, description, number, two
 * secrets and a callback base URL. An instance is either built empty and filled through setters,
 * or filled from a DataRow whose columns are read by name through a field reader.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// 微信企业号信息
    /// </summary>
    [Serializable]
    public class CRMWeiXinCompanyInfo
    {
        public CRMWeiXinCompanyInfo() { }
        public CRMWeiXinCompanyInfo(DataRow row)
        {
            // A null row leaves every property null, just as the parameterless constructor does.
            if (row != null)
            {
                // Column names differ from property names; for example, the column CorpID fills
                // WeiXinCorpId.
                var dr = DbFieldReaderFactory.CreateReader(row);
                this.WeiXinCorpId = dr.ReadString("CorpID");
                this.WeiXinCorpName= dr.ReadString("CorpName");
                this.WeiXinCorpDescription = dr.ReadString("CorpDescription");
                this.WeiXinCorpWeiXiNumber = dr.ReadString("CorpWeiXiNumber");
                this.WeiXinCorpSecret = dr.ReadString("CorpSecret");
                this.WeiXinImSecret = dr.ReadString("IMSecret");
                this.WeiXinCallBackBaseUrl = dr.ReadString("CallBackBaseUrl");
            }
        }
        /// <summary>
        /// 微信企业ＩＤ
        /// </summary>
        public string WeiXinCorpId { get; set; }

        /// <summary>
        /// 微信企业名称
        /// </summary>
        public string WeiXinCorpName { get; set;}

        /// <summary>
        /// 微信企业描述信息
        /// </summary>
        public string WeiXinCorpDescription { get; set; }
        /// <summary>
        /// 微信企业号
        /// </summary>
        public string WeiXinCorpWeiXiNumber { get; set; }

        /// <summary>
        /// 微信企业Secret
        /// </summary>
        public string WeiXinCorpSecret { get; set; }

        /// <summary>
        /// 同步接口用的Secret
        /// </summary>
        public string WeiXinImSecret { get; set; }

        /// <summary>
        /// Read from the CallBackBaseUrl column when built from a row.
        /// </summary>
        public string WeiXinCallBackBaseUrl { get; set; }

    }
}
