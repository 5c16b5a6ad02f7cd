/*
 * Query criteria for storage-in bills. It adds supplier and handler type ids and an optional pair
 * of registration times to the shared bill filter.
 */
using ZalvoLio.BLL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;

namespace ZalvoLio.OA
{
    public class OfficeProductStorageInBillFilter : OfficeProductBillFilter
    {
        /// <summary>
        /// 查询供应商类别ID
        /// </summary>
        public String SupplierTypeID {get ;set;}
        /// <summary>
        /// 查询经办人类别ID
        /// </summary>
        public String HandPersonTypeID { get; set; }

        /// <summary>
        /// 起始登记时间
        /// </summary>
        public DateTime? StartRegisterTime { get; set; }
        /// <summary>
        /// 结束登记时间
        /// </summary>
        public DateTime? EndRegisterTime { get; set; }
    }
}
