/*
 * Query conditions for the SMS list: a send-date range and a sender, on top of the paging fields
 * of FilterBaseWithPager.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（SmsFilter）
    /// </summary>
    [Serializable]
    public class SmsFilter : FilterBaseWithPager
    {
        public DateTime? EndSendDate { get; set; }

        public string SenderTypeId { get; set; }

        public DateTime? StartSendDate { get; set; }
    }
}
