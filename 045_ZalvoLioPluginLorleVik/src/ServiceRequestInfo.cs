using System;
using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.LorleVik
{
    /// <summary>
    /// 服务请求类
    /// </summary>
    public class ServiceRequestInfo
    {
        /// <summary>
        /// 客户产品规格
        /// </summary>
        public string ProductStandard { get; set; }

        #region 用于呈现权限的属性
        /// <summary>
        /// Nullable so that an unset permission check stays distinct from an explicit false.
        /// </summary>
        public Boolean? CurrentUserIsAssigner { get; set; }

        public string ServiceTypeId { get; set; }
        #endregion 

        /// <summary>
        /// Nullable so that an unset result stays distinct from an explicit false.
        /// </summary>
        public Boolean? ServiceIsOk { get; set; }

        /// <summary>
        /// Value type, so a new request reads as 0 until a key is assigned.
        /// </summary>
        public Int32 Id { get; set; }

        public DateTime CreateDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string CreatorTypeId { get; set; }

        /// <summary>
        /// 小区
        /// </summary>
        public string InterunitTypeId { get; set; }

        /// <summary>
        /// 业主
        /// </summary>
        public string LinkManTypeId { get; set; }

        /// <summary>
        /// 地点
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// 问题类型
        /// </summary>
        public string QuestionStyleTypeId { get; set; }

        /// <summary>
        /// 问题描述
        /// </summary>
        public string QuestionDescription { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public ServiceRequestStatusType Status { get; set; }

        /// <summary>
        /// 派工对象
        /// </summary>
        public string DistributionEmployeeTypeId { get; set; }

        /// <summary>
        /// 派工对象名称
        /// </summary>
        public string DistributionEmployeeName { get; set; }

        /// <summary>
        /// 服务人员Id
        /// </summary>
        public string ExcutorTypeID { get; set; }

        /// <summary>
        /// 服务人员名称
        /// </summary>
        public string ExcutorName { get; set; }

        /// <summary>
        /// 经度
        /// </summary>
        public Single Longitude { get; set; }

        /// <summary>
        /// 纬度
        /// </summary>
        public Single Latitude { get; set; }

        /// <summary>
        /// GPS经度
        /// </summary>
        public Single GpsLongitude { get; set; }

        /// <summary>
        /// GPS纬度
        /// </summary>
        public Single GpsLatitude { get; set; }

        /// <summary>
        /// 小区产品Id
        /// </summary>
        public Int32 InterunitProductId { get; set; }

        /// <summary>
        /// 用户评价时间
        /// </summary>
        public DateTime? EvaluateDate { get; set; }

        /// <summary>
        /// 服务品质
        /// </summary>
        public Int32 ServiceQualityId { get; set; }

        /// <summary>
        /// 评价备注
        /// </summary>
        public string EvaluateRemark { get; set; }

        /// <summary>
        /// 附加产品
        /// </summary>
        public string ExtendProductName { get; set; }

        /// <summary>
        /// 审批纪录Id
        /// </summary>
        public int MID { get; set; }

        #region 展示属性
        /// <summary>
        /// 小区名称
        /// </summary>
        public string InterunitName { get; set; }
        /// <summary>
        /// 联系人姓名
        /// </summary>
        public string LinkManName { get; set; }
        /// <summary>
        /// 联系人手机
        /// </summary>
        private string _mobile;
        /// <summary>
        /// The setter falls back to LinkManMobilePhone when given null, empty or whitespace, so
        /// LinkManMobilePhone must be assigned before this property or the fallback copies null.
        /// </summary>
        public string LinkManMobie
        {
            get
            {
                return this._mobile;
            }
            set
            {
                // Whitespace-only input counts as empty here, so "  " is replaced by the landline
                // value rather than stored.
                if (string.IsNullOrWhiteSpace(value))
                {
                    this._mobile = this.LinkManMobilePhone;
                }
                else
                {
                    this._mobile = value;
                }
            }
        }
        /// <summary>
        /// 联系人座机
        /// </summary>
        public string LinkManMobilePhone { get; set; }
        /// <summary>
        /// 小区地址
        /// </summary>
        public string InterunitAddress { get; set; }
        /// <summary>
        /// 小区产品
        /// </summary>
        public string ProductName { get; set; }
        /// <summary>
        /// 问题类型
        /// </summary>
        public string QuestionStyleName { get; set; }
        /// <summary>
        /// 状态名称
        /// </summary>
        public string StatusName
        {
            // Read-only and computed on each read from the Description attribute of Status, for
            // example Completed gives "处理完成"; a value with no enum member falls back to its number
            // as text.
            get { return CommunityEntityTool.GetEnumDescription(this.Status); }
        }
        /// <summary>
        /// 判断是否外独派工
        /// </summary>
        public bool IsOutEmployee { get; set; }
        /// <summary>
        /// 服务品质名称
        /// </summary>
        public string ServiceQualityName { get; set; }
        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreatorName { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }
        /// <summary>
        /// 部门Id
        /// </summary>
        public string DepartmentTypeId { get; set; }
        #endregion
        /// <summary>
        /// Null until assigned; callers must check before iterating.
        /// </summary>
        public List<AnnexInfo> AnnexList { get; set; }

        public string ExtendProductTypeId { get; set; }
        
    }
}
