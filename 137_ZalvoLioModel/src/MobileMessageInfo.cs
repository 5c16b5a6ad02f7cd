using System;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 移动端会话信息
    /// </summary>
    [Serializable]
    public class MobileMessageInfo
    {
        /// <summary>
        /// 父 主态编码
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 父 主态名称
        /// </summary>
        public string ParentName { get; set; }

        /// <summary>
        /// 未读消息数量
        /// </summary>
        public Int32 NoReadCount { get; set; }

        /// <summary>
        /// 最后一条消息的ID
        /// </summary>
        public Int32? LastMessageID { get; set; }

        /// <summary>
        /// 是否已读
        /// </summary>
        public Boolean IsRead { get; set; }

        /// <summary>
        /// 最后一条消息的内容
        /// </summary>
        public String LastMessageContent { get; set; }

        /// <summary>
        /// 最后一条消息的创建日期
        /// </summary>
        public DateTime? LastMessageCreateDate { get; set; }
        /// <summary>
        /// 排序值
        /// </summary>
        public int SortOrder { get; set; }
        /// <summary>
        /// 消息主题
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public CrmBizObjectType MessageBizType { get; set; }

        /// <summary>
        /// 业务类型对应的编码
        /// </summary>
        public string MessageBizTypeID { get; set; }
    }
}
