/*
 * Abstract base for settings classes that keep a name-keyed dictionary of ConfigItemInfo entries
 * beside their typed properties. Subclasses push each property change into it through
 * UpdateConfigDicts, and callers read the entries back as a list, singly or as a count. A
 * dictionary passed in is held by reference, so its owner sees every later write.
 */
namespace ZalvoLio.Model
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    [Serializable]
    public abstract class ConfigBaseInfo
    {
        /// <summary>
        /// Null until a constructor or Init assigns it; every member that reads it checks for null
        /// first.
        /// </summary>
        protected ConcurrentDictionary<string, ConfigItemInfo> _config;


        public ConfigBaseInfo()
        {
        }

        public ConfigBaseInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            this._config = config;
        }

        public abstract string[] GetParameterNames();
        /// <summary>
        /// Replaces any current dictionary; TryAdd keeps the first item if a name is listed twice.
        /// </summary>
        protected void InitEmptyConfigList(string[] keys)
        {
            this._config = new ConcurrentDictionary<string, ConfigItemInfo>();
            foreach (string key in keys)
            {
                this._config.TryAdd(key, new ConfigItemInfo { ParameterName = key });
            }
        }

        /// <summary>
        /// Returns 0 whenever int.TryParse fails: "12" gives 12, but "12.5", "" or null give 0, so
        /// 0 also stands for bad input.
        /// </summary>
        protected int ConvertToInt32(string s)
        {
            int result = 0;
            if (int.TryParse(s, out result))
            {
                return result;
            }
            return 0;
        }

        /// <summary>
        /// Sets an existing item's Value in place or adds a new item; does nothing when no
        /// dictionary is held.
        /// </summary>
        protected void UpdateConfigDicts(string key, string val)
        {
            if (this._config != null)
            {
                if (this._config.ContainsKey(key))
                {
                    this._config[key].Value = val;
                }
                else
                {
                    this._config.TryAdd(key, new ConfigItemInfo
                    {
                        ParameterName = key,
                        Value = val
                    });
                }
            }
        }

        /// <summary>
        /// The same as the two-argument form: the dictionary keeps the text form; the typed value
        /// is the one the calling property already holds.
        /// </summary>
        protected void UpdateConfigDicts(string key, string val, object value)
        {
            UpdateConfigDicts(key, val);
        }

        /// <summary>
        /// The list holds the same item objects as the dictionary, so changing an item's Value
        /// through it changes the stored setting without touching the typed field.
        /// </summary>
        public List<ConfigItemInfo> GetConfigItemList()
        {
            List<ConfigItemInfo> list = new List<ConfigItemInfo>();
            if (this._config != null)
            {
                foreach (KeyValuePair<string, ConfigItemInfo> pair in this._config)
                {
                    list.Add(pair.Value);
                }
            }
            return list;
        }

        public ConfigItemInfo GetConfigItem(string key)
        {
            if ((this._config != null) && this._config.ContainsKey(key))
            {
                return this._config[key];
            }
            return null;
        }

        public virtual void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            this._config = config;
        }

        public int Count
        {
            get
            {
                if (this._config != null)
                {
                    return this._config.Count;
                }
                return 0;
            }
        }
    }
}
