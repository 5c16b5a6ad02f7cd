/*
 * Extends the column permission flags with employee identity and placement text for one row of a
 * rights-setting list. The base constructor fills the permission fields from the same row first,
 * and then this class reads its five employee columns.
 */
using System.Data;

namespace ZalvoLio.Model {
	public class EmployeeOfBBSRightSettingInfo : BBSRightInfo {
		public string EmployeeTypeID { get; set; }
		public string EmployeeName { get; set; }
		public string DepartmentName { get; set; }
		public string SerialNumber { get; set; }
		public string Duty { get; set; }

		public EmployeeOfBBSRightSettingInfo()
			: base() {
			EmployeeTypeID = string.Empty;
			EmployeeName = string.Empty;
			DepartmentName = string.Empty;
			}
		/// <summary>
		/// A null row reaches the base constructor too, which then reads nothing, so both layers
		/// keep their defaults.
		/// </summary>
		public EmployeeOfBBSRightSettingInfo(DataRow row)
			: base(row) {
			if (row != null) {
				var reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);
				EmployeeTypeID = reader.ReadString("EmployeeTypeID");
				EmployeeName = reader.ReadString("EmployeeName");
				DepartmentName = reader.ReadString("DepartmentName");
				SerialNumber = reader.ReadString("SerialNumber");
				Duty = reader.ReadString("Duty");
			}
		}
	}
}
