/*
 * Describes a menu tree. Each MenuModel has a caption, link, click text, key and nested children,
 * and MenuInfo groups a caption with two menu lists.
 */
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    public class MenuModel
    {
        public string Caption { get; set; }
        public string Url { get; set; }
        public string Click { get; set; }
        public string MenuKey { get; set; }
        public List<MenuModel> Children { get; set; }
        public bool isParentMenu
        {
            get
            {
                // Null and empty Children both count as a leaf.
                return Children != null && Children.Count > 0;
            }
        }
        public MenuModel()
        {
            // MenuKey starts as an empty string rather than null.
            this.MenuKey = string.Empty;
        }
    }
    public class MenuInfo
    {
        public string Caption { get; set; }
        public List<MenuModel> topFun { get; set; }

        public List<MenuModel> otherFun { get; set; }
    }
}
