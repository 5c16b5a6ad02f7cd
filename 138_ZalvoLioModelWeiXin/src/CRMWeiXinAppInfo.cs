/*
 * Extends the WeiXinAppInfo app record with an integer ID, an app key and a default callback
 * action, and combines the key and action into a relative callback URL that is rebuilt on every
 * read.
 */
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using System;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// Only the three backing fields are stored on serialization; WeiXinCallBackUrl has no field of
    /// its own.
    /// </summary>
    [Serializable]
    public class CRMWeiXinAppInfo : WeiXinAppInfo
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        private int _ID;
        /// <summary>
        /// 唯一应用键值
        /// </summary>
        private string _WeiXinAppKey;
        /// <summary>
        /// 企业号应用调用访问地址
        /// </summary>
        private string _WeiXinAppDefaultCallBackAction;
        /// <summary>
        /// 企业号应用窗口地址
        /// </summary>
        public string WeiXinCallBackUrl
        {
            get
            {
                // For example, key "crm" and action "Index" give "mp/crm/Index/weixin", because
                // the enum name is lowercased. A null part becomes empty, so a missing key gives
                // "mp//Index/weixin".
                return "mp/" + this.WeiXinAppKey + "/" + this.WeiXinAppDefaultCallBackAction + "/" + AppType.WeiXin.ToString().ToLower();
            }
        }
        /// <summary>
        /// 主键
        /// </summary>
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        /// <summary>
        /// 企业号应用键值
        /// </summary>
        public string WeiXinAppKey
        {
            get { return _WeiXinAppKey; }
            set { _WeiXinAppKey = value; }
        }

        /// <summary>
        /// 企业号应用默认调用窗口
        /// </summary>
        public string WeiXinAppDefaultCallBackAction
        {
            get { return _WeiXinAppDefaultCallBackAction; }
            set { _WeiXinAppDefaultCallBackAction = value; }
        }
    }
}
