/*
 * Maps one row of the ERP "A" type table to an object with its id, full name and user code, read
 * through a field reader.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspAtype
    {
        /// <summary>
        /// 部门ID
        /// </summary>
        public string AtypeId { get; set; }
        public string Afullname { get; set; }
        public string Ausercode { get; set; }

        public GraspAtype()
        {

        }

        public GraspAtype(System.Data.DataRow row)
        {
            // A null row leaves all three properties null rather than throwing.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.AtypeId = reader.ReadString("AtypeId");
                this.Afullname = reader.ReadString("Afullname");
                this.Ausercode = reader.ReadString("Ausercode");
            }
        }

    }
}
