using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 权限配置信息
    /// </summary>
    public class PurviewInfo : EntityBase {
        /// <summary>
        /// 允许添加工作板
        /// </summary>
        [DataMember]
        [Field("AddBbs", DataType.String, false, true)]
        public bool AddBbs { get; set; }

        /// <summary>
        /// 允许添加待办任务
        /// </summary>
        [DataMember]
        [Field("AddMyTask", DataType.String, false, true)]
        public bool AddMyTask { get; set; }

        /// <summary>
        /// 添加日程
        /// </summary>
        [DataMember]
        [Field("AddSchedule", DataType.String, false, true)]
        public bool AddSchedule { get; set; }

        /// <summary>
        /// 编辑日程
        /// </summary>
        [DataMember]
        [Field("EditSchedule", DataType.String, false, true)]
        public bool EditSchedule { get; set; }

        /// <summary>
        /// 修改日程图片附件
        /// </summary>
        [DataMember]
        [Field("IsModifyContent", DataType.String, false, true)]
        public bool IsModifyContent { get; set; }

        /// <summary>
        /// 添加内查
        /// </summary>
        [DataMember]
        [Field("AddInterunit", DataType.String, false, true)]
        public bool AddInterunit { get; set; }

        /// <summary>
        /// 添加联系人
        /// </summary>
        [DataMember]
        [Field("AddLinkMan", DataType.String, false, true)]
        public bool AddLinkMan { get; set; }

        /// <summary>
        /// 添加市场活动
        /// </summary>
        [DataMember]
        [Field("AddActivity", DataType.Boolean, false, true)]
        public bool AddActivity { get; set; }

        /// <summary>
        /// 添加费用报销单
        /// </summary>
        [DataMember]
        [Field("AddFee", DataType.Boolean, false, true)]
        public bool AddFee { get; set; }

        /// <summary>
        /// 添加销售指标任务
        /// </summary>
        [DataMember]
        [Field("AddSalesTask", DataType.Boolean, false, true)]
        public bool AddSalesTask { get; set; }

        /// <summary>
        /// 添加服务流程
        /// </summary>
        [DataMember]
        [Field("AddServiceProcess", DataType.Boolean, false, true)]
        public bool AddServiceProcess { get; set; }
    }
}
