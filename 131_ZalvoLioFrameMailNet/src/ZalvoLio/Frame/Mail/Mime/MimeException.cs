/*
 * Defines the exception for mail content that cannot be parsed. MimeMessage.Load wraps the
 * parser's FormatException in it and keeps that exception as the inner one.
 */
using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Frame.Mail.Mime
{
    /// <summary>
    /// 邮件内容无法解析时抛出的异常
    /// </summary>
    [Serializable]
    public class MimeException : Exception
    {
        public MimeException(string message)
            : base(message)
        {
        }

        public MimeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// This constructor lets the [Serializable] exception be rebuilt when it is deserialized.
        /// </summary>
        protected MimeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
