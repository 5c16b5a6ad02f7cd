/*
 * Turns a fee-statistics row into display strings for a per-type breakdown and a trend chart.
 * Numeric columns are formatted as text with fixed fallbacks, and the caller's position index is
 * recorded in sort.
 */
using ZalvoLio.Common.DataReader;
using System.Data;
namespace ZalvoLio.Model
{
    public class FeeTypeStatistic
    {
        /// <summary>
        /// 按类型统计:项目名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 费用总额
        /// </summary>
        public string totalMoney { get; set; }

        /// <summary>
        /// 百分比
        /// </summary>
        public string percent { get; set; }

        /// <summary>
        /// 走势图中费用总额
        /// </summary>
        public string money { get; set; }

        /// <summary>
        /// 时间单位
        /// </summary>
        public string DateUnit { get; set; }

        /// <summary>
        /// 年份
        /// </summary>
        public string Unit { get; set; }


        public int sort { get; set; }

        /// <summary>
        /// 类型Id
        /// </summary>
        public string TtypeId { get; set; }

        public FeeTypeStatistic()
        {

        }

        /// <summary>
        /// i is stored as sort and is 0 when the caller omits it.
        /// </summary>
        public FeeTypeStatistic(DataRow row, int i = 0)
        {
            ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);

            name = db.ReadString("name");

            // The "p" format multiplies by 100 and uses the current culture's percent pattern, so
            // 0.125 shows as 12.50 percent under a culture with two percent decimals. A missing
            // value gives "0.00%".
            percent = db.ReadDecimal("percent").HasValue ? db.ReadDecimal("percent").Value.ToString("p") : "0.00%";

            totalMoney = db.ReadDecimal("totalMoney").HasValue ? db.ReadDecimal("totalMoney").Value.ToString() : "0.00";

            // money and totalMoney both come from the totalMoney column. Plain ToString keeps the
            // decimal's own scale, so 12.5 stays "12.5", while a missing value becomes "0.00".
            money = db.ReadDecimal("totalMoney").HasValue ? db.ReadDecimal("totalMoney").Value.ToString() : "0.00";

            Unit = db.ReadString("Dateunit");

            // Joins the years column, the character 年 and Dateunit, while Unit above holds
            // Dateunit alone.
            DateUnit = db.ReadString("years") + "年" + db.ReadString("Dateunit");

            sort = i;

            TtypeId = db.ReadString("typeId");
        }
    }
}
