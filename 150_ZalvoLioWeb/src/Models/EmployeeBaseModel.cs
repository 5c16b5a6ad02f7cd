using System;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 员工基础信息类
    /// </summary>
    [Serializable]
    public class EmployeeBaseModel
    {
        #region  MapIndex 用做Model使用
        /// <summary>
        ///  性别 0男     1女
        ///  String
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// null 生日
        ///  DateTime
        /// </summary>
        public DateTime? Birthday { get; set; }

        /// <summary>
        /// null 农历 0否  1 是
        /// </summary>
        public Int32? IsSL { get; set; }

        /// <summary>
        /// 职务
        /// </summary>
        public string Duty { get; set; }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        public string Field2 { get; set; }

        /// <summary>
        /// 电子邮件
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Telephone { get; set; }

        /// <summary>
        /// 传真
        /// </summary>
        public string Fax { get; set; }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        public string Field1 { get; set; }

        /// <summary>
        /// 手机
        /// </summary>
        public string MobilePhone { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 改进建议
        /// </summary>
        public string Improvement { get; set; }


        /// <summary>
        /// 工作描述   EmployeeB
        /// </summary>
        public string WorkDescription { get; set; }


        #endregion
    }
}
