/*
 * Holds TypeId, ParId, FullName, UserCode and SonNum read from a DataRow.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class StockInfo
    {
        public string TypeId { get; set; }

        public string ParId { get; set; }

        public string FullName { get; set; }

        public string UserCode { get; set; }

        public int? SonNum { get; set; }


        /// <summary>
        /// This is the only constructor, so each instance comes from a row; a null row leaves every
        /// property null.
        /// </summary>
        public StockInfo(DataRow dr)
        {
            if (dr != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(dr);
                TypeId = reader.ReadString("TypeId");
                ParId = reader.ReadString("ParId");
                // FullName is read from the Fullname column.
                FullName = reader.ReadString("Fullname");
                UserCode = reader.ReadString("UserCode");
                SonNum = reader.ReadInt("SonNum");
            }
        }
    }
}
