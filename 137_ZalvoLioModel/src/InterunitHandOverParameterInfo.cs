/*
 * Carries handover settings as plain properties: target employee, manager and user ids, the
 * numbered HandOverDepartment and HandOverDepartmentRange strings, a creation-date window kept as
 * strings, and IsHandOver flags named after kinds of records.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 查询参数（InterunitHandOverParameterInfo）
    /// </summary>
    [Serializable]
    public class InterunitHandOverParameterInfo
    {
        public string Comment { get; set; }

        public string HandOverDepartment { get; set; }

        public string HandOverDepartment1 { get; set; }

        public string HandOverDepartment2 { get; set; }

        public string HandOverDepartment4 { get; set; }

        public string HandOverDepartmentRange { get; set; }

        public string HandOverDepartmentRange1 { get; set; }

        public string HandOverDepartmentRange2 { get; set; }

        public string HandOverDepartmentRange3 { get; set; }

        public string HandOverDepartmentRange4 { get; set; }

        public bool IsHandOverActivity { get; set; }

        public bool IsHandOverArticle { get; set; }

        /// <summary>
        /// IsHandOverBusinessActivity and IsHandOverMyPlan are bool?, while the other flags are
        /// plain bool. Only these two can be left unset; the rest default to false.
        /// </summary>
        public bool? IsHandOverBusinessActivity { get; set; }

        public bool IsHandOverContract { get; set; }

        public bool IsHandOverFee { get; set; }

        public bool IsHandOverLinkMan { get; set; }

        public bool? IsHandOverMyPlan { get; set; }

        public bool IsHandOverMyTask { get; set; }

        public bool IsHandOverNotepaper { get; set; }

        public bool IsHandOverPrice { get; set; }

        public bool IsHandOverReport { get; set; }

        public bool IsHandOverSalesRegister { get; set; }

        public bool IsHandOverSalesTask { get; set; }

        public bool IsHandOverSchedule { get; set; }

        public bool IsHandOverService { get; set; }

        public bool IsHandOverUploadfile { get; set; }

        /// <summary>
        /// TargetEmployeeTypeID, TargetManagerTypeID, TargetUserTypeID1 and TargetUserTypeID2 are
        /// separate strings, and nothing here checks that they are set together.
        /// </summary>
        public string TargetEmployeeTypeID { get; set; }

        public bool IsHandOverGather { get; set; }

        public string HandOverDepartment3 { get; set; }

        public string TargetManagerTypeID { get; set; }

        public string TargetUserTypeID1 { get; set; }

        public string TargetUserTypeID2 { get; set; }

        /// <summary>
        /// StartCreateDate and EndCreateDate are strings, not DateTime, so their format is up to
        /// the code that fills and parses them.
        /// </summary>
        public string StartCreateDate { get; set; }

        public string EndCreateDate { get; set; }
    }
}
