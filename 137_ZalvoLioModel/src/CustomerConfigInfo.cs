/*
 * Holds customer-module settings as typed properties, along with two fixed catalogues of related
 * business objects. Init reads raw string values from a ConcurrentDictionary of ConfigItemInfo
 * into the private fields. It parses integers, comma lists and yes/no or 1/0 flags, and it
 * rebuilds both catalogues each time it runs. Each property setter writes its field and then
 * passes the key and a string form to UpdateConfigDicts, using the same encoding Init parses, so
 * the two directions must stay matched. GetParameterNames lists the keys the setters write, and
 * the lookup methods search the related-object catalogue by ID, by name or by type.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 客户配置信息
    /// </summary>
    [Serializable]
    public class CustomerConfigInfo : ConfigBaseInfo
    {
        /// <summary>
        /// 客户查重
        /// </summary>
        private int _interunitAutoCheck;
        /// <summary>
        /// 客户查重
        /// </summary>
        public int InterunitAutoCheck
        {
            get
            {
                return _interunitAutoCheck;
            }
            set
            {
                _interunitAutoCheck = value;
                // Stored as a decimal string, for example 3 becomes "3". Init reads it back with
                // Convert.ToInt32, and a blank value reads back as 0.
                UpdateConfigDicts("InterunitAutoCheck", value.ToString());
            }
        }

        /// <summary>
        /// 变化栏配置
        /// </summary>
        private List<int> _interunitChangeItemsSetting;
        /// <summary>
        /// 变化栏配置
        /// </summary>
        public List<int> InterunitChangeItemsSetting
        {
            get
            {
                // A fresh object from the parameterless constructor returns null here, because
                // Init with a null config never assigns this field.
                return _interunitChangeItemsSetting;
            }
            set
            {
                _interunitChangeItemsSetting = value;
                // Joins the IDs with commas, for example [7, 2, 5] becomes "7,2,5". A null list is
                // stored as an empty string, which Init reads back as an empty list rather than
                // null. The setter keeps the list order as given; only Init sorts it.
                UpdateConfigDicts("InterunitChangeItemsSetting", value == null ? string.Empty : string.Join(",", value));
            }
        }
        /// <summary>
        /// 名称中不允许出现的文字
        /// </summary>
        private bool _interunitNameIdentity;
        /// <summary>
        /// 名称中不允许出现的文字
        /// </summary>
        public bool InterunitNameIdentity
        {
            get { return _interunitNameIdentity; }
            set
            {
                _interunitNameIdentity = value;
                // Written as "Yes" or "No". Init compares case-insensitively against "yes", so any
                // other stored text reads back as false.
                UpdateConfigDicts("InterunitNameIdentity", value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// 地址是否显示国家
        /// </summary>
        private bool _interunitAddressIsShowCountry;
        /// <summary>
        /// 地址是否显示国家
        /// </summary>
        public bool InterunitAddressIsShowCountry
        {
            get { return _interunitAddressIsShowCountry; }
            set
            {
                _interunitAddressIsShowCountry = value;
                // Same Yes/No encoding and case-insensitive read-back as InterunitNameIdentity.
                UpdateConfigDicts("InterunitAddressIsShowCountry", value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// 自动变化类型 
        /// </summary>
        private bool _scheduleChangeType;
        /// <summary>
        /// 自动变化类型
        /// </summary>
        public bool ScheduleChangeType
        {
            get { return _scheduleChangeType; }
            set
            {
                _scheduleChangeType = value;
                // Written as Yes/No. Init gives false when the key is absent from the dictionary.
                UpdateConfigDicts("ScheduleChangeType", value ? "Yes" : "No");
            }
        }


        /// <summary>
        /// 保护天数
        /// </summary>
        private int _interunitProtectTime;
        /// <summary>
        /// 保护天数
        /// </summary>
        public int InterunitProtectTime
        {
            get { return _interunitProtectTime; }
            set
            {
                _interunitProtectTime = value;
                // Stored as a decimal string. Init reads a blank value back as 0 and throws
                // FormatException on non-numeric text.
                UpdateConfigDicts("InterunitProtectTime", value.ToString());
            }
        }

        /// <summary>
        /// 客户关联对象
        /// </summary>
        private List<CoObjectConfigItemInfo> _coObjectList;

        /// <summary>
        /// Backing field for AutoCorrelation. Init fills it from the "AutoCorrelation" key and sets
        /// false when that key is absent.
        /// </summary>
        private bool _autoCorrelation;

        /// <summary>
        /// 翻查客户时自动关联联系人
        /// </summary>
        public bool AutoCorrelation
        {
            get { return _autoCorrelation; }
            set
            {
                _autoCorrelation = value;
                // Yes/No encoding, read back case-insensitively by Init.
                UpdateConfigDicts("AutoCorrelation", value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// 客户关联对象
        /// </summary>
        public List<CoObjectConfigItemInfo> CoObjectList
        {
            // Returns the live list Init built, not a copy, so changes to its items are seen by
            // the lookup methods. A later Init call replaces the whole list.
            get { return _coObjectList; }
        }

        /// <summary>
        /// 图表详细统计配置 
        /// </summary>
        private List<CoObjectConfigItemInfo> _detailCobjectList;

        /// <summary>
        /// 图表详细统计配置
        /// </summary>
        public List<CoObjectConfigItemInfo> DetailCobjectList { get { return _detailCobjectList; } }
        /// <summary>
        /// 名称是否为按首字母
        /// </summary>
        private bool _nameValidateIsByFirstEnLetter;
        /// <summary>
        /// 名称是否为按首字母
        /// </summary>
        public bool NameValidateIsByFirstEnLetter
        {
            get { return _nameValidateIsByFirstEnLetter; }
            set
            {
                _nameValidateIsByFirstEnLetter = value;
                // Stored under the key "InterunitValidateSelectIsPy", not the property name, and
                // encoded as "1"/"0" instead of Yes/No. Init reads true only for the exact text
                // "1".
                UpdateConfigDicts("InterunitValidateSelectIsPy", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 只允许在叶子风格节点下建立客户
        /// </summary>
        private bool _allowCreateInLeafStyle;
        /// <summary>
        /// 只允许在叶子风格节点下建立客户
        /// </summary>
        public bool AllowCreateInLeafStyle
        {
            get { return _allowCreateInLeafStyle; }
            set
            {
                _allowCreateInLeafStyle = value;
                // Encoded as 1/0. Init treats a missing key as true, unlike the false default of
                // the bool field itself.
                UpdateConfigDicts("AllowCreateInLeafStyle", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 只允许在叶子部门节点下建立客户
        /// </summary>
        private bool _allowCreateInLeafDepartment;

        /// <summary>
        /// 只允许在叶子部门节点下建立客户
        /// </summary>
        public bool AllowCreateInLeafDepartment
        {
            get { return _allowCreateInLeafDepartment; }
            set
            {
                _allowCreateInLeafDepartment = value;
                // Same 1/0 encoding, and the same missing-key default of true, as
                // AllowCreateInLeafStyle.
                UpdateConfigDicts("AllowCreateInLeafDepartment", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 客户可以填手工编号 
        /// </summary>
        private bool _customerCanModifyAutoSN;

        /// <summary>
        /// 客户可以填手工编号
        /// </summary>
        public bool CustomerCanModifyAutoSN
        {
            get { return _customerCanModifyAutoSN; }
            set
            {
                _customerCanModifyAutoSN = value;
                // Encoded as Yes/No. A missing key reads back as false in Init.
                UpdateConfigDicts("CustomerCanModifyAutoSN", value ? "Yes" : "No");
            }
        }
        
        /// <summary>
        /// Returns the 11 keys written by the setters, with the name-validation flag under
        /// "InterunitValidateSelectIsPy". The parameterless constructor passes this array to
        /// InitEmptyConfigList, so a key left out here is not among the names it receives.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new[] { "InterunitAutoCheck", "InterunitNameIdentity", "InterunitProtectTime", 
                "InterunitValidateSelectIsPy", 
                "AllowCreateInLeafStyle", "AllowCreateInLeafDepartment", "InterunitAddressIsShowCountry", "InterunitChangeItemsSetting", "ScheduleChangeType", "AutoCorrelation","CustomerCanModifyAutoSN"};
        }

        public CoObjectConfigItemInfo GetCoObjectConfigItem(int id)
        {
            // Linear search by ID that returns the first match, or null when none matches. IDs 21
            // to 25 live only in DetailCobjectList, so for example GetCoObjectConfigItem(21)
            // returns null.
            return _coObjectList.Find(item => item.ID == id);
        }


        /// <summary>
        /// Accepts either an EnName or a CrmBizObjectType member name, and returns the catalogue
        /// item whose EnName matches exactly, or null.
        /// </summary>
        public CoObjectConfigItemInfo GetCoObjectConfigItem(string CoType)
        {
            // Four entries have an EnName that differs from their type name, so those type names
            // are translated first. For example, "Annex" becomes "Uploadfile" and finds ID 13. All
            // other names, such as "Linkman", are looked up unchanged, and the comparison is
            // case-sensitive.
            if (CoType == "Annex")
            {
                CoType = "Uploadfile";
            }
            else if (CoType == "Bbs")
            {
                CoType = "Article";
            }
            else if (CoType == "AllCanReport")
            {
                CoType = "Report";
            }
            else if (CoType == "SMS")
            {
                CoType = "Sms";
            }
           
            return _coObjectList.Find(item => item.EnName == CoType);
        }



        public CrmBizObjectType[] GetCoObjectTypes(bool isChecked)
        {
            // Returns an empty array rather than null when there is no catalogue.
            if (_coObjectList == null)
            {
                return new CrmBizObjectType[] { };
            }
            if (isChecked)
            {
                // ID 1 (BasicInfo) is excluded in both branches. Because ID 8 also has type
                // Interunit, Interunit can still appear in the result through ID 8 when that item
                // passes the Checked test.
                return _coObjectList.Where(item => item.ID != 1 && item.Checked).Select(item => item.Type).ToArray();
            }

            // Without the Checked filter, returns the types of all items except ID 1, in the
            // list's current order.
            return _coObjectList.Where(item => item.ID != 1).Select(item => item.Type).ToArray();
        }

        #region Init
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            // The base Init receives the same dictionary before this class builds its catalogues
            // and reads its own keys.
            base.Init(config);
            // Main related-object catalogue, rebuilt on every Init. IDs are not contiguous: 12 is
            // absent and the sequence jumps from 20 to 27. Two entries, IDs 1 and 8, share the
            // type Interunit.
            _coObjectList = new List<CoObjectConfigItemInfo>
                                {
                                    new CoObjectConfigItemInfo
                                        {
                                            // ID 1 is the only entry that sets Required, and
                                            // GetCoObjectTypes leaves it out in both branches.
                                            ID = 1,
                                            EnName = "BasicInfo",
                                            CnName = "客户信息",
                                            Required = true,
                                            Type = CrmBizObjectType.Interunit
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=2,
                                            EnName = "Linkman",
                                            CnName = "关联联系人",
                                            Type = CrmBizObjectType.Linkman
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=3,
                                            EnName = "SalesTask",
                                            CnName = "关联跟单",
                                            Type = CrmBizObjectType.SalesTask
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=4,
                                            EnName = "SalesRegister",
                                            CnName = "关联交易",
                                            Type = CrmBizObjectType.SalesRegister
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=5,
                                            EnName = "Fee",
                                            CnName = "关联费用",
                                            Type = CrmBizObjectType.Fee
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=6,
                                            EnName = "Activity",
                                            CnName = "关联活动",
                                            Type = CrmBizObjectType.Activity
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=7,
                                            EnName = "Schedule",
                                            CnName = "关联日程",
                                            Type = CrmBizObjectType.Schedule
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=8,
                                            EnName = "Interunit",
                                            CnName = "关联客户",
                                            Type = CrmBizObjectType.Interunit
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=9,
                                            EnName = "Service",
                                            CnName = "关联服务",
                                            Type = CrmBizObjectType.Service
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=10,
                                            EnName = "Contract",
                                            CnName = "关联合同",
                                            Type = CrmBizObjectType.Contract
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=11,
                                            EnName = "Price",
                                            CnName = "关联报价",
                                            Type = CrmBizObjectType.Price
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=13,
                                            EnName = "Uploadfile",
                                            CnName = "关联附件",
                                            Type = CrmBizObjectType.Annex
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=14,
                                            EnName = "Notepaper",
                                            CnName = "关联便签",
                                            Type = CrmBizObjectType.Notepaper
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=15,
                                            EnName = "Article",
                                            CnName = "关联文章",
                                            Type = CrmBizObjectType.Bbs
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=16,
                                            EnName = "Report",
                                            CnName = "关联工作流",
                                            Type = CrmBizObjectType.AllCanReport
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=17,
                                            EnName = "Sms",
                                            CnName = "关联短信",
                                            Type = CrmBizObjectType.SMS
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=18,
                                            EnName = "MyTask",
                                            CnName = "关联目标",
                                            Type = CrmBizObjectType.MyTask
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=19,
                                            EnName = "Email",
                                            CnName = "关联邮件",
                                            Type = CrmBizObjectType.Email
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=20,
                                            EnName = "Erp",
                                            CnName = "关联往来",
                                            Type = CrmBizObjectType.Erp
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID = 27,
                                            EnName = "CallLog",
                                            CnName = "关联来电",
                                            Type = CrmBizObjectType.CallLog
                                        },
                                    new CoObjectConfigItemInfo
                                        {
                                            ID=28,
                                            EnName = "Form",
                                            CnName = "关联表单",
                                            Type = CrmBizObjectType.Form
                                        }
                                };
            // Separate catalogue for detail statistics. It is never sorted, and neither
            // GetCoObjectConfigItem overload nor GetCoObjectTypes searches it.
            _detailCobjectList = new List<CoObjectConfigItemInfo>
                {
                    new CoObjectConfigItemInfo()
                        {
                            // IDs 21 to 25 do not collide with the main catalogue, which has no
                            // IDs between 20 and 27.
                            ID = 21,
                            EnName = "nocontact",
                            CnName = "客户未关联日程天数",
                            Type = CrmBizObjectType.Interunit,
                        },
                    new CoObjectConfigItemInfo()
                        {
                            ID = 22,
                            EnName = "nochange",
                            CnName = "客户未变化天数",
                            Type = CrmBizObjectType.Interunit,
                        },
                    new CoObjectConfigItemInfo()
                        {
                            ID = 23,
                            EnName = "saletaskvsum",
                            CnName = "客户虚拟成交金额",
                            Type = CrmBizObjectType.SalesTask,
                        },
                    new CoObjectConfigItemInfo()
                        {
                            ID = 24,
                            EnName = "saletasksum",
                            CnName = "客户跟单金额",
                            Type = CrmBizObjectType.SalesTask,
                        },
                    new CoObjectConfigItemInfo()
                        {
                            ID = 25,
                            EnName = "lastchange",
                            CnName = "客户最新变化",
                            Type = CrmBizObjectType.Interunit,
                        },
                    };
            // With a null config, as from the parameterless constructor, only the catalogues are
            // built. A fresh object's setting fields keep their C# defaults (0, false or null),
            // and CoObjectList stays in declaration order because the sort below is skipped.
            if (config != null)
            {
                // The first six keys are read with the dictionary indexer, so each must be
                // present; a missing one throws KeyNotFoundException. The keys further down are
                // checked with ContainsKey and fall back to defaults.
                string rawValue = config["InterunitAutoCheck"].Value;
                // Blank or whitespace text reads as 0. Non-numeric text makes Convert.ToInt32
                // throw FormatException.
                _interunitAutoCheck = string.IsNullOrWhiteSpace(rawValue)
                                          ? 0
                                          : Convert.ToInt32(rawValue);
                rawValue = config["InterunitChangeItemsSetting"].Value;
                // Splits on commas and parses each piece, so "7,2,5" gives [7, 2, 5], which is
                // then sorted to [2, 5, 7]. A blank value gives an empty list. An empty piece, as
                // in "1,,2", makes Convert.ToInt32 throw.
                _interunitChangeItemsSetting =
                    string.IsNullOrWhiteSpace(rawValue)
                        ? new List<int>()
                        : rawValue.Split(',').Select(order => Convert.ToInt32(order)).ToList();
                _interunitChangeItemsSetting.Sort();
                // Case-insensitive test: "Yes", "YES" and "yes" give true, and any other text
                // gives false.
                _interunitNameIdentity = config["InterunitNameIdentity"].Value.ToLower() == "yes";
                _interunitAddressIsShowCountry = config["InterunitAddressIsShowCountry"].Value.ToLower() == "yes";
                rawValue = config["InterunitProtectTime"].Value;
                _interunitProtectTime = string.IsNullOrWhiteSpace(rawValue) ? 0 : Convert.ToInt32(rawValue);
                rawValue = config["InterunitValidateSelectIsPy"].Value;
                // Exact match only: "1" gives true, while "0", blank text or "true" all give
                // false.
                _nameValidateIsByFirstEnLetter = rawValue == "1";

                // A missing key defaults to true. A present key gives true only for the exact
                // value "1".
                if (config.ContainsKey("AllowCreateInLeafDepartment"))
                {
                    _allowCreateInLeafDepartment = config["AllowCreateInLeafDepartment"].Value == "1";
                }
                else
                {
                    _allowCreateInLeafDepartment = true;
                }
                // Same rule as the department flag: a missing key means true, and only "1" counts
                // as true.
                if (config.ContainsKey("AllowCreateInLeafStyle"))
                {
                    _allowCreateInLeafStyle = config["AllowCreateInLeafStyle"].Value == "1";
                }
                else
                {
                    _allowCreateInLeafStyle = true;
                }

                // A missing ScheduleChangeType or AutoCorrelation key defaults to false. A present
                // one is tested case-insensitively against "yes".
                if (config.ContainsKey("ScheduleChangeType"))
                {
                    _scheduleChangeType = config["ScheduleChangeType"].Value.ToLower() == "yes";
                }
                else
                {
                    _scheduleChangeType = false;
                }
                if (config.ContainsKey("AutoCorrelation"))
                {
                    _autoCorrelation = config["AutoCorrelation"].Value.ToLower() == "yes";
                }
                else
                {
                    _autoCorrelation = false;
                }

                // Assigned through the property rather than the field, so during Init this value
                // is also passed to UpdateConfigDicts as "Yes" or "No".
                CustomerCanModifyAutoSN = config.ContainsKey("CustomerCanModifyAutoSN") ? config["CustomerCanModifyAutoSN"].Value.ToLower() == "yes" : false;
                // Reorders the main catalogue by each item's Order through SortCoObject. List.Sort
                // is not stable, so items with equal Order can end up in any relative order.
                _coObjectList.Sort(SortCoObject);
            }
        }

        private static int SortCoObject(CoObjectConfigItemInfo a, CoObjectConfigItemInfo b)
        {
            // Ascending by Order, so an item with Order 2 sorts before one with Order 5. Equal
            // values compare as 0.
            return a.Order.CompareTo(b.Order);
        }

        #endregion

        #region 构造

        /// <summary>
        /// Builds the catalogues without reading any settings, then hands the key names from
        /// GetParameterNames to InitEmptyConfigList.
        /// </summary>
        public CustomerConfigInfo()
        {
            Init(null);
            InitEmptyConfigList(GetParameterNames());
        }
        /// <summary>
        /// Passes the dictionary to the base constructor and then to Init, which hands it to
        /// base.Init again before reading this class's keys. The six indexer-read keys must
        /// therefore exist in it.
        /// </summary>
        public CustomerConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            Init(config);
        }

        #endregion
    }
}
