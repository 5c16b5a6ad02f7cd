/*
 * Holds one line of the fee-management list, copied from a data row whose column names partly
 * differ from the property names: realDate fills RealTime and name fills ItemName.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 费用管理列表数据明细
    /// </summary>
    public class FeeDataDetails
    {
        /// <summary>
        /// 费用主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 金额
        /// </summary>
        public decimal? Money { get; set; }

        /// <summary>
        /// 费用类型ID
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 经办人姓名
        /// </summary>
        public string CreateName { get; set; }

        /// <summary>
        /// 费用发生日期
        /// </summary>
        public DateTime? RealTime { get; set; }

        /// <summary>
        /// 费用类型
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// 总记录条数
        /// </summary>
        public int? TotalRow { get; set; }

        /// <summary>
        /// Unlike several sibling models, this constructor does not test row for null before
        /// creating the reader; every property is a string or nullable, so none needs a default.
        /// </summary>
        public FeeDataDetails(DataRow row)
        {
            ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);

            Subject = db.ReadString("subject");
            Money = db.ReadDecimal("money");
            TypeId = db.ReadString("TypeId");
            CreateName = db.ReadString("CreateName");
            RealTime = db.ReadDateTime("realDate");
            ItemName = db.ReadString("name");
            // Each list line also carries the totalRow column, which the property comment
            // describes as the total record count.
            TotalRow = db.ReadInt("totalRow");
        }
    }
}
