/*
 * Extends the service record with attachment and product lists and with customer, registrant and
 * auditor names. The constructor sets nothing, so both lists stay null until a caller assigns
 * them.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ServiceInfoMobile:ServiceInfo
    {
        //附件列表
        public List<AnnexInfo> Annexs { get; set; }
        /// <summary>
        /// 客户产品
        /// </summary>
        public List<BillDetailProductInfo> ProductList { get; set; }
        /// <summary>
        /// 客户名称。
        /// </summary>
        public String Interunit { get; set; }

        /// <summary>
        /// 登记人姓名。
        /// </summary>
        public String Signed { get; set; }

        /// <summary>
        /// 审核人姓名。
        /// </summary>
        public String Auditor { get; set; }
        public ServiceInfoMobile()
        { }
    }
}
