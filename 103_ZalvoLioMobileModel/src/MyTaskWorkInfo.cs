/*
 * Models one row of a work-item list: the document's id, subject and type, its creator, a state
 * code, begin and end dates kept as text, filled-in content, a delegation code with a derived
 * label, a color and score label, and sign-in settings with coordinates and an address. Every
 * member except DelegationTypeName is a plain settable property. That one is recomputed from
 * DelegationType on each read, so it cannot fall out of step when the code changes.
 * MyTaskWorkDetailInfo carries a list of these rows.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    /// <summary>
    /// 工作事务ViewModel
    /// </summary>
    public class MyTaskWorkInfo : EntityBase {

        /// <summary>
        /// TypeID
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String, false, true)]
        public string TypeID { get; set; }

        /// <summary>
        /// 单据纲要
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String, false, true)]
        public string Subject { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [DataMember]
        [Field("ObjectType", DataType.Int32, false, true)]
        public int ObjectType { get; set; }

        /// <summary>
        /// 单据类型名称
        /// </summary>
        [DataMember]
        [Field("ObjectTypeName", DataType.String, false, true)]
        public string ObjectTypeName { get; set; }

        /// <summary>
        /// 创建人名称
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String, false, true)]
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建人TypeID
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String, false, true)]
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        /// 典型规则：
        ///1.A指派任务给B，采用邮件方式。A指派任务给B，采用系统日程方式。
        ///该状态值是1；
        ///如果在是B完成任务之前A指派任务给B，该状态值是3。
        ///
        ///2.B采用备忘方式，创建一个任务给自己，这时状态值是4；（适用于备忘类的任物）
        [DataMember]
        [Field("State", DataType.Int32, false, true)]
        public int State { get; set; }

        /// <summary>
        /// 类型，是否日常工作
        /// </summary>
        [DataMember]
        [Field("IsRoutineWork", DataType.Boolean, false, true)]
        public bool IsRoutineWork { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [DataMember]
        [Field("BeginDate", DataType.DateTime, false, true)]
        public string BeginDate { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [DataMember]
        [Field("EndDate", DataType.DateTime, false, true)]
        public string EndDate { get; set; }

        /// <summary>
        /// 填写内容
        /// </summary>
        [DataMember]
        [Field("ExtendField", DataType.String, false, true)]
        public string ExtendField { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        /// <returns>
        ///“0”（本人），“1”（接受委托），“2”（委托）
        /// </returns>
        [DataMember]
        [Field("DelegationType", DataType.Int32, false, true)]
        public int? DelegationType { get; set; }

        /// <summary>
        /// 任务类型名称
        /// </summary>
        [DataMember]
        [Field("DelegationTypeName", DataType.String, false, true)]
        public string DelegationTypeName {
            // The getter has no backing field, so setting DelegationType is the only way to change
            // the label.
            get {
                // Each of the three checks tests HasValue first, so a null code never reaches
                // .Value, which would throw InvalidOperationException.
                if (DelegationType.HasValue) {
                    // The checks are independent and the codes distinct, so reordering the three
                    // blocks would not change which label comes back.
                    if (DelegationType.Value == 0) {
                        // Code 0 yields 自己, the same text the fallback below returns for unmatched
                        // values.
                        return "自己";
                    }
                }
                // Repeats the HasValue guard because each block stands on its own instead of
                // nesting under one check.
                if (DelegationType.HasValue) {
                    if (DelegationType.Value == 1) {
                        // Code 1 maps to 受托. MyTaskEventInfo does not make this distinction, since
                        // there 1 and 2 both read 委托, so the same code can show different labels
                        // in the two models.
                        return "受托";
                    }
                }
                // Last guarded check. A value that reaches here and is not 2 drops to the
                // fallback.
                if (DelegationType.HasValue) {
                    if (DelegationType.Value == 2) {
                        // Code 2 yields 委托, the one code that reads as delegated in both task
                        // models.
                        return "委托";
                    }
                }
                // Fallback for null and any other code. For example DelegationType = 5 passes none
                // of the three checks and returns 自己, and so does an unset value.
                return "自己";
            }
        }

        /// <summary>
        /// 颜色
        /// </summary>
        [DataMember]
        [Field("Color", DataType.String, false, true)]
        public string Color { get; set; }

        /// <summary>
        /// 分值文字描述
        /// </summary>
        [DataMember]
        [Field("ScheduleLevelName", DataType.String, false, true)]
        public string ScheduleLevelName { get; set; }

        /// <summary>
        /// 上下班签到开关
        /// </summary>
        [DataMember]
        [Field("IsOpen", DataType.Boolean, false, true)]
        public bool IsOpen { get; set; }

        /// <summary>
        /// 上下班签到坐标
        /// </summary>
        [DataMember]
        [Field("Longitude", DataType.Decimal, false, true)]
        public double Longitude { get; set; }

        /// <summary>
        /// 上下班签到坐标
        /// </summary>
        [DataMember]
        [Field("Latitude", DataType.Decimal, false, true)]
        public double Latitude { get; set; }

        /// <summary>
        /// 上下班签到位置
        /// </summary>
        [DataMember]
        [Field("AdressName", DataType.String, false, true)]
        public string AdressName { get; set; }


    }


}
