using System;
using System.Data.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model.WeiXin
{
    /// <summary>
    /// 微信企业同异步 任务信息
    /// </summary>
    [Serializable]
    public class CRMWeiXinAsyncTask
    {

        /// <summary>
        /// 异步任务ID
        /// </summary>
        public string JobId { get; set; }

        /// <summary>
        /// 返回码
        /// 0	返回码正确,0表示成功，非0表示失败，可参考棿错返回码
        /// </summary>
        public string ErrCode { get; set; }

        /// <summary>
        /// 对返回码的文本描述内容，具体内容可参考棿错返回码
        /// </summary>
        public string ErrMsg { get; set; }
        /// <summary>
        /// 异步任务创建者
        /// </summary>
        public string TaskCreator { get; set; }

        /// <summary>
        /// 异步任务创建者名称
        /// </summary>
        public string TaskCreatorName { get; set; }

        /// <summary>
        /// 异步任务的类型
        /// </summary>
        public WeiXinAsyncTaskType WeiXinAsyncTaskType { get; set; }
    }

    /// <summary>
    /// 异步任务的类型
    /// </summary>
    public enum WeiXinAsyncTaskType
    {
        /// <summary>
        /// 通讯录 - 全量覆盖部门
        /// </summary>
        BatchDep=0,
        /// <summary>
        /// 通讯录 - 增量更新成员
        /// </summary>
        BatchUser = 1,
        /// <summary>
        /// 通讯录 - 邀请关注
        /// </summary>
        BatchCallAttention=2
    }
}
