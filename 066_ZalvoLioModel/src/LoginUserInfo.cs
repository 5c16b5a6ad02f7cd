using System;
using ZalvoLio.Common.DataReader;
using System.Data;


namespace ZalvoLio.Model
{
	/// <summary>
	/// 登录用户信息
	/// </summary>
    [Serializable]
    public class LoginUserInfo
    { 
        /// <summary>
        /// 构造函数
        /// </summary>
        public LoginUserInfo()
        {
            // Every constructor chains here, so these defaults hold unless a later assignment
            // overrides them; the row constructor may replace the staff category.
            IsOutSideWXAppLogin = false;
            // Set at creation, so a fresh user counts as just connected even before any real
            // connection exists.
            LatestConnectTime = DateTime.Now;
            isLoginOut = false;
            this.LoginStyle = LoginStyle.PCWeb;
            this.EmployeeObjectStyle = EmployeeObjectStyle.Employee;
        }

        /// <summary>
        /// 初始化登录用户
        /// </summary>
        /// <param name="row"></param>
        public LoginUserInfo(DataRow row)
            : this()
        {
            // The row must carry every column read below; the casts to bool, int and DateTime
            // assume the reader returns a value for them, so a missing or empty column can throw
            // here.
            ISqlDbFieldReader reader = DbFieldReaderFactory.CreateReader(row);
            this.LoginName = reader.ReadString("LoginName");
            this.IsAdmin = (bool)reader.ReadBool("IsAdmin");
            this.IsLockLogin = (bool)reader.ReadBool("IsLockLogin");
            this.UserID = (int)reader.ReadInt("ID");
            this.TypeID = reader.ReadString("TypeID");
            this.SerialNumber = reader.ReadString("SerialNumber");
            this.Name = reader.ReadString("Name");
            this.LoginIP = reader.ReadString("IP");
            this.DepartmentTypeId = reader.ReadString("Department");
            this.DepartmentName = reader.ReadString("DepartmentName");
            this.LastEditPassWordTime = (DateTime)reader.ReadDateTime("LastEditPassWordTime");
            this.UserRank = (int)reader.ReadInt("UserRank");
            this.OpenLock = (bool)reader.ReadBool("OpenLock");
            this.LockNum = reader.ReadString("LockNum");

            // An empty, missing or unknown staff category falls back to internal staff rather than
            // failing, so IsInSide is true for such rows.
            EmployeeObjectStyle objectstyle;
            if (Enum.TryParse(reader.ReadString("EmployeeObjectStyle"), out objectstyle))
                this.EmployeeObjectStyle = objectstyle;
            else
                this.EmployeeObjectStyle = EmployeeObjectStyle.Employee;

            this.EmployeeObjectStyleTypeID = reader.ReadString("EmployeeObjectStyleTypeID");

            // Always cleared after loading; nothing here works out whether a password change
            // notice is due from LastEditPassWordTime.
            this.IsNoticeEditPassWord = false;
        }

        /// <summary>
        /// 初始化的新实例
        /// </summary>
        /// <param name="userID">用户编号</param>
        /// <param name="typeID">用户类型编号</param>
        /// <param name="serialNumber">工号</param>
        /// <param name="loginName">登录用户名</param>
        /// <param name="isAdmin">是否管理人员</param>
        public LoginUserInfo(int userID, string typeID, string serialNumber, string loginName, bool isAdmin)
            : this()
        {
            // Fields not given here, such as Name and the department, stay null.
            this.UserID = userID;
            this.TypeID = typeID;
            this.SerialNumber = serialNumber;
            this.LoginName = loginName;
            this.IsAdmin = isAdmin;
        }

        /// <summary>
        /// 初始化的新实例
        /// </summary>
        /// <param name="typeID">用户类型编号</param>
        /// <param name="loginName">登录用户名</param>
        /// <param name="isAdmin">是否管理人员</param>
        public LoginUserInfo(string typeID, string loginName, bool isAdmin)
            : this()
        {
            this.TypeID = typeID;
            this.LoginName = loginName;
            this.IsAdmin = isAdmin;
        }

