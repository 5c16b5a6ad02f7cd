/*
 * Builds a car maintenance or annual-inspection bill on top of BillBaseInfoWithSubject. After
 * copying the columns, the row constructor derives MaintainTypeName from a lookup table keyed by
 * the enum's name, and builds Subject from the creator, the creation time and the type. It then
 * works out ExecuteStateType from these, in order: the cancel flag, the check state, the actual
 * completion date, the planned dates against the current clock, and the car's status.
 * ExecuteStateName is derived last. Because DateTime.Now is read during construction, the same row
 * can yield different execution states at different times.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using System.Collections;
using static ZalvoLio.Common.Resources.UILang;
using ZalvoLio.Model;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 用车维修申请单
    /// </summary>
    public class CarMaintainBill : BillBaseInfoWithSubject
    {
        /// <summary>
        /// 维修车辆ID
        /// </summary>
        public int CarID { get; set; }
        /// <summary>
        /// 维修车辆牌照
        /// </summary>
        public string CarPlateNumber { get; set; }
        /// <summary>
        /// 维修类型
        /// </summary>
        public CarMaintainType MaintainType { get; set; }
        /// <summary>
        /// 维修类型的名字
        /// </summary>
        public string MaintainTypeName { get; set; }
        /// <summary>
        /// 开始维修日期
        /// </summary>
        public DateTime? MaintainStartDate { get; set; }
        /// <summary>
        /// 计划维修完成日
        /// </summary>
        public DateTime? MaintainEndDate { get; set; }
        /// <summary>
        /// 车辆修复时间
        /// </summary>
        public DateTime? ActualCompleteDate { get; set; }
        /// <summary>
        /// 经手人ID
        /// </summary>
        public string HandPersonTypeID { get; set; }
        /// <summary>
        /// 经手人姓名
        /// </summary>
        public string HandPersonName { get; set; }
        /// <summary>
        /// 经手人所在部门ID
        /// </summary>
        public string HandPersonDeptTypeID { get; set; }
        /// <summary>
        /// 经手人部门名
        /// </summary>
        public string HandPersonDeptName { get; set; }
        /// <summary>
        /// 经手人电话
        /// </summary>
        public string HandPersonPhone { get; set; }
        /// <summary>
        /// 司机ID
        /// </summary>
        public string DriverTypeID { get; set; }
        /// <summary>
        /// 司机
        /// </summary>
        public string DriverName { get; set; }
        /// <summary>
        /// 司机电话
        /// </summary>
        public string DriverPhone { get; set; }
        /// <summary>
        /// 维修预计费用
        /// </summary>
        public decimal? PredictCost { get; set; }
        /// <summary>
        /// 维修实际花费
        /// </summary>
        public decimal? ActuaCost { get; set; }
        /// <summary>
        /// 签字或审批状态
        /// </summary>
        public int? SignOrCheckState { get; set; }
        /// <summary>
        /// 单据是否取消
        /// </summary>
        public bool IsCancel{get;set;}
        /// <summary>
        /// 取消备注
        /// </summary>
        public string CancelRemark { get; set; }
        /// <summary>
        /// Field initializers run before the constructors, so the table is ready when the row
        /// constructor uses it. An entry that is not a Hashtable makes this cast throw
        /// InvalidCastException.
        /// </summary>
        private Hashtable MaintainType_Dict = (Hashtable)CrmCommonWidgets.NAMED_ENUMNAME_DICT["CarMaintainType"];
        /// <summary>
        /// 维修单执行状态
        /// </summary>
        public CarMaintainBillExecuteStateType ExecuteStateType { get; set; }

        /// <summary>
        /// 维修单执行状态名
        /// </summary>
        public string ExecuteStateName { get; set; }
        /// <summary>
        /// 车辆状态
        /// </summary>
        public int? CarStatus { get; set; }
        /// <summary>
        /// 最后编辑人
        /// </summary>
        public string EditorName { get; set; }
        public string EditorTypeID { get; set; }

        /// <summary>
        /// Leaves the execution state at the enum's default and every derived name null.
        /// </summary>
        public CarMaintainBill() : base() { }

        /// <summary>
        /// base(row) runs before this body. So CreatorName, CreateTime and CheckState, used below,
        /// already hold whatever the base constructor set.
        /// </summary>
        public CarMaintainBill(DataRow row) : base(row)
        {
            // A null row skips every column read and all the derived values.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                int? tmp = reader.ReadInt("CarID");
                // Casting a null int? to int throws InvalidOperationException, so the row must
                // have a non-null CarID.
                this.CarID = (int)tmp;
                this.CarPlateNumber = reader.ReadString("CarPlateNumber");
                tmp = reader.ReadInt("MaintainType");
                // The cast from int? also throws on null, so MaintainType must be present. A
                // non-null number outside the enum is still accepted.
                MaintainType = (CarMaintainType)tmp;
                // The key is the enum member's name, for example "Maintain". A missing key returns
                // null from the Hashtable, and calling ToString on it then throws
                // NullReferenceException.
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
                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.EditorName = reader.ReadString("EditorName");
                this.SignOrCheckState = reader.ReadInt("SignOrCheckState");
                this.CancelRemark = reader.ReadString("CancelRemark");
                // A null IsCancel column leaves the bill not cancelled.
                if (reader.ReadBool("IsCancel").HasValue) { this.IsCancel = reader.ReadBool("IsCancel").Value; }
                this.CarStatus = reader.ReadInt("CarStatus");
                // This overwrites any Subject the base constructor set. Only
                // CarMaintainType.Maintain gives the maintenance wording; every other type gives
                // the annual-inspection wording.
                this.Subject = string.Format("{0} 于 {1} 创建的{2}单", this.CreatorName, CRMBusinessUtil.ToCRMDateTime(this.CreateTime, false), this.MaintainType == CarMaintainType.Maintain ? "维修" : "年检");
                // 处理用车单执行状态
                if (IsCancel)
                {
                    // Cancellation is checked first, so it wins over a passed check and over a
                    // completion date.
                    ExecuteStateType = CarMaintainBillExecuteStateType.Cancel;
                }
                else if (this.CheckState != CheckStateType.CheckPass)
                {
                    // Any check state other than CheckPass means NotStart, whatever the dates or
                    // the car status are.
                    ExecuteStateType = CarMaintainBillExecuteStateType.NotStart;
                }
                else
                {
                    // Once a real completion date exists, the bill counts as Completed, and the
                    // planned dates and car status are ignored.
                    if (ActualCompleteDate.HasValue)
                    {
                        ExecuteStateType = CarMaintainBillExecuteStateType.Completed;
                    }
                    else
                    {
                        // Both planned dates are needed. If either is missing, the state falls to
                        // Unknow below.
                        if (MaintainStartDate.HasValue && MaintainEndDate.HasValue)
                        {
                            // The clock is read once, so every comparison below uses the same
                            // instant.
                            DateTime now = DateTime.Now;
                            if (now < MaintainStartDate.Value)
                            {
                                // The current time is before the planned start, so maintenance has
                                // not begun yet.
                                ExecuteStateType = CarMaintainBillExecuteStateType.NotStart;
                            }
                            else if (now >= MaintainStartDate.Value && now <= MaintainEndDate.Value)
                            {
                                // The window includes both ends. With a start on the 1st and an
                                // end on the 5th at 18:00, a time of exactly 18:00 on the 5th
                                // still lands here. A null CarStatus or any unlisted status goes
                                // to default and gives Unknow.
                                switch (this.CarStatus)
                                {
                                    case (int)CarStateType.OutOfUse:
                                        ExecuteStateType = CarMaintainBillExecuteStateType.CanNotExcute;
                                        break;
                                    case (int)CarStateType.Normal:
                                        ExecuteStateType = CarMaintainBillExecuteStateType.Runing;
                                        break;
                                    default:
                                        ExecuteStateType = CarMaintainBillExecuteStateType.Unknow;
                                        break;
                                }
                            }
                            else
                            {
                                // This branch is reached only after the planned end. The same car
                                // statuses now map to NoExecute and NoReturnBack instead.
                                switch (this.CarStatus)
                                {
                                    case (int)CarStateType.OutOfUse:
                                        ExecuteStateType = CarMaintainBillExecuteStateType.NoExecute;
                                        break;
                                    case (int)CarStateType.Normal:
                                        ExecuteStateType = CarMaintainBillExecuteStateType.NoReturnBack;
                                        break;
                                    default:
                                        ExecuteStateType = CarMaintainBillExecuteStateType.Unknow;
                                        break;
                                }
                            }
                        }
                        else
                        {
                            // One of the planned dates is missing, so no execution state can be
                            // worked out.
                            ExecuteStateType = CarMaintainBillExecuteStateType.Unknow;
                        }
                    }
                }
                // This runs after every branch, so the name always matches the state chosen above.
                ExecuteStateName = EnumNameConvert.GetNamedEnumItemDisplayName(ExecuteStateType);
            }
        }
    }
}
