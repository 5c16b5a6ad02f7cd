using System;
using System.Windows.Forms;

namespace PackTool
{
    /// <summary>
    /// 升级进程窗口。Program.Main 以命令行参数打开它：数据服务器、数据库名、用户名、程序安装物理路径、
    /// 产品类型和（可选的）升级包类型。窗口显示后逐项检查升级需要的环境（MSXML 6.0、SQL Server 2008
    /// 管理对象和 Native Client、数据库连接），每项结果列在窗口里。
    /// </summary>
    public partial class UpdateProcess : Form
    {
        private readonly UpdateDB m_UpdateDB;
        private readonly string m_AppPhysicalPath;
        private readonly string m_Product;
        private readonly string m_ForPackagetype;

        public UpdateProcess(string server, string dbName, string user, string appPhysicalPath, string product, string forPackagetype)
        {
            // The command line carries no password: the connection is tried with an empty one.
            m_UpdateDB = new UpdateDB(server, user, string.Empty, dbName);
            m_AppPhysicalPath = appPhysicalPath;
            m_Product = product;
            m_ForPackagetype = forPackagetype;
            InitializeComponent();
        }

        public string AppPhysicalPath
        {
            get { return m_AppPhysicalPath; }
        }

        public string Product
        {
            get { return m_Product; }
        }

        public string ForPackagetype
        {
            get { return m_ForPackagetype; }
        }

        private void UpdateProcess_Load(object sender, EventArgs e)
        {
            lbInfos.Items.Add("数据服务器：" + m_UpdateDB.Server);
            lbInfos.Items.Add("数据库：" + m_UpdateDB.DBName);
            lbInfos.Items.Add("用户名：" + m_UpdateDB.User);
            lbInfos.Items.Add("安装路径：" + m_AppPhysicalPath);
            lbInfos.Items.Add("产品类型：" + m_Product);
            lbInfos.Items.Add("升级包类型：" + m_ForPackagetype);
        }

        /// <summary>
        /// The checks run once the window is on screen: a connection test to a server that does
        /// not answer takes as long as the connect timeout.
        /// </summary>
        private void UpdateProcess_Shown(object sender, EventArgs e)
        {
            lbInfos.Items.Add("------------检查升级环境----------------");
            lbInfos.Items.Add("MSXML 6.0：" + (Utility.CheckMSXML60Installed() ? "已安装" : "未安装"));
            lbInfos.Items.Add("SQL Server 2008 管理对象：" + (Utility.Check2008SMOInstalled() ? "已安装" : "未安装"));
            lbInfos.Items.Add("SQL Server 2008 Native Client：" + (Utility.CheckSQL2008NClientInstalled() ? "已安装" : "未安装"));
            lbInfos.Refresh();
            string connStr = Utility.GetConnStrForNet(m_UpdateDB.Server, m_UpdateDB.DBName, m_UpdateDB.User, m_UpdateDB.Password);
            lbInfos.Items.Add("连接数据库：" + (Utility.TestDBConnect(connStr) ? "成功" : "失败"));
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
