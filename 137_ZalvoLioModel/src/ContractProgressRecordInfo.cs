/*
 * Describes one progress entry in a contract flow. It is either created empty or filled from a
 * data row by name through a field reader. Only the scalar columns come from the row; the
 * attachment and carbon-copy lists stay null until a caller assigns them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 合同流程实体
    /// </summary>
    [Serializable]
    public class ContractProgressRecordInfo
    {
        /// <summary>
        /// 编号
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 合同类型ID
        /// </summary>
        public string ContractTypeID { get; set; }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// 创建者类型ID
        /// </summary>
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 进展描述长度
        /// </summary>
        public int? Contentlen { get; set; }

        /// <summary>
        /// 进展描述
        /// </summary>
        public string Content { get; set; }
        /// <summary>
        /// 进展的状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 进展创建者姓名
        /// </summary>
        public string CreatorName { get; set; }

        /// <summary>
        /// 附件列表
        /// </summary>
        public List<AnnexInfo> AnnexList { get; set; }

        /// <summary>
        /// 抄送人列表
        /// </summary>
        public List<FlowCoEmployeeInfo> ccList { get; set; }

        /// <summary>
        /// Leaves every property null, including both lists.
        /// </summary>
        public ContractProgressRecordInfo() { }

        /// <summary>
        /// Reads eight columns whose names match the properties; the creator name here comes from a
        /// column named CreatorName.
        /// </summary>
        public ContractProgressRecordInfo(DataRow row)
        {
            // A null row yields an instance with every property null.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);

                this.ID = reader.ReadInt("ID");
                this.ContractTypeID = reader.ReadString("ContractTypeID");
                this.CreateDate = reader.ReadDateTime("CreateDate");
                this.CreatorTypeID = reader.ReadString("CreatorTypeID");
                // The length is taken from its own column, not measured from Content.
                this.Contentlen = reader.ReadInt("Contentlen");
                this.Content = reader.ReadString("Content");
                this.Status = reader.ReadString("Status");
                this.CreatorName = reader.ReadString("CreatorName");
            }
        }
    }
}
