/*
 * Holds one row of a workflow list: its serial number, subject, department, current node, creator
 * and status flags, built by setters or from a DataRow. The row constructor reads only some of the
 * properties through an ISqlDbFieldReader; the row button flags and the executor, host and
 * employee type fields are not filled by it. Nullable integers such as IsEnd, IsTimeOut and
 * CreatorDismiss are kept as read, so null is a state distinct from 0.
 */
using ZalvoLio.Common.DataReader;
using System;
using System.Data;

namespace ZalvoLio.Model
{
    public class WorkFlowMySelfInfo
    {
        /// <summary>
        /// ID, NodeID and FlowID are nullable, so a missing value stays null rather than becoming
        /// 0.
        /// </summary>
        public int? ID
        {
            get;
            set;
        }
        /// <summary>
        /// 文号,流水号
        /// </summary>
        public string SerialNumber
        {
            get;
            set;
        }
        /// <summary>
        /// 模板类型编号
        /// </summary>
        public string TypeID
        {
            get;
            set;
        }
        /// <summary>
        /// 主题/标题
        /// </summary>
        public string Subject
        {
            get;
            set;
        }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName
        {
            get;
            set;
        }
        /// <summary>
        /// 当前步骤名称
        /// </summary>
        public string NodeName
        {
            get;
            set;
        }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateDate
        {
            get;
            set;
        }
        /// <summary>
        /// 创建人名称
        /// </summary>
        public string CreatorName
        {
            get;
            set;
        }
        /// <summary>
        /// 创建人TypeID
        /// </summary>
        public string CreatorTypeID
        {
            get;
            set;
        }
        public int? NodeID
        {
            get;
            set;
        }
        /// <summary>
        ///   流程实例ID
        /// </summary>
        public int? FlowID
        {
            get;
            set;
        }
        /// <summary>
        /// 完成状态
        /// </summary>
        public int? IsEnd
        {
            get;
            set;
        }
        /// <summary>
        /// 行按钮是否显示删除键
        /// </summary>
        public int IsDelete
        {
            // IsDelete, IsEdit, IsWrite and IsSign are non-nullable ints that the row constructor
            // does not set, so they start at 0.
            get;
            set;
        }
        /// <summary>
        /// 行按钮是否显示修改键
        /// </summary>
        public int IsEdit
        {
            get;
            set;
        }
        /// <summary>
        /// 行按钮是否显示发起键
        /// </summary>
        public int IsWrite
        {
            get;
            set;
        }
        /// <summary>
        /// 行按钮是否显示签名键
        /// </summary>
        public int IsSign
        {
            get;
            set;
        }
        /// <summary>
        /// 执行人ID
        /// </summary>
        public string Exctor
        {
            // Exctor, CoInteruint and employeeTypeID are not read by the row constructor and start
            // as null.
            get;
            set;
        }
        /// <summary>
        /// 主办人
        /// </summary>
        public string CoInteruint
        {
            get;
            set;
        }
        public string employeeTypeID
        {
            get;
            set;
        }

        /// <summary>
        /// 是否超时
        /// </summary>
        public int? IsTimeOut
        {
            get;
            set;
        }

        /// <summary>
        /// 是否已经离职(1:已经离职)
        /// </summary>
        public int? CreatorDismiss
        {
            get;
            set;
        }

        public WorkFlowMySelfInfo()
        {
        }

        /// <summary>
        /// Unlike the other row constructors here, row goes to the factory without a null check, so
        /// what a null row does depends on how CreateReader handles it.
        /// </summary>
        public WorkFlowMySelfInfo(DataRow row)
        {
            ISqlDbFieldReader sqlReader = DbFieldReaderFactory.CreateReader(row);
            this.ID = sqlReader.ReadInt("ID");
            this.SerialNumber = sqlReader.ReadString("SerialNumber");
            this.Subject = sqlReader.ReadString("Subject");
            // DepartmentName comes from the DepName column.
            this.DepartmentName = sqlReader.ReadString("DepName");
            this.CreateDate = sqlReader.ReadDateTime("CreateDate");
            this.NodeName = sqlReader.ReadString("NodeName");
            this.CreatorTypeID = sqlReader.ReadString("CreatorTypeID");
            this.CreatorName = sqlReader.ReadString("CreatorName");
            this.TypeID = sqlReader.ReadString("TypeID");
            // IsEnd stays a raw number; no meaning is assigned to it here.
            this.IsEnd = sqlReader.ReadInt("IsEnd");
            this.FlowID = sqlReader.ReadInt("FlowID");
            this.NodeID = sqlReader.ReadInt("NodeID");
            this.IsTimeOut = sqlReader.ReadInt("IsTimeOut");
            // Per its comment, 1 means the creator has left; other values and null are kept as
            // read.
            this.CreatorDismiss = sqlReader.ReadInt("CreatorDismiss");
        }
    }
}
