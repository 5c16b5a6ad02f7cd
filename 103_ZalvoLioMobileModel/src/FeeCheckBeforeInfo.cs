using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 检查费用报销申请单申请时，流程是否需要检查
    /// </summary>
    public class FeeCheckBeforeInfo : ZalvoLio.Mobile.Model.Domain.EntityBase
    {
        /// <summary>
        /// 是否显示检查结果页面
        /// </summary>
        [DataMember]
        [Field("IsShow", DataType.Boolean, false, true)]
        public bool IsShow { get; set; }

        /// <summary>
        /// 要跳转的网址
        /// </summary>
        [DataMember]
        [Field("Url", DataType.String, false, true)]
        public string Url { get; set; }
        
        /// <summary>
        /// 是否需要报销人确认检查结果
        /// </summary>
        [DataMember]
        [Field("IsConfirmCheck", DataType.Boolean, false, true)]
        public bool IsConfirmCheck { get; set; }
    }
}