        /// <summary>
        /// 初始化的新实例
        /// </summary>
        /// <param name="userID">用户编号</param>
        /// <param name="loginName">登录名</param>
        /// <param name="isAdmin">是否管理员</param>
        public LoginUserInfo(int userID, string loginName,bool isAdmin)
            : this()
        {
            this.UserID = userID;
            this.LoginName = loginName;
            this.IsAdmin = isAdmin;
        }

        #region 属性

       

        /// <summary>
        /// 编号
        /// </summary>
        public int UserID { get; set; }

        /// <summary>
        /// 用户类型编号
        /// </summary>
        public string TypeID { get; set; }

        /// <summary>
        /// 工号
        /// </summary>
		public string SerialNumber { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 登录用户名
        /// </summary>
        public string LoginName { get; set; }

        /// <summary>
        /// 是否管理员
        /// </summary>
        public bool IsAdmin { get; set; }

        /// <summary>
        /// 部门编号
        /// </summary>
        public string DepartmentTypeId { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 当前登录IP
        /// </summary>
        public string LoginIP { get; set; }

        /// <summary>
        /// 是否锁定登录
        /// </summary>
        public bool IsLockLogin { get; set; }

        /// <summary>
        /// 前一次修改密码的时间
        /// </summary>
        public DateTime LastEditPassWordTime { get; set; }

        /// <summary>
        /// 是否提示修改密码
        /// </summary>
        public bool IsNoticeEditPassWord { get; set; }

        /// <summary>
        /// 这个用户对应那个员工是否上了财务锁
        /// </summary>
        public bool OpenLock { get; set; }

        /// <summary>
        /// 这个用户对应那个员工的财务锁标准号码
        /// </summary>
        public string LockNum { get; set; }

        /// <summary>
        /// 等级
        /// </summary>
        public int UserRank { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// 最后连接时间
        /// </summary>
        public DateTime? LatestConnectTime { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        public DateTime? LoginTime { get; set; }

        /// <summary>
        /// 用户配置
        /// </summary>
        public UserConfigInfo Config { get; set; }

        /// <summary>
        /// 最后一次用户点击系统界面操作的时间
        /// </summary>
        public DateTime?  LatestUserClickTime { get; set; }

        /// <summary>
        /// 缓存Key
        /// </summary>
        public string CacheKey { get; set; }

        /// <summary>
        /// 是否开启聊天窗体
        /// </summary>
        public bool IsOpendImWind
        {
            get;
            set;
        }

        /// <summary>
        /// 信息保存到数据库方式（是否另开线程执行）
        /// </summary>
        public bool? NextListenerMsg { get; set; }

        /// <summary>
        /// 连接编号
        /// </summary>
        public string ConnectionID { get; set; }

        /// <summary>
        /// 用户信息接收方式
        /// </summary>
        public CrmMsgReceiveMethod MsgReceiveMethod { get; set; }

        /// <summary>
        /// 是否退出
        /// </summary>
        public bool isLoginOut { get; set; }

        /// <summary>
        /// IM服务器 连接数
        /// </summary>
        public int IMClientConnected { get; set; }

        /// <summary>
        /// 登陆方式
        /// </summary>
        public LoginStyle LoginStyle { get; set; }

        /// <summary>
        /// 是否为外部微信登录
        /// </summary>
        public bool IsOutSideWXAppLogin { get; set; }

        /// <summary>
        /// 员工类型
        /// </summary>
        public EmployeeObjectStyle EmployeeObjectStyle { get; set; }

        /// <summary>
        /// 内外部员工 ID
        /// </summary>
        public string EmployeeObjectStyleTypeID { get; set; }

        /// <summary>
        /// 是否内部员工
        /// </summary>
        public bool IsInSide
        {
            // Derived from EmployeeObjectStyle on each read; changing the category changes this
            // with no separate update.
            get { return this.EmployeeObjectStyle == EmployeeObjectStyle.Employee; }
        }
        
        #endregion
    }
}
