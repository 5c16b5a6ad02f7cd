/*
 * Holds task and schedule settings both as typed properties and as string items in the base
 * class's config dictionary. The bool properties with backing fields pass each change to
 * UpdateConfigDicts as "1"/"0" or "Yes"/"No" under a fixed key. Init reads a dictionary back by
 * running the base Init and then setting each property from its key. Every one of those setters
 * therefore sends its value again in normalized form. The auditing and schedule add-on properties
 * are plain auto properties: Init fills them, but setting them never calls UpdateConfigDicts.
 */
using System;
using System.Collections.Concurrent;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 任务（目标）设置。ConfigUpdater always saves TaskDUsed and TaskWUsed as "1" (day and week
    /// tasks cannot be switched off).
    /// </summary>
    [Serializable]
    public class ActionConfigInfo : ConfigBaseInfo
    {
        public ActionConfigInfo()
        {
            // A new instance gets empty items for the keys from GetParameterNames, while every
            // typed property stays false or null.
            InitEmptyConfigList(GetParameterNames());
        }

        public ActionConfigInfo(ConcurrentDictionary<string, ConfigItemInfo> config)
            : base(config)
        {
        }

        private bool _eventTaskEnable;
        /// <summary>
        /// 启用事件任务（stored like TaskDUsed/TaskWUsed: "1" on, anything else off）
        /// </summary>
        public bool EventTaskEnable
        {
            get { return _eventTaskEnable; }
            // The field serves the getter, and the setter sends the text form to the dictionary
            // under TaskEUsed. The flags below follow the same pattern, each with its own key.
            set { _eventTaskEnable = value; UpdateConfigDicts("TaskEUsed", value ? "1" : "0"); }
        }

        private bool _monthTaskEnable;
        /// <summary>
        /// 启用月任务
        /// </summary>
        public bool MonthTaskEnable
        {
            get { return _monthTaskEnable; }
            set { _monthTaskEnable = value; UpdateConfigDicts("TaskMUsed", value ? "1" : "0"); }
        }

        private bool _quarterTaskEnable;
        /// <summary>
        /// 启用季度任务
        /// </summary>
        public bool QuarterTaskEnable
        {
            get { return _quarterTaskEnable; }
            set { _quarterTaskEnable = value; UpdateConfigDicts("TaskQUsed", value ? "1" : "0"); }
        }

        private bool _yearTaskEnable;
        /// <summary>
        /// 启用年任务
        /// </summary>
        public bool YearTaskEnable
        {
            get { return _yearTaskEnable; }
            set { _yearTaskEnable = value; UpdateConfigDicts("TaskYUsed", value ? "1" : "0"); }
        }

        private bool _taskSignSMS;
        /// <summary>
        /// 任务签收触发短信（"Yes"/"No", like the other *SignSMS settings）
        /// </summary>
        public bool TaskSignSMS
        {
            get { return _taskSignSMS; }
            set { _taskSignSMS = value; UpdateConfigDicts("TaskSignSMS", value ? "Yes" : "No"); }
        }

        private bool _taskRecSMS;
        /// <summary>
        /// 任务回单触发短信
        /// </summary>
        public bool TaskRecSMS
        {
            get { return _taskRecSMS; }
            set { _taskRecSMS = value; UpdateConfigDicts("TaskRecSMS", value ? "Yes" : "No"); }
        }

        private bool _showSheduleDeleteIcon;
        /// <summary>
        /// 日程列表显示删除图标
        /// </summary>
        public bool ShowSheduleDeleteIcon
        {
            get { return _showSheduleDeleteIcon; }
            set { _showSheduleDeleteIcon = value; UpdateConfigDicts("ShowSheduleDeleteIcon", value ? "1" : "0"); }
        }

        private bool _taskAssessEnable;
        /// <summary>
        /// 启用目标考评（stored like the other Task*Used settings: "1" on, anything else off）
        /// </summary>
        public bool TaskAssessEnable
        {
            get { return _taskAssessEnable; }
            set { _taskAssessEnable = value; UpdateConfigDicts("TaskAssessUsed", value ? "1" : "0"); }
        }

        private bool _scheduleShowAnnex;
        /// <summary>
        /// 日程显示附件（"Yes"/"No", like BbsConfigInfo.BBSShowAnnex）
        /// </summary>
        public bool ScheduleShowAnnex
        {
            get { return _scheduleShowAnnex; }
            set { _scheduleShowAnnex = value; UpdateConfigDicts("ScheduleShowAnnex", value ? "Yes" : "No"); }
        }

        // 任务审阅与日程补录的系统默认设置(与报告方案 TaskSetSchemeInfo 的同名字段对应)
        public bool YearTaskIsAuditing { get; set; }
        public bool QuarterTaskIsAuditing { get; set; }
        public bool MonthTaskIsAuditing { get; set; }
        public bool WeekTaskIsAuditing { get; set; }
        public bool ScheduleIsUpAdd { get; set; }
        public int? ScheduleUpAddDay { get; set; }
        public bool ScheduleIsDownAdd { get; set; }
        public int? ScheduleDownAddDay { get; set; }

        /// <summary>
        /// The config keys of this class.
        /// </summary>
        public override string[] GetParameterNames()
        {
            // The default constructor creates items for exactly these nine keys. TaskAssessUsed,
            // ScheduleShowAnnex and the auditing and add-on keys are not among them.
            return new[] { "TaskDUsed", "TaskWUsed", "TaskEUsed", "TaskMUsed", "TaskQUsed", "TaskYUsed", "TaskSignSMS", "TaskRecSMS", "ShowSheduleDeleteIcon" };
            return new[] { "TaskDUsed", "TaskWUsed", "TaskEUsed", "TaskMUsed", "TaskQUsed", "TaskYUsed", "TaskSignSMS", "TaskRecSMS", "TaskAssessUsed", "ScheduleShowAnnex" };
        }

        public override void Init(ConcurrentDictionary<string, ConfigItemInfo> config)
        {
            base.Init(config);
            // With a null config, every typed property keeps its current value.
            if (config != null)
            {
                // These flag keys must hold exactly "1". "1" gives true, while "true", " 1" or a
                // missing key give false, and the setter then sends "0".
                EventTaskEnable = config.ContainsKey("TaskEUsed") && config["TaskEUsed"].Value == "1";
                MonthTaskEnable = config.ContainsKey("TaskMUsed") && config["TaskMUsed"].Value == "1";
                QuarterTaskEnable = config.ContainsKey("TaskQUsed") && config["TaskQUsed"].Value == "1";
                YearTaskEnable = config.ContainsKey("TaskYUsed") && config["TaskYUsed"].Value == "1";
                // SMS keys are lower-cased and compared with "yes", so "YES" gives true. "No", a
                // null value (treated as "") or a missing key give false.
                TaskSignSMS = config.ContainsKey("TaskSignSMS") && (config["TaskSignSMS"].Value ?? "").ToLower() == "yes";
                TaskRecSMS = config.ContainsKey("TaskRecSMS") && (config["TaskRecSMS"].Value ?? "").ToLower() == "yes";
                ShowSheduleDeleteIcon = config.ContainsKey("ShowSheduleDeleteIcon") && config["ShowSheduleDeleteIcon"].Value == "1";
                TaskAssessEnable = config.ContainsKey("TaskAssessUsed") && config["TaskAssessUsed"].Value == "1";
                ScheduleShowAnnex = config.ContainsKey("ScheduleShowAnnex") && (config["ScheduleShowAnnex"].Value ?? "").ToLower() == "yes";
                // These keys are read the same way as the Task*Used flags, but their properties
                // never send anything back to the dictionary.
                YearTaskIsAuditing = config.ContainsKey("YearTaskIsAuditing") && config["YearTaskIsAuditing"].Value == "1";
                QuarterTaskIsAuditing = config.ContainsKey("QuarterTaskIsAuditing") && config["QuarterTaskIsAuditing"].Value == "1";
                MonthTaskIsAuditing = config.ContainsKey("MonthTaskIsAuditing") && config["MonthTaskIsAuditing"].Value == "1";
                WeekTaskIsAuditing = config.ContainsKey("WeekTaskIsAuditing") && config["WeekTaskIsAuditing"].Value == "1";
                ScheduleIsUpAdd = config.ContainsKey("ScheduleIsUpAdd") && config["ScheduleIsUpAdd"].Value == "1";
                ScheduleIsDownAdd = config.ContainsKey("ScheduleIsDownAdd") && config["ScheduleIsDownAdd"].Value == "1";
                int days;
                // A day count needs both the key and an integer value: "3" gives 3, while "",
                // "abc" or a missing key give null. Each TryParse reassigns the shared days
                // variable before it is read.
                ScheduleUpAddDay = config.ContainsKey("ScheduleUpAddDay") && int.TryParse(config["ScheduleUpAddDay"].Value, out days) ? days : (int?)null;
                ScheduleDownAddDay = config.ContainsKey("ScheduleDownAddDay") && int.TryParse(config["ScheduleDownAddDay"].Value, out days) ? days : (int?)null;
            }
        }
    }
}
