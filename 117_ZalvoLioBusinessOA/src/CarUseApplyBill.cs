/*
 * Holds one car-use request bill and, when built from a database row, fills its fields and works
 * out an execution state that is derived at construction time rather than read from a column. The
 * row constructor reads columns through a field reader, taking the applicant fields from the
 * Employee* columns. It then walks a fixed order of checks: cancellation, approval, actual return,
 * and finally the current clock against the planned use window and the car status. The resulting
 * state is also turned into display text in ExecuteStateName. Both values reflect DateTime.Now at
 * the moment the object was built and go stale if it is kept.
 */
using System;
using ZalvoLio.Model;
using System.Data;
using System.Data.Common;
using ZalvoLio.Common;
using ZalvoLio.Common.Exception;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Resources;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// Extends the subject-bearing bill base, which supplies inherited members this class relies
    /// on, such as CheckState used in the state derivation.
    /// </summary>
    public class CarUseApplyBill : BillBaseInfoWithSubject
    {
        /// <summary>
        /// 车辆
        /// </summary>
        public int CarID { get; set; }

        /// <summary>
        /// 车牌
        /// </summary>
        public string CarPlateNumber { get; set; }

        /// <summary>
        /// 用车时间
        /// </summary>
        public DateTime? StartUseDate { get; set; }

        /// <summary>
        /// 预计结束时间
        /// </summary>
        public DateTime? PredictReturnDate { get; set; }

        /// <summary>
        /// 实际结束时间
        /// </summary>
        public DateTime? ActualReturnDate { get; set; }

        /// <summary>
        /// 申请人
        /// </summary>
        public string ApplicantTypeID { get; set; }

        /// <summary>
        /// 申请人
        /// </summary>
        public string ApplicantName { get; set; }

        /// <summary>
        /// 所在部门
        /// </summary>
        public string ApplicantDeptTypeID { get; set; }

        /// <summary>
        /// 所在部门
        /// </summary>
        public string ApplicantDeptName { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        public string ApplicantPhone { get; set; }

        /// <summary>
        /// 司机编号
        /// </summary>
        public string DriverTypeID { get; set; }

        /// <summary>
        /// 司机
        /// </summary>
        public string DriverName { get; set; }

        /// <summary>
        /// 联系方式
        /// </summary>
        public string DriverPhone { get; set; }

        /// <summary>
        /// 出发地
        /// </summary>
        public string StartLocation { get; set; }

        /// <summary>
        /// 目的地
        /// </summary>
        public string EndLocation { get; set; }

        /// <summary>
        /// 预计里程
        /// </summary>
        public decimal? PredictDistance { get; set; }

        /// <summary>
        /// 实际里程
        /// </summary>
        public decimal? ActualDistance { get; set; }

        /// <summary>
        /// 预计费用
        /// </summary>
        public decimal? PredictCost { get; set; }

        /// <summary>
        /// 费用
        /// </summary>
        public decimal? ActuaCost { get; set; }

        /// <summary>
        /// 审核或者签字状态
        /// </summary>
        public int? SignOrCheckState { get; set; }

        /// <summary>
        /// 是否已取消
        /// </summary>
        public bool IsCancel { get; set; }

        /// <summary>
        /// 取消原因
        /// </summary>
        public string CancelRemark { get; set; }

        /// <summary>
        /// Execution state set by the row constructor; assigning it by hand does not update
        /// ExecuteStateName.
        /// </summary>
        public CarUseApplyBillExecuteStateType ExecuteStateType { get; set; }

        /// <summary>
        /// Display text of ExecuteStateType, filled only by the row constructor.
        /// </summary>
        public string ExecuteStateName { get; set; }

        /// <summary>
        /// 车辆状态
        /// </summary>
        public int? CarStatus { get; set; }

        /// <summary>
        /// 最后一次修改人
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// 最后一次修改人编号
        /// </summary>
        public string EditorTypeID { get; set; }

        /// <summary>
        /// 还车人编号
        /// </summary>
        public string ReturnEmployeeTypeID { get; set; }

        /// <summary>
        /// 还车人
        /// </summary>
        public string ReturnName { get; set; }

        /// <summary>
        /// Leaves all fields at their defaults; no execution state is derived.
        /// </summary>
        public CarUseApplyBill()
        {
        }

        /// <summary>
        /// The row goes to the base constructor first, so inherited fields such as CheckState are
        /// already set when the state checks below read them.
        /// </summary>
        public CarUseApplyBill(DataRow row)
            : base(row)
        {
            // A null row is still handed to the base constructor, but this class's own fields then
            // stay at their defaults.
            if (row != null)
            {
                // One reader serves every column lookup below.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // CarID is not nullable, so a row whose CarID is null makes .Value throw
                // InvalidOperationException instead of yielding zero.
                this.CarID = reader.ReadInt("CarID").Value;
                this.CarPlateNumber = reader.ReadString("CarPlateNumber");
                this.StartUseDate = reader.ReadDateTime("StartUseDate");
                this.PredictReturnDate = reader.ReadDateTime("PredictReturnDate");
                this.ActualReturnDate= reader.ReadDateTime("ActualReturnDate");
                // The applicant fields are read from Employee* columns, matching the aliases the
                // car-use select query returns; renaming either side breaks the mapping.
                this.ApplicantTypeID = reader.ReadString("EmployeeTypeID");
                this.ApplicantName = reader.ReadString("EmployeeName");
                this.ApplicantDeptTypeID = reader.ReadString("EmployeeDeptTypeID");
                this.ApplicantDeptName = reader.ReadString("EmployeeDeptName");
                this.ApplicantPhone = reader.ReadString("EmployeePhone");
                this.DriverTypeID = reader.ReadString("DriverTypeID");
                this.DriverName = reader.ReadString("DriverName");
                this.DriverPhone = reader.ReadString("DriverPhone");
                this.StartLocation = reader.ReadString("StartLocation");
                this.EndLocation = reader.ReadString("EndLocation");
                this.PredictDistance = reader.ReadDecimal("PredictDistance");
                this.ActualDistance = reader.ReadDecimal("ActualDistance");
                this.PredictCost = reader.ReadDecimal("PredictCost");
                this.ActuaCost = reader.ReadDecimal("ActuaCost");
                this.SignOrCheckState = reader.ReadInt("SignOrCheckState");
                this.CancelRemark = reader.ReadString("CancelRemark");
                this.CarStatus = reader.ReadInt("CarStatus");
                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.EditorName = reader.ReadString("EditorName");
                this.ReturnName = reader.ReadString("ReturnName");
                this.ReturnEmployeeTypeID = reader.ReadString("ReturnEmployeeTypeID");

                // Only a stored true sets IsCancel; false or a null column both leave it at its
                // default false.
                if (reader.ReadBool("IsCancel") == true) this.IsCancel = reader.ReadBool("IsCancel").Value;
                // The checks run in priority order: a cancelled bill is Cancel whatever else
                // holds, an unapproved one is NotStart, and an approved one with an actual return
                // date is ReturnBack before any dates are compared. One missing either planned
                // date falls to Unknow.
                if (this.IsCancel==true) this.ExecuteStateType = CarUseApplyBillExecuteStateType.Cancel;
                else if (this.CheckState != CheckStateType.CheckPass) this.ExecuteStateType = CarUseApplyBillExecuteStateType.NotStart;
                else if (this.ActualReturnDate.HasValue) this.ExecuteStateType = CarUseApplyBillExecuteStateType.ReturnBack;
                else if (this.StartUseDate.HasValue && this.PredictReturnDate.HasValue)
                {
                    // Read once so both comparisons below use the same instant.
                    DateTime now = DateTime.Now;
                    // Window bounds are inclusive: a now equal to StartUseDate or to
                    // PredictReturnDate counts as inside the window.
                    if (now < this.StartUseDate.Value) this.ExecuteStateType = CarUseApplyBillExecuteStateType.NotStart;
                    else if (now >= this.StartUseDate.Value && now <= this.PredictReturnDate.Value)
                    {
                        // Inside the window, CarStatus 0 gives CanNotExcute and 1 gives Runing;
                        // null or any other value gives Unknow.
                        switch (this.CarStatus)
                        {
                            case 0: ExecuteStateType= CarUseApplyBillExecuteStateType.CanNotExcute; break;
                            case 1: this.ExecuteStateType = CarUseApplyBillExecuteStateType.Runing; break;
                            default:this.ExecuteStateType = CarUseApplyBillExecuteStateType.Unknow; break;
                        }
                    }
                    else
                    {
                        // Past PredictReturnDate with no actual return, e.g. use planned 09:00 to
                        // 17:00 and now 18:00: CarStatus 1 gives NoReturnBack, CarStatus 0 gives
                        // NoExecute, anything else Unknow.
                        switch (this.CarStatus)
                        {
                            case 0: ExecuteStateType = CarUseApplyBillExecuteStateType.NoExecute; break;
                            case 1: this.ExecuteStateType = CarUseApplyBillExecuteStateType.NoReturnBack; break;
                            default: this.ExecuteStateType = CarUseApplyBillExecuteStateType.Unknow; break;
                        }
                    }                
                }
                else this.ExecuteStateType = CarUseApplyBillExecuteStateType.Unknow;

                // Runs after every branch has set ExecuteStateType, so the name always matches the
                // final state.
                this.ExecuteStateName = this.ExecuteStateType.GetNamedEnumItemDisplayName();
            }

        }
    }
}
