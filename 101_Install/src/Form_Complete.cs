/*
 * Finishes the installer. On load it shows the database backup file name and path held in
 * InstallInfo. The finish button writes two desktop shortcuts through CreateDesktopShortcut, asks
 * the shell to refresh, opens the installed readme.html if chosen, and ends the process.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using IWshRuntimeLibrary;

namespace Install {
	public partial class Form_Complete: BaseForm {
		public Form_Complete()
		{
			this.MyCloseReason = FormCloseReason.InstallComplete;
			InitializeComponent();
		}

		/// <summary>
		/// 创建快捷方式
		/// </summary>
		/// <param name="path">快捷方式存放目录</param>
		/// <param name="name">快捷方式名称</param>
		/// <param name="linkTarget">快捷方式目标路径或URL</param>
		private void CreateDesktopShortcut( string path, string name, string linkTarget )
		{
			bool isUrl = linkTarget.StartsWith( "http://" );

			string f = Path.Combine( path, string.Format( "{0}.{1}", name, isUrl ? "url" : "lnk" ) );
			if( !Directory.Exists( path ) )
				Directory.CreateDirectory( path );
			// An existing shortcut with the same name is deleted first, so each run rewrites it.
			if( System.IO.File.Exists( f ) )
				System.IO.File.Delete( f );

			if( !isUrl ) {
				WshShell shell = new WshShell();
				var shortcut = ( IWshShortcut )shell.CreateShortcut( f );
				shortcut.TargetPath = linkTarget;
				shortcut.Description = name;
				// The working directory is the folder holding the target, for example the
				// UtilityTools folder for the tray tool.
				shortcut.WorkingDirectory = Path.GetDirectoryName( linkTarget );
				shortcut.WindowStyle = 1;
				shortcut.Save();
			} else {
				// A .url file is plain text: an [InternetShortcut] section whose URL key holds the
				// link.
				System.IO.File.WriteAllText( f, string.Format( "[InternetShortcut]\r\nURL={0}", linkTarget ) );
			}
		}
        [System.Runtime.InteropServices.DllImport("shell32.dll")]
		public static extern void SHChangeNotify( uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2 );

		private void btn_complete_Click( object sender, EventArgs e )
		{
			string AppName = AutoUpLogic.InstallInfo.App.Name;
			string exeFile = Path.Combine( AutoUpLogic.InstallInfo.Target.InstallPath, "UtilityTools", "AceCRMTray.exe" );

			// 桌面快捷方式
			string desktopDir = Environment.GetFolderPath( Environment.SpecialFolder.Desktop );

			CreateDesktopShortcut( desktopDir, string.Format( "{0}系统工具", AppName ), exeFile );
			CreateDesktopShortcut( desktopDir, string.Format( "启动{0}", AppName ), AutoUpLogic.InstallInfo.Target.WebUrl );
			// 通知系统重新刷新
			Form_Complete.SHChangeNotify( 0x08000000, 0, IntPtr.Zero, IntPtr.Zero );

			if( this.checkBox3.Checked ) {
				Process.Start( Path.Combine( AutoUpLogic.InstallInfo.Target.InstallPath, "readme.html" ) );
			}

			// Exit ends the whole process at once rather than only closing this form.
			Environment.Exit( 0 );
		}

		private void Form_Complete_Load( object sender, EventArgs e )
		{
			lblName.ForeColor = System.Drawing.Color.Red;
			lblPath.ForeColor = System.Drawing.Color.Red;
			lblName.Text = AutoUpLogic.InstallInfo.backUpName;
			lblPath.Text = AutoUpLogic.InstallInfo.backUpPath;
		}
	}
}
