/*
 * A workflow instance read from one DataRow: identity, creator, department, node, status and
 * withdrawal columns come through a field reader. Exctor, employeeTypeID, CoSysObject,
 * CoSysObjectTypeID and ModifyDate are not read from the row and stay at their defaults until
 * callers set them. A null row, or the parameterless constructor, leaves every property at its
 * default.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 实体信息（WorkFlowInstanceInfo）
    /// </summary>
    [Serializable]
    public class WorkFlowInstanceInfo
    {
        public WorkFlowInstanceInfo()
        {
        }

        public WorkFlowInstanceInfo(DataRow dr)
        {
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.CoInteruint = reader.ReadString("CoInteruint");
                // CreateDate stays as the text the reader returns and is not parsed, unlike
                // ModifyDate, which is typed as a nullable DateTime.
                this.CreateDate = reader.ReadString("CreateDate");
                this.CreatorName = reader.ReadString("CreatorName");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                this.Department = reader.ReadString("Department");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.FlowID = reader.ReadInt("FlowID");
                // IsDelete, IsEdit, IsSign and IsWrite turn a null column into 0, so these four
                // are never null. FlowID, NodeID and CreatorDismiss keep a null reading as null.
                this.IsDelete = reader.ReadInt("IsDelete") ?? 0;
                this.IsEdit = reader.ReadInt("IsEdit") ?? 0;
                // The nullable int is cast straight to the nullable enum. Null stays null, and a
                // number with no FlowStatusType member is kept as that number rather than
                // rejected.
                this.IsEnd = (FlowStatusType?)reader.ReadInt("IsEnd");
                this.IsSign = reader.ReadInt("IsSign") ?? 0;
                this.IsWrite = reader.ReadInt("IsWrite") ?? 0;
                this.NodeID = reader.ReadInt("NodeID");
                this.SerialNumber = reader.ReadString("SerialNumber");
                this.Subject = reader.ReadString("Subject");
                this.TypeID = reader.ReadString("TypeID");
                // CreatorDismiss remains nullable, so a null column stays distinct from an
                // explicit 0.
                this.CreatorDismiss = reader.ReadInt("CreatorDismiss");
            }
        }

        public string CoInteruint { get; set; }

        /// <summary>
        /// 执行人（026 的工作流列表按 "EmployeeTypeID,Name,Opinion|..." 填写）
        /// </summary>
        public string Exctor { get; set; }

        public string employeeTypeID { get; set; }

        /// <summary>
        /// 关联的业务对象类型（026 的工作流数据访问层按 CoSysObject 存取）
        /// </summary>
        public CrmBizObjectType? CoSysObject { get; set; }

        /// <summary>
        /// 关联的业务对象编号
        /// </summary>
        public string CoSysObjectTypeID { get; set; }

        /// <summary>
        /// 最后修改时间
        /// </summary>
        public DateTime? ModifyDate { get; set; }

        public string CreateDate { get; set; }

        public string CreatorName { get; set; }

        public string CreatorTypeID { get; set; }

        public string Department { get; set; }

        public string DepartmentName { get; set; }

        public int? FlowID { get; set; }

        /// <summary>
        /// 流程是否允许创建人撤回(1:允许)
        /// </summary>
        public int? CreatorDismiss { get; set; }

        public int IsDelete { get; set; }

        public int IsEdit { get; set; }

        public FlowStatusType? IsEnd { get; set; }

        public int IsSign { get; set; }

        public int IsWrite { get; set; }

        public int? NodeID { get; set; }

        public string SerialNumber { get; set; }

        public string Subject { get; set; }

        public string TypeID { get; set; }
    }
}
