using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 列表和记录总数存储实体
    /// </summary>
    /// <typeparam name="T">列表数据类型</typeparam>
    public class ListAndTotalCount<T>
    {
        /// <summary>
        /// 列表数据总数
        /// </summary>
        public int TotalCount { get; set; }

        /// <summary>
        /// 列表数据集合
        /// </summary>
        public List<T> List { get; set; }

        /// <summary>
        /// 默认构造函数
        /// </summary>
        public ListAndTotalCount()
        {
            // List starts empty rather than null, so callers can add to it or loop over it without
            // a null check.
            this.TotalCount = 0;
            this.List = new List<T>();
        }
    }
}
