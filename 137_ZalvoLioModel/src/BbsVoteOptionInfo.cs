using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// One option of a forum poll with its vote count; Percent is the share of the voters, set by the poll.
    /// </summary>
    [Serializable]
    public class BbsVoteOptionInfo
    {
        public string Content { get; set; }

        public int ResultCount { get; set; }

        public double Percent { get; set; }

        public BbsVoteOptionInfo()
        {
        }

        /// <summary>
        /// Reads the row's columns, named like the properties unless noted below; a missing column or DBNull
        /// leaves the property at its default, and a null row leaves every property at its default.
        /// </summary>
        public BbsVoteOptionInfo(DataRow row)
        {
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.Content = reader.ReadString("Content");
                this.ResultCount = reader.ReadInt("ResultCount") ?? default(int);
            }
        }
    }
}
