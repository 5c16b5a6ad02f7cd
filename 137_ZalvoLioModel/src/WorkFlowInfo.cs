/*
 * Describes one workflow definition and fills it from a DataRow, reading each column by name
 * through an ISqlDbFieldReader from DbFieldReaderFactory. Every value-type property is nullable,
 * so a missing database value stays null instead of turning into a default. A null row leaves
 * every property null, just as the parameterless constructor does.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;
namespace ZalvoLio.Model
{
    /// <summary>
    /// 工作流基本信息
    /// </summary>
    public class WorkFlowInfo
    {
        /// <summary>
        /// ID
        /// </summary>
        public Int32? ID
        {
            set;
            get;
        }
        /// <summary>
        /// 名称
        /// </summary>
        public String FlowName
        {
            set;
            get;
        }
        /// <summary>
        /// 对象类型
        /// </summary>
        public String typeID
        {
            // Note the lower-case name; it is filled from the TypeID column.
            set;
            get;
        }
        /// <summary>
        /// 是否草稿
        /// </summary>
        public int? IsDraft
        {
            // An integer flag rather than a bool; the row value is kept exactly as read, including
            // values other than 0 and 1.
            set;
            get;
        }
        /// <summary>
        /// 类型名称
        /// </summary>
        public String TypeName
        {
            get;
            set;
        }
        /// <summary>
        /// 值ID:如果是公司或者是部门，则是部门表的ID，如果是用户则是用户表的ID
        /// 为用户管理员时有值
        /// </summary>
        public Int32? ValueID
        {
            get;
            set;
        }
        /// <summary>
        /// 最高级工作流ID
        /// 如果TopFlowID为null则是最高级工作流
        /// FlowID就是CollaborationWorkFlowOrg表中的TopFlowID
        /// </summary>
        public int? TopFlowID
        {
            get;
            set;
        }
        /// <summary>
        /// 协作对象名称
        /// </summary>
        public String CoObjectName
        {
            get;
            set;
        }
        /// <summary>
        /// 描述
        /// </summary>
        public String Description
        {
            get;
            set;
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        public int? IsEnabled
        {
            // Like IsDraft, an int? flag copied unchanged from the row.
            set;
            get;
        }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate
        {
            set;
            get;
        }
        /// <summary>
        /// 创建人标识
        /// </summary>
        public String CreatorTypeID
        {
            set;
            get;
        }
        /// <summary>
        /// 创建人名
        /// </summary>
        public String CreatorName
        {
            set;
            get;
        }
        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? ModifyDate
        {
            set;
            get;
        }
        /// <summary>
        /// 编辑人标识
        /// </summary>
        public String EditorTypeID
        {
            set;
            get;
        }
        /// <summary>
        /// 编辑人名
        /// </summary>
        public String EditorName
        {
            set;
            get;
        }
        /// <summary>
        /// 协作对象类型
        /// </summary>
        public String CoSysObject
        {
            // Kept as a raw string; passing it to the explicit WorkFlowCoSysObject conversion
            // throws InvalidCastException unless it is exactly Employee, Department or Duty.
            get;
            set;
        }
        /// <summary>
        /// 机构共享共享使用
        /// </summary>
        public String CoSysObjectTemp
        {
            get;
            set;
        }

        /// <summary>
        /// 初始化 WorkFlowInfo 对象的一个新实例
        /// </summary>
        public WorkFlowInfo()
        {
        }

        /// <summary>
        /// 使用指定的 DataRow 来初始化 WorkFlowInfo 对象的一个新实例
        /// </summary>
        public WorkFlowInfo(DataRow row)
        {
            if (row != null)
            {
                // Each Read call looks a column up by the exact name given, so a renamed column in
                // the query must be renamed here too.
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                // The key comes from the FlowID column, in line with TopFlowID, rather than from a
                // column called ID.
                ID = reader.ReadInt("FlowID");
                TopFlowID = reader.ReadInt("TopFlowID");
                FlowName = reader.ReadString("FlowName");
                TypeName = reader.ReadString("TypeName");
                Description = reader.ReadString("Description");
                typeID = reader.ReadString("TypeID");
                // ValueID is read as a nullable int, so a row without a value for it keeps null
                // here.
                ValueID = reader.ReadInt("ValueID");
                CoObjectName = reader.ReadString("CoObjectName");
                IsDraft = reader.ReadInt("IsDraft");
                IsEnabled = reader.ReadInt("IsEnabled");
                CreatorTypeID = reader.ReadString("CreatorTypeID");
                CreatorName = reader.ReadString("CreatorName");
                CreateDate = reader.ReadDateTime("CreateDate");
                EditorTypeID = reader.ReadString("EditorTypeID");
                EditorName = reader.ReadString("EditorName");
                ModifyDate = reader.ReadDateTime("ModifyDate");
                // CoSysObject and CoSysObjectTemp come from separate columns, and neither is
                // checked here against the known collaboration kinds.
                CoSysObject = reader.ReadString("CoSysObject");
                CoSysObjectTemp = reader.ReadString("CoSysObjectTemp");
            }
        }
    }
}
