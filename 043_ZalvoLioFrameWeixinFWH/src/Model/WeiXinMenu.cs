using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinFWH.Model 
{
   /// <summary>
   /// 菜单信息
   /// </summary>
    public class RootWeiXinMenu{
        /// <summary>
        /// Top-level buttons serialize under the key "button", matching the menu-create body.
        /// </summary>
        public List<WeiXinMenu> button { get; set; }
    }

    /// <summary>
    /// 自定义菜单数据
    /// </summary>
    public class ConditionalMenu
    {
        /// <summary>
        /// 具体菜单数据
        /// </summary>
        public List<WeiXinMenu> button { get; set; }
        /// <summary>
        /// 菜单显示规则
        /// </summary>
        public MenuMatchRule matchrule { get; set; }
        /// <summary>
        /// 菜单id(微信返回菜单的id，删除时用)
        /// </summary>
        public string menuid { get; set; }
    }

    /// <summary>
    /// 获取使用的菜单option
    /// </summary>
    public class QueryDefaultMenuItem
    {
        /// <summary>
        /// 菜单具体信息
        /// </summary>
        public List<WeiXinMenu> button { get; set; }
        /// <summary>
        /// 菜单ID
        /// </summary>
        public string menuid { get; set; }
    }

    /// <summary>
    /// 获取当前使用菜单
    /// </summary>
    public class QueryMenu
    {
        /// <summary>
        /// 默认菜单信息
        /// </summary>
        public QueryDefaultMenuItem menu { get; set; }

        /// <summary>
        /// 除默认菜单外的根据规则显示的菜单
        /// </summary>
        public List<ConditionalMenu> conditionalmenu { get; set; }
    }
}
