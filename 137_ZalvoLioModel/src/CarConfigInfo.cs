/*
 * Keeps two on/off SMS notification settings for each of three record kinds (car maintenance, car
 * use applications, stock-out bills) and mirrors them into the key/value store kept by
 * ConfigBaseInfo. Every property setter stores the bool and then calls UpdateConfigDicts with the
 * same key and "Yes" or "No", so assigning a property is how the shared dictionaries stay in step.
 * Init goes the other way: it reads each key from a ConcurrentDictionary of ConfigItemInfo, treats
 * a case-insensitive "yes" as true, and treats anything else, or a missing key, as false.
 * GetParameterNames lists the keys each class owns, and the parameterless constructor uses them to
 * seed empty entries.
 */
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    public class CarMaintainConfigInfo : ConfigBaseInfo
    {

        private bool _carMaintainSignSMS;
        /// <summary>
        /// 车辆保养维修-保养申请单-短信通知设置
        /// </summary>
        public bool CarMaintainSignSMS
        {
            get { return _carMaintainSignSMS; }
            set
            {
                _carMaintainSignSMS = value;
                // The key string here must match the one in GetParameterNames and Init; a mismatch
                // would write a value that Init never reads back.
                UpdateConfigDicts("CarMaintainSignSMS", value ? "Yes" : "No");
            }
        }

        private bool _carMaintainRecSMS;
        /// <summary>
        /// 车辆保养维修-保养申请单-短信通知设置
        /// </summary>
        public bool CarMaintainRecSMS
        {
            get { return _carMaintainRecSMS; }
            set
            {
                _carMaintainRecSMS = value;
                UpdateConfigDicts("CarMaintainRecSMS", value ? "Yes" : "No");
            }
        }

        /// <summary>
        /// The spelling of these names is shared with Init and the setters, and the parameterless
        /// constructor passes them to InitEmptyConfigList.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new string[]{
              "CarMaintainSignSMS",
              "CarMaintainRecSMS"
            };
        }

        /// <summary>
        /// Runs base.Init first and then sets both flags through their setters, so each flag's
        /// dictionary entry is rewritten as "Yes" or "No" after base.Init returns. A null config
        /// leaves the flags at their current values.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                if (config.ContainsKey("CarMaintainSignSMS"))
                {
                    // The stored text is lowered before comparing, so "Yes", "YES" and "yes" give
                    // true, while "No", "true" or "1" give false.
                    CarMaintainSignSMS = config["CarMaintainSignSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    // A missing key counts as off, and the setter then writes "No" under that key.
                    CarMaintainSignSMS = false;
                }
                if (config.ContainsKey("CarMaintainRecSMS"))
                {
                    CarMaintainRecSMS = config["CarMaintainRecSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    CarMaintainRecSMS = false;
                }
            }
        }

        public CarMaintainConfigInfo() { InitEmptyConfigList(GetParameterNames()); }

        /// <summary>
        /// Passes config to the base constructor and then applies Init, so the flags reflect config
        /// once construction ends.
        /// </summary>
        public CarMaintainConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config) : base(config) { Init(config); }

    }

    public class CarUseApplyConfigInfo : ConfigBaseInfo
    {

        private bool _carUseApplySignSMS;
        /// <summary>
        /// 车辆使用-申请单-短信通知设置
        /// </summary>
        public bool CarUseApplySignSMS
        {
            get { return _carUseApplySignSMS; }
            set
            {
                _carUseApplySignSMS = value;
                UpdateConfigDicts("CarUseApplySignSMS", value ? "Yes" : "No");
            }
        }

        private bool _carUseApplyRecSMS;
        /// <summary>
        /// 车辆使用-申请单-短信通知设置
        /// </summary>
        public bool CarUseApplyRecSMS
        {
            get { return _carUseApplyRecSMS; }
            set
            {
                _carUseApplyRecSMS = value;
                UpdateConfigDicts("CarUseApplyRecSMS", value ? "Yes" : "No");
            }
        }

        public override string[] GetParameterNames()
        {
            return new string[]{
              "CarUseApplySignSMS",
              "CarUseApplyRecSMS"
            };
        }

        /// <summary>
        /// Same rules as CarMaintainConfigInfo over the keys CarUseApplySignSMS and
        /// CarUseApplyRecSMS: a missing or non-"yes" value becomes false.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                if (config.ContainsKey("CarUseApplySignSMS"))
                {
                    CarUseApplySignSMS = config["CarUseApplySignSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    CarUseApplySignSMS = false;
                }
                if (config.ContainsKey("CarUseApplyRecSMS"))
                {
                    CarUseApplyRecSMS = config["CarUseApplyRecSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    CarUseApplyRecSMS = false;
                }
            }
        }

        public CarUseApplyConfigInfo() { InitEmptyConfigList(GetParameterNames()); }

        public CarUseApplyConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config) : base(config) { Init(config); }

    }

    public class StorageOutBillConfigInfo : ConfigBaseInfo
    {

        private bool _storageOutBillSignSMS;
        /// <summary>
        /// 出库单-短信通知设置
        /// </summary>
        public bool StorageOutBillSignSMS
        {
            get { return _storageOutBillSignSMS; }
            set
            {
                _storageOutBillSignSMS = value;
                UpdateConfigDicts("StorageOutBillSignSMS", value ? "Yes" : "No");
            }
        }

        private bool _storageOutBillRecSMS;
        /// <summary>
        /// 出库单-短信通知设置
        /// </summary>
        public bool StorageOutBillRecSMS
        {
            get { return _storageOutBillRecSMS; }
            set
            {
                _storageOutBillRecSMS = value;
                UpdateConfigDicts("StorageOutBillRecSMS", value ? "Yes" : "No");
            }
        }

        public override string[] GetParameterNames()
        {
            return new string[]{
              "StorageOutBillSignSMS",
              "StorageOutBillRecSMS"
            };
        }

        /// <summary>
        /// Same read rules as the other two classes, applied to the two StorageOutBill keys.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            if (config != null)
            {
                if (config.ContainsKey("StorageOutBillSignSMS"))
                {
                    StorageOutBillSignSMS = config["StorageOutBillSignSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    StorageOutBillSignSMS = false;
                }
                if (config.ContainsKey("StorageOutBillRecSMS"))
                {
                    StorageOutBillRecSMS = config["StorageOutBillRecSMS"].Value.ToLower() == "yes";
                }
                else
                {
                    StorageOutBillRecSMS = false;
                }
            }
        }

        /// <summary>
        /// Seeds empty entries for the two StorageOutBill keys; the flags keep their default false
        /// until they are set.
        /// </summary>
        public StorageOutBillConfigInfo() { InitEmptyConfigList(GetParameterNames()); }

        public StorageOutBillConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config) : base(config) { Init(config); }

    }



}
