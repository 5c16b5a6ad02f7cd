/*
 * Describes one IP address range: country, local text, start and end addresses as strings, and an
 * optional id, all read from a DataRow. A null row leaves every property at its default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（IPAddressInfo）
    /// </summary>
    [Serializable]
    public class IPAddressInfo
    {
        public IPAddressInfo()
        {
        }

        public IPAddressInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.Country = reader.ReadString("Country");
                this.EndIP = reader.ReadString("EndIP");
                this.ID = reader.ReadInt("ID");
                this.Local = reader.ReadString("Local");
                this.StartIP = reader.ReadString("StartIP");
            }
        }

        public string Country { get; set; }

        public string EndIP { get; set; }

        /// <summary>
        /// EndIPINT and StartIPINT are not read from the row, so after either constructor they are
        /// 0 until a caller sets them.
        /// </summary>
        public uint EndIPINT { get; set; }

        public int? ID { get; set; }

        public string Local { get; set; }

        public string StartIP { get; set; }

        public uint StartIPINT { get; set; }
    }
}
