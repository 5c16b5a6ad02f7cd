/*
 * Action result that writes Data as XML with XmlSerializer, using UTF-8 and text/xml unless the
 * caller changes ContentEncoding or ContentType.
 */
using System;
using System.Web.Mvc;
using System.Xml.Serialization;
using System.Text;

namespace ZalvoLio.Common.Web
{
    public class XmlResult : ActionResult
    {
        public Encoding ContentEncoding { set; get; }
        public string ContentType { set; get; }
        public Object Data { set; get; }
        public XmlResult(object obj)
            : base()
        {
            ContentEncoding = Encoding.UTF8;
            ContentType = "text/xml";
            Data = obj;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            // With null Data nothing is cleared or written; otherwise buffered output is discarded
            // first so the XML is the whole body.
            if (Data == null) return;
            var httpRes = context.HttpContext.Response;
            httpRes.ClearContent();
            httpRes.ContentEncoding = ContentEncoding;
            httpRes.ContentType = ContentType;
            XmlSerializer serializer = new XmlSerializer(Data.GetType());
            serializer.Serialize(httpRes.Output, Data);
        }
    }
}
