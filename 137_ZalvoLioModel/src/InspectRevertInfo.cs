/*
 * Holds one reply to a review, which ParentID links to its review. InspectInfo.Reverts collects
 * these replies.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（InspectRevertInfo）
    /// </summary>
    [Serializable]
    public class InspectRevertInfo
    {
        public InspectRevertInfo()
        {
        }

        /// <summary>
        /// Reads no column from the row, so ID, ParentID and Description stay null whatever the row
        /// holds; they must be assigned directly.
        /// </summary>
        public InspectRevertInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

            }
        }

        /// <summary>
        /// 回复ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 所回复的批阅ID
        /// </summary>
        public int? ParentID { get; set; }

        /// <summary>
        /// 回复内容
        /// </summary>
        public string Description { get; set; }
    }
}
