/*
 * Envelope that CrmJsonResult serializes to the response: on success value holds the payload and
 * error stays null; on failure error is set instead.
 */
using System;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Web
{
    /// <summary>
    /// Ajax请求返回结果定义
    /// </summary>
    [Serializable()]
    public class AjaxRequestResult
    {
        public AjaxRequestErrorInfo error { get; set; }

        public Object value { get; set; }

        /// <summary>
        /// 初始化
        /// </summary>
        public AjaxRequestResult()
        {
            this.error = null;
            this.value = null;
        }

    }
}
