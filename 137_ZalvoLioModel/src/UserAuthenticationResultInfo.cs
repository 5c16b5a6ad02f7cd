/*
 * Serializable pair of an authenticated user and an optional error type.
 */
using System;

using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Model;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 用户验证结果,主要用于WebService序列化
    /// </summary>
    [Serializable()]
    public class UserAuthenticationResultInfo
    {
        /// <summary>
        /// 用户标识
        /// </summary>
        public LoginUserInfo User
        {
            get;
            set;
        }
        /// <summary>
        /// 错误原因
        /// </summary>
        public UserAuthenticationErrorType? Error
        {
            get;
            set;
        }

        /// <summary>
        /// Both start null, so a new result carries neither a user nor an error until the caller
        /// sets one.
        /// </summary>
        public UserAuthenticationResultInfo()
        {
            User = null;
            Error = null;
        }

    }

}
