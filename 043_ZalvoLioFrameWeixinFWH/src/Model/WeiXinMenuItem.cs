using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 自定义菜单的一个按钮
    /// </summary>
    public class WeiXinMenu
    {
        /// <summary>
        /// 菜单的响应动作类型，如 click、view
        /// </summary>
        public string type { get; set; }

        public string name { get; set; }

        /// <summary>
        /// click 等点击类型必须
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// view 类型必须
        /// </summary>
        public string url { get; set; }

        /// <summary>
        /// media_id 与 view_limited 类型必须
        /// </summary>
        public string media_id { get; set; }

        public List<WeiXinMenu> sub_button { get; set; }
    }

    /// <summary>
    /// 个性化菜单的匹配规则
    /// </summary>
    public class MenuMatchRule
    {
        public string group_id { get; set; }

        public string sex { get; set; }

        public string country { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        public string client_platform_type { get; set; }

        public string language { get; set; }
    }
}
