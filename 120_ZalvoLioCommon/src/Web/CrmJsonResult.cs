/*
 * Wraps a value or an error in an AjaxRequestResult envelope written as JSON: a value goes into
 * value, and an error goes into error with code, type and message. The constructors choose between
 * the two and record the choice in _iserror. ExecuteResult then builds the envelope and serializes
 * it with Json.NET straight to the response writer.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Common.Exception;
using Newtonsoft.Json;

namespace ZalvoLio.Common.Web
{
    public class CrmJsonResult : JsonResult
    {
        AjaxRequestErrorInfo _errorInfo;
        bool _iserror;
        object _obj;

        public CrmJsonResult(object obj)
        {
            // base.ExecuteResult is still called at the end, and JsonResult rejects GET requests
            // unless AllowGet is set.
            JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            if (obj is CrmCustomException)
            {
                CrmCustomException ex = (CrmCustomException)obj;
                _iserror = true;
                _errorInfo = new AjaxRequestErrorInfo()
                {
                    errorCode = ex.ErrorCode,
                    errorType = ex.ExceptionType,
                    message = ex.Message
                };
            }
            else
            {
                // Any other exception keeps only its message; errorCode and errorType are not set
                // here.
                if (obj is System.Exception)
                {
                    _iserror = true;
                    _errorInfo = new AjaxRequestErrorInfo()
                    {
                        message = ((System.Exception)obj).Message
                    };
                }
                else
                {
                    _iserror = false;
                    _obj = obj;
                }
            }
        }

        /// <summary>
        /// A string argument binds to this overload rather than the object one, so the text becomes
        /// an error message with code -1; cast it to object to send a string as a value.
        /// </summary>
        public CrmJsonResult(string errorMsg)
            : this(errorMsg, -1, CustomExceptionType.INVALID_USE)
        {
        }

        public CrmJsonResult(string errorMsg, int errorCode)
            : this(errorMsg, errorCode, CustomExceptionType.INVALID_USE)
        {
        }

        public CrmJsonResult(CrmCustomException exception)
            : this(exception.Message, exception.ErrorCode, exception.ExceptionType)
        {
        }

        public CrmJsonResult(string errorMsg, int errorCode, CustomExceptionType exceptionType)
        {
            JsonRequestBehavior = JsonRequestBehavior.AllowGet;

            _errorInfo = new AjaxRequestErrorInfo()
            {
                errorCode = errorCode,
                errorType = exceptionType,
                message = errorMsg
            };
            _iserror = true;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            AjaxRequestResult r = null;
            // A ready-made AjaxRequestResult passed as the value is sent as it is instead of being
            // wrapped again.
            if (_obj is AjaxRequestResult)
                r = ((AjaxRequestResult)_obj);
            else
            {
                r = new AjaxRequestResult();
                if (!_iserror)
                    r.value = _obj;
                else
                    r.error = _errorInfo;
            }

            new JsonSerializer().Serialize(context.HttpContext.Response.Output, r);
            //调用base.ExecuteResult(context)，避免IIS返回HTTP 500.0错误
            base.ExecuteResult(context);
        }


    }
}
