/*
 * Exception filter that marks the error handled, discards any response body buffered so far, and
 * writes a UTF-8 JSON object carrying only the trimmed exception message, serialized with Json.NET
 * straight onto the response writer.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.Web.Script.Serialization;

namespace ZalvoLio.Common.Web
{
    public class CrmHandleErrorAttribute : FilterAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext filterContext)
        {
            filterContext.ExceptionHandled = true;

            var result = new AjaxRequestResult
            {
                error = new AjaxRequestErrorInfo
                {
                    message = filterContext.Exception.Message.Trim()
                }
            };

            var response = filterContext.RequestContext.HttpContext.Response;
            response.ContentEncoding = Encoding.UTF8;

            // Clearing first keeps the JSON from being appended after partial view output; status
            // code and content type are left unchanged.
            response.ClearContent();

            var json = new Newtonsoft.Json.JsonSerializer();
            json.Serialize(response.Output, result);
        }
    }
}
