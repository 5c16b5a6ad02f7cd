using System;
using System.Linq.Expressions;

namespace ZalvoLio.Model
{
    /// <summary>
    /// Paging for template lists. TotalCount is filled by the query, not by the caller.
    /// </summary>
    [Serializable]
    public class TypeTemplateFilter
    {
        /// <summary>
        /// 业务对象
        /// </summary>
        public TypeTemplate TypeTemplate { get; set; }

        /// <summary>
        /// 表单模板编号
        /// </summary>
        public int? TypeID { get; set; }

        /// <summary>
        /// 页数
        /// </summary>
        public int PageIndex { get; set; }

        /// <summary>
        /// 页总量(每页最多记录数)
        /// </summary>
        public int PageSize { get; set; }

        /// <summary>
        /// 总记录数
        /// </summary>
        public int TotalCount { get; set; }
    }

}
