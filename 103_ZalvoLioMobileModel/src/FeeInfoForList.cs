using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 单据审批List获取到的模型
    /// </summary>
    public class FeeInfoForList : AnnexBase
    {
        /// <summary>
        /// 报销人
        /// </summary>
        [DataMember]
        [Field("AuditorList", DataType.String, false, true)]
        public List<EnumInfo> AuditorList { get; set; }

        /// <summary>
        /// 签收人
        /// </summary>
        [DataMember]
        [Field("SignedList", DataType.String, false, true)]
        public List<EnumInfo> SignedList { get; set; }

        /// <summary>
        /// 是否可以取回（0不可以取回 1 可以取回）
        /// </summary>
        [DataMember]
        [Field("AllowReturn", DataType.Boolean, false, true)]
        public bool AllowReturn { get; set; }

        /// <summary>
        /// 是否可以再次报销 （0 不行  1行）
        /// </summary>
        [DataMember]
        [Field("AllowAgainWriter", DataType.Boolean, false, true)]
        public bool AllowAgainWriter { get; set; }

        /// <summary>
        /// 是否允许报销（0不允许 1允许）
        /// </summary>
        [DataMember]
        [Field("AllowWriter", DataType.Boolean, false, true)]
        public bool AllowWriter { get; set; }

        /// <summary>
        /// 是否允许签收（0不允许 1允许）
        /// </summary>
        [DataMember]
        [Field("AllowSign", DataType.Boolean, false, true)]
        public bool AllowSign { get; set; }

        /// <summary>
        /// 是否允许审核（0不允许 1允许）
        /// </summary>
        [DataMember]
        [Field("AllowCheck", DataType.Boolean, false, true)]
        public bool AllowCheck { get; set; }

        /// <summary>
        /// 条件总数
        /// </summary>
        [DataMember]
        [Field("RecordCount", DataType.Int32, false, true)]
        public int RecordCount { get; set; }

        /// <summary>
        /// 单据状态（）
        /// </summary>
        [DataMember]
        [Field("Status", DataType.String, false, true)]
        public string Status { get; set; }

        /// <summary>
        /// 单据类型
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String, false, true)]
        public string TypeID { get; set; }

        /// <summary>
        /// 单据标题
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String, false, true)]
        public string Subject { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [DataMember]
        [Field("DepartmentName", DataType.String, false, true)]
        public string DepartmentName { get; set; }

        /// <summary>
        /// 创建者名称
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String, false, true)]
        public string CreatorName { get; set; }
        
        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime, false, true)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 流程类型ID
        /// </summary>
        [DataMember]
        [Field("WFInstanceTypeId", DataType.String, false, true)]
        public string WFInstanceTypeId { get; set; }
        
        /// <summary>
        /// 工作流状态
        /// </summary>
        [DataMember]
        [Field("WFStatus", DataType.Int32, false, true)]
        public int? WFStatus { get; set; }

        /// <summary>
        /// 风格名称
        /// </summary>
        [DataMember]
        [Field("StyleName", DataType.String, false, true)]
        public string StyleName { get; set; }
        /// <summary>
        /// 审核状态
        /// </summary>
        [DataMember]
        [Field("CheckStatus", DataType.Int32, false, true)]
        public int CheckStatus { get; set; }

        /// <summary>
        /// 审核状态名称
        /// </summary>
        [DataMember]
        [Field("CheckStatusName", DataType.String, false, true)]
        public string CheckStatusName { get; set; }

        /// <summary>
        /// 单据金额
        /// </summary>
        [DataMember]
        [Field("Amount", DataType.Decimal, false, true)]
        public decimal? Amount { get; set; }

        /// <summary>
        /// 报销类型
        /// </summary>
        [DataMember]
        [Field("Classification1Name", DataType.String, false, true)]
        public string Classification1Name { get; set; }

        /// <summary>
        /// 创建者类型
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String, false, true)]
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 修改日期
        /// </summary>
        [DataMember]
        [Field("ModifyDate", DataType.DateTime, false, true)]
        public string ModifyDate { get; set; }
    }
}
