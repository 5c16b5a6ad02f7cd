using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 员工验证错误信息分类
    /// </summary>
    [Serializable]
    public enum UserAuthenticationErrorType
    {
        /// <summary>
        /// 没有找到用户
        /// </summary>
        NotFindOperator=1,
        /// <summary>
        /// 密码错误
        /// </summary>
        AccountOrPWDError=2,
        /// <summary>
        /// 被锁定
        /// </summary>
        IsLockLogin=3,
        // 以下名称供 PubBusiness（036/048）使用：上面成员的别名
        NoEmployee = NotFindOperator,
        PasswordError = AccountOrPWDError,
        PwdWrong = AccountOrPWDError,
        Lock = IsLockLogin,
        UserInvalid = IsLockLogin,

    }
}
