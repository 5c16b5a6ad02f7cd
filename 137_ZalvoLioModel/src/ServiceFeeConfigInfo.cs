/*
 * Groups the employee entries of a service-fee configuration.
 */
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 服务费配置信息类
    /// </summary>
    public class ServiceFeeConfigInfo
    {
        /// <summary>
        /// 服务费配置员工列表
        /// </summary>
        public List<ServiceFeeConfigEmployeeInfo> ConfigEmployeeList { get; set; }


        public ServiceFeeConfigInfo()
        {
            // Starting with an empty list lets callers add entries without a null check.
            this.ConfigEmployeeList = new List<ServiceFeeConfigEmployeeInfo>();
        }
    }
}
