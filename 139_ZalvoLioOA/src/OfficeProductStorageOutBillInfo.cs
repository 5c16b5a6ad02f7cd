/*
 * Holds an office-supply requisition bill: the applicant's time, identity, name and department, on
 * top of the subject bill fields from the base class. Both constructors call init first, so every
 * string starts non-null and the time starts at the current moment. The row constructor then
 * overwrites those defaults with column values.
 */
using System;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 办公用品领用单信息
    /// </summary>
    public class OfficeProductStorageOutBillInfo : BillBaseInfoWithSubject
    {
        #region public属性

        /// <summary> 申请时间 </summary>
        public DateTime ApplicantTime { get; set; }

        /// <summary> 申请人标识 </summary>
        public string ApplicantTypeID { get; set; }

        /// <summary> 申请人姓名 </summary>
        public string ApplicantName { get; set; }

        /// <summary> 申请人所属部门标识 </summary>
        public string ApplicantDepartmentTypeID { get; set; }

        /// <summary> 申请人所属部门名称 </summary>
        public string ApplicantDepartmentName { get; set; }

        /// <summary> CRM申请时间 </summary>
        public string CRMApplicantTime
        {
            // Computed on each read from ApplicantTime and formatted by CRMBusinessUtil. It has no
            // setter and follows any later change to ApplicantTime.
            get { return CRMBusinessUtil.ToCRMDateTime(ApplicantTime); }
        }

        #endregion public属性

        #region private方法

        private void init()
        {
            ApplicantTime = System.DateTime.Now;
            ApplicantTypeID = String.Empty;
            ApplicantName = String.Empty;
            ApplicantDepartmentTypeID = String.Empty;
            ApplicantDepartmentName = String.Empty;
        }

        #endregion private方法

        #region 构造函数

        public OfficeProductStorageOutBillInfo() 
        {
            init();
        }

        public OfficeProductStorageOutBillInfo(DataRow row) : base(row)
        {
            init();
            // With a null row, the base constructor still receives it, and every field keeps its
            // init default.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                {
                    // A null ApplicantTime column leaves the DateTime.Now default from init in
                    // place instead of DateTime.MinValue.
                    var nullableValue = reader.ReadDateTime("ApplicantTime");
                    if (nullableValue.HasValue)
                    {
                        ApplicantTime = nullableValue.Value;
                    }
                }
                ApplicantTypeID = reader.ReadString("ApplicantTypeID");
                ApplicantName = reader.ReadString("ApplicantName");
                ApplicantDepartmentTypeID = reader.ReadString("ApplicantDepartmentTypeID");
                ApplicantDepartmentName = reader.ReadString("ApplicantDepartmentName");
            }
        }

        #endregion 构造函数

    }
}
