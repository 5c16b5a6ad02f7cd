/*
 * Adds an int Style to EmployeeBase for the person picker, whereas LightEmployeeInfo declares
 * Style as a string.
 */
using System.Runtime.Serialization;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 选人控件需要的模型
    /// </summary>
    public class SelectEmployeeInfo : EmployeeBase
    {
        /// <summary>
        /// 样式
        /// </summary>
        [DataMember]
        [Field("Style", DataType.Int32, false, false, false)]
        public int Style
        {
            get;
            set;
        }
    }
}
