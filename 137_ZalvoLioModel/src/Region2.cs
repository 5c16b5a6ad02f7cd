/*
 * Reads a row with ID, ProvinceName, ParentID and SortOrder into the inherited value/text pair.
 * ParentID holds the ID of the entry it sits under, and three flags are read: HasCity, HasRegion
 * and IsDefault.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class Region2 : RegionBaseInfo
    {
        public Int32? ParentID { get; set; }
        public Boolean HasCity { get; set; }
        public Boolean HasRegion { get; set; }
        public Boolean IsDefault { get; set; }

        #region ----- Ctors -----

        public Region2() { }

        public Region2(DataRow row)
        {
            if (row == null)
            {
                return;
            }

            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.value = reader.ReadInt("ID");
            this.text = reader.ReadString("ProvinceName");
            this.ParentID = reader.ReadInt("ParentID");
            this.SortOrder = reader.ReadInt("SortOrder");
            // Each flag column is read twice and copied only when it is true. A false column and
            // the default false give the same result, and the column must hold a value for .Value
            // to succeed.
            if (reader.ReadBool("HasCity").Value)
            {
                this.HasCity = reader.ReadBool("HasCity").Value;
            }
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
