namespace ZalvoLio.Model
{
    /// <summary>
    /// 登录硬件类型（CRM_LoginHandware.HardwareType）：登录时按登录终端（LoginStyle）记录
    /// </summary>
    public enum Enum_HardwareType
    {
        /// <summary>
        /// 苹果手机
        /// </summary>
        Apple = (int)LoginStyle.Iphone
    }
}
