using System;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 服务请求列表筛选类（分页，TotalCount 由查询回填；附近列表用经纬度）
    /// </summary>
    public class ServiceRequestFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 部门编号
        /// </summary>
        public string DepartmentStyleTypeId { get; set; }
        /// <summary>
        /// 问题类型编号
        /// </summary>
        public string QuestionStyleTypeId { get; set; }
        /// <summary>
        /// 雇员编号
        /// </summary>
        public string EmployeeStyleTypeId { get; set; }
        /// <summary>
        /// 开始时间（列表查询必填）
        /// </summary>
        public DateTime? StartTime { get; set; }
        /// <summary>
        /// 结束时间（列表查询必填）
        /// </summary>
        public DateTime? EndTime { get; set; }
        /// <summary>
        /// 往来单位编号（前缀匹配）
        /// </summary>
        public string InterunitStyleTypeId { get; set; }
        /// <summary>
        /// 产品编号（前缀匹配）
        /// </summary>
        public string ProductStyleTypeId { get; set; }
        /// <summary>
        /// 服务请求状态（ServiceRequestStatusType 的值，为空不限）
        /// </summary>
        public int? RequestServiceState { get; set; }
        /// <summary>
        /// 派工人编号
        /// </summary>
        public string DistributionEmployeeTypeId { get; set; }
        /// <summary>
        /// 执行人编号
        /// </summary>
        public string ExcutorTypeID { get; set; }
        /// <summary>
        /// 当前用户编号
        /// </summary>
        public string CurrentTypeId { get; set; }
        /// <summary>
        /// 经度
        /// </summary>
        public double? Longitude { get; set; }
        /// <summary>
        /// 纬度
        /// </summary>
        public double? Latitude { get; set; }
        /// <summary>
        /// 服务请求Id（附近列表中排除/定位的请求）
        /// </summary>
        public int? ServiceRequestId { get; set; }
        /// <summary>
        /// 问题类型名称（页面显示用）
        /// </summary>
        public string QuestionStyleTypeName { get; set; }
        /// <summary>
        /// 页面已加载到的页码（0 即从第1页起）
        /// </summary>
        public int LastPageIndex { get; set; }
    }
}
