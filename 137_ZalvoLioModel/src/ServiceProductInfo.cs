/*
 * Holds a product's ID, name and service count, read straight from a DataRow.
 */
using System.Data;

namespace ZalvoLio.Model
{
    public class ServiceProductInfo
    {
        /// <summary>
        /// 产品TypeID
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        public int? Amount { get; set; }

        public ServiceProductInfo(DataRow row) 
        {
            TypeID = row["typeId"].ToString();
            Name = row["Name"].ToString();
            // ServiceNum must hold integer text. DBNull converts to an empty string, which makes
            // int.Parse throw FormatException.
            Amount = int.Parse(row["ServiceNum"].ToString());
        }

    }
}
