using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// The carrier for one dashboard widget; SortOrder gives its position among the other widgets.
    /// </summary>
    public class WidgetModel
    {
        /// <summary>
        /// 部件名称
        /// </summary>
        public string WidgetName { get; set; }

        /// <summary>
        /// 查询数据所用字段
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// 部件状态,交互事件
        /// </summary>
        public string WidgetStatus { get; set; }

        /// <summary>
        /// 顺序
        /// </summary>
        public int SortOrder { get; set; }
    }
}
