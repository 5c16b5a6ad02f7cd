/*
 * Extends the base WeiXinAppInfo with CRM settings for one WeChat app and builds it from a DataRow
 * whose columns are read by name and converted with Convert. The constructor lower-cases and trims
 * the controller, and WeiXinCallBackUrl and WeiXinAppHomeUrl both join that controller with an
 * action into an "mp/…/weixin" route, so the stored controller decides that URL segment.
 * WeiXinAppTypeName turns the base app type into a display label.
 */
using System;
using ZalvoLio.Frame.WeixinQYH.Model;
using System.Web;
using ZalvoLio.Frame.WeixinQYH;
using System.Xml.Serialization;


namespace ZalvoLio.Model
{
    /// <summary>
    /// CRM的微信应用
    /// </summary>
    [Serializable]
    public class CRMWeiXinAppInfo : WeiXinAppInfo
    {
        /// <summary>
        /// CRM系统内部使用的流水号
        /// </summary>
        public int ID { get; set; }

        //-------------------------------------------------------
        // WeixinLink参数 开始
        //-------------------------------------------------------
        /// <summary>
        /// 应用的key 自定义的微信应用名
        /// </summary>
        public string WeiXinAppKey { get; set; }

        /// <summary>
        /// 应用的默认微信回复Action
        /// </summary>
        public string WeiXinAppDefaultCallBackAction { get; set; }

        /// <summary>
        /// 应用的回调地址
        /// </summary>
        public string WeiXinCallBackUrl
        {
            // Builds a relative route of the form "mp/{controller}/{action}/weixin". The last
            // segment is always the lower-cased AppType.WeiXin name, even for an HtmlApp app.
            // Example: controller "cfcontract" and action "index" give
            // "mp/cfcontract/index/weixin".
            get
            {
                //mp/cfcontract/index/wexin
                return "mp/" + WeiXinAppController + "/" + WeiXinAppDefaultCallBackAction + "/" + AppType.WeiXin.ToString().ToLower();
            }
        }

        /// <summary>
        /// 应用类型的描述
        /// </summary>
        public string WeiXinAppTypeName
        {
            get
            {
                // Any AppType other than HtmlApp is shown as a message-type app, including values
                // with no matching case.
                switch (base.WeiXinAppType)
                {
                    case ZalvoLio.Frame.WeixinQYH.Model.AppType.MessageApp:
                        return "消息型应用";
                    case ZalvoLio.Frame.WeixinQYH.Model.AppType.HtmlApp:
                        return "主页型应用";
                    default:
                        return "消息型应用";
                }
            }
        }


        /// <summary>
        /// 微信应用的安装状态
        /// </summary>
        public string InstallStatus { get; set; }

        /// <summary>
        /// 是否释放菜单
        /// </summary>
        public bool ReleaseMenu { get; set; }
        //-------------------------------------------------------
        // WeixinLink参数 结束
        //-------------------------------------------------------


        /// <summary>
        /// 微信应用是否集成了消息执行，如客服的消息没有集成执行（微客户机释放中心应用，解决Session限制）
        /// </summary>
        public bool isWeiXinMessageHandled { get; set; }

        /// <summary>
        /// 微信应用主页的Action
        /// </summary>
        public string WeiXinAppHome { get; set; }

        /// <summary>
        /// 应用的主页回调地址
        /// </summary>
        public string WeiXinAppHomeUrl
        {
            // An empty or null WeiXinAppHome yields an empty string rather than a route. Otherwise
            // the home action takes the place of the callback action: controller "cfcontract" and
            // home "home" give "mp/cfcontract/home/weixin".
            get
            {
                if (string.IsNullOrEmpty(WeiXinAppHome))
                {
                    return string.Empty;
                }

                return "mp/" + WeiXinAppController + "/" + WeiXinAppHome + "/" + AppType.WeiXin.ToString().ToLower();
            }
        }

        /// <summary>
        /// 微信应用的Controller名
        /// </summary>
        public string WeiXinAppController { get; set; }


        /// <summary>
        /// Leaves every property at its default, for code that fills the values itself.
        /// </summary>
        public CRMWeiXinAppInfo()
        { }

        public CRMWeiXinAppInfo(System.Data.DataRow item)
        {

            // Each value goes through ToString before conversion, so a DBNull cell becomes an
            // empty string and Convert.ToInt32 or Convert.ToBoolean then throws FormatException;
            // the numeric and flag columns must hold values.
            this.ID = Convert.ToInt32(item["ID"].ToString());
            this.WeiXinAppID = Convert.ToInt32(item["AppID"].ToString());
            this.WeiXinAppName = item["AppName"].ToString();
            this.WeiXinAppDesscription = item["AppDesscription"].ToString();
            this.WeiXinAppLogic = item["AppLogic"].ToString();
            this.WeiXinAppEncodingAESKey = item["AppEncodingAESKey"].ToString();
            // Only CorpID, the secret and Controller are trimmed; the other text columns are kept
            // as stored.
            this.WeiXinCorID = item["CorpID"].ToString().Trim();
            this.WeiXinAppToken = item["AppToken"].ToString();
            this.WeiXinAppKey = item["AppKey"].ToString();
            //复用AppSecretInfo  企业号应用——AppSecret，微信应用——CorpSecret

            this.WeiXinAppSecret = Convert.ToBoolean(item["isQyWeiXin"].ToString()) ? item["AppSecret"].ToString() : item["CorpSecret"].ToString();

            // The trim runs after the choice, so whichever secret column was picked loses
            // surrounding whitespace; isQyWeiXin true picks AppSecret, false picks CorpSecret.
            this.WeiXinAppSecret = this.WeiXinAppSecret.Trim();
            // The int is cast to AppType without validation, so an unknown number is kept and
            // later labelled by the default branch of WeiXinAppTypeName.
            this.WeiXinAppType = (ZalvoLio.Frame.WeixinQYH.Model.AppType)Convert.ToInt32(item["AppType"].ToString());
            this.WeiXinAppDefaultCallBackAction = item["DefaultCallBackAction"].ToString();
            // InstallStatus is not read from a column and always starts empty here.
            this.InstallStatus = string.Empty;
            this.ReleaseMenu = Convert.ToBoolean(item["ReleaseMenu"].ToString());
            this.isQyWeiXin = Convert.ToBoolean(item["isQyWeiXin"].ToString());
            this.isWeiXinMessageHandled = Convert.ToBoolean(item["isWeiXinMessageHandled"].ToString());
            this.WeiXinAppHome = item["AppHome"].ToString();

            // Lower-casing here makes the controller segment of both generated routes lower-case,
            // e.g. "CfContract " becomes "cfcontract".
            this.WeiXinAppController = item["Controller"].ToString().ToLower().Trim();
        }
    }
}
