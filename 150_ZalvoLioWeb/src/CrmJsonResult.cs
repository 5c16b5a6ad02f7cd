/*
 * Wraps either a success value or error details in an AjaxRequestResult envelope and writes it as
 * JSON to the response. The constructors decide between success and error, and fill either the
 * payload field or the error-info field. ExecuteResult later reads those fields and puts the
 * payload in value or the error in error, except that an AjaxRequestResult payload is written as
 * it is.
 */
using System;
using System.Web.Mvc;
using Newtonsoft.Json;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.Web;

namespace ZalvoLio.Web
{
	public class CrmJsonResult:JsonResult
	{
		bool _iserror;
        private AjaxRequestErrorInfo _errorInfo;
        private object _obj;
		/// <summary>
		/// Classifies obj: a CrmCustomException keeps its code, type and message, any other
		/// Exception keeps only its message, and everything else, including null, becomes the
		/// success payload.
		/// </summary>
		public CrmJsonResult(object obj)
		{
			this.JsonRequestBehavior=JsonRequestBehavior.AllowGet;
            if (obj is CrmCustomException)
            {
                CrmCustomException e = (CrmCustomException)obj;
                _iserror = true;
                _errorInfo = new AjaxRequestErrorInfo()
                {
                    errorCode = e.ErrorCode,
                    errorType = e.ExceptionType,
                    message = e.Message
                };
            }
            else if (obj is Exception)
            {
                _iserror = true;
                _errorInfo = new AjaxRequestErrorInfo()
                {
                    message = ((Exception)obj).Message
                };
            }
            else
            {
                _iserror = false;
                _obj = obj;
            }
		}
        /// <summary>
        /// The message-only overloads default to code -1 and ServiceError, and all of them funnel
        /// into the three-argument constructor, which always marks the result as an error.
        /// </summary>
        public CrmJsonResult(string errorMsg)
            : this(errorMsg, -1, CustomExceptionType.ServiceError) { }
        public CrmJsonResult(string errorMsg, int errorCode)
            : this(errorMsg, errorCode, CustomExceptionType.ServiceError) { }

        public CrmJsonResult(CrmCustomException exception)
            : this(exception.Message, exception.ErrorCode, exception.ExceptionType) { }


        public CrmJsonResult(string errorMsg, int errorCode, CustomExceptionType exceptionType)
        {
            this.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            _errorInfo = new AjaxRequestErrorInfo()
            {
                errorCode = errorCode,
                errorType = exceptionType,
                message = errorMsg
            };
			_iserror=true;
		}
		public override void ExecuteResult(ControllerContext context)
		{
            AjaxRequestResult result = null;
            // A ready-made AjaxRequestResult is serialized unchanged; this only happens on the
            // success path, because the error constructors leave _obj null.
            if (_obj is AjaxRequestResult)
                result =(AjaxRequestResult) _obj;
            else
            {
                result = new AjaxRequestResult();
                if (!_iserror)
                {
                    result.value = _obj;
                }
                else
                {
                    result.error = _errorInfo;
                }
            }
            JsonSerializer serializer=new JsonSerializer();
            serializer.Serialize(context.HttpContext.Response.Output, result);
            //采用jsonresult
            base.ExecuteResult(context);
            
			
		}

	}
}
