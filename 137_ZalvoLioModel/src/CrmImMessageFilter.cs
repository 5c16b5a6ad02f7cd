using ZalvoLio.Common;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 短消息过滤器
    /// </summary>
    public class CrmImMessageFilter
    {
        /// <summary>
        /// 关键字（搜所字符）
        /// </summary>
        public string Keywords { get; set; }

        /// <summary>
        /// 操作者编号,暂未使用
        /// </summary>
        public string SelfTypeID { get; set; }
        /// <summary>
        /// 记录类型编码
        /// </summary>
        public string OtherTypeID { get; set; }


        /// <summary>
        /// 短息类型（系统消息、普通消息）
        /// </summary>
        public MessageType? MessageType { get; set; }

        /// <summary>
        /// 短息类型（发送消息、接受消息、草稿消息）
        /// </summary>
        public MessageDirectionType? MessageDirectionType { get; set; }

        /// <summary>
        /// 消息来源类型字符串表示
        /// </summary>
        public string MessageSourceString { get; set; }

        /// <summary>
        /// 消息来源类型
        /// </summary>
        public MessageSourceType? MessageSourceType { get; set; }

        /// <summary>
        /// 消息来源编号
        /// </summary>
        public string SourceTypeID { get; set; }

        /// <summary>
        /// 是否只查询未读消息
        /// </summary>
        public bool IsOnlyIncludeNotReadMessage { get; set; }

        /// <summary>
        /// 是否包含延时接收时间的消息
        /// </summary>
        public bool DelayReceiveEnable { get; set; }
        /// <summary>
        /// 每页显示的数量
        /// </summary>
        public int? PageSize { get; set; }
        /// <summary>
        /// 当前页码
        /// </summary>
        public int? PageIndex { get; set; }
        /// <summary>
        /// 总页数
        /// </summary>
        public int? TotalCount { get; set; }
        /// <summary>
        /// 排序类型
        /// </summary>
        public SortOrderType SortOrder { get; set; }

        /// <summary>
        /// 短信服务类型的搜索条件
        /// </summary>
        public int? IsServiceSend { get; set; }

        public bool? IsGroup { get; set; }

        /// <summary>
        /// 结构函数
        /// </summary>
        public CrmImMessageFilter()
        {
            DelayReceiveEnable = true;
            IsOnlyIncludeNotReadMessage = false;
            SortOrder = SortOrderType.Desc;
            TotalCount = 0;
            PageSize = 30;
            PageIndex = 1;
            // Null leaves the short-message service condition unset instead of filtering on it.
            IsServiceSend = null;//默认是要查询短信服务的消息
            // False selects ordinary messages; set true to query group chat messages.
            IsGroup = false;//默认读取正常的消息，如果设置为true则读取群聊消息 
        }




    }
}
