using System;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 服务信息
    /// </summary>
    public class ServiceInfoForList : AnnexBase
    {
        /// <summary>
        /// 服务类型
        /// </summary>
        [DataMember]
        [Field("TypeService", DataType.Int32, false, true)]
        public int TypeService { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [DataMember]
        [Field("TName", DataType.String, false, true)]
        public string TName { get; set; }

        /// <summary>
        /// 是否紧急（0=不紧急；1=紧急；2=特急）
        /// </summary>
        [DataMember]
        [Field("Urgent", DataType.Int32)]
        public int Urgent { get; set; }

        /// <summary>
        /// 责任人名
        /// </summary>
        [DataMember]
        [Field("UName", DataType.String)]
        public string UName { get; set; }

        /// <summary>
        /// 记录个数
        /// </summary>
        [DataMember]
        [Field("RecordCount", DataType.Int32)]
        public int RecordCount { get; set; }

        /// <summary>
        /// 执行人类型ID
        /// </summary>
        [DataMember]
        [Field("ExcutorTypeID", DataType.String)]
        public string ExcutorTypeID { get; set; }

        /// <summary>
        /// 责任人类型
        /// </summary>
        [DataMember]
        [Field("TypeID", DataType.String)]
        public string TypeID { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        [Field("CreateDate", DataType.DateTime)]
        public string CreateDate { get; set; }

        /// <summary>
        /// 创建人类型ID
        /// </summary>
        [DataMember]
        [Field("CreatorTypeID", DataType.String)]
        public string CreatorTypeID { get; set; }

        /// <summary>
        /// 客户所属部门
        /// </summary>
        [DataMember]
        [Field("Department", DataType.String)]
        public string Department { get; set; }

        /// <summary>
        /// 单据主题
        /// </summary>
        [DataMember]
        [Field("Subject", DataType.String)]
        public string Subject { get; set; }

        /// <summary>
        /// 类型ID
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String)]
        public string Style { get; set; }

        /// <summary>
        /// 执行人
        /// </summary>
        [DataMember]
        [Field("ExcutorName", DataType.String)]
        public string ExcutorName { get; set; }

        /// <summary>
        /// 服务状态
        /// </summary>
        [DataMember]
        [Field("ServiceState", DataType.String)]
        public string ServiceState { get; set; }

        /// <summary>
        /// 类型名
        /// </summary>
        [DataMember]
        [Field("StyleName", DataType.String)]
        public string StyleName { get; set; }

        /// <summary>
        /// 创建人
        /// </summary>
        [DataMember]
        [Field("CreatorName", DataType.String)]
        public string CreatorName { get; set; }

        /// <summary>
        /// 部门
        /// </summary>
        [DataMember]
        [Field("DepartmentName", DataType.String)]
        public string DepartmentName { get; set; }

        /// <summary>
        /// 客户名称
        /// </summary>
        [DataMember]
        [Field("InterunitName", DataType.String)]
        public string InterunitName { get; set; }

        /// <summary>
        /// 客户TypeID
        /// </summary>
        [DataMember]
        [Field("InterunitTypeID", DataType.String)]
        public string InterunitTypeID { get; set; }
    }
}
