using System;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤签收、签退配置权限
    /// </summary>
    [Flags]
    public enum ViewRightType
    {
        /// <summary>
        /// Flag values can be combined, e.g. Self | Department = 0x0003.
        /// </summary>
        None = 0,
        Self = 0x0001,//本人
        Department = 0x0002,//同部门
        All = 0x0004//所有人
    }

    /// <summary>
    /// 授权类型
    /// </summary>
    public enum RightType
    {
        User = 1,
        Group = 2
    }
}
