/*
 * Plain data holder for one licensed module: its type, its display name, the user limit from the
 * license configuration, and a user count that callers fill in from assignment records.
 */
using System;

namespace ZalvoLio.PubBusiness.ProductModules
{
    [Serializable]
    public class ModuleInfo
    {
        /// <summary>
        /// 模块类型
        /// </summary>
        public ZalvoLio.Frame.Const.SoftWareMoudle ModuleType
        {
            get;
            set;
        }
        /// <summary>
        /// 模块名称
        /// </summary>
        public string ModuleName
        {
            get;
            set;
        }
        /// <summary>
        /// 模块被配置的用户数
        /// </summary>
        public int UserCount
        {
            get;
            set;
        }
        /// <summary>
        /// 模块获得授权的最大用户数
        /// </summary>
        public int MaxUserCount
        {
            get;
            set;
        }
    }
}
