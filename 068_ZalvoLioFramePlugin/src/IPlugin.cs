using System;
using System.Collections.Generic;
using ZalvoLio.Frame.Plugin;

namespace ZalvoLio.Frame.Plugin
{
    /// <summary>
    /// CRM插件的脚本安装接口
    /// </summary>
    public interface IPlugSql
    {
        /// <summary>
        /// Product name this setup script belongs to.
        /// </summary>
        string ProductName { get; }
        string Description { get; }
        /// <summary>
        /// Raw SQL text for module setup; this contract does not say when or how it is run.
        /// </summary>
        string SQL { get; }
    }

    /// <summary>
    /// CRM插件的主接口
    /// </summary>
    public interface IPlugin
    {
        /// <summary>
        /// 插件模块显示名
        /// </summary>
        string Title { get; }
        /// <summary>
        /// 插件模块名
        /// </summary>
        string Name { get; }
        /// <summary>
        /// 插件模块版本号
        /// </summary>
        Version Version { get; }
        /// <summary>
        /// 插件模块的对外访问的Controller
        /// </summary>
        string EntryControllerName { get; }
        /// <summary>
        /// 插件模块对应的产品识别码
        /// </summary>
        string ProductTag { get; }
        /// <summary>
        /// 插件模块的菜单
        /// </summary>
        List<PluginMenuItem> Menu { get; }
        /// <summary>
        /// 插件模块的授权验证方法
        /// </summary>
        IPluginValidate PluginValidate { get; }
        /// <summary>
        /// 插件模块的绑定经纪人方法
        /// </summary>
        IPluginRegister PluginRegister { get; }
        /// <summary>
        /// 定义相关的产品类型、版本号
        /// </summary>
        List<PlugRequriedInfo> PlugRequriedInfo { get; }
        /// <summary>
        /// Module description text, separate from the menu item captions.
        /// </summary>
        string PlugDescription { get; }
        /// <summary>
        /// Called per menu item with the caller's admin flag and identity; returning false keeps
        /// that item out of view.
        /// </summary>
        bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item);
        string SQL { get; }
        /// <summary>
        /// When true, the module expects registration through PluginRegister.
        /// </summary>
        bool IsNeedRegister { get; }
    }
}
