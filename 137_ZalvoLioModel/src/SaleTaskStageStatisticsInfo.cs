/*
 * Holds one row of sales-task statistics grouped by stage: stage name, coefficient, task count and
 * planned sum. The row is read from a DataRow through a field reader, and the class derives a
 * weighted amount from the planned sum and the coefficient.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Data;
using ZalvoLio.Common;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    [Serializable]
    public class SaleTaskStageStatisticsInfo
    {
        public SaleTaskStageStatisticsInfo()
        {
        }

        /// <summary>
        /// With a null row every stored property stays null, and VirtualTurnoverAmount then returns
        /// 0.
        /// </summary>
        public SaleTaskStageStatisticsInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ID = reader.ReadInt("ID");
                this.SaleTaskStage = reader.ReadString("Description");
                this.EvaluateRatio = reader.ReadDecimal("NewCoef");
                this.SaleTaskCount = reader.ReadInt("Num");
                this.PredictTurnoverAmount = reader.ReadDecimal("PlanSum");
            }
        }

        public int? ID { get; set; }
        public string SaleTaskStage { get; set; }
        public decimal? EvaluateRatio { get; set; }
        public int? SaleTaskCount { get; set; }
        public decimal? PredictTurnoverAmount { get; set; }

        /// <summary>
        /// Computed on each read rather than stored. A PredictTurnoverAmount of 10000 with an
        /// EvaluateRatio of 0.3 gives 3000; if either value is null, the result is 0 rather than
        /// null.
        /// </summary>
        public decimal? VirtualTurnoverAmount
        {
            get
            {
                if (PredictTurnoverAmount.HasValue)
                {
                    if (EvaluateRatio.HasValue)
                    {
                        return PredictTurnoverAmount.Value * EvaluateRatio.Value;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
            }
        }
    }
}
