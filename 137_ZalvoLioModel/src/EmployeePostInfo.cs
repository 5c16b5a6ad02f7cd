/*
 * Describes one employee post as an enum item with a head count and a remark. The base maps the
 * TypeID, Name and SortOrder columns to the item's ID, name and order. This constructor adds
 * EmployeeAmount, which is 0 when the column is null, and reads Remark from the content column.
 */
using System.Data;
using ZalvoLio.Common.Util;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model {
	public class EmployeePostInfo : EnumItemInfo<EnumType>{
		public int EmployeeAmount { get; set; }
		public string Remark { get; set; }
		public int Len { get; set; }

		public EmployeePostInfo()
			: base() {
			EmployeeAmount = 0;
		}

		public EmployeePostInfo(DataRow dr)
			: base(dr, new DynamicEnumDatabaseInfo() { IDField = "TypeID", NameField = "Name", OrderIndexField = "SortOrder", IDFieldDataType = DynamicEnumIDFieldDataType.StringTypeID }) {
			if (dr != null) {
				var reader = DbFieldReaderFactory.CreateReader(dr);
				var amount = reader.ReadInt("EmployeeAmount");
				EmployeeAmount = amount != null ? (int)amount : 0;
			}
			Remark = DbFieldReaderFactory.CreateReader(dr).ReadString("content");
		}

	}
}
