using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One employee, duty or department in an assessment scheme's range: TypeID names it and RangeType says
    /// which of the three it is (the CoScoreMan/RangeType pair of CRM_KpiTableCoScoreMan).
    /// </summary>
    [Serializable]
    public class TaskAssessRangeInfo
    {
        public string TypeID { get; set; }

        public UserRangeType RangeType { get; set; }

        public TaskAssessRangeInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public TaskAssessRangeInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.TypeID = reader.ReadString("TypeID");
                // A missing RangeType counts as an employee, the first kind.
                this.RangeType = (UserRangeType)(reader.ReadInt("RangeType") ?? 0);
            }
        }
    }
}
