/*
 * Groups four lists of topic summaries (attention, elite, new and top) into one result. Each list
 * is null until it is assigned.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（FullSearchIndexRssInfo）
    /// </summary>
    [Serializable]
    public class FullSearchIndexRssInfo
    {
        public List<BbsTopicSampleInfo> AttentionList { get; set; }

        public List<BbsTopicSampleInfo> EliteList { get; set; }

        public List<BbsTopicSampleInfo> NewList { get; set; }

        public List<BbsTopicSampleInfo> TopList { get; set; }
    }
}
