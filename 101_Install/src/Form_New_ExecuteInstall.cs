/*
 * Runs the install or upgrade on a BackgroundWorker that starts as soon as the form loads. DoWork
 * stops the CRM services and tray tool, extracts the package zip into the install path, copies the
 * dogcheck DLLs into the Windows system folders, runs the database update script, and then
 * restarts the services and tray. The progress values it reports drive the status label in
 * b_work_ProgressChanged. When the work ends, the form either opens Form_Complete or enables
 * Cancel and Retry, and Retry reruns all of DoWork from the start.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using AutoUpLogic;
using System.IO;
using System.Security.AccessControl;
using System.Text.RegularExpressions;
using System.Threading;

namespace Install {
	public partial class Form_New_ExecuteInstall: BaseForm {
		public Form_New_ExecuteInstall()
		{
			InitializeComponent();
		}

		// 后台线程
		private void b_work_DoWork( object sender, DoWorkEventArgs e )
		{
			BackgroundWorker work = ( BackgroundWorker )sender;
			// The package is checked before any service is stopped, so a missing package fails
			// without touching running services.
			if( !File.Exists( InstallInfo.PackZipFile ) )
				throw new Exception( string.Format( "无法找到“{0}”的程序包。", InstallInfo.App ) );

			work.ReportProgress( 30 );

			// 停止服务，针对升级程序
			CRMServiceUtility.StopCrmServices();
			CRMToolUtility.StopAllCrmTool();

			// Anything thrown inside this block restarts the services and tray, then is rethrown
			// so RunWorkerCompleted sees it in e.Error and offers Retry.
			try {
			work.ReportProgress(40);

			// 解压更新包
			// 记录进度条
			ZipFile zipFile = new ZipFile( InstallInfo.PackZipFile );

			// 获取压缩文件中的文件总数
			float fileCount = zipFile.Count;
			// The count includes directory entries and serves only as the denominator for copy
			// progress; the file is closed before the stream below reopens the package.
			zipFile.Close();

			// 如果是覆盖安装，写入安装日志
			if( InstallInfo.isUpgrade ) {
				TextWriter installLog = new StreamWriter(Path.Combine(InstallInfo.Target.InstallPath, "WebRoot", "bin", "installlog.txt"));
				try {
					installLog.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
					installLog.Close();
				} catch(Exception ex) {
					Console.Write(ex.Message);
				}
			}

            // 解压文件
            ZipInputStream zipStream = new ZipInputStream( File.Open(InstallInfo.PackZipFile,FileMode.Open) );
			try {
				string dbbak = Path.Combine(InstallInfo.Target.InstallPath, "DataBase", "zalvolio.bak").ToLower();
				string setupconfig = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "setup.config").ToLower();
				string webrootbin = Path.Combine(InstallInfo.Target.InstallPath, "webroot", "bin");
				// On upgrade the whole webroot\bin folder is removed recursively before
				// extraction, after a read-only flag on the folder itself is cleared.
				if(InstallInfo.isUpgrade) {// 增加判断，只在升级的时候才执行该代码
					// 更新时先删除bin目录的内容，不然会报错DLL加载失败
					if(Directory.Exists(webrootbin)) {
						DirectoryInfo dirInfo = new DirectoryInfo(webrootbin);
						if((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
							dirInfo.Attributes = dirInfo.Attributes ^ FileAttributes.ReadOnly;
						}
						dirInfo.Delete(true);
					}
				}
				// 逐个解压
				float writeFileCount = 0;
				ZipEntry entry;
				while((entry = zipStream.GetNextEntry()) != null ) {

					// Counted before any skip, so blank, outside, directory and protected entries
					// still advance the progress.
					writeFileCount++;
					// 确保文件名是合法的
					if( string.IsNullOrWhiteSpace( entry.Name ) )
						continue;

					// Lowercased, with forward slashes turned into backslashes, so it can be
					// compared with dbbak and setupconfig, which are lowercased too.
					string outDirFile = Path.Combine( InstallInfo.Target.InstallPath, entry.Name ).Replace('/','\\').ToLower();

					// 只解压到安装目录内的条目
					if( !IsUnderFolder( InstallInfo.Target.InstallPath, outDirFile ) )
						continue;

					string dir = Path.Combine(InstallInfo.Target.InstallPath, Path.GetDirectoryName(entry.Name));
					if( !string.IsNullOrWhiteSpace(dir)&&!Directory.Exists( dir ) ) {
						// Only a newly created folder gets a FullControl allow rule for the
						// current Windows user; existing folders keep their permissions.
						DirectoryInfo di = Directory.CreateDirectory(dir);
						DirectorySecurity ds = di.GetAccessControl();
						ds.AddAccessRule(new FileSystemAccessRule(System.Security.Principal.WindowsIdentity.GetCurrent().User, FileSystemRights.FullControl, AccessControlType.Allow));
						di.SetAccessControl(ds);
					}


					// 只处理文件，不处理目录
					if( !entry.IsFile )
						continue;

					// Copy progress spans 40 to 60: with 50 entries, the 25th gives 40 + 20 ×
					// 25/50 = 50 and the last gives 60.
					int cProgress = 40+Convert.ToInt32(20f*(writeFileCount/fileCount));
					// 这里只bao_work.Report一次，不然会来回变换提示信息，显示没效果  
						work.ReportProgress(cProgress, entry.Name);

					// 如果是覆盖安装，那么不能覆盖 config 文件和数据库备份文件
					if( InstallInfo.isUpgrade && ( outDirFile == dbbak || outDirFile == setupconfig ) )
						continue;

                    try
                    {
                        // An existing file and its folder lose their read-only flag before the
                        // file is deleted, so the write below starts from a new empty file.
                        if (File.Exists(outDirFile))
                        {
                            var dirInfo = new DirectoryInfo(Path.GetDirectoryName(outDirFile));
                            if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                dirInfo.Attributes = dirInfo.Attributes ^ FileAttributes.ReadOnly;
                            }

                            var attributes = File.GetAttributes(outDirFile);
                            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                File.SetAttributes(outDirFile, attributes ^ FileAttributes.ReadOnly);
                            }
                            File.Delete(outDirFile);
                        }
                        using (FileStream file = new FileStream(outDirFile, FileMode.OpenOrCreate))
                        {
                            // Copies only the data of the entry last returned by GetNextEntry.
                            zipStream.CopyTo(file);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A write failure is rethrown with a prompt to restart the web server and
                        // press Retry; this leaves the loop and passes through the outer catch.
                        throw new Exception(string.Format("{0}\r\n请重新启动Web服务器后点击重试按钮。", ex.Message));
                    }

				}
			} finally {
				zipStream.Close();
			}

			{
				string dogcheckDir = Path.Combine(InstallInfo.Target.InstallPath,"dogcheck");
				if(Directory.Exists(dogcheckDir)) {
					string windowsDir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
					var checkDir = new DirectoryInfo(dogcheckDir);
					bool sv = false;
					// One in-use System32 namesake of any dogcheck DLL is enough to take the stop
					// path.
					foreach(var fiDog in checkDir.GetFiles("*.dll")) {
						// 先检查被占用
						if(ProcessUtility.FileInUse(Path.Combine(windowsDir,"System32",fiDog.Name))) {
							sv = true;
							break;
						}
					}
					UWSServiceUtility uwsService = null;
					if(sv) {
						// 安装了IIS的话就先停止IIS服务器
						if(File.Exists(Path.Combine(windowsDir,"System32","iisreset.exe"))) {
							ProcessUtility.WaitRun("iisreset.exe","");
						}
						uwsService = new UWSServiceUtility();
						// From here sv means the UWS service was stopped, so the finally below
						// restarts it only in that case.
						sv = uwsService.CanStopService;
						if(sv) {
							uwsService.StopService();
						}
					}
					// 复制文件
					try {
					foreach(var fiDog in checkDir.GetFiles("*.dll")) {
						fiDog.CopyTo(Path.Combine(windowsDir,"System32",fiDog.Name),true);
						// On 64-bit Windows each DLL is also copied to SysWOW64; existing files
						// are overwritten in both folders.
						if(Environment.Is64BitOperatingSystem) {
							fiDog.CopyTo(Path.Combine(windowsDir,"SysWOW64",fiDog.Name),true);
						}
					}
					} finally {
					if(sv&&uwsService!=null) {
						uwsService.StartService();
					}
					}
				}
			}

			// 61 lies just above the copy range of 40 to 60, so the status label switches to the
			// database text instead of a copy message.
			work.ReportProgress(61);

			// 更新数据库

			string sqlFile = Path.Combine( InstallInfo.Target.InstallPath, "DataBase", "UpdateSQL.sql" );
			if( File.Exists( sqlFile ) ) {
				// 执行数据库升级脚本
				try {
					var cmdResult = ProcessUtility.RunNewCmd(string.Format(@"-S {0} -U {1} -P {2} -d {3} -i {4}", QuoteArg(InstallInfo.DbConnection.Server), QuoteArg(InstallInfo.DbConnection.UserName), QuoteArg(InstallInfo.DbConnection.pwd), QuoteArg(InstallInfo.DbConnection.DatabaseName), QuoteArg(sqlFile)));
					if(!string.IsNullOrWhiteSpace(cmdResult)) {
						// Output containing 错误, or error in any letter case, counts as a failed
						// upgrade.
						if(cmdResult.Contains("错误")||cmdResult.ToLower().Contains("error")) {
							throw new Exception(string.Format("升级数据库{0}发生错误", InstallInfo.DbConnection.DatabaseName));
						}
					}

				} catch {

					// A failed script only shows this warning with the script path; the install
					// goes on to 100 and is not marked as failed.
					InstallMsgBox.Warning(string.Format("升级数据库失败，但您可以执行“{0}”进行手动升级。", sqlFile));
				}
			}
			
			} catch {
				CRMServiceUtility.StartCrmServices();
				CRMToolUtility.StartTray(Path.Combine(InstallInfo.Target.InstallPath, "UtilityTools", "acecrmtray.exe"));
				throw;
			}

			work.ReportProgress(100);


			CRMServiceUtility.StartCrmServices();
			CRMToolUtility.StartTray(Path.Combine(InstallInfo.Target.InstallPath, "UtilityTools", "acecrmtray.exe"));
		}

		// 判断路径是否位于指定目录之内
		private static bool IsUnderFolder( string baseDir, string path )
		{
			// An empty base means the current directory; the added trailing separator keeps a
			// sibling such as C:\App2 from matching the root C:\App.
			string root = Path.GetFullPath( string.IsNullOrEmpty( baseDir ) ? "." : baseDir );
			if( !root.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
				root += Path.DirectorySeparatorChar;
			string full = Path.GetFullPath( path );
			// Full paths resolve .. segments, so an entry like ..\x.dll under C:\App becomes
			// C:\x.dll and is rejected.
			return full.StartsWith( root, StringComparison.OrdinalIgnoreCase );
		}

		// 将命令行参数加上引号并转义
		private static string QuoteArg( string value )
		{
			if( value == null )
				return "\"\"";
			// Each quote gets a backslash and any backslashes before it are doubled, so a"b
			// becomes a\"b; null gives an empty quoted pair.
			string escaped = Regex.Replace( value, @"(\\*)""", @"$1$1\""" );
			// Trailing backslashes are doubled so they cannot escape the closing quote: C:\dir\
			// ends up as "C:\dir\\".
			escaped = Regex.Replace( escaped, @"(\\+)$", @"$1$1" );
			return "\"" + escaped + "\"";
		}

		// 安装完成
		private void b_work_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			if( e.Error == null ) {
				lb_tip.Text = "安装完成";

				SingleFormFactory<Form_Complete>.Instance.Show();
				// The close reason becomes FormJump after the next form is shown and before this
				// one closes.
				MyCloseReason = FormCloseReason.FormJump;
				this.Close();
			} else {
				lb_tip.Text = "安装出错";
				btn_cancel.Enabled = true;
				btn_replty.Enabled = true;
				InstallMsgBox.Error( e.Error.Message );
			}
		}

		private void b_work_ProgressChanged( object sender, ProgressChangedEventArgs e )
		{
			// Fixed checkpoints get fixed texts. Any other value comes from the copy loop and
			// shows the entry name from UserState, or the start-copy text when there is no state,
			// as with the plain 40.
			progress.Value = e.ProgressPercentage; if( e.ProgressPercentage == 10 )
				lb_tip.Text = "正在安装SQL 2008R2 Function Pack...";
			else if( e.ProgressPercentage == 20 )
				lb_tip.Text = "正在安装狗驱动程序...";
			else if( e.ProgressPercentage == 30 )
				lb_tip.Text = "正在停止服务...";
			else if (e.ProgressPercentage == 61)
				lb_tip.Text = "正在安装数据库...";
			else if (e.ProgressPercentage == 80)
				lb_tip.Text = "正在配置Web服务器...";
			else if (e.ProgressPercentage == 100)
				lb_tip.Text = "正在启动服务...";
			else {
				if (e.UserState == null) {
					lb_tip.Text = "开始复制文件...";
				} else {
					lb_tip.Text = string.Format("正在复制，{0}", e.UserState.ToString());
				}
			}
		
		}

		// 界面一打开就启用安装
		private void Form1_Load( object sender, EventArgs e )
		{
			btn_cancel.Enabled = false;
			btn_replty.Enabled = false;
			b_work.RunWorkerAsync();
		}

		private void btn_cancel_Click( object sender, EventArgs e )
		{
			this.Close();
		}

		private void btn_replty_Click( object sender, EventArgs e )
		{
			// Both buttons are disabled before the restart, so RunWorkerAsync is never called
			// while the worker is busy.
			btn_cancel.Enabled = false;
			btn_replty.Enabled = false;
			b_work.RunWorkerAsync();
		}
	}
}
