/*
 * Extends the base task record with detail text read from a data row. The row constructor passes
 * the row to the base constructor first, so the shared task columns are filled before this class
 * reads its own content, summary, plain-text abstract, mobile description and cleaning flag.
 */
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    public class MyTaskDetailInfo : MyTaskBaseInfo
    {
        //内容
        public string Content { get; set; }
        /// <summary>
        /// 任务情况摘要
        /// </summary>
        public string TaskSummary { get; set; }
        /// <summary>
        /// 动态字段
        /// </summary>
        public Dictionary<string, object> DynamicPropertys { get; set; }
        /// <summary>
        /// 去除Html的纯文字信息
        /// </summary>
        public string ClearHtmlAbstract { get; set; }
        /// <summary>
        /// Mobile上提交的工作日报
        /// </summary>
        public string MobileDescription { get; set; }
        /// <summary>
        /// 日程是否数据清洗过
        /// </summary>
        public int? DataCleaningOk { get; set; }
        /// <summary>
        /// 手机端是否提交日报数据
        /// </summary>
        public int? MobilePostData { get; set; }
        /// <summary>
        /// 构造函数
        /// </summary>
        public MyTaskDetailInfo() { }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row">数据行</param>
        public MyTaskDetailInfo(DataRow row)
            : base(row)
        {
            // A null row skips these reads and leaves the detail fields null. The base constructor
            // still receives the same null row.
            if (row != null)
            {
                var sqlReader = DbFieldReaderFactory.CreateReader(row);
                Content = sqlReader.ReadString("Content");
                TaskSummary = sqlReader.ReadString("TaskSummary");
                ClearHtmlAbstract = sqlReader.ReadString("ClearHtmlAbstract");
                MobileDescription = sqlReader.ReadString("MobileDescription");
                // DynamicPropertys and MobilePostData are not read from the row and stay null
                // after this constructor.
                DataCleaningOk = sqlReader.ReadInt("DataCleaningOk");
            }
        }
    }
}
