using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Common.Exception
{
    /// <summary>
    /// 编程或数据访问错误; DAL code wraps DbException and unknown errors in it, carrying only the message.
    /// </summary>
    [Serializable]
    public class ProgramException : CrmCustomException
    {
        public ProgramException(string message)
            : this(message, null, -1)
        {
        }

        public ProgramException(string message, string detail)
            : this(message, detail, -1)
        {
        }

        public ProgramException(string message, string detail, int errorCode)
            : base(message, detail, errorCode, CustomExceptionType.ProgramException)
        {
        }

        protected ProgramException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
