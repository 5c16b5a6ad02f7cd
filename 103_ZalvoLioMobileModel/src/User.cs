/*
 * Describes a signed-in user: identity (Id with the three-true key flags, TypeId, Name,
 * SerialNumber as the account), department, admin flag, the modules the user may open, and a head
 * picture address. It is the only class among these marked both DataContract and Table, mapped to
 * CRM_Employee. IsAdmin is a bool although its Field is tagged String, and Modules stays null
 * until assigned.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ZalvoLio.Mobile.Model.Domain;

namespace ZalvoLio.Mobile.Model
{
    /// <summary>
    /// 用户
    /// </summary>
    [DataContract]
    [Table("CRM_Employee")]
    public class User : AnnexBase
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        [DataMember]
        [Field("Id", DataType.String, true, true, true)]
        public string Id { set; get; }

        /// <summary>
        /// 类型ID
        /// </summary>
        [DataMember]
        [Field("TypeId", DataType.String)]
        public string TypeId { set; get; }

        /// <summary>
        /// 名称
        /// </summary>
        [DataMember]
        [Field("Name", DataType.String)]
        public string Name { set; get; }

        /// <summary>
        /// 部门类型ID
        /// </summary>
        [DataMember]
        [Field("Department", DataType.String)]
        public string DepartmentTypeId { set; get; }

        /// <summary>
        /// 部门名称
        /// </summary>
        [DataMember]
        [Field("DepartmentName", DataType.String)]
        public string DepartmentName { set; get; }

        /// <summary>
        /// 序列号（帐号）
        /// </summary>
        [DataMember]
        [Field("SerialNumber", DataType.String)]
        public string SerialNumber { set; get; }

        /// <summary>
        /// 系统管理员
        /// </summary>
        [DataMember]
        [Field("IsAdmin", DataType.String)]
        public bool IsAdmin { set; get; }

        /// <summary>
        /// Has no summary. It is carried as a plain string, serialized through DataMember like the
        /// other members.
        /// </summary>
        [DataMember]
        [Field("Uhash", DataType.String)]
        public string Uhash { set; get; }

        /// <summary>
        /// 用户能访问的模块
        /// </summary>
        [DataMember]
        [Field("Modules", DataType.String)]
        public List<string> Modules { set; get; }

        /// <summary>
        /// 员工头像地址
        /// </summary>
        [DataMember]
        [Field("HeadPicture", DataType.String)]
        public string HeadPicture { get; set; }
    }
}
