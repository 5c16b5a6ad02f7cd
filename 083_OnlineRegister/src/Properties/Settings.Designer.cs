namespace OnlineRegister.Properties {
    
    
    /// <summary>
    /// 软件电子注册的设置：注册信息各栏（用户设置，上次填写的内容在下次打开时还在）和注册服务地址。
    /// </summary>
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 公司名称 {
            get {
                return ((string)(this["公司名称"]));
            }
            set {
                this["公司名称"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 地址 {
            get {
                return ((string)(this["地址"]));
            }
            set {
                this["地址"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 邮编 {
            get {
                return ((string)(this["邮编"]));
            }
            set {
                this["邮编"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 行业 {
            get {
                return ((string)(this["行业"]));
            }
            set {
                this["行业"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 地区 {
            get {
                return ((string)(this["地区"]));
            }
            set {
                this["地区"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 主页 {
            get {
                return ((string)(this["主页"]));
            }
            set {
                this["主页"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 负责人姓名 {
            get {
                return ((string)(this["负责人姓名"]));
            }
            set {
                this["负责人姓名"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 负责人电话 {
            get {
                return ((string)(this["负责人电话"]));
            }
            set {
                this["负责人电话"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 负责人邮件 {
            get {
                return ((string)(this["负责人邮件"]));
            }
            set {
                this["负责人邮件"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 负责人手机 {
            get {
                return ((string)(this["负责人手机"]));
            }
            set {
                this["负责人手机"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 法人姓名 {
            get {
                return ((string)(this["法人姓名"]));
            }
            set {
                this["法人姓名"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 法人电话 {
            get {
                return ((string)(this["法人电话"]));
            }
            set {
                this["法人电话"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 法人邮件 {
            get {
                return ((string)(this["法人邮件"]));
            }
            set {
                this["法人邮件"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 法人手机 {
            get {
                return ((string)(this["法人手机"]));
            }
            set {
                this["法人手机"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 代理商 {
            get {
                return ((string)(this["代理商"]));
            }
            set {
                this["代理商"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 联系人 {
            get {
                return ((string)(this["联系人"]));
            }
            set {
                this["联系人"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 电话 {
            get {
                return ((string)(this["电话"]));
            }
            set {
                this["电话"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 购买价格 {
            get {
                return ((string)(this["购买价格"]));
            }
            set {
                this["购买价格"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string 授权文件 {
            get {
                return ((string)(this["授权文件"]));
            }
            set {
                this["授权文件"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime 购买时间 {
            get {
                return ((global::System.DateTime)(this["购买时间"]));
            }
            set {
                this["购买时间"] = value;
            }
        }
        
        /// <summary>
        /// 注册服务（RegisterInfoHandle.asmx）的地址。注册服务器不在本机：地址指向本机，那里没有注册服务，
        /// 请求总是被拒绝。
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1/RegisterInfoHandle.asmx")]
        public string RegInfo_RegWS_RegisterInfoHandle {
            get {
                return ((string)(this["RegInfo_RegWS_RegisterInfoHandle"]));
            }
        }
    }
}
