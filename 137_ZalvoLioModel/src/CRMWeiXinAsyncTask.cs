using System;

namespace ZalvoLio.Model
{
    #region 定义CRM平台上的异步任务对象
    /// <summary>
    /// CRM平台上的异步任务
    /// 项目中调取异步任务接口后，会理解返回一个任务任务的对象对象，这个对象包含这个任务的作业ID（JobId）与任务的主题（TaskName=>>>此项目一般设为保存该对象后的ID）
    /// 后面再通过jobid来查询工作是否完成,任务结果是成功还是出错，出错是出错代码和出错设置信息是什么
    /// </summary>
    [Serializable]
    public class CRMWeiXinAsyncTask
    {
        /// <summary>
        /// 作业ID
        /// </summary>
        public string JobId { get; set; }
        /// <summary>
        /// 错误码，为0时，表示成功
        /// </summary>
        public string ErrCode { get; set; }

        /// <summary>
        /// 错误信息，errcode不为0时，该字段有意义
        /// </summary>
        public string ErrMsg { get; set; }


        //项目CRM内部会使用的字段
        /// <summary>
        /// 任务的创建者
        /// </summary>
        public string TaskCreator { get; set; }
        /// <summary>
        /// 任务的创建者
        /// </summary>
        public string TaskCreatorName { get; set; }


        /// <summary>
        /// 此异步任务的类型
        /// </summary>
        public WeiXinAsyncTaskType WeiXinAsyncTaskType { get; set; }
    }
    #endregion
}
