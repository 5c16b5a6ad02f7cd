using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One planned collection date of a contract (a CRM_ContractCoDate row): its kind, the date and whether
    /// the money has come in.
    /// </summary>
    [Serializable]
    public class ContractGatherDateInfo
    {
        public int DateType { get; set; }

        public DateTime? DateValue { get; set; }

        public bool IsOK { get; set; }

        public ContractGatherDateInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public ContractGatherDateInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.DateType = reader.ReadInt("DateType") ?? default(int);
                this.DateValue = reader.ReadDateTime("DateValue");
                this.IsOK = reader.ReadBool("IsOK") ?? default(bool);
            }
        }
    }
}
