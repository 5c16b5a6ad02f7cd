/*
 * Streams a newly issued verification code as an image, with the content type looked up for
 * ".gif"; a failure is logged through ViewHelper rather than rethrown.
 */
using System;
using System.Web;

using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Web.Handlers
{
    public class IdentifyingCode : IHttpHandler 
    {

        public void ProcessRequest(HttpContext context)
        {
            try
            {
                // Dropping any buffered output first keeps the body to the image bytes alone.
                context.Response.ClearContent();
                context.Response.ContentType = ContentType.GetType(".gif");

                IdentifyingCodeInfo code = IdentifyingCodeManager.GetInstance().GetNewCode();
                context.Response.BinaryWrite(code.ToImage());
            }
            catch (Exception ex)
            {
                ViewHelper.WriteWebErrorToLogFile(context.Request, ex);
            }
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
