/*
 * Task template list conditions: a template type and a creator, plus the paging fields of
 * FilterBaseWithPager.
 */
using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 任务模板列表查询条件
    /// </summary>
    public class TaskTempletFilter : FilterBaseWithPager
    {
        public string TempletType { get; set; }

        public string CreatorTypeID { get; set; }
    }
}
