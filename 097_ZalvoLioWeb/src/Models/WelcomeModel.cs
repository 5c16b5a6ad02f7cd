using System.Collections.Generic;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Mobile首页数据类型
    /// </summary>
    public class WelcomeModel
    {
        /// <summary>
        /// 我关注的客户
        /// </summary>
        public ListAndTotalCount<MyConcernInfo> ConcernList { get; set; }

        /// <summary>
        /// 我的生日
        /// </summary>
        public ListAndTotalCount<BirthdayInfo> BirthdayList { get; set; }

        /// <summary>
        /// 个人准备程序
        /// </summary>
        public ListAndTotalCount<TODOInfo> ToDoList { get; set; }

        /// <summary>
        /// 论坛前五新帖
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> NewsList { get; set; }

        /// <summary>
        /// 论坛前五回头帖
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> ReplayList { get; set; }

        /// <summary>
        /// 批注信息
        /// </summary>
        public ListAndTotalCount<PostileInfo> PostileList { get; set; }

        /// <summary>
        /// 个人日程信息
        /// </summary>
        public ListAndTotalCount<ScheduleBaseInfo> ScheduleList { get; set; }

        /// <summary>
        /// 我的任务
        /// </summary>
        public ListAndTotalCount<MyTaskBaseInfo> TaskList { get; set; }

        /// <summary>
        /// 检查通知
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> InspectList { get; set; }

        /// <summary>
        /// 被检查通知 
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> InspectedList { get; set; }

        /// <summary>
        /// 重要通知帖（网站公告）
        /// </summary>
        public List<BbsTopicSampleInfo> ImportantList { get; set; }
    }
}
