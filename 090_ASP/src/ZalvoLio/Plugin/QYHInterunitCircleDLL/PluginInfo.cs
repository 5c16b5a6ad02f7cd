/*
 * Describes the customer-circle plugin to the plugin framework through IPlugin: a fixed title,
 * description and version, the assembly name as plugin name, the entry controller, and the
 * validate and register objects created in the constructor. Its menu is an empty list, and
 * MenuVisible lets administrators see any item. It asks to be registered while supplying no
 * required plugins and no SQL.
 */
using ZalvoLio.Frame.Plugin;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace ZalvoLio.Plugin.QYHInterunitCircleDLL
{
    public class PluginInfo : IPlugin
    {

        public const string ControllerName = "Plug_QYHInterunitCircle";
        private ZalvoLio.Frame.Plugin.IPluginValidate m_IPluginValidate;
        private ZalvoLio.Frame.Plugin.IPluginRegister m_IPluginRegister;

        private const string m_ProductTag = "5b0e7f3c2d9a4e1f8c6b3a7d9e2f4c18";

        // No file gives the circle's settings pages a menu: they are reached by their URLs and the circle's views.
        private List<PluginMenuItem> m_menu = new List<PluginMenuItem>();

        /// <summary>
        /// The validator and registrar are created once per instance, so every read of
        /// PluginValidate and PluginRegister returns the same object.
        /// </summary>
        public PluginInfo()
        {
            m_IPluginValidate = new ZalvoLio.Frame.Plugin.PluginValidate();
            m_IPluginRegister = new ZalvoLio.Frame.Plugin.PluginRegister();
        }
        public string Title
        {
            get { return "客户圈"; }
        }

        public string Name
        {
            // Read by reflection from the runtime type's assembly on each call, so a subclass
            // defined in another assembly reports that assembly's name.
            get { return System.Reflection.Assembly.GetAssembly(this.GetType()).GetName().Name; }
        }

        public Version Version
        {
            get { return new Version(1, 0, 0, 0); }
        }


        public string EntryControllerName { get { return ControllerName; } }

        /// <summary>
        /// Auto-property with no initializer: it stays null until something assigns it.
        /// </summary>
        public List<PluginMenuItem> SubMenu
        { get; set; }

        public List<PluginMenuItem> Menu
        {
            get { return m_menu; }
        }

        /// <summary>
        /// Only isAdmin decides; Identity and item are ignored.
        /// </summary>
        public bool MenuVisible(bool isAdmin, string Identity, Frame.Plugin.PluginMenuItem item)
        {
            //设置页面只有管理员可进
            return isAdmin;
        }

        public string ProductTag
        {
            get { return m_ProductTag; }
        }

        public Frame.Plugin.IPluginValidate PluginValidate
        {
            get { return m_IPluginValidate; }
        }

        public string PlugDescription
        {
            get { return "客户圈（企业号互联），客户在微信中注册、交流、提交服务请求，后台审批、分派并处理。"; }
        }

        public Frame.Plugin.IPluginRegister PluginRegister
        {
            get { return m_IPluginRegister; }
        }


        public List<PlugRequriedInfo> PlugRequriedInfo
        {
            // Null is returned, not an empty list.
            get { return null; }
        }

        public string SQL
        {
            get { return null; }
        }

        public bool IsNeedRegister
        {
            get { return true; }
        }
    }
}
