using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 预算项
    /// </summary>
    [Serializable]
    public class BudgetItemInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// 预算ID
        /// </summary>
        public string BudgetTypeID { get; set; }

        /// <summary>
        /// 经费方式ID
        /// </summary>
        public string FeeStyleTypeID { get; set; }

        /// <summary>
        /// 经费方式名称
        /// </summary>
        public string FeeStyleName { get; set; }

        /// <summary>
        /// 一季度
        /// </summary>
        public decimal? Q1 { get; set; }

        /// <summary>
        /// 二季度
        /// </summary>
        public decimal? Q2 { get; set; }

        /// <summary>
        /// 三季度
        /// </summary>
        public decimal? Q3 { get; set; }

        /// <summary>
        /// 四季度
        /// </summary>
        public decimal? Q4 { get; set; }

        /// <summary>
        /// 一月
        /// </summary>
        public decimal? M1 { get; set; }

        /// <summary>
        /// 二月
        /// </summary>
        public decimal? M2 { get; set; }

        /// <summary>
        /// 三月
        /// </summary>
        public decimal? M3 { get; set; }

        /// <summary>
        /// 四月
        /// </summary>
        public decimal? M4 { get; set; }

        /// <summary>
        /// 五月
        /// </summary>
        public decimal? M5 { get; set; }

        /// <summary>
        /// 六月
        /// </summary>
        public decimal? M6 { get; set; }

        /// <summary>
        /// 七月
        /// </summary>
        public decimal? M7 { get; set; }

        /// <summary>
        /// 八月
        /// </summary>
        public decimal? M8 { get; set; }

        /// <summary>
        /// 九月
        /// </summary>
        public decimal? M9 { get; set; }

        /// <summary>
        /// 十月
        /// </summary>
        public decimal? M10 { get; set; }

        /// <summary>
        /// 十一月
        /// </summary>
        public decimal? M11 { get; set; }

        /// <summary>
        /// 十二月
        /// </summary>
        public decimal? M12 { get; set; }

        /// <summary>
        /// 合计
        /// </summary>
        public decimal? Total { get; set; }

        public BudgetItemInfo() { }

        /// <summary>
        /// Holds budget amounts per fee style for the four quarters, the twelve months and a total.
        /// A null row leaves ID at 0 and everything else null.
        /// </summary>
        public BudgetItemInfo(System.Data.DataRow row)
        {
            if (row != null)
            {
                ZalvoLio.Common.DataReader.ISqlDbFieldReader db = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                // ID is not nullable, so a null column becomes 0. An ID of 0 cannot be told apart
                // from a row that has no ID.
                ID = db.ReadInt("ID") ?? 0;
                BudgetTypeID = db.ReadString("BudgetTypeID");
                FeeStyleTypeID = db.ReadString("FeeStyleTypeID");
                FeeStyleName = db.ReadString("FeeStyleName");
                // The quarter, month and Total values are read exactly as stored. Nothing here
                // checks that the months add up to the quarters, or the quarters to Total; for
                // example, M1 to M3 at 10 each give no guarantee that Q1 is 30.
                Q1 = db.ReadDecimal("Q1");
                Q2 = db.ReadDecimal("Q2");
                Q3 = db.ReadDecimal("Q3");
                Q4 = db.ReadDecimal("Q4");
                M1 = db.ReadDecimal("M1");
                M2 = db.ReadDecimal("M2");
                M3 = db.ReadDecimal("M3");
                M4 = db.ReadDecimal("M4");
                M5 = db.ReadDecimal("M5");
                M6 = db.ReadDecimal("M6");
                M7 = db.ReadDecimal("M7");
                M8 = db.ReadDecimal("M8");
                M9 = db.ReadDecimal("M9");
                M10 = db.ReadDecimal("M10");
                M11 = db.ReadDecimal("M11");
                M12 = db.ReadDecimal("M12");
                Total = db.ReadDecimal("Total");
            }
        }
    }
}
