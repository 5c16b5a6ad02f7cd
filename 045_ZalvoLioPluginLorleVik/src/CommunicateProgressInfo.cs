using System;
using ZalvoLio.Model;
namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 实体类CommunicateProgressInfo 
    /// </summary>
    public class CommunicateProgressInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 联络单编号
        /// </summary>
        public int CommunicateId { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// 地址/默认地址取手机物理地址
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public float? Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public float? Latitude { get; set; }

        /// <summary>
        /// GPS纬度
        /// </summary>
        public float? GpsLatitude { get; set; }


        /// <summary>
        /// GPS经度
        /// </summary>
        public float? GpsLongitude { get; set; }

        /// <summary>
        /// 业务对象类型（客户/小区）
        /// </summary>
        public CrmBizObjectType? ObjectType { get; set; }

        /// <summary>
        /// 业务对象编号
        /// </summary>
        public string ObjectTypeId { get; set; }

        /// <summary>
        /// 业务对象联系人
        /// </summary>
        public string ObjectSubject { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreaterTypeId { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreaterName { get; set; }
    }
}
