using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 待办任务--样式分类
    /// </summary>
    public class WorkInfo : AnnexBase
    {
        /// <summary>
        /// 类型ID
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { get; set; }

        /// <summary>
        /// 对象的显示类型
        /// </summary>
        [DataMember]
        [Field("ObjectType", DataType.String, false, false)]
        public string ObjectType { get; set; }

        /// <summary>
        /// 对象显示类型名称
        /// </summary>
        [DataMember]
        [Field("ObjectTypeName", DataType.String, false, false)]
        public string ObjectTypeName { get; set; }

        /// <summary>
        /// 单据个数
        /// </summary>
        [DataMember]
        [Field("objCount", DataType.Int32, false, false)]
        public int ObjCount { get; set; }
    }
}
