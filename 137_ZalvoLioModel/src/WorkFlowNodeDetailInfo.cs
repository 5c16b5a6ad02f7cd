/*
 * Holds one signing record for a workflow step: node, opinion code and text, remark, style, editor
 * and collaboration type. It is built by setters or from a DataRow whose columns are copied
 * through an ISqlDbFieldReader.
 */
using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作步骤签署处理类
    /// </summary>
    public class WorkFlowNodeDetailInfo
    {
        /// <summary>
        /// 工作步骤流程模板ID
        /// </summary>
        public int? NodeID { get; set; }
        /// <summary>
        /// 意见
        /// </summary>
        public int? Opinion { get; set; }
        /// <summary>
        /// 意见描述
        /// </summary>
        public string DisOpinion { get; set; }
        /// <summary>
        /// 签署意见
        /// </summary>
        public string Remark { get; set; }
        /// <summary>
        /// 风格：办结，同意，审批，退回，不同意
        /// </summary>
        public string Style { get; set; }
        /// <summary>
        /// 修改日期
        /// </summary>
        public DateTime? ModifyDate { get; set; }
        /// <summary>
        /// 修改人名称
        /// </summary>
        public string EmployeeName { get; set; }
        /// <summary>
        /// 步骤协同类型ID
        /// </summary>
        public int? AuditOrWritor { get; set; }
        /// <summary>
        /// 协同模式
        /// </summary>
        public int? WritorMode { get; set; }

        public WorkFlowNodeDetailInfo()
        {
        }

        public WorkFlowNodeDetailInfo(DataRow row)
        {
            // A null row leaves every property null.
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.NodeID = sqlReader.ReadInt("NodeID");
                // Opinion keeps the numeric code, while DisOpinion below holds its text; the two
                // are read from separate columns and not checked against each other.
                this.Opinion = sqlReader.ReadInt("Opinion");
                this.Remark = sqlReader.ReadString("Remark");
                this.Style = sqlReader.ReadString("Style");
                this.ModifyDate = sqlReader.ReadDateTime("ModifyDate");
                this.EmployeeName = sqlReader.ReadString("EmployeeName");
                // Read from the column named disOpinion, with a lowercase first letter.
                this.DisOpinion = sqlReader.ReadString("disOpinion");
                // AuditOrWritor and WritorMode stay as raw nullable numbers; no mapping happens
                // here.
                this.AuditOrWritor = sqlReader.ReadInt("AuditOrWritor");
                this.WritorMode = sqlReader.ReadInt("WritorMode");
            }
        }

    }
}
