/*
 * Holds one vehicle's record. You can fill it by setting properties, or build it from a DataRow
 * through the field reader that DbFieldReaderFactory returns. The row constructor copies each
 * column by name and casts the numeric State column to CarStateType. It then derives StateName
 * from State. It turns null reminder flags into false. A null row leaves every property at its
 * default.
 */
using System;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// CRM车辆基础信息
    /// </summary>
    public class Car
    {
        /// <summary>
        /// 车辆ID
        /// </summary>
        public int? Id { get; set; }
        /// <summary>
        /// 车辆牌照
        /// </summary>
        public string PlateNumber { get; set; }
        /// <summary>
        /// 车辆型号
        /// </summary>
        public string PlateMode { get; set; }
        /// <summary>
        /// 车辆发动机号
        /// </summary>
        public string EngineNumber { get; set; }
        /// <summary>
        /// 购买时间
        /// </summary>
        public DateTime? BuyDate { get; set; }
        /// <summary>
        /// 购买价格
        /// </summary>
        public decimal? BuyPrice { get; set; }
        /// <summary>
        /// 每公里所需费用
        /// </summary>
        public decimal? PerKMFee { get; set; }
        /// <summary>
        /// 年检月
        /// </summary>
        public int? YearDetectionMonth { get; set; }
        /// <summary>
        /// 年检日
        /// </summary>
        public int? YearDetectionDay { get; set; }
        /// <summary>
        /// 是否激活提醒功能
        /// </summary>
        public bool RemindEnable { get; set; }
        /// <summary>
        /// 是否启用线下提醒功能
        /// </summary>
        public bool OfflineSendSms { get; set; }
        /// <summary>
        /// 提醒间隔
        /// </summary>
        public int? RemindInterval { get; set; }
        /// <summary>
        /// 可容纳乘客数
        /// </summary>
        public int? PassengerNumber { get; set; }
        /// <summary>
        /// 车辆状态（正常/维修/报废）
        /// </summary>
        public CarStateType? State { get; set; }
        /// <summary>
        /// Only the row constructor fills this, from State. Nothing recomputes it if State is
        /// changed afterwards.
        /// </summary>
        public string StateName { get; set; }
        /// <summary>
        /// 司机编号
        /// </summary>
        public string DriverTypeId { get; set; }
        /// <summary>
        /// 司机
        /// </summary>
        public string DriverName { get; set; }
        /// <summary>
        /// 司机电话
        /// </summary>
        public string Phone { get; set; }
        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 创建人编号
        /// </summary>
        public string CreatorTypeId { get; set; }
        /// <summary>
        /// 创建人名字
        /// </summary>
        public string CreateName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate { get; set; }
        /// <summary>
        /// 最后编辑人
        /// </summary>
        public string EditorName { get; set; }
        public string EditorTypeID { get; set; }
        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// Leaves every nullable property null and both reminder flags false, for callers that fill
        /// the object themselves.
        /// </summary>
        public Car() { }
        /// <summary>
        /// 自动填充构造函数
        /// </summary>
        /// <param name="row"></param>
        public Car(DataRow row)
        {
            // A null row gives the same empty object as the parameterless constructor, not an
            // exception.
            if (row == null)
            {
                return;
            }
            // Each Read call below looks up a column by name, so these names must match the
            // query's column aliases.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            Id = reader.ReadInt("Id");
            PlateNumber = reader.ReadString("PlateNumber");
            PlateMode = reader.ReadString("PlateMode");
            EngineNumber = reader.ReadString("EngineNumber");
            BuyDate = reader.ReadDateTime("BuyDate");
            BuyPrice = reader.ReadDecimal("BuyPrice");
            PerKMFee = reader.ReadDecimal("PerKMFee");
            YearDetectionMonth = reader.ReadInt("YearDetectionMonth");
            YearDetectionDay = reader.ReadInt("YearDetectionDay");
            PassengerNumber = reader.ReadInt("PassengerNumber");
            // A null column leaves State null. A non-null number is cast without a range check,
            // because C# enum casts accept any int.
            int? tmp = reader.ReadInt("State");
            if (tmp.HasValue) { State = (CarStateType)tmp.Value; }
            // This runs after State is set, so the display name follows the value just cast.
            StateName = EnumNameConvert.GetNamedEnumItemDisplayName(State);
            DriverTypeId = reader.ReadString("DriverTypeId");
            DriverName = reader.ReadString("DriverName");
            Phone = reader.ReadString("Phone");
            Remark = reader.ReadString("Remark");
            // The column names differ from the property names in two places: CreatorTypeId comes
            // from "CreatorTypeID", and CreateDate comes from "CreateTime".
            CreateName = reader.ReadString("CreateName");
            CreatorTypeId = reader.ReadString("CreatorTypeID");
            CreateDate = reader.ReadDateTime("CreateTime");
            EditorTypeID = reader.ReadString("EditorTypeID");
            EditorName = reader.ReadString("EditorName");
            ModifyDate = reader.ReadDateTime("ModifyDate");
            // RemindEnable is a plain bool, so a null column becomes false. For example, null
            // gives false and 1 gives true.
            bool? flagValue = reader.ReadBool("RemindEnable");
            this.RemindEnable = flagValue.HasValue ? flagValue.Value : false;
            flagValue = reader.ReadBool("OfflineSendSms");
            this.OfflineSendSms = flagValue.HasValue ? flagValue.Value : false;
            // RemindInterval stays nullable. No default is applied here when the column is null.
            this.RemindInterval = reader.ReadInt("RemindInterval");
        }
    }
}
