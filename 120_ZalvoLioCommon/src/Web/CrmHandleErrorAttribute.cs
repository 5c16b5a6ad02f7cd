/*
 * Exception filter for MVC actions. It marks the exception as handled and clears the response
 * body. It then writes a UTF-8 JSON object that has an error part holding the trimmed exception
 * message and a null value part. The status code is left as it is. AjaxRequestResult and
 * AjaxRequestErrorInfo shape that JSON, and their lowercase property names become its keys.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;

namespace ZalvoLio.Common.Web
{

    /// <summary>
    /// 异常处理过滤器。
    /// </summary>
    public class CrmHandleErrorAttribute : FilterAttribute, IExceptionFilter
    {
        /// <summary>
        /// 处理异常。
        /// </summary>
        /// <param name="filterContext"></param>
        public void OnException(ExceptionContext filterContext)
        {
            // Marking the exception handled keeps MVC from rethrowing it after this filter.
            filterContext.ExceptionHandled = true;
            AjaxRequestResult result = new AjaxRequestResult()
            {
                error = new AjaxRequestErrorInfo()
                {
                    message = filterContext.Exception.Message.Trim()
                }
            };
            var response = filterContext.RequestContext.HttpContext.Response;
            response.ContentEncoding = System.Text.Encoding.UTF8;
            // Drops any body already buffered so the JSON is the only content; headers are kept.
            response.ClearContent();
            var serializer = new JsonSerializer();
            // Default serializer settings write errorCode as 0, errorType as its default enum
            // value, and value as null.
            serializer.Serialize(response.Output, result);
        }
    }

    /// <summary>
    /// Ajax请求返回结果数据结构
    /// </summary>
    [Serializable]
    public class AjaxRequestResult
    {
        public AjaxRequestErrorInfo error { get; set; }

        public object value { get; set; }

        /// <summary>
        /// Both parts start null; the filter sets only error.
        /// </summary>
        public AjaxRequestResult()
        {
            error = null;
            value = null;
        }
    }

    /// <summary>
    /// Ajax请求错误信息
    /// </summary>
    [Serializable]
    public class AjaxRequestErrorInfo
    {
        public int errorCode { get; set; }

        /// <summary>
        /// 错误类型
        /// </summary>
        public Exception.CustomExceptionType errorType { get; set; }

        public string message { get; set; }

        /// <summary>
        /// The message starts as an empty string rather than null.
        /// </summary>
        public AjaxRequestErrorInfo()
        {
            errorCode = 0;
            message = "";
        }
    }
}
