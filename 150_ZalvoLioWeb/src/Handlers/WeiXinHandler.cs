/*
 * Answers WeChat server calls by passing each request, the configured token and the logging flag
 * to WeiXinEngine, then writing the engine's reply as UTF-8. The static constructor reads
 * WeiXinToken, WeiXinisLog, WeiXinAppID and WeiXinAppSecret from appSettings once, before the
 * first request reaches the handler.
 */
using System.Web;
using System.Web.SessionState;
using System.Configuration;
using ZalvoLio.Frame.Weixin;
using ZalvoLio.Business;

namespace ZalvoLio.Web.Handlers
{
    public class WeiXinHandler : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {

        private static readonly string WeiXinToken = null;
        private static readonly bool isLog = true;
        static WeiXinHandler()
        {

            WeiXinToken = ConfigurationManager.AppSettings["WeiXinToken"];

            // A missing or unparsable WeiXinisLog turns logging off. TryParse always assigns
            // isLog, so the true from the field initializer never survives.
            if (!bool.TryParse(ConfigurationManager.AppSettings["WeiXinisLog"], out isLog))
            {
                isLog = false;
            }

            WeiXinAccessToken.Instance.AppID = ConfigurationManager.AppSettings["WeiXinAppID"];
            WeiXinAccessToken.Instance.AppSecret = ConfigurationManager.AppSettings["WeiXinAppSecret"];
        }

        public void ProcessRequest(HttpContext context)
        {
           var  result =  new WeiXinEngine(context.Request, WeiXinToken, isLog).Response();
           // Clear discards anything already buffered so that the body is exactly the engine's
           // reply, and End stops any further output.
           context.Response.Clear();
           context.Response.Charset = "UTF-8";
           context.Response.Write(result);
           context.Response.End();
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
