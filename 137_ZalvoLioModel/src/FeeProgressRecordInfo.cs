/*
 * Extends ProgressRecordInfo with a CoFeeTypeID string and fills both its own and the inherited
 * values from a DataRow. A null row leaves everything at its defaults.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class FeeProgressRecordInfo :ProgressRecordInfo
    {
        public string CoFeeTypeID { get; set; }

        public FeeProgressRecordInfo()
        {
        }

        public FeeProgressRecordInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                this.CoFeeTypeID = reader.ReadString("CoFeeTypeID");
                this.Description = reader.ReadString("Description");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                // CreatorName comes from a column called Name, not CreatorName.
                this.CreatorName = reader.ReadString("Name");
                this.CreateDate =reader.ReadDateTime("CreateDate");
            }
        }
    }
}
