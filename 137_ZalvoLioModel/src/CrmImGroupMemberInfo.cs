/*
 * Builds one chat-group member from a data row, copying identity, contact, department and status
 * columns into nullable properties through a reader from DbFieldReaderFactory. The only
 * constructor takes a row, so every instance is made from data, including those CrmImGroupInfo
 * creates for each employee row. A null row yields an instance whose properties are all null.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 聊天群成员实体
    /// </summary>
    [Serializable]
    public class CrmImGroupMemberInfo
    {
        /// <summary>
        /// 聊天群成员ID
        /// </summary>
        public int? ID { get; set; }

        /// <summary>
        /// 聊天群ID
        /// </summary>
        public string Chatid { get; set; }

        /// <summary>
        /// 成员编码
        /// </summary>
        public string EmployeeTypeID { get; set; }

        /// <summary>
        /// 成员姓名
        /// </summary>
        public string EmployeeName { get; set; }

        /// <summary>
        /// 是否是群主
        /// </summary>
        public bool? IsGroupCreator { get; set; }

        /// <summary>
        /// 登录名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// 电话
        /// </summary>
        public string Telephone { get; set; }

        /// <summary>
        /// 性别
        /// </summary>
        public string Gender { get; set; }

        /// <summary>
        /// 职务
        /// </summary>
        public string Duty { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// 成员所属部门ID
        /// </summary>
        public string DepartmentTypeID { get; set; }

        /// <summary>
        /// 成员所属部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 职位
        /// </summary>
        public string Post { get; set; }

        /// <summary>
        /// 是否在线
        /// </summary>
        public bool? IsOnline { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        public string HeadPicture { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public CrmImGroupMemberInfo(DataRow row)
        {
            // All reads happen inside this check; with a null row no reader is created and nothing
            // is read.
            if (row != null)
            {
                ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
                this.ID = reader.ReadInt("ID");
                this.Chatid = reader.ReadString("Chatid");
                // Property and column names differ in two places: EmployeeTypeID comes from the
                // UserTypeID column and EmployeeName from Name, so a query feeding this type must
                // name its columns this way, not after the properties.
                this.EmployeeTypeID = reader.ReadString("UserTypeID");
                this.EmployeeName = reader.ReadString("Name");
                // The two flags land in bool? properties, so callers should handle null as well as
                // true and false.
                this.IsGroupCreator = reader.ReadBool("IsGroupCreator");
                this.LoginName = reader.ReadString("LoginName");
                this.Telephone = reader.ReadString("Telephone");
                this.Gender = reader.ReadString("Gender");
                this.Duty = reader.ReadString("Duty");
                this.Email = reader.ReadString("Email");
                this.DepartmentTypeID = reader.ReadString("DepartmentTypeID");
                this.DepartmentName = reader.ReadString("DepartmentName");
                this.Post = reader.ReadString("Post");
                this.IsOnline = reader.ReadBool("IsOnline");
                this.HeadPicture = reader.ReadString("HeadPicture");
            }
        }

    }
}
