using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One existing customer whose checked field has the same value as the customer being saved.
    /// </summary>
    [Serializable]
    public class InterunitEqualInfo
    {
        public string Name { get; set; }

        public string CreatorName { get; set; }

        public InterunitEqualInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public InterunitEqualInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Name = reader.ReadString("Name");
                this.CreatorName = reader.ReadString("CreatorName");
            }
        }
    }
}
