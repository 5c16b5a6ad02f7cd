/*
 * Carries service totals for one handler (sign count, re-sign count and summed price), read from
 * one DataRow.
 */
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class ServiceExcutorInfo
    {
        /// <summary>
        /// 经办人TypeID
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 经办人名称
        /// </summary>
        public string ExcutorName { get; set; }

        /// <summary>
        /// 签字次数
        /// </summary>
        public int? FirstCount { get; set; }

        /// <summary>
        /// 补签次数
        /// </summary>
        public int? AgainCount { get; set; }

        /// <summary>
        /// 合计金额
        /// </summary>
        public decimal? SumPrice { get; set; }

        /// <summary>
        /// Copies five columns by name. The counts and the sum are nullable, so they stay null
        /// instead of becoming zero when the reader yields no value. There is no parameterless
        /// constructor, so every instance needs a row.
        /// </summary>
        public ServiceExcutorInfo(DataRow row)
        {
            ISqlDbFieldReader dr = DbFieldReaderFactory.CreateReader(row);
            TypeID = dr.ReadString("TypeID");
            ExcutorName = dr.ReadString("ExcutorName");
            FirstCount = dr.ReadInt("FirstCount");
            AgainCount = dr.ReadInt("AgainCount");
            SumPrice = dr.ReadDecimal("SumPrice");
        }
    }
}
