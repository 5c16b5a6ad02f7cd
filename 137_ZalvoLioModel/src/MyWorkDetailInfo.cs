using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作台我的工作与日程任务存储实体
    /// </summary>
    [Serializable]
    public class MyWorkDetailInfo
    {
        /// <summary>
        /// 月计划-总数
        /// </summary>
        public int MonthTotalCount { get; set; }

        /// <summary>
        /// 月计划-剩余数
        /// </summary>
        public int MonthSurplusCount { get; set; }

        /// <summary>
        /// 周计划-总数
        /// </summary>
        public int WeekTotalCount { get; set; }

        /// <summary>
        /// 周计划-剩余数
        /// </summary>
        public int WeekSurplusCount { get; set; }

        /// <summary>
        /// 事件与任务-数量
        /// </summary>
        public int EventTaskCount { get; set; }

        /// <summary>
        /// 我的工作列表分页
        /// </summary>
        public ListAndTotalCount<MyWorkInfo> MyWorkList { get; set; }

        /// <summary>
        /// 事件与任务列表
        /// </summary>
        public List<MyWorkInfo> EventTaskList { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public MyWorkDetailInfo()
        {
            // MyWorkList is created empty, but EventTaskList stays null until it is assigned.
            MonthTotalCount = 0;
            MonthSurplusCount = 0;
            WeekTotalCount = 0;
            WeekSurplusCount = 0;
            EventTaskCount = 0;
            // MyWorkList is a ListAndTotalCount, so it starts with an empty list and a TotalCount
            // of 0.
            MyWorkList = new ListAndTotalCount<MyWorkInfo>();
        }
    }
}
