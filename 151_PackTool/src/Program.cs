/*
 * Checks that the command line holds five or six arguments, then starts the WinForms message loop
 * with an UpdateProcess built from them; the optional sixth argument is the package type.
 */
using System;
using System.Windows.Forms;

namespace PackTool
{
	static class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] str)
		{
            string forPackagetype = "";
            if (str == null || (str.Length != 6 && str.Length != 5))
            {
                MessageBox.Show("参数错误，无法启动升级程序", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (str.Length == 6)
            {
                forPackagetype = str[5];
            }

            // Only "%20" is decoded, and only in the fourth argument, so "My%20Dir" becomes "My
            // Dir" and any other escape stays as it is.
            str[3] = str[3].Replace("%20", " ");

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new UpdateProcess(str[0], str[1], str[2], str[3], str[4], forPackagetype));
		}
	}
}
