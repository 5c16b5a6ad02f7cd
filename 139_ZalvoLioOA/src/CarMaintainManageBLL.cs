/*
 * Defines the car maintenance bill model, one row of a car fee listing, and a filter for that
 * listing, all built from DataRows returned by the data layer. CarMaintainBill reads a row like
 * the one CarMaintainManageDAL.SelectBill returns, whose column aliases match the names read here.
 * It then derives a subject line, and an execution state from cancellation, check state,
 * completion date, the planned date window and the car's status. CarFeeListInfo maps a fee row in
 * the same way. CarFeeListFilter only carries optional bounds and ids for querying fees, on top of
 * the paging its base provides.
 */
using System;
using System.Collections;
using System.Data;
using System.Transactions;
using ZalvoLio.BLL;
using ZalvoLio.DAL;
using ZalvoLio.Model;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.Exception;
using Resources = ZalvoLio.Common.Resources;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.OA
{
    /// <summary>
    /// Every criterion is nullable, and the cost and time criteria come in lower/upper pairs that
    /// can be set independently.
    /// </summary>
    public class CarFeeListFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 预计花费-小
        /// </summary>
        public decimal? PredictCost_Start{get;set;}

        /// <summary>
        /// 预计花费-大
        /// </summary>
        public decimal? PredictCost_End{get;set;}

        /// <summary>
        /// 责任人类型ID
        /// </summary>
        public string EmployeeTypeID{get;set;}

        /// <summary>
        /// 当前操作用户
        /// </summary>
        public string CurrentUserTypeID { get; set; }

        /// <summary>
        /// 车辆Id
        /// </summary>
        public int? CarID { get; set; }

        /// <summary>
        /// 费用类型
        /// </summary>
        public CarFeeType? FeeType { get; set; }

        /// <summary>
        /// 实际花费-小
        /// </summary>
        public decimal? ActuaCost_Start { get; set; }

        /// <summary>
        /// 实际花费-大
        /// </summary>
        public decimal? ActuaCost_End { get; set; }

        /// <summary>
        /// 起始时间
        /// </summary>
        public DateTime? StartTime{get;set;}
        /// <summary>
        /// 截止时间
        /// </summary>
        public DateTime? EndTime { get; set; }
    }


    /// <summary>
    /// The DataRow constructor fills the bill from a query row and computes its display fields. The
    /// parameterless one leaves everything at defaults so a caller can fill a bill to pass to
    /// CarMaintainManageDAL.InsertOrUpdate.
    /// </summary>
    public class CarMaintainBill:BillBaseInfoWithSubject
    {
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

        public CarMaintainType MaintainType
        {
            get;
            set;
        }

        /// <summary>
        /// Maps an enum member's name (not its number) to display text. It is fetched from the
        /// shared resource dictionary each time an instance is created.
        /// </summary>
        Hashtable MaintainType_Dict = (Hashtable)Resources.UILang.CrmCommonWidgets.NAMED_ENUMNAME_DICT["CarMaintainType"];

        public string MaintainTypeName
        {
            get;
            set;
        }

        public DateTime? MaintainStartDate
        {
            get;
            set;
        }

        public DateTime? MaintainEndDate
        {
            get;
            set;
        }

        public DateTime? ActualCompleteDate
        {
            get;
            set;
        }

        public string HandPersonTypeID
        {
            get;
            set;
        }

        public string HandPersonName
        {
            get;
            set;
        }

        public string HandPersonDeptTypeID
        {
            get;
            set;
        }

        public string HandPersonDeptName
        {
            get;
            set;
        }

        public string HandPersonPhone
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

        /// <summary>
        /// 审核|审批状态
        /// </summary>
        public int? SignOrCheckState
        {
            get;
            set;
        }

        /// <summary>
        /// 是否作废
        /// </summary>
        public bool IsCancel
        {
            get;
            set;
        }

        /// <summary>
        /// 作废原因
        /// </summary>
        public string CancelRemark
        {
            get;
            set;
        }

        /// <summary>
        /// 执行状态
        /// </summary>
        public CarMaintainBillExecuteStateType ExecuteStateType
        {
            get;
            set;
        }

        public string ExecuteStateName
        {
            get;
            set;
        }

        /// <summary>
        /// 车辆状态(0未出车1未回厂)
        /// </summary>
        public int? CarStatus
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public CarMaintainBill(DataRow row)
            : base(row)
        {
            // A null row, for example SelectBill finding no bill, leaves every property here at
            // its default; base(row) still receives the null.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // CarID and MaintainType must be present in the row: taking .Value of a null read
                // throws InvalidOperationException.
                this.CarID = reader.ReadInt("CarID").Value;
                this.CarPlateNumber = reader.ReadString("CarPlateNumber");
                this.MaintainType = (CarMaintainType)reader.ReadInt("MaintainType").Value;
                // The lookup key is the enum member name from ToString. A name missing from the
                // dictionary gives null, and the ToString call then throws.
                this.MaintainTypeName = MaintainType_Dict[this.MaintainType.ToString()].ToString();
                this.MaintainStartDate = reader.ReadDateTime("MaintainStartDate");
                this.MaintainEndDate = reader.ReadDateTime("MaintainEndDate");
                this.ActualCompleteDate = reader.ReadDateTime("ActualCompleteDate");
                this.HandPersonTypeID = reader.ReadString("HandPersonTypeID");
                this.HandPersonName = reader.ReadString("HandPersonName");
                this.HandPersonDeptTypeID = reader.ReadString("HandPersonDeptTypeID");
                this.HandPersonDeptName = reader.ReadString("HandPersonDeptName");
                this.HandPersonPhone = reader.ReadString("HandPersonPhone");
                this.DriverTypeID = reader.ReadString("DriverTypeID");
                this.DriverName = reader.ReadString("DriverName");
                this.DriverPhone = reader.ReadString("DriverPhone");
                this.PredictCost = reader.ReadDecimal("PredictCost");
                this.ActuaCost = reader.ReadDecimal("ActuaCost");
                this.SignOrCheckState = reader.ReadInt("SignOrCheckState");
                this.CancelRemark = reader.ReadString("CancelRemark");
                // IsCancel is only assigned when the column reads true, so it keeps its default
                // false otherwise.
                if (reader.ReadBool("IsCancel").Value)
                {
                    this.IsCancel = reader.ReadBool("IsCancel").Value;
                }
                this.CarStatus = reader.ReadInt("CarStatus");

                // With MaintainType Maintain the subject ends in "维修单"; every other type, not only
                // annual inspection, ends in "年检单". Example: "<creator> 于 <create time> 创建的维修单".
                this.Subject = string.Format("{0} 于 {1} 创建的{2}单"
                                            , this.CreatorName, CRMBusinessUtil.ToCRMDateTime(this.CreateTime, false), this.MaintainType==CarMaintainType.Maintain?"维修":"年检"
                                            );

                // The order of tests sets precedence: cancellation beats everything, an unpassed
                // check beats any dates, a recorded completion date beats the planned window, and
                // the window is used last.
                if(this.IsCancel)
                {
                    this.ExecuteStateType = CarMaintainBillExecuteStateType.Cancel;
                }
                else if (this.CheckState != CheckStateType.CheckPass)
                {
                    this.ExecuteStateType = CarMaintainBillExecuteStateType.NotStart;
                }
                else if (ActualCompleteDate.HasValue)
                {
                    this.ExecuteStateType = CarMaintainBillExecuteStateType.Completed;
                }
                else if (this.MaintainStartDate != null && this.MaintainEndDate != null)
                {
                    // Local time is compared with the stored planned dates; both window ends are
                    // inclusive.
                    DateTime now = DateTime.Now;

                    if (now < this.MaintainStartDate.Value)
                    {
                        this.ExecuteStateType = CarMaintainBillExecuteStateType.NotStart;
                    }
                    else if (now >= this.MaintainStartDate.Value && now <= this.MaintainEndDate.Value)
                    {
                        // Inside the window the car's status decides: 0 gives CanNotExcute, 1
                        // gives Runing, and null or any other value gives Unknow.
                        switch (CarStatus)
                        {
                            case 0:
                                this.ExecuteStateType = CarMaintainBillExecuteStateType.CanNotExcute;
                                break;
                            case 1:
                                this.ExecuteStateType = CarMaintainBillExecuteStateType.Runing;
                                break;
                            default:
                                this.ExecuteStateType = CarMaintainBillExecuteStateType.Unknow;
                                break;
                        }
                    }
                    else
                    {
                        // This branch is reached only after the end date, since earlier times were
                        // handled above. Example: window on the 1st to the 3rd, now the 5th,
                        // CarStatus 1, so the state is NoReturnBack; CarStatus 0 would give
                        // NoExecute.
                        switch (CarStatus)
                        {
                            case 0:
                                this.ExecuteStateType = CarMaintainBillExecuteStateType.NoExecute;
                                break;
                            case 1:
                                this.ExecuteStateType = CarMaintainBillExecuteStateType.NoReturnBack;
                                break;
                            default:
                                this.ExecuteStateType = CarMaintainBillExecuteStateType.Unknow;
                                break;
                        }
                    }
                }
                else
                {
                    // An approved, uncompleted bill missing either planned date cannot be placed
                    // in time, so it is Unknow.
                    this.ExecuteStateType = CarMaintainBillExecuteStateType.Unknow;
                }

                // The display name is taken only after every branch has settled ExecuteStateType.
                this.ExecuteStateName = EnumNameConvert.GetNamedEnumItemDisplayName(this.ExecuteStateType);
            }
        }
        public CarMaintainBill()
        {
        }
    }

    /// <summary>
    /// Property casing (Predictcost, Actuacost) follows the column names read in the row
    /// constructor.
    /// </summary>
    public class CarFeeListInfo
    {
        public int? RowNumber { set; get; }
        public int? MasterID { set; get; }
        public string Subject { set; get; }
        public string EmployeeTypeID { set; get; }
        public string EmployeeName { set; get; }
        public int? CarID { set; get; }
        public string PlateNumber { set; get; }
        public CarFeeType? FeeType { set; get; }
        public string FeeTypeName { set; get; }
        public decimal? Predictcost { set; get; }
        public decimal? Actuacost { set; get; }
        public string BillCreatorTypeID { get; set; }
        public bool CarIsReturn { get; set; }
        public DateTime? FeeDate { get; set; }
        public CarFeeListInfo() { }

        public CarFeeListInfo(DataRow row)
        {
            // A null row leaves every property at its default, with CarIsReturn false.
            if(row == null)
            {
                return;
            }
            
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.RowNumber = reader.ReadInt("RowNumber");
            this.MasterID = reader.ReadInt("MasterID");
            this.Subject = reader.ReadString("Subject");
            this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            this.EmployeeName = reader.ReadString("EmployeeName");
            this.CarID = reader.ReadInt("CarID");
            this.PlateNumber = reader.ReadString("PlateNumber");
            this.Predictcost = reader.ReadDecimal("Predictcost");
            this.Actuacost = reader.ReadDecimal("Actuacost");
            this.FeeDate = reader.ReadDateTime("FeeDate");
            // The row's CreatorTypeID column is stored under the name BillCreatorTypeID.
            this.BillCreatorTypeID = reader.ReadString("CreatorTypeID");

            // FeeType stays null when the column is null. The display name is requested either
            // way, so it is computed from a null FeeType in that case.
            int? feetype = reader.ReadInt("FeeType");
            if (feetype!=null)
            {
                this.FeeType = (CarFeeType)feetype.Value;
            }
            this.FeeTypeName = EnumNameConvert.GetNamedEnumItemDisplayName(this.FeeType);
            // CarIsReturn is a plain bool, so a null column leaves it false.
            if (reader.ReadBool("CarIsReturn").HasValue)
            {
                this.CarIsReturn = reader.ReadBool("CarIsReturn").Value;
            }
        }

    }       
}
