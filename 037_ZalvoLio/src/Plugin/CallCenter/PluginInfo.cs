/*
 * Describes a plugin to the host frame through IPlugin: fixed values for the entry controller,
 * title, description, version and product tag, and a menu tree placed under the Setting top menu.
 * The constructor builds one validation object and one registration object, and the matching
 * properties return those same instances on every read. Name is taken at run time from the
 * assembly of the instance's type. The same file also holds HelpMePluginRegister and
 * HelpMePluginValidate, which ignore their inputs: one reports success, the other reports no
 * limit.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using ZalvoLio.Common;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.Common.Web;

namespace ZalvoLio.Plugin.CallCenter
{
    /// <summary>
    /// 插件描述
    /// </summary>
    public class PluginInfo : IPlugin
    {
        /// <summary>
        /// Both are created once in the constructor, so every read of PluginRegister or
        /// PluginValidate hands the host the same object.
        /// </summary>
        private IPluginRegister m_IPluginRegister;
        private IPluginValidate m_IPluginValidate;
        private const string m_ProductTag = "4d99c6eff5a045feb19b165ee23bd0aa";
		/// <summary>
		/// 入口Controller
		/// </summary>
		public const string ControllerName = "Plug_HelpMe";

        /// <summary>
        /// The Menu property returns this list itself, not a copy, so a caller that edits it
        /// changes what this instance reports from then on. The first entry has an empty Action and
        /// only groups its three children under Setting at offset 0. The second entry, captioned
        /// "-", also has no action and sits at offset 1.
        /// </summary>
        private List<PluginMenuItem> m_menu = new List<PluginMenuItem>()
            {
                new PluginMenuItem()
                {
                    Caption = "帮我吧",
                    Action = string.Empty,
                    MenuTopParent =MenuTopObject.Setting,
                    Offset=0,
                    Shape= MenuShape.Item,
                    SubMenu= new List<PluginMenuItem>()
                    {
                        new PluginMenuItem()
                        {
                            // Child actions are controller paths. A SubMenu of null marks each
                            // child as a leaf.
                            Caption = "参数设置",
                            Action = "/HelpMeSetting/",
                            SubMenu=null
                        },
                        new PluginMenuItem()
                        {
                            Caption = "客户主分类同步设置",
                            Action = "/HelpMeInterunitStyleSetting/",
                            SubMenu=null
                        },
                        new PluginMenuItem()
                        {
                            Caption = "客服列表",
                            Action = "/HelpMeKFList/",
                            SubMenu=null
                        }
                    }
                },
                 new PluginMenuItem()
                 {
                     Caption = "-",
                    Action = string.Empty,
                    MenuTopParent =MenuTopObject.Setting,
                    Offset=1,
                    Shape= MenuShape.Item
                }
            };


        public PluginInfo()
        {
            m_IPluginValidate = new PluginValidate();
            m_IPluginRegister = new PluginRegister();
        }

        /// <summary>
        /// 入口Controller
        /// </summary>
        public string EntryControllerName
        {
            get { return ControllerName; }
        }


        /// <summary>
        /// 插件菜单
        /// </summary>
        public List<PluginMenuItem> Menu
        {
            get { return m_menu; }
        }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name
        {
            get
            {
                // The name comes from the assembly of the runtime type, so a subclass defined in
                // another assembly reports that assembly's simple name.
                return Assembly.GetAssembly(GetType()).GetName().Name;
            }
        }

        /// <summary>
        /// 插件验证
        /// </summary>
        public IPluginValidate PluginValidate
        {
            get
            {
                return m_IPluginValidate;
            }
        }

        /// <summary>
        /// 插件授权标
        /// </summary>
        public string ProductTag
        {
            get
            {
                return m_ProductTag;
            }
        }

        /// <summary>
        /// 插件标题
        /// </summary>
        public string Title
        {
            get
            {
                return "帮我吧";
            }
        }

        /// <summary>
        /// 版本号
        /// </summary>
        public Version Version
        {
            get
            {
                // A new Version object is built on each read, so two reads are equal in value but
                // are different objects.
                return new Version(1, 0, 0, 0);
            }
        }

        /// <summary>
        /// 菜单显示
        /// </summary>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        public bool MenuVisible(bool isAdmin, string Identity, PluginMenuItem item)
        {
            //设置与参数
            if (isAdmin)
                return true;
            // Identity and item are never read: every menu item is shown to admins and hidden from
            // everyone else.
            return false;
        }

        public List<PlugRequriedInfo> PlugRequriedInfo
        {
            // Each read returns a new, empty list, so the host gets no requirement entries and
            // changes to the list are not kept.
            get
            {
                //这个插件不需要重启，修改代码也不需要重启
                return new List<PlugRequriedInfo>();
            }
        }

        /// <summary>
        /// 插件描述
        /// </summary>
        public string PlugDescription
        {
            get
            {
                return "星河CRM对接帮我吧插件。";
            }
        }

        public IPluginRegister PluginRegister
        {
            get
            {
                return m_IPluginRegister;
            }
        }

        /// <summary>
        /// 插件升级SQL
        /// </summary>
        public string SQL
        {
            // An empty string gives the host no upgrade statements to run.
            get { return string.Empty; }
        }

        /// <summary>
        /// 是否需要注册
        /// </summary>
        public bool IsNeedRegister
        {
            get
            {
                return true;
            }
        }
    }

    /// <summary>
    /// 帮我吧插件注册类
    /// </summary>
    public class HelpMePluginRegister : IPluginRegister
    {
        /// <summary>
        /// None of the arguments is read. ErrMsg is always set to the empty string, and
        /// registration always reports success.
        /// </summary>
        public bool RegisterPlugin(string LicenseTag, string productTag, string AuthCode,string CrmLicenseKey, string oldLicenseTag, out string ErrMsg)
        {
            ErrMsg = "";

            return true;
        }
    }

    /// <summary>
    /// 帮我吧插件验证类
    /// </summary>
    public class HelpMePluginValidate : IPluginValidate
    {
        /// <summary>
        /// The result does not depend on the arguments: it always carries an empty LicenseTag and
        /// PluginInvalidateType.NoLimit.
        /// </summary>
        public PluginValidateResult Validate(string LicenseTag, string productTag, string AuthCode)
        {
            return new PluginValidateResult()
            {
                LicenseTag = "",
                PluginInvalidateType = PluginInvalidateType.NoLimit
            };
        }
    }
}
