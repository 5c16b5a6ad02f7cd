using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Common.Exception
{
    /// <summary>
    /// CRM自定义异常的基类: the message is meant for the user, ErrorCode goes out with it (-1 when
    /// no code is given) and ExceptionType tells the kind of error.
    /// </summary>
    [Serializable]
    public abstract class CrmCustomException : System.Exception
    {
        /// <summary>
        /// 错误代码
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// 异常类别
        /// </summary>
        public CustomExceptionType ExceptionType { get; private set; }

        /// <param name="message">错误信息</param>
        /// <param name="detail">附加说明; kept in Data["Detail"] when given</param>
        /// <param name="errorCode">错误代码</param>
        /// <param name="exceptionType">异常类别</param>
        protected CrmCustomException(string message, string detail, int errorCode, CustomExceptionType exceptionType)
            : base(message)
        {
            ErrorCode = errorCode;
            ExceptionType = exceptionType;
            if (detail != null)
            {
                Data["Detail"] = detail;
            }
        }

        protected CrmCustomException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ErrorCode = info.GetInt32("ErrorCode");
            ExceptionType = (CustomExceptionType)info.GetByte("ExceptionType");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ErrorCode", ErrorCode);
            info.AddValue("ExceptionType", (byte)ExceptionType);
        }
    }
}
