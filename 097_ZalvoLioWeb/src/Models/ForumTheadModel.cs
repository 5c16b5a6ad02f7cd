using System;
using System.ComponentModel.DataAnnotations;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Status, OrderOfSign and WayOfSendMessage hold numeric codes as strings, with the code lists
    /// in their summaries; comparisons must therefore use strings such as "1" and not ints. Only
    /// SerialNumber is marked Required. DataType 0 marks a post and 1 marks a vote. LockedPassword
    /// is only meaningful when Locked is 1.
    /// </summary>
    [Serializable]
    public class ForumTheadModel
    {
        /// <summary>
        /// 论坛帖子编号
        /// </summary>
        [Required]
        public string SerialNumber {get;set;}
        /// <summary>
        /// 发帖人类型编号
        /// </summary>
        public string CreatorTypeID { get; set; }
        /// <summary>
        /// 帖子状态（0为公开，1为加锁，2为屏蔽,3为邮寄发送,为4发送整理过）
        /// </summary>
        public string Status { get; set; }
        /// <summary>
        /// 帖子风格
        /// </summary>
        public string Style { get; set; }
        /// <summary>
        /// 主题
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 签收顺序类型,1顺序 2逆序 3随意
        /// </summary>
        public string OrderOfSign { get; set; }
        /// <summary>
        /// 获取发送谁消息的类型,1自己 2域空间 3域空间用户 4全部域空间用户 5系统 6系统用户 7全部系统用户 8公共域空间 9公共域空间用户
        /// </summary>
        public string WayOfSendMessage { get; set; }
        /// <summary>
        /// 分类1编号
        /// </summary>
        public string Classification1 { get; set; }
        /// <summary>
        /// 分类2编号
        /// </summary>
        public string Classification2 { get; set; }
        /// <summary>
        /// 分类3编号
        /// </summary>
        public string Classification3 { get; set; }
        /// <summary>
        /// 所属部门
        /// </summary>
        public string Department { get; set; }
        /// <summary>
        /// 部门级别方位
        /// </summary>
        public int? DepartmentRange {get;set;}
        /// <summary>
        /// 类型标记（0为帖子，1为投票）
        /// </summary>
        public int? DataType { get; set; }
        /// <summary>
        /// 上级类型
        /// </summary>
        public string ParentTypeID { get; set; }
        /// <summary>
        /// 表情
        /// </summary>
        public int? Emotion {get;set;}
        /// <summary>
        /// 1为加密 ,0为不加密
        /// </summary>
        public int? Locked {get;set;}
        /// <summary>
        /// 加密密码
        /// </summary>
        public string LockedPassword { get; set; }
        /// <summary>
        /// 创建IP
        /// </summary>
        public string CreateIP {get;set;}
    }
}
