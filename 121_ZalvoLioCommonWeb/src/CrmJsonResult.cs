/*
 * JSON action result that always writes an AjaxRequestResult envelope with Newtonsoft.Json instead
 * of the base JsonResult serializer. Constructors fix at creation whether the result is a value or
 * an error: exceptions and the string or code constructors fill _errorInfo and set _iserror, while
 * any other object is kept in _obj. ExecuteResult builds the envelope from that state, or sends an
 * AjaxRequestResult passed in unchanged.
 */
using System;
using System.Web.Mvc;
using ZalvoLio.Common.Util;
using Newtonsoft.Json ;
using ZalvoLio.Common.Exception;

namespace ZalvoLio.Common.Web
{
    public class CrmJsonResult:JsonResult
    {
        private AjaxRequestErrorInfo _errorInfo = null;
        private bool _iserror = false;
        private Object _obj = null;
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="obj"></param>
        public CrmJsonResult(object obj):base()
        {
            // AllowGet stops the base ExecuteResult from rejecting GET requests.
            this.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            // CrmCustomException is tested first so its code and type are kept. A plain exception
            // keeps only its message, leaving errorCode 0 from the AjaxRequestErrorInfo
            // constructor. null falls to the value branch.
            if (obj is Common.Exception.CrmCustomException)
            {
                CrmCustomException ce = (CrmCustomException)obj;
                _iserror = true;
                _errorInfo = new AjaxRequestErrorInfo()
                {
                    errorCode = ce.ErrorCode,
                    errorType = ce.ExceptionType,
                    message = ce.Message
                };
            }
            else if (obj is System.Exception)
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

        /// <summary>
        /// A string argument binds here rather than to the object constructor, giving an error with
        /// code -1 and type AJAX_CUSTOME_ERROR.
        /// </summary>
        public CrmJsonResult(String errorMsg)
            : this(errorMsg, -1)
        { 
        
        }

        public CrmJsonResult(String errorMsg, int errorCode)
            : this(errorMsg, errorCode, CustomExceptionType.AJAX_CUSTOME_ERROR) { }

        public CrmJsonResult(ZalvoLio.Common.Exception.CrmCustomException exception):
            this(exception.Message,exception.ErrorCode,exception.ExceptionType){}

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="errorMsg"></param>
        /// <param name="errorCode"></param>
        public CrmJsonResult(String errorMsg, int errorCode,CustomExceptionType exceptionType  )
        {
            this.JsonRequestBehavior = JsonRequestBehavior.AllowGet;
            this._errorInfo = new AjaxRequestErrorInfo
            {
                errorCode = errorCode,
                errorType = exceptionType ,
                message = errorMsg,
            };
            _iserror = true;
        }

        public override void ExecuteResult(ControllerContext context)
        {
            AjaxRequestResult reqResult = null;
            // An AjaxRequestResult passed as the value is sent as is, so it is not wrapped a
            // second time.
            if (this._obj is AjaxRequestResult)
            {
                reqResult = (AjaxRequestResult)this._obj;
            }
            else
            {
                reqResult = new AjaxRequestResult();
                if (!_iserror)
                {
                    reqResult.value = _obj;
                }
                else
                {
                    reqResult.error = this._errorInfo;
                }
            }
            JsonSerializer js = new JsonSerializer();
            js.Serialize(context.HttpContext.Response.Output, reqResult);
            // Data is never set, so the base call writes no body; it only applies ContentType and
            // ContentEncoding to the response.
            base.ExecuteResult(context);
        }

    }
}
