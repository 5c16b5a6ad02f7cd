/*
 * Typed constants for workflow strings and codes. The two sealed classes act as string enums:
 * their private constructors mean only the static instances exist, and _Value holds the text that
 * is stored or passed on. Each of the two enums declares a single member for the numeric code the
 * workflow uses.
 */
namespace ZalvoLio.Business.Flow
{
    /// <summary>
    /// 工作流节点处理人类别（值即 WF_Instance_StepInfo.Style 中存的字符串）
    /// </summary>
    public sealed class WorkFlowNodeStylesType
    {
        /// <summary>
        /// Text written to WF_Instance_StepInfo.Style; rows read back hold plain strings, so match
        /// them against this value, not against the instances.
        /// </summary>
        public readonly string _Value;

        /// <summary>
        /// Being private, this limits the values to Writor, Signatary and Receiver.
        /// </summary>
        private WorkFlowNodeStylesType(string value)
        {
            _Value = value;
        }

        /// <summary>填写人</summary>
        public static readonly WorkFlowNodeStylesType Writor = new WorkFlowNodeStylesType("Writor");

        /// <summary>审批人</summary>
        public static readonly WorkFlowNodeStylesType Signatary = new WorkFlowNodeStylesType("Signatary");

        /// <summary>接收人</summary>
        public static readonly WorkFlowNodeStylesType Receiver = new WorkFlowNodeStylesType("Receiver");
    }

    /// <summary>
    /// 工作流消息的操作类别（workFlowSendMsg 的 strType）
    /// </summary>
    public sealed class WorkFlowOpType
    {
        /// <summary>
        /// The text passed as strType.
        /// </summary>
        public readonly string _Value;

        /// <summary>
        /// Being private, this limits the values to the four statics below.
        /// </summary>
        private WorkFlowOpType(string value)
        {
            _Value = value;
        }

        /// <summary>审批</summary>
        public static readonly WorkFlowOpType Sign = new WorkFlowOpType("Sign");

        /// <summary>新增/删除/终止</summary>
        public static readonly WorkFlowOpType AMD = new WorkFlowOpType("AMD");

        /// <summary>流程结束</summary>
        public static readonly WorkFlowOpType WorkFlowEnd = new WorkFlowOpType("WorkFlowEnd");

        /// <summary>填写表单</summary>
        public static readonly WorkFlowOpType WriteForm = new WorkFlowOpType("WriteForm");
    }

    /// <summary>
    /// 节点处理人分配模式（WF_Nodes.WritorMode）
    /// </summary>
    public enum WriterHandleMode
    {
        /// <summary>手动选择：由当前用户设置下一节点处理人</summary>
        ManuallySetForCurrentUser = -1,
    }

    /// <summary>
    /// 流转时的驳回处理方式（ExecuteGotoNextNode 的第二个参数）
    /// </summary>
    public enum DismissEventHandleMode
    {
        /// <summary>本节点不允许用户手动驳回</summary>
        NotAllowUserManualDissmissedInThisNode = 1,
    }
}
