/*
 * Maps one voucher-type row to an object holding the type id and its name, read through a field
 * reader.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspVchType
    {
        /// <summary>
        /// 单据类型ID
        /// </summary>
        public string Vchtype { get; set; }
        /// <summary>
        /// 单据类型名称
        /// </summary>
        public string Vname { get; set; }

        public GraspVchType()
        {

        }

        public GraspVchType(System.Data.DataRow row)
        {
            // A null row leaves both properties null.
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.Vchtype = reader.ReadString("Vchtype");
                this.Vname = reader.ReadString("Vname");
            }
        }
    }
}
