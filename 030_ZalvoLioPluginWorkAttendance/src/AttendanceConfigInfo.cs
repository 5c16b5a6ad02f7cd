/*
 * Holds the attendance settings of a plugin as typed properties backed by a string-keyed
 * configuration dictionary. Each property setter stores its value in a private field and then
 * passes the property's own key and a string form of the value to UpdateConfigDicts in the base
 * class. Booleans are encoded there as "1" or "0". Init reads the ten keys back from a
 * ConcurrentDictionary of ConfigItemInfo and assigns each one through its setter, so the
 * dictionary is rewritten as well. An absent key falls back to false or an empty string.
 * GetParameterNames supplies the same ten keys, and the parameterless constructor uses them to
 * build an empty list.
 */
using System.Collections.Concurrent;
using ZalvoLio.Model;

namespace ZalvoLio.Plugin.WorkAttendance
{
    /// <summary>
    /// 考勤配置数据
    /// </summary>
    public class AttendanceConfigInfo : ConfigBaseInfo
    {
        #region 变量
        /// <summary>
        /// Backing fields for the properties below. Writing one of these directly skips
        /// UpdateConfigDicts, so the stored configuration would no longer match the property.
        /// </summary>
        private bool _IsWorkStartTime;
        private bool _IsWorkEndTime;
        private string _WorkStartTime;
        private string _WorkEndTime;
        private string m_AttendanceAddress;
        private string m_AttendanceLongitude;
        private string m_AttendanceLatitude;
        private string m_AttendanceRange;

        #endregion

        #region 属性
        /// <summary>
        /// 是否启用上班时间
        /// </summary>
        public bool IsWorkStartTime
        {
            // The key passed to UpdateConfigDicts is the property name. It must equal the entry in
            // GetParameterNames and the key that Init reads. true is stored as "1" and false as
            // "0".
            set
            {
                _IsWorkStartTime = value;
                UpdateConfigDicts("IsWorkStartTime", _IsWorkStartTime ? "1" : "0");
            }
            get { return _IsWorkStartTime; }
        }

        /// <summary>
        /// 是否启用下班时间
        /// </summary>
        public bool IsWorkEndTime
        {
            set
            {
                _IsWorkEndTime = value;
                UpdateConfigDicts("IsWorkEndTime", _IsWorkEndTime ? "1" : "0");
            }
            get { return _IsWorkEndTime; }
        }

        /// <summary>
        /// 全天上班时间
        /// </summary>
        public string WorkStartTime
        {
            // Times are kept as plain text with no parsing, so any string is accepted and handed
            // to UpdateConfigDicts as it is.
            set
            {
                _WorkStartTime = value;
                UpdateConfigDicts("WorkStartTime", _WorkStartTime.ToString());
            }
            get { return _WorkStartTime; }
        }

        /// <summary>
        /// 全天下班时间
        /// </summary>
        public string WorkEndTime
        {
            set
            {
                _WorkEndTime = value;
                UpdateConfigDicts("WorkEndTime", _WorkEndTime.ToString());
            }
            get { return _WorkEndTime; }
        }

        /// <summary>
        /// 全天考勤地点
        /// </summary>
        public string AttendanceAddress
        {
            set
            {
                m_AttendanceAddress = value;
                UpdateConfigDicts("AttendanceAddress", m_AttendanceAddress);
            }
            get { return m_AttendanceAddress; }
        }

        /// <summary>
        /// 全天考勤地点纬度
        /// </summary>
        public string AttendanceLatitude
        {
            // Latitude, longitude and range are stored as strings here with no numeric check.
            // AttendanceSchemeInfo uses Double? and int? for its fields of the same names.
            set
            {
                m_AttendanceLatitude = value;
                UpdateConfigDicts("AttendanceLatitude", m_AttendanceLatitude);
            }
            get { return m_AttendanceLatitude; }
        }

        /// <summary>
        /// 全天考勤地点经度
        /// </summary>
        public string AttendanceLongitude
        {
            set
            {
                m_AttendanceLongitude = value;
                UpdateConfigDicts("AttendanceLongitude", m_AttendanceLongitude);
            }
            get { return m_AttendanceLongitude; }
        }

        /// <summary>
        /// 全天考勤周边范围
        /// </summary>
        public string AttendanceRange
        {
            set
            {
                m_AttendanceRange = value;
                UpdateConfigDicts("AttendanceRange", m_AttendanceRange);
            }
            get { return m_AttendanceRange; }
        }

        /// <summary>
        /// 全天上班签到考勤地点是否启用 0：不启用；1：启用
        /// </summary>
        private bool _isWorkOnUseAddress;
        /// <summary>
        /// Uses the same "1"/"0" encoding as IsWorkStartTime. The key keeps the lower-case first
        /// letter of the property name, and Init and GetParameterNames use that spelling too.
        /// </summary>
        public bool isWorkOnUseAddress
        {
            set
            {
                _isWorkOnUseAddress = value;
                UpdateConfigDicts("isWorkOnUseAddress", _isWorkOnUseAddress ? "1" : "0");
            }
            get { return _isWorkOnUseAddress; }
        }

