/*
 * Raised when the user lacks a right. The constructors chain down to the three-argument one, which
 * marks the kind as CustomExceptionType.RightException.
 */
using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Common.Exception
{
    /// <summary>
    /// 权限不足错误.
    /// </summary>
    [Serializable]
    public class CrmRightException : CrmCustomException
    {
        /// <summary>
        /// Leaves out detail and uses -1 as the error code.
        /// </summary>
        public CrmRightException(string message)
            : this(message, null, -1)
        {
        }

        public CrmRightException(string message, string detail)
            : this(message, detail, -1)
        {
        }

        public CrmRightException(string message, string detail, int errorCode)
            : base(message, detail, errorCode, CustomExceptionType.RightException)
        {
        }

        /// <summary>
        /// Used by deserialization; the base class restores ErrorCode and ExceptionType.
        /// </summary>
        protected CrmRightException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
