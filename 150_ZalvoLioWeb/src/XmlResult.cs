/*
 * MVC action result that serializes Data to the response as XML, defaulting to UTF-8 and text/xml
 * until the properties are changed.
 */
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.Xml.Serialization;


namespace ZalvoLio.Web
{
    public class XmlResult : ActionResult
    {
        public Encoding ContentEncoding { get; set; }

        public string ContentType { get; set; }

        public object Data { get; set; }

        public XmlResult(object obj)
        {
            ContentEncoding = Encoding.UTF8;
            ContentType = "text/xml";
            Data = obj;
        }

        /// <summary> 
        /// 响应 
        /// </summary> 
        public override void ExecuteResult(ControllerContext context)
        {

            // A null Data leaves the response untouched rather than writing an empty body.
            if (Data == null)
                return;

            var response = context.HttpContext.Response;
            response.ClearContent();
            response.ContentEncoding = ContentEncoding;
            response.ContentType = ContentType;

            // Uses Data's runtime type, so derived objects serialize with their own members.
            var xs = new XmlSerializer(Data.GetType());
            xs.Serialize(response.Output, Data);
        }
    }
}