        /// <summary>
        /// 全天下班签出考勤地点是否启用 0：不启用；1：启用
        /// </summary>
        private bool _isWorkOffUseAddress;
        public bool isWorkOffUseAddress
        {
            set
            {
                _isWorkOffUseAddress = value;
                UpdateConfigDicts("isWorkOffUseAddress", _isWorkOffUseAddress ? "1" : "0");
            }
            get { return _isWorkOffUseAddress; }
        }

        #endregion

        /// <summary>
        /// Calls base.Init first and then overwrites all ten properties from config. A null config
        /// leaves the properties as they were. For boolean keys only the exact string "1" gives
        /// true: a stored "1" sets true and is written back as "1", while "true", "0" or "" set
        /// false and are written back as "0". An absent key resets the property to false or
        /// string.Empty instead of keeping an earlier value.
        /// </summary>
        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);

            if (config != null)
            {
                #region 基本考勤时间设置
                // The end flag is read before the start flag. The two checks are independent, so
                // their order does not change the result.
                if (config.ContainsKey("IsWorkEndTime"))//是否启用下班签出时间
                {
                    IsWorkEndTime = config["IsWorkEndTime"].Value == "1";
                }
                else
                {
                    IsWorkEndTime = false;
                }
                if (config.ContainsKey("IsWorkStartTime"))//是否启用上班签到时间
                {
                    IsWorkStartTime = config["IsWorkStartTime"].Value == "1";
                }
                else
                {
                    IsWorkStartTime = false;
                }

                // String settings are copied exactly as stored. An absent key becomes string.Empty
                // rather than null.
                if (config.ContainsKey("WorkStartTime"))//全天上班时间
                {
                    WorkStartTime = config["WorkStartTime"].Value;
                }
                else
                {
                    WorkStartTime = string.Empty;
                }
                if (config.ContainsKey("WorkEndTime"))//全天下班时间
                {
                    WorkEndTime = config["WorkEndTime"].Value;
                }
                else
                {
                    WorkEndTime = string.Empty;
                }

                #endregion

                #region 签到地点设置

                // Address and coordinates are copied one by one without validation. If latitude is
                // present and longitude is absent, one property is set and the other is left
                // empty.
                if (config.ContainsKey("AttendanceAddress"))//上班考勤地点
                {
                    AttendanceAddress = config["AttendanceAddress"].Value;
                }
                else
                {
                    AttendanceAddress = string.Empty;
                }

                if (config.ContainsKey("AttendanceLatitude"))//上班时间打卡地点纬度
                {
                    AttendanceLatitude = config["AttendanceLatitude"].Value;
                }
                else
                {
                    AttendanceLatitude = string.Empty;
                }

                if (config.ContainsKey("AttendanceLongitude"))//上班时间打卡地点经度
                {
                    AttendanceLongitude = config["AttendanceLongitude"].Value;
                }
                else
                {
                    AttendanceLongitude = string.Empty;
                }

                if (config.ContainsKey("AttendanceRange"))//上班时间打卡周边范围
                {
                    AttendanceRange = config["AttendanceRange"].Value;
                }
                else
                {
                    AttendanceRange = string.Empty;
                }
                if (config.ContainsKey("isWorkOnUseAddress"))//全天上班签到考勤地点是否启用 0：不启用；1：启用
                {
                    isWorkOnUseAddress = config["isWorkOnUseAddress"].Value == "1";
                }
                else
                {
                    isWorkOnUseAddress = false;
                }

                if (config.ContainsKey("isWorkOffUseAddress"))// 全天下班签出考勤地点是否启用 0：不启用；1：启用
                {
                    isWorkOffUseAddress = config["isWorkOffUseAddress"].Value == "1";
                }
                else
                {
                    isWorkOffUseAddress = false;
                }

                #endregion
            }
        }

        /// <summary>
        /// Lists the ten keys in a fixed order, and each is the exact key a setter passes to
        /// UpdateConfigDicts. A new property needs its name added here as well as in Init.
        /// </summary>
        public override string[] GetParameterNames()
        {
            return new string[] { 
                  "IsWorkStartTime"
                , "IsWorkEndTime"
                , "WorkStartTime"
                , "WorkEndTime"
                , "AttendanceAddress"
                , "AttendanceLatitude"
                , "AttendanceLongitude"
                , "AttendanceRange"
                ,"isWorkOnUseAddress"
                ,"isWorkOffUseAddress"
            };
        }

        /// <summary>
        /// Builds an empty configuration list from the parameter names. The properties keep their
        /// defaults (false and null) until they are set or Init runs.
        /// </summary>
        public AttendanceConfigInfo()
        {
            InitEmptyConfigList(GetParameterNames());
            
        }

        /// <summary>
        /// The base constructor receives config first. Init then copies its entries into the
        /// properties and pushes them back through the setters.
        /// </summary>
        public AttendanceConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
            Init(config);
        }
    }
}
