/*
 * Holds permission flags for one column type, identified by ColumnTypeID, plus an optional
 * reply-view setting. The parameterless constructor sets every value to false, empty or null. The
 * DataRow constructor first chains to it, so those values are the starting point. It then
 * overwrites each field from a same-named column, read through a field reader created for the row.
 */
using System.Data;

namespace ZalvoLio.Model {
	public class BBSRightInfo {
		public string ColumnTypeID { get; set; }
		public bool CategoryVisable { get; set; }
		public bool Management { get; set; }
		public bool TitleVisable { get; set; }
		public bool Read { get; set; }
		public bool Replay { get; set; }
		/// <summary>
		/// Null means no reply-view setting is stored. It stays null from the default constructor
		/// and when the ReplayView column reads as null.
		/// </summary>
		public ViewRightType? ReplayView { get; set; }
		public bool Write { get; set; }
		public bool Edit { get; set; }
		public bool ViewDetail { get; set; }
		public bool Delete { get; set; }
		public bool Top { get; set; }
		public bool Inspect { get; set; }
		public bool Elite { get; set; }
		public bool Important { get; set; }
		public bool ForbidEditAndDelete { get; set; }
		public bool ShowAuthor { get;set; }


		public BBSRightInfo() {
			ColumnTypeID = string.Empty;
			CategoryVisable = false;
			Management = false;
			TitleVisable = false;
			Read = false;
			Replay = false;
			Write = false;
			Edit = false;
			Delete = false;
			Top = false;
			Inspect = false;
			Elite = false;
			Important = false;
			ForbidEditAndDelete = false;
			ShowAuthor = false;
			ReplayView = null;
		}

		/// <summary>
		/// A null row skips all reads, which leaves the same all-false object that the
		/// parameterless constructor builds.
		/// </summary>
		public BBSRightInfo(DataRow row)
			: this() {
			if (row != null) {
				var reader = Common.DataReader.DbFieldReaderFactory.CreateReader(row);
				ColumnTypeID = reader.ReadString("ColumnTypeID");
				// ReadBool returns a nullable value, and ?? turns a missing or null flag into
				// false. So every flag defaults to not granted.
				CategoryVisable = reader.ReadBool("CategoryVisable") ?? false;
				Management = reader.ReadBool("Management") ?? false;
				TitleVisable = reader.ReadBool("TitleVisable") ?? false;
				Read = reader.ReadBool("Read") ?? false;
				Replay = reader.ReadBool("Replay") ?? false;
				Write = reader.ReadBool("Write") ?? false;
				Edit = reader.ReadBool("Edit") ?? false;
				ViewDetail = reader.ReadBool("ViewDetail") ?? false;
				Delete = reader.ReadBool("Delete") ?? false;
				Top = reader.ReadBool("Top") ?? false;
				Inspect = reader.ReadBool("Inspect") ?? false;
				Elite = reader.ReadBool("Elite") ?? false;
				Important = reader.ReadBool("Important") ?? false;
				ForbidEditAndDelete = reader.ReadBool("ForbidEditAndDelete") ?? false;
				ShowAuthor = reader.ReadBool("ShowAuthor") ?? false;
				// The column is read as an int and cast to the enum. A stored 2 becomes
				// (ViewRightType)2 whether or not the enum names that value.
				var replayView = reader.ReadInt("ReplayView");
				ReplayView = replayView == null ? null : (ViewRightType?)(replayView);
			}
		}
	}
}
