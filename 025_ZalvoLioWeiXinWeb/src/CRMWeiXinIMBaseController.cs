/*
 * Handles WeiXin session (IM) callbacks entirely inside Initialize, so those requests never reach
 * an action. It acts only in WeiXin mode with WeiXin enabled and IM on. It reads the query
 * validation values, then either answers a URL-verification handshake or parses a session message,
 * replies with its PackageId and queues it for background handling before ending the request. The
 * session app is read from the app manager's IMApp and is not looked up by AppKey. Requests with
 * no echostr and no parseable body go on to the normal action.
 */
using System;
using System.Web;
using System.Web.Routing;
using ZalvoLio.Model;
using ZalvoLio.Frame.WeixinQYH;
using ZalvoLio.Frame.WeixinQYH.Model;
using ZalvoLio.Business.WeiXinManage;
using System.IO;
using ZalvoLio.Frame.WeixinQYH.IMMessage;
using AppType = ZalvoLio.Model.AppType;

namespace ZalvoLio.WeiXinWeb
{
    /// <summary>
    /// 微信会话的基类，实体所有通讯为Get
    /// </summary>
    public class CRMWeiXinIMBaseController : CRMWeiXinBaseController
    {
        /// <summary>
        /// Filled in Initialize from the query string and used by WeiXinCheckMessage to load the
        /// message, so Initialize must fill it before that call.
        /// </summary>
        private WeiXinAuthorizeValidateParam urlValidateParam = null;

        /// <summary>
        /// Read from the app manager on each access instead of being stored.
        /// </summary>
        protected WeiXinApp WeiXinIMApp
        {
            get
            {
                return CRMWeixinAppManager.Instance.IMApp;
            }
        }

        protected override void Initialize(RequestContext requestContext)
        {
            // base.Initialize sets AppName first; the switch then acts only in WeiXin mode.
            base.Initialize(requestContext);
            switch (AppName)
            {
                case AppType.WeiXin:
                    {
                        if (!DisabledWeiXin && EnabledWeiXinIM)
                        {
                            #region 处理URL验证
                            //取参数
                            HttpRequestBase Request = requestContext.HttpContext.Request;
                            urlValidateParam = new WeiXinAuthorizeValidateParam()
                            {
                                Signature = Request["msg_signature"],
                                Timestamp = Request["timestamp"],
                                Nonce = Request["nonce"],
                                Echostr = Request["echostr"]
                            };
                            // VerifyURL writes the echo text to return into this variable through
                            // its ref parameter, and a result of 0 means verification passed.
                            string retEchostr = string.Empty;

                            if (!string.IsNullOrWhiteSpace(urlValidateParam.Echostr))//通讯URL验证
                            {
                                if (WeiXinIMApp.WXBizMsgCrypt.VerifyURL(urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, urlValidateParam.Echostr, ref  retEchostr) == 0)
                                {
                                    try
                                    {
                                        WriteLog(string.Format("URL验证：\r\n:Signature{0}\r\nTimestamp:{1}\r\nNonce:{2}\r\nEchostr:{3}\r\ndecryEchostr:{4}", urlValidateParam.Signature, urlValidateParam.Timestamp, urlValidateParam.Nonce, urlValidateParam.Echostr, retEchostr));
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
                                // Every handshake, verified or not, stops here without checking
                                // for a message body.
                                return;
                            }
                            
                            #endregion

                            #region 处理消息回调

                            // Null for an empty body or a failed parse, and in that case the
                            // request goes on to the action.
                            WeiXinIMReceivedMessage message = WeiXinCheckMessage();
                            if (message != null)
                            {
                                Response.Clear();
                                // The response body holds only the message's PackageId.
                                Response.Write(message.PackageId);
                                //异步消息处理
                                // Queued before Response.End, which throws and ends the request.
                                CRMWeiXinWeiXinIMMessagHandler.Instance.PushMessage(message);
                                Response.End();
                            }
                            #endregion
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// 检查是否请求消息
        /// </summary>
        /// <returns></returns>
        protected WeiXinIMReceivedMessage WeiXinCheckMessage()
        {
            // Uses the same check as Initialize and returns null when either setting is off, when
            // the body is blank, or when loading throws.
            if (!DisabledWeiXin && EnabledWeiXinIM)
            {
                // Disposing the reader also disposes Request.InputStream, and Initialize already
                // reads the body through this method, so a later call in the same request cannot
                // read it again this way.
                using (StreamReader sr = new StreamReader(Request.InputStream, Request.ContentEncoding))
                {
                    string RequestMessageXml = sr.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(RequestMessageXml))
                    {
                        return null;
                    }
                    WriteLog("接收到微信会话回调xml:\r\n" + RequestMessageXml);
                    try
                    {
                        // Loads the session message with the IM app and the validation values
                        // saved in Initialize.
                        WeiXinIMReceivedMessage message = WeiXinIMManager.LoadMessageFromXml(RequestMessageXml, WeiXinIMApp, urlValidateParam);

                        WriteLog(string.Format("接收微信会话:\r\nmessage:{0}", message.MessgaeXml));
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
    }
}
