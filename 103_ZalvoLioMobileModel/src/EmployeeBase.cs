/*
 * Describes an employee as a flat record of string properties, each tagged with DataMember for
 * serialization and with a Field attribute that pairs it with a field name and a DataType. It
 * extends AnnexBase and is the shared base of LightEmployeeInfo and SelectEmployeeInfo, which each
 * add a Style property of a different type.
 */
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 员工数据模型基类
    /// </summary>
    public class EmployeeBase : AnnexBase
    {
        /// <summary>
        /// Id
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id
        {
            get;
            set;
        }
        /// <summary>
        /// TypeId
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String, false, false, false)]
        public string TypeId
        {
            get;
            set;
        }
        /// <summary>
        /// 姓名
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String, false, false, false)]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 所属部门
        /// </summary>
        [DataMember]
        [Field("Department", DataType.String, false, false, false)]
        public string Department
        {
            get;
            set;
        }
        /// <summary>
        /// DepartmentName is set independently of Department, and nothing here derives one from the
        /// other, so both must be filled.
        /// </summary>
        [DataMember]
        [Field("DepartmentName", DataType.String, false, false, false)]
        public string DepartmentName
        {
            get;
            set;
        }
    }
}
