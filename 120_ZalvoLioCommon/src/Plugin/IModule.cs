/*
 * Defines the contract a plugin module implements: its name, version, entry controller, menu tree,
 * and a per-item visibility check that takes the admin flag and an identity. MenuShape tells
 * whether an item shows as a drop-down menu or as a status-bar button.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Common.Plugin
{
    public enum MenuShape
    {
        /// <summary>
        ///  下拉菜单
        /// </summary>
        TopDropMenu,
        /// <summary>
        /// 底部栏按钮
        /// </summary>
        StatusBarButton
    }
    public interface IModule
    {
        string Title { get; }
        string Name { get; }
        Version Version { get; }
        string EntryControllerName { get; }
        List<PluginMenuItem> Menu { get; }
        bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item);
    }
}
