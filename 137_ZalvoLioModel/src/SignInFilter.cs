using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 签到信息查询实体
    /// </summary>
    public class SignInFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 获取或设置 最后一次签到时间
        /// </summary>
        public DateTime? LastCreateDate { get; set; }
        /// <summary>
        /// 获取或设置 创建人
        /// </summary>
        public string LastCreator { get; set; }
        /// <summary>
        /// 获取或设置 创建人
        /// </summary>
        public string Creator { get; set; }

        /// <summary>
        /// 获取或设置 开始日期
        /// </summary>
        public DateTime? BeginDate { get; set; }
        /// <summary>
        /// 获取或设置 结束日期
        /// </summary>
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// 获取或设置 部门
        /// </summary>
        public string Department { get; set; }
        /// <summary>
        /// 获用户组ID
        /// </summary>
        public int? UserGroup { get; set; }
        /// <summary>
        /// 指定搜索范围
        /// </summary>
        public SignInRageType SignInRange { get; set; }

        /// <summary>
        /// 初始化SignInFilter的新实例
        /// </summary>
        public SignInFilter()
        {
        }
    }
}
