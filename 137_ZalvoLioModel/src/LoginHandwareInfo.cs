/*
 * Maps one row that binds a user to a login device. The row constructor turns the stored integer
 * terminal kind into LoginStyle and replaces a null Id or terminal value with 0.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 用户登录硬件绑定(CRM_LoginHandware 的一行)
    /// </summary>
    public class LoginHandwareInfo
    {
        public int Id { get; set; }

        /// <summary>
        /// 职员TypeID
        /// </summary>
        public string UserTypeId { get; set; }

        /// <summary>
        /// 登录终端(库中存整数值)
        /// </summary>
        public LoginStyle HardwareType { get; set; }

        /// <summary>
        /// 硬件标识(设备号)
        /// </summary>
        public string HardwareId { get; set; }

        public LoginHandwareInfo()
        { }

        public LoginHandwareInfo(DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // Id is a plain int, so a null column reads as 0.
                Id = reader.ReadInt("Id") ?? 0;
                UserTypeId = reader.ReadString("UserTypeId");
                // The cast has no range check, so a stored number with no matching LoginStyle
                // member keeps that numeric value, and null gives (LoginStyle)0.
                HardwareType = (LoginStyle)(reader.ReadInt("HardwareType") ?? 0);
                HardwareId = reader.ReadString("HardwareId");
            }
        }
    }
}
