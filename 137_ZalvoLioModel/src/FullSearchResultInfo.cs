using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 全文检索结果项
    /// </summary>
    [Serializable]
    public class FullSearchResultInfo
    {
        public FullSearchResultInfo()
        {
        }

        /// <summary>
        /// Builds the item from an index row; canIndex tells whether the current user may open
        /// the record (the item is listed either way).
        /// </summary>
        public FullSearchResultInfo(DataRow dr, bool canIndex)
        {
            this.CanIndex = canIndex;
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CobjectType = reader.ReadString("CobjectType");
                this.CobjectId = reader.ReadString("CobjectId");
            }
        }

        /// <summary>
        /// 对象类型（数据库名称）
        /// </summary>
        public string CobjectType { get; set; }

        /// <summary>
        /// 对象编号
        /// </summary>
        public string CobjectId { get; set; }

        /// <summary>
        /// 当前用户是否允许访问该搜索项
        /// </summary>
        public bool CanIndex { get; set; }

        /// <summary>
        /// Builds the item as FullSearchResultInfo(dr, canIndex) does, and also keeps whether the
        /// user may browse the topic and whether the managing user may open the item.
        /// </summary>
        public FullSearchResultInfo(DataRow dr, bool canIndex, bool topicSee, bool adminIndex)
            : this(dr, canIndex)
        {
            this.TopicSee = topicSee;
            this.AdminIndex = adminIndex;
        }

        /// <summary>
        /// 是否允许浏览帖子
        /// </summary>
        public bool TopicSee { get; set; }

        /// <summary>
        /// 管理用户是否允许访问该搜索项
        /// </summary>
        public bool AdminIndex { get; set; }
    }
}
