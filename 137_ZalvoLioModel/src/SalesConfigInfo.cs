using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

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

        public SalesConfigInfo()
        {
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
                UpdateConfigDicts("SalesRegisterIsAudit", value ? "1" : "0");
            }
        }

        /// <summary>
        /// 跟单关联对象. Item 1 is the sales task itself; callers leave it out.
        /// </summary>
        public List<CoObjectConfigItemInfo> CoObjectList
        {
            get { return _coObjectList; }
        }

        /// <summary>
        /// The config keys of this class.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new[] { "SalesRegisterIsAudit" };
        }

        /// <summary>
        /// Builds the linked-object list (all items checked) and reads the stored values; a
        /// missing key keeps the default.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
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
            if (config != null && config.ContainsKey("SalesRegisterIsAudit") && config["SalesRegisterIsAudit"].Value != null)
            {
                string value = config["SalesRegisterIsAudit"].Value.Trim().ToLower();
                _salesRegisterIsAudit = value == "1" || value == "yes";
            }
        }
    }
}
