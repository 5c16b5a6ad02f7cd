/*
 * Maps one row to per-style totals, an interunit count and a pool count.
 */
using System.Data;

using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Plugin.PublicPoolManage.AppCode.Model
{
    public class StyleCountInfo
    {
        public string StyleTypeID { get; set; }
        public int InterunitTotal { get; set; }
        public int PoolTotal { get; set; }

        public StyleCountInfo()
        { }

        public StyleCountInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.StyleTypeID = reader.ReadString("StyleTypeID");
                // Both totals are cast to non-nullable int, so they cannot hold an absent value
                // and read as 0 only when the parameterless constructor is used.
                this.InterunitTotal = (int)reader.ReadInt("InterunitTotal");
                this.PoolTotal = (int)reader.ReadInt("PoolTotal");
            }
        }
    }
}
