using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 用户身份验证错误类型
    /// </summary>
    [Serializable]
    public enum UserAuthenticationErrorType
    {
        /// <summary>
        /// 未找到操作员
        /// </summary>
        NotFindOperator = 1,

        /// <summary>
        /// 账号或密码不正确
        /// </summary>
        AccountOrPWDError = 2,

        /// <summary>
        /// 禁止登录
        /// </summary>
        IsLockLogin = 3
    }
}
