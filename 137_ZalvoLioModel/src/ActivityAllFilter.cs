using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表查询条件（ActivityAllFilter）
    /// </summary>
    [Serializable]
    public class ActivityAllFilter
    {
        public string ChvDelFlag { get; set; }

        public string ChvDepartment { get; set; }

        public string ChvInterunitTypeID { get; set; }

        public string ChvKeywords { get; set; }

        public SignStateType? ChvSignState { get; set; }

        public string ChvSortField { get; set; }

        public CheckStateType? ChvStatus { get; set; }

        public string ChvStyle { get; set; }

        public CrmBizObjectType CoObjectType { get; set; }

        public string CoObjectTypeId { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public DateTime? DtmDateLowerLimit { get; set; }

        public DateTime? DtmDateUpperLimit { get; set; }

        public string EmployeeTypeID { get; set; }

        public string IntClassification1 { get; set; }

        public string IntClassification2 { get; set; }
    }
}
