using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 轻量级 的 员工模型
    /// </summary>
    public class LightEmployeeInfo : EmployeeBase
    {
        /// <summary>
        /// 当前角色类型。 CO (客户) EE（员工，商户成员）
        /// </summary>
        [DataMember]
        [Field("Style", DataType.String, false, false, false)]
        public string Style
        {
            // Declared as a string here, while SelectEmployeeInfo declares a Style of type Int32
            // under the same column name, so the two subclasses cannot share a Style value.
            get;
            set;
        }
    }
}
