using System;

namespace ZalvoLio.Frame.Mail.Mime
{
    /// <summary>
    /// 解析邮件时的选项
    /// </summary>
    [Flags]
    public enum MimeOptions
    {
        /// <summary>
        /// 无
        /// </summary>
        None = 0,
        /// <summary>
        /// 不认识的媒体类型按原样保留，不当作错误
        /// </summary>
        UnknownMediaObjects = 1
    }
}
