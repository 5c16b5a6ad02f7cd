/*
 * Carries the conditions for an employee leak analysis: creator, department, employee and
 * sale-style ids, a start and end date, year, quarter, month and week. Unset DateTime and int
 * fields hold DateTime.MinValue and 0, since none is nullable.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（EmployeeLeakAnalyseFilter）
    /// </summary>
    [Serializable]
    public class EmployeeLeakAnalyseFilter
    {
        public string CreatorName { get; set; }

        public string Department { get; set; }

        public string EmployeeTypeID { get; set; }

        public DateTime EndDate { get; set; }

        public int Month { get; set; }

        public int Quarter { get; set; }

        public string SaleStyleTypeID { get; set; }

        public DateTime StartDate { get; set; }

        public string TaskStyle { get; set; }

        public string WeekDate { get; set; }

        public int Year { get; set; }
    }
}
