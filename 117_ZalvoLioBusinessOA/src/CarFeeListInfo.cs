/*
 * Carries one row of a car fee list for display. The row constructor reads the columns through the
 * DbFieldReaderFactory reader and casts the FeeType number to CarFeeType. It then derives
 * FeeTypeName from it. A null CarIsReturn column leaves that flag false. A null row leaves every
 * property at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Business.OA
{
    /// <summary>
    /// 用车费用申请单显示用结构体
    /// </summary>
    public class CarFeeListInfo 
    {
        /// <summary>
        /// 数据库行号
        /// </summary>
        public int? RowNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 单据ID
        /// </summary>
        public int? MasterID
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请主题
        /// </summary>
        public String Subject
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请单申请人的员工编号
        /// </summary>
        public String EmployeeTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请单申请人的员工姓名
        /// </summary>
        public String EmployeeName
        {
            get;
            set;
        }
        /// <summary>
        /// 车辆ID
        /// </summary>
        public int? CarID
        {
            get;
            set;
        }
        /// <summary>
        /// 车辆牌照
        /// </summary>
        public String PlateNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 费用类型
        /// </summary>
        public CarFeeType? FeeType
        {
            get;
            set;
        }
        /// <summary>
        /// Only the row constructor fills this, from FeeType. Later changes to FeeType do not
        /// update it.
        /// </summary>
        public string FeeTypeName
        {
            get;
            set;
        }
        /// <summary>
        /// 预计费用
        /// </summary>
        public decimal? Predictcost
        {
            get;
            set;
        }
        /// <summary>
        /// 实际费用
        /// </summary>
        public decimal? Actuacost
        {
            get;
            set;
        }
        /// <summary>
        /// Filled from the "CreatorTypeID" column, not from a column with the property's own name.
        /// </summary>
        public String BillCreatorTypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 用车申请单申请人申请使用的车辆是否已被退还
        /// </summary>
        public bool CarIsReturn
        {
            get;
            set;
        }
        public DateTime? FeeDate
        {
            get;set;
        }
        /// <summary>
        /// Leaves all properties null and CarIsReturn false.
        /// </summary>
        public CarFeeListInfo()
        {
        }
        /// <summary>
        /// 从数据库读取后自动填充
        /// </summary>
        /// <param name="row"></param>
        public CarFeeListInfo(DataRow row)
        {
            // A null row returns early and leaves everything at its default.
            if (row == null)
            {
                return;
            }
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            RowNumber = reader.ReadInt("RowNumber");
            MasterID = reader.ReadInt("MasterID");
            Subject = reader.ReadString("Subject");
            EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            EmployeeName = reader.ReadString("EmployeeName");
            CarID = reader.ReadInt("CarID");
            PlateNumber = reader.ReadString("PlateNumber");
            // These column names use the same spelling as the properties, so a query must alias
            // its columns to exactly these names.
            Predictcost = reader.ReadDecimal("Predictcost");
            Actuacost = reader.ReadDecimal("Actuacost");
            FeeDate = reader.ReadDateTime("FeeDate");
            BillCreatorTypeID = reader.ReadString("CreatorTypeID");
            int? tmp = reader.ReadInt("FeeType");
            // A null FeeType leaves the property null. Any other number is cast without checking
            // that CarFeeType defines it.
            if (tmp.HasValue) { FeeType = (CarFeeType)tmp.Value;}
            FeeTypeName = EnumNameConvert.GetNamedEnumItemDisplayName(FeeType);
            // The column is read twice. When it is null, CarIsReturn keeps its default of false.
            if (reader.ReadBool("CarIsReturn").HasValue) { this.CarIsReturn = reader.ReadBool("CarIsReturn").Value; }
        }
    }
}
