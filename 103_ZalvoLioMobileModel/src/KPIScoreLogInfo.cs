/*
 * Holds one KPI score log entry: its KPI and item, who scored it, the score, and related task,
 * date and remark values. It is built empty or from a DataRow, and the row constructor copies each
 * column into the property whose Field attribute names that column.
 */
using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model {
    public class KPIScoreLogInfo :AnnexBase {
        /// <summary>
        /// Leaves every property at its default: strings null and Score 0.
        /// </summary>
        public KPIScoreLogInfo()
        {
        }

        /// <summary>
        /// Fills the entry from a spCRM_SelectScoreLog row (the business layer's score log); the
        /// dates are kept as their string form, like the mobile mapping above.
        /// </summary>
        public KPIScoreLogInfo(System.Data.DataRow row)
        {
            // A null row is tolerated, and the object ends up exactly as the empty constructor
            // leaves it.
            if (row != null)
            {
                // The reader wraps this one row, and each Read call below fetches a column by its
                // name.
                ZalvoLio.Common.DataReader.ISqlDbFieldReader reader = ZalvoLio.Common.DataReader.DbFieldReaderFactory.CreateReader(row);
                this.Id = reader.ReadString("Id");
                this.KpiTypeId = reader.ReadString("KPITypeID");
                this.ItemTypeId = reader.ReadString("ItemTypeId");
                this.ItemName = reader.ReadString("ItemName");
                this.ScoreMan = reader.ReadString("ScoreMan");
                this.ScoreManName = reader.ReadString("ScoreManName");
                // ReadDecimal returns a nullable value; when it yields null the score becomes 0,
                // so afterwards a missing score and a real zero cannot be told apart.
                this.Score = reader.ReadDecimal("Score") ?? 0m;
                this.CreateDate = reader.ReadString("CreateDate");
                this.TaskTypeID = reader.ReadString("TaskTypeID");
                this.TargetDate = reader.ReadString("TargetDate");
                this.Remark = reader.ReadString("Remark");
            }
        }

        /// <summary>
        /// ID
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String,true, true,true)]
        public string Id { get; set; }

        /// <summary>
        /// KPI类型ID
        /// </summary>
        [DataMember]
        [Field("KPITypeID", DataType.String)]
        public string KpiTypeId { get; set; }

        /// <summary>
        /// 单据类型/来源
        /// </summary>
        [DataMember]
        [Field("ItemTypeId", DataType.String)]
        public string ItemTypeId { get; set; }
        /// <summary>
        /// 单据标题/来源名称
        /// </summary>
        [DataMember]
        [Field("ItemName", DataType.String)]
        public string ItemName { get; set; }

        /// <summary>
        /// 评分人Id
        /// </summary>
        [DataMember]
        [Field("ScoreMan", DataType.String)]
        public string ScoreMan { get; set; }

        /// <summary>
        /// 评分人名称
        /// </summary>
        [DataMember]
        [Field("ScoreManName", DataType.String)]
        public string ScoreManName { get; set; }

        /// <summary>
        /// 评分值
        /// </summary>
        [DataMember]
        [Field("Score", DataType.Decimal)]
        public decimal Score { get; set; }

        /// <summary>
        /// 评分时间
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 任务类型ID
        /// </summary>
        [DataMember]
        [Field("TaskTypeID", DataType.String)]
        public string TaskTypeID { get; set; }

        /// <summary>
        /// Target date kept as text, read from the TargetDate column by the row constructor.
        /// </summary>
        [DataMember]
        [Field("TargetDate", DataType.DateTime)]
        public string TargetDate { get; set; }


        /// <summary>
        /// Free-text remark from the Remark column; stays null when the entry is built without a
        /// row.
        /// </summary>
        [DataMember]
        [Field("Remark", DataType.String)]
        public string Remark { get; set; }




    }


}
