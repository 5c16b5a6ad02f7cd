using System;

namespace ZalvoLio.Common.Exception
{
    /// <summary>
    /// Backed by byte, so every code lies in 0 to 255; Unkonw is 0x64, that is 100.
    /// </summary>
    public enum CustomExceptionType : byte
    {
        /// <summary>
        /// 业务逻辑错误
        /// </summary>
        BusinessException = 0,
        /// <summary>
        /// 编程错误
        /// </summary>
        ProgramException = 1,
        /// <summary>
        /// 权利范围错误
        /// </summary>
        RightException = 2,
        /// <summary>
        /// 无效调用: a message-only error sent by CrmJsonResult (code -1)
        /// </summary>
        INVALID_USE = 3,
        /// <summary>
        /// Ajax自定义错误: an error with the caller's own code sent by CrmJsonResult
        /// </summary>
        AJAX_CUSTOME_ERROR = 4,
        /// <summary>
        /// 未知错误
        /// </summary>
        Unkonw = 0x64,
        Business,
        OtherExceptoin,
        ServiceError,
        WebAPPError,
        SystemException
    }
}
