using System;

namespace ZalvoLio.Web.Models
{
    /// <summary>
    /// A null ViewControl or AccessPerVoteNum means the value was not given, which is separate from
    /// 0. A ViewControl of 1 means only voters can view the results, and 0 means everyone can.
    /// </summary>
    [Serializable]
    public class VotoModel
    {
        /// <summary>
        /// 论坛投票内容
        /// </summary>
        public string VotoContent { get; set; }
        /// <summary>
        /// 查看控制(1为只允许投票人查看,0为允许所有人查看)
        /// </summary>
        public int? ViewControl { get; set; }
        /// <summary>
        /// 允许投票数
        /// </summary>
        public int? AccessPerVoteNum { get; set; }
        /// <summary>
        /// 这个投票是开放给哪些人投票（投票用户组类型编号）
        /// </summary>
        public string VotoEmployeeTypeID { get; set; }
        
    }
}
