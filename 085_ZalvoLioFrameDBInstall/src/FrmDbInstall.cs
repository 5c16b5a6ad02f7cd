/*
 * Restores a SQL Server database from a backup shipped with the application and writes the
 * settings file the web application reads. The result is reported only through the process exit
 * code. On 64-bit Windows the constructor first copies the listed DLLs. It then logs its
 * arguments, checks that the backup exists and prepares the DataBase folder. The form's load
 * handler connects, restores the database and writes WebRoot\Setup.config. ErrExist ends the
 * process: code 0 for success, or code 100 after writing the error message to createDB.result.txt.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using ZalvoLio.Frame.SqlHandle;
using System.Configuration;
using ZalvoLio.Frame;
using System.IO;
using System.Security.AccessControl;
using ZalvoLio.Frame.Config;


namespace ZalvoLio.Frame.DBInstall
{
	/// <summary>
	/// 数据库安装
	/// 还原这个数据库
	/// 修改对应数据配置文件
	/// </summary>
	public partial class FrmDbInstall : Form
	{
		/// <summary>
		/// 数据服务器
		/// </summary>
		string m_Server = "";

		/// <summary>
		/// 数据库名
		/// </summary>
		string m_DBName = "";

		/// <summary>
		/// 用户名
		/// </summary>
		string m_User = "";

		/// <summary>
		/// 口令
		/// </summary>
		string m_Password = "";

		/// <summary>
		/// 程序安装物理路径
		/// </summary>
		string m_appPhysicalPath = "";

		/// <summary>
		/// 数据备份完整路径
		/// </summary>
		string bakFileName = "";

		/// <summary>
		/// 数据库存储路径
		/// </summary>
		string m_DbPath = "";

		/// <summary>
		/// 产品类型
		/// </summary>
		string m_Product="";

		/// <summary>
		/// 构造函数
		/// </summary>
		public FrmDbInstall(string server, string dbName, string user, string appPhysicalPath,string Product,string password)
		{
			// Any exception while copying the DLLs is swallowed, so a failed copy never stops the
			// install.
			try
			{
				//加入运行系统判断，如果win系统是32位，则都复制32位的api和加密狗dll文件到win/system32下
				//如果win系统是64位，对应用64位的dll即可
				//原理是：win/SysWOW64存放的是32位的dll和文件，win/System32存放的是64位的dll文件
				if (System.Environment.Is64BitOperatingSystem)
				{
					//如果是64位的系统，则赋值给syswow64的文件到system32
					string[] sourcefile={"apidsp_windows.dll","apidsp_windows_x64.dll","hasp_windows_103715.dll","hasp_windows_x64_103715.dll"};
					string windowspath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
					string sourcepath="";
					foreach(string item in sourcefile)
					{
						// For each listed name, the source is the copy under SysWOW64, and it is
						// copied only if it is present there.
						sourcepath=string.Format(@"{0}\SysWOW64\{1}",windowspath,item);
						if(File.Exists(sourcepath))
						{
							// Passing true overwrites a file of the same name already in System32.
							File.Copy(sourcepath,string.Format(@"{0}\System32\{1}",windowspath,item),true);
						}
					}
				}
			}
			catch(Exception)
			{
			}
			m_Server = server;
			m_DBName = dbName;
			m_User = user;
			m_Password = password;
			m_appPhysicalPath = appPhysicalPath;
			m_Product=Product;
			//数据库路径为WebRoot路径下的DataBase目录
			m_DbPath = Path.Combine(appPhysicalPath, "DataBase"); //数据文件存储的目录
			bakFileName = Path.Combine(appPhysicalPath, @"DataBase\zalvolio.bak"); //程序检测这个bak文件是否存在
			// The password is masked here, so the log file never holds it in plain text.
			string log="server:" + server +"|dbName:"+ dbName + "|user:"+ user+"|password:******"+"|appPhysicalPath:"+ appPhysicalPath+"|Product:"+ Product;
			// WriteAllText replaces the whole file, so Installlog.txt only describes the most
			// recent run.
			File.WriteAllText(Path.Combine(Application.StartupPath,"Installlog.txt"),log, Encoding.Default);
			//如果备份文件不存在，就报错
			if (!File.Exists(bakFileName))
			{
				// ErrExist exits the process with code 100, so the folder setup below and
				// InitializeComponent never run when the backup is missing.
				ErrExist(100, "指定的数据库文件存放路径不存在");
			}
			//检查数据存放目录是否存在，不存在则创建
			if (!Directory.Exists(m_DbPath))//如果不存在则创建文件夹
			{
				Directory.CreateDirectory(m_DbPath);
			}

			DirectoryInfo dInfo = new DirectoryInfo(m_DbPath);

			//如果是只读
			if ((dInfo.Attributes & FileAttributes.ReadOnly) != 0)
			{
				//去掉只读
				dInfo.Attributes &= ~FileAttributes.ReadOnly;
			}

			//添加当前安装用户对该目录的完全控制权限
			try
			{
				// The ACL is read, changed and written back; AddAccessRule only edits the
				// in-memory copy until SetAccessControl applies it.
				DirectorySecurity dirSecurity = dInfo.GetAccessControl();
				//只授予运行安装的帐户，与安装程序对同一DataBase目录的做法相同
				FileSystemAccessRule accessUser = new FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow);
				dirSecurity.AddAccessRule(accessUser);

				dInfo.SetAccessControl(dirSecurity); //向某个目录应用安全策略
			}
			catch (PlatformNotSupportedException)
			{
				// Windows access control lists do not exist on this platform (Mono on Linux): the
				// folder keeps the permissions it has.
			}
			InitializeComponent();
		}

		/// <summary>
		/// 窗口加载后，还原数据库
		/// </summary>
		private void FrmRestore_Load(object sender, EventArgs e)
		{
			SMOHelper restoreHelper = new SMOHelper(m_Server, m_User, m_Password, false);
			try
			{
				restoreHelper.Connect();
				// ErrExist exits the process here, so RestoreDB is never reached and an existing
				// database of this name is left untouched.
				if (restoreHelper.CheckDatabaseExists(m_DBName))
				{
					//数据库已经存在，不进行数据库安装
					ErrExist(100, "指定的数据库名称已经存在，请重新输入!");
				}
				// The database files from the backup are placed in the DataBase folder prepared by
				// the constructor.
				restoreHelper.RestoreDB(m_DBName, bakFileName, m_DbPath);

				//生成connStr文件
				Setting setting = new Setting();
				setting.DBConfigInfo = new DbConfig();
				setting.DBConfigInfo.CurrDbType = ZalvoLio.Frame.Const.SupportDBType.MSSql;
				String connStr = DbConfig.GetConnStr(m_Server, m_DBName, m_User, m_Password);
				string dbNullConnStr = DbConfig.GetDbNullConnStr(m_Server, m_User, m_Password);
				// When the builder returns an empty string, the encrypted property is simply left
				// unset.
				if (connStr != String.Empty) { setting.DBConfigInfo.ConStr = DbConfig.Encrypt(connStr); }
				if (dbNullConnStr != String.Empty) { setting.DBConfigInfo.DbNullConStr = DbConfig.Encrypt(dbNullConnStr); }
				setting.ServiceConfigFile = "~/CRMServiceConfig.config";

				string settingFileName = Path.Combine(m_appPhysicalPath, "WebRoot\\Setup.config");
				// Any old file is deleted and an empty one created before SaveSettings writes the
				// serialized Setting into it.
				if (File.Exists(settingFileName)) { File.Delete(settingFileName); }
				File.WriteAllText(settingFileName, "");
				Frame.Common.XmlSerializerHelper<Setting>.SaveSettings(setting, settingFileName);

				//成功不报错
				ErrExist(0);
			}
			catch (Exception ex)
			{
				// The inner exception's message is preferred, since it is usually the one that
				// carries the server's own error text.
				ErrExist(100, "安装数据库发生错误:" + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
			}
		}

		/// <summary>
		/// 出现异常之后的处理
		/// </summary>
		/// <param name="code"></param>
		/// <param name="errString"></param>
		private void ErrExist(int code, string errString = "")
		{
			// Only code 100 writes the result file; on success any file left by an earlier run
			// stays in place.
			if (100 == code)
			{
				File.WriteAllText(Path.Combine(Application.StartupPath, "createDB.result.txt"), errString, Encoding.Default);
			}
			Environment.Exit(code);
			this.Close();
		}

	}
}
