/*
 * Carries one meeting room's data and is marked serializable. The row constructor fills it through
 * the field reader. FacilityList is never read from the row; MeetRoomManager attaches it after
 * construction from a separate facility table.
 */
using ZalvoLio.Model;
using ZalvoLio.Common.Resources;
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.OA
{
    /// <summary>
    /// 会议室信息
    /// </summary>
    [Serializable]
    public class MeetRoomInfo
    {
        public MeetRoomInfo()
        {
        }

        public MeetRoomInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.Id = sqlReader.ReadInt("Id");
                this.Name = sqlReader.ReadString("Name");
                this.Location = sqlReader.ReadString("Location");
                this.MaxNumber = sqlReader.ReadInt("MaxNumber");
                this.PrincipalName = sqlReader.ReadString("PrincipalName");
                this.PrincipalTypeID = sqlReader.ReadString("PrincipalTypeID");
                this.Remark = sqlReader.ReadString("Remark");
                this.Phone = sqlReader.ReadString("Phone");
                // State and CreateDate are taken with .Value, so the row must have non-null state
                // and CreateDate columns or the constructor throws InvalidOperationException. The
                // other nullable columns pass through as null.
                this.State = (MeetRoomStateType)sqlReader.ReadInt("state").Value;
                // StateName is resolved once from State here and is not updated if State changes
                // later.
                this.StateName = EnumNameConvert.GetNamedEnumItemDisplayName(this.State);
                this.CreateName = sqlReader.ReadString("CreateName");
                this.CreateTypeId = sqlReader.ReadString("CreateTypeId");
                this.CreateDate = sqlReader.ReadDateTime("CreateDate").Value;
            }
        }

        public int? Id { get; set; }

        public string Name { get; set; }

        public string Location { get; set; }

        public int? MaxNumber { get; set; }

        /// <summary>
        /// Null after construction. GetList fills it only for rooms that have matching facility
        /// rows, while GetDetail always sets it, possibly to an empty list.
        /// </summary>
        public List<EnumItemInfo> FacilityList { get; set; }

        public string PrincipalTypeID { get; set; }

        public string PrincipalName { get; set; }

        public string Remark { get; set; }

        public string Phone { get; set; }

        public MeetRoomStateType State { get; set; }

        public string CreateTypeId { get; set; }

        public string CreateName { get; set; }

        public DateTime CreateDate { get; set; }

        public string StateName { get; set; }
    }
}
