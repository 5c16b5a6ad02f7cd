using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 系统启动配置信息
    /// </summary>
    public class InitInfo : EntityBase {
        /// <summary>
        /// 是否是行政工作板
        /// </summary>
        [DataMember]
        [Field("HasWorkLeavePlug", DataType.String, false, true)]
        public bool HasWorkLeavePlug { get; set; }

        /// <summary>
        /// 版本信息
        /// </summary>
        [DataMember]
        [Field("Version", DataType.String, false, true)]
        public VersionInfo Version { get; set; }

        /// <summary>
        /// 显示天数
        /// </summary>
        [DataMember]
        [Field("BbsShowDay", DataType.String, false, true)]
        public int BbsShowDay { get; set; }

        /// <summary>
        /// 允许显示考核分值
        /// </summary>
        [DataMember]
        [Field("EnableScheduleType", DataType.String, false, true)]
        public bool EnableScheduleType { get; set; }

        /// <summary>
        /// 当派工工作板显示新增图文信息
        /// </summary>
        [DataMember]
        [Field("ShowBBSAnnex", DataType.String, false, true)]
        public bool ShowBBSAnnex { get; set; }

        /// <summary>
        /// 当派工日程显示
        /// </summary>
        [DataMember]
        [Field("ShowScheduleAnnex", DataType.String, false, true)]
        public bool ShowScheduleAnnex { get; set; }

        /// <summary>
        /// 允许显示考核分值
        /// </summary>
        [DataMember]
        [Field("EnableScore", DataType.String, false, true)]
        public bool EnableScore { get; set; }

        /// <summary>
        /// 允许指标计划
        /// </summary>
        [DataMember]
        [Field("EnableMonthGoal", DataType.String, false, true)]
        public bool EnableMonthGoal { get; set; }

        /// <summary>
        /// 是否正式版系统
        /// </summary>
        [DataMember]
        [Field("IsEssenceCRM", DataType.String, false, true)]
        public bool IsEssenceCRM { get; set; }

        /// <summary>
        /// 是否绑定硬件
        /// </summary>
        [DataMember]
        [Field("HasBindHardware", DataType.String, false, true)]
        public bool HasBindHardware { get; set; }

        /// <summary>
        /// Im端口
        /// </summary>
        [DataMember]
        [Field("ImMobilePort", DataType.String, false, true)]
        public int ImMobilePort { get; set; }

        /// <summary>
        /// Im服务器地址
        /// </summary>
        [DataMember]
        [Field("ImSeverAddress", DataType.String, false, true)]
        public string ImSeverAddress { get; set; }

        /// <summary>
        /// Im服务
        /// </summary>
        [DataMember]
        [Field("EnableImServer", DataType.String, false, true)]
        public bool EnableImServer { get; set; }

    }
}
