/*
 * Maps one row of the ERP "K" type table to an object holding its id, short name, full name and
 * user code, read through a field reader.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspKtype
    {
        public string KtypeId { get; set; }
        public string Kname { get; set; }
        public string KfullName { get; set; }
        public string KuserCode { get; set; }

        public GraspKtype()
        {
        }

        public GraspKtype(System.Data.DataRow row)
        {
            // A null row leaves all four properties null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.KtypeId = reader.ReadString("KtypeId");
                this.KfullName = reader.ReadString("KfullName");
                this.Kname = reader.ReadString("Kname");
                this.KuserCode = reader.ReadString("KuserCode");
            }
        }
    }
}
