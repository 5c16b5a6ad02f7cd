/*
 * Reads a row with ID, RegionName, ParentID and SortOrder into the inherited value/text pair. It
 * reads only an IsDefault flag and no Has... flags.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class Region4 : RegionBaseInfo
    {
        public Int32? ParentID { get; set; }
        public Int32? SortOrder { get; set; }
        public Boolean IsDefault { get; set; }

        #region ----- Ctors -----

        public Region4() { }

        public Region4(DataRow row)
        {
            if (row == null)
            {
                return;
            }
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.value = reader.ReadInt("ID");
            this.text = reader.ReadString("RegionName");
            this.ParentID = reader.ReadInt("ParentID");
            this.SortOrder = reader.ReadInt("SortOrder");
            // IsDefault is set only when the column is true, and a false column leaves the default
            // false.
            if (reader.ReadBool("IsDefault").Value)
            {
                this.IsDefault = reader.ReadBool("IsDefault").Value;
            }
        }
        #endregion
    }
}
