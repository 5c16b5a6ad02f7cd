using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    /// <summary>
    ///工作流程进程历史
    /// </summary>
    public class WorkFlowInstanceSteps
    {
        #region 属性

        /// <summary>
        /// 工作步骤流程历史ID
        /// </summary>
        public int? ID { get; set; }
        /// <summary>
        /// 流程实例ID
        /// </summary>
        public int? FlowID { get; set; }

        /// <summary>
        /// 关联的业务对象
        /// </summary>
        public string TypeID { get; set; }


        /// <summary>
        /// 步骤编号
        /// </summary>
        public int? NodeID { get; set; }
        /// <summary>
        /// 步骤名称
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// 审批选项
        /// </summary>
        public int? Opinion { get; set; }
        /// <summary>
        /// 步骤类型
        /// </summary>
        public WorkFlowNodeType NodeType { get; set; }
        /// <summary>
        /// 表单编号
        /// </summary>
        public int? FormID { get; set; }
        /// <summary>
        /// 超时类型
        /// </summary>
        public WorkFlowTimeoutType TimeoutType { get; set; }
        /// <summary>
        /// 超时时间
        /// </summary>
        public DateTime? outTime { get; set; }

        /// <summary>
        /// 接收者编码
        /// </summary>
        public string CoSysObject { get; set; }

        /// <summary>
        /// 是否存在审核信息显示元素
        /// </summary>
        public int? ExistsAuditInfoDisplayArea { get; set; }

        /// <summary>
        /// ExistsAuditInfoDisplayArea starts at 0, not null, so a model built without a row reports
        /// no audit info area.
        /// </summary>
        public WorkFlowInstanceSteps()
        {
            this.ExistsAuditInfoDisplayArea = 0;
        }

        public WorkFlowInstanceSteps(DataRow row)
        {
            // The 0 is set before the null check so that a null row still gives 0. A row with a
            // null column will overwrite it with null.
            this.ExistsAuditInfoDisplayArea = 0;
            if (row != null)
            {
                ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
                this.ID = sqlReader.ReadInt("ID");

                this.FlowID = sqlReader.ReadInt("FlowID");

                this.TypeID = sqlReader.ReadString("TypeID");

                this.NodeID = sqlReader.ReadInt("NodeID");

                this.NodeName = sqlReader.ReadString("NodeName");

                this.Opinion = sqlReader.ReadInt("Opinion");

                // NodeType and TimeoutType are not nullable, so a null from the reader gives the
                // enum's default value. A stored value outside the enum is kept as an
                // undefined member and is not rejected.
                this.NodeType = (WorkFlowNodeType)sqlReader.ReadInt("NodeType").GetValueOrDefault();

                this.FormID = sqlReader.ReadInt("FormID");


                this.TimeoutType = (WorkFlowTimeoutType)sqlReader.ReadInt("TimeoutType").GetValueOrDefault();


                // The property is named outTime, but the column it reads is OutTime.
                this.outTime = sqlReader.ReadDateTime("OutTime");

                this.CoSysObject = sqlReader.ReadString("CoSysObject");

                this.ExistsAuditInfoDisplayArea = sqlReader.ReadInt("ExistsAuditInfoDisplayArea");
            }
        }

        #endregion
    }
}
