using System.Collections.Generic;

namespace ZalvoLio.Frame.WeixinQYH.Model
{
    /// <summary>
    /// 异步任务的结果；T 为结果里每一行的类型
    /// </summary>
    public class WeiXinAsyncTaskResultErrResult<T> : WeiXinErrResult
        where T : WeiXinErrResult
    {
        /// <summary>
        /// 任务状态：1 任务开始，2 任务进行中，3 任务已完成
        /// </summary>
        public int status { get; set; }

        /// <summary>
        /// 任务类型：sync_user、replace_user、invite_user、replace_party
        /// </summary>
        public string type { get; set; }

        public int total { get; set; }

        /// <summary>
        /// 已完成的百分比
        /// </summary>
        public int percentage { get; set; }

        /// <summary>
        /// 预计剩余时间（分钟）
        /// </summary>
        public int remaintime { get; set; }

        public List<T> result { get; set; }
    }
}
