using System;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 论坛主题搜索条件
    /// </summary>
    [Serializable()]
    public class BbsSearchFilter : FilterBaseWithPager
    {
        /// <summary>
        /// 关键字: the name the data layer uses for Keywords (the same value).
        /// </summary>
        public string KeyWords
        {
            get { return Keywords; }
            set { Keywords = value; }
        }

        /// <summary>
        /// 栏目标识
        /// </summary>
        public string ColumnTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 搜寻范围
        /// </summary>
        public BbsTopicSearchRange SearchRange
        {
            get;
            set;
        }

        /// <summary>
        /// 时间范围
        /// </summary>
        public BbsTopicSearchTimeRange? SearchTimeRange
        {
            get;
            set;
        }

        /// <summary>
        /// 仅查看精华主题
        /// </summary>
        public bool OnlyEliteTopic
        {
            get;
            set;
        }

        /// <summary>
        /// 仅查看认可主题
        /// </summary>
        public bool OnlyRecognitionTopic
        {
            get;
            set;
        }

        /// <summary>
        /// 仅查看置顶主题
        /// </summary>
        public bool OnlyImportantTopic
        {
            get;
            set;
        }

         /// <summary>
        /// 排序字段
        /// </summary>
        public string SortField { get; set; }
        /// <summary>
        /// 签名类型 (已签名/未签名/全部)
        /// </summary>
        public bool? OnlySigned { get; set; }

        /// <summary>
        /// 我的值班筛选类型
        /// </summary>
        public BbsSearchDateType ScheduledDate { get; set; }

        /// <summary>
        /// 创建者识
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 最小日期
        /// </summary>
        public DateTime? MinCreateTime { get; set; }

        /// <summary>
        /// 最大日期
        /// </summary>
        public DateTime? MaxCreateTime { get; set; }

        /// <summary>
        /// 构造器
        /// </summary>
        public BbsSearchFilter()
        {
            // Defaults for a fresh search: all time ranges, searching both title and author, page
            // 1 of 30 rows, and the duty filter on tomorrow.
            this.OnlyEliteTopic = false;
            this.OnlyRecognitionTopic = false;
            this.OnlyImportantTopic = false;
            this.SearchTimeRange = BbsTopicSearchTimeRange.All;
            // SearchRange is a flags value, so several ranges are combined with a bitwise OR.
            this.SearchRange = BbsTopicSearchRange.Title | BbsTopicSearchRange.Author;
            this.PageSize = 30;
            this.PageIndex = 1;
            this.ScheduledDate = BbsSearchDateType.Tomorrow;
            // OnlySigned is nullable and starts at false, not null.
            this.OnlySigned = false;
        }
    }
}
