/*
 * Reads a row with ID, CountryName and SortOrder into the value/text pair and SortOrder inherited
 * from RegionBaseInfo. It also reads three flags: HasProvince, HasCity and HasRegion.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class Region1 : RegionBaseInfo
    {
        public Boolean HasProvince { get; set; }
        public Boolean HasCity { get; set; }
        public Boolean HasRegion { get; set; }

        #region ----- Ctors -----

        public Region1() { }

        public Region1(DataRow row)
        {
            if (row == null)
            {
                return;
            }

            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.value = reader.ReadInt("ID");
            this.text = reader.ReadString("CountryName");
            this.SortOrder = reader.ReadInt("SortOrder");
            // Each flag column must hold a value because .Value is read from the result. Only true
            // is copied, and false leaves the property at its default false, so the property ends
            // up equal to the column either way.
            if (reader.ReadBool("HasProvince").Value)
            {
                this.HasProvince = reader.ReadBool("HasProvince").Value;
            }
            if (reader.ReadBool("HasCity").Value)
            {
                this.HasCity = reader.ReadBool("HasCity").Value;
            }
            if (reader.ReadBool("HasRegion").Value)
            {
                this.HasRegion = reader.ReadBool("HasRegion").Value;
            }
        }
        #endregion
    }
}
