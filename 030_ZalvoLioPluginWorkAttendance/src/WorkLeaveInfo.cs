/*
 * Models one leave request. It holds the applicant and department (IDs and names), the day count,
 * the start and end times, the leave type, the content, the proxy employee, and the check and sign
 * states with display names. It also holds workflow fields, ten custom strings, creator and editor
 * audit fields, a form ID and a list of item rows. The DataRow constructor fills most of these by
 * column name through a field reader. GotoNext and Items are never read from the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    [Serializable]
    public class WorkLeaveInfo
    {
        public int? ID { get; set; }
        public string TypeId { get; set; }
        /// <summary>
        /// 请假人Tid
        /// </summary>
        public string WorkLeaveUser { get; set; }
        public string WorkLeaveUserName { get; set; }
        public string Department { get; set; }
        public string DepartmentName { get; set; }
        /// <summary>
        /// The day count is a nullable decimal, so it can hold fractional values such as 0.5.
        /// </summary>
        public decimal? WorkLeaveDay { get; set; }
        public DateTime? WorkLeaveStartTime { get; set; }
        public DateTime? WorkLeaveEndTime { get; set; }
        public int? LeaveType { get; set; }
        public string LeaveTypeName { get; set; }
        public string WorkLeaveContent { get; set; }
        public string ProxyEmployee { get; set; }
        public string ProxyEmployeeName { get; set; }
        public DateTime? SickLeaveDate { get; set; }
        public CheckStateType? CheckStatus { get; set; }
        public string CheckStatusName { get; set; }
        public SignStateType? SignStatus { get; set; }
        public string SignStatusName { get; set; }
        public string WFInstanceTypeId { get; set; }
        public int? WFStatus { get; set; }
        /// <summary>
        /// A plain int that neither constructor sets, so it is 0 until a caller assigns it.
        /// </summary>
        public int GotoNext { get; set; }
        public string Custom1 { get; set; }
        public string Custom2 { get; set; }
        public string Custom3 { get; set; }
        public string Custom4 { get; set; }
        public string Custom5 { get; set; }
        public string Custom6 { get; set; }
        public string Custom7 { get; set; }
        public string Custom8 { get; set; }
        public string Custom9 { get; set; }
        public string Custom10 { get; set; }
        public string CreateTypeId { get; set; }
        public string CreateName { get; set; }
        public DateTime? CreateDate { get; set; }
        public string EditorTypeId { get; set; }
        public string EditorName { get; set; }
        public DateTime? ModifyDate { get; set; }
        public int? FormId { get; set; }

        /// <summary>
        /// Neither constructor fills this list, so it stays null until a caller assigns it.
        /// </summary>
        public List<WorkLeaveItemInfo> Items { get; set; }

		public WorkLeaveInfo()
		{
		}
		
		public WorkLeaveInfo(DataRow row)
		{
			// A null row leaves every property at its default, the same as the parameterless
			// constructor.
			if (row != null)
            {
                // Every value below is read by column name through this reader. What it returns
                // for an absent or null column depends on the reader.
                ISqlDbFieldReader wReader = DbFieldReaderFactory.CreateReader(row);
				this.ID = wReader.ReadInt("ID");
				this.TypeId = wReader.ReadString("TypeId");
				this.WorkLeaveUser = wReader.ReadString("WorkLeaveUser");
				this.WorkLeaveUserName = wReader.ReadString("WorkLeaveUserName");
				this.Department = wReader.ReadString("Department");
				this.DepartmentName = wReader.ReadString("DepartmentName");
				this.WorkLeaveDay = wReader.ReadDecimal("WorkLeaveDay");
				this.WorkLeaveStartTime = wReader.ReadDateTime("WorkLeaveStartTime");
				this.WorkLeaveEndTime = wReader.ReadDateTime("WorkLeaveEndTime");
				// The numeric leave type code and its display name come from separate columns, so
				// the row must carry both.
				this.LeaveType = wReader.ReadInt("LeaveType");
                this.LeaveTypeName = wReader.ReadString("LeaveTypeName");
				this.WorkLeaveContent = wReader.ReadString("WorkLeaveContent");
				this.ProxyEmployee = wReader.ReadString("ProxyEmployee");
				this.ProxyEmployeeName = wReader.ReadString("ProxyEmployeeName");
				// SickLeaveDate is read like the other dates and stays nullable.
				this.SickLeaveDate = wReader.ReadDateTime("SickLeaveDate");
                this.WFInstanceTypeId = wReader.ReadString("WFInstanceTypeId");
                this.WFStatus = wReader.ReadInt("WFStatus");
				this.Custom1 = wReader.ReadString("Custom1");
				this.Custom2 = wReader.ReadString("Custom2");
				this.Custom3 = wReader.ReadString("Custom3");
				this.Custom4 = wReader.ReadString("Custom4");
				this.Custom5 = wReader.ReadString("Custom5");
				this.Custom6 = wReader.ReadString("Custom6");
				this.Custom7 = wReader.ReadString("Custom7");
				this.Custom8 = wReader.ReadString("Custom8");
				this.Custom9 = wReader.ReadString("Custom9");
				this.Custom10 = wReader.ReadString("Custom10");
                this.CreateTypeId = wReader.ReadString("CreateTypeId");
                this.CreateName = wReader.ReadString("CreateName");
                this.CreateDate = wReader.ReadDateTime("CreateDate");
                this.EditorTypeId = wReader.ReadString("EditorTypeId");
                this.EditorName = wReader.ReadString("EditorName");
				this.ModifyDate = wReader.ReadDateTime("ModifyDate");

                // The check status is stored as a string and turned into the enum by
                // FromDBString2. When that gives no value, CheckStatusName becomes an empty string
                // rather than null. Otherwise the display name comes from EnumNameConvert.
                this.CheckStatus = CheckStateTypeDBMap.FromDBString2(wReader.ReadString("CheckStatus"));
                this.CheckStatusName = this.CheckStatus != null ? EnumNameConvert.GetNamedEnumItemDisplayName(this.CheckStatus.Value) : string.Empty;
                // The sign status is mapped the same way as the check status: from a stored string
                // to an optional enum, with an empty name when nothing maps.
                this.SignStatus = SignStateTypeDBMap.FromDBString2(wReader.ReadString("SignStatus"));
                this.SignStatusName = this.SignStatus != null ? EnumNameConvert.GetNamedEnumItemDisplayName(this.SignStatus.Value) : string.Empty;

                // FormId is read independently of the status mapping above, so its position in the
                // order does not matter.
                this.FormId = wReader.ReadInt("FormId");
			}
		}		
    }
}
