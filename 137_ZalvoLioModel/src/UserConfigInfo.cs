/*
 * Keeps one user's settings as named ConfigItemInfo entries in a concurrent dictionary. Each
 * setting is exposed as a typed property whose getter reads the string Value back with a fallback
 * and whose setter writes through UpdateConfigDicts. The one-argument constructor seeds an empty
 * entry for every name in GetParameterNames, so those getters see "" rather than a missing key,
 * while the two-argument constructor takes the caller's dictionary as it is. Six more dictionaries
 * hold module rights, and this class only creates, exposes and clears them. After ClearConfig,
 * every getter returns its missing-key fallback.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using ZalvoLio.Common.DataReader;
using ZalvoLio.Common.Util;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 普通用户的配置信息模型
    /// </summary>
    [Serializable]
    public class UserConfigInfo 
    {
        #region Field

        /// <summary>
        /// 配置列表
        /// </summary>
        private ConcurrentDictionary<String, ConfigItemInfo> _config;

        /// <summary>
        /// 所有相关功能模块的权限
        /// </summary>
        private ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]> _allCoobjects;

        /// <summary>
        /// 拥有显示权限的功能模块 Int32 EmployeeTypeID  IList<CrmBizObjectType> CoObjects
        /// </summary>
        private ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]> _showCoobjects;

        /// <summary>
        ///  拥有特殊权限的模块  特殊权限：通过是否能看到站点的数据来区分
        /// </summary>
        private ConcurrentDictionary<RightModuleSpecialType, SpecialRightType> _specialRight;

        /// <summary>
        ///  拥有操作权限的模块
        /// </summary>
        private ConcurrentDictionary<string, OperationRightType> _operationRight;

        /// <summary>
        ///拥有操作查看的模块
        /// </summary>
        private ConcurrentDictionary<RightModuleViewType, ViewRightType> _viewRight;

        /// <summary>
        ///拥有bbs操作权限的模块
        /// </summary>
        private ConcurrentDictionary<String, BbsRightType> _bbSRight;

        /// <summary>
        /// 拥有bbs权限的的模块
        /// </summary>
        public ConcurrentDictionary<String, BbsRightType> BbSRight
        {
            get { return _bbSRight; }
            set { _bbSRight = value; }
        }

        /// <summary>
        /// 拥有操作查看的模块
        /// </summary>
        public ConcurrentDictionary<RightModuleViewType, ViewRightType> ViewRight
        {
            get { return _viewRight; }
            set { _viewRight = value; }
        }

        /// <summary>
        /// 拥有操作权限的模块
        /// </summary>
        public ConcurrentDictionary<string, OperationRightType> OperationRight
        {
            get { return _operationRight; }
            set { _operationRight = value; }
        }

        /// <summary>
        /// 拥有特殊权限的模块   特殊权限：通过是否能看到站点的数据来区分
        /// </summary>
        public ConcurrentDictionary<RightModuleSpecialType, SpecialRightType> SpecialRight
        {
            get { return _specialRight; }
            set { _specialRight = value; }
        }

        /// <summary>
        /// 所有相关功能模块的权限
        /// </summary>
        public ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]> AllCoobjects
        {
            // Each rights property hands out the dictionary it holds, so callers change its
            // entries directly. Assigning a new dictionary replaces the one that ClearConfig will
            // later clear.
            get { return _allCoobjects; }
            set { _allCoobjects = value; }
        }

        /// <summary>
        /// 拥有权限查看其它相关模块的相关信息
        /// </summary>
        public ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]> ShowCoobjects
        {
            get { return _showCoobjects; }
            set { _showCoobjects = value; }
        }

        /// <summary>
        /// 更新一级配置项
        /// </summary>
        /// <param name="key">参数名称</param>
        /// <param name="val">参数值</param>
        public void UpdateConfigDicts(String key, ConfigItemInfo val)
        {
            // Does nothing when _config is null, which can only happen after the two-argument
            // constructor received a null dictionary.
            if (_config != null)
            {
                if (_config.ContainsKey(key))
                {
                    // For an existing key the whole ConfigItemInfo is replaced, so val's
                    // ParameterName is stored as given even if it differs from key.
                    _config[key] = val;
                }
                else
                {
                    // A missing key is added with val as given.
                    _config.TryAdd(key, val);
                }
            }
        }

        /// <summary>
        /// Private overload used by the typed setters. It changes the Value of the item already
        /// stored and keeps its ParameterName, or it creates an item whose ParameterName equals the
        /// key.
        /// </summary>
        private void UpdateConfigDicts(String key, String val)
        {
            if (_config != null)
            {
                if (_config.ContainsKey(key))
                {
                    // The stored ConfigItemInfo is changed in place. Lists from GetConfigItemList
                    // and any dictionary passed to the two-argument constructor share these
                    // objects, so they see the new value too.
                    _config[key].Value = val;
                }
                else
                {
                    _config.TryAdd(key, new ConfigItemInfo() { Value = val, ParameterName = key });
                }
            }
        }

        /// <summary>
        /// Returns a new list over the current items in the dictionary's own order. The items
        /// themselves are the stored objects, not copies.
        /// </summary>
        public List<ConfigItemInfo> GetConfigItemList()
        {
            // Requires _config to be non-null.
            return _config.Values.ToList();
        }

        #endregion

        #region 公共属性

        /// <summary>
        /// 用户类别
        /// </summary>
        public String UserTypeID { get; set; }

        /// <summary>
        /// 用户可用的客户关联对象
        /// </summary>
        public List<CoObjectConfigItemInfo> InterunitCoObjectItems { get; set; }

        /// <summary>
        /// 用户可用的跟单关联对象
        /// </summary>
        public List<CoObjectConfigItemInfo> SalesTaskCoObjectItems { get; set; }

        #region 更新资讯库设置

        /// <summary>
        /// 消息来源类型
        /// </summary>
        public String MessageSourceType
        {
            get
            {
                // The one-argument constructor seeds this key with "", so a new object reads ""
                // here through the stored value, not through the fallback.
                if (_config.ContainsKey("MessageSourceType"))
                    return _config["MessageSourceType"].Value;
                else return string.Empty;
            }
            set { UpdateConfigDicts("MessageSourceType", value); }
        }

        #endregion
        #region 默认样式
        /// <summary>
        /// 默认样式
        /// </summary>
        public string SalesDefaultStyle
        {
            get
            {
                if (_config.ContainsKey("SalesDefaultStyle"))
                {
                    return _config["SalesDefaultStyle"].Value;
                }
                return "";
            }
            set
            {
                UpdateConfigDicts("SalesDefaultStyle", value);
            }
        }
        #endregion
        #region 主题部件设置

        /// <summary>
        /// 是否自动弹出新消息提示 Y:显示 N：不显示
        /// </summary>
        public String NewTopicWidgetShow
        {
            get
            {
                if (_config.ContainsKey("NewTopicWidgetShow"))
                {
                    return _config["NewTopicWidgetShow"].Value;
                }
                else
                {
                    // The "open" fallback applies only when the key is missing, as after
                    // ClearConfig or with a supplied dictionary that lacks it. The one-argument
                    // constructor seeds "", so on such an object this getter returns "".
                    return "open";
                }
            }
            set { UpdateConfigDicts("NewTopicWidgetShow", value); }
        }

        /// <summary>
        /// 是否隐藏已审核信息 1：显示 0：不显示
        /// </summary>
        public bool AuditChecked
        {
            get
            {
                if (_config.ContainsKey("AuditChecked"))
                {
                    // Only the exact text "1" counts as true. "0", "", "true" and any other text
                    // read as false.
                    return _config["AuditChecked"].Value == "1";
                }
                return false;
            }
            set
            {
                UpdateConfigDicts("AuditChecked", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 是否隐藏已签阅信息 1：显示 0：不显示
        /// </summary>
        public bool SignChecked
        {
            get
            {
                if (_config.ContainsKey("SignChecked"))
                {
                    return _config["SignChecked"].Value == "1";
                }
                // True is returned only for a missing key. The "" seeded by the one-argument
                // constructor reads as false, so a new object returns false while a cleared one
                // returns true.
                return true;
            }
            set
            {
                UpdateConfigDicts("SignChecked", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 是否要显示置顶信息 1：显示 0：不显示
        /// </summary>
        public bool ShowTopChecked
        {
            get
            {
                if (_config.ContainsKey("ShowTopChecked"))
                {
                    return _config["ShowTopChecked"].Value == "1";
                }
                return false;
            }
            set
            {
                UpdateConfigDicts("ShowTopChecked", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 主题显示模式 0 全显示 1 工作效率版 2 核心工作效率版 3 私信
        /// </summary>
        public Int32 TopicMode
        {
            get
            {
                Int32 mt = 0;
                if (_config.ContainsKey("TopicMode"))
                {
                    // TryParse gives 0 for text that is not a whole number, such as "" or "2a",
                    // while a stored "3" returns 3. No range check limits the result to the listed
                    // modes.
                    if (Int32.TryParse(_config["TopicMode"].Value, out mt))
                    {
                        return mt;
                    }
                    else
                    {
                        return 0;
                    }
                }
                return 0;
            }
            set
            {
                UpdateConfigDicts("TopicMode", value.ToString());
            }
        }


        // 首页部件的显示状态（WidgetShow）与排序（WidgetOrder），键名即属性名
        /// <summary>
        /// 今日日程部件：显示状态 / 排序
        /// </summary>
        public String ScheduleWidgetShow { get { return GetWidgetShow("ScheduleWidgetShow"); } set { UpdateConfigDicts("ScheduleWidgetShow", value); } }
        /// <summary>
        /// Order setters store the number as text (5 becomes "5"), which GetWidgetOrder parses
        /// back.
        /// </summary>
        public Int32 ScheduleWidgetOrder { get { return GetWidgetOrder("ScheduleWidgetOrder"); } set { UpdateConfigDicts("ScheduleWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 未完成目标部件：显示状态 / 排序
        /// </summary>
        public String TaskWidgetShow { get { return GetWidgetShow("TaskWidgetShow"); } set { UpdateConfigDicts("TaskWidgetShow", value); } }
        public Int32 TaskWidgetOrder { get { return GetWidgetOrder("TaskWidgetOrder"); } set { UpdateConfigDicts("TaskWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 我的检视部件：显示状态 / 排序
        /// </summary>
        public String InspectWidgetShow { get { return GetWidgetShow("InspectWidgetShow"); } set { UpdateConfigDicts("InspectWidgetShow", value); } }
        public Int32 InspectWidgetOrder { get { return GetWidgetOrder("InspectWidgetOrder"); } set { UpdateConfigDicts("InspectWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 我的待检视部件：显示状态 / 排序
        /// </summary>
        public String InspectedWidgetShow { get { return GetWidgetShow("InspectedWidgetShow"); } set { UpdateConfigDicts("InspectedWidgetShow", value); } }
        public Int32 InspectedWidgetOrder { get { return GetWidgetOrder("InspectedWidgetOrder"); } set { UpdateConfigDicts("InspectedWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 我的关注部件：显示状态 / 排序
        /// </summary>
        public String ConcernWidgetShow { get { return GetWidgetShow("ConcernWidgetShow"); } set { UpdateConfigDicts("ConcernWidgetShow", value); } }
        public Int32 ConcernWidgetOrder { get { return GetWidgetOrder("ConcernWidgetOrder"); } set { UpdateConfigDicts("ConcernWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 相关批注部件：显示状态 / 排序
        /// </summary>
        public String PostileWidgetShow { get { return GetWidgetShow("PostileWidgetShow"); } set { UpdateConfigDicts("PostileWidgetShow", value); } }
        public Int32 PostileWidgetOrder { get { return GetWidgetOrder("PostileWidgetOrder"); } set { UpdateConfigDicts("PostileWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 生日提醒部件：显示状态 / 排序
        /// </summary>
        public String BirthdayWidgetShow { get { return GetWidgetShow("BirthdayWidgetShow"); } set { UpdateConfigDicts("BirthdayWidgetShow", value); } }
        public Int32 BirthdayWidgetOrder { get { return GetWidgetOrder("BirthdayWidgetOrder"); } set { UpdateConfigDicts("BirthdayWidgetOrder", value.ToString()); } }
        /// <summary>
        /// 待办工作部件：显示状态 / 排序
        /// </summary>
        public String ToDoWidgetShow { get { return GetWidgetShow("ToDoWidgetShow"); } set { UpdateConfigDicts("ToDoWidgetShow", value); } }
        public Int32 ToDoWidgetOrder { get { return GetWidgetOrder("ToDoWidgetOrder"); } set { UpdateConfigDicts("ToDoWidgetOrder", value.ToString()); } }

        /// <summary>
        /// Widget keys are not among GetParameterNames, so they are missing on a new object and
        /// this returns "" until a setter adds them.
        /// </summary>
        private String GetWidgetShow(String key)
        {
            // A missing key reads as "", like the other string settings.
            return _config.ContainsKey(key) ? _config[key].Value : "";
        }

        /// <summary>
        /// Returns 0 both for an unset widget and for one explicitly ordered 0, so the two cases
        /// cannot be told apart from this value.
        /// </summary>
        private Int32 GetWidgetOrder(String key)
        {
            Int32 order = 0;
            // An empty or non-numeric value falls back to 0, the same as a missing key (as TopicMode).
            if (_config.ContainsKey(key) && Int32.TryParse(_config[key].Value, out order))
            {
                return order;
            }
            return 0;
        }
        #endregion

        #region 其他设置

        /// <summary>
        /// 列表每页显示记录数 默认30
        /// </summary>
        public Int32 CustomerListPageSize
        {
            get
            {
                Int32 pageCount;
                // The property uses the key InterunitPageCount, not its own name. A seeded "" or
                // "abc" gives 30 and "50" gives 50, while zero or negative numbers are returned as
                // stored.
                if (_config.ContainsKey("InterunitPageCount"))
                {
                    if (Int32.TryParse(_config["InterunitPageCount"].Value, out pageCount))
                    {
                        return pageCount;
                    }
                    else
                    {
                        return 30;
                    }
                }
                return 30;
            }
            set { UpdateConfigDicts("InterunitPageCount", value.ToString()); }
        }

        /// <summary>
        /// 我的平台样式 0: 灰色 1：白色
        /// </summary>
        public MyPlatformType MyPlatformStyle
        {
            get
            {
                Int32 mt = 0;
                if (_config.ContainsKey("MyPlatformStyle"))
                {
                    if (Int32.TryParse(_config["MyPlatformStyle"].Value, out mt))
                    {
                        // Any parsed integer is cast, even one with no named MyPlatformType
                        // member. Missing or non-numeric text gives MyPlatformType.Default.
                        return (MyPlatformType)mt;
                    }
                    else
                    {
                        return MyPlatformType.Default;
                    }
                }
                return MyPlatformType.Default;
            }
            // The enum is stored as its underlying number, so a member whose value is 1 is saved
            // as "1".
            set { UpdateConfigDicts("MyPlatformStyle", ((Int32)value).ToString()); }
        }

        /// <summary>
        /// 我的平台背景图片样式
        /// </summary>
        public String PlatformBackground
        {
            get
            {
                if (_config.ContainsKey("PlatformBackground"))
                {
                    return _config["PlatformBackground"].Value;
                }
                return "";
            }
            set
            {
                UpdateConfigDicts("PlatformBackground", value.ToString());
            }
        }

        /// <summary>
        /// 我的平台模板
        /// </summary>
        public Int32 PlatformTemplet
        {
            get
            {
                // Missing or empty text gives 1. Any other text goes through Convert.ToInt32, so
                // "2" gives 2 while "x" throws a FormatException.
                if (_config.ContainsKey("PlatformTemplet") && !String.IsNullOrEmpty(_config["PlatformTemplet"].Value))
                {
                    return Convert.ToInt32(_config["PlatformTemplet"].Value);
                }
                else
                {
                    return 1;
                }
            }
            set
            {
                UpdateConfigDicts("PlatformTemplet", value.ToString());
            }
        }

        /// <summary>
        /// 关单列表每页显示记录数 默认30
        /// </summary>
        public Int32 SaleDocumentaryListPageSize
        {
            get
            {
                Int32 pageCount;
                // Uses the key SaletaskPageCount. As with CustomerListPageSize, missing, empty or
                // non-numeric text yields 30.
                if (_config.ContainsKey("SaletaskPageCount"))
                {
                    if (Int32.TryParse(_config["SaletaskPageCount"].Value, out pageCount))
                    {
                        return pageCount;
                    }
                    else
                    {
                        return 30;
                    }
                }
                return 30;
            }
            set { UpdateConfigDicts("SaletaskPageCount", value.ToString()); }
        }
        #endregion

        #region 部件自动刷新设置
        /// <summary>
        /// 桌面每个部件自动刷新的时间目前IntVal包括： 
        /// 客户： 24LIS_新闻资讯、新客户、正式客户、潜在客户、重点客户、高级客户、客户联系、生日客户
        /// 营销：营销任务、销售机会
        /// 日程：今日的日程、本周的日程
        /// 其他：我的平台、工作日报 
        /// 默认状态为0，值以','分隔，如：24,2,12
        /// </summary>
        public String DesktopAutoFreshItmes
        {
            get
            {
                // Stored under the key ReFreshType, which the one-argument constructor does not
                // seed, so a new object returns String.Empty until this is set.
                if (_config.ContainsKey("ReFreshType"))
                {
                    return _config["ReFreshType"].Value;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                UpdateConfigDicts("ReFreshType", value.ToString());
            }
        }

        #endregion

        #region 单据设置

        /// <summary>
        /// 邮件在列表中就直接显示详细内容
        /// </summary>
        public bool DetailInListPage
        {
            get
            {
                if (_config.ContainsKey("DetailInListPage"))
                {
                    // Only "1" reads as true. The true fallback covers a missing key, while the
                    // seeded "" reads as false.
                    return _config["DetailInListPage"].Value == "1";
                }
                else
                {
                    return true;
                }
            }
            set
            {
                UpdateConfigDicts("DetailInListPage", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 新功能默认展开 1：是 0：否
        /// </summary>
        public bool NewFuncIsView
        {
            get
            {
                if (_config.ContainsKey("NewFuncIsView"))
                {
                    // Only "1" reads as true, and both a missing key and the seeded "" give false.
                    return _config["NewFuncIsView"].Value == "1";
                }
                else
                {
                    return false;
                }
            }
            set
            {
                UpdateConfigDicts("NewFuncIsView", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 是否随着简历自动填充单据
        /// </summary>
        public bool ScheduleStreamline
        {
            get
            {
                if (_config.ContainsKey("ScheduleStreamline"))
                {
                    // Only "1" reads as true, and both a missing key and the seeded "" give false.
                    return _config["ScheduleStreamline"].Value == "1";
                }
                else
                {
                    return false;
                }
            }
            set
            {
                UpdateConfigDicts("ScheduleStreamline", value ? "1" : "0");
            }
        }
        #endregion

        #region 日程设置

        /// <summary>
        /// 默认的日程安排方式 是单人还是多人
        /// </summary>
        public int ScheduleStyleId
        {
            get
            {
                if (_config.ContainsKey("ScheduleStyleId"))
                {
                    // Empty text gives 0. Other text goes through int.Parse, so it must be a valid
                    // integer or a FormatException is thrown.
                    if (!string.IsNullOrEmpty(_config["ScheduleStyleId"].Value))
                    {
                        return int.Parse(_config["ScheduleStyleId"].Value);
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }

            }
            set
            {
                UpdateConfigDicts("ScheduleStyleId", value.ToString());
            }
        }

        /// <summary>
        /// 日程安排视图模式
        /// </summary>
        public bool ScheduleViewModelType
        {
            get
            {
                if (_config.ContainsKey("ScheduleViewModelType"))
                {
                    // Only "1" selects true. Any other stored text, including the seeded "", gives
                    // false.
                    if (_config["ScheduleViewModelType"].Value == "1")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            set
            {
                UpdateConfigDicts("ScheduleViewModelType", value == true ? "1" : "0");
            }
        }

        #endregion

        /// <summary>
        /// 得到所有配置项
        /// </summary>
        /// <returns></returns>
        public static String[] GetParameterNames()
        {
            // Lists the keys the one-argument constructor seeds with empty values. The widget keys
            // and ReFreshType are not in it, so their getters start on their missing-key
            // fallbacks. IsAutoReplyMessage is seeded even though no property here reads it.
            return new[]{
                "IsAutoReplyMessage",
                "InterunitPageCount",
                "SaletaskPageCount",
                "MessageSourceType",
                "NewTopicWidgetShow",
                "AuditChecked",
                "SignChecked",
                "ShowTopChecked",
                "TopicMode",
                "DetailInListPage",
                "NewFuncIsView",
                "ScheduleStreamline",
                "MyPlatformStyle",
                "PlatformBackground",
                "PlatformTemplet",
                "SalesDefaultStyle",
                "ScheduleStyleId",
                "ScheduleViewModelType"
            };
        }

        #endregion

        /// <summary>
        /// 无参构造函数
        /// </summary>
        public UserConfigInfo() : this(String.Empty)
        {

        }

        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="userTypeID"></param>
        public UserConfigInfo(String userTypeID)
        {
            // UserTypeID is stored as given, and the parameterless constructor passes
            // String.Empty.
            UserTypeID = userTypeID;
            // _config must exist before the seeding loop, because UpdateConfigDicts does nothing
            // while it is null.
            _config = new ConcurrentDictionary<string, ConfigItemInfo>();
            _allCoobjects = new ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]>();
            _showCoobjects = new ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]>();
            _specialRight = new ConcurrentDictionary<RightModuleSpecialType, SpecialRightType>();
            _operationRight = new ConcurrentDictionary<string, OperationRightType>();
            _viewRight = new ConcurrentDictionary<RightModuleViewType, ViewRightType>();
            _bbSRight = new ConcurrentDictionary<String, BbsRightType>();
            //如果缺少该参数自动赋值
            foreach (String strParam in GetParameterNames())
            {
                // Seeds each parameter name with an empty Value. The dictionary is new, so every
                // call takes the add branch.
                UpdateConfigDicts(strParam, new ConfigItemInfo() { ParameterName = strParam, Value = "" });
            }
        }

        /// <summary>
        /// 有参构造函数
        /// </summary>
        /// <param name="userTypeID"></param>
        /// <param name="config"></param>
        public UserConfigInfo(String userTypeID, ConcurrentDictionary<String, ConfigItemInfo> config)
        {
            // Creates new rights dictionaries but takes the settings dictionary from the caller
            // without seeding it. A key the caller left out returns its getter's fallback, for
            // example SignChecked true and CustomerListPageSize 30.
            UserTypeID = userTypeID;
            _allCoobjects = new ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]>();
            _showCoobjects = new ConcurrentDictionary<CrmBizObjectType, CrmBizObjectType[]>();
            _specialRight = new ConcurrentDictionary<RightModuleSpecialType, SpecialRightType>();
            _operationRight = new ConcurrentDictionary<string, OperationRightType>();
            _viewRight = new ConcurrentDictionary<RightModuleViewType, ViewRightType>();
            // When config is null, _config stays null. UpdateConfigDicts then does nothing, while
            // the getters and GetConfigItemList need a non-null dictionary.
            _bbSRight = new ConcurrentDictionary<string, BbsRightType>();
            //装载数据
            if (config != null)
                _config = config;
        }

        /// <summary>
        /// 清空当前信息
        /// </summary>
        public void ClearConfig()
        {
            // Only _config is null-checked because it is the one dictionary a constructor can
            // leave unset. Entries are removed without reseeding, so afterwards the getters return
            // their missing-key fallbacks, such as NewTopicWidgetShow "open" and PlatformTemplet
            // 1.
            if (_config != null) { _config.Clear(); }
            _showCoobjects.Clear();
            _allCoobjects.Clear();
            _specialRight.Clear();
            _operationRight.Clear();
            _viewRight.Clear();
            _bbSRight.Clear();
        }
    }


}
