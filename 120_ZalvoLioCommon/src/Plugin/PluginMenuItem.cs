/*
 * One node of a plugin's menu tree, with its caption, action, display shape and nested submenu
 * items.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Common.Plugin
{
    public class PluginMenuItem
    {
        public string Caption { get; set; }
        public string Action { get; set; }
        public List<PluginMenuItem> SubMenu { get; set; }
        public MenuShape Shape { get; set; }

    }
}
