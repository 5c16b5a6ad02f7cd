/*
 * Holds the sales settings and keeps each one in step with the shared config entries: every setter
 * stores its field, then writes the value's text through UpdateConfigDicts, and Init reads those
 * texts back. Booleans are written as "1" or "0" and read back as true only for "1" or "yes";
 * enums travel as their integer text, and the two ID arrays as comma-joined lists. Init also
 * rebuilds the nine-item linked-object list. ApplyCoObjectOrder then sets which items are checked
 * and numbers their order from the two arrays, both after Init and after either array setter.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 销售（跟单、销售登记）设置
    /// </summary>
    [Serializable]
    public class SalesConfigInfo : ConfigBaseInfo
    {
        private bool _salesRegisterIsAudit;

        private List<CoObjectConfigItemInfo> _coObjectList;

        private bool _ifCanEditSaleTaskAt9;

        private bool _salesTaskCancel;

        /// <summary>
        /// Kept until Init finds a defined GatheringDataSrcType number under its key. An absent key
        /// or an undefined number leaves Trade; SaleDataSrc works the same way, with Finish.
        /// </summary>
        private GatheringDataSrcType _gatheringDataSrc = GatheringDataSrcType.Trade;

        private SaleDataSrcType _saleDataSrc = SaleDataSrcType.Finish;

        private bool _ifCanDelSaleTaskAt9;

        private bool _ifCanReplySaleTaskAt9;

        /// <summary>
        /// IDs of the selected linked objects. An empty array leaves the items' Checked flags
        /// untouched in ApplyCoObjectOrder.
        /// </summary>
        private int[] _salesTaskCoOjectOrderSelect;

        private int[] _salesTaskCoOjectOrder;

        public SalesConfigInfo()
        {
            // Init(null) gives every value its default: all nine items checked and numbered 1 to
            // 9, empty ID arrays, Trade and Finish as sources, and the flags false.
            Init(null);
            InitEmptyConfigList(GetParameterNames());
        }

        public SalesConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            Init(config);
        }

        /// <summary>
        /// 销售登记是否需要审核（"1" 或 "yes" 为是）
        /// </summary>
        public bool SalesRegisterIsAudit
        {
            get { return _salesRegisterIsAudit; }
            set
            {
                _salesRegisterIsAudit = value;
                // Written as "1" or "0"; Init's trimmed, lower-cased "1"/"yes" test reads each one
                // back to the same value.
                UpdateConfigDicts("SalesRegisterIsAudit", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 失败状态（StatusID 12）的跟单是否仍可修改
        /// </summary>
        public GatheringDataSrcType GatheringDataSrc
        {
            get { return _gatheringDataSrc; }
            set
            {
                _gatheringDataSrc = value;
                // Stored as the member's integer text. Init takes it back only if that number is a
                // defined member.
                UpdateConfigDicts("GatheringDataSrc", ((int)value).ToString());
            }
        }

        /// <summary>
        /// 销售额数据来源（Erp 时销售额取自账务系统）
        /// </summary>
        public SaleDataSrcType SaleDataSrc
        {
            get { return _saleDataSrc; }
            set
            {
                _saleDataSrc = value;
                UpdateConfigDicts("SaleDataSrc", ((int)value).ToString());
            }
        }

        public bool SalesTaskCancel
        {
            get { return _salesTaskCancel; }
            set
            {
                _salesTaskCancel = value;
                UpdateConfigDicts("SalesTaskCancel", value ? "1" : "0");
            }
        }

        public bool IfCanEditSaleTaskAt9
        {
            get { return _ifCanEditSaleTaskAt9; }
            set
            {
                _ifCanEditSaleTaskAt9 = value;
                UpdateConfigDicts("IfCanEditSaleTaskAt9", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 失败状态（StatusID 12）的跟单是否仍可删除、添加进展记录
        /// </summary>
        public bool IfCanDelSaleTaskAt9
        {
            get { return _ifCanDelSaleTaskAt9; }
            set
            {
                _ifCanDelSaleTaskAt9 = value;
                UpdateConfigDicts("IfCanDelSaleTaskAt9", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 失败状态（StatusID 12）的跟单是否仍可回复
        /// </summary>
        public bool IfCanReplySaleTaskAt9
        {
            get { return _ifCanReplySaleTaskAt9; }
            set
            {
                _ifCanReplySaleTaskAt9 = value;
                UpdateConfigDicts("IfCanReplySaleTaskAt9", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 选用的跟单关联对象（关联对象ID，按选择顺序）; stored as "3,1,2". Item 1 is always
        /// used.
        /// </summary>
        public int[] SalesTaskCoOjectOrderSelect
        {
            get { return _salesTaskCoOjectOrderSelect; }
            set
            {
                _salesTaskCoOjectOrderSelect = value;
                // A null array is stored as an empty string, which ToIdArray reads back as an
                // empty array; {3,1,2} is stored as "3,1,2".
                UpdateConfigDicts("SalesTaskCoOjectOrderSelect", value == null ? string.Empty : string.Join(",", value));
                // Reapplied at once, so CoObjectList follows the new selection without another
                // Init; SalesTaskCoOjectOrder's setter does the same for Order.
                ApplyCoObjectOrder();
            }
        }

        /// <summary>
        /// 跟单关联对象切换收缩按钮的顺序（关联对象ID）; stored as "3,1,2".
        /// </summary>
        public int[] SalesTaskCoOjectOrder
        {
            get { return _salesTaskCoOjectOrder; }
            set
            {
                _salesTaskCoOjectOrder = value;
                UpdateConfigDicts("SalesTaskCoOjectOrder", value == null ? string.Empty : string.Join(",", value));
                ApplyCoObjectOrder();
            }
        }

        /// <summary>
        /// 跟单关联对象. Item 1 is the sales task itself; callers leave it out.
        /// </summary>
        public List<CoObjectConfigItemInfo> CoObjectList
        {
            // Returns the list itself, so ApplyCoObjectOrder's later changes show through this
            // reference; Init replaces it with a new list.
            get { return _coObjectList; }
        }

        /// <summary>
        /// The config keys of this class.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new[] { "SalesRegisterIsAudit", "IfCanEditSaleTaskAt9", "IfCanDelSaleTaskAt9", "IfCanReplySaleTaskAt9", "SalesTaskCoOjectOrderSelect", "SalesTaskCoOjectOrder", "SalesTaskCancel", "GatheringDataSrc", "SaleDataSrc" };
        }

        /// <summary>
        /// The linked-object types, item 1 (the sales task itself) left out; with isChecked only
        /// the checked ones.
        /// </summary>
        public CrmBizObjectType[] GetCoObjectTypes(bool isChecked)
        {
            if (_coObjectList == null)
            {
                return new CrmBizObjectType[] { };
            }
            // Items come out in list order, not by Order. With selection {3,5} and isChecked true
            // the result is Activity, Contract; with isChecked false it is all eight types from
            // Linkman to Annex.
            return _coObjectList.Where(item => item.ID != 1 && (!isChecked || item.Checked)).Select(item => item.Type).ToArray();
        }

        /// <summary>
        /// A selection list, when set, checks the listed items only (the required ones stay
        /// checked); an order list numbers the listed items by their place in it.
        /// </summary>
        private void ApplyCoObjectOrder()
        {
            if (_coObjectList == null)
            {
                return;
            }
            foreach (var item in _coObjectList)
            {
                // A null or empty selection skips this, so Checked keeps its last value: all true
                // after Init, or whatever an earlier non-empty selection set. With {3,5}, items 1
                // (required), 3 and 5 end up checked and the rest unchecked.
                if (_salesTaskCoOjectOrderSelect != null && _salesTaskCoOjectOrderSelect.Length > 0)
                {
                    item.Checked = item.Required || _salesTaskCoOjectOrderSelect.Contains(item.ID);
                }
                if (_salesTaskCoOjectOrder != null && Array.IndexOf(_salesTaskCoOjectOrder, item.ID) >= 0)
                {
                    // IndexOf finds the first match, so a repeated ID takes its first place. With
                    // order {5}, item 5 gets Order 1 while item 1 keeps its 1, so two items can
                    // share an Order.
                    item.Order = Array.IndexOf(_salesTaskCoOjectOrder, item.ID) + 1;
                }
            }
        }

        private static int[] ToIdArray(string value)
        {
            // Blank text gives an empty array. Otherwise each comma-separated piece goes through
            // Convert.ToInt32, so "3,1,2" becomes {3,1,2}, and a non-numeric or empty piece, as in
            // "3,,2", makes it throw.
            return string.IsNullOrWhiteSpace(value) ? new int[] { } : value.Split(',').Select(id => Convert.ToInt32(id)).ToArray();
        }

        private static bool IsYes(ConcurrentDictionary<string, ConfigItemInfo> config, string key)
        {
            // A missing dictionary, key or value counts as no, so the flag is reset to false.
            if (config == null || !config.ContainsKey(key) || config[key].Value == null)
            {
                return false;
            }
            // Trimmed and lower-cased, so " YES " and "1" count as yes, while "0", "true" and "no"
            // do not.
            string value = config[key].Value.Trim().ToLower();
            return value == "1" || value == "yes";
        }

        /// <summary>
        /// Builds the linked-object list (all items checked) and reads the stored values; a
        /// missing key keeps the default.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            // A new list on each call discards Checked and Order values set earlier;
            // ApplyCoObjectOrder reapplies the stored arrays at the end.
            _coObjectList = new List<CoObjectConfigItemInfo>
            {
                new CoObjectConfigItemInfo { ID = 1, EnName = "BasicInfo", CnName = "跟单信息", Required = true, Checked = true, Type = CrmBizObjectType.SalesTask, Order = 1 },
                new CoObjectConfigItemInfo { ID = 2, EnName = "Linkman", CnName = "关联联系人", Checked = true, Type = CrmBizObjectType.Linkman, Order = 2 },
                new CoObjectConfigItemInfo { ID = 3, EnName = "Activity", CnName = "关联活动", Checked = true, Type = CrmBizObjectType.Activity, Order = 3 },
                new CoObjectConfigItemInfo { ID = 4, EnName = "Price", CnName = "关联报价", Checked = true, Type = CrmBizObjectType.Price, Order = 4 },
                new CoObjectConfigItemInfo { ID = 5, EnName = "Contract", CnName = "关联合同", Checked = true, Type = CrmBizObjectType.Contract, Order = 5 },
                new CoObjectConfigItemInfo { ID = 6, EnName = "Schedule", CnName = "关联日程", Checked = true, Type = CrmBizObjectType.Schedule, Order = 6 },
                new CoObjectConfigItemInfo { ID = 7, EnName = "MyTask", CnName = "关联任务", Checked = true, Type = CrmBizObjectType.MyTask, Order = 7 },
                new CoObjectConfigItemInfo { ID = 8, EnName = "Fee", CnName = "关联费用", Checked = true, Type = CrmBizObjectType.Fee, Order = 8 },
                new CoObjectConfigItemInfo { ID = 9, EnName = "Uploadfile", CnName = "附件", Checked = true, Type = CrmBizObjectType.Annex, Order = 9 },
            };
            // Uses the same "1"/"yes" test as IsYes, but only when the key and value exist;
            // otherwise the field keeps its current value instead of being reset to false.
            if (config != null && config.ContainsKey("SalesRegisterIsAudit") && config["SalesRegisterIsAudit"].Value != null)
            {
                string value = config["SalesRegisterIsAudit"].Value.Trim().ToLower();
                _salesRegisterIsAudit = value == "1" || value == "yes";
            }
            _ifCanEditSaleTaskAt9 = IsYes(config, "IfCanEditSaleTaskAt9");
            _salesTaskCancel = IsYes(config, "SalesTaskCancel");
            // Only a stored number that is a defined GatheringDataSrcType member replaces the
            // current value; SaleDataSrc below follows the same rule.
            if (config != null && config.ContainsKey("GatheringDataSrc") && Enum.IsDefined(typeof(GatheringDataSrcType), ConvertToInt32(config["GatheringDataSrc"].Value)))
            {
                _gatheringDataSrc = (GatheringDataSrcType)ConvertToInt32(config["GatheringDataSrc"].Value);
            }
            if (config != null && config.ContainsKey("SaleDataSrc") && Enum.IsDefined(typeof(SaleDataSrcType), ConvertToInt32(config["SaleDataSrc"].Value)))
            {
                _saleDataSrc = (SaleDataSrcType)ConvertToInt32(config["SaleDataSrc"].Value);
            }
            _ifCanDelSaleTaskAt9 = IsYes(config, "IfCanDelSaleTaskAt9");
            _ifCanReplySaleTaskAt9 = IsYes(config, "IfCanReplySaleTaskAt9");
            // A missing key gives an empty array, which leaves every item checked and numbered by
            // ID.
            _salesTaskCoOjectOrderSelect = config != null && config.ContainsKey("SalesTaskCoOjectOrderSelect") ? ToIdArray(config["SalesTaskCoOjectOrderSelect"].Value) : new int[] { };
            _salesTaskCoOjectOrder = config != null && config.ContainsKey("SalesTaskCoOjectOrder") ? ToIdArray(config["SalesTaskCoOjectOrder"].Value) : new int[] { };
            ApplyCoObjectOrder();
        }
    }
}
