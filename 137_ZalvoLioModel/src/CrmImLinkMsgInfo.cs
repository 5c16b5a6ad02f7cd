/*
 * Holds a link message's title, description, target Url and picture Url as plain strings, without
 * logic.
 */
using System;

namespace ZalvoLio.Model
{
    [Serializable]
    public class CrmImLinkMsgInfo
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        public string Url { get; set; }
        public string PicUrl { get; set; }
    }
}
