/*
 * Holds one sales-task row for statistics by state, read from a DataRow through a field reader. A
 * row carries its creator, customer, department, type, subject, status name, amounts and planned
 * end date. Unlike the stage statistics class, the virtual amount comes straight from the
 * VirtualSum column instead of being computed from a ratio.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class SaleTaskStateStatisticsInfo
    {
        public SaleTaskStateStatisticsInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property null. Property names differ from the column names:
        /// EmployeeID comes from CreatorTypeID, CustomerID from InterunitTypeID and
        /// PredictTurnoverAmount from SUM, so renaming a column in the query means changing the
        /// matching string here.
        /// </summary>
        public SaleTaskStateStatisticsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);
                this.ID = reader.ReadInt("ID");
                this.EmployeeID = reader.ReadString("CreatorTypeID");
                this.EmployeeName = reader.ReadString("CreatorName");
                this.CustomerID = reader.ReadString("InterunitTypeID");
                this.CustomerName = reader.ReadString("InterunitName");
                this.SaleTaskIntention = reader.ReadString("Subject");
                this.SaleTaskState = reader.ReadString("StatusName");
                this.VirtualTurnoverAmount = reader.ReadDecimal("VirtualSum");
                this.PredictTurnoverAmount = reader.ReadDecimal("SUM");
                this.PredictTurnoverDate = reader.ReadDateTime("PlanEndTime");
                this.DeptID = reader.ReadString("Department");
                this.DeptName = reader.ReadString("DepartmentName");
                this.TypeID = reader.ReadString("TypeID");
            }
        }

        public int? ID { get; set; }
        public string EmployeeID { get; set; }
        public string EmployeeName { get; set; }
        public string TypeID { get; set; }
        public string DeptID { get; set; }
        public string DeptName { get; set; }
        public string CustomerID { get; set; }
        public string CustomerName { get; set; }
        public string SaleTaskIntention { get; set; }
        public string SaleTaskState { get; set; }
        public decimal? VirtualTurnoverAmount { get; set; }
        public decimal? PredictTurnoverAmount { get; set; }
        public DateTime? PredictTurnoverDate { get; set; }
    }
}
