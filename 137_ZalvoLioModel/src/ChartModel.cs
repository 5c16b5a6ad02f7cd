using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 饼图中每个扇形数据信息
    /// </summary>
    public class ChartDataLabels
    {
        /// <summary>
        /// 是否可用
        /// </summary>
        public bool enabled { get; set; }
    }

    /// <summary>
    /// 饼图集合信息
    /// </summary>
    public class PieChartDataList
    {
        /// <summary>
        /// 图表名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 数据项类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 饼图中的扇形数据
        /// </summary>
        public List<List<object>> data { get; set; }

        /// <summary>
        /// 选中时的标签进行提示 
        /// </summary>
        public ChartDataLabels dataLabels { get; set; }
    }
}
