/*
 * HTTP handler that stores a user's chosen column width for a data view. It reads pageName,
 * colBindName, dataviewId, templateId and width from the request and trims the text fields. It
 * then passes them, with the current user's type ID, to DataViewColWidthManager. The response is
 * UTF-8 JSON: an AjaxRequestResult with value true on success, or with error.message set when any
 * step throws.
 */
using ZalvoLio.BLL;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Web;
using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;

namespace ZalvoLio.Web.Handlers
{
    /// <summary>
    /// 保存页面列表字段的宽度
    /// </summary>
    public class SaveDataViewColWidth : IHttpHandler, IRequiresSessionState, IReadOnlySessionState
    {

        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "application/json";
            context.Response.ContentEncoding = System.Text.Encoding.UTF8;
            try
            {
                var request = context.Request;
                var pageName = request["pageName"];
                var colBindName = request["colBindName"];
                var dataviewId = request["dataviewId"];
                var templateId = request["templateId"];
                var width = request["width"];

                // Only non-blank values are trimmed; null or whitespace values are passed on
                // unchanged.
                if (!string.IsNullOrWhiteSpace(pageName)) { pageName = pageName.Trim(); }
                if (!string.IsNullOrWhiteSpace(colBindName)) { colBindName = colBindName.Trim(); }
                if (!string.IsNullOrWhiteSpace(dataviewId)) { dataviewId = dataviewId.Trim(); }
                if (!string.IsNullOrWhiteSpace(templateId)) { templateId = templateId.Trim(); }

                // Width is the only value checked here. A non-numeric width passes this check, but
                // Convert.ToInt32 then throws, and the caller gets that message as a JSON error.
                if (string.IsNullOrWhiteSpace(width)) { throw new Exception("列宽度值为空，无法保存。"); }

                //保存到数据库
                new DataViewColWidthManager(UserHelper.CurrentUser.TypeID, templateId)
                    .Save(pageName, dataviewId, colBindName, Convert.ToInt32(width));

                context.Response.Write(new AjaxRequestResult()
                {
                    value = true,
                    error = null
                }.ToJsonString());
            }
            catch (Exception ex)
            {
                context.Response.Write(new AjaxRequestResult()
                {
                    error = new AjaxRequestErrorInfo()
                    {
                        message = ex.Message
                    },
                    value = null
                }.ToJsonString());
            }
        }

        /// <summary>
        /// Returning false makes ASP.NET create a new handler instance for each request.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
