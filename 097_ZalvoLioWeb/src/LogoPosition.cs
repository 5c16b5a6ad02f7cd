namespace ZalvoLio.Web
{
    /// <summary>
    /// Logo出现的位置
    /// </summary>
    public enum LogoPosition
    {
        /// <summary>
        /// 登录界面
        /// </summary>
        Login = 0,

        /// <summary>
        /// 主界面
        /// </summary>
        MainPage
    }
}
