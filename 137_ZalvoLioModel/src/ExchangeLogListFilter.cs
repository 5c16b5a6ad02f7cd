/*
 * Carries the list-search conditions for exchange and sales log records: parties, company,
 * creator, department, customer classifications and extra fields, date and amount ranges, and
 * audit states. The nullable date, amount and state conditions can be left out as null. Init
 * cleans every string condition in place, so it should run before the conditions are used in a
 * query.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ExchangeLogListFilter）
    /// </summary>
    [Serializable]
    public class ExchangeLogListFilter
    {
        public string Buyer { get; set; }

        public string CommonityName { get; set; }

        public string CompanyName { get; set; }

        public string Creator { get; set; }

        public DateTime? DateLowerLimit { get; set; }

        public DateTime? DateUpperLimit { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public string InterunitClassification1 { get; set; }

        public string InterunitClassification2 { get; set; }

        public string InterunitClassification3 { get; set; }

        public string InterunitClassification4 { get; set; }

        public string InterunitExpField1 { get; set; }

        public string InterunitExpField2 { get; set; }

        public string InterunitExpField3 { get; set; }

        public string InterunitStyle { get; set; }

        public string IsComplete { get; set; }

        public string Keywords { get; set; }

        public decimal? LowerSum { get; set; }

        public string Seller { get; set; }

        public string SortField { get; set; }

        public decimal? UpperSum { get; set; }

        // 以下供 096 的销售登记列表查询（SalesLogManagerDAL）使用
        public CrmBizObjectType ObjectA { get; set; }

        public string ObjectATypeID { get; set; }

        /// <summary>
        /// ObjectB is nullable but ObjectA is not, so ObjectA always has a value, which is the enum
        /// default when nothing is set.
        /// </summary>
        public CrmBizObjectType? ObjectB { get; set; }

        public string ObjectBTypeID { get; set; }

        public string ProductStyle { get; set; }

        public string HandlerTypeId { get; set; }

        public DateTime? GetMoneyDateLower { get; set; }

        public DateTime? GetMoneyDateUpper { get; set; }

        public CheckStateType? CheckState { get; set; }

        public SignStateType? SignState { get; set; }

        public bool IsAudit { get; set; }

        /// <summary>
        /// Cleans the text conditions before the query: null strings become empty, the others are
        /// trimmed and passed through ReplaceSqlInjectChar; other properties are left as they are.
        /// </summary>
        public void Init()
        {
            // The properties come from the runtime type, so string properties declared by a
            // subclass are cleaned too.
            foreach (PropertyInfo pi in this.GetType().GetProperties())
            {
                // Dates, decimals, enums and IsAudit are skipped, so a null there still means no
                // condition. Strings without a setter are skipped because SetValue on them would
                // throw.
                if (pi.PropertyType != typeof(string) || !pi.CanWrite)
                {
                    continue;
                }
                object value = pi.GetValue(this, null);
                // For example, Keywords of null becomes "" and " ab " is trimmed to "ab" before
                // ReplaceSqlInjectChar runs. After Init no string condition is null.
                pi.SetValue(this, value == null ? "" : value.ToString().Trim().ReplaceSqlInjectChar(), null);
            }
        }
    }
}
