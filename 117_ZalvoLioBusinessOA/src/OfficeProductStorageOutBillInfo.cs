/*
 * Describes a requisition bill. BillBaseInfoWithSubject supplies the subject and the shared bill
 * fields, and this class adds the application time, applicant, applicant department and last
 * editor. init() sets defaults in both constructors. The DataRow constructor runs init() after
 * base(row), then reads this class's columns from the same row. CRMApplicantTime formats
 * ApplicantTime each time it is read.
 */
using System;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 【办公用品管理系统】物品领用单的基本信息
    /// </summary>
    public class OfficeProductStorageOutBillInfo : BillBaseInfoWithSubject
    {
        #region 属性集

        #region 申请时间
        /// <summary>
        /// 申请时间
        /// </summary>
        public DateTime ApplicantTime { get; set; }
        #endregion

        #region CRM 申请时间
        /// <summary>
        /// CRM申请时间
        /// </summary>
        public string CRMApplicantTime
        {
            get
            {
                // Computed on every read, so it follows later changes to ApplicantTime.
                return CRMBusinessUtil.ToCRMDateTime(ApplicantTime, false);
            }
        }
        #endregion

        #region 申请人
        /// <summary>
        /// 申请人
        /// </summary>
        public string ApplicantTypeID { get; set; }
        #endregion

        #region 申请人姓名
        /// <summary>
        /// 申请人姓名
        /// </summary>
        public string ApplicantName { get; set; }
        #endregion

        #region 申请人部门
        /// <summary>
        /// 申请人部门
        /// </summary>
        public string ApplicantDepartmentTypeID { get; set; }
        #endregion

        #region 申请人部门名称
        /// <summary>
        /// 申请人部门名称
        /// </summary>
        public string ApplicantDepartmentName { get; set; }
        #endregion

        #region 最后修改者名
        /// <summary>
        /// 最后修改者名
        /// </summary>
        public string EditorName { get; set; }
        #endregion

        #region 最后修改者TypeID
        /// <summary>
        /// 最后修改者TypeID
        /// </summary>
        public string EditorTypeID { get; set; }
        #endregion

        #endregion

        #region 构造函数
        #region 初始化
        /// <summary>
        /// 初始化
        /// </summary>
        private void init()
        {
            // EditorName and EditorTypeID are not defaulted here, so they stay null in the
            // parameterless constructor.
            ApplicantTime = DateTime.Now;
            ApplicantTypeID = string.Empty;
            ApplicantName = string.Empty;
            ApplicantDepartmentTypeID = string.Empty;
            ApplicantDepartmentName = string.Empty;
        }
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        public OfficeProductStorageOutBillInfo()
        {
            // Runs after BillBaseInfoWithSubject(), so the shared defaults and an empty Subject
            // are already set.
            init();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public OfficeProductStorageOutBillInfo(System.Data.DataRow row)
            : base(row)
        {
            // init() runs after base(row) and resets only this class's fields, so the shared
            // columns already read are kept.
            init();
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // ApplicantTime keeps the current-time default when the column is null.
                DateTime? dtValue = reader.ReadDateTime("ApplicantTime");

                if (dtValue != null)
                {
                    ApplicantTime = dtValue.Value;
                }

                // The applicant and editor strings below take ReadString's result directly,
                // replacing any default from init().
                ApplicantTypeID = reader.ReadString("ApplicantTypeID");

                ApplicantName = reader.ReadString("ApplicantName");

                ApplicantDepartmentTypeID = reader.ReadString("ApplicantDepartmentTypeID");

                ApplicantDepartmentName = reader.ReadString("ApplicantDepartmentName");
                EditorTypeID = reader.ReadString("EditorTypeID");

                EditorName = reader.ReadString("EditorName");
            }
        }
        #endregion
    }
}
