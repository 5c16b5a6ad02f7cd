/*
 * Thrown for business-rule errors. Each public constructor chains to the three-argument one, which
 * tags the kind as CustomExceptionType.BusinessException for the base class.
 */
using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Common.Exception
{
    /// <summary>
    /// 业务逻辑错误, shown to the user as it is.
    /// </summary>
    [Serializable]
    public class BusinessException : CrmCustomException
    {
        /// <summary>
        /// With no detail given, no Detail entry is stored and ErrorCode becomes -1.
        /// </summary>
        public BusinessException(string message)
            : this(message, null, -1)
        {
        }

        public BusinessException(string message, string detail)
            : this(message, detail, -1)
        {
        }

        public BusinessException(string message, string detail, int errorCode)
            : base(message, detail, errorCode, CustomExceptionType.BusinessException)
        {
        }

        /// <summary>
        /// Used by deserialization; the base class reads ErrorCode and ExceptionType back.
        /// </summary>
        protected BusinessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
