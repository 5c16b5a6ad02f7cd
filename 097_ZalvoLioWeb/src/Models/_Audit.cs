using System;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 图片来源类型
    /// </summary>
    public enum ImageSourceType
    {
        /// <summary>
        /// 从系统相册中选取
        /// </summary>
        Album = 1,

        /// <summary>
        /// 通过摄像头直接拍照
        /// </summary>
        Camera = 2
    }

    /// <summary>
    /// 快速选择人员类型
    /// </summary>
    [Serializable]
    public enum SelectEmployeeType
    {
        /// <summary>
        /// 最近邮件联系人
        /// </summary>
        Recently,

        /// <summary>
        /// 公共通讯群组
        /// </summary>
        UserGroup,

        /// <summary>
        /// 部门基本
        /// </summary>
        Department,

        /// <summary>
        /// 全部
        /// </summary>
        All,
        TasAssessScore,
    }
}
