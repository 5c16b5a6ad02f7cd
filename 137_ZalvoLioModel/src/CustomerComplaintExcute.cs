/*
 * Not marked [Serializable]; its three values are set by the caller, and nothing here checks them.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户投诉（客户预警）的处理：一条处理记录（CRM_InterunitAlertHandle），并把该预警标为已处理
    /// </summary>
    public class CustomerComplaintExcute
    {
        public int AlterID { get; set; }

        public string CreatorTypeID { get; set; }

        public string Content { get; set; }
    }
}
