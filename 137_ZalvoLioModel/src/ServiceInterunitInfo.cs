/*
 * Carries service totals for one counterparty (service count and summed price), read from one
 * DataRow.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class ServiceInterunitInfo
    {
        /// <summary>
        /// 对方TypeID
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 对方单位名称
        /// </summary>
        public string InterunitName { get; set; }

        /// <summary>
        /// 次数
        /// </summary>
        public int? ServiceNum { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal? SumPrice { get; set; }

        /// <summary>
        /// Reads four columns by name. ServiceNum and SumPrice are nullable and keep a null read as
        /// null. As the only constructor, it requires a row for every instance.
        /// </summary>
        public ServiceInterunitInfo(DataRow row)
        {
            ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
            TypeID = dr.ReadString("TypeID");
            InterunitName = dr.ReadString("InterunitName");
            ServiceNum = dr.ReadInt("ServiceNum");
            SumPrice = dr.ReadDecimal("SumPrice");
        }
    }
}
