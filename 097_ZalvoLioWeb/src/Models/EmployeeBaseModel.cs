using System;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Staff detail fields with no validation attributes, so length and format checks fall to
    /// whoever saves the data.
    /// </summary>
    [Serializable]
    public class EmployeeBaseModel
    {
        /// <summary>
        /// 性别类型ID
        /// </summary>
        public string Gender { get; set; }
        /// <summary>
        /// 生日
        /// </summary>
        public DateTime? Birthday{ get; set; }
        /// <summary>
        /// 是否领取工资
        /// </summary>
        public int? IsSL{ get; set; }
        /// <summary>
        /// 职务
        /// </summary>
        public string Duty { get; set; }
        /// <summary>
        ///第二己方指定
        /// </summary>
        public string Field2{ get; set; }
        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email{ get; set; }
        /// <summary>
        /// 座机
        /// </summary>
        public string Telephone{ get; set; }
        /// <summary>
        /// 传数
        /// </summary>
        public string Fax{ get; set; }
        /// <summary>
        /// 第一己方指定
        /// </summary>
        public string Field1{ get; set; }
        /// <summary>
        /// 手机
        /// </summary>
        public string MobilePhone{ get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Description{ get; set; }
        /// <summary>
        /// 改进
        /// </summary>
        public string Improvement{ get; set; }
        /// <summary>
        /// 工作描述
        /// </summary>
        public string WorkDescription{ get; set; } 
       
    }
}
