/*
 * Exposes the contract module's switches as typed bool properties backed by string entries that
 * ConfigBaseInfo manages. Each setter stores its field and then passes the key with its string
 * form to UpdateConfigDicts. Init runs base.Init, then reads each known key from the raw
 * dictionary and assigns it through those setters, so a missing key falls back to false and its
 * "No" or "0" form is passed on as well. GetParameterNames lists the nine keys that Init reads and
 * that the parameterless constructor hands to InitEmptyConfigList.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 合同模块配置类
    /// </summary>
    public class ContractConfigInfo : ConfigBaseInfo
    {
        #region public 属性

        /// <summary>
        /// Two encodings are used in this class: FormEnabled, the SMS switches and
        /// ContractCanModifyAutoSN store "Yes"/"No", while the edit and print switches store
        /// "1"/"0"; Init must compare each key against the same encoding its setter writes.
        /// </summary>
        private bool _formEnabled;
        /// <summary>
        /// 是否启用单据模式
        /// </summary>
        public bool FormEnabled
        {
            get { return _formEnabled; }
            set
            {
                _formEnabled = value;
                // The key ContractUseForm differs from the property name; the same text must
                // appear in GetParameterNames and in Init.
                UpdateConfigDicts("ContractUseForm", value ? "Yes" : "No");
            }
        }

        private bool _isCheckPrint;
        /// <summary>
        /// 是否需要审核才能打印
        /// </summary>
        public bool IsCheckPrint
        {
            get { return _isCheckPrint; }
            set
            {
                _isCheckPrint = value;
                // Stored as "1" or "0"; Init treats only an exact "1" as true, so a stored "true"
                // or "Yes" reads back as false.
                UpdateConfigDicts("IsCheckPrint", value ? "1" : "0");
            }
        }

        private bool _creatorEdit;
        /// <summary>
        /// 发单人可编辑
        /// </summary>
        public bool CreatorEdit
        {
            get { return _creatorEdit; }
            set
            {
                _creatorEdit = value;
                UpdateConfigDicts("CreatorEdit", value ? "1" : "0");
            }
        }

        private bool _checktorEdit;
        /// <summary>
        /// 审核人可编辑
        /// </summary>
        public bool ChecktorEdit
        {
            get { return _checktorEdit; }
            set
            {
                _checktorEdit = value;
                UpdateConfigDicts("ChecktorEdit", value ? "1" : "0");
            }
        }

        private bool _creatorAcceptEdit;
        /// <summary>
        /// 接单人可编辑
        /// </summary>
        public bool CreatorAcceptEdit
        {
            get { return _creatorAcceptEdit; }
            set
            {
                _creatorAcceptEdit = value;
                UpdateConfigDicts("CreatorAcceptEdit", value ? "1" : "0");
            }
        }

        private bool _checktorAcceptEdit;
        /// <summary>
        /// 接单审核人可编辑
        /// </summary>
        public bool ChecktorAcceptEdit
        {
            get { return _checktorAcceptEdit; }
            set
            {
                _checktorAcceptEdit = value;
                UpdateConfigDicts("ChecktorAcceptEdit", value ? "1" : "0");
            }
        }

        private bool _contractSignSMS;
        /// <summary>
        /// 合同签收触发短信、邮件
        /// </summary>
        public bool ContractSignSMS
        {
            get { return _contractSignSMS; }
            set
            {
                _contractSignSMS = value;
                UpdateConfigDicts("ContractSignSMS", value ? "Yes" : "No");
            }
        }

        private bool _contractRecSMS;
        /// <summary>
        /// 合同回单触发短信
        /// </summary>
        public bool ContractRecSMS
        {
            get { return _contractRecSMS; }
            set
            {
                _contractRecSMS = value;
                UpdateConfigDicts("ContractRecSMS", value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// The explicit false matches the field default; Init overwrites it whenever a non-null
        /// dictionary is supplied.
        /// </summary>
        private bool _contractCanModifyAutoSN = false;

        /// <summary>
        /// 是否允许修改合同编号
        /// 当合同编号设置为自动编号的情景下才用，若返回TRUE，在合同编号自动编号模式下，页面提供的合同编号输入框仍然处于可编辑状态
        /// </summary>
        public bool ContractCanModifyAutoSN
        {
            get { return _contractCanModifyAutoSN; }
            set
            {
                _contractCanModifyAutoSN = value;
                UpdateConfigDicts("ContractCanModifyAutoSN", value ? "Yes" : "No");
            }
        }
        #endregion


        #region 覆写基类方法
        /// <summary>
        /// Returns a new array on each call; it must stay in step with the keys used by the setters
        /// and Init, since the parameterless constructor seeds its empty entries from it.
        /// </summary>
        public override String[] GetParameterNames()
        {
            return new String[]
            {
                "ContractUseForm",
                "IsCheckPrint",
                "CreatorEdit",
                "ChecktorEdit",
                "CreatorAcceptEdit",
                "ChecktorAcceptEdit",
                "ContractSignSMS",
                "ContractRecSMS",
                "ContractCanModifyAutoSN"
            };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            // base.Init runs before any setter here, so the values the setters pass to
            // UpdateConfigDicts come after whatever the base sets up.
            base.Init(config);

            // With a null dictionary no setter runs and every field keeps its current value.
            if (config != null)
            {
                // Yes/No keys compare case-insensitively: a stored "YES" gives true and the setter
                // passes "Yes" back, while any other text, such as "1", gives false.
                FormEnabled = config.ContainsKey("ContractUseForm") ? config["ContractUseForm"].Value.ToLower() == "yes" : false;
                IsCheckPrint = config.ContainsKey("IsCheckPrint") ? config["IsCheckPrint"].Value == "1" : false;
                CreatorEdit = config.ContainsKey("CreatorEdit") ? config["CreatorEdit"].Value == "1" : false;
                ChecktorEdit = config.ContainsKey("ChecktorEdit") ? config["ChecktorEdit"].Value == "1" : false;
                CreatorAcceptEdit = config.ContainsKey("CreatorAcceptEdit") ? config["CreatorAcceptEdit"].Value == "1" : false;
                ChecktorAcceptEdit = config.ContainsKey("ChecktorAcceptEdit") ? config["ChecktorAcceptEdit"].Value == "1" : false;
                ContractSignSMS = config.ContainsKey("ContractSignSMS") ? config["ContractSignSMS"].Value.ToLower() == "yes" : false;
                ContractRecSMS = config.ContainsKey("ContractRecSMS") ? config["ContractRecSMS"].Value.ToLower() == "yes" : false;
                ContractCanModifyAutoSN = config.ContainsKey("ContractCanModifyAutoSN") ? config["ContractCanModifyAutoSN"].Value.ToLower() == "yes" : false;
            }
        }
        #endregion

        /// <summary>
        /// Calls the virtual GetParameterNames, so the empty entries match this class's nine keys.
        /// </summary>
        public ContractConfigInfo()
        {
            InitEmptyConfigList(GetParameterNames());
        }

        /// <summary>
        /// 合同模块配置信息类构造方法
        /// </summary>
        /// <param name="config">数据库中的原始配置集</param>
        public ContractConfigInfo(ConcurrentDictionary<String, ConfigItemInfo> config)
            : base(config)
        {
            // Re-reads the supplied dictionary into the typed properties once the base constructor
            // has finished with it.
            Init(config);
        }
    }
}
