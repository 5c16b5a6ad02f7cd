/*
 * Summarizes one conversation entry for a message list: the parent id and name it groups under,
 * the number of unread messages, and the id, text and time of the latest message. It extends
 * EntityBase. Every property is a plain auto-property whose Field tag uses the flag pattern false,
 * true, false, unlike most AnnexBase-derived models here.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 消息数据
    /// </summary>
    public class MessageDataInfo : EntityBase
    {
        /// <summary>
        /// 父ID  类似QQ的那种头像列表项
        /// </summary>
        [DataMember]
        [Field("ParentID", DataType.String, false, true, false)]
        public string ParentID
        {
            get;
            set;
        }

        /// <summary>
        /// 父用户名称 类似QQ，这个是群 ；群成员里显示的那种用户昵称就是对方昵称
        /// </summary>
        [DataMember]
        [Field("ParentName", DataType.String, false, true, false)]
        public string ParentName
        {
            get;
            set;

        }

        /// <summary>
        /// 未读数量
        /// </summary>
        [DataMember]
        [Field("NoReadCount", DataType.Int32, false, true, false)]
        public int NoReadCount
        {
            // An int that reads 0 when unset, so zero unread messages and no data look the same.
            get;
            set;
        }

        /// <summary>
        /// 最后的消息Id
        /// </summary>
        [DataMember]
        [Field("LastMessageID", DataType.Int32, false, true, false)]
        public int LastMessageID
        {
            get;
            set;
        }

        /// <summary>
        /// 最后的消息内容
        /// </summary>
        [DataMember]
        [Field("LastMessageContent", DataType.String, false, true, false)]
        public string LastMessageContent
        {
            get;
            set;
        }

        /// <summary>
        /// 最后的消息时间
        /// </summary>
        [DataMember]
        [Field("LastMessageCreateDate", DataType.DateTime, false, true, false)]
        public string LastMessageCreateDate
        {
            // Kept as a string under a DateTime tag, so any sorting by it compares text unless the
            // value is parsed first.
            get;
            set;
        }
    }
}
