using System;
using ZalvoLio.Model;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// Widget模型
    /// </summary>
    public class WidgetModel
    {
        /// <summary>
        /// Widget唯一名称
        /// </summary>
        public string WidgetName { get; set; }

        /// <summary>
        /// 此组件在用户板块数据中存储的字段名
        /// </summary>
        public string DataField { get; set; }

        /// <summary>
        /// hide:隐藏|closed:折叠|open:展开
        /// </summary>
        public string WidgetStatus { get; set; }

        /// <summary>
        /// 排序
        /// </summary>
        public int SortOrder { get; set; }
    }

    /// <summary>
    /// 欢迎窗口模型
    /// </summary>
    public class WelcomeModel
    {
        /// <summary>
        /// 关注信息
        /// </summary>
        public ListAndTotalCount<MyConcernInfo> ConcernList { get; set; }

        /// <summary>
        /// 联系人生日
        /// </summary>
        public ListAndTotalCount<BirthdayInfo> BirthdayList { get; set; }

        /// <summary>
        /// 待办事宜
        /// </summary>
        public ListAndTotalCount<TODOInfo> ToDoList { get; set; }

        /// <summary>
        /// 系统公告
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> NewsList { get; set; }

        /// <summary>
        /// 工作报告下属课程
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> ReplayList { get; set; }

        /// <summary>
        /// 工作报告批示评论
        /// </summary>
        public ListAndTotalCount<PostileInfo> PostileList { get; set; }

        /// <summary>
        /// 课程
        /// </summary>
        public ListAndTotalCount<ScheduleBaseInfo> ScheduleList { get; set; }

        /// <summary>
        /// 我的任务
        /// </summary>
        public ListAndTotalCount<MyTaskBaseInfo> TaskList { get; set; }

        /// <summary>
        /// 巡检公告
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> InspectList { get; set; }

        /// <summary>
        /// 巡检公告
        /// </summary>
        public ListAndTotalCount<InspectNoticeInfo> InspectedList { get; set; }

        /// <summary>
        /// 重要讨论
        /// </summary>
        public ListAndTotalCount<BbsTopicInfo> ImportantList { get; set; }
    }

    /// <summary>
    /// 获取文档列表传递参数
    /// </summary>
    [Serializable]
    public class UploadFileModel
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 文件夹Id
        /// </summary>
        public string Module { get; set; }

        /// <summary>
        /// 排序方式
        /// </summary>
        public string SortType { get; set; }

        /// <summary>
        /// 文件类型
        /// </summary>
        public string FileType { get; set; }

        /// <summary>
        /// 创建开始时间
        /// </summary>
        public string StarDate { get; set; }

        /// <summary>
        /// 创建结束时间
        /// </summary>
        public string EndDate { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        public string Creater { get; set; }

          /// <summary>
          /// Kept as a string like the other filter fields, so its parsing happens wherever it is
          /// read.
          /// </summary>
          public string TypeNum { get; set; }
    }
}
