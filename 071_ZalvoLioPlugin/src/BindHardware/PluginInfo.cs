/*
 * Plugin descriptor that the host reads through IPlugin: display name, title, entry controller,
 * product tag, version 1.0.0, and the validator and registrar objects built in the constructor. It
 * declares no menu, no required plugins and no SQL, and it requires registration. It also
 * implements the outside login interface: CheckLoginLimit and AddMac go straight to a new
 * LimitManageDAL without a LimitManager, so they need no logged-in user.
 */
using System;
using System.Collections.Generic;
using ZalvoLio.Frame.Plugin;
using System.Data;

namespace ZalvoLio.Plugin.BindHardware
{
    /// <summary>
    /// 插件信息。
    /// </summary>
    public class PluginInfo : IPlugin, OutSidePlugInterface.IPlugin_BindHardwareInfo
    {
        /// <summary>
        /// Under the MVC naming convention this value names Plug_BindHardwareController without its
        /// Controller suffix, so renaming the class also means changing this string.
        /// </summary>
        public const string ControllerName = "Plug_BindHardware";

        public PluginInfo()
        {
            this.m_IPluginValidate = new PluginValidate();
            this.m_IPluginRegister = new PluginRegister();
        }
        /// <summary>
        /// 插件入口是哪个控制器
        /// </summary>
        public string EntryControllerName
        {
            get { return ControllerName; }
        }
        /// <summary>
        /// 插件菜单信息
        /// </summary>
        public List<PluginMenuItem> Menu
        {
            // A null menu means the plugin adds no menu items, and MenuVisible below answers true
            // for any item it is asked about.
            get { return null; }
        }
        /// <summary>
        /// 菜单是否可见
        /// </summary>
        /// <returns></returns>
        public bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item)
        {
            return true;
        }
        public string Name
        {
            get { return "CRM系统账号绑定硬件"; }
        }
        /// <summary>
        /// 插件安装验证接口，在配置插件和注册插件时会调用
        /// </summary>
        private IPluginValidate m_IPluginValidate;
        public IPluginValidate PluginValidate
        {
            get
            {
                return m_IPluginValidate;
            }
        }
        /// <summary>
        /// 插件特征，由厂商提供产品线传进来，用于产品识别
        /// </summary>
        const string m_ProductTag = "3a8b26b20c34456cb8b53d512426ec29";
        public string ProductTag
        {
            get { return m_ProductTag; }
        }
        public string Title
        {
            get { return "MAC地址绑定"; }
        }
        public Version Version
        {
            get { return new Version(1, 0, 0); }
        }

        public DataRow CheckLoginLimit(string employeeTypeID, bool isWorkday, bool isMobile, string mac)
        {
            // Returns the first row of the check procedure's result, or null when the procedure
            // returns no rows.
            return new LimitManageDAL().CheckLimit(employeeTypeID, isWorkday, isMobile, mac);
        }

        public void AddMac(string employeeTypeID, string mac,int device)
        {
            // The int is cast to DeviceType without a range check before it is stored.
            new LimitManageDAL().InsertMac(employeeTypeID, mac, (DeviceType)device);
        }

        public string PlugDescription
        {
            get { return "绑定MAC地址插件，即是否允许操作员在指定的电脑端使用，分别可以设置登陆时间限制（是否工作日登陆、是否工作时间登陆）、登陆电脑设置（是否为绑定的MAC地址，仅ie浏览器支持），从不同方面保障操作员登陆限制，更大程度提升了系统使用安全性。如需购买，请联系当地代理商或厂商（000-00000000）"; }
        }
        /// <summary>
        /// 插件注册接口，在注案插件时会调用
        /// </summary>
        private IPluginRegister m_IPluginRegister;
        public IPluginRegister PluginRegister
        {
            get
            {
                return m_IPluginRegister;
            }
        }

        public List<PlugRequriedInfo> PlugRequriedInfo
        {
            get { return null; }
        }

        public string SQL
        {
            get { return null; }
        }


        /// <summary>
        /// True means the host must run the registrar returned by PluginRegister before the plugin
        /// is used.
        /// </summary>
        public bool IsNeedRegister
        {
            get { return true; }
        }
    }
}
