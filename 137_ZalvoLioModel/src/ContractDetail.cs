/*
 * Extends the serializable contract record with a description and replacement fields read from a
 * data row, after the base constructor has read the shared contract columns.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class ContractDetail:ContractInfo
    {
        public string Description { get; set; }

        public string Replacement { get; set; }

        public string ReplacementName { get; set; }
        public ContractDetail() { }


        public ContractDetail(DataRow row)
            : base(row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                // Description comes from the ContractItem column, not from a column named
                // description.
                this.Description = reader.ReadString("ContractItem");
                this.Replacement = reader.ReadString("Replacement");
                this.ReplacementName = reader.ReadString("ReplacementName");
            }
        }
    }
}
