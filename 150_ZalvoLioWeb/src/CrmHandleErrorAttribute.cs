/*
 * Exception filter that replaces the response body with a JSON object whose error.message holds
 * the trimmed exception message. It marks the exception handled so MVC's default error handling
 * does not run.
 */
using ZalvoLio.Common.Web;
using System;
using System.Web;
using System.Web.Mvc;
using System.Text;
using System.Web.Script.Serialization;
using Newtonsoft.Json;
namespace ZalvoLio.Web
{
    public class CrmHandleErrorAttribute : FilterAttribute, IExceptionFilter
    {

        public void OnException(System.Web.Mvc.ExceptionContext filterContext)
        {
            filterContext.ExceptionHandled = true;
            var result = new AjaxRequestResult { error = new AjaxRequestErrorInfo { message = filterContext.Exception.Message.Trim() } };
            var response = filterContext.RequestContext.HttpContext.Response;
            response.ContentEncoding = Encoding.UTF8;
            // Clearing first drops any partial output already written before the JSON is
            // serialized.
            response.ClearContent();
            var serializer = new JsonSerializer();
            serializer.Serialize(response.Output,result);
        }
    }
}
