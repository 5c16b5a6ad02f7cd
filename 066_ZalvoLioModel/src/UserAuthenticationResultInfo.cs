using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 用户身份验证结果信息
    /// </summary>
    [Serializable]
    public class UserAuthenticationResultInfo
    {
        /// <summary>
        /// 初始化的新实例
        /// </summary>
        public UserAuthenticationResultInfo()
        {
            // Null means no error, that is the check passed; a set value names the reason it
            // failed.
            this.Error = null;
        }

        /// <summary>
        /// 错误类型
        /// </summary>
        public UserAuthenticationErrorType? Error { get; set; }
    }
}
