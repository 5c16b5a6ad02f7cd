using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 缓存的用户信息变更通知
    /// </summary>
    public class CacheUserNotifyEventArgs : EventArgs
    {
        /// <summary>
        /// 更新的用户
        /// </summary>
        public LoginUserInfo User;

        /// <summary>
        /// 初始化一个<see cref="CacheUserNotifyEventArgs"/>类型的新实例
        /// </summary>
        /// <param name="curuser">更新的用户</param>
        public CacheUserNotifyEventArgs(LoginUserInfo curuser)
        {
            // Holds the reference as passed, so a null user reaches handlers unchanged and later
            // edits to the user are seen by them.
            this.User = curuser;
        }
    }
}
