/*
 * Holds one meeting room's record, filled either by hand through its settable properties or from a
 * DataRow with the reader from DbFieldReaderFactory. StateName is derived from State during row
 * loading and is not recalculated if State is set later. The DataRow constructor never fills
 * FacilityList, so it stays null until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Business.OA
{
    [Serializable]
    public class MeetRoomInfo
    {
        public int? Id
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public string Location
        {
            get;
            set;
        }
        public int? MaxNumber
        {
            get;
            set;
        }
        public List<Model.EnumItemInfo<ZalvoLio.Common.Util.EnumType>> FacilityList
        {
            get;
            set;
        }
        public string PrincipalTypeID
        {
            get;
            set;
        }
        public string PrincipalName
        {
            get;
            set;
        }
        public string Remark
        {
            get;
            set;
        }
        public string Phone
        {
            get;
            set;
        }
        public MeetRoomStateType State
        {
            get;
            set;
        }
        public string CreateTypeId
        {
            get;
            set;
        }
        public string CreateName
        {
            get;
            set;
        }
        public DateTime CreateDate
        {
            get;
            set;
        }
        public string StateName
        {
            get;
            set;
        }

        public string EditorName { get; set; }

        public string EditorTypeID { get; set; }

        public DateTime? ModifyDate { get; set; }
        public MeetRoomInfo()
        {
        }

        /// <summary>
        /// A null row leaves every property at its default. Otherwise each property is read from
        /// the column of the same name.
        /// </summary>
        public MeetRoomInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.Id = reader.ReadInt("Id");
                this.Name = reader.ReadString("Name");
                this.Location = reader.ReadString("Location");
                this.MaxNumber = reader.ReadInt("MaxNumber");
                this.PrincipalName = reader.ReadString("PrincipalName");
                this.PrincipalTypeID = reader.ReadString("PrincipalTypeID");
                this.Remark = reader.ReadString("Remark");
                this.Phone = reader.ReadString("Phone");
                // Unlike the other nullable reads, the state column is unwrapped with .Value, so
                // it must hold a value or construction throws. The number is cast straight to
                // MeetRoomStateType.
                this.State = (Business.OA.MeetRoomStateType)reader.ReadInt("state").Value;
                // The display name is taken from the State just assigned, so this line must stay
                // after the cast above.
                this.StateName = EnumNameConvert.GetNamedEnumItemDisplayName(this.State);
                this.CreateName = reader.ReadString("CreateName");
                this.CreateTypeId = reader.ReadString("CreateTypeId");
                // CreateDate is also unwrapped with .Value and must be non-null in the row.
                // ModifyDate below stays nullable.
                this.CreateDate = reader.ReadDateTime("CreateDate").Value;
                this.EditorTypeID = reader.ReadString("EditorTypeID");
                this.EditorName = reader.ReadString("EditorName");
                this.ModifyDate = reader.ReadDateTime("ModifyDate");
            }
        }
    }
}
