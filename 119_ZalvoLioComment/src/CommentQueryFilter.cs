using System;

namespace ZalvoLio.Comment
{
    /// <summary>
    /// 内部UOM：ZalvoLio.Comment. CommentQueryFilter 的查询条件.
    /// </summary>
    [Serializable]
    public class CommentQueryFilter : ZalvoLio.BLL.FilterBaseWithPager
    {
        /// <summary>
        /// 对象类型。
        /// </summary>
        public ZalvoLio.Model.CrmBizObjectType ObjectType { get; set; }

        /// <summary>
        /// 对象ID。
        /// </summary>
        public string ObjectTypeID { get; set; }
    }
}
