/*
 * Holds one chart series for JSON: its name, chart type, numeric values and label settings, each
 * given a fixed lowercase JSON key by Newtonsoft.Json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalvoLio.Model
{
    public class ChartDataList
    {
        /// <summary>
        /// 图表名称
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string name { get; set; }

        /// <summary>
        /// 图表类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string type { get; set; }

        /// <summary>
        /// 图表数据
        /// </summary>
        [JsonProperty(PropertyName = "data")]
        public List<double> data { get; set; }

        /// <summary>
        /// 图表文本显示配置
        /// </summary>
        [JsonProperty(PropertyName = "dataLabels")]
        public ChartDataLabels dataLabels { get; set; }
    }
}
