using System;

namespace ZalvoLio.Comment
{
    /// <summary>
    /// 内部UOM：ZalvoLio.Comment. CommentQueryFilter 的查询条件.
    /// </summary>
    [Serializable]
    public class CommentQueryFilter : ZalvoLio.Model.FilterBaseWithPager
    {
        /// <summary>
        /// 对象类型。
        /// </summary>
        public ZalvoLio.Model.CrmBizObjectType ObjectType { get; set; }

        /// <summary>
        /// 对象ID。
        /// </summary>
        public string ObjectTypeID { get; set; }

        /// <summary>
        /// 流程节点ID（只查该节点的批注），存储过程 spCRM_SelectCommentList 的 WF_NodeId 条件。
        /// </summary>
        public int? WFNodeId { get; set; }
    }
}
