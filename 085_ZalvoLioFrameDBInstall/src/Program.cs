using System;
using System.Windows.Forms;

namespace ZalvoLio.Frame.DBInstall
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// 参数1： 数据服务器ip
        /// 参数2： 数据库名
        /// 参数3： 用户名
        /// 参数4： 程序安装物理路径
        /// 参数5： 产品类型: ZalvoLio,OILCRM  暂时没用
		/// 参数6： 密码：密码
        /// </summary>
        [STAThread]
        static void Main(string[] str)
        {
			string password="";
            // Five arguments mean no password is given, and it stays empty. Any other count stops
            // here.
            if (( str == null ) || ( str.Length!= 6 && str.Length !=5 ))
			{
				MessageBox.Show("参数错误，无法启动升级程序", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if(str.Length==6)
			{
				password=str[5];
			}
			//将执行路径里的空格转换编码后的空格
			str[3]=str[3].Replace("%20"," ");
			Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The arguments map in order to server, database, user, install path and product.
            Application.Run(new FrmDbInstall(str[0], str[1], str[2], str[3],str[4], password));
		}
    }
}
