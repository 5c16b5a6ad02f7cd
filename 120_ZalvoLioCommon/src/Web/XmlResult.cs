/*
 * MVC result that writes an object as XML through XmlSerializer, using the runtime type of the
 * object. It uses UTF-8 and "text/xml" unless the caller sets ContentEncoding or ContentType after
 * construction.
 */
using System.Text;
using System.Web.Mvc;
using System.Xml.Serialization;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// XML输出格式。
    /// </summary>
    public class XmlResult : ActionResult
    {
        public XmlResult(object obj)
        {

            ContentEncoding = Encoding.UTF8;
            ContentType = "text/xml";
            Data = obj;

        }

        public Encoding ContentEncoding { get; set; }

        public string ContentType { get; set; }

        public object Data { get; set; }

        public override void ExecuteResult(ControllerContext context)
        {
            // With null data nothing is written and the response is left untouched.
            if (this.Data == null)
            {
                return;
            }

            var response = context.HttpContext.Response;
            // Clears any buffered body first, so the XML is the only content.
            response.ClearContent();
            response.ContentEncoding = ContentEncoding;
            response.ContentType = ContentType;


            // XmlSerializer needs a public type with a parameterless constructor.
            var serializer = new XmlSerializer(this.Data.GetType());
            serializer.Serialize(response.Output, this.Data);
        }
    }
}
