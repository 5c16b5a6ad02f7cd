/*
 * Holds the query filter for operation log listings and the model that each log row maps to.
 * LogFilter carries optional criteria plus paging state, and LogModel copies named columns of one
 * data row into typed properties through a field reader.
 */
using System;
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    [Serializable]
    public class LogFilter
    {
        public OperationType? OperationType { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string InterunitTypeId { get; set; }
        public string EmployeeTypeId { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }

        /// <summary>
        /// Paging starts at index 1 with 30 entries per page, and TotalCount stays 0 until
        /// something sets it.
        /// </summary>
        public LogFilter()
        {
            this.PageIndex = 1;
            this.PageSize = 30;
        }
    }

    public class LogModel
    {
        public int? Id { get; set; }
        public string HandlerTypeId { get; set; }
        public string HandlerName { get; set; }
        public DateTime? HandleDate { get; set; }
        public string InterunitTypeId { get; set; }
        public string InterunitName { get; set; }
        public bool? IsAutoRecover { get; set; }
        public OperationType OperationType { get; set; }
        public string EmployeeTypeID { get; set; }
        public string EmployeeName { get; set; }

        public LogModel()
        {
            
        }

        /// <summary>
        /// Id is never read from the row, so it stays null for models built this way.
        /// </summary>
        public LogModel(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The integer column is cast directly to OperationType, so a number with no
                // matching enum member becomes an unnamed enum value rather than failing the cast.
                this.OperationType = (OperationType)reader.ReadInt("OperationType");
                this.HandlerName = reader.ReadString("HandlerName");
                this.HandlerTypeId = reader.ReadString("HandlerTypeId");
                this.HandleDate = reader.ReadDateTime("HandleDate");
                this.InterunitName = reader.ReadString("InterunitName");
                this.InterunitTypeId = reader.ReadString("InterunitTypeId");
                this.IsAutoRecover = reader.ReadBool("IsAutoRecover");
                this.EmployeeName = reader.ReadString("EmployeeName");
                this.EmployeeTypeID = reader.ReadString("EmployeeTypeID");
            }
        }
    }
}
