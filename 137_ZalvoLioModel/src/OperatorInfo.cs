/*
 * Describes one employee as a message participant: identity, contact and department details,
 * online status, login information and unread message counts. It is built empty or from a DataRow
 * read through the shared field reader. The row constructor renames several columns, turns gender
 * into a Chinese label and derives StayTime from LoginTime.
 */
using System;
using System.Data;
using ZalvoLio.Common.DataReader;

namespace ZalvoLio.Model
{
    /// <summary>
    /// 员工类定义
    /// </summary>
    [Serializable]
    public class OperatorInfo
    {
        /// <summary>
        /// 类型编号
        /// </summary>
        public string TypeID { get; set; }
        /// <summary>
        /// 登录名
        /// </summary>
        public string LoginName { get; set; }
        /// <summary>
        /// 姓名
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 电话
        /// </summary>
        public string Telephone { get; set; }
        /// <summary>
        /// 性别
        /// </summary>
        public string Gender { get; set; }
        /// <summary>
        /// 职位
        /// </summary>
        public string Duty { get; set; }
        /// <summary>
        /// 电子邮箱
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// 部门编号
        /// </summary>
        public string DepartmentTypeID { get; set; }
        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }
        /// <summary>
        /// 岗位（职务）
        /// </summary>
        public string Post { get; set; }
        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }
        /// <summary>
        /// 工作描述
        /// </summary>
        public string WorkDescription { get; set; }
        /// <summary>
        /// 是否在线
        /// </summary>
        public bool IsOnline { get; set; }
        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime? LoginTime { get; set; }
        /// <summary>
        /// 停留时间
        /// </summary>
        public int StayTime { get; set; }
        /// <summary>
        /// 登录IP
        /// </summary>
        public string LoginIP { get; set; }

        public bool IsAdmin { get; set; }

        /// <summary>
        /// Unread counts for normal and system messages, filled by the row constructor from the
        /// NoReadCount1 and NoReadCount2 columns respectively.
        /// </summary>
        public int? NoReadNormalMsgCount { get; set; }
        public int? NoReadSystemMsgCount { get; set; }
        /// <summary>
        /// 头像图标地址
        /// </summary>
        public string HeadPicture { get; set; }

        /// <summary>
        /// 最后登录方式
        /// </summary>
        public LoginStyle? LoginStyle { get; set; }
        /// <summary>
        /// 员工排序字段
        /// </summary>
        public string EmployeeObjectStyle { get; set; }
        /// <summary>
        /// 是否是群组信息
        /// </summary>
        public bool? IsGroup { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public OperatorInfo()
        {
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="row"></param>
        public OperatorInfo(DataRow row)
        {
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            // Several properties take differently named columns: TypeID from UserTypeID,
            // DepartmentTypeID from DepartmentID, LoginIP from IP and HeadPicture from HeadIcon1.
            TypeID = reader.ReadString("UserTypeID");
            LoginName = reader.ReadString("LoginName");
            Name = reader.ReadString("Name");
            Telephone = reader.ReadString("Telephone");
            // Only the exact value Male gives 男; any other value, null included, gives 女.
            Gender = reader.ReadString("Gender") == "Male" ? "男" : "女";
            Duty = reader.ReadString("Duty");
            Email = reader.ReadString("Email");
            DepartmentTypeID = reader.ReadString("DepartmentID");
            DepartmentName = reader.ReadString("DepartmentName");
            Post = reader.ReadString("Post");
            Description = reader.ReadString("Description");
            WorkDescription = reader.ReadString("WorkDescription");
            LoginIP = reader.ReadString("IP");
            // IsOnline is true for any nonzero value, while IsAdmin below needs exactly 1.
            IsOnline = reader.ReadUInt("IsOnline") != 0;
            // LoginStyle is cast straight from the stored integer, so a null column leaves it
            // null.
            LoginStyle = (LoginStyle?)reader.ReadInt("LoginStyle");
            IsAdmin = reader.ReadUInt("IsAdmin") == 1;
            NoReadNormalMsgCount = reader.ReadInt("NoReadCount1");
            NoReadSystemMsgCount = reader.ReadInt("NoReadCount2");
            LoginTime = reader.ReadDateTime("LoginTime");
            // StayTime is the number of whole minutes since login, truncated toward zero, so a
            // login 90.5 minutes ago gives 90. It is computed once at construction and not updated
            // later, and with no login time it stays 0.
            if (LoginTime != null)
            {
                DateTime date = DateTime.Now;
                StayTime = (int)date.Subtract(LoginTime.Value).TotalMinutes;
            }
            HeadPicture = reader.ReadString("HeadIcon1");
            EmployeeObjectStyle = reader.ReadString("EmployeeObjectStyle");
        }
    }
}
