/*
 * Models bills that go through approval, and the filter objects used to query them. BillBaseInfo
 * holds the shared fields: ID, creator, check and sign states, and timestamps. Its parameterless
 * constructor sets defaults, and its DataRow constructor overwrites them from columns.
 * BillBaseInfoWithSubject adds a subject, and CarUseApplyBill adds vehicle-use details. Each
 * constructor level runs after its base has read the same row, so CarUseApplyBill can use the
 * already-loaded CheckState when it derives an execution state from cancellation, the return date,
 * the planned time window and CarStatus. The filter classes only carry optional criteria on top of
 * FilterBaseWithPager.
 */
using ZalvoLio.BLL;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using System;
using System.Collections;
using System.Data;
using ZalvoLio.Model;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 用车申请单/备件领用单等相关表单的基类
    /// </summary>
    public class BillBaseInfo
    {
        /// <summary>
        /// Both lookup tables are fetched from the shared named-enum dictionary each time an
        /// instance is created. CheckStateName and SignStateName look them up by enum member name.
        /// </summary>
        private Hashtable CHECKSTATETYPE_DICT = (Hashtable)UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["CheckStateType"];
        private Hashtable SIGNSTATE_DICT = (Hashtable)UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["SignActionType"];

        /// <summary>
        /// Stays null until a row supplies it, so a bill built with the parameterless constructor
        /// has no ID.
        /// </summary>
        public int? ID
        {
            get;
            set;
        }

        public string Remark
        {
            get;
            set;
        }

        public string CreatorTypeID
        {
            get;
            set;
        }

        public string CreatorName
        {
            get;
            set;
        }

        public CheckStateType CheckState
        {
            get;
            set;
        }

        /// <summary>
        /// 审核状态的数值（CheckStateType 的值）
        /// </summary>
        public int CheckStateCode
        {
            get { return (int)this.CheckState; }
        }

        public string CheckStateName
        {
            get
            {
                // The key is the member name from ToString(), so CheckStateType.CheckPass looks up
                // "CheckPass". A value with no entry yields an empty string instead of throwing;
                // this includes an undefined number cast from the database, whose ToString() is
                // just the digits.
                if (!CHECKSTATETYPE_DICT.ContainsKey(this.CheckState.ToString())) { return string.Empty; }
                return CHECKSTATETYPE_DICT[this.CheckState.ToString()].ToString();
            }
        }

        public SignActionType SignState
        {
            get;
            set;
        }

        public string SignStateName
        {
            get
            {
                // Same lookup as CheckStateName, but against the sign-action table; a missing key
                // gives an empty string.
                if (!SIGNSTATE_DICT.ContainsKey(this.SignState.ToString())) { return string.Empty; }
                return SIGNSTATE_DICT[this.SignState.ToString()].ToString();
            }
        }

        public DateTime CreateTime
        {
            get;
            set;
        }

        public string CrmCreateTime
        {
            get
            {
                // Computed on every read and not cached, so it follows later changes to
                // CreateTime.
                return CRMBusinessUtil.ToCRMDateTime(this.CreateTime, false);
            }
        }

        public DateTime? LastModifyTime
        {
            get;
            set;
        }

        public string CrmLastModifyTime
        {
            get
            {
                // LastModifyTime may be null; the value is passed straight to ToCRMDateTime, which
                // decides the resulting text.
                return CRMBusinessUtil.ToCRMDateTime(this.LastModifyTime, false);
            }
        }

        public BillBaseInfo()
        {
            this.Remark = string.Empty;
            this.CreatorTypeID = string.Empty;
            this.CreatorName = string.Empty;
            // A new bill is stamped with the local current time, starts as CheckBefore and
            // NotSigned, and has empty rather than null strings. ID and LastModifyTime stay null.
            this.CreateTime = DateTime.Now;
            this.CheckState = CheckStateType.CheckBefore;
            this.SignState = SignActionType.NotSigned;
        }

        public BillBaseInfo(DataRow row)
            : this()
        {
            // Because this() ran first, the guarded reads of CheckState, SignState and CreateTime
            // keep their defaults when the column is null. The string fields take whatever the
            // reader returns, and a null row leaves every default in place.
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.ID = sqlReader.ReadInt("ID");
                this.Remark = sqlReader.ReadString("Remark");
                this.CreatorTypeID = sqlReader.ReadString("CreatorTypeID");
                this.CreatorName = sqlReader.ReadString("CreatorName");
                // ReadInt is called twice, once to test for null and once to take the value. The
                // value is cast without a range check, so any stored integer becomes a
                // CheckStateType even when no member matches it.
                if (sqlReader.ReadInt("CheckState") != null)
                {
                    this.CheckState = (CheckStateType)sqlReader.ReadInt("CheckState").Value;
                }
                if (sqlReader.ReadInt("SignState") != null)
                {
                    this.SignState = (SignActionType)sqlReader.ReadInt("SignState").Value;
                }
                DateTime? createTime = sqlReader.ReadDateTime("CreateTime");
                if (createTime != null)
                {
                    this.CreateTime = createTime.Value;
                }
                // Copied without a guard, so a null column leaves LastModifyTime null.
                this.LastModifyTime = sqlReader.ReadDateTime("LastModifyTime");
            }
        }
    }

    /// <summary>
    /// 带有主题的单据详细信息
    /// </summary>
    public class BillBaseInfoWithSubject : BillBaseInfo
    {
        /// <summary>
        /// 主题
        /// </summary>
        public string Subject
        {
            get;
            set;
        }

        public BillBaseInfoWithSubject()
            : base()
        {
            // Only this parameterless path sets Subject to empty; the row constructor below leaves
            // Subject null when row is null.
            this.Subject = string.Empty;
        }

        public BillBaseInfoWithSubject(DataRow row)
            : base(row)
        {
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                // The base constructor has already filled the shared fields from the same row.
                // This level creates its own reader and adds only Subject.
                this.Subject = sqlReader.ReadString("Subject");
            }
        }
    }

    /// <summary>
    /// 用车申请单
    /// </summary>
    public class CarUseApplyBill : BillBaseInfoWithSubject
    {
        /// <summary>
        /// Implicitly runs the base parameterless constructors, so CheckBefore, NotSigned and an
        /// empty Subject apply. ExecuteStateType keeps the enum's zero value and ExecuteStateName
        /// stays null.
        /// </summary>
        public CarUseApplyBill()
        {
        }

        public CarUseApplyBill(DataRow row)
            : base(row)
        {
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);

                // Taking .Value means the row must carry a non-null CarID; otherwise the nullable
                // throws InvalidOperationException.
                this.CarID = sqlReader.ReadInt("CarID").Value;
                this.CarPlateNumber = sqlReader.ReadString("CarPlateNumber");
                this.StartUseDate = sqlReader.ReadDateTime("StartUseDate");
                this.PredictReturnDate = sqlReader.ReadDateTime("PredictReturnDate");
                this.ActualReturnDate = sqlReader.ReadDateTime("ActualReturnDate");
                // The applicant properties are filled from the Employee* columns, so the query
                // that feeds this row must supply those column names.
                this.ApplicantTypeID = sqlReader.ReadString("EmployeeTypeID");
                this.ApplicantName = sqlReader.ReadString("EmployeeName");
                this.ApplicantDeptTypeID = sqlReader.ReadString("EmployeeDeptTypeID");
                this.ApplicantDeptName = sqlReader.ReadString("EmployeeDeptName");
                this.ApplicantPhone = sqlReader.ReadString("EmployeePhone");
                this.DriverTypeID = sqlReader.ReadString("DriverTypeID");
                this.DriverName = sqlReader.ReadString("DriverName");
                this.DriverPhone = sqlReader.ReadString("DriverPhone");
                this.StartLocation = sqlReader.ReadString("StartLocation");
                this.EndLocation = sqlReader.ReadString("EndLocation");
                this.PredictDistance = sqlReader.ReadDecimal("PredictDistance");
                this.ActualDistance = sqlReader.ReadDecimal("ActualDistance");
                this.PredictCost = sqlReader.ReadDecimal("PredictCost");
                this.ActuaCost = sqlReader.ReadDecimal("ActuaCost");
                this.SignOrCheckState = sqlReader.ReadInt("SignOrCheckState");
                this.CancelRemark = sqlReader.ReadString("CancelRemark");
                // CarStatus must be read before the execution-state block, because the switches
                // below branch on it.
                this.CarStatus = sqlReader.ReadInt("CarStatus");

                #region 计算执行状态
                {
                    bool? tempIsCancel = sqlReader.ReadBool("IsCancel");
                    // A null IsCancel column is treated as not cancelled.
                    // When it is null or false, IsCancel keeps its default of false.
                    if (tempIsCancel == true)
                    {
                        this.IsCancel = sqlReader.ReadBool("IsCancel").Value;
                    }

                    // The branches are tried in order and the first match wins. Cancellation
                    // overrides everything, any check state other than CheckPass gives NotStart,
                    // and a recorded ActualReturnDate gives ReturnBack. Only non-cancelled,
                    // CheckPass, unreturned bills reach the time-window tests.
                    if (this.IsCancel)
                    {
                        this.ExecuteStateType = CarUseApplyBillExecuteStateType.Cancel;
                    }
                    else if (this.CheckState != CheckStateType.CheckPass)
                    {
                        this.ExecuteStateType = CarUseApplyBillExecuteStateType.NotStart;
                    }
                    else if (this.ActualReturnDate != null)
                    {
                        this.ExecuteStateType = CarUseApplyBillExecuteStateType.ReturnBack;
                    }
                    else if (this.StartUseDate != null && this.PredictReturnDate != null)
                    {
                        // Both dates are non-null here, and the result depends on the clock when
                        // the row is loaded; it is not refreshed later. Example with StartUseDate
                        // 09:00 and PredictReturnDate 17:00: at 08:00 the state is NotStart. At
                        // 10:00, where the window includes both ends, CarStatus 1 gives Runing and
                        // 0 gives CanNotExcute. At 18:00, CarStatus 1 gives NoReturnBack and 0
                        // gives NoExecute.
                        if (DateTime.Now < this.StartUseDate)
                        {
                            this.ExecuteStateType = CarUseApplyBillExecuteStateType.NotStart;
                        }
                        else if (DateTime.Now >= this.StartUseDate && DateTime.Now <= this.PredictReturnDate)
                        {
                            // A null CarStatus matches neither case and falls to default, giving
                            // Unknow, as does any value other than 0 or 1.
                            switch (this.CarStatus)
                            {
                                case 0: this.ExecuteStateType = CarUseApplyBillExecuteStateType.CanNotExcute; break;
                                case 1: this.ExecuteStateType = CarUseApplyBillExecuteStateType.Runing; break;
                                default: this.ExecuteStateType = CarUseApplyBillExecuteStateType.Unknow; break;
                            }
                        }
                        else
                        {
                            switch (this.CarStatus)
                            {
                                case 0: this.ExecuteStateType = CarUseApplyBillExecuteStateType.NoExecute; break;
                                case 1: this.ExecuteStateType = CarUseApplyBillExecuteStateType.NoReturnBack; break;
                                default: this.ExecuteStateType = CarUseApplyBillExecuteStateType.Unknow; break;
                            }
                        }
                    }
                    else
                    {
                        // Reached when the bill is not cancelled, has CheckPass and has no
                        // ActualReturnDate, but StartUseDate or PredictReturnDate is missing.
                        this.ExecuteStateType = CarUseApplyBillExecuteStateType.Unknow;
                    }
                    // The display name is resolved once here; setting ExecuteStateType afterwards
                    // does not update ExecuteStateName.
                    this.ExecuteStateName = EnumNameConvert.GetNamedEnumItemDisplayName(this.ExecuteStateType);
                }
                #endregion
            }
        }

        public int CarID
        {
            get;
            set;
        }

        public string CarPlateNumber
        {
            get;
            set;
        }

        public DateTime? StartUseDate
        {
            get;
            set;
        }

        public DateTime? PredictReturnDate
        {
            get;
            set;
        }

        public DateTime? ActualReturnDate
        {
            get;
            set;
        }

        public string ApplicantTypeID
        {
            get;
            set;
        }

        public string ApplicantName
        {
            get;
            set;
        }

        public string ApplicantDeptTypeID
        {
            get;
            set;
        }

        public string ApplicantDeptName
        {
            get;
            set;
        }

        public string ApplicantPhone
        {
            get;
            set;
        }

        public string DriverTypeID
        {
            get;
            set;
        }

        public string DriverName
        {
            get;
            set;
        }

        public string DriverPhone
        {
            get;
            set;
        }

        public string StartLocation
        {
            get;
            set;
        }

        public string EndLocation
        {
            get;
            set;
        }

        public decimal? PredictDistance
        {
            get;
            set;
        }

        public decimal? ActualDistance
        {
            get;
            set;
        }

        public decimal? PredictCost
        {
            get;
            set;
        }

        public decimal? ActuaCost
        {
            get;
            set;
        }

        public int? SignOrCheckState
        {
            get;
            set;
        }

        public bool IsCancel
        {
            get;
            set;
        }

        public string CancelRemark
        {
            get;
            set;
        }

        public CarUseApplyBillExecuteStateType ExecuteStateType
        {
            get;
            set;
        }

        public string ExecuteStateName
        {
            get;
            set;
        }

        public int? CarStatus
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Query criteria for car maintenance bills, on top of the paging base. Ranges are given as
    /// separate lower and upper bounds (MaintainDate_Start/_End, PredictCost_Min/_Max,
    /// CreateTimeMin/Max), and each bound is nullable on its own.
    /// </summary>
    public class CarMaintainBillFilter : FilterBaseWithPager
    {
        public CarMaintainBillFilter()
        {
        }

        public int? CarID
        {
            get;
            set;
        }

        public CheckStateType? CheckState
        {
            get;
            set;
        }

        /// <summary>
        /// 执行状态
        /// </summary>
        public CarMaintainBillExecuteStateType? ExecuteStateType
        {
            get;
            set;
        }

        public DateTime? MaintainDate_Start
        {
            get;
            set;
        }

        public DateTime? MaintainDate_End
        {
            get;
            set;
        }

        public decimal? PredictCost_Min
        {
            get;
            set;
        }

        public decimal? PredictCost_Max
        {
            get;
            set;
        }

        public CarMaintainType? MaintainType
        {
            get;
            set;
        }

        public string CreatorTypeID
        {
            get;
            set;
        }

        public string HandPersonTypeID
        {
            get;
            set;
        }

        public string DeptTypeID
        {
            get;
            set;
        }

        public DateTime? CreateTimeMin
        {
            get;
            set;
        }

        public DateTime? CreateTimeMax
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Criteria made of a product ID, a nullable OfficeProductBillType and a nullable
    /// StartTime/EndTime pair, on top of the paging base.
    /// </summary>
    public class OutAndInStorageFilter : FilterBaseWithPager
    {
        public OutAndInStorageFilter()
        {
        }

        public string ProductTypeID
        {
            get;
            set;
        }

        public OfficeProductBillType? BillType
        {
            get;
            set;
        }

        public DateTime? StartTime
        {
            get;
            set;
        }

        public DateTime? EndTime
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Shared criteria for office-product bills, inherited by OfficeProductStorageOutBillFilter.
    /// The check and sign states are nullable, so either can be left unset.
    /// </summary>
    public class OfficeProductBillFilter : FilterBaseWithPager
    {
        public OfficeProductBillFilter()
        {
        }

        public CheckStateType? CheckState
        {
            get;
            set;
        }

        public SignActionType? SignState
        {
            get;
            set;
        }

        public string CreatorTypeID
        {
            get;
            set;
        }

        public DateTime? StartCreateTime
        {
            get;
            set;
        }

        public DateTime? EndCreateTime
        {
            get;
            set;
        }

        public string ProductTypeID
        {
            get;
            set;
        }

        public string DepartmentTypeID
        {
            get;
            set;
        }

        public string CurrentUserTypeID
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Adds an applicant ID and an applicant-time pair to every criterion of
    /// OfficeProductBillFilter.
    /// </summary>
    public class OfficeProductStorageOutBillFilter : OfficeProductBillFilter
    {
        public OfficeProductStorageOutBillFilter()
        {
        }

        public string ApplicantTypeID
        {
            get;
            set;
        }

        public DateTime? StartApplicantTime
        {
            get;
            set;
        }

        public DateTime? EndApplicantTime
        {
            get;
            set;
        }
    }
}
