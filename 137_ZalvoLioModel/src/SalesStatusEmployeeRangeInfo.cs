/*
 * Holds one employee-range row of a sales stage, either set by hand or read from a data row
 * through a field reader. The row constructor turns each missing number into 0 and keeps text
 * values as the reader returns them. A null row leaves every property at its default.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售阶段的人员范围：CRM_SalesStatusEmployeeRange 一行（员工、职务或部门，RangeType 区分），连同其名称
    /// </summary>
    [Serializable]
    public class SalesStatusEmployeeRangeInfo
    {
        public SalesStatusEmployeeRangeInfo()
        {
        }

        public SalesStatusEmployeeRangeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID") ?? 0;
                this.SalesStatusID = reader.ReadInt("SalesStatusID") ?? 0;
                this.Style = reader.ReadInt("Style") ?? 0;
                // The stored number is cast without a check, so a value with no named
                // UserRangeType member is kept as that number; a missing one becomes 0.
                this.RangeType = (UserRangeType)(reader.ReadInt("RangeType") ?? 0);
                this.SalesStyleTypeID = reader.ReadString("SalesStyleTypeID");
                this.TypeID = reader.ReadString("TypeID");
                this.Name = reader.ReadString("Name");
            }
        }

        public int ID { get; set; }

        /// <summary>销售阶段</summary>
        public int SalesStatusID { get; set; }

        /// <summary>范围用途（存储为整数）</summary>
        public int Style { get; set; }

        public UserRangeType RangeType { get; set; }

        /// <summary>销售类型</summary>
        public string SalesStyleTypeID { get; set; }

        /// <summary>员工、职务或部门的 TypeID</summary>
        public string TypeID { get; set; }

        public string Name { get; set; }
    }
}
