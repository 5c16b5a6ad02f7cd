namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 权限对象所属类型
    /// </summary>
    public enum InterunitCircleRightObjectType
    {
        /// <summary>
        /// 个人权限
        /// </summary>
        User = 1,
        /// <summary>
        /// 组权限
        /// </summary>
        Group = 2,
        CommunityMember = 3,
    }
}
