/*
 * Reads a row with ID, CityName, ParentID and SortOrder into the inherited value/text pair.
 * ParentID holds the ID of the entry it sits under, and two flags are read: HasRegion and
 * IsDefault.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class Region3 : RegionBaseInfo
    {
        public Int32? ParentID { get; set; }
        public Int32? SortOrder { get; set; }
        public Boolean HasRegion { get; set; }
        public Boolean IsDefault { get; set; }

        #region ----- Ctors -----

        public Region3() { }

        public Region3(DataRow row)
        {
            if (row == null)
            {
                return;
            }

            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.value = reader.ReadInt("ID");
            this.text = reader.ReadString("CityName");
            this.ParentID = reader.ReadInt("ParentID");
            this.SortOrder = reader.ReadInt("SortOrder");
            // A flag is copied only when its column is true. False leaves the default false, so
            // both flags end up matching their columns.
            if (reader.ReadBool("HasRegion").Value)
            {
                this.HasRegion = reader.ReadBool("HasRegion").Value;
            }
            if (reader.ReadBool("IsDefault").Value)
            {
                this.IsDefault = reader.ReadBool("IsDefault").Value;
            }
        }
        #endregion
    }
}
