/*
 * Maps database rows into a routine record with its detail entries, related people and receivers.
 * The single-row constructor fills only the header fields. The DataSet constructor expects the
 * header in the first row of table 0, related persons in table 1, detail entries in table 2 and
 * receivers in table 3, and builds all three lists from them. Each row is read through a field
 * reader created by DbFieldReaderFactory. RoutineDetailInfo and RoutineRelationPersonalInfo are
 * the plain serializable item types held in those lists.
 */
using System;
using System.Data;
using System.Collections.Generic;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    [Serializable]
    public class RoutineInfo
    {
        #region 属性
        /// <summary>
        /// RoutineRelationEmployee object for column 'ID'.
        /// </summary>
        public Nullable<int> ID { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'Subject'.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'CreatorTypeID'.
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'CreatorName'.
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'CreateTime'.
        /// </summary>
        public Nullable<DateTime> CreateTime { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'ModifyDate'.
        /// </summary>
        public Nullable<DateTime> ModifyDate { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'EditorTypeId'.
        /// </summary>
        public string EditorTypeId { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'EditorName'.
        /// </summary>
        public string EditorName { get; set; }

        /// <summary>
        /// RoutineRelationEmployee object for column 'Detail'.
        /// </summary>
        public List<RoutineDetailInfo> Details { get; set; }

        /// <summary>
        /// RoutineRelationPersonal object for column 'WorkerName'.
        /// </summary>
        public List<RoutineRelationPersonalInfo> RelationPersonal { get; set; }

        /// <summary>
        /// RoutinReceiverList object for column 'MemberList'.
        /// </summary>
        public List<RoutineRelationPersonalInfo> ReceiverList { get; set; }

        #endregion

        /// <summary>
        /// Fills only the scalar properties from one row; CreateTime is read from the column
        /// "CreateDate". The lists are not touched, so they stay null when only this method runs.
        /// </summary>
        private void BaseInit(DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            ID = reader.ReadInt("ID");
            Subject = reader.ReadString("Subject");
            CreatorTypeID = reader.ReadString("CreatorTypeID");
            CreatorName = reader.ReadString("CreatorName");
            CreateTime = reader.ReadDateTime("CreateDate");
            ModifyDate = reader.ReadDateTime("ModifyDate");
            EditorTypeId = reader.ReadString("EditorTypeId");
            EditorName = reader.ReadString("EditorName");
        }

        public RoutineInfo()
        {
        }

        /// <summary>
        /// Header-only load: Details, RelationPersonal and ReceiverList remain null after this
        /// constructor.
        /// </summary>
        public RoutineInfo(DataRow row)
        {
            BaseInit(row);
        }

        /// <summary>
        /// Needs at least four tables and at least one row in table 0, and uses only that first
        /// row. The lists are created before the loops, so an empty table gives an empty list, not
        /// null.
        /// </summary>
        public RoutineInfo(DataSet ds)
        {
            BaseInit(ds.Tables[0].Rows[0]);
            Details = new List<RoutineDetailInfo>();
            RelationPersonal = new List<RoutineRelationPersonalInfo>();
            ReceiverList = new List<RoutineRelationPersonalInfo>();
            foreach (DataRow row in ds.Tables[1].Rows)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // A null RoutineWorkRange becomes 0 before the cast to UserRangeType. Every
                // related person is tagged ActionCoEmployeeType.Creator whatever the row holds.
                RelationPersonal.Add(new RoutineRelationPersonalInfo()
                {
                    Name=reader.ReadString("PersonName"),
                    TypeID=reader.ReadString("PersonID"),
                    Range=(UserRangeType)(reader.ReadInt("RoutineWorkRange")??0),
                    EmployeeType=ActionCoEmployeeType.Creator
                });
            }
            foreach (DataRow row in ds.Tables[2].Rows)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // Type is read with .Value, so a null Type column throws
                // InvalidOperationException. The other fields simply stay null when their column
                // is null.
                Details.Add(new RoutineDetailInfo()
                {
                    Type = (RoutineType)reader.ReadInt("Type").Value,
                    StartTime = reader.ReadDateTime("BeginTime"),
                    EndTime = reader.ReadDateTime("EndTime"),
                    Subject = reader.ReadString("Subject"),
                    Data = reader.ReadInt("DataValue"),
                });
            }
            foreach (DataRow row in ds.Tables[3].Rows)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                // Every receiver gets UserRangeType.Employee, and a null Style falls back to 0
                // before the cast to ActionCoEmployeeType.
                ReceiverList.Add(new RoutineRelationPersonalInfo()
                {
                    Name = reader.ReadString("EmployeeName"),
                    TypeID = reader.ReadString("EmployeeTypeID"),
                    Range = UserRangeType.Employee,
                    EmployeeType = (ActionCoEmployeeType)(reader.ReadInt("Style") ?? 0),
                });
            }
            
        }
    }
    [Serializable]
    public class RoutineDetailInfo
    {
        public RoutineType Type { get; set; }
        public Nullable<DateTime> StartTime { get; set; }
        public Nullable<DateTime> EndTime { get; set; }
        public string Subject { get; set; }
        public Nullable<int> Data { get; set; }
    }
    [Serializable]
    public class RoutineRelationPersonalInfo
    {
        public string TypeID { get; set; }
        public string Name { get; set; }
        public UserRangeType Range { get; set; }
        public ActionCoEmployeeType EmployeeType { get; set; }
    }
}
