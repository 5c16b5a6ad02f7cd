using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 轻轻的单位信息
    /// </summary>
    public class LightInterunitInfo : InterunitBase
    {
        /// <summary>
        /// 主管部门
        /// </summary>
        [DataMember]
        [Field("Department", DataType.String)]
        public string Department { get; set; }
        /// <summary>
        /// 主管部门名字主管部门
        /// </summary>
        [DataMember]
        [Field("DepartmentName", DataType.String)]
        public string DepartmentName { get; set; }

        /// <summary>
        /// 单位类型
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String)]
        public string Style { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [DataMember]
        [Field("StyleName", DataType.String)]
        public string StyleName { get; set; }

        /// <summary>
        /// 编码
        /// </summary>
        [DataMember]
        [Field("SerialNumber", DataType.String)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// 邮子邮箱地址
        /// </summary>
        [DataMember]
        [Field("Email", DataType.String)]
        public string Email { get; set; }

        /// <summary>
        /// 记录总数
        /// </summary>
        [DataMember]
        [Field("RecordCount", DataType.Int32)]
        public int RecordCount { get; set; }
    }
}
