/*
 * Holds one sales target row: creator, the StartDate to EndDate span, the Ji, Nian, Yue and Zhou
 * numbers, low, normal and high targets, and a check state. The DataRow constructor reads each
 * column through a reader made by DbFieldReaderFactory.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（SalesTargetInfo）
    /// </summary>
    [Serializable]
    public class SalesTargetInfo
    {
        public SalesTargetInfo()
        {
        }

        public SalesTargetInfo(DataRow dr)
        {
            // A null row skips every read, giving the same empty object as the parameterless
            // constructor.
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                // A null date read becomes DateTime.MinValue, so a missing StartDate or EndDate
                // must be tested against MinValue, not null.
                this.EndDate = reader.ReadDateTime("EndDate") ?? DateTime.MinValue;
                this.Flag = reader.ReadInt("Flag");
                this.HighTarget = reader.ReadDecimal("HighTarget");
                this.Ji = reader.ReadInt("Ji");
                this.Lowtarget = reader.ReadDecimal("Lowtarget");
                this.Nian = reader.ReadInt("Nian");
                this.StartDate = reader.ReadDateTime("StartDate") ?? DateTime.MinValue;
                this.Subject = reader.ReadString("Subject");
                this.Target = reader.ReadDecimal("Target");
                this.WeekName = reader.ReadString("WeekName");
                this.Yue = reader.ReadInt("Yue");
                // Zhou is non-nullable, so a null read becomes 0, while Ji, Nian and Yue keep
                // null.
                this.Zhou = reader.ReadInt("Zhou") ?? 0;
                this.id = reader.ReadInt("id");
                this.TypeID = reader.ReadString("TypeID");
                // A null column is turned into an empty string before mapping, and when
                // FromDBString2 yields null the state falls back to CheckStateType.CheckBefore, so
                // CheckState always holds a mapped value.
                this.CheckState = CheckStateTypeDBMap.FromDBString2(reader.ReadString("CheckState") ?? string.Empty) ?? CheckStateType.CheckBefore;
            }
        }

        public string CreatorTypeID { get; set; }

        public DateTime EndDate { get; set; }

        public int? Flag { get; set; }

        public decimal? HighTarget { get; set; }

        public int? Ji { get; set; }

        public decimal? Lowtarget { get; set; }

        public int? Nian { get; set; }

        public DateTime StartDate { get; set; }

        public string Subject { get; set; }

        public decimal? Target { get; set; }

        public string WeekName { get; set; }

        public int? Yue { get; set; }

        public int Zhou { get; set; }

        public int? id { get; set; }

        // 以下供 096 的销售目标保存（SalesTaskManagerDAL）使用
        public DateTime? CreateDate { get; set; }

        public string UseTypeID { get; set; }

        public string TypeID { get; set; }

        public CheckStateType CheckState { get; set; }
    }
}
