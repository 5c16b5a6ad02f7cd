/*
 * Maps one row of the ERP "P" type table to an object holding its id, short name, full name and
 * user code, read through a field reader.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspPtype
    {
        public string PtypeId { get; set; }
        public string Pname { get; set; }
        public string PfullName { get; set; }
        public string PuserCode { get; set; }

        public GraspPtype()
        {
        }

        public GraspPtype(System.Data.DataRow row)
        {
            // A null row leaves all four properties null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.PtypeId = reader.ReadString("PtypeId");
                this.PfullName = reader.ReadString("PfullName");
                this.Pname = reader.ReadString("Pname");
                this.PuserCode = reader.ReadString("PuserCode");
            }
        }
    }
}
