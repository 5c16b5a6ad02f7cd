/*
 * Describes one task event with its document key, subject, creator, executor and a delegation
 * code, all exposed as data members. DelegationTypeName is worked out from DelegationType on every
 * read and stores nothing of its own.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    public class MyTaskEventInfo : EntityBase{
        /// <summary>
        /// 单据唯一键
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String, false, true)]
        public string TypeID { get; set; }

        /// <summary>
        /// 纲要
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String, false, true)]
        public string Subject { get; set; }

        /// <summary>
        /// 创建人名称
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String, false, true)]
        public string CreatorName { get; set; }

        /// <summary>
        /// 创建人Id
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String, false, true)]
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 负责人名称
        /// </summary>
        [DataMember]
        [Field("ExcutorName", DataType.String, false, true)]
        public string ExcutorName { get; set; }

        /// <summary>
        /// 负责人Id
        /// </summary>
        [DataMember]
        [Field("ExcutorTypeID", DataType.String, false, true)]
        public string ExcutorTypeID { get; set; }

        /// <summary>
        /// 改动状态
        /// </summary>
        /// <returns>
        /// 1 或 2时 判断为委托
        /// </returns>
        [DataMember]
        [Field("DelegationType", DataType.Int32, false, true)]
        public int? DelegationType { get; set; }

        

        /// <summary>
        /// 改动状态名称
        /// </summary>
        [DataMember]
        [Field("DelegationTypeName", DataType.String, false, true)]
        public string DelegationTypeName {
            // There is no setter, so the label can only change through DelegationType.
            get {
                // Comparing a null int? with a number is false, so a null code skips this branch;
                // codes 1 and 2 both read as delegated (委托).
                if (DelegationType == 1 || DelegationType == 2) {
                    return "委托";
                }
                // Any other value falls through to self (自己), including 0, null or an unknown code
                // such as 3. Unlike MyTaskWorkInfo, code 1 is not shown as 受托 here.
                return "自己";
            }
        }
    }
}
