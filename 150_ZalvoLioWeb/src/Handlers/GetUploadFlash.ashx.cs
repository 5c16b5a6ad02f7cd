/*
 * Serves the Flash uploader file at ~/Resources/swf/swfupload.swf to the client, labelled as
 * Shockwave Flash content, with a new handler instance per request.
 */
using System.Web;

namespace ZalvoLio.Web.Handlers
{
    public class GetUploadFlash : IHttpHandler
    {


        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/x-shockwave-flash";
            context.Response.WriteFile(context.Server.MapPath("~/Resources/swf/swfupload.swf"));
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
