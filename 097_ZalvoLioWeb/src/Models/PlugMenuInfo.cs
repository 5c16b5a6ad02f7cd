using ZalvoLio.Frame.Plugin;
using System.Collections.Generic;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// 插件菜单封装类
    /// </summary>
    public class PlugMenuInfo
    {
        //插件菜单对象
        public MenuTopObject MenuTopObject;

        //上级插件菜单
        public PlugMenuInfo Parent;

        //菜单数量
        public int Offset;

        //菜单事件
        public string MenuScript;

        //标题
        public string Caption;

        //插件Tag
        public string PlugTag;

        //下级菜单列表
        public List<PlugMenuInfo> SubMenu;

        //菜单等级
        public int Level;

    }
}
