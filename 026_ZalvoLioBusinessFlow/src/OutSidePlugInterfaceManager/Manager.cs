/*
 * Looks up plugin services among the modules loaded by PluginManager.Current and checks plugin
 * licences. A single instance exists: it is created once in a static field, and the constructor is
 * private. GetPlugService visits each loaded module and collects two kinds of results: the plugin
 * object itself, when it implements T, and a new instance of every other concrete class in that
 * module's assembly that implements T. The typed properties take the first result, so every read
 * scans the assemblies again and builds new instances; each property returns null when there is
 * none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvoLio.Frame.Plugin;
using ZalvoLio.OutSidePlugInterface;

namespace ZalvoLio.OutSidePlugInterfaceManager
{
    /// <summary>
    /// 外部插件接口管理：在已加载的插件（PluginManager.Current）中查找实现某接口的服务
    /// </summary>
    public class Manager
    {
        /// <summary>
        /// Built when the type initializes; because the constructor below is private, this is the
        /// only instance.
        /// </summary>
        private static readonly Manager _instance = new Manager();

        private Manager()
        {
        }

        public static Manager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// 取所有实现 T 的插件服务：插件类本身实现 T 的用插件实例，插件程序集中其它实现 T 的类各建一个实例
        /// </summary>
        public IEnumerable<T> GetPlugService<T>() where T : class
        {
            List<T> result = new List<T>();
            // ToList copies the module pairs before the loop, so the loop walks a snapshot taken
            // at this moment.
            foreach (KeyValuePair<IPlugin, System.Reflection.Assembly> module in PluginManager.Current.AllModules.ToList())
            {
                // The as-cast gives null when the plugin class does not implement T, so only
                // implementing plugins are added here.
                T self = module.Key as T;
                if (self != null)
                    result.Add(self);

                foreach (Type type in module.Value.GetTypes())
                {
                    // The plugin's own type is skipped because the loaded instance was already
                    // added above. GetConstructor(Type.EmptyTypes) finds only a public
                    // parameterless constructor, so classes that need arguments are passed over
                    // instead of making CreateInstance throw.
                    if (type == module.Key.GetType() || !type.IsClass || type.IsAbstract || !typeof(T).IsAssignableFrom(type)
                        || type.GetConstructor(Type.EmptyTypes) == null)
                        continue;
                    // A new object is made on every call, so any state it holds does not carry
                    // over to the next lookup.
                    result.Add((T)Activator.CreateInstance(type));
                }
            }
            return result;
        }

        /// <summary>
        /// 是否有已加载的插件提供该接口的服务
        /// </summary>
        public bool CheckServiceExists(Type serviceType)
        {
            foreach (KeyValuePair<IPlugin, System.Reflection.Assembly> module in PluginManager.Current.AllModules.ToList())
            {
                // Unlike GetPlugService, this check has no constructor requirement, so it can
                // report true for a class that GetPlugService would not instantiate.
                if (serviceType.IsInstanceOfType(module.Key))
                    return true;
                if (module.Value.GetTypes().Any(t => t.IsClass && !t.IsAbstract && serviceType.IsAssignableFrom(t)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 按产品标识取已加载的插件，无则 null
        /// </summary>
        public IPlugin GetPlugin(string productTag)
        {
            return PluginManager.Current.GetModule(productTag);
        }

        /// <summary>
        /// 插件是否已加载且授权验证通过：按插件目录下的 {ProductTag}.sn 授权文件与本机指纹验证
        /// </summary>
        public bool CheckPlugIsValidate(IPlugin plugin)
        {
            // With no validator there is nothing to check, so the plugin counts as not valid.
            if (plugin == null || plugin.PluginValidate == null)
                return false;
            try
            {
                // For example, ProductTag "Ordering" gives RootPhysicalDir followed by
                // Plugins\Ordering.sn; a missing file means not valid.
                string snFile = ZalvoLio.Common.WebUtility.RootPhysicalDir + "Plugins\\" + plugin.ProductTag + ".sn";
                if (!System.IO.File.Exists(snFile))
                    return false;
                string licenseInfo = ZalvoLio.Frame.Fingerprint.ZalvoLioLicense<ZalvoLio.Frame.Fingerprint.PlugLicenseInfo>.GetLicenseInfo(snFile);
                // The hardware fingerprint and the hosting ApplicationID are joined by CRLF, so
                // the same machine under another application ID yields a different fingerprint.
                string fingerPrint = ZalvoLio.Frame.Fingerprint.HardInfoUtility.GetFingerPrint() + "\r\n" + System.Web.Hosting.HostingEnvironment.ApplicationID;
                return plugin.PluginValidate.Validate(fingerPrint, plugin.ProductTag, licenseInfo).PluginInvalidateType == PluginInvalidateType.Passed;
            }
            catch (Exception)
            {
                // Any failure while reading the licence or validating counts as not valid instead
                // of reaching the caller.
                return false;
            }
        }

        /// <summary>
        /// 订货插件，无则 null
        /// </summary>
        public Iplugin_Ordering OrderingPlug
        {
            // When several services exist, the first in module order wins; each read rescans and
            // creates new instances.
            get { return GetPlugService<Iplugin_Ordering>().FirstOrDefault(); }
        }

        /// <summary>
        /// 绑定硬件插件，无则 null
        /// </summary>
        public IPlugin_BindHardwareInfo BindHardwareInfoPlug
        {
            // Returns null when no loaded module offers this service.
            get { return GetPlugService<IPlugin_BindHardwareInfo>().FirstOrDefault(); }
        }

        /// <summary>
        /// 微信消息处理器工厂插件，无则 null
        /// </summary>
        public IPlugin_WeiXinHandlerFactory WeiXinHandlerFactory
        {
            get { return GetPlugService<IPlugin_WeiXinHandlerFactory>().FirstOrDefault(); }
        }

        /// <summary>
        /// 帮我吧插件，无则 null
        /// </summary>
        public IPlugin_BangWoBa BangWoBa
        {
            get { return GetPlugService<IPlugin_BangWoBa>().FirstOrDefault(); }
        }

        /// <summary>
        /// 客户圈插件，无则 null
        /// </summary>
        public IPlugin_InterunitCircle InterunitCircle
        {
            get { return GetPlugService<IPlugin_InterunitCircle>().FirstOrDefault(); }
        }
    }
}
