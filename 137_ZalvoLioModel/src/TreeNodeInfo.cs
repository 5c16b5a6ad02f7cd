using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 树节点（部门、分类等树形字典的一个节点）
    /// </summary>
    [Serializable]
    public class TreeNodeInfo
    {
        public TreeNodeInfo()
        {
        }

        /// <summary>
        /// Builds the node from a row of the tree table; the tree type is not in the row, so the
        /// caller passes the type of the tree it read from.
        /// </summary>
        public TreeNodeInfo(DataRow dr, TreeType type)
        {
            this.Type = type;
            if (dr != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(dr);

                this.ID = reader.ReadInt("ID");
                this.TypeID = reader.ReadString("TypeID");
                this.ParentID = reader.ReadString("ParentID");
                this.Name = reader.ReadString("Name");
                this.LeaderTypeID = reader.ReadString("LeaderTypeID");
                this.IsAudit = reader.ReadBool("IsAudit");
                this.UseTemplateID = reader.ReadInt("UseTemplateID");
                this.Description = reader.ReadString("Description");
                this.IsExternal = reader.ReadBool("IsExternal");
            }
        }

        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 节点编码（上级编码加本级编码）
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 上级节点编码
        /// </summary>
        public string ParentID { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 树类型
        /// </summary>
        public TreeType Type { get; set; }

        /// <summary>
        /// 负责人（部门树）
        /// </summary>
        public string LeaderTypeID { get; set; }

        /// <summary>
        /// 是否需要审核
        /// </summary>
        public bool? IsAudit { get; set; }

        /// <summary>
        /// 使用的模板编号
        /// </summary>
        public int? UseTemplateID { get; set; }

        /// <summary>
        /// 描述（客户主分类）
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 是否外部分类
        /// </summary>
        public bool? IsExternal { get; set; }

        /// <summary>
        /// 分类的审核人范围
        /// </summary>
        public List<TreeRangeInfo> ExamineList { get; set; }

        /// <summary>
        /// 负责人姓名
        /// </summary>
        public string LeaderName { get; set; }
    }
}
