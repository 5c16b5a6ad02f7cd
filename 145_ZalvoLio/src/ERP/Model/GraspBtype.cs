/*
 * Maps one trading-partner row to an object with its short name, id, full name and bank account
 * text, read through a field reader; the parameterless constructor leaves everything null.
 */
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.ERP.Model
{
    public class GraspBtype
    {
        /// <summary>
        /// 往来单位名称
        /// </summary>
        public string Bname { get; set; }
        /// <summary>
        /// 往来单位ID
        /// </summary>
        public string BtypeId { get; set; }
        /// <summary>
        /// 往来单位名全称
        /// </summary>
        public string BfullName { get; set; }
        public string BackAccount { get; set; }

        public GraspBtype()
        {

        }

        /// <summary>
        /// 转换构造实例
        /// </summary>
        /// <param name="row"></param>
        public GraspBtype(System.Data.DataRow row)
        {
            if (row != null)
            {
                var reader = DbFieldReaderFactory.CreateReader(row);
                this.Bname = reader.ReadString("Bname");
                this.BtypeId = reader.ReadString("BtypeId");
                this.BfullName = reader.ReadString("BfullName");
                // The column name differs from the property name, so renaming either side breaks
                // this mapping.
                this.BackAccount = reader.ReadString("bankAndAcount");
            }
        }
    }
}
