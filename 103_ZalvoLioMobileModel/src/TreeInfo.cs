/*
 * One node of a tree. Id carries the three-true Field flags used on other Id keys, and ParentID
 * points at a parent's Id. Leader, template, right and audit settings ride along on each node.
 * SortOrder, HasRight, UsetempletID and IsAudit are nullable ints, so a missing value stays null
 * instead of reading as 0.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// The hierarchy exists only as ParentID strings matching other nodes' Id values. Nothing in
    /// this class builds, orders or checks the tree, so a missing parent or a cycle is not caught
    /// here.
    /// </summary>
    public class TreeInfo : AnnexBase
    {
        /// <summary>
        /// 主键
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { set; get; }

        /// <summary>
        /// 类型ID
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, false)]
        public string TypeId { set; get; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, false)]
        public string Name { set; get; }

        /// <summary>
        /// 父ID
        /// </summary>
        [DataMember]
        [Field("ParentID", DataType.String, false, false)]
        public string ParentID { set; get; }

        /// <summary>
        /// 排序
        /// </summary>
        [DataMember]
        [Field("SortOrder", DataType.Int32, false, false)]
        public int? SortOrder { set; get; }

        /// <summary>
        /// 负责人ID
        /// </summary>
        [DataMember]
        [Field("LeaderTypeID", DataType.String, false, false)]
        public string LeaderTypeID { set; get; }

        /// <summary>
        /// 负责人
        /// </summary>
        [DataMember]
        [Field("LeaderName", DataType.String, false, false)]
        public string LeaderName { set; get; }

        /// <summary>
        /// 是否启用自己的模块
        /// </summary>
        [DataMember]
        [Field("HasRight", DataType.Int32, false, false)]
        public int? HasRight { get; set; }

        /// <summary>
        /// 使用模版
        /// </summary>
        [DataMember]
        [Field("UsetempletID", DataType.Int32, false, false)]
        public int? UsetempletID { get; set; }

        /// <summary>
        /// 是否审批
        /// </summary>
        [DataMember]
        [Field("IsAudit", DataType.Int32, false, false)]
        public int? IsAudit { get; set; }
    }
}
