/*
 * Error payload that CrmJsonResult places in AjaxRequestResult.error; a new instance starts with
 * errorCode 0 and an empty message.
 */
using System;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// Ajax请求错误信息
    /// </summary>
    [Serializable()]
    public class AjaxRequestErrorInfo
    {
        public int errorCode { get; set; }
        public string message { get; set; }

        public ZalvoLio.Common.Exception.CustomExceptionType errorType { get; set; }

        public AjaxRequestErrorInfo()
        {
            this.errorCode = 0;
            this.message = "";
        }
    }
}
