using System;
using System.Runtime.Serialization;

namespace ZalvoLio.Frame.Const
{
    #region 产品注册
    /// <summary>
    ///产品注册信息
    /// </summary>
    [DataContract]
    public class ProductRegisterInfo
    {
        /// <summary>
        /// 公司名称
        /// </summary>
        [DataMember]
        public string CompanyName { get; set; }
        /// <summary>
        /// 地址
        /// </summary>
        [DataMember]
        public string Address { get; set; }
        /// <summary>
        /// 邮编
        /// </summary>
        [DataMember]
        public string PostCode { get; set; }
        /// <summary>
        /// 所在行业
        /// </summary>
        [DataMember]
        public string Industry { get; set; }
        /// <summary>
        /// 所在区域
        /// </summary>
        [DataMember]
        public string Area { get; set; }
        /// <summary>
        /// 公司网站
        /// </summary>
        [DataMember]
        public string Hompage { get; set; }
        /// <summary>
        /// 公司专管员
        /// </summary>
        [DataMember]
        public string DutyName { get; set; }
        /// <summary>
        /// 公司专管员电话
        /// </summary>
        [DataMember]
        public string DutyTel { get; set; }
        /// <summary>
        /// 公司专管员电子邮箱
        /// </summary>
        [DataMember]
        public string DutyEmail { get; set; }
        /// <summary>
        /// 公司专管员移动电话
        /// </summary>
        [DataMember]
        public string DutyMobile { get; set; }
        /// <summary>
        /// 财务联系人
        /// </summary>
        [DataMember]
        public string FaName { get; set; }
        /// <summary>
        /// 财务联系人电话
        /// </summary>
        [DataMember]
        public string FaTel { get; set; }
        /// <summary>
        /// 财务联系人电子邮箱
        /// </summary>
        [DataMember]
        public string FaEmail { get; set; }
        /// <summary>
        /// 财务联系人移动电话
        /// </summary>
        [DataMember]
        public string FaMobile { get; set; }
        /// <summary>
        /// 加密锁号码
        /// </summary>
        [DataMember]
        public string DogNo { get; set; }
        /// <summary>
        /// 已有单号数量
        /// </summary>
        [DataMember]
        public int? OpCount { get; set; }
        /// <summary>
        /// 代理商
        /// </summary>
        [DataMember]
        public string Agent { get; set; }
        /// <summary>
        /// 付款日期
        /// </summary>
        [DataMember]
        public DateTime? BuyTime { get; set; }
        /// <summary>
        /// 产品金额
        /// </summary>
        [DataMember]
        public double? BuyPrice { get; set; }
        /// <summary>
        /// 收货人
        /// </summary>
        [DataMember]
        public string Linkman { get; set; }
        /// <summary>
        /// 收货人电话
        /// </summary>
        [DataMember]
        public string CompanyTel { get; set; }
        /// <summary>
        /// 发送IP
        /// </summary>
        [DataMember]
        public string IpAddress { get; set; }
        /// <summary>
        /// 发送人
        /// </summary>
        [DataMember]
        public string Sender { get; set; }
        /// <summary>
        /// 接收人
        /// </summary>
        [DataMember]
        public string Receiver { get; set; }
        /// <summary>
        /// 激活码
        /// </summary>
        [DataMember]
        public string ActiveCode { get; set; }
        /// <summary>
        /// 发送日期
        /// </summary>
        [DataMember]
        public DateTime? SendTime { get; set; }
        /// <summary>
        /// 是否已读
        /// </summary>
        [DataMember]
        public bool? IsRead { get; set; }
        /// <summary>
        /// 是否已处理
        /// </summary>
        [DataMember]
        public bool? IsHandle { get; set; }
        /// <summary>
        /// 是否软锁发送
        /// </summary>
        [DataMember]
        public bool? IsSoft { get; set; }
        /// <summary>
        /// 授权文件
        /// </summary>
        [DataMember]
        public string AuthFileInfo { get; set; }
        /// <summary>
        /// 应用标识
        /// </summary>
        [DataMember]
        public string AppTag { get; set; }
        /// <summary>
        /// 注册时硬件信息
        /// </summary>
        [DataMember]
        public string HandwareInfo { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        [DataMember]
        public string Comment { get; set; }
    }
    /// <summary>
    /// 锁服务注册结果信息
    /// </summary>
    [DataContract]
    public class HardDogRegisterResult
    {
        /// <summary>
        /// 注册错误代码
        /// </summary>
        [DataMember]
        public int ErrCode { get; set; }
        /// <summary>
        /// 注册错误提示信息
        /// </summary>
        [DataMember]
        public string ErrMsg { get; set; }
        /// <summary>
        /// 单位所在区域
        /// </summary>
        [DataMember]
        public string AreaCode { get; set; }

        /// <summary>
        /// 服务器端是否已读
        /// </summary>
        [DataMember]
        public int isRead { get; set; }
    }
    #endregion
}
