/*
 * Extends the paged filter base with the owner, an ID, a read flag and a mail type for mail list
 * queries.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（MailFilter）
    /// </summary>
    [Serializable]
    public class MailFilter : FilterBaseWithPager
    {
        public string EmployeeTypeID { get; set; }

        public string ID { get; set; }

        /// <summary>
        /// IsRead is a plain bool with no unset state, so unset and false are the same value.
        /// </summary>
        public bool IsRead { get; set; }

        public MailType MailType { get; set; }
    }
}
