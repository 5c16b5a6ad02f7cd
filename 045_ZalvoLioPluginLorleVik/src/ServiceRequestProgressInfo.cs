using System;
using System.Collections.Generic;
using ZalvoLio.Model;
namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// One progress entry of a service request; ServiceRequestId links it to ServiceRequestInfo.Id.
    /// </summary>
    public class ServiceRequestProgressInfo
    {
        /// <summary>
        /// 前端辨别 增加还是修改
        /// </summary>
        public Boolean IsUpdate { get; set; }
        /// <summary>
        /// 进度编号
        /// </summary>
        public String Id { get; set; }
        /// <summary>
        /// 服务请求单的Id
        /// </summary>
        public int ServiceRequestId { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateDate { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 创建人Id
        /// </summary>
        public string CreatorTypeId { get; set; }
        /// <summary>
        /// 进度描述
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 进度类型
        /// </summary>
        public ServiceRequestProgressSourceType SourceType { get; set; }
        
        public string SourceTypeId { get; set; }

        public List<AnnexInfo> AnnexList { get; set; }
    }
}
