using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
	/// <summary>
    /// 用户性别 
    /// </summary>
    public enum WeixinSex
    {
        /// <summary>
        /// There is no converter, so the values are numbers: None 0, Male 1, FeMale 2. Reordering
        /// the members changes what each number means.
        /// </summary>
        None,//未知
        Male,//男
        FeMale//女
    }
	
	/// <summary>
    /// 成员关注状态 
    /// </summary>
    [Flags]
    public enum WeiXinUserStatusFilter
    {
        /// <summary>
        /// 全部
        /// </summary>
        All  = 0,
        /// <summary>
        /// 已关注
        /// </summary>
        Attention = 1,
        /// <summary>
        /// 已禁用
        /// </summary>
        Disable = 2,
        /// <summary>
        /// 未关注
        /// </summary>
        NoAttention  = 4
         
    }
}
