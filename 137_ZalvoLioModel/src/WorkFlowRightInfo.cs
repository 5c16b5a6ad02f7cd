/*
 * Maps a workflow permission row into an entity. The parameterless constructor sets the defaults
 * first. The row constructor then overwrites each non-nullable field only when its column holds a
 * value, so a null column keeps zero or false.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
	public class WorkFlowRightInfo
	{
		#region 实体字段属性

		public Int32 ID { get; set; }
		public Int32 WorkFlowID { get; set; }
		public Boolean IsStyle { get; set; }
		public Int32 UserID { get; set; }
		public Boolean IsUserGroup { get; set; }
		public String Name { get; set; }
		public ViewRightType? ViewRange { get; set; }
		public OperationRightType? OperLimit { get; set; }
		public Boolean? ViewForm { get; set; }

		#endregion 实体字段属性

		public WorkFlowRightInfo()
		{
			ID = 0;
			WorkFlowID = 0;
			IsStyle = false;
			UserID = 0;
			IsUserGroup = false;
			ViewRange = null;
			OperLimit = null;
			ViewForm = null;
		}

		public WorkFlowRightInfo(DataRow row)
			: this()
		{
			if (row != null)
			{
				ISqlDbFieldReader dr=DbFieldReaderFactory.CreateReader(row);
				if (dr.ReadInt("ID").HasValue)
				{
					ID = dr.ReadInt("ID").Value;
				}

				if (dr.ReadInt("WorkFlowID").HasValue)
				{
					WorkFlowID = dr.ReadInt("WorkFlowID").Value;
				}

				// IsStyle is read from the IsType column, and any nonzero integer converts to
				// true: for example, 2 gives true and 0 gives false.
				if (dr.ReadInt("IsType").HasValue)
				{
					IsStyle = Convert.ToBoolean(dr.ReadInt("IsType").Value);
				}

				if (dr.ReadInt("UserID").HasValue)
				{
					UserID = dr.ReadInt("UserID").Value;
				}

				// IsUserGroup is read from the IsTemp column by the same nonzero-is-true rule.
				if (dr.ReadInt("IsTemp").HasValue)
				{
					IsUserGroup = Convert.ToBoolean(dr.ReadInt("IsTemp").Value);
				}

				// A null column gives a null range; otherwise the integer is cast directly to the
				// enum.
				ViewRange = (ViewRightType?)dr.ReadInt("ViewRange");

				OperLimit = (OperationRightType?)dr.ReadInt("OperLimit");

				ViewForm = dr.ReadBool("ViewForm");

				Name = dr.ReadString("Name");
			}
		}
	}
}
