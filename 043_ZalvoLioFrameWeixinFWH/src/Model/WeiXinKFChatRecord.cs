using System.Collections.Generic;
using Newtonsoft.Json;

namespace ZalvoLio.Frame.WeixinFWH.Model
{
    /// <summary>
    /// 多客服-聊天记录查询
    /// </summary>
    public class WeiXinKFChatRecord : WeiXinErrResult
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public int retcode { get; set; }
        /// <summary>
        /// 聊天记录条目
        /// </summary>
        public List<WeiXinKFChatRecordItem> recordlist { get; set; }
    }
   
}
