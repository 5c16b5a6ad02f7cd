/*
 * Extends the fee record built by FeeInfo with the replaced fee's identifier and name, read from
 * the same row after the base constructor runs; Items is never filled here and stays null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 单个费用详细信息
    /// </summary>
    [Serializable]
    public class FeeDetail : FeeInfo
    {
        /// <summary>
        /// 费用项目集合
        /// </summary>
        public List<FeeItemInfo> Items { get; set; }

        /// <summary>
        /// 被替代的费用
        /// </summary>
        public string Replacement { get; set; }

        /// <summary>
        /// 被替代的费用
        /// </summary>
        public string ReplacementName { get; set; }

        public FeeDetail() { }

        public FeeDetail(DataRow row)
            : base(row)
        {
            // A null row skips only these two replacement columns; base(row) has already received
            // the same null.
            if (row != null)
            {
                ISqlDbFieldReader db = DbFieldReaderFactory.CreateReader(row);
                Replacement = db.ReadString("Replacement");
                ReplacementName = db.ReadString("ReplacementName");
            }
        }
    }
}
