/*
 * Carries the conditions as plain properties with no logic. Region1Id to Region4Id are nullable,
 * so any of them can be left unset, while Level is a plain int that is 0 unless set.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户新增分析的查询条件
    /// </summary>
    public class InterunitAddAnalysisFilter
    {
        public string StyleTypeId { get; set; }

        public string TempletId { get; set; }

        public DateTime? StartCreateDate { get; set; }

        public DateTime? EndCreateDate { get; set; }

        public string Department { get; set; }

        public string ManagerTypeID { get; set; }

        public string CurrUserTypeID { get; set; }

        public string StyleType { get; set; }

        public int? Region1Id { get; set; }

        public int? Region2Id { get; set; }

        public int? Region3Id { get; set; }

        public int? Region4Id { get; set; }

        public int Level { get; set; }
    }
}
