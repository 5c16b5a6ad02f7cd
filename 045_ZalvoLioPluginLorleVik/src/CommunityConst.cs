namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 社区常量
    /// </summary>
    public class CommunityConst
    {
        /// <summary>
        /// Key of the stored validation code; it must match between writer and reader.
        /// </summary>
        public const string conCommunityValidateCodeSession = "Community_ValidateCode_Session";

        /// <summary>
        /// 小区圈名称
        /// </summary>
        public const string WELNORENInterunitCircle = "WELNORENInterunitCircle";

        /// <summary>
        /// 验证码过期时间(单位：分钟)
        /// </summary>
        public const int ValidateCodeExpires = 2;
    }
}
