using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 已办/待办签收签批意见详细信息
    /// </summary>
    public class TODOCheckSignInfo
    {
        /// <summary>
        /// 登陆账户
        /// </summary>
        public string TypeId { get; set; }

        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 详细意见
        /// </summary>
        public string Opinion { get; set; }

        /// <summary>
        /// 日期
        /// </summary>
        public string ModifyDate { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark { get; set; }
    }

    /// <summary>
    /// Approval-flow state for one to-do item. It holds the people who have checked or signed and
    /// those still waiting, plus state flags for checking, signing and writing.
    /// </summary>
    public class TODOCheckSignCBInfo
    {
        /// <summary>
        /// Fields here use camel case, unlike the state fields below.
        /// </summary>
        public int todoId { get; set; }
        public string typeId { get; set; }
        public int checkId { get; set; }
        public int signId { get; set; }
        /// <summary>
        /// Tells whether the approval flow for this to-do item has started.
        /// </summary>
        public bool flowIsStart { get; set; }
        /// <summary>
        /// 已审核
        /// </summary>
        public List<TODOCheckSignInfo> checkedList { get; set; }
        /// <summary>
        /// 已签批
        /// </summary>
        public List<TODOCheckSignInfo> signedList { get; set; }
        /// <summary>
        /// 待办审核
        /// </summary>
        public List<TODOCheckSignInfo> waitCheckList { get; set; }
        /// <summary>
        /// 待办签批
        /// </summary>
        public List<TODOCheckSignInfo> waitSignList { get; set; }
        /// <summary>
        /// 1.审核人流程不能和　已审核重合
        /// 2.审核人能修改和创建的数量必须为0
        /// 3.审核人流程要和待办审核重合
        /// </summary>
        public int CheckState { get; set; }
        /// <summary>
        /// 待办签批
        /// 1.签批人流程要和　已审核重合
        /// 2.签批人能修改和创建的数量必须为0
        /// 3.签批人流程要和待办签批重合
        /// </summary>
        public int SignState { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        /// 
        public int WriteState { get; set; }
    }
}
