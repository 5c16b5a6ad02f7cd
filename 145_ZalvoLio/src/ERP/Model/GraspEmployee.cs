/*
 * Maps one employee row to an object holding its statistics id, short name and full name, read
 * through a field reader.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspEmployee
    {
        /// <summary>
        /// 用于统计的ID
        /// </summary>
        public string EtypeId { get; set; }
        public string Ename { get; set; }
        public string EfullName { get; set; }

        public GraspEmployee()
        {
        }

        public GraspEmployee(System.Data.DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.EtypeId = reader.ReadString("EtypeId");
                this.EfullName = reader.ReadString("efullname");
                this.Ename = reader.ReadString("Ename");
                // Falls back to the full name when the short name is null or empty, so Ename is
                // usually usable as a display name; this needs EfullName to be read first.
                if (string.IsNullOrEmpty(this.Ename))
                {
                    this.Ename = this.EfullName;
                }
            }
        }
    }
}
