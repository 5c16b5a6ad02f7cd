using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// 菜单处理内容
    /// </summary>
    [Serializable]
    public class WeiXinMenu
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string name { get; set; }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string key { get; set; }

        /// <summary>
        /// 连接
        /// </summary>
        public string url { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        public WeiXinMenuType type { get; set; }

        /// <summary>
        /// 子菜单如果有子菜单默认认为他是二级菜单
        /// </summary>
        public IEnumerable<WeiXinMenu> sub_button { get; set; }
    }
}
