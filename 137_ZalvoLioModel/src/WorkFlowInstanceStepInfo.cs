/*
 * Holds one step record of a workflow instance: who handled which node, with what opinion, remark
 * and style, built by setters or from a DataRow. The row constructor copies each column through an
 * ISqlDbFieldReader into a nullable property or string without conversion. A value the reader
 * returns as null therefore stays null, and no defaults are filled in.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    /// <summary>
    ///工作流程进程明细
    /// </summary>
    public class WorkFlowInstanceStepInfo
    {
        /// <summary>
        /// Nullable, so an object built without a row, or from a row with no ID value, has a null
        /// ID rather than 0.
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 关联的业务对象
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 流程实例ID
        /// </summary>
        public int? FlowID { get; set; }
        /// <summary>
        /// 步骤实例编号,与流程模板中的步骤编号对应
        /// </summary>
        public int? NodeID { get; set; }
        /// <summary>
        /// 步骤名称
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// 审批、签署人员类型编号
        /// </summary>
        public string EmployeeTypeID { get; set; }
        /// <summary>
        /// 审批、签署人员名称
        /// </summary>
        public string EmployeeName { get; set; }
        /// <summary>
        /// 审批选项
        /// </summary>
        public int? Opinion { get; set; }
        /// <summary>
        /// 审批意见、备注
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
        /// 对审批历史来源于哪里做的标识(操作历史当中为 0 ，审批历史来源也是 0 )，默认为活动的方式来进行操作
        /// </summary>
        public int? Action { get; set; }

        /// <summary>
        ///审批人走逻辑的类型
        /// </summary>
        public int? AuditMode { get; set; }


        /// <summary>
        /// 这里保存在进行工作交接之前的员工类型ID
        /// </summary>
        public string OldEmployeeTypeID { get; set; }


        /// <summary>
        /// 审批人编码
        /// </summary>
        public string CoSysObject { get; set; }

        /// <summary>
        /// 关联的流程实例步骤ID
        /// </summary>
        public int? StepsId { get; set; }

        public WorkFlowInstanceStepInfo()
        {

        }

        public WorkFlowInstanceStepInfo(DataRow row)
        {
            // A null row leaves every property null.
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.ID = sqlReader.ReadInt("ID");
                this.TypeID = sqlReader.ReadString("TypeID");
                this.FlowID = sqlReader.ReadInt("FlowID");
                this.NodeID = sqlReader.ReadInt("NodeID");
                this.NodeName = sqlReader.ReadString("NodeName");
                this.EmployeeTypeID = sqlReader.ReadString("EmployeeTypeID");
                this.EmployeeName = sqlReader.ReadString("EmployeeName");
                // Opinion, Action and AuditMode are kept as raw numbers; no mapping to named
                // values happens here.
                this.Opinion = sqlReader.ReadInt("Opinion");
                this.Remark = sqlReader.ReadString("Remark");
                // Style is kept as text and not parsed into an enum.
                this.Style = sqlReader.ReadString("Style");
                this.ModifyDate = sqlReader.ReadDateTime("ModifyDate");
                this.Action = sqlReader.ReadInt("Action");
                this.AuditMode = sqlReader.ReadInt("AuditMode");
                // OldEmployeeTypeID is read alongside EmployeeTypeID and left as given, with no
                // check that the two differ.
                this.OldEmployeeTypeID = sqlReader.ReadString("OldEmployeeTypeID");
                this.CoSysObject = sqlReader.ReadString("CoSysObject");
                // StepsId links to the instance step and is left null when the reader returns no
                // value.
                this.StepsId = sqlReader.ReadInt("StepsId");
            }
        }
    }
}
