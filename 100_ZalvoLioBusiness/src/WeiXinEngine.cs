/*
 * Answers WeChat server callbacks over HTTP. Response branches on the request method. A GET echoes
 * the echostr query value once the signature verifies. A POST with a valid signature has its body
 * parsed into a WeiXinDataAdapter and passed to the handler from HandlerFactory. Both paths depend
 * on CheckSignature, which hashes the token, timestamp and nonce.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml.Serialization;
using ZalvoLio.Common.Util;
using ZalvoLio.Frame.Weixin;
using System;

namespace ZalvoLio.Business
{
    public class WeiXinEngine
    {
        private static readonly CrmLogger _logger;
        private string m_TOKEN;
        private bool m_isLog;
        static WeiXinEngine()
        {
            _logger=new CrmLogger();
        }
        private HttpRequest Request
        {
            get;
            set;
        }
        public WeiXinEngine(HttpRequest request, string Token, bool isLog)
        {
            Request = request;
            m_TOKEN = Token;
            m_isLog = isLog;
        }
        public string Response()
        {
            string method = Request.HttpMethod.ToUpper();
            if (m_isLog)
                _logger.Write(method);
            if (method == "GET")
            {
                if(CheckSignature())
                    return Request.QueryString["echostr"];
                return "error";
            }
            else if (method == "POST")
            {
                if (CheckSignature())
                    return ResponseMsg();
                return "error";
            }
            // Any method other than GET or POST gets a fixed text reply instead of an error
            // status.
            return "无法处理";
        }
        /// <summary>
        /// Reads the whole request body as UTF-8 text. Disposing the reader and the stream closes
        /// the request input stream.
        /// </summary>
        private string ReadRequest()
        {
            string postString = string.Empty;
            using (Stream stream = Request.InputStream)
            {
                using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
                {
                    postString = sr.ReadToEnd();
                }
            }
            return postString;
        }
        private string ResponseMsg()
        {
            // Parses the body straight from the input stream, so nothing may read that stream
            // before this point.
            WeiXinDataAdapter data = WeiXinDataAdapter.Load(Request.InputStream);
            if (m_isLog)
                _logger.Write(data);
            IHandler handler = HandlerFactory.CreateHandler(data);
            if (handler!=null){
                string s=handler.HandleRequest();
                if (m_isLog)
                    _logger.Write(s);
                return s;
            }
            if (m_isLog)
                _logger.Write("微信消息处理器为空");
            //handler设计问题  此处为空返回一个固定值
            return string.Empty;

        }
        private bool CheckSignature()
        {
            string signature = Request.QueryString["signature"];
            string timestamp = Request.QueryString["timestamp"];
            string nonce = Request.QueryString["nonce"];
            if (m_isLog)
                _logger.Write("signature:" + signature + "\r\ntimestamp:" + timestamp + "\r\nnonce:" + nonce);
            // The three values are sorted with the default string comparer before they are joined,
            // so the hash does not depend on their order in the query. For example, token "b",
            // timestamp "c" and nonce "a" join to "abc".
            List<string> strList = new List<string>() { m_TOKEN, timestamp, nonce };
            strList.Sort();
            string str = string.Empty;
            foreach(string it in strList)
            {
                str += it;
            }
            if(WeiXinUtil.SHA1Encrypt(str) == signature)
            {
                return true;
            }
            return false;
        }
    }
}
