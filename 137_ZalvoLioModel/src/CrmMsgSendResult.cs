/*
 * Result of attaching messages to a business object, carrying the new message ids, any errors and
 * the workflow outcome.
 */
using System.Collections.Generic;
using ZalvoLio.Frame.BehindTask;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 给系统业务对象附加一些基本消息的返回值
    /// </summary>
    public class CrmMsgSendResult
    {
        /// <summary>
        /// 默认为 ""
        /// </summary>
        public string ObjectTypeID { get; set; }

        /// <summary>
        /// 如消息则为 "1,2,3"，待办则为"WorkFlowTask_1,WorkFlowTask_2"
        /// </summary>
        public string NewMsgIDS { get; set; } // ID 拼成的逗号分隔字符串

        public bool IsOk
        {
            // True while Errors is null or empty; adding any error makes it false.
            get { return this.Errors == null || this.Errors.Count <= 0; }
        }

        public List<string> Errors { get; set; }
        public WorkFlowExecuteResult WorkFlowExecuteResult { get; set; }

        public CrmMsgSendResult()
        {
            ObjectTypeID = string.Empty;
            Errors = new List<string>();

            // A new result starts at WorkFlowExecuteResult.Begin with an empty error list.
            WorkFlowExecuteResult = WorkFlowExecuteResult.Begin;
        }
    }
}
