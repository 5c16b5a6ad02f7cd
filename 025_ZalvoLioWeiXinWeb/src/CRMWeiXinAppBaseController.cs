/*
 * Adds per-application handling of enterprise WeiXin callbacks to the shared WeiXin base
 * controller. In WeiXin mode with WeiXin enabled, Initialize looks up the WeiXinApp for AppKey and
 * reads the msg_signature, timestamp, nonce and echostr query values. It then either answers a
 * URL-verification handshake and stops, or calls the RegisterAsyncMessageHandler hook. Actions use
 * WeiXinCheckMessage to parse a callback body and the WeiXinPassivityMessageWriteContent overloads
 * to reply with XML, and both depend on the app and the query values saved in Initialize. The
 * GetWeiXinUrl and Redirect2Action helpers build links and redirects that keep the current
 * appname.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using System.IO;
using ZalvoLio.Model;
using System.Web.Routing;
using ZalvoLio.Business.WeiXinManage;
using System.Web.Mvc;
using ZalvoLio.Frame.Log;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using AppType = ZalvoLio.Model.AppType;

namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 微信企业号应用的基类
    /// </summary>
    public class CRMWeiXinAppBaseController : CRMWeiXinBaseController
    {
        /// <summary>
        /// Set in Initialize only when AppName is WeiXin and WeiXin is not disabled; otherwise it
        /// stays null, so the message helpers below depend on that path having run.
        /// </summary>
        protected WeiXinApp WeiXinApp = null;
        /// <summary>
        /// 通讯URL验证实体
        /// </summary>
        private WeiXinAuthorizeValidateParam urlValidateParam = null;

        /// <summary>
        /// Calls base.Initialize first so that AppName and AppKey are already set from the route
        /// and the controller type before the app lookup.
        /// </summary>
        protected override void Initialize(RequestContext requestContext)
        {
            base.Initialize(requestContext);
            // Only WeiXin mode does callback handling here; MobileApp, or a route with no
            // recognised appname, leaves WeiXinApp null and skips all of it.
            switch (AppName)
            {
                case AppType.WeiXin:
                    {
                        if (!DisabledWeiXin)
                        {
                            // Looked up by AppKey, which for the MyTask sign actions already
                            // carries the action suffix that the base Initialize adds.
                            WeiXinApp = CRMWeixinAppManager.Instance.GetApp(AppKey);//取微信应用更新消息
                            #region 处理URL验证

                            // Reads the query values from the request context; the four values are
                            // kept in urlValidateParam for the rest of the request and passed to
                            // WeiXinCheckMessage and the reply helpers.
                            HttpRequestBase Request = requestContext.HttpContext.Request;

                            //取参数
                            urlValidateParam = new WeiXinAuthorizeValidateParam()
                            {
                                Signature = Request["msg_signature"],
                                Timestamp = Request["timestamp"],
                                Nonce = Request["nonce"],
                                Echostr = Request["echostr"]
                            };
                            // VerifyURL writes the echo text to send back into this variable
                            // through its ref parameter.
                            string retEchostr = string.Empty;

                            // A non-blank echostr marks a handshake request; any other request
                            // falls through to RegisterAsyncMessageHandler.
                            if (!string.IsNullOrWhiteSpace(urlValidateParam.Echostr))//通讯URL验证
                            {
                                // A result of 0 means the signature was verified, and only then is
                                // the echo written back as the whole response body.
                                if (WeiXinApp.WXBizMsgCrypt.VerifyURL(urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, urlValidateParam.Echostr, ref  retEchostr) == 0)
                                {
                                    try
                                    {
                                        WriteLog(string.Format("URL验证：\r\n:Signature{0}\r\nTimestamp:{1}\r\nNonce:{2}\r\nEchostr:{3}\r\ndecryEchostr:{4}", urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, urlValidateParam.Echostr, retEchostr));
                                        // Clear discards anything already buffered so that the
                                        // body is exactly retEchostr, and End stops the request
                                        // before any action runs.
                                        Response.Clear();
                                        Response.Write(retEchostr);
                                        Response.End();
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLog(string.Format("URL验证发生错误：\r\n:Signature{0}\r\nTimestamp:{1}\r\nNonce:{2}\r\nEchostr:{3}\r\n:decryEchostr{4}\r\n错误消息：{5}", urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, urlValidateParam.Echostr, retEchostr, ex.Message));
                                    }
                                }
                                else
                                {
                                    WriteLog(string.Format("URL验证失败：\r\n:Signature{0}\r\nTimestamp:{1}\r\nNonce:{2}\r\nEchostr:{3}", urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, urlValidateParam.Echostr));
                                }
                                // Ends Initialize for every handshake, verified or not, so
                                // RegisterAsyncMessageHandler is never called for one.
                                return;
                            }

                            #endregion
                            // Reached only for requests that are not handshakes, in WeiXin mode
                            // with WeiXin enabled.
                            RegisterAsyncMessageHandler();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 注册异步消息处理
        /// </summary>
        protected virtual void RegisterAsyncMessageHandler()
        { 

        }



        /// <summary>
        /// Overrides the base version so the JS-SDK config is built from this controller's own
        /// WeiXinApp instead of the address-book token, for the full current URL.
        /// </summary>
        protected override WeiXinJsSdkConfig WeiXinGetJsSdkConfig()
        {
            return WeiXinJS.GetJsSdkConfig(WeiXinApp, Request.Url.AbsoluteUri);
        }
        /// <summary>
        /// 检查是否请求消息
        /// </summary>
        /// <returns></returns>
        protected WeiXinAppCallBackInfo WeiXinCheckMessage()
        {
            // Returns null when WeiXin is disabled, when the body is blank, or when parsing
            // throws, so callers only need a null check.
            if (!DisabledWeiXin)
            {
                // Disposing the reader also disposes Request.InputStream, so the body is read here
                // once and cannot be read again this way later in the request.
                using (StreamReader sr = new StreamReader(Request.InputStream, Request.ContentEncoding))
                {
                    string RequestMessageXml = sr.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(RequestMessageXml))
                    {
                        return null;
                    }
                    WriteLog("接收到xml:\r\n" + RequestMessageXml);
                    try
                    {
                        // Parses the body with the app and the query values saved in Initialize.
                        WeiXinAppCallBackInfo message = WeiXinAppMessageManager.LoadFromXml(RequestMessageXml, WeiXinApp, urlValidateParam);

                        // Logs the raw XML, message type and event name of the parsed callback.
                        WriteLog(string.Format("接收消息解析:\r\nmessage:{0}\r\nmsgtype:{1}\r\neventname:{2}", message.MessageXml, message.MsgType, message.EventName));
                        return message;
                    }
                    catch (Exception ex)
                    {
                        WriteLog(ex.Message);
                        return null;
                    }

                }
            }
            return null;
        }

        /// <summary>
        /// 把Action及参数转换成微信页面访问地址
        /// </summary>
        /// <param name="actioname">Action名称</param>
        /// <param name="parameter">参数</param>
        /// <returns>返回相对访问微信服务地址的URL</returns>
        protected string GetWeiXinUrl(string actioname, List<KeyValuePair<string, string>> parameter = null)
        {
            // Uses curController, which the base Initialize sets to the controller type name with
            // "Controller" removed.
            return GetWeiXinUrl(actioname, curController, parameter);
        }
        /// <summary>
        /// 把Action及参数转换成微信页面访问地址
        /// </summary>
        /// <param name="actioname">Action名称</param>
        /// <param name="controllername">Controller名称</param>
        /// <param name="parameter">参数</param>
        /// <returns>返回相对访问微信服务地址的URL</returns>
        protected string GetWeiXinUrl(string actioname, string controllername, List<KeyValuePair<string, string>> parameter = null)
        {
            // Passes AppName as text, such as "WeiXin" or "MobileApp", and leaves building the URL
            // to the app manager.
            return CRMWeixinAppManager.Instance.GetWeiXinUrl(AppName.ToString(), actioname, controllername, parameter);
        }
        /// <summary>
        /// 跳转到指定页面
        /// </summary>
        /// <param name="actionname"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected RedirectToRouteResult Redirect2Action(string actionname, List<KeyValuePair<string, object>> parameter = null)
        {
            // Copies the caller's pairs into route values and adds appname=AppName unless a pair
            // already has that key in any letter case; for example [("id",5)] becomes {id=5,
            // appname=WeiXin} when AppName is WeiXin, while [("AppName","MobileApp")] is kept as
            // given.
            RouteValueDictionary routeData = new RouteValueDictionary();
            bool existsappname = false;
            if (parameter != null)
            {
                parameter.ForEach(item =>
                {
                    if (item.Key.ToLower()== "appname")
                    {
                        existsappname = true;
                    }
                    // RouteValueDictionary compares keys ignoring case, so two pairs whose keys
                    // differ only by case make Add throw.
                    routeData.Add(item.Key, item.Value);
                });
            }
            if (!existsappname)
            {
                // AppName is added as the enum value itself; the route system turns it into text
                // when it builds the URL.
                routeData.Add("appname", AppName);
            }
            return RedirectToAction(actionname, routeData);
        }
        /// <summary>
        /// 跳转到指定页面
        /// </summary>
        /// <param name="actionname"></param>
        /// <param name="controllername"></param>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected RedirectToRouteResult Redirect2Action(string actionname, string controllername, List<KeyValuePair<string, object>> parameter = null)
        {
            // Builds the route values the same way as the one-argument overload, but redirects to
            // the named controller instead of the current one.
            RouteValueDictionary routeData = new RouteValueDictionary();
            bool existsappname = false;
            if (parameter != null)
            {
                parameter.ForEach(item =>
                {
                    if (item.Key.ToLower() == "appname")
                    {
                        existsappname = true;
                    }
                    routeData.Add(item.Key, item.Value);
                });
             
            }
            if (!existsappname)
            {
                routeData.Add("appname", AppName);
            }
            return RedirectToAction(actionname, controllername, routeData);
        }


        /// <summary>
        /// Each overload logs the message object, turns it into a passive reply using WeiXinApp and
        /// the request's validation values, and returns it as text/xml; on any exception it logs
        /// the error and returns empty content, so WeiXin receives an empty body instead of an
        /// error page.
        /// </summary>
        [NonAction]
        protected ContentResult WeiXinPassivityMessageWriteContent(WeiXinPassivityImageMessage message)
        {
            try
            {
                CrmLogger.Write(message);
                return Content(WeiXinAppMessageManager.SendPassivityMessage(WeiXinApp, urlValidateParam, message), "text/xml");
            }
            catch (Exception ex)
            {
                WriteLog("发送被动消息发生错误：" + ex.Message);
                return Content(string.Empty);
            }
        }

        /// <summary>
        /// Same flow as the image overload, for news messages.
        /// </summary>
        [NonAction]
        protected ContentResult WeiXinPassivityMessageWriteContent(WeiXinPassivityNewsMessage message)
        {
            try
            {
                CrmLogger.Write(message);
                return Content(WeiXinAppMessageManager.SendPassivityMessage(WeiXinApp, urlValidateParam, message), "text/xml");
            }
            catch (Exception ex)
            {
                WriteLog("发送被动消息发生错误：" + ex.Message);
                return Content(string.Empty);
            }
        }

        /// <summary>
        /// Same flow as the image overload, for text messages.
        /// </summary>
        [NonAction]
        protected ContentResult WeiXinPassivityMessageWriteContent(WeiXinPassivityTextMessage message)
        {
            try
            {
                CrmLogger.Write(message);
                return Content(WeiXinAppMessageManager.SendPassivityMessage(WeiXinApp, urlValidateParam, message), "text/xml");
            }
            catch (Exception ex)
            {
                WriteLog("发送被动消息发生错误：" + ex.Message);
                return Content(string.Empty);
            }
        }

        /// <summary>
        /// Same flow as the image overload, for video messages.
        /// </summary>
        [NonAction]
        protected ContentResult WeiXinPassivityMessageWriteContent(WeiXinPassivityVideoMessage message)
        {
            try
            {
                CrmLogger.Write(message);
                return Content(WeiXinAppMessageManager.SendPassivityMessage(WeiXinApp, urlValidateParam, message), "text/xml");
            }
            catch (Exception ex)
            {
                WriteLog("发送被动消息发生错误：" + ex.Message);
                return Content(string.Empty);
            }
        }

        /// <summary>
        /// Same flow as the image overload, for voice messages.
        /// </summary>
        [NonAction]
        protected ContentResult WeiXinPassivityMessageWriteContent(WeiXinPassivityVoiceMessage message)
        {
            try
            {

                CrmLogger.Write(message);
                return Content(WeiXinAppMessageManager.SendPassivityMessage(WeiXinApp, urlValidateParam, message), "text/xml");
            }
            catch (Exception ex)
            {
                WriteLog("发送被动消息发生错误：" + ex.Message);
                return Content(string.Empty);
            }
        }
    }
}
