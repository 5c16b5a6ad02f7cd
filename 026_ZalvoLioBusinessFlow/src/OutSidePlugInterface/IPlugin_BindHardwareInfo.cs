using System.Data;

namespace ZalvoLio.OutSidePlugInterface
{
    /// <summary>
    /// 绑定硬件（MAC）登录限制插件
    /// </summary>
    public interface IPlugin_BindHardwareInfo
    {
        /// <summary>
        /// 检查用户登录限制，返回含 code 列的行
        /// </summary>
        DataRow CheckLoginLimit(string employeeTypeID, bool isWorkday, bool isMobile, string mac);

        /// <summary>
        /// 绑定 MAC，device：1 电脑，2 手机
        /// </summary>
        void AddMac(string employeeTypeID, string mac, int device);
    }
}
